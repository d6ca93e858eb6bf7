// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): an ad loads at once, and a shown
// interstitial is a blank ad that closes at once, so the game's close handler runs.
// The project keeps its own copy of the AdPosition enum in the game assembly, which this assembly cannot
// reference, so the banner takes the position as System.Enum.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdClosed;
		bool loaded;

		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) { loaded = true; }
		public bool IsLoaded() { return loaded; }
		public void Destroy() { loaded = false; }

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			var closed = OnAdClosed;
			if (closed != null) closed(this, EventArgs.Empty);
		}
	}

	/// <summary>A banner draws nothing.</summary>
	public class BannerView
	{
		public BannerView(string adUnitId, AdSize adSize, Enum position) { }
		public void LoadAd(AdRequest request) { }
		public void Show() { }
		public void Hide() { }
		public void Destroy() { }
	}
}
