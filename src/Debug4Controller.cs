/*
 * Debug panel built on DebugBase that sets the daily mission rank and updates two galaxy point
 * values. Start fills a popup with one label per entry in the user's mission list, plus a leading
 * rank-0 entry, then binds three Update buttons. The daily mission handler maps the selected label
 * back to a rank, using "0" when nothing matches, and each handler sends its value through the
 * inherited dataParams and the "DebugUpdate" coroutine.
 */
using UnityEngine;
using System.Collections.Generic;

public class Debug4Controller : DebugBase
{
	/// <summary>
	/// 開始.
	/// </summary>
	protected override void Start(){
		this.DailyMissionUpdate ();
		
		GameObject updateObj = base.transform.FindChild ("DailyMission/Update").gameObject;
		UIEventListener.Get (updateObj).onClick = OnClickDailyMissionUpdate;

		//ガラクシー自分のポイント
		GameObject gpsObj = base.transform.FindChild ("GalaxyPointSelf/Update").gameObject;
		UIEventListener.Get (gpsObj).onClick = OnClickUfoPtSelfUpdate;
		
		//ガラクシー合計ポイント
		GameObject gpaObj = base.transform.FindChild ("GalaxyPointAll/Update").gameObject;
		UIEventListener.Get (gpaObj).onClick = OnClickUfoPtAllUpdate;
	}

	//デイリーミッションリセットデバッグ.
	private void DailyMissionUpdate(){
		Dictionary<string, object> missionList = GameData.userData.GetMissionList ();

		// Uses Find rather than FindChild, resolving the same child path under this transform.
		UIPopupList popupList1 = base.transform.Find ("DailyMission/Popup List").GetComponent<UIPopupList> ();
		popupList1.items = new List<string> ();
		popupList1.items.Add ("ランク0(初期化)");

		foreach(KeyValuePair<string, object> p in missionList)
		{
			// Each value must be a dictionary containing "mission_rank"; the as cast yields null
			// otherwise, and the indexer then throws.
			Dictionary<string, object> missionRank = p.Value as Dictionary<string, object>;
			popupList1.items.Add(string.Format("ランク{0}", missionRank["mission_rank"].ToString()));
		}

		popupList1.value = popupList1.items[0];
	}
	
	//デイリーミッションリセットデバッグ.
	public void OnClickDailyMissionUpdate(GameObject go) {
		// The mission list is read again at click time, and the chosen label is matched against
		// this fresh copy.
		Dictionary<string, object> missionList = GameData.userData.GetMissionList ();
		UIPopupList popupList1 = base.transform.Find ("DailyMission/Popup List").GetComponent<UIPopupList> ();

		string resetNum = string.Empty;
		foreach(KeyValuePair<string, object> p in missionList)
		{
			Dictionary<string, object> missionRank = p.Value as Dictionary<string, object>;
			// The rank-0 entry never equals a rebuilt label; for ranks 1 and 2 the labels are
			// "ランク1" and "ランク2", so picking the first entry leaves resetNum empty and it becomes
			// "0".
			if (string.Format("ランク{0}", missionRank["mission_rank"].ToString()) == popupList1.value){
				resetNum = missionRank["mission_rank"].ToString();
				break;
			}
		}

		if (resetNum == string.Empty) {
			resetNum = "0";
		}

		//アップデートパラメータ設定
		dataParams ["mission_rank"] = resetNum;
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		requestDic.Add("ptn", "set_daily_mission_rank");
		requestDic.Add("params", dataParams);
		
		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //自分のユーポイ更新.
	private void OnClickUfoPtSelfUpdate(GameObject go) {
		// The point is taken as raw input text, and the same "point" key is overwritten by the
		// total-point handler.
		dataParams ["point"] = base.transform.FindChild ("GalaxyPointSelf/Input").GetComponent<UIInput> ().value;

		//アップデートパラメータ設定
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "update_galaxy_point_self");
		requestDic.Add ("params", dataParams);
		
		//もろもろントロール
		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //合計のユーポイ更新.
	private void OnClickUfoPtAllUpdate(GameObject go) {
		// Shares the "point" key with the self-point handler; only the pattern name tells the two
		// requests apart.
		dataParams ["point"] = base.transform.FindChild ("GalaxyPointAll/Input").GetComponent<UIInput> ().value;
		
		//アップデートパラメータ設定
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "update_galaxy_point_all");
		requestDic.Add ("params", dataParams);
		
		//もろもろントロール
		base.StartCoroutine("DebugUpdate", requestDic);
	}
}
