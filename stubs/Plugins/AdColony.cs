// Stand-in for the AdColony (V4VC) plugin: the configured zones have a video ready, and a shown
// video is a blank one that finishes and reports its reward as earned.
using System.Collections.Generic;

public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool ad_was_shown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;
	static readonly List<string> zones = new List<string>();

	public static void Configure(string app_version, string app_id, params string[] zone_ids)
	{
		zones.AddRange(zone_ids);
	}

	public static bool IsV4VCAvailable(string zone_id) { return zones.Contains(zone_id); }

	public static bool ShowV4VC(bool popup_result, string zone_id)
	{
		if (!IsV4VCAvailable(zone_id)) return false;
		if (OnVideoFinished != null) OnVideoFinished(true);
		if (OnV4VCResult != null) OnV4VCResult(true, string.Empty, 0);
		return true;
	}
}
