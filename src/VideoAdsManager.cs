using System.Collections.Generic;

public class VideoAdsManager {
	/// <summary>
	/// Ad type.
	/// </summary>
	public enum AdType {
		/// <summary>
		/// Numbers match the integers in the server list that ConvertAdTypeList casts; Maio and
		/// Other have no manager here and are never available.
		/// </summary>
		None		= 0,
		UnityAds	= 1,
		AdColony	= 2,
		Maio		= 3,
		Other		= 9,
	}

	/// <summary>
	/// Zone.
	/// </summary>
	public enum Zone {
		Menu = 0,
		Run = 1
	}

	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}

	/// <summary>
	/// Selects the type of the ads.
	/// </summary>
	/// <returns>The ads type.</returns>
	/// <param name="adTypeList">Ad type list.</param>
	public static AdType SelectVideoAdsType(List<object> adTypeList) {
		return SelectVideoAdsType(adTypeList, Zone.Menu);
	}

	static List<AdType> ConvertAdTypeList(List<object> adTypeList) {
		// Each entry is cast to AdType without checking its value, so unknown numbers become enum
		// values no manager handles.
		return adTypeList.ConvertAll(o => (AdType)o.ToInt());
	}
	
	/// <summary>
	/// Selects the type of the ads.
	/// </summary>
	/// <returns>The ads type.</returns>
	/// <param name="adTypeList">Ad type list.</param>
	/// <param name="zone">Zone.</param>
	public static AdType SelectVideoAdsType(List<object> adTypeList, Zone zone) {
		List<AdType> typeList = ConvertAdTypeList(adTypeList);
		if (typeList.Count == 0) {
			return AdType.None;
		}

		// 一括で選択する
		AdType selected = typeList.Find(t => 
									t == AdType.UnityAds && UnityAdsManager.IsAvailable(zone) ||
									t == AdType.AdColony && AdColonyManager.IsAvailable(zone));

		switch (selected) {
			case AdType.UnityAds:
			case AdType.AdColony:
			// Maio can never be returned, because the Find above only matches UnityAds or
			// AdColony.
			case AdType.Maio:
				return selected;
			default:
				return AdType.None;
		}
	}

	/// <summary>
	/// Determines whether this instance is available.
	/// </summary>
	/// <returns><c>true</c> if this instance is available; otherwise, <c>false</c>.</returns>
	/// <param name="type">Type.</param>
	public static bool IsAvailable(AdType type) {
		return IsAvailable(type, Zone.Menu);
	}

	/// <summary>
	/// Determines whether this instance is available.
	/// </summary>
	/// <returns><c>true</c> if this instance is available; otherwise, <c>false</c>.</returns>
	/// <param name="type">Type.</param>
	/// <param name="zone">Zone.</param>
	public static bool IsAvailable(AdType type, Zone zone) {
		switch (type) {
			case AdType.UnityAds:
				return UnityAdsManager.IsAvailable(zone);
			case AdType.AdColony:
				return AdColonyManager.IsAvailable(zone);
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="type">Type.</param>
	public static void ShowAds(AdType type) {
		ShowAds(type, Zone.Menu);
	}
	
	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="showResultCallback">Show result callback.</param>
	public static void ShowAds(AdType type, System.Action<AdType, ShowResult> showResultCallback) {
		ShowAds(type, Zone.Menu, showResultCallback);
	}
	
	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="zone">Zone.</param>
	public static void ShowAds(AdType type, Zone zone) {
		ShowAds(type, zone, null);
	}
	
	/// <summary>
	/// Shows the ads.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="zone">Zone.</param>
	/// <param name="showResultCallback">Show result callback.</param>
	public static void ShowAds(AdType type, Zone zone, System.Action<AdType, ShowResult> showResultCallback) {
		// Types with no case, such as Maio, do nothing and the callback is never called.
		switch (type) {
			case AdType.UnityAds:
				UnityAdsManager.ShowAds(zone, showResultCallback);
				break;
			case AdType.AdColony:
				AdColonyManager.ShowAds(zone, showResultCallback);
				break;
		}
	}
}
