/*
 * Video-ad offer dialog shown after a run. Awake sets the labels, reads the ad type from RefCache
 * and wires the buttons. It registers a last-dialog callback that frees pooled objects and clears
 * RefCache, then fetches the reward list from the API. SetReward lays out up to three rewards and
 * unlocks the play button. A finished video triggers a reward-claim request that stores the
 * rewards in RefCache and queues the result dialog, which reads them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Run video ads.
/// </summary>
public class RunVideoAds : MonoBehaviour
{
	/// <summary>
	/// The select type of the current ad.
	/// 現在の選択されている動画広告の種類
	/// </summary>
	VideoAdsManager.AdType selectAdType = VideoAdsManager.AdType.UnityAds;

	/// <summary>
	/// Rewards set finished.
	/// 報酬情報が分かっているかどうか
	/// </summary>
	bool rewardSetFinished = false;

	/// <summary>
	/// Is the additional reward
	/// 追加報酬かどうかのフラグ
	/// </summary>
	bool isExtraRewards = false;

	private static System.Action fsl;

	void Awake ()
	{
		UILabel label = transform.FindChild ("BG/innerBG/Label").GetComponent<UILabel> ();
		UILabel label2 = transform.FindChild ("BG/innerBG/Label3").GetComponent<UILabel> ();
		UILabel label3 = transform.FindChild ("BG/innerBG/BagLabel1").GetComponent<UILabel> ();
		UILabel label4 = transform.FindChild ("BG/innerBG/BagLabel2").GetComponent<UILabel> ();

		label.text = L10n.Get ("どうがを見てプレゼントをゲットしよう！");
		label2.text = L10n.Get ("※どうがを再生すると音声が流れますのでご注意下さい。\n※どうがが見れる回数は毎日AM6:00にリセットされます。\n※どうがが見れる回数は「ボーナス」とは別カウントになります。");
		label3.text = L10n.Get ("ようちえんバッグがなくなったよ！");
		label4.text = L10n.Get ("どうがを見てバッグをゲットしよう！");

		// The stored value is cast to the enum, so it has to be a valid AdType number.
		selectAdType = (VideoAdsManager.AdType)RefCache.Get<object> ("RunVideoAds.SelectVideoAds").ToInt ();

		GameObject close = transform.gameObject.transform.FindChild ("BG/ButtonClose").gameObject;
		UIEventListener.Get (close).onClick = Close;

		GameObject bt1 = transform.gameObject.transform.FindChild ("BG/ButtonOk").gameObject;
		UIEventListener.Get (bt1).onClick = ShowVideo;

		// PoolcontainerとRefCacheを破棄するコールバック関数を登録
		RunDialogController.SetOnClosedLastDialog (() => {
			PoolContainer.DestroyUnusedObjects ();
			RefCache.Clear ();
		});
		
		// 異常回収報酬の場合は表示を切り替え
		if (RefCache.Contains ("RunVideoAds.ExtraRewards") && RefCache.Get<string> ("RunVideoAds.ExtraRewards").ToBool ()) {
			transform.FindChild ("BG/innerBG/Label").gameObject.SetActive (false);
			transform.FindChild ("BG/innerBG/BagLabel1").gameObject.SetActive (true);
			transform.FindChild ("BG/innerBG/BagLabel2").gameObject.SetActive (true);
			// The same flag is sent with both reward requests.
			isExtraRewards = true;
		}

		StartCoroutine ("VideoRunRewardInfo");
	}

	/// <summary>
	/// Reward info from WebAPI
	/// 報酬情報をAPIから取得して表示する
	/// </summary>
	IEnumerator VideoRunRewardInfo ()
	{
		var sendParam = new Dictionary<string, string> {
			{ "is_extra_rewards", isExtraRewards.ToString ()}
		};

		// The availability result is forwarded only when an earlier step cached one.
		if (RefCache.Contains ("RunVideoAds.adsAvailableResult")) {
			sendParam.Add ("ads_available_result", RefCache.Get<string> ("RunVideoAds.adsAvailableResult"));
		}


		RequestController req = RequestController.Create (Api.RequestApi.RunVideoRewardInfo, sendParam);
		req.errorDialogParent = gameObject;
		req.openErrorDialogApi = false;

		yield return StartCoroutine (req.SendRequest ());

		// On error, SetReward never runs, rewardSetFinished stays false and the play button stays
		// inert.
		if (req.error) {
			req.OpenErrorDailog ();
			yield break;
		}

		SetReward (req.apiResult ["rewards"] as List<object>);
		// This is cached here as well, though RunVideoRewardGet overwrites it with the claimed
		// rewards.
		RefCache.Set ("RunVideoAds.Rewards", req.apiResult ["rewards"] as List<object>);

		yield return null;
	}


	/// <summary>
	/// Sets the reward info.
	/// 報酬情報をセットし報酬を表示
	/// </summary>
	/// <param name="listRewards">リスト情報</param>
	void SetReward (List<object> listRewards)
	{
		var rewards = Util.ConvertListObjectToDictionary (listRewards);

		if (rewards.Count > 0) {
			// Caps the layout at three slots; for example, five rewards still give 3.
			int maxRewardKind = rewards.Count <= 3 ? rewards.Count : 3;
			GameObject rewardObj = transform.FindChild ("BG/innerBG/Reward").gameObject;
			UIGrid uiGrid = transform.FindChild ("BG/innerBG/Reward/Grid").GetComponent<UIGrid> ();

			// 報酬の数に応じてレイアウトを調整
			Vector3 pos = uiGrid.gameObject.transform.localPosition;
			// Shifts the grid left 100 per extra slot: 1 reward at x = 0, 2 at -100, 3 at -200.
			pos.x = (maxRewardKind - 1) * -100;
			uiGrid.gameObject.transform.localPosition = pos;

			int rewardCounter = 1;
			foreach (var reward in rewards) {
				GameObject item = uiGrid.transform.FindChild (string.Format ("Reward{0}", rewardCounter)).gameObject;
				RewardView rewardView = new RewardView (reward ["item_id"].ToInt (), reward ["kind"].ToInt (), reward ["item_num"].ToInt ());
				rewardView.SetImageToItemSize (item, RewardView.ImageType.Enable, "l");
				item.transform.FindChild ("list/LabelAmount").GetComponent<UILabel> ().text = string.Format ("{0:#,0}", reward ["item_num"].ToInt ());
				item.SetActive (true);
				// Slots are named Reward1 to Reward3, so the loop stops after filling the third.
				if (++rewardCounter > 3) {
					break;
				}
			}

			uiGrid.repositionNow = true;
			rewardObj.SetActive (true);
		}
		// Set even when the list is empty, so a successful call with no rewards still allows
		// playing the video.
		rewardSetFinished = true;
	}
	
	/// <summary>
	/// Close the specified go.
	/// </summary>
	/// <param name="go">Go.</param>
	public void Close (GameObject go)
	{
		// Passing null destroys nothing; if no dialog is pending, ShowDialog runs the registered
		// callback and clears the dialog state before this object is destroyed and the menu loads.
		RunDialogController.ShowDialog (null);
		Destroy (gameObject);
		SceneLoader.LoadLevel ("Menu");
	}

	/// <summary>
	/// Shows the video.
	/// </summary>
	/// <param name="go">Go.</param>
	private void ShowVideo (GameObject go)
	{
		// API通信がエラー時
		if (!rewardSetFinished) {
			return;
		}
		// Both checks return silently, so a tap while the rewards are still loading or no ad is
		// available has no visible effect.
		if (!VideoAdsManager.IsAvailable (selectAdType, VideoAdsManager.Zone.Run)) {
			return;
		}
		// 再生終了後に報酬のAPIを呼ぶ
		VideoAdsManager.ShowAds (selectAdType, VideoAdsManager.Zone.Run, (adType, result) => {
			if (result == VideoAdsManager.ShowResult.Finished) {
				// Only a Finished result claims the reward, and the ad type reported by the
				// callback is the one sent to the API.
				StartCoroutine ("RunVideoRewardGet", adType);
			}
		});
	}

	/// <summary>
	/// Reward get from WebAPI
	/// 報酬をAPIから取得して結果ダイアログを表示する
	/// </summary>
	IEnumerator RunVideoRewardGet (VideoAdsManager.AdType adType)
	{
		var sendParam = new Dictionary<string, string> {
			{ "ad_type", ((int)adType).ToString () },
			{ "is_extra_rewards", isExtraRewards.ToString () }
		};

		RequestController req = RequestController.Create (Api.RequestApi.RunVideoRewardGet, sendParam);
		req.errorDialogParent = gameObject;
		req.openErrorDialogApi = false;

		yield return StartCoroutine (req.SendRequest ());

		if (req.error) {
			req.OpenErrorDailog ();
			yield break;
		}

		// Enqueue goes to the queue, but any path still on the stack is shown before the result
		// dialog.
		RunDialogController.Enqueue ("RunDialog/VideoAdsResult");
		RefCache.Set ("RunVideoAds.Rewards", req.apiResult ["rewards"] as List<object>);
		// Passing this object makes ShowDialog destroy this dialog once the next one is created.
		RunDialogController.ShowDialog (gameObject);


		yield return null;
	}
}
