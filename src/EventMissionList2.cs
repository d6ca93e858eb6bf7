/*
 * Mission detail panel for the bingo card. CharacterTabNormal sets tabIndex and bingoIndex and
 * then calls Draw. The sheet and number sprites come from those two fields, the condition is shown
 * as an image or as text, and the reward is filled. Each Draw sets RewardGet on or off from the
 * cleared state, so the panel can be redrawn for another mission.
 */
using UnityEngine;

/// <summary>
/// ミッション一覧：行
/// </summary>
public class EventMissionList2 : MonoBehaviour
{
    public bool isGetIcon = false;
    public bool isViewCategoryChara = false;
    public int tabIndex = 1;
    public int bingoIndex = 1;


    public void Draw(EventMissionDataList.BaseData mission, EventMissionDataCategory.BaseCategory category)
    {
        this.ViewSheetInfo(category.SheetAtlasIndex(), category.SheetSpriteName());
        if (mission.IsTypeImage())
        {
            this.ViewConditionImage(mission.TypeSpriteName(), mission.GetCondition());
        }
        else
        {
            this.ViewConditionText(mission.GetCondition(), mission.GetTitle());
        }
        this.ViewReward(mission.item_id, mission.kind, mission.item_num);
        // SetActive takes the cleared state directly, so an earlier marker is hidden when an
        // uncleared mission is drawn.
        this.transform.FindChild("RewardGet").gameObject.SetActive(mission.IsCleared());
    }

    private void ViewSheetInfo(int sheetAtlasIndex, string sheetSpriteName)
    {
        UISprite sheet = this.transform.FindChild("Sheet").GetComponent<UISprite>();
        // For example, tabIndex 2 and bingoIndex 5 give "em_sheet2" and "mission5_jp".
        sheet.spriteName = string.Format("em_sheet{0}", this.tabIndex);

        UISprite wordMissionNo = this.transform.FindChild("WordMissionNo").GetComponent<UISprite>();
        wordMissionNo.spriteName = string.Format("mission{0}_jp", this.bingoIndex);
    }

    private void ViewConditionImage(string typeSpriteName, string condition)
    {
        UISprite typeImg = this.transform.FindChild("TypeImage").GetComponent<UISprite>();
        typeImg.spriteName = typeSpriteName;
        // Alpha is set to 1 so the type image becomes visible whatever its prefab alpha is.
        typeImg.alpha = 1f;
        UILabel missionCondition = this.transform.FindChild("MissionCondition").GetComponent<UILabel>();
        missionCondition.text = condition;
    }

    private void ViewConditionText(string condition, string title)
    {
        UILabel missionTitle = this.transform.FindChild("MissionTitle").GetComponent<UILabel>();
        missionTitle.text = title;
        UILabel missionCondition = this.transform.FindChild("MissionCondition").GetComponent<UILabel>();
        missionCondition.text = condition;
    }

    private void ViewCleared(string clearSpriteName)
    {
        this.transform.FindChild("RewardGet").gameObject.SetActive(true);
    }

    private void ViewReward(int itemId, int kind, int itemNum)
    {
        GameObject reward = this.transform.Find("Reward").gameObject;
        GameObject rewardImg = reward.transform.Find("RewardImg").gameObject;
        UILabel rewardNum = reward.transform.Find("RewardNum").GetComponent<UILabel>();
        // RewardView fills the reward icon and count from the item id, kind and count.
        RewardView view = new RewardView(itemId, kind, itemNum);
        view.SetImage(rewardImg, RewardView.ImageType.Icon);
        view.SetRewardNum(rewardNum);

        reward.SetActive(true);
    }
}
