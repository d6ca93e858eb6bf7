/*
 * Shows the reward for the highest "all" achievement reached as a single UfoRewardList2 row placed
 * under BG, with two notes about delivery and the minimum own points. Show closes the dialog at
 * once when galaxyData has no achievement for achieveNoAll.
 */
using UnityEngine;

public class GalaxyRewardAllClear : DialogBase {
	protected override void Start()
    {
        // イベントハンドラ
        GameObject buttonNext = transform.FindChild("Parts/next_l").gameObject;
        UIEventListener.Get(buttonNext).onClick = this.Close;
    }
	public void Show(GalaxyData galaxyData)
	{
		var achieveAll = galaxyData.GetAchieveAll(galaxyData.achieveNoAll);

		// Close is called on null, and the method returns so the code below never runs
		// with a null reward.
		if (achieveAll == null)
		{
			this.Close(gameObject);
			return;
		}

		UILabel note1 = transform.FindChild("Parts/note1").GetComponent<UILabel>();
		UILabel note2 = transform.FindChild("Parts/note2").GetComponent<UILabel>();

		note1.text = L10n.Get("「みんなのUFOpt」ごほうびはイベント終了後じゅしん箱に届きます。");
		// The minimum own points are formatted with thousands separators, so 5000 shows as 5,000.
		note2.text = L10n.Format("「あなたのUFOpt」が{0:#,0}pt以上の方が対象となります。", galaxyData.joinEventMinPoint);

		GameObject listPrefab = Resources.Load<GameObject>("Prefabs/Dialog/EventUfo/UfoRewardList2");

		GameObject viewList = Instantiate(listPrefab) as GameObject;
		viewList.transform.parent = transform.FindChild("BG").gameObject.transform;
		// The row sits 40 units above BG's origin, at normal scale and no rotation.
		viewList.transform.localPosition = new Vector3(0f, 40f, 0f);
		viewList.transform.localRotation = Quaternion.identity;
		viewList.transform.localScale = new Vector3(1f, 1f, 1f);

		GalaxyRewardList2 rewardList = viewList.GetComponent<GalaxyRewardList2>();

		rewardList.ShowClearedReward(achieveAll, galaxyData.achieveNoAllBest);
	}
}
