/*
 * Static helpers shared across the game, grouped by concern: number rounding and list, dictionary
 * and string conversions; Unix-time arithmetic and countdown or elapsed-time labels that all
 * measure against CurrentTime in UTC; weighted and probability-based random choices built on
 * UnityEngine.Random; MD5 and SHA1 hashing with hex output; and lookups that turn mission ids,
 * mission unit types and the stored language setting into localization keys or sprite names. The
 * time formatters build on one another. The DateTime overloads convert to Unix seconds, subtract
 * the current time and pass the remaining seconds to the int overloads, which pick a format. The
 * asset bundle helpers only add the configured bundle base URL before forwarding to AssetLoader.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UniLinq;

public class Util
{
    /// <summary>
    /// Values 1 to 7 select localization keys in MissionUnitFromUnitType; any other value cast to
    /// this enum falls to its default branch.
    /// </summary>
    public enum MissionUnitType
    {
        Type1 = 1, //その他
        Type2 = 2, //その他
        Type3 = 3, //その他
        Type4 = 4, //獲得,取得
        Type5 = 5, //獲得,取得
        Type6 = 6, //獲得,取得
        Type7 = 7, //その他
    }

    /// <summary>
    /// Reference point for DateTimeToUnixTime; it is marked UTC so that subtracting it from a UTC
    /// time gives seconds since the epoch.
    /// </summary>
    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Parallel to missionItems: both are indexed by missionId / 10 - 2 and hold 13 localization
    /// keys each, so an entry's unit and its item share a position.
    /// </summary>
    private static string[] missionUnits = new string[] {"m","こ","こ","こ","こ","こ","こ","こ","体","体","体","回","回"};
    private static string[] missionItems = new string[] {"きょり","おかし","こんぺいとう","キャンディ","クッキー","ドーナツ", "ケーキ", "チョコビ", "やさい", "ピーマン", "ニンジン", "ダブルジャンプ", "ジャンプ"};
    private object md5Glue = new MD5CryptoServiceProvider();
    private object sha1Glue = new SHA1CryptoServiceProvider();

    /// <summary>
    /// Every ideographic (full-width) space, interior ones included, becomes an ASCII space before
    /// the ends are trimmed; a null str throws NullReferenceException.
    /// </summary>
    public static string Trim(string str)
    {
        return str.Replace("　", " ").Trim();
    }

    public static void PrintF(Dictionary<string, object> dict)
    {
        foreach(KeyValuePair<string, object> kv in dict)
        {
        }
    }
    public static void PrintFAll(Dictionary<string, object> dict)
    {
        string debugStr = string.Empty;
        int loopCount = 0;
        foreach(KeyValuePair<string, object> kv in dict)
        {
            debugStr += string.Format(" [{0}] {1} : {2}", loopCount++, kv.Key, kv.Value.ToString());
        }
    }
    public static void PrintFAll(Dictionary<string, string> dict)
    {
        string debugStr = string.Empty;
        int loopCount = 0;
        foreach(KeyValuePair<string, string> kv in dict)
        {
            debugStr += string.Format(" [{0}] {1} : {2}", loopCount++, kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// Truncates toward zero at iDigits decimal places: 1.237 with 2 digits gives Floor(123.7) /
    /// 100 = 1.23, and -1.237 gives Ceil(-123.7) / 100 = -1.23. A negative iDigits truncates to
    /// tens, hundreds and so on, so 1234 with -1 gives 1230.
    /// </summary>
    public static float ToRoundDown(float dValue, int iDigits=0)
    {
        float dCoef = Mathf.Pow(10, iDigits);
        return ((dValue>0) ? Mathf.Floor(dValue * dCoef) : Mathf.Ceil(dValue * dCoef)) / dCoef;
    }

    /// <summary>
    /// Rounds away from zero, mirroring ToRoundDown: 1.231 with 2 digits gives Ceil(123.1) / 100 =
    /// 1.24, and -1.231 gives Floor(-123.1) / 100 = -1.24; zero stays zero.
    /// </summary>
    public static float ToRoundUp(float dValue, int iDigits=0)
    {
        float dCoef = Mathf.Pow(10, iDigits);
        return ((dValue>0) ? Mathf.Ceil(dValue * dCoef): Mathf.Floor(dValue * dCoef)) / dCoef;
    }
    
    public static List<Dictionary<string, object>> ConvertListObjectToDictionary(List<object> obj)
    {
        // Each element is cast directly, so any element that is not a Dictionary<string, object>
        // throws InvalidCastException, while null elements stay null.
        return obj.ConvertAll<Dictionary<string, object>>((object o) => { return (Dictionary<string, object>)o; });
    }
    public static string ConvertListToString(List<int> list)
    {
        return ConvertListToString(list, ",");
    }
    public static string ConvertListToString(List<int> list, string delimiter)
    {
        // For example, [1, 2, 3] becomes "1,2,3" with the default delimiter; an empty list yields
        // an empty string.
        return string.Join(delimiter, list.ConvertAll<string>((int v) => { return v.ToString(); }).ToArray());
    }
    public static List<int> ConvertStringToList(string str)
    {
        return ConvertStringToList(str, new char[] { ',' });
    }
    public static List<int> ConvertStringToList(string str, char[] delimiter)
    {
        // RemoveEmptyEntries drops empty pieces, so "1,,2," yields [1, 2]; any piece that is not
        // an integer makes int.Parse throw FormatException.
        List<string> tempList = new List<string>(str.Split(delimiter, StringSplitOptions.RemoveEmptyEntries));

        return tempList.ConvertAll<int>((string s) => { return int.Parse(s); });
    }
    public static Dictionary<string, string> ConvertDictionaryObjectToString(Dictionary<string, object> dict)
    {
        Dictionary<string, string> returnValue = new Dictionary<string, string>(dict.Count);
        foreach( KeyValuePair<string, object> kv in dict )
        {
            // Values are turned into text with ToString, so a null value throws
            // NullReferenceException; keys are copied unchanged.
            returnValue[kv.Key] = kv.Value.ToString();
        }
        
        return returnValue;
    }
    public static Dictionary<string, object> ConvertDictionaryStringToObject(Dictionary<string, string> dict)
    {
        Dictionary<string, object> returnValue = new Dictionary<string, object>(dict.Count);
        foreach( KeyValuePair<string, string> kv in dict )
        {
            returnValue[kv.Key] = kv.Value;
        }
        
        return returnValue;
    }

    public static DateTime DateTimeNow()
    {
        // サーバー側の処理で UTC で操作しているため、変更してはならない
        // クライアント=Unityユーザー毎に取得したタイムゾーンの取るので、CurrentTime()等と一緒に統一している
        // 必ず UTC で時刻を取得・比較すること！
        return DateTime.UtcNow;
    }

    /** 現在時刻のUnixTimeを返す */
    public static int CurrentTime()
    {
        // The long seconds value is narrowed to int, so the result is whole seconds since the
        // epoch.
        return (int)DateTimeToUnixTime(DateTimeNow());
    }

    public static int LastTime(DateTime datetime)
    {
        // Seconds from now until datetime: positive while it is still in the future, negative once
        // it has passed.
        return (int)DateTimeToUnixTime(datetime) - CurrentTime();
    }

    public static int LastTime(int unixtime)
    {
        return unixtime - CurrentTime();
    }

    public static string CurrentTimeToDateTimeFormat()
    {
        // Rebuilds the current time from whole Unix seconds, dropping the sub-second part, then
        // converts it to the device's local time zone. The format pattern is fetched through L10n,
        // so the pattern itself can be localized.
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        dt = dt.AddSeconds(CurrentTime()).ToLocalTime();
        return dt.ToString(L10n.Get("yyyy-MM-dd HH:mm:ss"));
    }

    public static string LastLoginText(DateTime datetime)
    {
        // Elapsed seconds since datetime. Anything under a minute, including zero or a future
        // time, shows the one-minute label. 150 seconds gives 150 / 60 = 2 minutes, 7300 gives 2
        // hours, and a day or more shows the fixed label.
        int passTime = Util.CurrentTime() - (int)DateTimeToUnixTime(datetime);
        if (passTime < 60) {
            return L10n.Get("1分前");
        }else if (passTime < 3600) {
            return L10n.Format("{0}分前", Mathf.FloorToInt(passTime / 60));
        }else if (passTime < 86400) {
            return L10n.Format("{0}時間前", Mathf.FloorToInt(passTime / 3600));
        }else {
            return L10n.Get("1日以上前");
        }
    }

    public static string LastTimeText(DateTime datetime)
    {
        return LastTimeText(datetime, false);
    }

    public static string LastTimeText(DateTime datetime, bool zeroTime)
    {
        int passTime = (int)DateTimeToUnixTime(datetime) - Util.CurrentTime();

        return LastTimeText(passTime, zeroTime);
    }

    /// <summary>
    /// Countdown label from remaining seconds. With zeroTime set, zero or negative returns an empty
    /// string; otherwise anything up to 1 shows 0:01. Under a minute, 45 gives 0:45; under an hour,
    /// 125 gives 2:05; under a day, 7300 gives 2 hours only; a day or more returns an empty string.
    /// </summary>
    public static string LastTimeText(int lastTime, bool zeroTime)
    {
        if (zeroTime && (lastTime < 1)) {
            return string.Empty;
        }
        if (lastTime <= 1) {
            return L10n.Get("0:01");
        } else if (lastTime < 60) {
            return L10n.Format("0:{0:D2}", lastTime);
        }else if (lastTime < 3600) {
            return L10n.Format("{0}:{1:D2}", Mathf.FloorToInt(lastTime / 60), lastTime % 60);
        }else if (lastTime < 86400) {
            return L10n.Format("{0}時間", Mathf.FloorToInt(lastTime / 3600));
        }else {
            return string.Empty;
        }
    }

    /// <summary>
    /// Under a day this defers to the countdown with zeroTime set, which reads the clock again.
    /// Exactly 86400 shows one day. Above that the count is 1 + whole days, so 90000 gives 2 days
    /// and 172800 gives 3.
    /// </summary>
    public static string LastDayTimeText(DateTime datetime)
    {
        int passTime = (int)DateTimeToUnixTime(datetime) - Util.CurrentTime();
        if (passTime < 86400) {
            return LastTimeText(datetime, true);
        }else if (passTime == 86400) {
            return L10n.Get("1日");
        }else {
            return L10n.Format("{0}日", (1 + Mathf.FloorToInt(passTime / 86400)));
        }
    }

    public static string LastTimestampText(int unixtime)
    {
        int passTime = unixtime - Util.CurrentTime();

        return LastTimestampTextFromLastTime1(passTime);
    }

    /// <summary>
    /// Negative time yields an empty string and under a minute shows 0:SS; from 60 seconds up the
    /// day, hour and minute text is used. LastTimestampTextFromLastTime2 differs only in showing
    /// seconds with a unit label.
    /// </summary>
    public static string LastTimestampTextFromLastTime1(int lastTime)
    {
        if( lastTime < 0 ) {
            return string.Empty;
        } else if (lastTime < 60) {
            return L10n.Format("0:{0:D2}", lastTime);
        } else {
            return LastTimestampFormat(lastTime);
        }
    }

    public static string LastTimestampTextFromLastTime2(int lastTime)
    {
        if( lastTime < 0 ) {
            return string.Empty;
        } else if (lastTime < 60) {
            return L10n.Format("{0}秒", lastTime);
        } else {
            return LastTimestampFormat(lastTime);
        }
    }

    /// <summary>
    /// Splits seconds into days, hours and minutes, appending only the non-zero parts and dropping
    /// leftover seconds: 90061 gives 1 day, 1 hour and 1 minute, and 86430 gives 1 day alone.
    /// Callers pass at least 60, so at least one part is present.
    /// </summary>
    private static string LastTimestampFormat(int lastTime)
    {
        int days = Mathf.FloorToInt(lastTime / 86400);
        lastTime = lastTime % 86400;
        int hours = Mathf.FloorToInt(lastTime / 3600);
        lastTime = lastTime % 3600;
        int minites = Mathf.FloorToInt(lastTime / 60);

        string ret = string.Empty;
        if (days > 0) {
            ret += L10n.Format("{0}日", days);
        }
        if (hours > 0) {
            ret += L10n.Format("{0}時間", hours);
        }
        if (minites > 0) {
            ret += L10n.Format("{0}分", minites);
        }

        return ret;
    }

    public static long DateTimeToUnixTime(DateTime dateTime__)
    {
        // SpecifyKind relabels the value as UTC without shifting it, so a Local or Unspecified
        // DateTime's clock reading is treated as UTC and ToUniversalTime then changes nothing. The
        // cast drops fractional seconds.
        DateTime datetime = DateTime.SpecifyKind(dateTime__, DateTimeKind.Utc);
        return (long)datetime.ToUniversalTime().Subtract(UnixEpoch).TotalSeconds;
    }

    public static void OpenStoreURL()
    {
        // The store address comes from the Url section of Config, under the GooglePlay key.
        Application.OpenURL(Config.Get("Url", "GooglePlay"));
    }

    /// <summary>
    /// Depth-first: sets the layer on trans itself, then recurses into every child, so the whole
    /// hierarchy below it ends up on the named layer.
    /// </summary>
    public static void ChangeLayersRecursively(Transform trans, string name)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach(Transform child in trans) {
            ChangeLayersRecursively(child, name);
        }
    }

    public static Pair<T1, T2> MakePair<T1, T2>(T1 arg1, T2 arg2)
    {
        return new Pair<T1, T2>(arg1, arg2);
    }

    public static bool TrueOrFalse(float trueRate)
    {
        // Rates at or above 1, and at or below 0, return without drawing a random number.
        // Otherwise a rate of 0.3 returns true about 30% of the time, since Random.value must be
        // strictly below the rate.
        if (trueRate >= 1.0f) {
            return true;
        }
        if (trueRate <= 0.0f) {
            return false;
        }
        return (UnityEngine.Random.value < trueRate);
    }

    public static int RandomSelectIndex(params int[] weights)
    {
        return RandomSelectIndex(new List<int>(weights));
    }

    public static int RandomSelectIndex(List<int> weights)
    {
        // Random.Range with ints excludes the maximum, so rnd lies in 0 to sum-1, and the weights
        // are consumed from the last index down. With weights {1, 3}, an rnd of 0, 1 or 2 drops
        // below zero at index 1 (3 chances in 4), and an rnd of 3 reaches index 0. Zero weights
        // are never picked, and an empty list or all-zero weights returns -1.
        int weightSum = weights.Sum();

        int rnd = UnityEngine.Random.Range(0, weightSum);
        for (int i = weights.Count - 1; i >= 0; --i) {
            rnd -= weights[i];
            if (rnd < 0) {
                return i;
            }
        }

        return -1;
    }

    public static byte[] CalculateMD5(string source)
    {
        // Hashes the UTF-8 bytes of source; pair it with BytesToHexString to get the usual hex
        // digest text.
        using (MD5 md5 = MD5.Create())
        {
            return md5.ComputeHash(Encoding.UTF8.GetBytes(source));
        }
    }

    public static byte[] CalculateSHA1(string source)
    {
        using (SHA1 sha1 = SHA1.Create())
        {
            return sha1.ComputeHash(Encoding.UTF8.GetBytes(source));
        }
    }

    public static string BytesToHexString(params byte[] hash)
    {
        var sb = new StringBuilder();
        foreach (byte t in hash)
        {
            // x2 gives two lowercase hex digits per byte, so 10 becomes "0a"; an empty array
            // yields an empty string.
            sb.Append(t.ToString("x2"));
        }

        return sb.ToString();
    }

    public static void UnloadUnusedAssets()
    {
        AssetSweeper.UnloadUnusedAssets();
    }

    public static bool CheckRatio(float ratio)
    {
        // Zero never passes. Otherwise the check succeeds when ratio >= Random.value, which lies
        // in [0, 1], so 1 or more always passes and negatives always fail. Unlike TrueOrFalse, a
        // random number is drawn for every non-zero ratio.
        if (ratio == 0)
        {
            return false;
        }
        float random = UnityEngine.Random.value;

        if (ratio >= random)
        {
            return true;
        }
        return false;
    }

    public static bool CheckRatioCaReward()
    {
        // Uses the careward.android ratio from the loaded text data.
        return CheckRatio(GameData.textData.careward.android);
    }

    public static string GetSystemLanguage()
    {
        // Enum name of the device language, such as "Japanese" or "English".
        return Application.systemLanguage.ToString();
    }

    public static string GetSystemTimeZone()
    {
        return GameData.simInfo[AndroidSimInfo.SimInfoKey.timeZone];
    }

    public static void AssetBundleDiskCacheOnly(AssetBundleVersion abv, AssetLoader.DownloadSucceed succeed, AssetLoader.Failed failed)
    {
        // All four asset bundle helpers read the base URL from the Url section of Config under the
        // AssetBundle key and pass the bundle name, version and checksum from abv; the overloads
        // with a timeout forward it as well.
        AssetLoader.DiskCacheOnly(Config.Get("Url", "AssetBundle"),abv.bundle_name, abv.version, abv.checksum, succeed, failed);
    }
    public static void AssetBundleDiskCacheOnly(AssetBundleVersion abv, AssetLoader.DownloadSucceed succeed, AssetLoader.Failed failed, float timeout)
    {
        AssetLoader.DiskCacheOnly(Config.Get("Url", "AssetBundle"),abv.bundle_name, abv.version, abv.checksum, succeed, failed, timeout);
    }

    public static void AssetBundleLoadAsync(AssetBundleVersion abv, AssetLoader.Succeed succeed, AssetLoader.Failed failed)
    {
        AssetLoader.LoadAsync(Config.Get("Url", "AssetBundle"),abv.bundle_name, abv.version, abv.checksum, succeed, failed);
    }
    public static void AssetBundleLoadAsync(AssetBundleVersion abv, AssetLoader.Succeed succeed, AssetLoader.Failed failed, float timeout)
    {
        AssetLoader.LoadAsync(Config.Get("Url", "AssetBundle"),abv.bundle_name, abv.version, abv.checksum, succeed, failed, timeout);
    }
    
    public static string MissionUnitForBattle(int missionId)
    {
        // Integer division already floors positive ids, so 35 gives 3 - 2 = index 1 and 20 gives
        // index 0. Ids below 20, or from 150 up, fall outside the 13 entries and throw
        // IndexOutOfRangeException.
        int index = (Mathf.FloorToInt(missionId/10)) - 2;
        return L10n.Get(missionUnits[index]);
    }
    
    public static string MissionItemForBattle(int missionId)
    {
        int index = (Mathf.FloorToInt(missionId/10)) - 2;
        return L10n.Get(missionItems[index]);
    }

    public static string MissionUnitFromUnitType( Util.MissionUnitType unitType )
    {
        string retStr = string.Empty;
        // Each key keeps a {0} placeholder. Type3 and Type7 share one key, and any value outside 1
        // to 7 returns the bare {0} without a lookup.
        switch( unitType )
        {
            case Util.MissionUnitType.Type1:
                retStr = L10n.Get("mission/unit1{0}");
                break;
            case Util.MissionUnitType.Type2:
                retStr = L10n.Get("mission/unit2{0}");
                break;
            case Util.MissionUnitType.Type3:
                retStr = L10n.Get("mission/unit0{0}");
                break;
            case Util.MissionUnitType.Type4:
                retStr = L10n.Get("mission/unit4{0}");
                break;
            case Util.MissionUnitType.Type5:
                retStr = L10n.Get("mission/unit5{0}");
                break;
            case Util.MissionUnitType.Type6:
                retStr = L10n.Get("mission/unit6{0}");
                break;
            case Util.MissionUnitType.Type7:
                retStr = L10n.Get("mission/unit0{0}");
                break;
            default:
                retStr = "{0}";
                break;
        }
        
        return retStr;
    }

    public static LanguageSelectBase.Lang L10nLangCode()
    {
        // With no stored language the result defaults to English. A stored value is parsed as an
        // int and cast to the enum, so non-numeric text throws FormatException.
        if( !GamePlayerPrefs.KeyExists(GamePlayerPrefs.Language) )
        {
            return LanguageSelectBase.Lang.En;
        }
        return (LanguageSelectBase.Lang)int.Parse( GamePlayerPrefs.Get(GamePlayerPrefs.Language) );
    }

    public static string L10nSpriteNameSuffix()
    {
        // Japanese maps to _jp, Spanish to _es, and every other language, including unknown codes,
        // to _en.
        switch (L10nLangCode()) {
            case LanguageSelectBase.Lang.Ja:
                return "_jp";
            case LanguageSelectBase.Lang.Es:
                return "_es";
            case LanguageSelectBase.Lang.En:
            default:
                return "_en";
        }
    }

    public static string L10nSpriteNameAddSuffix(string spriteNameFormat__)
    {
        // spriteNameFormat__ must carry a {0} slot for the suffix: "title{0}" becomes "title_jp"
        // for Japanese.
        return String.Format(spriteNameFormat__, Util.L10nSpriteNameSuffix());
    }

    public static string MissionSpriteName(int missionTypeId)
    {
        // Always uses the _jp suffix, whatever the stored language: 30 gives "mission_30_jp".
        return String.Format("mission_{0}_jp", missionTypeId);
    }

    public static string MissionSpriteIconName(int missionTypeId)
    {
        // Zero and any id not listed below give an empty string; several ids share one icon name.
        if (missionTypeId == 0)
        {
            return string.Empty;
        }


        switch (missionTypeId)
        {
            case 10:
            case 130:
            case 140:
            case 250:
            case 260:
                return "em_icon_shin";
            case 20:
                return "em_icon_distance";
            case 30:
                return "em_icon_sweets";
            case 40:
                return "em_icon_confeito";
            case 50:
                return "em_icon_candy";
            case 60:
                return "em_icon_cookie";
            case 70:
                return "em_icon_donut";
            case 80:
                return "em_icon_cake";
            case 90:
            case 360:
                return "em_icon_normalchocobi";
            case 100:
                return "em_icon_vegetables";
            case 110:
            case 420:
                return "em_icon_piment";
            case 120:
                return "em_icon_carrot";
            case 150:
                return "em_icon_cottoncandy";
            case 160:
                return "em_icon_macaron";
            case 170:
                return "em_icon_curry";
            case 180:
                return "em_icon_redpiment";
            case 190:
                return "em_icon_yellowpiment";
            case 200:
            case 430:
                return "em_icon_medal";
            case 210:
                return "em_icon_exp";
            case 220:
                return "em_icon_blackcloud";
            case 230:
                return "em_icon_onion";
            case 240:
                return "em_icon_gas";
            case 270:
                return "em_icon_spin";
            case 280:
                return "em_icon_firemode";
            case 290:
            case 400:
            case 410:
                return "em_icon_rocket";
            case 300:
                return "em_icon_ladder";
            case 310:
                return "em_icon_magnet";
            case 320:
                return "em_icon_treasure";
            case 330:
                return "em_icon_heart";
            case 340:
                return "em_icon_buriburi";
            case 350:
                return "em_icon_heropants";
            case 370:
                return "em_icon_silverchocobi";
            case 380:
                return "em_icon_goldchocobi";
            case 390:
                return "em_icon_rainbowchocobi";
            case 440:
                return "em_icon_soul";
            case 450:
                return "em_icon_milk";
            case 460:
                return "em_icon_cactus";
            case 470:
                return "em_icon_meat";
            case 480:
                return "em_icon_broccoli";
            case 490:
                return "em_icon_eggplant";
            case 500:
                return "em_icon_tomato";
            case 510:
                return "em_icon_pumpkin";
            case 530:
                return "em_icon_yumemy";
            case 999:
                return "em_icon_question";
            default:
                return string.Empty;
        }
    }
    
    public static bool IsInquiryPermit()
    {
        if (!GamePlayerPrefs.KeyExists(GamePlayerPrefs.InquiryPermit))
        {
            return false;
        }

        // A missing key or a stored 0 means not permitted; any other integer means permitted, and
        // non-numeric text throws FormatException.
        return (int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.InquiryPermit)) == 0) ? false : true;
    }
}
