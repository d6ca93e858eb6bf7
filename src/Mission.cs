/*
 * Fills the mission list: one MissionList prefab per mission under the grid, each marked cleared,
 * next or hidden by its rank relative to the current mission. The scroll position is then shifted
 * toward the current mission, and the period and rival-count notes are filled. With no missions,
 * BG is hidden and BGSleep stays visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Mission : DialogBase
{
	public Dictionary<string, object> missionData;
	public GameObject missionPrefab;

	protected override void Start()
	{
		var currentMission = GameData.userData.GetCurrentMission();
		missionData = GameData.userData.GetMissionList();

		if (missionData == null || missionData.Count == 0)
		{
			transform.Find (@"BG").gameObject.SetActive(false);
		}
		else
		{
			transform.Find(@"BGSleep").gameObject.SetActive(false);

			var parent = transform.Find(@"BG/ScrollView/Grid").GetComponent<UIGrid>();
			var pos = new Vector3(0.0f, 0.0f, 0.0f);
			var scale = new Vector3(1.0f, 1.0f, 1.0f);
			var rot = Quaternion.identity;

			foreach (var mission in missionData)
			{
				var missionObj = Instantiate(missionPrefab) as GameObject;
				// Local position, rotation and scale are reset after reparenting so the prefab
				// sits in the grid's space.
				missionObj.transform.parent = parent.transform;
				missionObj.transform.localPosition = pos;
				missionObj.transform.localRotation = rot;
				missionObj.transform.localScale = scale;

				var missionTemplate = missionObj.GetComponent<MissionList>();
				missionTemplate.mission = mission.Value as Dictionary<string, object>;
				// For example, with current mission 3, ranks 1 to 3 are cleared, rank 4 is shown
				// but not cleared, and ranks 5 and up are hidden.
				missionTemplate.isClear = int.Parse(missionTemplate.mission["mission_rank"].ToString()) <= currentMission;
				missionTemplate.isHidden = int.Parse(missionTemplate.mission["mission_rank"].ToString()) > currentMission + 1;
				missionTemplate.Draw();
			}

			// 一番下までスクロールしてしまわないように補正
			UIScrollView scrollView = transform.Find(@"BG/ScrollView").GetComponent<UIScrollView>();
			// The scroll moves 137 units per step. With 10 missions and current 9 or more, the
			// offset is -137 × 7 = -959. With current 4 it is -411, and with current 0 or 1 it
			// stays 0.
			float offset = 0f;
			if (currentMission >= missionData.Count - 1) {
				offset = -137.0f * (missionData.Count - 3);
			} else if (currentMission > 1) {
				offset = -137.0f * (currentMission - 1);
			}
			scrollView.MoveRelative(new Vector3(0.0f, offset, 0.0f));

			// 開催期間
            DateTime startDate = DateTime.Parse(GameData.userData.additionalStore[Api.Key.MissionStartDate].ToString());
            DateTime endDate = DateTime.Parse(GameData.userData.additionalStore[Api.Key.MissionEndDate].ToString());
			transform.Find(@"BG/note1").GetComponent<UILabel>().text = L10n.Format("期間：{0}～{1}", startDate.ToString(L10n.Get("M/d H:mm")), endDate.ToString(L10n.Get("M/d H:mm")));
			transform.Find(@"BG/note2").GetComponent<UILabel>().text = L10n.Format("{0}人のライバルと勝負しよう！", missionData.Count);
		}
		AudioUtil.PlaySingleVoice( AudioUtil.Words.SayMission );
	}

	public void OnClickClose()
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
		base.Close(gameObject);
	}
}
