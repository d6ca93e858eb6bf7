/*
 * Gathers the key names the game stores in Unity PlayerPrefs and wraps PlayerPrefs reads, writes
 * and deletes. Values are always strings. The Dict helpers keep a whole JSON object under one key:
 * they decode it with Conversion.Json, change one entry, re-encode it and save it. Every save
 * flushes PlayerPrefs straight away, so each Save or SaveDictValue call writes to disk. A key that
 * was never written reads back as an empty string, and the Dict helpers treat that as an empty
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlayerPrefs {
#region Constants

	/// <summary>
	/// These are plain static fields rather than const, so other code could reassign them, and
	/// reads and writes would then use a different key.
	/// </summary>
	public static string Uuid = "uuid";
	public static string RalbenorId = "ralbenorId";
	public static string PlayerId = "playerId";
	public static string CheckAuthCode = "check_auth_code";
	public static string LastNoticeId = "lastNoticeId";
	public static string LastNoticeExtraId = "lastNoticeExtraId";
	public static string MasterDataIv1 = "masterData1_1";
	public static string MasterDataIv2 = "masterData1_2";
	public static string MasterDataIv3 = "masterData1_3";
	public static string DebugApiUrl = "debug_api_url";
	public static string AgeVerifyCulc = "age_verify_culc";
	public static string CosplaySortRare = "cosplay_sort_rare";
	public static string CosplaySortSkill = "cosplay_sort_skill";
	public static string SupporterSortRare = "supporter_sort_rare";
	public static string SupporterSortSkill = "supporter_sort_skill";

	public static string SortCosplaySkill = "sort_cosplay_skill";
	public static string SortCosplayTab = "sort_cosplay_tab";
	public static string SortCosplayOnlyHas = "sort_cosplay_only_has";
	public static string SortSupporterSkill = "sort_supporter_skill";
	public static string SortSupporterTab = "sort_supporter_tab";
	public static string SortSupporterOnlyHas = "sort_supporter_only_has";

	public static string BattleCosplaySortRare = "battle_cosplay_sort_rare";
	public static string BattleSupporterSortRare = "battle_supporter_sort_rare";

	public static string SortBattleCosplaySkill = "sort_battle_cosplay_skill";
	public static string SortBattleCosplayTab = "sort_battle_cosplay_tab";
	public static string SortBattleCosplayOnlyHas = "sort_battle_cosplay_only_has";
	public static string SortBattleSupporterSkill = "sort_battle_supporter_skill";
	public static string SortBattleSupporterTab = "sort_battle_supporter_tab";
	public static string SortBattleSupporterOnlyHas = "sort_battle_supporter_only_has";

	/// <summary>
	/// The number in each of these keys equals one of the AdultBase.AdultChara values, so there is
	/// one sort setting per adult character.
	/// </summary>
	public static string SortAdultRare1000 = "sort_adult_rare_1000";
	public static string SortAdultRare2000 = "sort_adult_rare_2000";
	public static string SortAdultRare3000 = "sort_adult_rare_3000";
	public static string SortAdultOnlyHas1000 = "sort_adult_only_has_1000";
	public static string SortAdultOnlyHas2000 = "sort_adult_only_has_2000";
	public static string SortAdultOnlyHas3000 = "sort_adult_only_has_3000";
	
	public static string AssetBundleDownloadType1 = "asset_bundle_download_type_1";
	public static string AssetBundleDownloadType2 = "asset_bundle_download_type_2";
	public static string AssetBundleDownloadTypeAudio = "asset_bundle_download_type_audio";
    public static string LastAppVersion = "last_app_version";

    public static string Language = "language";
    public static string InquiryPermit = "inquiry_permit";
    public static string GalaxyTutorial = "galaxy_tutorial";

#endregion

#region Methods

	/// <summary>
	/// PlayerPrefs.GetString returns an empty string for a missing key, so callers can't tell a
	/// missing key from a stored empty value.
	/// </summary>
	public static string Get(string key) {
		return PlayerPrefs.GetString(key);
	}

	public static bool KeyExists(string key) {
		return PlayerPrefs.HasKey(key);
	}

	/// <summary>
	/// PlayerPrefs.Save is called after every set, so a burst of Save calls flushes to disk once
	/// per call.
	/// </summary>
	public static void Save(string key, string value) {
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The HasKey check means deleting a key that is not there does nothing.
	/// </summary>
	public static void Delete(string key) {
		if(KeyExists(key)) {
			PlayerPrefs.DeleteKey(key);
		}
	}

	/// <summary>
	/// The cast expects the stored JSON to decode to an object. Stored JSON that decodes to an
	/// array or a scalar makes the cast throw.
	/// </summary>
	public static Dictionary<string, object> GetDict(string key) {
		string jsonStr = Get(key);
		if( jsonStr != string.Empty ) {
			return (Dictionary<string, object>)Conversion.Json.Decode(jsonStr);
		}
		return new Dictionary<string, object>();
	}
	/// <summary>
	/// Each call decodes the whole stored JSON again, and it returns an empty string when the entry
	/// is missing.
	/// </summary>
	public static string GetDictValue(string key, string keyName) {
		Dictionary<string, object> dict = GetDict(key);
		if(dict.ContainsKey(keyName)) {
			return dict[keyName].ToString();
		}
		return string.Empty;
	}
	public static void SaveDict(string key, Dictionary<string, object> dict) {
		Save(key, Conversion.Json.Encode(dict));
	}
	/// <summary>
	/// This reads the dictionary, modifies it and writes it back, so each call re-encodes and
	/// flushes the whole object. Values are stored as strings, even when the existing entry held
	/// another type.
	/// </summary>
	public static void SaveDictValue(string key, string keyName, string value) {
		Dictionary<string, object> dict = GetDict(key);
		dict[keyName] = value;
		SaveDict(key, dict);
	}
	/// <summary>
	/// It writes back only when the entry existed, so removing a missing entry leaves PlayerPrefs
	/// untouched.
	/// </summary>
	public static void DeleteDictValue(string key, string keyName) {
		Dictionary<string, object> dict = GetDict(key);
		if(dict.ContainsKey(keyName)) {
			dict.Remove(keyName);
			SaveDict(key, dict);
		}
	}

#endregion
}
