/*
 * Lists the galaxy "all" achievements the player has reached inside a scroll view, one
 * instantiated UfoRewardList2 row per achievement. Show starts the ListRewardsAll coroutine. The
 * close button forwards to closeFunc, which the owning result dialog sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GalaxyResultReward : MonoBehaviour {
	GameObject prefabListReward;

	/// <summary>
	/// Called by ModalClose with no null check, so it must be set before the close button is
	/// tapped.
	/// </summary>
	public System.Action closeFunc;
	void Awake()
	{
		prefabListReward = Resources.Load<GameObject>("Prefabs/Dialog/EventUfo/UfoRewardList2");
	}

	// ------------------------------
	// MonoBehaviour
	// ------------------------------
	/// <summary>
	/// 開始処理
	/// </summary>
	void Start()
	{
		GameObject buttonClose = transform.FindChild("button1").gameObject;
		UIEventListener.Get(buttonClose).onClick = ModalClose;
	}

	public void Show(GalaxyData galaxyData)
	{

		StartCoroutine(ListRewardsAll(galaxyData));
	}

	/// <summary>
	/// 並び順の表示
	/// </summary>
	IEnumerator ListRewardsAll(GalaxyData galaxyData)
	{

		UIScrollView scrollView = transform.FindChild("BG/ScrollView").GetComponent<UIScrollView>();
		UIGrid grid = transform.FindChild("BG/ScrollView/Grid").GetComponent<UIGrid>();
		// The scroll view and grid stay hidden while rows are added one per frame. They are shown
		// again only after the grid is repositioned and the scroll position reset.
		scrollView.gameObject.SetActive(false);
		yield return null;
		grid.gameObject.SetActive(false);
		yield return null;


		Vector3 pos = new Vector3(0f, 0f, 0f);
		Vector3 sca = new Vector3(1f, 1f, 1f);
		Quaternion qi = Quaternion.identity;

		List<Dictionary<string, string>> achieves = galaxyData.achievesAll;
		foreach (GalaxyAchieveAll achieve in achieves)
		{
			//未達成条件だったらreturn;
			if (achieve.no > galaxyData.achieveNoAll)
			{
				continue;
			}

			var viewList = Instantiate(prefabListReward) as GameObject;
			viewList.transform.parent = grid.gameObject.transform;
			viewList.transform.localPosition = pos;
			viewList.transform.localRotation = qi;
			viewList.transform.localScale = sca;
			// Row names are 10000 minus the achievement number, so alphabetical order of names
			// puts higher numbers first. For example, no 3 gives List9997 and no 12 gives
			// List9988.
			viewList.name = string.Format("List{0}", (10000 - achieve.no).ToString());

			GalaxyRewardList2 rewardList = viewList.GetComponent<GalaxyRewardList2>();

			// The reached flag is true for every row that gets here, since rows above achieveNoAll
			// were skipped.
			rewardList.Show(achieve, (galaxyData.achieveNoAll >= achieve.no), galaxyData.achieveNoAllBest, true);

			yield return null;
		}
		grid.repositionNow = true;
		grid.gameObject.SetActive(true);
		yield return null;


		scrollView.ResetPosition();
		scrollView.gameObject.SetActive(true);
	}

	public void ModalClose(GameObject go)
	{
		this.closeFunc();
	}
}
