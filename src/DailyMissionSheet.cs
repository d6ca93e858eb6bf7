using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sheet of one daily mission: what to do, its type and the reward. Filled from the mission
/// record that the run result returned.
/// </summary>
public class DailyMissionSheet : MonoBehaviour
{
    public void SetMissionSheet(Dictionary<string, object> data)
    {
        // ミッション内容
        transform.FindChild("Sheet/missionDetail").GetComponent<UILabel>().text = data["mission_message"].ToString();
        transform.FindChild("Sheet/missionType").GetComponent<UISprite>().spriteName = string.Format("mission_{0}_jp", data["mission_type_id"].ToString());

        // ごほうび
        RewardView rewardView = new RewardView(data["item_id"].ToInt(), data["kind"].ToInt(), data["item_num"].ToInt());
        rewardView.SetImage(transform.FindChild("Sheet/rewardImg").gameObject, RewardView.ImageType.Icon);
        rewardView.SetMissionRewardNum(transform.FindChild("Sheet/rewardNum").GetComponent<UILabel>());
    }
}
