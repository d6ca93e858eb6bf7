/*
 * Result dialog for a claimed video reward. SetReward lays out up to three reward icons and stores
 * the ad list. Close passes that list to MenuController.RefreshVideoAds before closing.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoAdsResult : DialogBase {

	protected override void Awake(){
		UILabel title = transform.FindChild("BG/innerBG/Label1").GetComponent<UILabel>();
		UILabel info = transform.FindChild("BG/innerBG/Label2").GetComponent<UILabel>();
		title.text = L10n.Get("プレゼントをゲットしたゾ！");
		info.text = L10n.Get("※じゅしん箱におくられたゾ");

		GameObject btnClose = gameObject.transform.FindChild("BG/ButtonOk").gameObject;
		UIEventListener.Get(btnClose).onClick = Close;
	}

	public void SetReward(List<object> listRewards, List<object> videoAdList){
		List<Dictionary<string, object>> listReward = Util.ConvertListObjectToDictionary(listRewards);
		// Same layout as the preview: three slots at most, a grid x of 0, -100 or -200 for one to
		// three rewards, and amounts with thousands separators.
		if(listReward.Count > 0){
			int countReward = (listReward.Count <= 3) ? listReward.Count : 3;
			GameObject Reward = transform.FindChild("BG/innerBG/Reward").gameObject;
			UIGrid grid = transform.FindChild("BG/innerBG/Reward/Grid").GetComponent<UIGrid>();
			Vector3 p = grid.gameObject.transform.localPosition;
			p.x = (countReward - 1) * -100;
			grid.gameObject.transform.localPosition = p;

			int cnt = 1;
			foreach (Dictionary<string, object> reward in listReward) {
				GameObject itemObj = grid.transform.FindChild(string.Format("Reward{0}", cnt)).gameObject;
				// アイコン
				var rewardView = new RewardView(reward["item_id"].ToInt(), reward["kind"].ToInt(), reward["item_num"].ToInt());
				rewardView.SetImageToItemSize(itemObj, RewardView.ImageType.Enable, "l");
				// 数量
				itemObj.transform.FindChild("list/LabelAmount").GetComponent<UILabel>().text = string.Format("{0:#,0}", reward["item_num"].ToInt());
				itemObj.SetActive(true);

				if (++cnt > 3) break;
			}
			grid.repositionNow = true;
			Reward.SetActive(true);
		}
		// Stored even when there are no rewards, so Close refreshes the menu with the server's
		// list.
		videoAdList__ = videoAdList;
	}

	/// <summary>
	/// Empty until SetReward runs, so closing before then refreshes the menu with an empty list.
	/// </summary>
	private List<object> videoAdList__ = new List<object>();

	public override void Close(GameObject go){
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		// Looks the menu up by name at close time instead of holding a reference to it.
		MenuController menu__ = GameObject.Find("MenuController").GetComponent<MenuController>();
		menu__.RefreshVideoAds(videoAdList__);
		base.Close(go);
	}
}
