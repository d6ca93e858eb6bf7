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
		public static readonly AdSize Banner = new AdSize(320, 50);
		public int Width { get; private set; }
		public int Height { get; private set; }
		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdClosed;
		public string AdUnitId { get; private set; }
		bool loaded;

		public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }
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

	public class BannerView
	{
		public string AdUnitId { get; private set; }
		public Enum Position { get; private set; }
		public bool Loaded { get; private set; }
		public bool Visible { get; private set; }

		public BannerView(string adUnitId, AdSize adSize, Enum position) { AdUnitId = adUnitId; Position = position; }
		public void LoadAd(AdRequest request) { Loaded = true; }
		public void Show() { Visible = true; }
		public void Hide() { Visible = false; }
		public void Destroy() { Loaded = Visible = false; }
	}
}
