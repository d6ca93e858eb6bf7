/*
 * Tab for one character category, drawn as a bingo card. Draw looks up the category's missions by
 * category_id and instantiates one BingoMount per non-null mission in a grid. It numbers the
 * mounts from 1 and stores them in missionTab, and counts the cleared ones to label the tab header
 * as bingo, reach or plain progress. It then instantiates the mission detail list, sets the
 * category title and shows the category's bingo reward if one exists. Clicking a mount calls
 * OnClickBingoMount, which selects that mount and redraws the detail list for its mission.
 * category, the prefabs and missioinCharaYard must be set before Draw.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラ別ビンゴカテゴリ
/// </summary>
public class CharacterTabNormal : CharacterTabBase
{
    public UnityEngine.GameObject missionListPrefab;
    public UnityEngine.GameObject bingoMountPrefab;
    public UnityEngine.GameObject missioinCharaYard;
    public EventMissionDataCategory.BaseCategory category;
    private List<EventMissionDataList.BaseData> listMission;
    /// <summary>
    /// Maps each mount's bingoIndex, starting at 1, to its instantiated object. OnClickBingoMount
    /// walks this map to select one mount.
    /// </summary>
    private Dictionary<int, GameObject> missionTab = new Dictionary<int, GameObject>();

    private UIButton uiButton;

    // タブ関連
    private GameObject tabObj;
    private UISprite tab; // タブ
    private UISprite cha; // ミッション所属キャラ
    private UISprite iconClear;
    private UILabel bingoCount;

    // キャラタブ関連
    private GameObject tabCharaObj;
    private UISprite tabCharacter;
    private UIGrid uiGrid;

    // リスト
    private EventMissionList2 eventMissionList;

    void Awake()
    {
        // タブ
        this.tabObj = this.transform.FindChild("Tab").gameObject;
        this.tab = this.tabObj.GetComponent<UISprite>();
        this.cha = this.tabObj.transform.FindChild("Cha").GetComponent<UISprite>();
        this.iconClear = this.tabObj.transform.FindChild("IconClear").GetComponent<UISprite>();
        this.bingoCount = this.tabObj.transform.FindChild("LabelBingoCount").GetComponent<UILabel>();

        // キャラタブ
        this.tabCharaObj = this.transform.FindChild("TabCharacter").gameObject;
        this.tabCharacter = this.tabCharaObj.GetComponent<UISprite>();
        this.uiGrid = this.tabCharaObj.transform.FindChild("MissionGrid").GetComponent<UIGrid>();

        this.uiButton = this.tabObj.transform.GetComponent<UIButton>();
        UIEventListener.Get(this.tabObj).onClick = this.OnClickCategory;
    }

    public override void Draw()
    {
        Dictionary<int, List<EventMissionDataList.BaseData>> missionCategory = GameData.userData.eventMissionData.missionCategoryDataAll;
        // The Dictionary indexer throws KeyNotFoundException if this category id has no entry.
        this.listMission = missionCategory[category.category_id.ToInt()];

        // For example, tabIndex 2 selects the sprites "em_tab2" and "em_tabbace2".
        this.tab.spriteName = string.Format("em_tab{0}", this.tabIndex);
        this.tabCharacter.spriteName = string.Format("em_tabbace{0}", this.tabIndex);

        int clearCounter = 0;
        int missionCounter = 0;
        // The index rises only for non-null missions, so mounts are numbered 1, 2, 3 without gaps
        // even when the list holds nulls.
        int bingoIndex = 1; // ビンゴマウントの表示順用

        Vector3 pos = new Vector3(0f, 0f, 0f);
        Vector3 sca = new Vector3(1f, 1f, 1f);
        Quaternion rot = Quaternion.identity;

        // ミッション基本情報リストを作る
        foreach (EventMissionDataList.BaseData missionBase in this.listMission) 
        {
            // A null entry gets no mount and does not count toward missionCounter.
            if (missionBase == null)
            {
                continue;
            }

            // ビンゴマウント追加
            GameObject bingoMount = (GameObject)Instantiate(this.bingoMountPrefab);
            bingoMount.transform.parent = this.uiGrid.transform;
            bingoMount.transform.localPosition = pos;
            bingoMount.transform.localRotation = rot;
            bingoMount.transform.localScale = sca;
            bingoMount.name = string.Format("BingoMount_{0}", bingoIndex);

            BingoMount bingoMount2 = bingoMount.GetComponent<BingoMount>();
            bingoMount2.bingoIndex = bingoIndex;
            bingoMount2.bingoInfo = missionBase;
            // Each mount reports its clicks back to this tab's OnClickBingoMount.
            bingoMount2.onClickBingoMount = this.OnClickBingoMount;
            // bingoIndex and bingoInfo are assigned first because BingoMount.Draw reads both.
            bingoMount2.Draw();

            // ビンゴ情報保持
            this.missionTab[bingoIndex] = bingoMount;
            bingoIndex++;

            // タブの達成状況表示用
            if (missionBase.IsCleared())
            {
                clearCounter++;
            }
            missionCounter++;
        }

        // グリッドリワポジション調整
        this.uiGrid.repositionNow = true;

        // カテゴリチャラ画像を使う
        this.cha.atlas = this.missioinCharaYard.GetComponent<MissionCharacterYard>().GetCharaAtlas(category.CharaAtlasIndex());
        this.cha.spriteName = category.CharaSpriteName();

        // ビンゴ・リーチ対応
        if (missionCounter == clearCounter)
        {
            this.iconClear.spriteName = "icon_complete";
            this.bingoCount.alignment = NGUIText.Alignment.Center;
            this.bingoCount.text = L10n.Get("[ffcc33]ビンゴ！");
        }
        else
        {
            this.iconClear.spriteName = "icon_notcomplete";
            
            string strFormat = "{0}/{1}";
            // Reach means exactly one mission is left. For example, 8 of 9 uses the reach format,
            // while 7 of 9 shows the plain "7/9".
            if(clearCounter == (missionCounter -1))
            {
                strFormat = L10n.Get("[ffcc33]{0}/{1} リーチ");
            }
            
            this.bingoCount.text = string.Format(strFormat, clearCounter, missionCounter);
        }

        this.cha.gameObject.SetActive(true);
        this.iconClear.gameObject.SetActive(true);

        // ミッションリスト
        GameObject obj = (GameObject)Instantiate(this.missionListPrefab);
        obj.transform.parent = this.tabCharaObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale = sca;
        obj.transform.localPosition = new Vector3(0f, 33f, 0f);
        // The list is not filled here; it gets its content only when OnClickBingoMount runs.
        this.eventMissionList = obj.GetComponent<EventMissionList2>();

        // カテゴリタイトル
        UILabel categoryTitle = obj.transform.FindChild("EventMissionCategory2/LabelTitle").GetComponent<UILabel>();
        categoryTitle.text = this.category.category_name;

        // カテゴリのクリア報酬を表示
        this.ViewCategoryReward();

        this.SetTabTransform(this.tabObj);
    }
    protected override void SetClickTab(bool isActive)
    {
        if (isActive)
        {
            this.uiButton.enabled = false;
            this.tabCharaObj.SetActive(true);
        }
        else
        {
            this.uiButton.enabled = true;
            this.tabCharaObj.SetActive(false);
        }
    }
    /// <summary>
    /// Every mount is updated: the clicked one is selected and all others are deselected. Draw must
    /// have run first so that missionTab and eventMissionList exist.
    /// </summary>
    public override void OnClickBingoMount(int bingoIndex)
    {
        foreach (KeyValuePair<int, GameObject> pair in this.missionTab)
        {
            BingoMount bingoMount = pair.Value.GetComponent<BingoMount>();
            if (bingoMount.bingoIndex == bingoIndex)
            {
                bingoMount.IsButtonActive(true);
                // tabIndex and bingoIndex are set before the list's Draw because EventMissionList2
                // builds its sheet and number sprites from them.
                this.eventMissionList.tabIndex = this.tabIndex;
                this.eventMissionList.bingoIndex = bingoIndex;
                eventMissionList.Draw(bingoMount.bingoInfo, category);
            }
            else
            {
                bingoMount.IsButtonActive(false);
            }
        }
    }

    #region プライベートメソッド
    // ビンゴタブクリア報酬表示
    private void ViewCategoryReward()
    {
        Dictionary<string, object> missionBingoList = GameData.userData.eventMissionData.missionBingo;
        // The key is the string form of category_id. With no entry, the reward panel stays as it
        // is.
        if (missionBingoList.ContainsKey(this.category.category_id.ToString()))
        {
            GameObject reward = this.tabCharaObj.transform.FindChild("Reward").gameObject;
            GameObject rewardImg = reward.transform.Find("RewardImg").gameObject;
            UILabel rewardNum = reward.transform.Find("RewardNum").GetComponent<UILabel>();

            // The entry is cast to Dictionary<string, object>, so any other value type throws
            // InvalidCastException.
            EventMissionDataList.BaseData bingoData = new EventMissionDataList.Bingo((Dictionary<string, object>)missionBingoList[this.category.category_id.ToString()]);
            RewardView view = new RewardView(bingoData.item_id, bingoData.kind, bingoData.item_num);
            view.SetImage(rewardImg, RewardView.ImageType.Icon);
            view.SetRewardNum(rewardNum);

            // The RewardGet marker is shown only when the category's bingo reward is cleared.
            if (bingoData.IsCleared())
            {
                reward.transform.FindChild("RewardGet").gameObject.SetActive(true);
            }

            reward.SetActive(true);
        }
    }
    #endregion プライベートメソッド
}
