/*
 * Announces the mission after the current one, using the same rank-to-sheet and character-to-atlas
 * mapping as a mission row. It always shows the not-cleared image, the reward and the mission end
 * date, then plays a voice. If no next mission exists, the dialog closes at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NextMission : DialogBase
{
	public Dictionary<string, object> nextMission;
	public List<UIAtlas> mSheet = new List<UIAtlas>();
	public List<UIAtlas> mChar = new List<UIAtlas>();

	protected override void Start()
	{
		var currentMission = GameData.userData.GetCurrentMission();
		nextMission = GameData.userData.GetMission(currentMission + 1);
		// For example, after the last mission, GetMission returns null and all setup is skipped.
		if ( nextMission == null )
		{
			base.Close(gameObject);
			return;
		}

		UILabel detail = transform.Find(@"sheet/missionDetail").GetComponent<UILabel>();

		detail.text = nextMission["mission_message"].ToString();
		// Ranks 1 to 5 use mSheet[0], ranks 6 to 10 use mSheet[1], and so on.
		transform.Find(@"sheet").GetComponent<UISprite>().atlas = mSheet[(int.Parse(nextMission["mission_rank"].ToString()) - 1) / 5];
		transform.Find(@"sheet").GetComponent<UISprite>().spriteName = string.Format("mission_sheet_{0}", nextMission["mission_rank"].ToString());
		transform.Find(@"sheet/missionRival").GetComponent<UILabel>().text = L10n.Format("{0}人目 {1}", nextMission["mission_rank"].ToString(), nextMission["character_name"].ToString());
		transform.Find(@"sheet/missionType").GetComponent<UISprite>().spriteName = string.Format("mission_{0}_jp", nextMission["mission_type_id"].ToString());

		// For example, id 1205 maps to mChar[1].
		transform.Find(@"sheet/rivalImg").GetComponent<UISprite>().atlas = mChar[(int.Parse(nextMission["mission_character_id"].ToString())/100 - 1) / 10];
		transform.Find(@"sheet/rivalImg").GetComponent<UISprite>().spriteName = string.Format("mission_chr{0}_01", nextMission["mission_character_id"]);

		GameObject rewardImage = transform.Find(@"sheet/rewardImg").gameObject;
		GameObject rewardNum = transform.Find(@"sheet/rewardNum").gameObject;
		var rewardView = new RewardView(nextMission["item_id"].ToInt(), nextMission["kind"].ToInt(), nextMission["item_num"].ToInt());
		rewardView.SetImage(rewardImage, RewardView.ImageType.Icon);
		rewardView.SetMissionRewardNum(rewardNum.GetComponent<UILabel>());

        DateTime endDate = DateTime.Parse(GameData.userData.additionalStore[Api.Key.MissionEndDate].ToString());
        // The whole localized sentence is used as a DateTime format string. M, d, H and mm become
        // the end date's parts, and any format letters in a translation would also be substituted.
        transform.Find(@"note").GetComponent<UILabel>().text = endDate.ToString(L10n.Get("M/d H:mmまで挑戦できるゾ！"));

		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.EntryRival);
	}

	public void OnClickOK()
	{
		base.Close(gameObject);
	}
}
