/*
 * Tab for the extra mission. Awake finds the tab header, its content panel and the stepped reward
 * panel, and sets the prompt label. Draw reads missionExtra from the user's event mission data and
 * instantiates the extra mission list under the content panel. It fills that list with the
 * mission, its category_id and its extra_count. When stepped_reward is "1", it also fills and
 * shows the reward panel and moves the list left. Clicks report tabExtraIndex rather than the base
 * tabIndex.
 */
using UnityEngine;

/// <summary>
/// キャラ別ビンゴカテゴリ：エクストラタブ
/// </summary>
public class CharacterTabExtra : CharacterTabBase
{
    public UnityEngine.GameObject missionListExtraPrefab;
    public int tabExtraIndex = 1;

    private UIButton uiButton;
    private GameObject tabObj;
    private GameObject tabCharaObj;
    private GameObject skippedReward;
    private EventMissionListExtra eventMissionList;

    void Awake()
    {
        // タブ
        this.tabObj = this.transform.FindChild("Tab").gameObject;
        this.tabCharaObj = this.transform.FindChild("TabCharacter").gameObject;
        this.skippedReward = this.tabCharaObj.transform.FindChild("Reward").gameObject;
        this.uiButton = this.tabObj.transform.GetComponent<UIButton>();
        // Clicks are taken on the Tab child, not on this object, and reach the overridden
        // OnClickCategory.
        UIEventListener.Get(this.tabObj).onClick = this.OnClickCategory;

        // ミッション切り上げメッセージ
        UILabel upMsg = this.tabCharaObj.transform.FindChild("Label2").GetComponent<UILabel>();
        upMsg.text = L10n.Get("ミッションクリアすると次のミッションが出るゾ！");
    }
    public override void Draw()
    {
        Vector3 pos = new Vector3(0f, 0f, 0f);
        Vector3 sca = new Vector3(1f, 1f, 1f);
        Quaternion rot = Quaternion.identity;

        var mission = GameData.userData.eventMissionData.missionExtra;
        EventMissionDataList.Extra bingoMissionExtra = new EventMissionDataList.Extra(mission);

        // ミッションリスト
        GameObject obj = (GameObject)Instantiate(this.missionListExtraPrefab);
        obj.transform.parent = this.tabCharaObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale = sca;
        // This replaces the zero position set above. The stepped reward branch may move the list
        // again.
        obj.transform.localPosition = new Vector3(0f, -33f, 0f);
        this.eventMissionList = obj.GetComponent<EventMissionListExtra>();
        this.eventMissionList.Draw(bingoMissionExtra, mission["category_id"].ToInt(), mission["extra_count"].ToInt());

        // 切捨て後の報酬
        bool skipRewardFlag = mission.IsMatch("stepped_reward", v => v.ToString()  == "1");
        if ( true == skipRewardFlag)
        {
            GameObject rewardImg = skippedReward.transform.Find("RewardImg").gameObject;
            UILabel rewardNum = skippedReward.transform.Find("RewardNum").GetComponent<UILabel>();
            RewardView rewardView = new RewardView(mission["stepped_item_id"].ToInt(), mission["stepped_kind"].ToInt(), mission["stepped_item_num"].ToInt());
            rewardView.SetImage(rewardImg, RewardView.ImageType.Icon);
            rewardView.SetRewardNum(rewardNum);

            UILabel lbl1 = skippedReward.transform.FindChild("LabelTop").GetComponent<UILabel>();
            UILabel lbl2 = skippedReward.transform.FindChild("LabelBottom").GetComponent<UILabel>();
            // stepped_last_count fills the count. The bracketed codes are NGUI color tags, and [-]
            // ends a color.
            lbl1.text = L10n.Format("[573317]あと[D71E1E]{0}[-]こ\nクリアで[-]", mission["stepped_last_count"]);
            lbl2.text = L10n.Get("ゲット！");

            this.skippedReward.SetActive(true);
            // The list moves from x 0 to x -70 only when the reward panel is shown beside it.
            obj.transform.localPosition = new Vector3(-70f, -33f, 0f);
        }

        // Placing the header also activates it, so the tab appears only after its content is
        // built.
        this.SetTabTransform(this.tabObj);
    }
    protected override void SetClickTab(bool isActive)
    {
        if (isActive)
        {
            // The active tab disables its own button so it cannot be clicked again, and shows its
            // content panel.
            this.uiButton.enabled = false;
            this.tabCharaObj.SetActive(true);
        }
        else
        {
            this.uiButton.enabled = true;
            this.tabCharaObj.SetActive(false);
        }
    }

    public override void OnClickCategory(GameObject go)
    {
        // Passes tabExtraIndex instead of tabIndex, with false as the second argument, as the base
        // does.
        this.onClickCategory(this.tabExtraIndex, false);
    }
}
