/*
 * Draws one mission row from its mission dictionary. mission, isClear and isHidden must be set
 * before Draw, as Mission.Start does.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionList : MonoBehaviour
{
	public Dictionary<string, object> mission;
	public bool isClear;
	public bool isHidden;
	public List<UIAtlas> mSheet = new List<UIAtlas>();
	public List<UIAtlas> mChar = new List<UIAtlas>();

	public void Draw()
	{
		// Five ranks share each sheet atlas: ranks 1 to 5 use mSheet[0] and ranks 6 to 10 use
		// mSheet[1]. mSheet must hold enough entries.
		transform.Find(@"sheet").GetComponent<UISprite>().atlas = mSheet[(int.Parse(mission["mission_rank"].ToString()) - 1) / 5];
		transform.Find(@"sheet").GetComponent<UISprite>().spriteName = string.Format("mission_sheet_{0}", mission["mission_rank"].ToString());

		transform.Find(@"missionRival").GetComponent<UILabel>().text = L10n.Format("{0}人目 {1}", mission["mission_rank"].ToString(), mission["character_name"].ToString());

		GameObject rewardImage = transform.Find(@"rewardImg").gameObject;
		GameObject rewardNum = transform.Find(@"rewardNum").gameObject;
		var rewardView = new RewardView(mission["item_id"].ToInt(), mission["kind"].ToInt(), mission["item_num"].ToInt());
		rewardView.SetImage(rewardImage, RewardView.ImageType.Icon);
		rewardView.SetMissionRewardNum(rewardNum.GetComponent<UILabel>());

		// Hidden rows get the mission_999_jp sprite and leave the detail label as it is in the
		// prefab.
		if (!isHidden)
		{
			transform.Find(@"missionType").GetComponent<UISprite>().spriteName = string.Format("mission_{0}_jp", mission["mission_type_id"].ToString());
			transform.Find(@"missionDetail").GetComponent<UILabel>().text = mission["mission_message"].ToString();
		}
		else
		{
			transform.Find(@"missionType").GetComponent<UISprite>().spriteName = @"mission_999_jp";
		}

		// The character id selects the atlas: for example, 1205 gives 12, then 11, then index 1.
		// mChar must be long enough for the largest id.
		transform.Find(@"rivalImg").GetComponent<UISprite>().atlas = mChar[(int.Parse(mission["mission_character_id"].ToString())/100 - 1) / 10];
		if (isClear)
		{
			// Cleared rows use the _02 image and keep the clear mark. Others use _01 and hide it.
			transform.Find(@"rivalImg").GetComponent<UISprite>().spriteName = string.Format("mission_chr{0}_02", mission["mission_character_id"]);
		}
		else
		{
			transform.Find(@"rivalImg").GetComponent<UISprite>().spriteName = string.Format("mission_chr{0}_01", mission["mission_character_id"]);
			transform.Find(@"clear").gameObject.SetActive(false);
		}
	}
}
