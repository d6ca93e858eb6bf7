/*
 * Result dialog shown after a rewarded video. Awake localizes the labels and displays the rewards
 * that RunVideoAds cached under "RunVideoAds.Rewards". It swaps in a bag message when the
 * extra-rewards flag is set, and wires OK to Close, which finishes the dialog sequence and returns
 * to the menu.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Run video ads result.
/// </summary>
public class RunVideoAdsResult : DialogBase
{

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake ()
	{
		UILabel label1 = transform.FindChild ("BG/innerBG/Label1").GetComponent<UILabel> ();
		UILabel label2 = transform.FindChild ("BG/innerBG/Label2").GetComponent<UILabel> ();

		label1.text = L10n.Get ("RUN_VIDEO_ADS_RESULT_NOTICE");
		label2.text = L10n.Get ("RUN_VIDEO_ADS_RESULT_NOTICE2");

		// Reads the list RunVideoRewardGet stored just before queuing this dialog; the last-dialog
		// callback clears RefCache only after this Awake.
		SetReward (RefCache.Get<List<object>> ("RunVideoAds.Rewards"));

		// 異常回収報酬の場合は表示を切り替え
		if (RefCache.Contains ("RunVideoAds.ExtraRewards") && RefCache.Get<string> ("RunVideoAds.ExtraRewards").ToBool ()) {
			UILabel bagLabel = transform.FindChild ("BG/innerBG/BagLabel").GetComponent<UILabel> ();
			bagLabel.text = L10n.Get ("RUN_VIDEO_ADS_RESULT_BAGMES");
			transform.gameObject.transform.FindChild ("BG/innerBG/Label1").gameObject.SetActive (false);
			transform.gameObject.transform.FindChild ("BG/innerBG/BagLabel").gameObject.SetActive (true);
		}

		GameObject buttonOk = transform.gameObject.transform.FindChild ("BG/ButtonOk").gameObject;
		UIEventListener.Get (buttonOk).onClick = Close;
	}

	/// <summary>
	/// Sets the reward info.
	/// 報酬情報をセットし報酬を表示
	/// </summary>
	/// <param name="listRewards">リスト情報</param>
	public void SetReward (List<object> listRewards)
	{
		// The layout matches RunVideoAds.SetReward: at most three slots, and the grid is shifted
		// 100 left per extra reward.
		var rewards = Util.ConvertListObjectToDictionary (listRewards);

		if (rewards.Count > 0) {

			int maxRewardKind = rewards.Count <= 3 ? rewards.Count : 3;
			GameObject rewardObj = transform.FindChild ("BG/innerBG/Reward").gameObject;
			UIGrid uiGrid = transform.FindChild ("BG/innerBG/Reward/Grid").GetComponent<UIGrid> ();

			// 報酬の数に応じてレイアウトを調整
			Vector3 pos = uiGrid.gameObject.transform.localPosition;
			pos.x = (maxRewardKind - 1) * -100;
			uiGrid.gameObject.transform.localPosition = pos;

			int rewardCounter = 1;
			foreach (var reward in rewards) {
				GameObject item = uiGrid.transform.FindChild (string.Format ("Reward{0}", rewardCounter)).gameObject;
				RewardView rewardView = new RewardView (reward ["item_id"].ToInt (), reward ["kind"].ToInt (), reward ["item_num"].ToInt ());
				rewardView.SetImageToItemSize (item, RewardView.ImageType.Enable, "l");
				item.transform.FindChild ("list/LabelAmount").GetComponent<UILabel> ().text = string.Format ("{0:#,0}", reward ["item_num"].ToInt ());
				item.SetActive (true);
				// Slots Reward1 to Reward3 are the only ones looked up; rewards past the third are
				// not shown.
				if (++rewardCounter > 3) {
					break;
				}
			}

			uiGrid.repositionNow = true;
			rewardObj.SetActive (true);
		}
	}

	/// <summary>
	/// Close the specified go.
	/// </summary>
	/// <param name="go">Go.</param>
	public override void Close (GameObject go)
	{
		// If nothing else is pending, ShowDialog runs the last-dialog callback, which frees pooled
		// objects and clears RefCache, and resets the sequencer before the menu scene loads.
		RunDialogController.ShowDialog (null);
		Destroy (gameObject);
		SceneLoader.LoadLevel ("Menu");
	}
}
