// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): it initializes at once, an ad is ready
// once initialized, and a shown ad is a blank one that finishes.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode) { isInitialized = true; }
		public static bool IsReady(string zoneId) { return isInitialized; }
		public static void Show(string zoneId) { Show(zoneId, null); }

		public static void Show(string zoneId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
