/*
 * After a run, lists the personal achievements newly reached in that run, or passes straight on to
 * the next dialog when none was reached. Start reads the cleared achievement number from RefCache.
 * If it is positive, the ListRewardsAll coroutine creates one UfoRewardList2 row per
 * "galaxy_achieve_self" entry whose no lies above the first value and at or below the cleared
 * value. Rows are created one per frame, and the grid is repositioned at the end. The result
 * button pushes "RunDialog/ResultUfoPoint1" before moving on, while the close button moves on
 * directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GalaxyRewardSelfClear : MonoBehaviour {
	public GalaxyRewardSelfClear() {
	}

	/// <summary>
	/// Both properties read RefCache again on every access, and return the value converted with
	/// ToInt.
	/// </summary>
	private int clearedAchieveNo {
		get{ return RefCache.Get<object>("GalaxyClearedAchieveNo").ToInt(); }
	}

	private int clearedAchieveNoFirst {
		get{ return RefCache.Get<object>("GalaxyClearedAchieveNoFirst").ToInt(); }
	}

	/// <summary>
	/// Set on the first result click, so repeated taps cannot push the result dialog twice.
	/// </summary>
	private bool trigger = false;

	private void Awake() {
		UILabel note1 = transform.FindChild("BG/Parts/note1").GetComponent<UILabel>();
		note1.text = L10n.Get("「みんなのUFOpt」ごほうびはイベント終了後じゅしん箱に届きます。");
	}

	private void Start() {
		GameObject btnClose = transform.FindChild("BG/Parts/next_l").gameObject;
		GameObject btnResul = transform.FindChild("BG/Parts/btn_score").gameObject;

		UIEventListener.Get(btnClose).onClick = OnClickClose;
		UIEventListener.Get(btnResul).onClick = OnClickResult;

		if(clearedAchieveNo > 0) {
			transform.FindChild("BG").gameObject.SetActive(true);

			Show();
		} else {
			RunDialogController.ShowDialog(gameObject);
		}
	}

	private void Show() {
		StartCoroutine("ListRewardsAll");
	}

	private IEnumerator ListRewardsAll() {
		// 非表示にする
		UIScrollView scrollView = transform.FindChild("BG/ScrollView").GetComponent<UIScrollView>();
		UIGrid grid = transform.FindChild("BG/ScrollView/Grid").GetComponent<UIGrid>();
		// The scroll view and grid stay hidden while rows are added, so half-built layouts are not
		// drawn.
		scrollView.gameObject.SetActive(false);
		yield return null;
		grid.gameObject.SetActive(false);
		yield return null;

		// 初期値
		Vector3 pos = new Vector3(0f, 0f, 0f);
		Vector3 sca = new Vector3(1f, 1f, 1f);
		Quaternion qi = Quaternion.identity;

		// Prefab
		GameObject prefabList2 = Resources.Load<GameObject>("Prefabs/Dialog/EventUfo/UfoRewardList2");

		// マスタデータ
		List<Dictionary<string, string>> achieves = GameData.masterData.GetList("galaxy_achieve_self");
		foreach(GalaxyAchieveSelf achieve in achieves) {

			// 今回のランで到達した達成状況のみを表示する
			if(clearedAchieveNoFirst >= achieve.no) {
				continue;
			}
			if(achieve.no > clearedAchieveNo) {
				continue;
			}

			// 生成
			GameObject viewList = UnityEngine.Object.Instantiate(prefabList2) as GameObject;
			viewList.transform.parent = grid.gameObject.transform;
			viewList.transform.localPosition = pos;
			viewList.transform.localRotation = qi;
			viewList.transform.localScale = sca;
			// A higher no gives a smaller name: no 3 becomes "List999999996". Sorting the grid by
			// name therefore puts the highest achievement first.
			viewList.transform.name = string.Format("List{0}", 999999999 - achieve.no);
			GalaxyRewardList2 rewardList = viewList.GetComponent<GalaxyRewardList2>();

			// 表示
			rewardList.ShowClearedReward(achieve);
			yield return null;
		}

		// 再配置
		grid.repositionNow = true;
		grid.gameObject.SetActive(true);
		yield return null;
		scrollView.ResetPosition();
		scrollView.gameObject.SetActive(true);
		yield break;
	}

	/* クリック */
	public void OnClickResult(GameObject go) {
		if(trigger) {
			return;
		}
		trigger = true;

		RunDialogController.Push("RunDialog/ResultUfoPoint1");
		RunDialogController.ShowDialog(gameObject);
	}

	public void OnClickClose(GameObject go) {
		RunDialogController.ShowDialog(gameObject);
	}
}
