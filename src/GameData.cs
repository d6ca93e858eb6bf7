/*
 * Keeps one persistent game object that drives startup and holds session-wide state in static
 * fields. Awake removes any other object named GameData, keeps this one across scene loads and
 * starts a coroutine chain. The chain runs permission checks, then PreLogin, then Login (which
 * also fetches master data and translations), then removal of stale asset bundles, then ad setup,
 * and finally LoginSucceed, which sets loginSuccess. Each stage starts the next one itself, so the
 * order is fixed inside this class. Other code reads statics such as userData, masterData and the
 * settings, and can restart the chain through ReLogin or the Ralbenor ID handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameData : MonoBehaviour
{
	/// <summary>
	/// Part ids of the master data, fetched one request each, in this order, by UpdateMasterData.
	/// </summary>
	public static List<int> masterDataPartID = new List<int>(3) {1, 2, 3 };

	/// <summary>
	/// Set true only by LoginSucceed and ForDebug, so it marks the end of the whole startup chain.
	/// </summary>
	public	bool				loginSuccess;
	/// <summary>
	/// When true, LoginSucceed leaves the loading screen visible.
	/// </summary>
	public	bool				isTutorial;
	public	bool				httpAccess = true;
	public	GameObject			prefabLoading;
	/// <summary>
	/// Created in PreLogin, and every later stage reports progress to it; Login returns without
	/// sending anything while it is null.
	/// </summary>
	private LoadingStatus		loadingStatus;

	// AcountData(端末アカウント情報)
	// UserData(ゲーム上でのプレイヤー情報)
	// MasterData(ゲームのマスターデータ)
	public static AcountData		acountData	{ get; set; }
	public static UserData			userData	{ get; set; }
	/// <summary>
	/// Replaced wholesale by UpdateMasterData, so entries patched in by RequestLanguage or
	/// SetProductId must be applied after that call.
	/// </summary>
	public static MasterData		masterData	{ get; private set; }
	public static PresentData		presentData { get; set; }
	public static AdData			adData      { get; set; }
	public static WeekdayBonus		weekdayBonus { get; set; }
	public static TextData			textData	{ get; set; }
	public static int				appPlayerId{ get; private set; }
	public static string			ralbenorId = string.Empty;
	public static string			checkAuthCode = string.Empty;
	public static bool				isRalbenorIdSet = false;
	/// <summary>
	/// soundSetting, seSetting and voiceSetting are filled in Start, and the four below them in
	/// PreLogin. Each holds the stored prefs string parsed as an int, defaulting to 1, except
	/// allLowSpecSetting, which defaults to 0.
	/// </summary>
	public static int				soundSetting;
	public static int				seSetting;
	public static int				voiceSetting;
	public static int				effectSetting;
	public static int				otherEffectSetting;
	public static int				allLowSpecSetting;
	public static int				pushSetting;
	public static bool				isMutateMode = false;

	// 課金サーバー通信用
	public static string			appStartDate = string.Empty;
	public static string			appVersion;
	public static bool				isReviewAppVersion = false;

	// SIMカード情報
	public static Dictionary<AndroidSimInfo.SimInfoKey, string> simInfo = new Dictionary<AndroidSimInfo.SimInfoKey, string>();

	public static bool				battle_enable;

	// メンテナンス情報
	public static string			mainteMessagePurchase = null;
	public static string			mainteMessageRalbenor = null;
	public enum MaintePattern {
		Purchase	= 1,
		Ralbenor		= 2
	}

	private delegate bool LoginGameStart(string message);

	// 許諾用
	private bool isPermissionGranted = false;
	/// <summary>
	/// Set by PermissioinAlert when a permission is refused. isPermissionGranted, just above, is
	/// cleared before each check in CheckPermissions and waited on.
	/// </summary>
	private bool isPermissionDenied = false;

	/// <summary>
	/// Permission説明分
	/// </summary>
	private Dictionary<PermissionController.PermissionCode, Dictionary<string, string>>
		permissionDescriptions = new Dictionary<PermissionController.PermissionCode, Dictionary<string, string>>
	{
		{
			PermissionController.PermissionCode.Contacts,
			new Dictionary<string, string>()
			{
				{ "title", "連絡先へのアクセス許可が必要です" },
				{ "body", "※PUSH通知を受信するために使用します" }
			}
		},
		{
			PermissionController.PermissionCode.WriteExtarnalStorage,
			new Dictionary<string, string>()
			{
				{ "title", "ストレージへのアクセス許可が必要です" },
				{ "body", "※データひきつぎを行う場合にSDカードなどの外部ストレージを使用します" }
			}
		},
		{
			PermissionController.PermissionCode.ReadPhoneState,
			new Dictionary<string, string>()
			{
				{ "title", "電話へのアクセス許可が必要です" },
				{ "body", "※ユーザー識別を行うために使用します" }
			}
		},
		{
			PermissionController.PermissionCode.AccessFineLocation,
			new Dictionary<string, string>()
			{
				{ "title", "位置情報へのアクセス許可が必要です" },
				{ "body", "※ユーザー同士のマッチングを行うために使用します" }
			}
		}
	};

	private void Awake()
	{
		// GameObject.Find returns the first active object named GameData; if that is a different
		// instance, it is destroyed so this newer one survives. When it is this object, nothing is
		// destroyed.
		if (GameObject.Find("GameData") && GameObject.Find("GameData").transform.GetInstanceID() != transform.GetInstanceID()) {
			Destroy(GameObject.Find("GameData").transform.gameObject);
		}

		// Keeps this object and its running coroutines alive across scene changes.
		DontDestroyOnLoad(this);

		// Awake runs before Start, so the permission checks begin before the orientation and sound
		// settings below are applied.
		StartCoroutine("PreLoginStandBy");
	}

	private void Start ()
	{
		// Only the two landscape orientations may auto-rotate.
		Screen.autorotateToPortrait				= false;
		Screen.autorotateToPortraitUpsideDown	= false;
		Screen.autorotateToLandscapeLeft		= true;
		Screen.autorotateToLandscapeRight		= true;
		Screen.orientation						= ScreenOrientation.AutoRotation;

		// Each key is seeded with "1" on first run so the int.Parse calls below find a value; a
		// stored value that is not an integer would make int.Parse throw.
		if (!GamePlayerPrefs.KeyExists("soundCheck")) {
			//保存されていない場合はゲーム開始時から保存しておく
			GamePlayerPrefs.Save("soundCheck", "1");
		}

		if (!GamePlayerPrefs.KeyExists("seCheck")) {
			//保存されていない場合はゲーム開始時から保存しておく
			GamePlayerPrefs.Save("seCheck", "1");
		}

		if (!GamePlayerPrefs.KeyExists("voiceCheck")) {
			//保存されていない場合はゲーム開始時から保存しておく
			GamePlayerPrefs.Save("voiceCheck", "1");
		}

		soundSetting = int.Parse(GamePlayerPrefs.Get("soundCheck"));
		seSetting = int.Parse(GamePlayerPrefs.Get("seCheck"));
		voiceSetting = int.Parse(GamePlayerPrefs.Get("voiceCheck"));
	}

	/// <summary>
	/// プレログイン前の待機
	/// </summary>
	private IEnumerator PreLoginStandBy()
	{
		// PreLogin is reached only once CheckPermissions finishes, which does not happen while a
		// refused permission keeps isPermissionDenied set.
		yield return StartCoroutine(CheckPermissions());
		PreLogin();
	}

	/// <summary>
	/// ログイン前の処理
	/// </summary>
	private void PreLogin()
	{
		PushNoticePlugin.PushNotice();

		// The asset loader's thread pool is set up and its temporary files removed before any
		// login request is sent.
		AssetLoader.InitializeThreadPool();
		AssetLoader.CleanTemporaryFile();

		// The loading indicator is parented under the object named UI Root and reset to zero
		// position, identity rotation and unit scale, so it sits at that root's origin.
		loadingStatus				= (Instantiate (prefabLoading) as GameObject).GetComponent<LoadingStatus>();
		loadingStatus.transform.parent		= GameObject.Find("UI Root").transform;
		loadingStatus.transform.localPosition	= new Vector3(0, 0, 0);
		loadingStatus.transform.localRotation	= Quaternion.identity;
		loadingStatus.transform.localScale	= new Vector3(1, 1, 1);

		simInfo = AndroidSimInfo.GetSimInfo();
		appVersion = BundleVersion.getBundleVersion;
		appPlayerId = 0;

		if (!GamePlayerPrefs.KeyExists("effectCheck")) {
			//保存されていない場合はゲーム開始時から保存しておく
			GamePlayerPrefs.Save("effectCheck", "1");
		}
		if (!GamePlayerPrefs.KeyExists("otherEffectCheck")) {
			//保存されていない場合はゲーム開始時から保存しておく
			GamePlayerPrefs.Save("otherEffectCheck", "1");
		}
		if (!GamePlayerPrefs.KeyExists("allLowSpecCheck")) {
			//保存されていない場合はゲーム開始時から保存しておく
			GamePlayerPrefs.Save("allLowSpecCheck", "0");
		}
		if (!GamePlayerPrefs.KeyExists("pushCheck")) {
			//保存されていない場合はゲーム開始時から保存しておく
			GamePlayerPrefs.Save("pushCheck", "1");
		}
		effectSetting = int.Parse(GamePlayerPrefs.Get("effectCheck"));
		otherEffectSetting = int.Parse(GamePlayerPrefs.Get("otherEffectCheck"));
		allLowSpecSetting = int.Parse(GamePlayerPrefs.Get("allLowSpecCheck"));
		pushSetting = int.Parse(GamePlayerPrefs.Get("pushCheck"));

		// A saved auth code, if any, goes into checkAuthCode so Login sends it; otherwise it stays
		// empty.
		if (GamePlayerPrefs.KeyExists (GamePlayerPrefs.CheckAuthCode)) {
			checkAuthCode = GamePlayerPrefs.Get (GamePlayerPrefs.CheckAuthCode);
		}

		StartCoroutine("Login");
		// Convert.ToBoolean accepts "true" or "false" in any case and throws on other text.
		battle_enable = System.Convert.ToBoolean(Config.Get("Application", "BattleEnable"));
	}

	/// <summary>
	/// ログイン処理
	/// 未登録のプレイヤーはマスターデータと翻訳データを取得してからユーザ登録へ
	/// </summary>
	private IEnumerator Login ()
	{
		// Error dialogs for these requests are parented to PanelMain.
		GameObject parentDialog = GameObject.Find("PanelMain");
		// The URL scheme's SetRalbenorId of an app that it started comes before PreLogin, whose Login sends the ID saved.
		if ((object)loadingStatus == null) yield break;
		loadingStatus.UpdateProgress(1);
		// A Ralbenor ID saved earlier, including one stored by SetRalbenorId, is loaded so it goes
		// out with the login request.
		if (GamePlayerPrefs.KeyExists (GamePlayerPrefs.RalbenorId)) {
			ralbenorId = GamePlayerPrefs.Get (GamePlayerPrefs.RalbenorId);
		}
		var data = new Dictionary<string, string>();
		data["player_id"] = GamePlayerPrefs.Get (GamePlayerPrefs.PlayerId);
		data["check_auth_code"] = checkAuthCode;
		data["ralbenor_id"] = ralbenorId;

		loadingStatus.UpdateProgress(2);
		RequestController req = RequestController.Create (Api.RequestApi.Login, data);
		req.errorDialogParent = parentDialog;
		req.openErrorDialogApi = false;
		yield return StartCoroutine (req.SendRequest ());
		// An ApiFailed error with UndefinedUuId means the server does not know this player. It is
		// not treated as an error: data is still fetched, and then the registration scene opens.
		// Any other error shows the dialog and ends the chain, so loginSuccess stays false.
		bool isUnregistered = req.errorType == RequestError.Type.ApiFailed && req.apiFailedCode == Api.FailedCode.UndefinedUuId;
		if (req.error && !isUnregistered) {
			req.OpenErrorDailog();
			yield break;
		}
		Dictionary<string, object> result = req.apiResult;

		loadingStatus.UpdateProgress(3);
		// Master data must load before RequestLanguage, because UpdateMasterData creates a fresh
		// MasterData that would discard the entries RequestLanguage adds.
		yield return StartCoroutine (UpdateMasterData ());
		loadingStatus.UpdateProgress(4);
		yield return StartCoroutine (RequestLanguage (parentDialog));
		if (isUnregistered) {
			SceneLoader.LoadLevel ("UserRegist");
			yield break;
		}

		// For a registered player the login result becomes userData, and its player id is stored
		// in prefs so the next Login sends it.
		userData = new UserData (result);
		appPlayerId = userData.GetInt (Api.Key.PlayerID);
		acountData = new AcountData (userData.GetInt (Api.Key.UserID), appPlayerId);
		GamePlayerPrefs.Save (GamePlayerPrefs.PlayerId, appPlayerId.ToString ());
		loadingStatus.UpdateProgress(5);
		// Started by name and not awaited, so Login ends here and the chain continues in
		// RemoveInvalidAssetBundles.
		StartCoroutine ("RemoveInvalidAssetBundles");
	}

	/// <summary>
	/// 不要なAssetBundleの削除
	/// </summary>
	/// <returns></returns>
	private IEnumerator RemoveInvalidAssetBundles ()
	{
		loadingStatus.UpdateProgress(6);

		// Maps the expected cache path of each bundle to its checksum; a later entry for the same
		// path overwrites the earlier one.
		Dictionary<string, int> assetBundleChecksumTable = new Dictionary<string, int> ();

		// すべてのAssetBundleのパスを格納する(pathでチェックするのでバリエーションがあれば上書き/それ以外は削除する)
		foreach (Dictionary<string, string> assetBundleVersion in GameData.masterData.GetList ("asset_bundle_version")) {
			// For example, a bundle_name of "ui/common" maps to
			// "<temporaryCachePath>/ui/common.ab".
			string path = string.Format("{0}/{1}.ab", Application.temporaryCachePath, assetBundleVersion ["bundle_name"]);

			assetBundleChecksumTable [path] = assetBundleVersion ["checksum_android"].ToInt ();
		}

		// RemoveInvalidAssetBundleAsync is polled once per frame until it returns false.
		while (AssetLoader.RemoveInvalidAssetBundleAsync (assetBundleChecksumTable)) {
			yield return null;
		}
		// Clearing the table before the second pass means that pass works from the audio entries
		// alone.
		assetBundleChecksumTable.Clear ();

		// AudioListのパスを格納する
		AudioList audioList = Resources.Load<AudioList> ("AudioXLS/AudioList");
		foreach (AudioList.Sheet sheet in audioList.sheets) {
			foreach (AudioList.Param bgmParam in sheet.list) {
				string path = string.Format("{0}/{1}.ab", Application.temporaryCachePath, bgmParam.path);

				assetBundleChecksumTable [path] = bgmParam.checksum_android;
			}
		}

		while (AssetLoader.RemoveInvalidAssetBundleAsync (assetBundleChecksumTable)) {
			yield return null;
		}

		// Started by name rather than awaited; the chain goes on to ad setup and then
		// LoginSucceed.
		StartCoroutine ("StartAdsSetting");
	}

	private IEnumerator StartAdsSetting ()
	{
		yield return StartCoroutine ("AdsSetting");
		LoginSucceed();
	}

	/// <summary>
	/// ログインに成功した時の処理
	/// </summary>
	private void LoginSucceed ()
	{
		// In tutorial mode the loading screen stays visible after login.
		if (!isTutorial) {
			loadingStatus.gameObject.SetActive(false);
		}
		loginSuccess = true;
	}
	
	/// <summary>
	/// ロードされた時
	/// </summary>
	/// <param name="level"></param>
	private void OnLevelWasLoaded(int level)
	{
		// Nothing happens on scene 0, before any userData exists, or when ValidationStore returns
		// true; otherwise the player is sent back to Title.
		if (level == 0 || userData == null || userData.ValidationStore() == true) {
			return;
		}

		SceneLoader.LoadLevel ("Title");
	}

	/// <summary>
	/// サーバーにアクセスせずに開発確認をしたい場合に使用
	/// </summary>
	/// <returns></returns>
	private IEnumerator ForDebug ()
	{
		// Builds fixed sample account and user data with an empty MasterData instead of calling
		// the server, then sets loginSuccess after three seconds.
		masterData = new MasterData ();

		Dictionary<string, object> store = new Dictionary<string, object>();
		acountData = new AcountData (1000, 1000);
		store["failed"] = "0";
		store["user_id"] = "10000";
		store["player_id"] = "10000";
		store["nickname"] = "テストユーザ10000";
		store["hp"] = "6";
		store["last_heal_time"] = "0";
		store["coin_purchase"] = "10";
		store["coin_give"] = "5";
		store["coin_sum"] = "15";
		store["equip_character_id"] = "1";
		store["equip_character_lv"] = "2";
		store["equip_card_id"] = "3";
		store["equip_card_lv"] = "4";
		store["medal"] = "100";
		store["level"] = "10";
		store["exp"] = "1000";
		store["character"] = "[{\"id\": \"1\",\"lv\": \"12\",\"num\": \"1\"},{\"id\": \"2\",\"lv\": \"5\",\"num\": \"1\"},{\"id\": \"3\",\"lv\": \"3\",\"num\": \"1\"},{\"id\": \"4\",\"lv\": \"11\",\"num\": \"1\"}]";
		store["card"] = "[{\"id\": \"10\",\"lv\": \"10\",\"num\": \"1\"},{\"id\": \"20\",\"lv\": \"20\",\"num\": \"1\"}]";
		store["item"] = "[{ \"id\":\"100\", \"lv\": \"0\", \"num\": \"1000\" },{ \"id\":\"200\", \"lv\": \"0\", \"num\": \"200\" }]" ;
		userData = new UserData (store);

		yield return new WaitForSeconds (3.0f);
		loginSuccess = true;
	}

	/// <summary>
	/// 再ログイン処理
	/// </summary>
	public void ReLogin (bool isTutorialFlg = false)
	{
		// The flag is read only at the end of the chain, in LoginSucceed, where it decides whether
		// the loading screen is hidden.
		isTutorial = isTutorialFlg;
		StartCoroutine("Login");
	}

	/// <summary>
	/// エラーダイアログを表示する(Titleシーン以外で)
	/// </summary>
	private void ShowErrorDialog ()
	{
		// Turns on the TitleErrorDialog child of PanelError when that panel exists, then calls
		// Destroy(this), which removes only this script, not its game object.
		GameObject panelError = GameObject.Find("PanelError");
		GameObject child = null;
		if (panelError) {
			child = panelError.transform.Find ("TitleErrorDialog").gameObject;
		}

		if (child) {
			child.SetActive (true);
		}

		Destroy (this);
	}

	public void ResetLogin ()
	{
		// Loading Title is the whole reset; the static session fields keep their values.
		SceneLoader.LoadLevel ("Title");
	}


	//URLスキームによるRalbenorID設定
	public void SetRalbenorId (string RalbenorId)
	{
		ralbenorId = RalbenorId;
		// The new ID is saved before Login starts, so Login's prefs read picks it up.
		GamePlayerPrefs.Save (GamePlayerPrefs.RalbenorId, ralbenorId);
		isRalbenorIdSet = true;
		StartCoroutine ("Login");
	}

	//URLスキームによるRalbenorID更新
	public void UpdateRalbenorId (string RalbenorId){
		// Unlike SetRalbenorId, this stores the ID without starting Login and may run the takeover
		// request instead.
		ralbenorId = RalbenorId;
		GamePlayerPrefs.Save (GamePlayerPrefs.RalbenorId, ralbenorId);
		isRalbenorIdSet = true;
		// isRalbenorIdSet was set just above, so only the empty-ID check decides the branch.
		if (isRalbenorIdSet && ralbenorId != string.Empty) {
			StartCoroutine ("UpdateRalbenorIdCoroutine");
		} else {
			SceneLoader.LoadLevel ("Title");
		}
	}

	private IEnumerator UpdateRalbenorIdCoroutine()
	{

		GameObject parentDialog = GameObject.Find("PanelMain");

		RequestController req = RequestController.Create (Api.RequestApi.TakeoverRalbenor);
		req.errorDialogParent = parentDialog;
		req.openErrorDialogApi = false;

		// Any failure is silent: the player goes back to Title with userData unchanged.
		yield return StartCoroutine (req.SendRequest ());

		if (req.error) {
			// エラー表示せずにログイン画面に戻す
			SceneLoader.LoadLevel ("Title");
			yield break;
		}

		// ユーザーデータを再作成
		Dictionary<string, object> apiResult = req.apiResult;
		// After a successful takeover, userData is rebuilt from the response and the saved player
		// id is removed before Title loads.
		userData = new UserData (apiResult);

		GamePlayerPrefs.Delete(GamePlayerPrefs.PlayerId);

		SceneLoader.LoadLevel ("Title");
	}


	public IEnumerator UpdateMasterData ()
	{
		// Starts from an empty MasterData and merges each part into it. On a failed part it loads
		// Title and stops, leaving masterData holding only the parts fetched so far.
		masterData = new MasterData ();

		foreach (int index in masterDataPartID) {
			var data = new Dictionary<string, string>();
			data["part_id"] = index.ToString();
			var req = RequestController.Create (Api.RequestApi.GetMasterDataApart, data);
			
			yield return StartCoroutine (req.SendRequest ());
			if (req.error) {
				SceneLoader.LoadLevel("Title");
				yield break;
			}

			masterData.MakeDictionary (req.apiResult ["master_data"] as Dictionary<string, object> );

			// master_version is optional per part; each part that sends it passes its value to
			// SetMasterVersion.
			if (req.apiResult.ContainsKey ("master_version")) {
				masterData.SetMasterVersion (int.Parse (req.apiResult ["master_version"].ToString ()));
			}
		}

		yield return 0;
	}

	private void OnEnable() {
		// Subscribed here and removed in OnDisable, so errors are logged only while this component
		// is enabled.
		Application.logMessageReceived += LogHandler;
	}

	private void OnDisable() {
		Application.logMessageReceived -= LogHandler;
	}

	private void LogHandler(string logString, string stackTrace, LogType type) {
		switch (type) {
			case LogType.Error:
			case LogType.Exception:
				// Only Error and Exception entries reach ErrorLogger, and any exception it throws
				// is swallowed so it cannot escape the log callback.
				try {
					ErrorLogger.Write (logString, stackTrace, type);
				} catch (Exception) {}
			break;
		};
	}

	// メンテナンスかどうか
	public static bool IsMaintenance (MaintePattern pattern)
	{
		switch (pattern) {
			case MaintePattern.Purchase:
				// Any non-empty message counts as maintenance; null and empty both mean no
				// maintenance.
				return string.IsNullOrEmpty (mainteMessagePurchase) ? false : true;
			case MaintePattern.Ralbenor:
				return string.IsNullOrEmpty(mainteMessageRalbenor) ? false : true;
			default:
				return false;
		}
	}

	// メンテナンスメッセージを返す
	public static string MainteMessase (MaintePattern pattern)
	{
		// Returns string.Empty, never null, when that area is not in maintenance.
		if (!IsMaintenance (pattern)) {
			return string.Empty;
		}
		switch (pattern) {
			case MaintePattern.Purchase:
				return mainteMessagePurchase;
			case MaintePattern.Ralbenor:
				return mainteMessageRalbenor;
			default:
				return string.Empty;
		}
	}

	private void SetAdFox()
	{
	}

	private IEnumerator AdsSetting()
	{
		AdColonyManager.Initialize();
		yield return null;

		UnityAdsManager.Initialize();
		yield return null;

		int cnt = 0;
		// Waits only while neither ad manager reports ready, checking every 0.5 s up to 10 times.
		// One ready manager ends the wait early, and after about 5 s the chain moves on even if
		// neither is ready.
		while (!AdColonyManager.IsInitialized() && !UnityAdsManager.IsInitialized()) {
			if (10 > cnt) {
				yield return new WaitForSeconds (0.5f);
				++cnt;
			} else {
				break;
			}
		}
	}

	/// <summary>
	/// 翻訳データ
	/// </summary>
	public static Language language { get; private set; }
	
	/// <summary>
	/// L10N用の翻訳データをセットする
	/// </summary>
	/// <param name="languageData">Language data.</param>
	private void SetLanguage(List<object> languageData)
	{
		language = new Language(languageData);
	}
	
	/// <summary>
	/// 翻訳データをリクエストで取得する
	/// </summary>
	private IEnumerator RequestLanguage(GameObject parentDialog)
	{
		// Sends no parameters; error dialogs are opened explicitly below, under the given parent.
		RequestController request = RequestController.Create(Api.RequestApi.Language);
		request.errorDialogParent = parentDialog;
		request.openErrorDialogApi = false;
		yield return StartCoroutine(request.SendRequest());
		
		// On failure the error dialog is shown and nothing below runs, so the language data, L10n
		// and the two master data tables keep their earlier contents.
		if (request.error) {
			request.OpenErrorDailog();
			yield break;
		}
		
		// The response must hold language as a list and dictionary as a string-keyed dictionary,
		// or these casts throw. The asset_bundle_version table set here is the one
		// RemoveInvalidAssetBundles later reads.
		this.SetLanguage((List<object>)request.apiResult["language"]);
		masterData.UpdateMasterData("asset_bundle_version", request.apiResult["asset_bundle_version"]);
		masterData.UpdateMasterData("cosplay_base", request.apiResult["cosplay_base"]);
		L10n.Initialize((Dictionary<string, object>)request.apiResult["dictionary"]);

		yield return null;
	}

	#region パーミッション関連
	/// <summary>
	/// パーミッションの確認
	/// </summary>
	private IEnumerator CheckPermissions ()
	{
		// 連絡先
		isPermissionGranted = false;
		// Each of the four checks follows the same pattern: clear the flag, ask
		// PermissionController, then wait a frame at a time until a callback sets the flag. A
		// refusal goes through PermissioinAlert, which also sets the flag, so the next check still
		// runs.
		var permissionCode = PermissionController.PermissionCode.Contacts;
		PermissionController.CheckPermissionOnly (
			permissionCode,
			(PermissionController.PermissionCode permissionCd) => {
				isPermissionGranted = true;
			},
			(PermissionController.PermissionCode permissionCd) => {
				PermissioinAlert(permissionCd);
			}
		);

		while (!isPermissionGranted) {
			yield return null;
		}

		// 外部ストレージ
		isPermissionGranted = false;
		permissionCode = PermissionController.PermissionCode.WriteExtarnalStorage;
		PermissionController.CheckPermissionOnly (
			permissionCode,
			(PermissionController.PermissionCode permissionCd) => {
				isPermissionGranted = true;
			},
			(PermissionController.PermissionCode permissionCd) => {
				PermissioinAlert(permissionCd);
			}
		);

		while (!isPermissionGranted) {
			yield return null;
		}

		// 電話へのアクセス
		isPermissionGranted = false;
		permissionCode = PermissionController.PermissionCode.ReadPhoneState;
		PermissionController.CheckPermissionOnly (
			permissionCode,
			(PermissionController.PermissionCode permissionCd) => {
				isPermissionGranted = true;
			},
			(PermissionController.PermissionCode permissionCd) => {
				PermissioinAlert(permissionCd);
			}
		);

		while (!isPermissionGranted) {
			yield return null;
		}

		// 位置情報へのアクセス
		isPermissionGranted = false;
		permissionCode = PermissionController.PermissionCode.AccessFineLocation;
		PermissionController.CheckPermissionOnly (
			permissionCode,
			(PermissionController.PermissionCode permissionCd) => {
				isPermissionGranted = true;
			},
			(PermissionController.PermissionCode permissionCd) => {
				PermissioinAlert(permissionCd);
			}
		);

		while (!isPermissionGranted) {
			yield return null;
		}

		// If any of the four was refused, a dialog is shown whose close action opens the settings
		// and quits. Meanwhile this coroutine waits in 5-second steps while isPermissionDenied
		// stays set, so PreLogin does not start.
		if (isPermissionDenied) {
			PermissioinDenied (PermissionController.PermissionCode.Unknown);
			while (isPermissionDenied) {
				yield return new WaitForSeconds (5.0f);
			}
		}

		// PermissionController is torn down only after all four checks and the refusal handling
		// are done.
		PermissionController.Destroy();
	}

	/// <summary>
	/// パーミッションの許可時のコールバック
	/// </summary>
	/// <param name="permissionCode">Permission code.</param>
	private void PermissionGranted(PermissionController.PermissionCode permissionCode) {
		// Same effect as the grant callbacks in CheckPermissions; it leaves isPermissionDenied
		// alone.
		isPermissionGranted = true;
	}

	/// <summary>
	/// パーミッションの拒否
	/// </summary>
	private void PermissioinDenied (PermissionController.PermissionCode permissionCode)
	{
		// Opens the Common dialog under PanelMain; closing it opens the permission settings and
		// then quits the application.
		GameObject parentDialog = GameObject.Find("PanelMain");
		GameObject panel = DialogController.Open (parentDialog, "Common", false);
		DialogCommon dialog = panel.transform.FindChild (DialogBase.childName).GetComponent<DialogCommon> ();
		dialog.closeDialogResult = () => {
			PermissionController.SettingDetail ();
			Application.Quit ();
		};
		dialog.Display (L10nSystemLang.Get ("ゲームプレイに必要な情報への\nアクセス許可が確認できませんでした\nアクセス許可をお願いします\n\nなお、下記の方法でユーザー様ご自身でも\n設定を変更することが可能です\n\n設定方法 : 設定 > アプリ > クレしんラン > 許可\n\nOKボタンを押すとアプリを終了します"));
	}

	/// <summary>
	/// パーミッションのditalの表示
	/// </summary>
	private void PermissioinAlert (PermissionController.PermissionCode permissionCode)
	{
		// A code with no entry in permissionDescriptions shows no alert but is still recorded as
		// refused. Setting isPermissionGranted as well lets the wait loop in CheckPermissions end.
		if (permissionDescriptions.ContainsKey(permissionCode)) {
			string title = L10nSystemLang.Get(permissionDescriptions[permissionCode]["title"]);
			string message = L10nSystemLang.Get(permissionDescriptions[permissionCode]["body"]);
			Binding.AlertView (title, message);
		}
		isPermissionDenied = true;
		isPermissionGranted = true;
	}
	#endregion パーミッション関連

	/// <summary>
	/// Pay pal/Pay ecosの商品一覧
	/// String JSONを取得し、masterData
	/// </summary>
	public static void SetProductId (string argumentString)
	{
		// Expects a JSON object keyed by product_id, each value holding price and optionally name;
		// an empty object changes nothing.
		Dictionary<string, object> argumentDic = (Dictionary<string, object>) Conversion.Json.Decode(argumentString);
		if (argumentDic.Count == 0) {
			return ;
		}
		List<Dictionary<string, string>> paymentCoinList = masterData.GetList ("payment_coin");
		var cloneList = new List<object>();
		bool notFound = true;
		foreach (Dictionary<string, string> paymentCoin in paymentCoinList) {
			// notFound starts true and is cleared when any payment_coin entry has no matching
			// product, which stops the loop and skips the update. The table is replaced only when
			// every entry was matched.
			if (!argumentDic.ContainsKey (paymentCoin["product_id"])) {
				notFound = false;
				break;
			}

			var dic = (Dictionary<string, object>) argumentDic[paymentCoin["product_id"]];
			paymentCoin ["price"] = dic ["price"].ToString ();
			if (dic.ContainsKey ("name")) {
				// coin_num keeps only the digits of the store name, and each digit run in the
				// local name is replaced by it. For example, a store name "120 coins" gives
				// coin_num "120" and turns a local "100 coins" into "120 coins".
				paymentCoin ["coin_num"] = System.Text.RegularExpressions.Regex.Replace(dic["name"].ToString(), @"[^\d]", string.Empty);
				paymentCoin ["name"] = System.Text.RegularExpressions.Regex.Replace(paymentCoin["name"], @"[\d]+", paymentCoin["coin_num"]);
			}
			cloneList.Add(Util.ConvertDictionaryStringToObject(paymentCoin));
		}

		if (notFound) {
			masterData.UpdateMasterData ("payment_coin", cloneList);
			isProductList = true;
		}
	}
	
	/// <summary>
	/// Set true once SetProductId has replaced the payment_coin table; nothing in this class resets
	/// it.
	/// </summary>
	public static bool isProductList;
}
