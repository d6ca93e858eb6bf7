/*
 * Draws one category's reward sheet: a numbered background, the category character from the atlas
 * list on missioinCharaYard, an optional bingo reward, and one RewardBingoMount cell per mission.
 * RewardListSheet sets category and categoryIndex before calling Draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardSheet : MonoBehaviour
{
    public GameObject bingoMountPrefab;
    public EventMissionDataCategory.BaseCategory category;
    public GameObject missioinCharaYard;

    public int categoryIndex = 1;
    
    private List<EventMissionDataList.BaseData> listMission;
    private UISprite bg;
    private UISprite chara;
    private UIGrid uiGrid;

    private void Awake()
    {
        bg = transform.FindChild("BG").GetComponent<UISprite>();
        chara = transform.FindChild("BG/Chara").GetComponent<UISprite>();
        uiGrid = transform.FindChild("BG/RewardGrid").GetComponent<UIGrid>();
    }

    public void Draw()
    {
        bg.spriteName = string.Format("em_rewardsheet{0}", categoryIndex);

        chara.atlas = missioinCharaYard.GetComponent<MissionCharacterYard>().GetCharaAtlas(category.CharaAtlasIndex());
        chara.spriteName = category.CharaSpriteName();


        // ビンゴ報酬
        Dictionary<string, object> dictBingo = GameData.userData.eventMissionData.missionBingo;
        // The bingo reward is keyed by the category id as a string. If that key is missing, the
        // reward block stays inactive.
        if (dictBingo.ContainsKey(category.category_id.ToString())) {
            GameObject reward = transform.FindChild("BG/Reward").gameObject;
            GameObject rewardImg = reward.transform.Find("RewardImg").gameObject;
            UILabel rewardNum = reward.transform.Find("RewardNum").GetComponent<UILabel>();
            
            EventMissionDataList.BaseData data = new EventMissionDataList.Bingo((Dictionary<string, object>)dictBingo[category.category_id.ToString()]);
            RewardView rv = new RewardView(data.item_id, data.kind, data.item_num);
            rv.SetImage(rewardImg, RewardView.ImageType.Icon);
            rv.SetRewardNum(rewardNum);
            
            // クリア判定
            if (data.IsCleared())
            {
                // When the category bingo is cleared, the bingo word is shown alongside the
                // reward.
                transform.FindChild("BG/WordBingo").gameObject.SetActive(true);
            }
            
            reward.SetActive(true);
        }

        // ミッション報酬
        Dictionary<int, List<EventMissionDataList.BaseData>> dictList = GameData.userData.eventMissionData.missionCategoryDataAll;
        // The mission lists are keyed by the integer category id. The dictionary indexer throws if
        // this category has no entry.
        listMission = dictList[category.category_id.ToInt()];

        int index = 1;
        
        // グリッド用
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 sca = new Vector3(1.0f, 1.0f, 1.0f);
        Quaternion qi = Quaternion.identity;
        
        foreach (EventMissionDataList.BaseData data in listMission)
        {
            // Null slots create no cell and do not advance index, so the cell names stay
            // consecutive.
            if (data == null) {
                continue;
            }

            // バナーのボックス生成
            GameObject box = GameObject.Instantiate(bingoMountPrefab) as GameObject;
            box.transform.parent = uiGrid.transform;
            box.transform.localPosition = pos;
            box.transform.localRotation = qi;
            box.transform.localScale = sca;
            box.name = string.Format("BingoMount_{0}", index);

            // ビンゴマを生成
            RewardBingoMount bm = box.GetComponent<RewardBingoMount>();
            bm.bingoInfo = data;
            bm.Draw();
            
            index++;
        }
        // Lays out the cells once, after all of them have been added.
        uiGrid.repositionNow = true;
    }
}
