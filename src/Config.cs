/*
 * Resolves named configuration strings such as URLs, screen sizes, file paths and service
 * identifiers from a two-level table of section name to key/value pairs, chosen once per process
 * by build type. A private lazily created singleton holds either Dev for debug builds or ProdL10n
 * otherwise, and callers reach it only through the static Get, GetInt, ApiUrlSet and GetDevNo. Get
 * sends a few "Url" keys through per-build methods that compute the value and sends everything
 * else to a plain table lookup. In debug builds the server number saved by ApiUrlSet is read back
 * by Dev on every URL request, so it selects which host prefix fills the URL templates.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 各素材のパスを作成するConfigクラス
/// </summary>
public class Config
{
	#region ロード時の処理
	/// <summary>
	/// ビルド種別ごとのConfig
	/// </summary>
	private ConfigBase config_;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	private Config()
	{
		// Unity's isDebugBuild is true in the editor and in development builds, so those get the
		// Dev table with templated server URLs.
		if (Debug.isDebugBuild) {
			config_ = new Dev();
		
		} else {
			// Every non-development build uses ProdL10n; the choice is fixed for the life of the
			// singleton.
			config_ = new ProdL10n();
		}
	}
	#endregion
	
	#region シングルトン
	/// <summary>
	/// シングルトンインスタンス
	/// </summary>
	private static volatile Config instance__;
	
	/// <summary>
	/// 同期ルート
	/// </summary>
	private static System.Object syncRoot__ = new System.Object ();
	
	/// <summary>
	/// シングルトンインスタンス
	/// </summary>
	private static Config instance {
		// The first access runs the constructor, so the build-type choice and the table contents
		// (including the Application paths) are captured at that moment.
		get {
			// Doubleチェックイディオム
			if (instance__ == null) {
				// The volatile field lets the unlocked null test skip the lock once the instance
				// exists; the lock keeps two first callers from building two instances.
				lock (syncRoot__) {
					// The second null check inside the lock covers a thread that waited while
					// another thread created the instance.
					instance__ = instance__ ?? new Config ();
				}
			}
			
			return instance__;
		}
	}
	#endregion

	

	/// <summary>
	/// 引数に指定した文字列を基に、パスを生成
	/// </summary>
	/// <param name='dictionaryName'>Dictionary name.</param>
	/// <param name='paramName'>Param name.</param>
	public static string Get (string dictionaryName, string paramName)
	{
		//Apiのみ詳細を取得するように調整。デバッグ時は切り替わる
		if (dictionaryName.Equals("Url")) {
			// Only these "Url" keys are routed through the per-build methods, because their values
			// are language-dependent or templated in Dev; the raw Dev "Api" entry still holds an
			// unfilled {0} placeholder, so it must not be read through ConfigGet.
			if (paramName.Equals("Api")) {
				return instance.config_.GetApiUrl();
			}else if (paramName.Equals("CDN")) {
				return instance.config_.GetCdnUrl();
			}else if (paramName.Equals("AssetBundle")) {
				// The CDN base in each table ends with a slash and AssetBundlePath does not start
				// with one, so plain concatenation yields a single separator, e.g. "{cdn}/" +
				// "unity/assetbundle".
				return  string.Format ("{0}{1}",instance.config_.GetCdnUrl(), instance.config_.ConfigGet(dictionaryName, "AssetBundlePath"));
			}else if (paramName.Equals("FacebookPostImagePath")) {
				// The image path is relative and language-dependent in ProdL10n and Dev, so it is
				// joined to the CDN base here.
				return string.Format ("{0}{1}", instance.config_.GetCdnUrl(), instance.config_.GetFacebookPostImagePath());
			}else if (paramName.Equals("Inquiry")) {
				return instance.config_.GetInquiryUrl();
			}else if (paramName.Equals("Official")) {
				// This key returns a fixed string, so the "Official" entries in the tables are not
				// reached through Get.
				return "https://short-link.example/official";
			} else {
				// Other "Url" keys such as "AppStore" or "GooglePlay" fall through to the raw
				// table value.
				return instance.config_.ConfigGet(dictionaryName, paramName);
			}
		}
		// Non-"Url" sections are returned verbatim as strings, e.g. Get("Screen", "FixedWidth")
		// gives "1136".
		return instance.config_.ConfigGet(dictionaryName, paramName);
	}
	
	/// <summary>
	/// 引数に指定した文字列を基に、数値を取得
	/// </summary>
	/// <param name='dictionaryName'>Dictionary name.</param>
	/// <param name='paramName'>Param name.</param>
	public static int GetInt (string dictionaryName, string paramName)
	{
		// Numeric entries are stored as strings; int.Parse throws FormatException for non-numeric
		// text such as "true", and a missing section or key throws from ConfigGet before parsing.
		return int.Parse(instance.config_.ConfigGet(dictionaryName, paramName));
	}
	
	/// <summary>
	/// デバッグ時の起動APIを変更する
	/// </summary>
	/// <param name="value">API URL</param>
	public static void ApiUrlSet (string value)
	{
		// In release builds the call does nothing, so the server selection cannot be changed
		// there.
		if (Debug.isDebugBuild) {
			// Despite the key name, Dev reads this stored value as a server number that indexes
			// apiDomains, not as a URL.
			GamePlayerPrefs.Save (GamePlayerPrefs.DebugApiUrl, value);
		}
	}
	
	/// <summary>
	/// デバッグ起動先のサーバー番号
	/// </summary>
	/// <returns></returns>
	public static string GetDevNo ()
	{
		// Release builds return empty without touching the singleton.
		if (!Debug.isDebugBuild) {
			return string.Empty;
		}
		// In debug builds this returns the saved server number, or "0" when none has been saved.
		return instance.config_.GetDevNo();
	}
	
	/// <summary>
	/// Configインターフェイス
	/// </summary>
	private abstract class ConfigBase
	{
		/// <summary>
		/// config.Dictionary
		/// </summary>
		/// <value>Dictionary</value>
		protected Dictionary<string, Dictionary<string, string>> dict { get; set; }
		
		/// <summary>
		/// Both indexers throw KeyNotFoundException for an unknown section or key; there is no
		/// default value, so callers must use names present in the active table.
		/// </summary>
		public string ConfigGet (string dictionaryName, string paramName)
		{
			// Relies on the subclass constructor having assigned dict; it is set once there and
			// never replaced.
			return dict [dictionaryName] [paramName];
		}
		
		/// <summary>
		/// These four methods cover the values whose content differs by build beyond a table
		/// lookup; Get calls them for the matching "Url" keys.
		/// </summary>
		public abstract string GetApiUrl ();
		
		public abstract string GetCdnUrl ();
		
		public abstract string GetInquiryUrl ();
		
		public abstract string GetFacebookPostImagePath();
		
		/// <summary>
		/// Only Dev overrides this; ProdL10n inherits the empty result.
		/// </summary>
		public virtual string GetDevNo ()
		{
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Prodビルド用Config
	/// </summary>
	private class Prod : ConfigBase{
		public Prod ()
		{
			var config = new Dictionary<string, Dictionary<string, string>> {
				{ "Url", new Dictionary<string, string> {
					{ "Api", "http://run-api.example/"},
					{ "CDN", "http://run-cdn.example/"},
					{ "AssetBundlePath", "unity/assetbundle"},
					{ "Official", "http://official-site.example/"},
					{ "AppStore", "https://itunes.apple.com/us/app/YOUR_APP_NAME_1/idYOUR_APP_ID_1?l=ja&ls=1&mt=8"},
					{ "GooglePlay", "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID_1"},
					{ "FacebookPostImagePath", "img/facebook/post_image.png"},
					{ "Inquiry", "http://official-site.example/contact/"},
				}},
				{ "Application", new Dictionary<string, string> {
					{ "Version", "2.3.2"},
					{ "BattleEnable", "true"},
				}},
				{ "Screen", new Dictionary<string, string> {
					{ "FixedWidth", "1136"},
					{ "FixedHeight", "640"},
				}},
				{ "AES", new Dictionary<string, string> {
					{ "Iv", "UbwdomKBOXk5kTgVehPErdGdBtpwyili"},
					{ "Key", "M2GnZ9H67L4TqRrtYMqT2Bs9Kf8Jc4Ip"},
				}},
				{ "FilePath", new Dictionary<string, string> {
					{ "Persistent", Application.persistentDataPath},
					{ "Temp", Application.temporaryCachePath},
				}},
				{ "Adfurikun", new Dictionary<string, string> {
					{ "iPhoneAppId", "YOUR_ADFURIKUN_IOS_APP_ID"},
					{ "androidAppId", "YOUR_ADFURIKUN_ANDROID_APP_ID"},
					{ "adSizeWidth", "640"},
					{ "adSizeHeight", "150"},
				}},
				{ "AdfurikunMovie", new Dictionary<string, string> {
					{ "AdIdiOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_1"},
					{ "AdIdAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_1"},
					{ "ZoneIdMenuiOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_1"},
					{ "ZoneIdRuniOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_1"},
					{ "ZoneIdMenuAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_1"},
					{ "ZoneIdRunAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_1"},
				}},
				{ "CaReward", new Dictionary<string, string> {
					{ "publicAppKey", "YOUR_CAREWARD_PUBLIC_APP_KEY"},
					{ "m_ownerID", "YOUR_CAREWARD_OWNER_ID"},
					{ "apiKey_iOS", "YOUR_CAREWARD_API_KEY_IOS"},
					{ "apiKey_Android", "YOUR_CAREWARD_API_KEY_ANDROID"},
					{ "mId_iOS", "YOUR_CAREWARD_MEDIA_ID_IOS"},
					{ "mId_Android", "YOUR_CAREWARD_MEDIA_ID_ANDROID"},
					{ "affiliateID", "YOUR_CAREWARD_AFFILIATE_ID"},
				}},
				{ "VideoAds", new Dictionary<string, string> {
					{ "TestMode", "false"},
				}},
				{ "AdColony", new Dictionary<string, string> {
					{ "AdIdiOS", "YOUR_ADCOLONY_APP_ID_IOS_1"},
					{ "AdIdAndroid", "YOUR_ADCOLONY_APP_ID_ANDROID_1"},
					{ "ZoneIdMenuiOS", "YOUR_ADCOLONY_ZONE_ID_MENU_IOS_1"},
					{ "ZoneIdRuniOS", "YOUR_ADCOLONY_ZONE_ID_RUN_IOS_1"},
					{ "ZoneIdMenuAndroid", "YOUR_ADCOLONY_ZONE_ID_MENU_ANDROID_1"},
					{ "ZoneIdRunAndroid", "YOUR_ADCOLONY_ZONE_ID_RUN_ANDROID_1"},
				}},
				{ "UnityAds", new Dictionary<string, string> {
					{ "AdIdiOS", "YOUR_UNITYADS_GAME_ID_IOS_1"},
					{ "AdIdAndroid", "YOUR_UNITYADS_GAME_ID_ANDROID_1"},
					{ "ZoneIdMenuiOS", string.Empty},
					{ "ZoneIdRuniOS", "resultIos"},
					{ "ZoneIdMenuAndroid", string.Empty},
					{ "ZoneIdRunAndroid", "resultAndroid"},
				}},
				{ "FOX", new Dictionary<string, string> {
					{ "PlacementIDiOS", "YOUR_FOX_PLACEMENT_ID_IOS"},
					{ "PlacementIDAndroid", "YOUR_FOX_PLACEMENT_ID_ANDROID"},
					{ "PlacementIDBanneriOS", "YOUR_FOX_BANNER_PLACEMENT_ID_IOS"},
					{ "PlacementIDBannerAndroid", "YOUR_FOX_BANNER_PLACEMENT_ID_ANDROID"},
				}},
			};
			dict = config;
		}
		
		public override string GetApiUrl ()
		{
			return ConfigGet ("Url", "Api");
		}
		
		public override string GetCdnUrl ()
		{
			return ConfigGet ("Url", "CDN");
		}
		
		public override string GetInquiryUrl ()
		{
			return ConfigGet ("Url", "Inquiry");
		}
		
		public override string GetFacebookPostImagePath ()
		{
			return ConfigGet ("Url", "FacebookPostImagePath");
		}
	}
	
	/// <summary>
	/// Prodビルド用Config
	/// </summary>
	private class ProdL10n : ConfigBase{
		public ProdL10n ()
		{
			// The localized release table; the language-dependent URLs are not stored here but
			// computed in GetInquiryUrl and GetFacebookPostImagePath.
			var config = new Dictionary<string, Dictionary<string, string>> {
				{ "Url", new Dictionary<string, string> {
						{ "Api", "http://run-l10n-api.example/"},
						{ "CDN", "http://run-l10n-cdn.example/"},
						{ "AssetBundlePath", "unity/assetbundle"},
						{ "Official", "http://official-site.example/"},
						{ "AppStore", "https://itunes.apple.com/us/app/YOUR_APP_NAME_2/idYOUR_APP_ID_2?l=ja&ls=1&mt=8"},
						{ "GooglePlay", "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID_2"},
						{ "FacebookPostImagePath", "img/facebook/post_image.png"},
						{ "Inquiry", "http://official-site.example/contact/"},
					}},
				{ "Application", new Dictionary<string, string> {
						{ "Version", "1.0.1"},
						{ "BattleEnable", "true"},
					}},
				{ "Screen", new Dictionary<string, string> {
						{ "FixedWidth", "1136"},
						{ "FixedHeight", "640"},
					}},
				{ "AES", new Dictionary<string, string> {
						{ "Iv", "UbwdomKBOXk5kTgVehPErdGdBtpwyili"},
						{ "Key", "M2GnZ9H67L4TqRrtYMqT2Bs9Kf8Jc4Ip"},
					}},
				{ "FilePath", new Dictionary<string, string> {
						{ "Persistent", Application.persistentDataPath},
						{ "Temp", Application.temporaryCachePath},
					}},
				{ "Adfurikun", new Dictionary<string, string> {
						{ "iPhoneAppId", "YOUR_ADFURIKUN_IOS_APP_ID"},
						{ "androidAppId", "YOUR_ADFURIKUN_ANDROID_APP_ID"},
						{ "adSizeWidth", "640"},
						{ "adSizeHeight", "150"},
					}},
				{ "AdfurikunMovie", new Dictionary<string, string> {
						{ "AdIdiOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_2"},
						{ "AdIdAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_2"},
						{ "ZoneIdMenuiOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_2"},
						{ "ZoneIdRuniOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_1"},
						{ "ZoneIdMenuAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_2"},
						{ "ZoneIdRunAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_1"},
					}},
				{ "CaReward", new Dictionary<string, string> {
						{ "publicAppKey", "YOUR_CAREWARD_PUBLIC_APP_KEY"},
						{ "m_ownerID", "YOUR_CAREWARD_OWNER_ID"},
						{ "apiKey_iOS", "YOUR_CAREWARD_API_KEY_IOS"},
						{ "apiKey_Android", "YOUR_CAREWARD_API_KEY_ANDROID"},
						{ "mId_iOS", "YOUR_CAREWARD_MEDIA_ID_IOS"},
						{ "mId_Android", "YOUR_CAREWARD_MEDIA_ID_ANDROID"},
						{ "affiliateID", "YOUR_CAREWARD_AFFILIATE_ID"},
				}},
				{ "VideoAds", new Dictionary<string, string> {
						{ "TestMode", "false"},
				}},
				{ "AdColony", new Dictionary<string, string> {
						{ "AdIdiOS", "YOUR_ADCOLONY_APP_ID_IOS_2"},
						{ "AdIdAndroid", "YOUR_ADCOLONY_APP_ID_ANDROID_2"},
						{ "ZoneIdMenuiOS", "YOUR_ADCOLONY_ZONE_ID_MENU_IOS_2"},
						{ "ZoneIdRuniOS", "YOUR_ADCOLONY_ZONE_ID_RUN_IOS_2"},
						{ "ZoneIdMenuAndroid", "YOUR_ADCOLONY_ZONE_ID_MENU_ANDROID_2"},
						{ "ZoneIdRunAndroid", "YOUR_ADCOLONY_ZONE_ID_RUN_ANDROID_2"},
				}},
				{ "UnityAds", new Dictionary<string, string> {
						{ "AdIdiOS", "YOUR_UNITYADS_GAME_ID_IOS_2"},
						{ "AdIdAndroid", "YOUR_UNITYADS_GAME_ID_ANDROID_2"},
						{ "ZoneIdMenuiOS", string.Empty},
						{ "ZoneIdRuniOS", "resultIos"},
						{ "ZoneIdMenuAndroid", string.Empty},
						{ "ZoneIdRunAndroid", "resultAndroid"},
				}},
				{ "FOX", new Dictionary<string, string> {
					{ "PlacementIDiOS", "YOUR_FOX_PLACEMENT_ID_IOS"},
					{ "PlacementIDAndroid", "YOUR_FOX_PLACEMENT_ID_ANDROID"},
					{ "PlacementIDBanneriOS", "YOUR_FOX_BANNER_PLACEMENT_ID_IOS"},
					{ "PlacementIDBannerAndroid", "YOUR_FOX_BANNER_PLACEMENT_ID_ANDROID"},
				}},
			};
			// From here on every lookup reads this table.
			dict = config;
		}
		
		public override string GetApiUrl ()
		{
			return ConfigGet ("Url", "Api");
		}
		
		public override string GetCdnUrl ()
		{
			return ConfigGet ("Url", "CDN");
		}
		
		public override string GetInquiryUrl ()
		{
			string url;
			// Japanese uses the table's "Inquiry" entry, Spanish a fixed page, and English plus
			// any other language code fall to the default page.
			switch(Util.L10nLangCode()) {
			case LanguageSelectBase.Lang.Ja:
				url = ConfigGet("Url", "Inquiry");
				break;
			case LanguageSelectBase.Lang.Es:
				url = "http://official-site.example/contact-es";
				break;
			case LanguageSelectBase.Lang.En:
			default:
				url = "http://official-site.example/contact-en";
				break;
			}
			
			// Appends the player id, a device name derived from the model, the OS string and the
			// app version, so the contact page receives them as query parameters, e.g.
			// "base?player-id=…&device=…&os=…&develop=…".
			var query = string.Format ("player-id={0}&device={1}&os={2}&develop={3}",
				GameData.appPlayerId,
				DeviceInfo.GetDeviceName(SystemInfo.deviceModel),
				SystemInfo.operatingSystem,
				GameData.appVersion
				);
			
			return string.Format ("{0}?{1}", url, query);
		}
		
		/// <summary>
		/// Returns a path relative to the CDN base, not a full URL; Get prepends the CDN base, so
		/// the result must not start with a slash.
		/// </summary>
		public override string GetFacebookPostImagePath ()
		{
			switch (Util.L10nLangCode ()) {
			case LanguageSelectBase.Lang.Ja:
				return ConfigGet("Url", "FacebookPostImagePath");
			case LanguageSelectBase.Lang.Es:
				return "img_es/facebook/post_image.png";
			case LanguageSelectBase.Lang.En:
			default:
				return "img_en/facebook/post_image.png";
			}
		}
	}
	/// <summary>
	/// Debugビルド用Config
	/// </summary>
	private class Dev : ConfigBase{
		/// <summary>
		/// Maps the single-digit server numbers "0"–"9" to host prefixes substituted into the Url
		/// templates.
		/// </summary>
		private Dictionary<string,string> apiDomains;
		public Dev ()
		{
			apiDomains = new Dictionary<string,string>
			{
				{"0","shinchan-l10n-stg"},
				{"1","shinchan-l10n-dev1"},
				{"2","shinchan-l10n-dev2"},
				{"3","shinchan-l10n-dev3"},
				{"4","shinchan-l10n-dev4"},
				{"5","shinchan-l10n-dev5"},
				{"6","shinchan-l10n-dev6"},
				{"7","shinchan-l10n-dev7"},
				{"8","shinchan-l10n-dev8"},
				{"9","shinchan-l10n-dev9"},
			};
			
			// The "Api" and "CDN" entries are format templates whose {0} is filled with the
			// selected host prefix by GetApiUrl and GetCdnUrl.
			var config = new Dictionary<string, Dictionary<string, string>> {
				{ "Url", new Dictionary<string, string> {
						{ "Api", "http://{0}.dev-server.example/"},
						{ "CDN", "http://{0}-cdn.dev-server.example/"},
						{ "AppStore", "https://itunes.apple.com/us/app/YOUR_APP_NAME_2/idYOUR_APP_ID_2?l=ja&ls=1&mt=8"},
						{ "GooglePlay", "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID_2"},
						{ "AssetBundlePath", "unity/assetbundle"},
						{ "Official", "http://official-site.example/"},
						{ "FacebookPostImagePath", "img/facebook/post_image.png"},
						{ "Inquiry", "http://official-site.example/contact/"},
					}},
				{ "Application", new Dictionary<string, string> {
						{ "Version", "1.0.1"},
						{ "BattleEnable", "true"},
					}},
				{ "Screen", new Dictionary<string, string> {
						{ "FixedWidth", "1136"},
						{ "FixedHeight", "640"},
					}},
				{ "AES", new Dictionary<string, string> {
						{ "Iv", "UbwdomKBOXk5kTgVehPErdGdBtpwyili"},
						{ "Key", "M2GnZ9H67L4TqRrtYMqT2Bs9Kf8Jc4Ip"},
					}},
				{ "FilePath", new Dictionary<string, string> {
						{ "Persistent", Application.persistentDataPath},
						{ "Temp", Application.temporaryCachePath},
					}},
				{ "Adfurikun", new Dictionary<string, string> {
						{ "iPhoneAppId", "YOUR_ADFURIKUN_IOS_APP_ID"},
						{ "androidAppId", "YOUR_ADFURIKUN_ANDROID_APP_ID"},
						{ "adSizeWidth", "640"},
						{ "adSizeHeight", "150"},
					}},
				{ "AdfurikunMovie", new Dictionary<string, string> {
						{ "AdIdiOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_2"},
						{ "AdIdAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_2"},
						{ "ZoneIdMenuiOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_2"},
						{ "ZoneIdRuniOS", "YOUR_ADFURIKUN_MOVIE_ID_IOS_1"},
						{ "ZoneIdMenuAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_2"},
						{ "ZoneIdRunAndroid", "YOUR_ADFURIKUN_MOVIE_ID_ANDROID_1"},
					}},
				{ "CaReward", new Dictionary<string, string> {
						{ "publicAppKey", "YOUR_CAREWARD_PUBLIC_APP_KEY"},
						{ "m_ownerID", "YOUR_CAREWARD_OWNER_ID"},
						{ "apiKey_iOS", "YOUR_CAREWARD_API_KEY_IOS"},
						{ "apiKey_Android", "YOUR_CAREWARD_API_KEY_ANDROID"},
						{ "mId_iOS", "YOUR_CAREWARD_MEDIA_ID_IOS"},
						{ "mId_Android", "YOUR_CAREWARD_MEDIA_ID_ANDROID"},
						{ "affiliateID", "YOUR_CAREWARD_AFFILIATE_ID"},
				}},
				{ "VideoAds", new Dictionary<string, string> {
						{ "TestMode", "false"},
				}},
				{ "AdColony", new Dictionary<string, string> {
						{ "AdIdiOS", "YOUR_ADCOLONY_APP_ID_IOS_2"},
						{ "AdIdAndroid", "YOUR_ADCOLONY_APP_ID_ANDROID_2"},
						{ "ZoneIdMenuiOS", "YOUR_ADCOLONY_ZONE_ID_MENU_IOS_2"},
						{ "ZoneIdRuniOS", "YOUR_ADCOLONY_ZONE_ID_RUN_IOS_2"},
						{ "ZoneIdMenuAndroid", "YOUR_ADCOLONY_ZONE_ID_MENU_ANDROID_2"},
						{ "ZoneIdRunAndroid", "YOUR_ADCOLONY_ZONE_ID_RUN_ANDROID_2"},
				}},
				{ "UnityAds", new Dictionary<string, string> {
						{ "AdIdiOS", "YOUR_UNITYADS_GAME_ID_IOS_2"},
						{ "AdIdAndroid", "YOUR_UNITYADS_GAME_ID_ANDROID_2"},
						{ "ZoneIdMenuiOS", string.Empty},
						{ "ZoneIdRuniOS", "resultIos"},
						{ "ZoneIdMenuAndroid", string.Empty},
						{ "ZoneIdRunAndroid", "resultAndroid"},
				}},
				{ "FOX", new Dictionary<string, string> {
						{ "PlacementIDiOS", "YOUR_FOX_PLACEMENT_ID_IOS"},
						{ "PlacementIDAndroid", "YOUR_FOX_PLACEMENT_ID_ANDROID"},
						{ "PlacementIDBanneriOS", "YOUR_FOX_BANNER_PLACEMENT_ID_IOS"},
						{ "PlacementIDBannerAndroid", "YOUR_FOX_BANNER_PLACEMENT_ID_ANDROID"},
				}},
			};
			// Most sections mirror ProdL10n; the "Url" section is the one that holds templates
			// instead of fixed hosts.
			dict = config;
		}
		
		/// <summary>
		/// Reads the stored value on every access, so a number saved by ApiUrlSet affects the next
		/// URL request without recreating the singleton.
		/// </summary>
		private string devNo {
			get {
				if (GamePlayerPrefs.KeyExists (GamePlayerPrefs.DebugApiUrl)) {
					return GamePlayerPrefs.Get (GamePlayerPrefs.DebugApiUrl);
				}
				// With nothing saved, server "0" is used.
				return "0";
			}
		}
		
		private string GetApiDomain ()
		{
			// A known number maps directly, e.g. "3" gives the dev3 prefix; any unknown stored
			// value such as "12" or "x" falls back to entry "1", not to the unset default "0".
			return (apiDomains.ContainsKey (devNo) ? apiDomains [devNo] : apiDomains ["1"]);
		}
		
		public override string GetApiUrl ()
		{
			// string.Format replaces the {0} in the template with the selected host prefix, so
			// changing the saved number switches the API host immediately.
			return string.Format (ConfigGet ("Url", "Api"), GetApiDomain ());
		}
		
		public override string GetCdnUrl ()
		{
			// Uses the same host prefix as the API URL, so the CDN and API always point at the
			// same numbered server.
			return string.Format (ConfigGet ("Url", "CDN"), GetApiDomain ());
		}
		
		/// <summary>
		/// Same language routing and query string as ProdL10n, with the Japanese base URL taken
		/// from this table.
		/// </summary>
		public override string GetInquiryUrl ()
		{
			string url;
			switch(Util.L10nLangCode()) {
			case LanguageSelectBase.Lang.Ja:
				url = ConfigGet("Url", "Inquiry");
				break;
			case LanguageSelectBase.Lang.Es:
				url = "http://official-site.example/contact-es";
				break;
			case LanguageSelectBase.Lang.En:
			default:
				url = "http://official-site.example/contact-en";
				break;
			}
			
			var query = string.Format ("player-id={0}&device={1}&os={2}&develop={3}",
				GameData.appPlayerId,
				DeviceInfo.GetDeviceName(SystemInfo.deviceModel),
				SystemInfo.operatingSystem,
				GameData.appVersion
				);
			
			return string.Format ("{0}?{1}", url, query);
		}
		
		/// <summary>
		/// Same language routing as ProdL10n; the path is joined to the templated CDN URL in Get.
		/// </summary>
		public override string GetFacebookPostImagePath ()
		{
			switch (Util.L10nLangCode ()) {
			case LanguageSelectBase.Lang.Ja:
				return ConfigGet ("Url", "FacebookPostImagePath");
			case LanguageSelectBase.Lang.Es:
				return "img_es/facebook/post_image.png";
			case LanguageSelectBase.Lang.En:
			default:
				return "img_en/facebook/post_image.png";
			}
		}
		
		/// <summary>
		/// Returns the raw stored value even when apiDomains has no entry for it, so it can differ
		/// from the server actually used after the fallback to "1".
		/// </summary>
		public override string GetDevNo ()
		{
			return devNo;
		}
	}
}
