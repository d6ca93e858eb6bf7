using System.Collections.Generic;
using UnityEngine;

public class UnityAdsManager {
	#region Getter/Setter

	/// <summary>
	/// Gets a value indicating whether this instance is test.
	/// </summary>
	/// <value><c>true</c> if this instance is test; otherwise, <c>false</c>.</value>
	static bool isTest {
		get {
			// Same TestMode value as the AdColony manager; here it is passed to Unity Ads as its
			// test flag instead of turning the network off.
			return System.Convert.ToBoolean(Config.Get("VideoAds", "TestMode"));
		}
	}
	
	/// <summary>
	/// Gets the AdID.
	/// </summary>
	/// <value>The AdID.</value>
	static string AdID {
		get {
			return Config.Get("UnityAds", "AdIdAndroid");
		}
	}
	
	/// <summary>
	/// Gets the zone identifiers.
	/// </summary>
	/// <value>The zone identifiers.</value>
	static Dictionary<VideoAdsManager.Zone, string> ZoneIds {
		get {
			Dictionary<VideoAdsManager.Zone, string> ids = new Dictionary<VideoAdsManager.Zone, string>();
			ids.Add(VideoAdsManager.Zone.Menu, Config.Get("UnityAds", "ZoneIdMenuAndroid"));
			ids.Add(VideoAdsManager.Zone.Run, Config.Get("UnityAds", "ZoneIdRunAndroid"));
			return ids;
		}
	}

	#endregion Getter/Setter
	
	#region Public Methods
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public static void Initialize() {
		// On unsupported platforms Initialize does nothing and IsAvailable always returns false.
		if (!UnityEngine.Advertisements.Advertisement.isSupported) {
			return;
		}

		if (UnityEngine.Advertisements.Advertisement.isInitialized) {
			return;
		}

		UnityEngine.Advertisements.Advertisement.Initialize(AdID, isTest);
	}
	
	/// <summary>
	/// Determines whether this instance is initialized.
	/// </summary>
	/// <returns><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</returns>
	public static bool IsInitialized() {
		return UnityEngine.Advertisements.Advertisement.isInitialized;
	}

	/// <summary>
	/// Determines whether this instance is available.
	/// </summary>
	/// <returns><c>true</c> if this instance is available; otherwise, <c>false</c>.</returns>
	public static bool IsAvailable() {
		return IsAvailable(VideoAdsManager.Zone.Menu);
	}

	/// <summary>
	/// Shows the ads.
	/// </summary>
	public static void ShowAds() {
		ShowAds(VideoAdsManager.Zone.Menu);
	}

	/// <summary>
	/// Gets the zone identifier.
	/// </summary>
	/// <returns>The zone identifier.</returns>
	/// <param name="zone__">Zone.</param>
	static string GetZoneId(VideoAdsManager.Zone zone__) {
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
		if (!UnityEngine.Advertisements.Advertisement.isSupported) {
			return false;
		}

		if (!UnityEngine.Advertisements.Advertisement.isInitialized) {
			return false;
		}

		// GetZoneId returns null for a missing or empty zone id, and that null is passed on to
		// IsReady unchanged.
		return UnityEngine.Advertisements.Advertisement.IsReady(GetZoneId(zone__));
	}

	/// <summary>
	/// Show the specified zone__ and showResultCallback__.
	/// </summary>
	/// <param name="zone__">Zone.</param>
	/// <param name="showResultCallback__">Show result callback.</param>
	static void Show(VideoAdsManager.Zone zone__, System.Action<VideoAdsManager.AdType, VideoAdsManager.ShowResult> showResultCallback__) {
		if (!IsAvailable(zone__)) {
			return;
		}

		// Without a callback the plain Show overload is used, so the result is not reported at
		// all.
		if (showResultCallback__ != null) {
			string zoneId  = GetZoneId(zone__);
			UnityEngine.Advertisements.Advertisement.Show(zoneId, new UnityEngine.Advertisements.ShowOptions {
				resultCallback = result => {
					// Any result other than Finished or Skipped, including Failed, is reported as
					// Failed.
					VideoAdsManager.ShowResult showResult = VideoAdsManager.ShowResult.Failed;
					switch (result) {
						case UnityEngine.Advertisements.ShowResult.Finished:
							showResult = VideoAdsManager.ShowResult.Finished;
							break;
						case UnityEngine.Advertisements.ShowResult.Skipped:
							showResult = VideoAdsManager.ShowResult.Skipped;
							break;
					}
					showResultCallback__(VideoAdsManager.AdType.UnityAds, showResult);
				}
			});			
		} else {
			UnityEngine.Advertisements.Advertisement.Show(GetZoneId(zone__));
		}
	}

	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="zone__">Zone.</param>
	public static void ShowAds(VideoAdsManager.Zone zone__) {
		Show(zone__, null);
	}
	
	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="zone__">Zone.</param>
	/// <param name="showResultCallback__">Show result callback.</param>
	public static void ShowAds(VideoAdsManager.Zone zone__, System.Action<VideoAdsManager.AdType, VideoAdsManager.ShowResult> showResultCallback__) {
		Show(zone__, showResultCallback__);
	}
	
	#endregion Public Methods
}
