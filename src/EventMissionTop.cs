/*
 * Shows the event mission dialog as three lists (missions not yet cleared, missions cleared, and
 * bingo rewards), and the change button steps through them. Start fills the header labels, picks
 * the first list and calls SetViewList. SetViewList hides every grid, then builds the chosen grid
 * once through the matching MakeGrid method. It either shows that grid or an empty-state object.
 * Each grid's rows come from MakeMissionCategory and MakeMissionList instantiating prefabs. Update
 * shows the scroll panel again only after a short delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventMissionTop : DialogBase {
	public GameObject missionCategoryPrefab;
	public GameObject missionListPrefab;

	/// <summary>
	/// Set while OnClickChange runs so that a second press during the switch is ignored.
	/// </summary>
	private bool isExec = false;
	private bool isExtra = false;
	/// <summary>
	/// Category definitions keyed by category id, replaced in Start. The MakeGrid methods use it to
	/// decide which mission keys are shown.
	/// </summary>
	private Dictionary<string, object> dictMissionCategory = new Dictionary<string, object>();

	private UIPanel uiScrollPanel = null;
	private UIScrollView uiScrollView = null;
	private UIGrid uiScrollGrid = null;
	private UISprite uiSpriteChange = null;
	private UIButton uiButtonChange = null;
	/// <summary>
	/// The list type shown now; OnClickChange advances it and SetViewList reads it.
	/// </summary>
	private EventMissionData.MissionType changeMissionType;

	private GameObject chrObj = null;
	private GameObject noneClearObj = null;
	private GameObject allBingoObj = null;

	// 表示切替用
	private Dictionary<EventMissionData.MissionType, UIGrid> dictGrid = null;

	// グリッド用
	private Vector3 pos;
	private Vector3 sca;
	private Quaternion qi;
	
	// ページネーションの絡みで遅らせる
	private float resetSec = 0.0f;
	/// <summary>
	/// Set by SetViewList and cleared by Update once the scroll view has been reset and the panel
	/// made visible again.
	/// </summary>
	private bool isResetPos = false;
	
	// 個別生成用
	private bool isMakeBingo = false;
	/// <summary>
	/// One flag per grid. Each is set only after that grid has been filled, so switching back to a
	/// list reuses its rows instead of instantiating duplicates.
	/// </summary>
	private bool isMakeCleared = false;
	private bool isMakeNoClear = false;
	
	/// <summary>
	/// Scratch fields reused by the MakeGrid loops for the row being built; they carry no state
	/// between calls.
	/// </summary>
	private EventMissionDataCategory.BaseCategory category;
	private EventMissionDataList.BaseData mission;
	
	protected override void Awake() {
		// GameObject取得
		GameObject buttonObj = this.transform.FindChild("BG/Button").gameObject;
		GameObject changeObj = this.transform.FindChild("BG/ButtonChange").gameObject;


		// UIイベント設定
		UIEventListener.Get(buttonObj).onClick = OnClickClose;
		UIEventListener.Get(changeObj).onClick = OnClickChange;
		
		// GameObject取得
		uiSpriteChange = changeObj.transform.FindChild("Background").GetComponent<UISprite>();
		uiButtonChange = changeObj.GetComponent<UIButton> ();
		uiScrollPanel = this.transform.FindChild("BG/ScrollView").GetComponent<UIPanel>();
		uiScrollView = this.transform.FindChild("BG/ScrollView").GetComponent<UIScrollView>();
		
		chrObj = this.transform.FindChild("BG/chr").gameObject;
		noneClearObj = this.transform.FindChild("BG/MissionNoneClear").gameObject;
		allBingoObj = this.transform.FindChild("BG/MissionNoneAllBingo").gameObject;

		// Local placement shared by every instantiated row so that it sits at its grid's origin
		// with unit scale before the grid repositions it.
		pos = new Vector3 (0.0f, 0.0f, 0.0f);
		sca = new Vector3 (1.0f, 1.0f, 1.0f);
		qi = Quaternion.identity;
	}
	
	protected override void Start() {
		// イベント名
		UILabel uiLabelTitle = this.transform.FindChild("Title/Sub/Label").GetComponent<UILabel>();
		uiLabelTitle.text = GameData.userData.eventMissionData.title;

		// イベント期間
		UILabel uiLabelInterval = this.transform.FindChild("BG/LabelInterval").GetComponent<UILabel>();
		uiLabelInterval.text = L10n.Format("期間：{0} ～ {1}", GameData.userData.eventMissionData.start_at.ToString(L10n.Get("M/d H:mm")), GameData.userData.eventMissionData.end_at.ToString(L10n.Get("M/d H:mm")));
		
		// ビンゴ数合計
		UILabel uiLabelBingoCount = this.transform.FindChild("BG/LabelBingoCount").GetComponent<UILabel>();
		// When every category has a bingo, the NGUI colour tag in front of the text turns the
		// count yellow; otherwise there is no prefix.
		if (GameData.userData.eventMissionData.categoryCount == GameData.userData.eventMissionData.bingoCount) {
			uiLabelBingoCount.text = "[ffd800]";
		} else {
			uiLabelBingoCount.text = string.Empty;
		}
		uiLabelBingoCount.text += L10n.Get("ビンゴしたミッション ");
		uiLabelBingoCount.text += L10n.Format("{0}/{1}", GameData.userData.eventMissionData.bingoCount, GameData.userData.eventMissionData.categoryCount);
		
		// Only these three types have a grid. SetViewList indexes this dictionary with the current
		// type, so it must hold an entry for every type SetViewList can see.
		dictGrid = new Dictionary<EventMissionData.MissionType, UIGrid>() {
			{EventMissionData.MissionType.NoClear, this.transform.FindChild("BG/ScrollView/GridNoClear").GetComponent<UIGrid>()},
			{EventMissionData.MissionType.Cleared, this.transform.FindChild("BG/ScrollView/GridCleared").GetComponent<UIGrid>()},
			{EventMissionData.MissionType.Bingo, this.transform.FindChild("BG/ScrollView/GridBingo").GetComponent<UIGrid>()},
		};


		dictMissionCategory = GameData.userData.eventMissionData.missionCategory;
		// isExtra is false unless something sets it before Start, so the first list shown is
		// NoClear.
		if(isExtra){
			changeMissionType = EventMissionData.MissionType.Extra;
		}else{
			changeMissionType = EventMissionData.MissionType.NoClear;
		}
		SetViewList();

		AudioUtil.PlaySingleVoice(AudioUtil.Words.SayMission);
	}
	
	//=============================
	// クリック
	//=============================
	
	public void OnClickChange(GameObject go) {
		// 連続押下防止
		if (isExec)	return;
		isExec = true;

		// With isExtra set, the cycle is Cleared, Bingo, Extra, Cleared; NoClear is treated like
		// Bingo. The button sprite is set to match each new type.
		if(isExtra){
			switch (changeMissionType) {
			case EventMissionData.MissionType.Cleared:
				changeMissionType = EventMissionData.MissionType.Bingo;
				uiSpriteChange.spriteName = "btn_bingo_jp";
				uiButtonChange.normalSprite = "btn_bingo_jp";
				break;
			case EventMissionData.MissionType.NoClear:
			case EventMissionData.MissionType.Bingo:
				changeMissionType = EventMissionData.MissionType.Extra;
				uiSpriteChange.spriteName = "btn_extra_jp";
				uiButtonChange.normalSprite = "btn_extra_jp";
				break;
			default:
				changeMissionType = EventMissionData.MissionType.Cleared;
				uiSpriteChange.spriteName = "btn_clear_jp";
				uiButtonChange.normalSprite = "btn_clear_jp";
				break;
			}
		}else{
			// Without isExtra, the presses cycle NoClear to Cleared, Cleared to Bingo and Bingo
			// back to NoClear. For example, the first press after Start shows the cleared list
			// with the clear sprite.
			switch (changeMissionType) {
			case EventMissionData.MissionType.Cleared:
				changeMissionType = EventMissionData.MissionType.Bingo;
				uiSpriteChange.spriteName = "btn_bingo_jp";
				uiButtonChange.normalSprite = "btn_bingo_jp";
				break;
			case EventMissionData.MissionType.Bingo:
				changeMissionType = EventMissionData.MissionType.NoClear;
				uiSpriteChange.spriteName = "btn_notclear_jp";
				uiButtonChange.normalSprite = "btn_notclear_jp";
				break;
			default:
				changeMissionType = EventMissionData.MissionType.Cleared;
				uiSpriteChange.spriteName = "btn_clear_jp";
				uiButtonChange.normalSprite = "btn_clear_jp";
				break;
			}
		}

		SetViewList ();
		isExec = false;
	}

	private void SetViewList() {
		// 初期値操作
		uiScrollPanel.alpha = 0.0f;
		chrObj.SetActive (true);
		noneClearObj.SetActive (false);
		allBingoObj.SetActive (false);
		// All grids share one scroll view, so every grid is hidden before only the chosen one is
		// shown again.
		foreach (KeyValuePair<EventMissionData.MissionType, UIGrid> pair in dictGrid) {
			pair.Value.gameObject.SetActive(false);
		}
		
		Dictionary<string, object> setDictMission = null;

		switch (changeMissionType) {
		case EventMissionData.MissionType.Cleared:
			setDictMission = GameData.userData.eventMissionData.missionCleared;
			MakeGridCleared (setDictMission);
			break;
		case EventMissionData.MissionType.Bingo:
			setDictMission = GameData.userData.eventMissionData.missionBingo;
			MakeGridBingo (setDictMission);
			break;
		default:
			setDictMission = GameData.userData.eventMissionData.missionNoClear;
			MakeGridNoClear (setDictMission);
			break;
		}

		uiScrollGrid = dictGrid [changeMissionType];
		// An empty grid means either that the data had no entries or that no key matched a
		// category, so a placeholder is shown instead and the panel stays hidden.
		if (uiScrollGrid.transform.childCount == 0) {
			ViewMissionNone();
			return;
		}
		uiScrollGrid.gameObject.SetActive(true);
		// Asks the UIGrid to lay out its children, and isResetPos then schedules the scroll reset
		// in Update.
		uiScrollGrid.repositionNow = true;

		isResetPos = true;
	}

	protected override void Update(){
		if (isResetPos) {
			// Waits at least 0.1 seconds after SetViewList before resetting; at 60 frames per
			// second that is about six frames, giving the grid time to reposition first.
			resetSec += Time.deltaTime;
			if (resetSec < 0.1f) {
				return;
			}
			uiScrollView.ResetPosition();
			uiScrollPanel.alpha = 1.0f;
			
			isResetPos = false;
			resetSec = 0.0f;
		}
	}

	private void ViewMissionNone(){
		// Cleared shows its own "none cleared" object. NoClear and Bingo both hide the character
		// and show the all-bingo object.
		switch (changeMissionType) {
		case EventMissionData.MissionType.Cleared:
			noneClearObj.SetActive (true);
			break;
		default:
			chrObj.SetActive (false);
			allBingoObj.SetActive (true);
			break;
		}
	}

	private void MakeGridBingo(Dictionary<string, object> missionData) {
		if (isMakeBingo) {
			return;
		}
		// Null or empty data returns without setting isMakeBingo, so the check runs again on the
		// next visit.
		if (missionData == null || missionData.Count == 0) {
			return;
		}

		// グリッド取得
		UIGrid grid = dictGrid [EventMissionData.MissionType.Bingo];
		
		// 通し番号
		int index = 100000;

		// ビンゴトップ生成
		GameObject objBingoTop = grid.transform.FindChild("BingoTop").gameObject;
		// The existing BingoTop child takes the first number, so it comes before the generated
		// rows. Six-digit numbering from 100000 keeps the alphabetical order of the names equal to
		// creation order.
		objBingoTop.name = string.Format("MissionList_{0}", index++);
		objBingoTop.transform.parent = grid.transform;
		
		// Keys that match a category become per-category bingo rows, the "comp" key becomes the
		// completion row, and any other key is skipped without using a number.
		foreach (KeyValuePair<string, object> pair in missionData) {
			// コンプリートかカテゴリーか
			if (dictMissionCategory.ContainsKey(pair.Key)) {
				// カテゴリー
				category = new EventMissionDataCategory.Bingo((Dictionary<string, object>)dictMissionCategory[pair.Key]);
				// Bingo rows are drawn with the category character visible (the last argument is
				// true), which the Cleared and NoClear lists leave off.
				mission = new EventMissionDataList.Bingo((Dictionary<string, object>)pair.Value);
			} else if (pair.Key == "comp") {
				// コンプリート
				category = new EventMissionDataCategory.Comp();
				mission = new EventMissionDataList.Comp((Dictionary<string, object>)pair.Value);
			} else {
				continue;
			}
			
			// 生成
			MakeMissionList (mission, category, index++, grid, true);
		}
		
		isMakeBingo = true;
	}
	
	private void MakeGridCleared(Dictionary<string, object> missionData) {
		if (isMakeCleared) {
			return;
		}
		if (missionData == null || missionData.Count == 0) {
			return;
		}
		
		// グリッド取得
		UIGrid grid = dictGrid [EventMissionData.MissionType.Cleared];
		
		// 通し番号
		int index = 100000;
		
		// Each category key gets a header row followed by one row per mission inside its nested
		// dictionary. All of them share one running index, so headers and missions interleave in
		// order, for example 100000 as the header and then 100001 and 100002 as missions.
		foreach (KeyValuePair<string, object> pair in missionData) {
			// カテゴリー
			if (!dictMissionCategory.ContainsKey(pair.Key)) continue;

			category = new EventMissionDataCategory.Status((Dictionary<string, object>)dictMissionCategory[pair.Key]);
			MakeMissionCategory (category, index++, grid);
			
			// The value must be a nested dictionary of missions keyed by mission. Each mission
			// value is cast to a dictionary for the Cleared data class.
			foreach (KeyValuePair<string, object> pairMission in pair.Value as Dictionary<string, object>) {
				// ミッション
				mission = new EventMissionDataList.Cleared((Dictionary<string, object>)pairMission.Value);
				
				// 生成
				MakeMissionList (mission, category, index++, grid);
			}
		}
		
		isMakeCleared = true;
	}
	
	private void MakeGridNoClear(Dictionary<string, object> missionData) {
		if (isMakeNoClear) {
			return;
		}
		if (missionData == null || missionData.Count == 0) {
			return;
		}
		
		// グリッド取得
		UIGrid grid = dictGrid [EventMissionData.MissionType.NoClear];
		
		// 通し番号
		int index = 100000;
		
		// Same layout as MakeGridCleared, but it reads the not-cleared data and builds NoClear
		// mission rows.
		foreach (KeyValuePair<string, object> pair in missionData) {
			// カテゴリー
			if (!dictMissionCategory.ContainsKey(pair.Key)) continue;
			
			category = new EventMissionDataCategory.Status((Dictionary<string, object>)dictMissionCategory[pair.Key]);
			MakeMissionCategory (category, index++, grid);
			
			foreach (KeyValuePair<string, object> pairMission in pair.Value as Dictionary<string, object>) {
				// ミッション
				mission = new EventMissionDataList.NoClear((Dictionary<string, object>)pairMission.Value);
				
				// 生成
				MakeMissionList (mission, category, index++, grid);
			}
		}
		
		isMakeNoClear = true;
	}

	private void MakeMissionCategory(EventMissionDataCategory.BaseCategory category, int index, UIGrid grid) {
		// 生成
		GameObject box = GameObject.Instantiate(missionCategoryPrefab) as GameObject;
		box.transform.parent = grid.transform;
		box.transform.localPosition = pos;
		box.transform.localRotation = qi;
		box.transform.localScale = sca;
		// Named with the shared index so that header rows and mission rows sort together within
		// the grid.
		box.name = string.Format("MissionList_{0}", index);

		// 一覧生成
		EventMissionCategoryList scpCategory = box.GetComponent<EventMissionCategoryList>();
		scpCategory.Draw(category);
	}
	
	private void MakeMissionList(EventMissionDataList.BaseData mission, EventMissionDataCategory.BaseCategory category, int index, UIGrid grid, bool isViewChara = false) {
		// 生成
		GameObject box = GameObject.Instantiate(missionListPrefab) as GameObject;
		box.transform.parent = grid.transform;
		box.transform.localPosition = pos;
		box.transform.localRotation = qi;
		box.transform.localScale = sca;
		box.name = string.Format("MissionList_{0}", index);

		// 一覧生成
		EventMissionList scpList = box.GetComponent<EventMissionList>();
		// Must be set before Draw so that the row knows whether to show the category character.
		scpList.isViewCategoryChara = isViewChara;
		scpList.Draw(mission, category);
	}
	
	public void OnClickClose(GameObject go) {
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		// 閉じる
		Close(gameObject);
	}
}
