/*
 * Reward list dialog. Draw instantiates one RewardSheet per mission category under the grid, then
 * fills the top reward panel from the "comp" bingo entry if there is one. When that reward's kind
 * is 5, clicking the panel opens a detail dialog, and the grid is hidden until that dialog calls
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardListSheet : DialogBase {
	public GameObject rewardSheetPrefab;

	private UIGrid uiGrid = null;
    /// <summary>
    /// Set in Draw only for kind-5 rewards. While it is 0, OnClickSelectCosplay does nothing.
    /// </summary>
    private int cosplayId;

	protected override void Awake() {
		// GameObject取得
		GameObject buttonObj = this.transform.FindChild("BG/Button").gameObject;

		// UIイベント設定
		UIEventListener.Get(buttonObj).onClick = Close;

		// UIGrid取得
		uiGrid = this.transform.FindChild("BG/RewardScrollView/RewardGrid").GetComponent<UIGrid> ();
	}

	public void Draw() {

		// グリッド用
		Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 sca = new Vector3(1.0f, 1.0f, 1.0f);
		Quaternion qi = Quaternion.identity;

		// カテゴリー一覧
		Dictionary<string, object> dictCategory = GameData.userData.eventMissionData.missionCategory;
		// Numbering starts at 1 and is passed to each sheet, which uses it to pick its background
		// sprite, for example em_rewardsheet1 for the first category.
		int categoryIndex = 1;
		foreach (KeyValuePair<string, object> pair in dictCategory) {
			GameObject box = GameObject.Instantiate(rewardSheetPrefab) as GameObject;
			box.transform.parent = uiGrid.transform;
			box.transform.localPosition = pos;
			box.transform.localRotation = qi;
			box.transform.localScale = sca;

			EventMissionDataCategory.Status category = new EventMissionDataCategory.Status((Dictionary<string, object>)pair.Value);
			RewardSheet rewardSheet = box.GetComponent<RewardSheet> ();
			rewardSheet.category = category;
			rewardSheet.categoryIndex = categoryIndex;
			rewardSheet.Draw ();
			categoryIndex++;
		}

		uiGrid.repositionNow = true;
		
		Dictionary<string, object> dictBingo = GameData.userData.eventMissionData.missionBingo;
		// Only the "comp" entry is used. The loop stops at the first one, and without one the
		// reward panel stays hidden.
		foreach (KeyValuePair<string, object> pair in dictBingo) {
			if (pair.Key != "comp") continue;

			// ドンブリ
			EventMissionDataList.Comp comp = new EventMissionDataList.Comp ((Dictionary<string, object>)pair.Value);
			
			// 報酬情報
			GameObject reward = this.transform.FindChild ("BG/Reward").gameObject;
			GameObject rewardImg = reward.transform.Find ("RewardImg").gameObject;
			UILabel rewardNum = reward.transform.Find ("RewardNum").GetComponent<UILabel> ();
			UISprite rare = reward.transform.Find ("Rare").GetComponent<UISprite> ();

			RewardView rv = new RewardView (comp.item_id, comp.kind, comp.item_num);
			rv.SetImage (rewardImg, RewardView.ImageType.Enable);
			rv.SetRewardNum (rewardNum);

			// レアリティ
			CosplayBase mCos = rv.GetMasterCosplayBase ();
			rare.spriteName = mCos.imgRare;
	
			// クリアしていたら達成マークを付ける
			if (comp.IsCleared ()) {				
				this.transform.FindChild ("BG/Reward/RewardGet").gameObject.SetActive (true);
			}
			
			// カードを選択できる
			if (comp.kind == 5) {
				// Converts the reward's item id into the id the detail dialog expects, for use
				// when the panel is clicked.
				cosplayId = ItemType.convertItemIdFromKind (comp.item_id, comp.kind);
				UIEventListener.Get (reward).onClick = OnClickSelectCosplay;
			}
			
			// ここまで到達していたら表示
			reward.SetActive (true);
			
			break;
		}
	}


	public override void Close(GameObject go) {
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}

    public void OnClickSelectCosplay(GameObject go)
    {
        // 命令が不正なら空データが来るので弾く
        if (cosplayId == 0)
            return;
        
        // The grid is hidden while the detail dialog is open, and OnClickCloseCosplayDetail shows
        // it again.
        uiGrid.transform.gameObject.SetActive(false);
        
        // ダイアログ生成
        GameObject dialog = DialogController.Open(this.gameObject, "CosplayDetail", false);
        GameObject obj = dialog.transform.FindChild(DialogBase.childName).gameObject;
        CosplayDetail box = obj.GetComponent<CosplayDetail>();
        box.clickCloseCosplayDetail = OnClickCloseCosplayDetail;
        box.SetCosplayID(cosplayId, CosplayBoxEffect.Tab.Alone, true);
    }

    private void OnClickCloseCosplayDetail()
    {
        uiGrid.transform.gameObject.SetActive(true);
    }
}
