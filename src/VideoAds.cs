/*
 * Offers a rewarded video ad, plays it and claims the reward. Awake starts VideoRewardInfo, which
 * fills the remaining-views text and up to three reward previews. Only after that does
 * rewardSetFinished let the OK button play an ad from selectAdType. A finished ad triggers
 * VideoRewardGet, which claims the reward, updates present data and the menu's counters, opens the
 * result dialog and closes this one. Any other outcome, or an unavailable provider, just closes
 * the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VideoAds : DialogBase {

	/// <summary>
	/// Provider to play; stays UnityAds unless SetVideoAdsType changes it before the OK click.
	/// </summary>
	private VideoAdsManager.AdType selectAdType = VideoAdsManager.AdType.UnityAds;

	/// <summary>
	/// SetReward sets this even for an empty list; it stays false if VideoRewardInfo fails, which
	/// leaves the OK button inert.
	/// </summary>
	private bool rewardSetFinished = false;

	protected override void Awake(){
		UILabel title = transform.FindChild("BG/innerBG/Label").GetComponent<UILabel>();
		UILabel info = transform.FindChild("BG/innerBG/Label3").GetComponent<UILabel>();
		title.text = L10n.Get("どうがを見てプレゼントをゲットしよう！");
		info.text = L10n.Get("※どうがを再生すると音声が流れますのでご注意下さい。\n" +
			"※どうがが見れる回数は毎日AM6:00にリセットされます。\n" +
			"※プレゼントはじゅしん箱で受け取れます。");

		GameObject btnClose = gameObject.transform.FindChild("BG/ButtonClose").gameObject;
		GameObject btnOk = gameObject.transform.FindChild("BG/ButtonOk").gameObject;
		UIEventListener.Get(btnClose).onClick = Close;
		UIEventListener.Get(btnOk).onClick = ShowVideo;

		StartCoroutine("VideoRewardInfo");
	}


	public void SetVideoAdsType(VideoAdsManager.AdType selectAdType){
		this.selectAdType = selectAdType;
	}

	/// <summary>
	/// Availability list from the caller of SetVideoAdsType. It is reused to refresh the menu and,
	/// when non-empty, sent as a diagnostic with the claim.
	/// </summary>
	List<object> videoAdList = new List<object>();
	public void SetVideoAdsType(VideoAdsManager.AdType selectAdType, List<object> videoAdList__){
		SetVideoAdsType(selectAdType);
		videoAdList = videoAdList__;
	}

	IEnumerator VideoRewardInfo(){
		var req = RequestController.Create(Api.RequestApi.VideoRewardInfo);
		req.errorDialogParent = this.gameObject;
		req.openErrorDialogApi = false;

		yield return StartCoroutine(req.SendRequest());
		// On failure the error dialog is opened here and no limit text or rewards are set.
		if (req.error) {
			req.OpenErrorDailog();
			yield break;
		}

		SetLimitText(req.apiResult["video_ad_limit"].ToString());
		SetReward((List<object>)req.apiResult["rewards"]);

		yield return null;
	}

	private void SetReward(List<object> listRewards){
		List<Dictionary<string, object>> listReward = Util.ConvertListObjectToDictionary(listRewards);
		if(listReward.Count > 0){
			// At most three rewards are shown. The grid shifts left 100 per extra item, so 1, 2
			// and 3 rewards give x of 0, -100 and -200.
			int countReward = (listReward.Count <= 3) ? listReward.Count : 3;
			GameObject Reward = transform.FindChild("BG/innerBG/Reward").gameObject;
			UIGrid grid = transform.FindChild("BG/innerBG/Reward/Grid").GetComponent<UIGrid>();
			Vector3 p = grid.gameObject.transform.localPosition;
			p.x = (countReward - 1) * -100;
			grid.gameObject.transform.localPosition = p;

			int cnt = 1;
			foreach (Dictionary<string, object> reward in listReward) {
				// Slots are the children Reward1 to Reward3, filled in list order. Amounts print
				// with thousands separators, so 12345 shows as 12,345.
				GameObject itemObj = grid.transform.FindChild(string.Format("Reward{0}", cnt)).gameObject;
				// アイコン
				var rewardView = new RewardView(reward["item_id"].ToInt(), reward["kind"].ToInt(), reward["item_num"].ToInt());
				rewardView.SetImageToItemSize(itemObj, RewardView.ImageType.Enable, "l");
				// 数量
				itemObj.transform.FindChild("list/LabelAmount").GetComponent<UILabel>().text = string.Format("{0:#,0}", reward["item_num"].ToInt());
				itemObj.SetActive(true);

				// Stops after the third slot because only three exist.
				if (++cnt > 3) break;
			}
			grid.repositionNow = true;
			Reward.SetActive(true);
		}

		rewardSetFinished = true;
	}

	private void SetLimitText(string limitNum){
		UILabel text = transform.FindChild("BG/innerBG/Label2").GetComponent<UILabel>();
		text.text = L10n.Format("あと[ffd800] {0} [-]回どうがが見れるよ！", limitNum);
	}

	public override void Close(GameObject go){
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}

	void ShowVideo(GameObject go){
		if(!rewardSetFinished){
			return; // 報酬表示用情報を受け取る前に表示したら何もしない
		}

		// When the provider cannot play, the menu refreshes its ads from videoAdList and this
		// dialog closes without playing.
		if(!VideoAdsManager.IsAvailable(selectAdType)){
			GameObject menu__ = GameObject.Find("MenuController");
			if(menu__ != null){
				menu__.GetComponent<MenuController>().RefreshVideoAds(videoAdList);
			}
			base.Close(this.gameObject);	// エラーの場合は閉じて再開
			return;
		}

		// たまに動画再生開始時にダイアログが残って残像が目立ちので一時的に非表示にしておく
		GameObject dialogBG = transform.FindChild("BG").gameObject;
		dialogBG.SetActive(false);

		VideoAdsManager.ShowAds(selectAdType, ShowResultCallback);
	}

	/// <summary>
	/// Only a Finished result claims the reward, and it does so for the provider that reported it;
	/// any other result closes the dialog.
	/// </summary>
	private void ShowResultCallback(VideoAdsManager.AdType adType__, VideoAdsManager.ShowResult showResult__){
		if(showResult__ == VideoAdsManager.ShowResult.Finished){
			// 指定した広告プロバイダの WatchAd を実行完了したら報酬を受け取る
			StartCoroutine("VideoRewardGet", adType__);
		}
		else{
			base.Close(this.gameObject);
		}
	}

	IEnumerator VideoRewardGet(VideoAdsManager.AdType adType){
		// パラメータセット
		var sendParam = new Dictionary<string, string>{
			{"ad_type", ((int)adType).ToString()},
		};
		// For a list of 1 and 2, the value reads adsAvailableResult/Menu [ adsList: 1,2 /
		// selected: UnityAds (its int value) ].
		if (videoAdList.Count > 0) {
			string[] adsListTmp = videoAdList.ConvertAll(o => o.ToString()).ToArray();
			string adsAvailableResult = string.Format("adsAvailableResult/Menu [ adsList: {0} / selected: {1} ({2}) ]",
				string.Join(",", adsListTmp), selectAdType, (int)selectAdType);
			sendParam.Add("ads_available_result", adsAvailableResult);
		}

		var req = RequestController.Create(Api.RequestApi.VideoRewardGet, sendParam);
		req.errorDialogParent = this.gameObject;
		req.openErrorDialogApi = false;

		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			req.OpenErrorDailog();
			yield break;
		}

		// Menu updates are skipped when no MenuController exists, but the result dialog still
		// opens.
		GameObject menu__ = GameObject.Find("MenuController");
		if(menu__ != null){
			MenuController menuController__ = menu__.GetComponent<MenuController>();
			GameData.presentData = new PresentData((List<object>)req.apiResult["records"]);
			menuController__.SetPresentFeed();
			//残りの動画視聴可能回数更新
			menuController__.SetVideoAdLimit(req.apiResult["video_ad_limit"].ToInt());
			// Only ever sets the flag to true; this path never turns it off.
			if (req.apiResult.IsMatch("video_ad_enable", v => v.ToInt() == 1)) {
				menuController__.videoAdEnable = true;
			}
		}

		GameObject panelMain = transform.parent.parent.gameObject;
		GameObject dialog = DialogController.Open(panelMain, "Ad/VideoAdsResult", true);
		var videoAdsResult = dialog.transform.FindChild(childName).GetComponent<VideoAdsResult>();
		videoAdsResult.SetReward((List<object>)req.apiResult["rewards"], (List<object>)req.apiResult["video_ads_list"]);

		yield return new WaitForSeconds(0.5f);

		base.Close(this.gameObject);
		yield return null;
	}
}
