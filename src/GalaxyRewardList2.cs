/*
 * Fills one reward row prefab with a threshold point, the first reward's icon, count and name, and
 * which icon and background children are active. Each public Show and ShowClearedReward overload
 * calls SetUfoPt and SetReward first and then toggles the "GetAll"/"GetOne" icons and the
 * "BgAll"/"BgOne"/"BgClear" backgrounds. The GalaxyAchieveAll overloads drive the shared variant,
 * and the GalaxyAchieveSelf overloads drive the personal one. Child paths under "BG" are looked up
 * on every call, so the prefab must contain all of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalaxyRewardList2 : MonoBehaviour {

	public GalaxyRewardList2() {
	}

	/// <summary>
	/// Shows a reached shared reward: the GetAll icon and the BgAll background end active, while
	/// GetOne and BgOne end hidden.
	/// </summary>
	public void ShowClearedReward(GalaxyAchieveAll achieve, int achieveNoBest) {
		// ゲットした報酬を表示する

		// UFOpt
		SetUfoPt(achieve.thresholdPoint);

		// 報酬テキストの設定
		SetReward(achieve);

		// 報酬ビュー
		GameObject rewardAll = transform.FindChild("BG/Icon/GetAll").gameObject;
		GameObject rewardOne = transform.FindChild("BG/Icon/GetOne").gameObject;

		// 未選択
		rewardOne.SetActive(false);

		// 背景
		transform.FindChild("BG/BgOne").gameObject.SetActive(false);
		transform.FindChild("BG/BgAll").gameObject.SetActive(true);


		rewardAll.SetActive(true);
	}

	/// <summary>
	/// Mirror of the shared variant: GetOne and BgOne end active, while GetAll and BgAll end
	/// hidden.
	/// </summary>
	public void ShowClearedReward(GalaxyAchieveSelf achieve) {
		// ゲットした報酬を表示する

		// UFOpt
		SetUfoPt(achieve.thresholdPoint);

		// 報酬テキストの設定
		SetReward(achieve);

		// 報酬ビュー
		GameObject rewardAll = transform.FindChild("BG/Icon/GetAll").gameObject;
		GameObject rewardOne = transform.FindChild("BG/Icon/GetOne").gameObject;

		// 未選択
		rewardAll.SetActive(false);

		// 背景
		transform.FindChild("BG/BgAll").gameObject.SetActive(false);
		transform.FindChild("BG/BgOne").gameObject.SetActive(true);


		rewardOne.SetActive(true);
	}

	/// <summary>
	/// When cleared, BgClear is switched on and isGet picks GetOne (received) over GetAll (not yet
	/// received). When not cleared, both icons end hidden and BgAll is shown, and BgOne is also
	/// hidden only for the row whose no equals achieveNoBest.
	/// </summary>
	public void Show(GalaxyAchieveAll achieve, bool isCleared, int achieveNoBest, bool isGet = false) {
		// みんなのUFOpt

		// UFOpt
		SetUfoPt(achieve.thresholdPoint);

		// 報酬テキストの設定
		SetReward(achieve);


		// 報酬ビュー
		GameObject rewardAll = transform.FindChild("BG/Icon/GetAll").gameObject;
		GameObject rewardOne = transform.FindChild("BG/Icon/GetOne").gameObject;

		// 未選択
		rewardOne.SetActive(false);

		// 達成状態
		if(isCleared) {
			// 到達済み
			transform.FindChild("BG/BgClear").gameObject.SetActive(true);

			if(isGet) {
				// 受け取っている
				rewardAll.SetActive(false);
				rewardOne.SetActive(true);
			} else {
				// 未受け取り
				rewardAll.SetActive(true);
				rewardOne.SetActive(false);
			}

		} else {
			// 未到達　）ユーザーがこのUFOptへ到達した際にもらえるみんなのごほうび

			// 背景
			if(achieve.no == achieveNoBest) {
				// ベスト
				transform.FindChild("BG/BgOne").gameObject.SetActive(false);
				transform.FindChild("BG/BgAll").gameObject.SetActive(true);
			} else {
				transform.FindChild("BG/BgAll").gameObject.SetActive(true);
			}

			rewardAll.SetActive(false);
		}
	}

	/// <summary>
	/// When cleared, BgClear and GetOne are switched on. Otherwise both icons end hidden and BgOne
	/// is shown, and BgAll is also hidden only for the row whose no equals achieveNoBest.
	/// </summary>
	public void Show(GalaxyAchieveSelf achieve, bool isCleared, int achieveNoBest) {
		// あなたのUFOpt

		// UFOpt
		SetUfoPt(achieve.thresholdPoint);

		// 報酬テキスト
		SetReward(achieve);

		// 報酬ビュー
		GameObject rewardAll = transform.FindChild("BG/Icon/GetAll").gameObject;
		GameObject rewardOne = transform.FindChild("BG/Icon/GetOne").gameObject;

		// 未選択
		rewardAll.SetActive(false);

		// 達成状態
		if(isCleared) {
			// 到達済み
			transform.FindChild("BG/BgClear").gameObject.SetActive(true);

			rewardOne.SetActive(true);

		} else {
			// 未到達　）ユーザーがこのUFOptへ到達した際にもらえるあなたのごほうび

			// 背景
			if(achieve.no == achieveNoBest) {
				transform.FindChild("BG/BgAll").gameObject.SetActive(false);
				transform.FindChild("BG/BgOne").gameObject.SetActive(true);
			} else {
				transform.FindChild("BG/BgOne").gameObject.SetActive(true);
			}

			// reward
			rewardOne.SetActive(false);
		}
	}

	private void SetUfoPt(long point) {

		GameObject ufoPt = transform.FindChild("BG/UfoPt").gameObject;
		// count is the digit count minus one, and count / 3 is integer division before
		// Mathf.Floor. For 12345, count is 4, giving 28*4 + |1-1|*8 = 112. For 100, count is 2,
		// giving 56 + |0-1|*8 = 64.
		int count = point.ToString().Length-1;
		float offset = ((28) * count) + ((Mathf.Abs(Mathf.Floor(count / 3) - 1)) * 8);
		// The offset is added to the label's current position, so each call on the same row moves
		// it again.
		Vector3 next = ufoPt.transform.localPosition + new Vector3(offset, 0f, 0f);
		ufoPt.transform.localPosition = next;
		ufoPt.GetComponent<AtlasNumber>().number = point;
	}

	private void SetReward(GalaxyAchieveAll achieve) {

		// Each dictionary element is converted to GalaxyAchieveRewardsAll, and the break means
		// only the first reward is shown. An empty list leaves the reward image and labels as they
		// are in the prefab.
		List<Dictionary<string, string>> list = achieve.Rewards();
		foreach(GalaxyAchieveRewardsAll r in list) {
			SetRewardInfo(r.itemId, r.kind, r.itemNum);
            break;
		}
	}

	private void SetReward(GalaxyAchieveSelf achieve) {

		// Same as the shared version, but for personal rewards: only the first entry is used.
		List<Dictionary<string, string>> list = achieve.Rewards();
		foreach(GalaxyAchieveRewardsSelf r in list) {
			SetRewardInfo(r.itemId, r.kind, r.itemNum);
            break;
		}
	}

	private void SetRewardInfo(int itemId, int kind, int itemNum) {
		GameObject rewardImg = transform.FindChild("BG/Reward/RewardImg").gameObject;
		GameObject label2 = transform.FindChild("BG/Reward/Label2").gameObject;
		GameObject label1 = transform.FindChild("BG/Reward/Label1").gameObject;

		// 初期化
		rewardImg.SetActive(false);
		RewardView view = new RewardView(itemId, kind, itemNum);
		view.SetImage(rewardImg, RewardView.ImageType.Icon);
		rewardImg.SetActive(true);
		view.SetRewardNum(label2);
		view.SetRewardName(label1);
	}
}
