/*
 * Shows the event mission dialog as one tab per mission category, plus an extra tab when the event
 * has one. SetViewList instantiates the tabs under the BG/Box container and registers them in
 * categoryTab. It then selects the first tab through OnClickCategory. OnClickCategory is also the
 * callback each tab invokes: it marks the chosen tab active and the rest inactive. The reward-list
 * and description buttons open child dialogs through DialogController.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventMissionTop2 : DialogBase
{
    public GameObject characterTabBasePrefab;
    public GameObject characterTabExtraPrefab;

    private GameObject box;
    /// <summary>
    /// Tabs keyed by tab number. Normal tabs use 1, 2, 3 and so on in category order, and the extra
    /// tab is stored under categoryTabExtraIndex.
    /// </summary>
    private Dictionary<int, GameObject> categoryTab = new Dictionary<int, GameObject>(); // カテゴリータブ
    /// <summary>
    /// Key kept apart from the sequential category numbers so that the extra tab can be found
    /// whatever the category count is.
    /// </summary>
    private int categoryTabExtraIndex = 999;

    // グリッド用
    private Vector3 pos;
    private Vector3 sca;
    private Quaternion qi;
    
    protected override void Awake()
    {
        // GameObject取得
        GameObject closeButtonObj = this.transform.FindChild("BG/Button").gameObject;
        GameObject rewardListButtonObj = this.transform.FindChild("BG/BtnRewardList").gameObject;
        GameObject descriptionButtonObj = this.transform.FindChild("BG/BtnMissionDescription").gameObject;

        // UIイベント設定
        UIEventListener.Get(closeButtonObj).onClick = OnClickClose;
        UIEventListener.Get(rewardListButtonObj).onClick = OnClickRewardSheetList;
        UIEventListener.Get(descriptionButtonObj).onClick = OnClickDescription;

        // Container for all tabs; SetViewList activates it after the tabs are built.
        box = this.transform.FindChild("BG/Box").gameObject;

        // グリッド用
        pos = new Vector3(0.0f, 0.0f, 0.0f);
        sca = new Vector3(1.0f, 1.0f, 1.0f);
        qi = Quaternion.identity;
    }

    protected override void Start()
    {
        // イベント名
        UILabel uiLabelTitle = this.transform.FindChild("BG/Title/Sub/Label").GetComponent<UILabel>();
        uiLabelTitle.text = GameData.userData.eventMissionData.title;

        // イベント期間
        UILabel uiLabelInterval = this.transform.FindChild("BG/Title/Sub/LabelInterval").GetComponent<UILabel>();
        uiLabelInterval.text = L10n.Format("期間：{0} ～ {1}", GameData.userData.eventMissionData.start_at.ToString(L10n.Get("M/d H:mm")), GameData.userData.eventMissionData.end_at.ToString(L10n.Get("M/d H:mm")));

        // ビンゴ説明
        UILabel uiLabelBingoCount = this.transform.FindChild("BG/Label1").GetComponent<UILabel>();
        uiLabelBingoCount.text = L10n.Get("各キャラのミッションをすべてクリアでビンゴ！\nもっとごほうびがゲットできるゾ！");

        SetViewList();

        AudioUtil.PlaySingleVoice(AudioUtil.Words.SayMission);
    }

    // 一覧表示
    private void SetViewList()
    {
        Dictionary<string, object> dictCategory = GameData.userData.eventMissionData.missionCategory;
        // Tab numbers start at 1, which is why the fallback selection below selects tab 1.
        int categoryIndex = 1;
        foreach (KeyValuePair<string, object> pair in dictCategory)
        {
            // カテゴリーを生成する
            GameObject box;
            box = GameObject.Instantiate(characterTabBasePrefab) as GameObject;
            box.transform.parent = this.box.transform;
            box.transform.localPosition = pos;
            box.transform.localRotation = qi;
            box.transform.localScale = sca;
            box.name = string.Format("TabCharacter_{0}", categoryIndex);

            CharacterTabNormal ctNormal = box.GetComponent<CharacterTabNormal>();
            ctNormal.tabIndex = categoryIndex;
            ctNormal.onClickCategory = OnClickCategory;
            ctNormal.category = new EventMissionDataCategory.Status((Dictionary<string, object>)pair.Value);
            ctNormal.Draw();
            // Uses the indexer, so a repeated number would replace the earlier entry rather than
            // throw.
            categoryTab[categoryIndex] = box;
            categoryIndex += 1;
        }

        if (GameData.userData.eventMissionData.isExtra) {
            GameObject box2 = GameObject.Instantiate(characterTabExtraPrefab) as GameObject;
            box2.transform.parent = this.box.transform;
            box2.transform.localPosition = pos;
            box2.transform.localRotation = qi;
            box2.transform.localScale = sca;
            // The extra tab's name and tabIndex continue the sequence, for example TabCharacter_4
            // after three categories, but it is registered under key 999.
            box2.name = string.Format("TabCharacter_{0}", categoryIndex);
            
            CharacterTabExtra ctEx = box2.GetComponent<CharacterTabExtra>();
            ctEx.tabIndex = categoryIndex;
            ctEx.tabExtraIndex = categoryTabExtraIndex;
            ctEx.onClickCategory = OnClickCategory;
            ctEx.Draw();
            categoryTab[categoryTabExtraIndex] = box2;
            // Passing isFirst skips the select sound for this automatic first selection. When
            // there is an extra tab, it is the tab selected first.
            OnClickCategory(categoryTabExtraIndex,true);
        }
        else{
            // 念のため弾いて一定の挙動にしておく
            OnClickCategory(1,true);
        }	

		this.box.SetActive(true);
	}

	// カテゴリークリック
	public void OnClickCategory(int categoryIndex, bool isFirst = false){
		// The sound plays only for user clicks, not for the selection made during SetViewList.
		if (!isFirst) {
			SEPlaySelect();
		}

        // 全てのタブを非選択（alpha0）にしている
        foreach (KeyValuePair<int, GameObject> pair in categoryTab)
        {
            CharacterTabBase ctb = pair.Value.GetComponent<CharacterTabBase>();
            // 押したカテゴリのタブをはじめにする
            if (pair.Key == categoryIndex)
            {
                ctb.IsTabActive(true);
                // Only the tab that was clicked is told to show its first bingo sheet; the others
                // are just deactivated.
                ctb.OnClickBingoMount(1);
            }
            // 押したカテゴリのタブ以外の処理
            else
            {
                ctb.IsTabActive(false);
            }
        }
    }


    // 報酬一覧クリック
    public void OnClickRewardSheetList(GameObject go) {
       
        VoicePlay("say_gohoubi");
        
        // ダイアログ生成
        GameObject dialog = DialogController.Open(this.gameObject, "EventMission/EventMissionRewardList", false);
        // The reward list sits under the opened dialog's child object, and its Draw builds the
        // whole sheet list.
        RewardListSheet scpBingoList = dialog.transform.FindChild(DialogBase.childName).GetComponent<RewardListSheet>();
        scpBingoList.Draw();
    }

    public void OnClickDescription(GameObject go)
    {

        VoicePlay("say_fumufumu");
        
        DialogController.Open(this.gameObject, "EventMission/EventMissionTutorial", false);
    }

    public void OnClickClose(GameObject go)
    {

        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
        // 閉じる
        Close(gameObject);
    }
}
