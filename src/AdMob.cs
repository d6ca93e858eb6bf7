/*
 * Shows AdMob banners and interstitials and sends the game to the Menu scene once an interstitial
 * ends. Banners are created on first request, cached in static fields, and reused until
 * DestroyBanner clears them. Interstitials are loaded through an AdMob component added to a new
 * GameObject under UI Root, so that instance owns the close handler and the Update poll. Closing
 * the ad, or finding it not loaded, destroys both interstitials and raises a static flag that
 * Update turns into a scene load.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMob : MonoBehaviour {
	public enum AdType {
		PauseBanner,
		ResultBanner,
		AloneResultInter,
		BattleResultInter
	}

	static BannerView pauseBannerView;
	static BannerView resultBannerView;

	static InterstitialAd aloneInterstitial;
	static InterstitialAd battleInterstitial;

	/// <summary>
	/// Read and reset in Update, so the Menu scene load runs in the component's frame loop rather
	/// than inside the ad-closed handler; it is static, so any AdMob instance can consume it.
	/// </summary>
	static bool isFinishAdMobInter = false;

	void Update() {
		if (isFinishAdMobInter == true) {
			isFinishAdMobInter = false;
			SceneLoader.LoadLevel("Menu");
		}
	}

	public static void RequestBanner(AdType adType) {
		switch (adType) {
			case AdType.PauseBanner:
				// The ?? operator reuses an existing banner, so repeated requests only show it
				// again; a new banner starts loading and is shown at once.
				pauseBannerView = pauseBannerView ?? LoadBanner(GoogleAdMobID.adPauseBannerId);
				pauseBannerView.Show();
				break;
			case AdType.ResultBanner:
				resultBannerView = resultBannerView ?? LoadBanner(GoogleAdMobID.adResultBannerId);
				resultBannerView.Show();
				break;
			default:
				break;
		}
	}

	public static void HideBanner(AdType adType) {
		switch (adType) {
			case AdType.PauseBanner:
				if (pauseBannerView != null) {
					pauseBannerView.Hide();
				}
				break;
			case AdType.ResultBanner:
				if (resultBannerView != null) {
					resultBannerView.Hide();
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Builds a host GameObject with an AdMob component so the interstitial's close handler and the
	/// Update poll have a live instance in the UI hierarchy.
	/// </summary>
	public static void LoadInter(AdType adType) {
		GameObject upperObj = new GameObject("GoogleAdMob__");
		upperObj.transform.parent = RefCache.Get<GameObject>("UI Root").transform;
		AdMob thisObj = upperObj.AddComponent<AdMob>();
		thisObj.LoadInterAd(adType);
	}

	public void LoadInterAd(AdType adType) {
		switch (adType) {
			case AdType.AloneResultInter:
				// Loads only when the field is null, so a second call before DestroyInter keeps
				// the existing ad.
				aloneInterstitial = aloneInterstitial ?? LoadInter(GoogleAdMobID.adAloneInterId);
				break;
			case AdType.BattleResultInter:
				battleInterstitial = battleInterstitial ?? LoadInter(GoogleAdMobID.adBattleInterId);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Needs LoadInterAd first; otherwise the field is null and ShowInter returns without doing
	/// anything.
	/// </summary>
	public void RequestInter(AdType adType) {
		switch (adType) {
			case AdType.AloneResultInter:
				ShowInter(aloneInterstitial);
				break;
			case AdType.BattleResultInter:
				ShowInter(battleInterstitial);
				break;
			default:
				break;
		}
	}

	static BannerView LoadBanner(string bannerId) {
		BannerView banner = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);
		AdRequest request = new AdRequest.Builder().Build();
		banner.LoadAd(request);
		return banner;
	}

	InterstitialAd LoadInter(string interId) {
		InterstitialAd interstitial = new InterstitialAd(interId);
		interstitial.OnAdClosed += HandleAdClosed;
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
		return interstitial;
	}

	/// <summary>
	/// Destroys both interstitials, whichever one closed, so the next load makes fresh ones, then
	/// raises the flag that returns to Menu.
	/// </summary>
	void HandleAdClosed(object sender, EventArgs args) {
		if (aloneInterstitial != null) {
			DestroyInter(AdType.AloneResultInter);
		}
		if (battleInterstitial != null) {
			DestroyInter(AdType.BattleResultInter);
		}
		isFinishAdMobInter = true;
	}

	/// <summary>
	/// Ends in the same state as a closed ad, so the flow still reaches Menu when no ad can be
	/// shown.
	/// </summary>
	public void CannotLoadInter() {
		if (aloneInterstitial != null) {
			DestroyInter(AdType.AloneResultInter);
		}
		if (battleInterstitial != null) {
			DestroyInter(AdType.BattleResultInter);
		}
		isFinishAdMobInter = true;
	}

	public bool IsLoadedInter(AdType adType) {
		switch (adType) {
			case AdType.AloneResultInter:
				if (aloneInterstitial == null) {
					return false;
				}
				return aloneInterstitial.IsLoaded();
			case AdType.BattleResultInter:
				if (battleInterstitial == null) {
					return false;
				}
				return battleInterstitial.IsLoaded();
			default:
				return false;
		}
	}

	void ShowInter(InterstitialAd interstitial) {
		if (interstitial == null) {
			return;
		}
		// The background object is switched on before either path, both showing the ad and giving
		// up.
		GameObject wallObj = RefCache.Get<GameObject>("runResultIntersBG");
		wallObj.SetActive(true);
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		} else {
			CannotLoadInter();
		}
	}

	/// <summary>
	/// Destroy then null, so the next RequestBanner builds a new banner; a second call finds null
	/// and returns.
	/// </summary>
	public static void DestroyBanner(AdType adType) {
		switch (adType) {
			case AdType.PauseBanner:
				if (pauseBannerView == null) {
					return;
				}
				pauseBannerView.Destroy();
				pauseBannerView = null;
				break;
			case AdType.ResultBanner:
				if (resultBannerView == null) {
					return;
				}
				resultBannerView.Destroy();
				resultBannerView = null;
				break;
			default:
				break;
		}
	}

	public void DestroyInter(AdType adType) {
		switch (adType) {
			case AdType.AloneResultInter:
				if (aloneInterstitial == null) {
					return;
				}
				aloneInterstitial.Destroy();
				aloneInterstitial = null;
				break;
			case AdType.BattleResultInter:
				if (battleInterstitial == null) {
					return;
				}
				battleInterstitial.Destroy();
				battleInterstitial = null;
				break;
			default:
				break;
		}
	}
}
