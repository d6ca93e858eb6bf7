/*
 * Fills the extra mission panel. Draw shows the condition as an image or as text, and shows the
 * extra count as an AtlasNumber shifted by its digit count. It also shows the category character,
 * with a sprite chosen by cleared state through MissionCharacterYard, fills the reward, and sets
 * RewardGet on or off from the cleared state.
 */
using UnityEngine;

/// <summary>
/// エクストラミッション一覧画面
/// </summary>
public class EventMissionListExtra : MonoBehaviour
{
    public GameObject missioinCharaYard;
    #region パプリックメソッド
    // 表示を行う
    public void Draw(EventMissionDataList.BaseData mission, int categoryId, int extraCount)
    {
        if (mission.IsTypeImage())
        {
            this.ViewConditionImage(mission.TypeSpriteName(), mission.GetCondition());
        }
        else
        {
            this.ViewConditionText(mission.GetCondition(), mission.GetTitle());
        }
        // ミッションクリア回数を表示
        GameObject nObj = this.transform.FindChild("WordTitle/Counter/Number").gameObject;
        AtlasNumber both = nObj.GetComponent<AtlasNumber>();
        // The number moves left 42 units for each digit it lacks below three. Counts up to 9
        // (including 0 or negative) sit at x -84, 10 to 99 at -42, and 100 or more at 0.
        int posX = -2;
        if (extraCount > 99)
        {
            posX = 0;
        }
        else if (extraCount > 9)
        {
            posX = -1;
        }
        nObj.transform.localPosition = new Vector3(42f * posX, 0f, 0f);
        both.number = extraCount;

        // The cleared state is passed along so the character sprite can differ once the mission is
        // cleared.
        this.ViewCategoryChara(categoryId, mission.IsCleared());
        this.ViewReward(mission.item_id, mission.kind, mission.item_num);
        this.transform.FindChild("RewardGet").gameObject.SetActive(mission.IsCleared());
    }

    // 文字とイメージにより表示を行う
    private void ViewConditionImage(string typeSpriteName, string condition)
    {
        UISprite typeImg = this.transform.FindChild("TypeImage").GetComponent<UISprite>();
        typeImg.spriteName = typeSpriteName;
        typeImg.alpha = 1f;
        UILabel missionCondition = this.transform.FindChild("MissionCondition").GetComponent<UILabel>();
        missionCondition.text = condition;
    }
    
    // 文字のみにより表示を行う
    private void ViewConditionText(string condition, string title)
    {
        UILabel missionTitle = this.transform.FindChild("MissionTitle").GetComponent<UILabel>();
        missionTitle.text = title;
        UILabel missionCondition = this.transform.FindChild("MissionCondition").GetComponent<UILabel>();
        missionCondition.text = condition;
    }

    // カテゴリキャラを表示
    private void ViewCategoryChara(int categoryId, bool isCleard)
    {
        // A negative categoryId leaves the character hidden.
        if (categoryId >= 0)
        {
            GameObject objChar = this.transform.FindChild("Chara").gameObject;
            UISprite categoryChara = objChar.GetComponent<UISprite>();
            MissionCharacterYard charaYard = this.missioinCharaYard.GetComponent<MissionCharacterYard>();
            categoryChara.atlas = charaYard.GetCharaAtlas(charaYard.GetAtlasIndexFromCategoryId(categoryId));
            // CharaSpriteName receives the cleared state, so the sprite can change once the
            // mission is cleared.
            categoryChara.spriteName = charaYard.CharaSpriteName(categoryId, isCleard);
            
            objChar.SetActive(true);
        }
    }
    #endregion パプリックメソッド

    #region プライベートメソッド
    // 報酬を表示
    private void ViewReward(int itemId, int kind, int itemNum)
    {
        GameObject objIconReward = this.transform.Find("Reward").gameObject;
        GameObject objSpriteIcon = objIconReward.transform.Find("RewardImg").gameObject;
        UILabel labelNum = objIconReward.transform.Find("RewardNum").GetComponent<UILabel>();
        // RewardView fills the reward icon and count label from the item id, kind and count.
        RewardView view = new RewardView(itemId, kind, itemNum);
        view.SetImage(objSpriteIcon, RewardView.ImageType.Icon);
        view.SetRewardNum(labelNum);

        objIconReward.SetActive(true);
    }
    #endregion プライベートメソッド
}
