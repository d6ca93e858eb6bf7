/*
 * Fills one mission row. The sheet comes from the flags, checked in order: isBingo, then isComp,
 * each with a fixed sprite from atlas 2, and otherwise from the category. The condition is shown
 * as an image or as text, the character only when isViewCategoryChara is set, and the reward
 * always. The clear mark appears only for a cleared mission.
 */
using UnityEngine;

/// <summary>
/// ミッション一覧：行
/// </summary>
public class EventMissionList : MonoBehaviour
{
    public bool isGetIcon = false;
    public bool isViewCategoryChara = false;
    public bool isBingo = false;
    public bool isComp = false;
    public System.Collections.Generic.List<UIAtlas> mSheet = new System.Collections.Generic.List<UIAtlas>();
    public System.Collections.Generic.List<UIAtlas> mChar = new System.Collections.Generic.List<UIAtlas>();

    public void Draw(EventMissionDataList.BaseData mission, EventMissionDataCategory.BaseCategory category)
    {
        // isBingo is checked before isComp, so it wins when both are set.
        if (this.isBingo)
        {
            // mSheet must hold at least three atlases for index 2 to exist.
            this.ViewSheetInfo(2, "em_sheet8");
        }
        else if (this.isComp)
        {
            this.ViewSheetInfo(2, "em_sheet9");
        }
        else
        {
            this.ViewSheetInfo(category.SheetAtlasIndex(), category.SheetSpriteName());
        }
        // Image rows fill TypeImage and the condition. Text rows fill the title and the condition.
        if (mission.IsTypeImage())
        {
            this.ViewConditionImage(mission.TypeSpriteName(), mission.GetCondition());
        }
        else
        {
            this.ViewConditionText(mission.GetCondition(), mission.GetTitle());
        }
        if (this.isViewCategoryChara)
        {
            this.ViewCategoryChara(category.CharaAtlasIndex(), category.CharaSpriteName());
        }
        this.ViewReward(mission.item_id, mission.kind, mission.item_num);
        // Draw only switches the clear mark on.
        if (mission.IsCleared())
        {
            this.ViewCleared(mission.ClearSpriteName());
        }
    }

    private void ViewSheetInfo(int sheetAtlasIndex, string sheetSpriteName)
    {
        UISprite sheet = this.transform.FindChild("sheet").GetComponent<UISprite>();
        sheet.atlas = this.mSheet[sheetAtlasIndex];
        sheet.spriteName = sheetSpriteName;
    }

    private void ViewConditionImage(string typeSpriteName, string condition)
    {
        UISprite typeImg = this.transform.FindChild("TypeImage").GetComponent<UISprite>();
        typeImg.spriteName = typeSpriteName;
        typeImg.alpha = 1f;
        UILabel missionCondition = this.transform.FindChild("missionCondition").GetComponent<UILabel>();
        missionCondition.text = condition;
    }

    private void ViewConditionText(string condition, string title)
    {
        UILabel missionTitle = this.transform.FindChild("missionTitle").GetComponent<UILabel>();
        missionTitle.text = title;
        UILabel missionCondition = this.transform.FindChild("missionCondition").GetComponent<UILabel>();
        missionCondition.text = condition;
    }

    private void ViewCategoryChara(int charaAtlasIndex, string charaSpriteName)
    {
        // A negative atlas index or an empty sprite name leaves the character hidden and the
        // reward in its prefab position.
        if (charaAtlasIndex >= 0 && charaSpriteName != string.Empty)
        {
            GameObject objReward = this.transform.Find("reward").gameObject;
            GameObject objChar = this.transform.FindChild("Chara").gameObject;
            UISprite categoryChara = objChar.GetComponent<UISprite>();
            categoryChara.atlas = this.mChar[charaAtlasIndex];
            categoryChara.spriteName = charaSpriteName;
            objChar.SetActive(true);

            // When the character is shown, the reward moves to (275, 65).
            objReward.transform.localPosition = new Vector3(275f, 65f, 0f);
        }
    }

    private void ViewCleared(string clearSpriteName)
    {
        GameObject objClear = this.transform.FindChild("clear").gameObject;
        UISprite clear = objClear.GetComponent<UISprite>();
        clear.spriteName = clearSpriteName;
        // The rewardGet marker is shown only when isGetIcon is set.
        if (isGetIcon)
        {
            GameObject objRewardGet = this.transform.FindChild("rewardGet").gameObject;
            objRewardGet.SetActive(true);
        }
        objClear.SetActive(true);
    }

    private void ViewReward(int itemId, int kind, int itemNum)
    {
        GameObject reward = this.transform.Find("reward").gameObject;
        GameObject rewardImg = reward.transform.Find("rewardImg").gameObject;
        UILabel rewardNum = reward.transform.Find("rewardNum").GetComponent<UILabel>();
        // RewardView is built from the item id, kind and count, then fills the icon and the count
        // label.
        RewardView view = new RewardView(itemId, kind, itemNum);
        view.SetImage(rewardImg, RewardView.ImageType.Icon);
        view.SetRewardNum(rewardNum);

        reward.SetActive(true);
    }
}
