using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// AdColony manager.
/// </summary>
public class AdColonyManager {

	/// <summary>
	/// Whether initialized.
	/// </summary>
	static bool isInitialized = false;

	/// <summary>
	/// The show result callback.
	/// </summary>
	static System.Action<VideoAdsManager.AdType, VideoAdsManager.ShowResult> showResultCallback = null;

	#region Getter/Setter

	/// <summary>
	/// Gets a value indicating whether this instance is test.
	/// </summary>
	/// <value><c>true</c> if this instance is test; otherwise, <c>false</c>.</value>
	static bool isTest {
		get {
			// TestMode parsed with Convert.ToBoolean, so it must read "True" or "False"; any other
			// text throws.
			return System.Convert.ToBoolean(Config.Get("VideoAds", "TestMode"));
		}
	}

	/// <summary>
	/// Gets the AdID.
	/// </summary>
	/// <value>The AdID.</value>
	static string AdID {
		get { return Config.Get("AdColony", "AdIdAndroid");	}
	}
	
	/// <summary>
	/// Gets the zone identifiers.
	/// </summary>
	/// <value>The zone identifiers.</value>
	static Dictionary<VideoAdsManager.Zone, string> ZoneIds {
		get {
			Dictionary<VideoAdsManager.Zone, string> ids = new Dictionary<VideoAdsManager.Zone, string>();
			ids.Add(VideoAdsManager.Zone.Menu, Config.Get("AdColony", "ZoneIdMenuAndroid"));
			ids.Add(VideoAdsManager.Zone.Run, Config.Get("AdColony", "ZoneIdRunAndroid"));
			return ids;
		}
	}

	#endregion Getter/Setter

	#region Public Methods

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public static void Initialize() {
		// In test mode AdColony is never configured, so IsAvailable always returns false and this
		// network is never picked.
		if (isTest) {
			return;
		}

		if (isInitialized) {
			return;
		}

		// Handlers are set before Configure so a result raised during or just after setup still
		// reaches this class.
		AdColony.OnV4VCResult = OnV4VCResult;

		AdColony.OnVideoFinished = OnVideoFinished;

		// Every zone id is passed, empty ones included; GetZoneId later filters empty ids so they
		// can never be shown.
		AdColony.Configure(
			string.Format("version:{0},store:google", Config.Get("Application", "Version")),
			AdID,
			ZoneIds.Values.ToArray()
		);

		isInitialized = true;
	}

	/// <summary>
	/// Determines whether this instance is initialized.
	/// </summary>
	/// <returns><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</returns>
	public static bool IsInitialized() {
		return isInitialized;
	}

	/// <summary>
	/// Shows the ads.
	/// </summary>
	public static void ShowAds() {
		ShowAds(VideoAdsManager.Zone.Menu);
	}


	/// <summary>
	/// Determines whether this instance is available.
	/// </summary>
	/// <returns><c>true</c> if this instance is available; otherwise, <c>false</c>.</returns>
	public static bool IsAvailable() {
		return IsAvailable(VideoAdsManager.Zone.Menu);
	}

	/// <summary>
	/// Gets the zone identifier.
	/// </summary>
	/// <returns>The zone identifier.</returns>
	/// <param name="zone__">Zone.</param>
	static string GetZoneId(VideoAdsManager.Zone zone__) {
		// ZoneIds builds a new dictionary on each read, so this line re-reads config up to three
		// times.
		if (ZoneIds.ContainsKey(zone__) == true && !string.IsNullOrEmpty(ZoneIds[zone__])) {
			return ZoneIds[zone__];
		}
		return null;
	}

	/// <summary>
	/// Determines whether this instance is available.
	/// </summary>
	/// <returns><c>true</c> if this instance is available; otherwise, <c>false</c>.</returns>
	/// <param name="zone__">Zone.</param>
	public static bool IsAvailable(VideoAdsManager.Zone zone__) {
		var zoneId = GetZoneId(zone__);
		if (zoneId == null) {
			return false;
		}

		if (!isInitialized) {
			return false;
		}
		return AdColony.IsV4VCAvailable(zoneId);
	}

	/// <summary>
	/// Show the specified zone__.
	/// </summary>
	/// <param name="zone__">Zone.</param>
	static void Show(VideoAdsManager.Zone zone__) {
		if (!IsAvailable(zone__)) {
			return;
		}

		AdColony.ShowV4VC(false, GetZoneId(zone__));
	}
	
	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="zone__">Zone.</param>
	public static void ShowAds(VideoAdsManager.Zone zone__) {
		// Clears any earlier callback so a result from this show is not reported to a caller from
		// a previous show.
		showResultCallback = null;
		
		Show(zone__);
	}
	
	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="zone__">Zone.</param>
	/// <param name="showResultCallback__">Show result callback.</param>
	public static void ShowAds(VideoAdsManager.Zone zone__, System.Action<VideoAdsManager.AdType, VideoAdsManager.ShowResult> showResultCallback__) {
		// Only one callback is held; a second ShowAds before the first result arrives replaces it,
		// and the first caller never hears back.
		showResultCallback = showResultCallback__;
		
		Show(zone__);
	}

	#endregion Public Methods

	#region Callback

	/// <summary>
	/// Raises the video finished event.
	/// </summary>
	/// <param name="ad_was_shown">If set to <c>true</c> ad_was_shown.</param>
	static void OnVideoFinished(bool ad_was_shown) {
	}

	/// <summary>
	/// Raises the v4vc result event.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	/// <param name="name">Name.</param>
	/// <param name="amount">Amount.</param>
	static void OnV4VCResult(bool success, string name, int amount) {
		// AdColony reports only success or failure, so Skipped is never produced for this network.
		VideoAdsManager.ShowResult result = VideoAdsManager.ShowResult.Failed;
		if (success) {
			result = VideoAdsManager.ShowResult.Finished;
		}

		// The callback stays set after it fires; the next ShowAds call replaces or clears it.
		if (showResultCallback != null) {
			showResultCallback(VideoAdsManager.AdType.AdColony, result);
		}
	}

	#endregion Callback
}
