/// <summary>
/// Holds AdMob ad unit identifiers as public static strings, which AdMob passes in when creating
/// banners and interstitials.
/// </summary>
public class GoogleAdMobID {
	public static string adPauseBannerId = "YOUR_ADMOB_PAUSE_BANNER_ID";
	public static string adResultBannerId = "YOUR_ADMOB_RESULT_BANNER_ID";
	public static string adMenuInterId = "YOUR_ADMOB_MENU_INTERSTITIAL_ID";
	public static string adAloneInterId = "YOUR_ADMOB_ALONE_INTERSTITIAL_ID";
	public static string adBattleInterId = "YOUR_ADMOB_BATTLE_INTERSTITIAL_ID";
}
