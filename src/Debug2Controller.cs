/*
 * Debug panel built on DebugBase that lets a tester push values for league, cosplay and supporter
 * level, score, bargain points, user rank and event missions. Start looks up child UI objects by
 * hierarchy path, binds click handlers, and fills popup lists from master data tables. Each
 * handler reads popup selections or input fields, writes them into the inherited dataParams
 * dictionary, wraps that dictionary in a request holding a "ptn" pattern name, and starts the base
 * coroutine "DebugUpdate" by name. Handlers here only add or overwrite keys in dataParams, so keys
 * written by one handler are still present when another sends its request.
 */
using UnityEngine;
using System.Collections.Generic;

public class Debug2Controller : DebugBase
{
	// //リーグ
	private List<Dictionary<string, string>> leagueBase;
	/// <summary>
	/// The league table is split across these two popups, the first half in popupList and the rest
	/// in popupList2.
	/// </summary>
	private UIPopupList popupList;
	private UIPopupList popupList2;

	// //コスプレ
	private List<Dictionary<string, string>> cosplayBase;
	/// <summary>
	/// One popup per rarity: 11 holds rare 1, 12 rare 2, 13 rare 3, and 14 every other rarity
	/// value.
	/// </summary>
	private UIPopupList popupList11;
	private UIPopupList popupList12;
	private UIPopupList popupList13;
	private UIPopupList popupList14;

	// //サポーター
	private List<Dictionary<string, string>> supporterBase;
	/// <summary>
	/// Same rarity split as the cosplay popups, applied to the supporter table.
	/// </summary>
	private UIPopupList popupList21;
	private UIPopupList popupList22;
	private UIPopupList popupList23;
	private UIPopupList popupList24;

	/// <summary>
	/// 開始.
	/// </summary>
	protected override void Start(){
		// FindChild returns null for a missing path, and reading gameObject then throws, so these
		// paths must match the prefab hierarchy exactly.
		GameObject objSU = base.transform.FindChild ("Score/Update").gameObject;
		UIEventListener.Get (objSU).onClick = OnClickButtonUpdateUserScore;

		GameObject objTPU = base.transform.FindChild ("BargainPoint/Update").gameObject;
		UIEventListener.Get (objTPU).onClick = OnClickBargainPointUpdate;

		GameObject objRC = base.transform.FindChild ("EventMission/Reset").gameObject;
		UIEventListener.Get (objRC).onClick = this.OnClickButtonResetEventMissionClear;

		GameObject objmc1 = base.transform.FindChild ("EventMission/MC1").gameObject;
		UIEventListener.Get (objmc1).onClick = this.OnClickButtonEventMissionMC1;

		GameObject objUriU = base.transform.FindChild ("UserRank/Update").gameObject;
		UIEventListener.Get (objUriU).onClick = OnClickUserRankUpdate;

		// Each of these also looks up its popups and binds its own Update button, so all setup
		// happens inside Start.
		this.LeagueUpdate ();
		this.CosplayUpdate ();
		this.SupporterUpdate ();
	}

	// //リーグアップデート
	private void LeagueUpdate(){
		// The loop below casts each element to LeagueBase, so the list must hold LeagueBase
		// instances or iteration throws InvalidCastException.
		this.leagueBase = GameData.masterData.GetList ("league_base");

		this.popupList = base.transform.FindChild ("League/Popup List").GetComponent<UIPopupList> ();
		this.popupList2 = base.transform.FindChild ("League/Popup List2").GetComponent<UIPopupList> ();

		GameObject updateObj = base.transform.FindChild ("League/Update").gameObject;
		UIEventListener.Get (updateObj).onClick = OnClickButtonLeagueUpdate;

		// Worked example: 5 leagues give half_point 3; cnt++ compares the value before
		// incrementing, so indices 0 to 3 go to the first popup and index 4 goes to the second.
		int half_point = (this.leagueBase.Count + 1)/2;
		int cnt = 0;

		this.popupList.items = new List<string> ();
		this.popupList2.items = new List<string> ();

		// A blank first entry becomes the default selection below and means nothing is chosen.
		this.popupList.items.Add (string.Empty);
		this.popupList2.items.Add (string.Empty);

		foreach (LeagueBase leagueData in this.leagueBase) {
			if (cnt++ > half_point) {
				// The "[id]name" label format must stay identical to the one rebuilt in
				// OnClickButtonLeagueUpdate, because selection is resolved by string equality.
				this.popupList2.items.Add (string.Format ("[{0}]{1}", leagueData.id, leagueData.name));
			} else {
				this.popupList.items.Add (string.Format ("[{0}]{1}", leagueData.id, leagueData.name));
			}
		}

		this.popupList.value = this.popupList.items [0];
		this.popupList2.value = this.popupList2.items [0];
	}

	// //リーグアップデート
	public void OnClickButtonLeagueUpdate(GameObject go) {
		// Falls back to league 1 when neither popup matches a label, for example when both are
		// left blank.
		int league_id = 1;

		foreach (LeagueBase leagueData in this.leagueBase) {
			// Both popups are tested against each league in master order, so if both hold a
			// selection, the league appearing first in the table wins.
			if (string.Format ("[{0}]{1}", leagueData.id, leagueData.name) == this.popupList.value
			    || string.Format ("[{0}]{1}", leagueData.id, leagueData.name) == this.popupList2.value) {
				league_id = leagueData.id;
				break;
			}
		}

		//アップデートパラメータ設定
		dataParams ["league"] = league_id;
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "update_league");
		requestDic.Add ("params", dataParams);

		// Starting the coroutine by string name requires a DebugUpdate method reachable on this
		// component; the request carries the pattern name and the shared dataParams.
		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //コスプレアップデート
	private void CosplayUpdate(){
		this.cosplayBase = GameData.masterData.GetList("cosplay_base");

		this.popupList11 = base.transform.FindChild ("Cosplay/Popup List1").GetComponent<UIPopupList> ();
		this.popupList12 = base.transform.FindChild ("Cosplay/Popup List2").GetComponent<UIPopupList> ();
		this.popupList13 = base.transform.FindChild ("Cosplay/Popup List3").GetComponent<UIPopupList> ();
		this.popupList14 = base.transform.FindChild ("Cosplay/Popup List4").GetComponent<UIPopupList> ();

		GameObject updateObj = base.transform.FindChild ("Cosplay/Update").gameObject;
		UIEventListener.Get (updateObj).onClick = OnClickButtonCosplayUpdate;

		this.popupList11.items = new List<string> ();
		this.popupList12.items = new List<string> ();
		this.popupList13.items = new List<string> ();
		this.popupList14.items = new List<string> ();

		this.popupList11.items.Add (string.Empty);
		this.popupList12.items.Add (string.Empty);
		this.popupList13.items.Add (string.Empty);
		this.popupList14.items.Add (string.Empty);

		foreach (CosplayBase gameDate in this.cosplayBase) {
			// Rarity values other than 1, 2 and 3, such as 0 or 4, all land in the fourth popup.
			switch (gameDate.rare) {
			case 1:
				this.popupList11.items.Add (gameDate.name1);
				break;
			case 2:
				this.popupList12.items.Add (gameDate.name1);
				break;
			case 3:
				this.popupList13.items.Add (gameDate.name1);
				break;
			default:
				this.popupList14.items.Add (gameDate.name1);
				break;
			}
		}

		this.popupList11.value = this.popupList11.items [0];
		this.popupList12.value = this.popupList12.items [0];
		this.popupList13.value = this.popupList13.items [0];
		this.popupList14.value = this.popupList14.items [0];
	}

	// //コスプレアップデート
	public void OnClickButtonCosplayUpdate(GameObject go) {
		// Stays an empty string and is sent as such when no popup value matches any card name.
		string cosplay_id = string.Empty;

		foreach (CosplayBase gameDate in this.cosplayBase) {
			// Matching is by name1 alone, so when two cards share a name, the first in master
			// order supplies card_id.
			if (gameDate.name1 == this.popupList11.value) {
				cosplay_id = gameDate.card_id.ToString();
				break;
			} else if (gameDate.name1 == this.popupList12.value) {
				cosplay_id = gameDate.card_id.ToString();
				break;
			} else if (gameDate.name1 == this.popupList13.value) {
				cosplay_id = gameDate.card_id.ToString();
				break;
			} else if (gameDate.name1 == this.popupList14.value) {
				cosplay_id = gameDate.card_id.ToString();
				break;
			}
		}

		//アップデートパラメータ設定
		dataParams ["id"] = cosplay_id;
		// The level is forwarded as the raw input string, without parsing or range checking here.
		dataParams ["lv"] =  base.transform.FindChild ("Cosplay/Input").GetComponent<UIInput> ().value;
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "update_cosplay_level");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //サポーター
	private void SupporterUpdate(){
		this.supporterBase = GameData.masterData.GetList("supporter_base");

		this.popupList21 = base.transform.FindChild ("Supporter/Popup List1").GetComponent<UIPopupList> ();
		this.popupList22 = base.transform.FindChild ("Supporter/Popup List2").GetComponent<UIPopupList> ();
		this.popupList23 = base.transform.FindChild ("Supporter/Popup List3").GetComponent<UIPopupList> ();
		this.popupList24 = base.transform.FindChild ("Supporter/Popup List4").GetComponent<UIPopupList> ();

		GameObject updateObj = base.transform.FindChild ("Supporter/Update").gameObject;
		UIEventListener.Get (updateObj).onClick = OnClickButtonSupporterUpdate;

		this.popupList21.items = new List<string> ();
		this.popupList22.items = new List<string> ();
		this.popupList23.items = new List<string> ();
		this.popupList24.items = new List<string> ();

		this.popupList21.items.Add (string.Empty);
		this.popupList22.items.Add (string.Empty);
		this.popupList23.items.Add (string.Empty);
		this.popupList24.items.Add (string.Empty);

		foreach (SupporterBase gameDate in this.supporterBase) {
			switch (gameDate.rare) {
			case 1:
				// Labels are firstname and name joined with no separator, and the click handler
				// rebuilds the same concatenation to match.
				this.popupList21.items.Add (gameDate.firstname + gameDate.name);
				break;
			case 2:
				this.popupList22.items.Add (gameDate.firstname + gameDate.name);
				break;
			case 3:
				this.popupList23.items.Add (gameDate.firstname + gameDate.name);
				break;
			default:
				this.popupList24.items.Add (gameDate.firstname + gameDate.name);
				break;
			}
		}

		this.popupList21.value = this.popupList21.items [0];
		this.popupList22.value = this.popupList22.items [0];
		this.popupList23.value = this.popupList23.items [0];
		this.popupList24.value = this.popupList24.items [0];
	}

	// //サポーターアップデート
	public void OnClickButtonSupporterUpdate(GameObject go) {
		string supporter_id = string.Empty;

		foreach (SupporterBase gameDate in this.supporterBase) {
			// Resolves the selection back to a row and sends its character_id, taking the first
			// row in master order whose label matches any of the four popups.
			if (gameDate.firstname + gameDate.name == this.popupList21.value) {
				supporter_id = gameDate.character_id.ToString();
				break;
			} else if (gameDate.firstname + gameDate.name == this.popupList22.value) {
				supporter_id = gameDate.character_id.ToString();
				break;
			} else if (gameDate.firstname + gameDate.name == this.popupList23.value) {
				supporter_id = gameDate.character_id.ToString();
				break;
			} else if (gameDate.firstname + gameDate.name == this.popupList24.value) {
				supporter_id = gameDate.character_id.ToString();
				break;
			}
		}

		//アップデートパラメータ設定
		dataParams ["id"] = supporter_id;
		// Like the cosplay level, sent as the unparsed input text.
		dataParams ["lv"] =  base.transform.FindChild ("Supporter/Input").GetComponent<UIInput> ().value;
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "update_supporter_level");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	/// <summary>
	/// スコア更新.
	/// </summary>
	public void OnClickButtonUpdateUserScore(GameObject go) {
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		// The score is taken as typed and stored under "score" before the request is sent.
		dataParams ["score"] =  base.transform.FindChild ("Score/Input").GetComponent<UIInput> ().value;
		requestDic.Add("ptn", "update_user_score");
		requestDic.Add("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	/// <summary>
	/// 取引ポイントアップデート.
	/// </summary>
	private void OnClickBargainPointUpdate(GameObject go) {
		// The point value is the raw input string.
		dataParams ["point"] =  base.transform.FindChild ("BargainPoint/Input").GetComponent<UIInput> ().value;

		//アップデートパラメータ設定
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "update_bargain_point");
		requestDic.Add ("params", dataParams);

		//もろもろントロール
		base.StartCoroutine("DebugUpdate", requestDic);
	}

	/// <summary>
	/// イベントクエストクリア全解除.
	/// </summary>
	public void OnClickButtonResetEventMissionClear(GameObject go) {
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		requestDic.Add("ptn", "reset_event_mission_clear");
		// Adds no keys of its own, so the request carries whatever dataParams already holds from
		// earlier handlers.
		requestDic.Add("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	public void OnClickButtonEventMissionMC1(GameObject go) {
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		// Sends only the pattern name and the current dataParams.
		requestDic.Add("ptn", "event_mission_mc1");
		requestDic.Add("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	/// <summary>
	/// ユーザーランクアップデート.
	/// </summary>
	public void OnClickUserRankUpdate(GameObject go) {
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		// The rank is sent under "level" as the raw input text.
		dataParams ["level"] =  base.transform.FindChild ("UserRank/Input").GetComponent<UIInput> ().value;
		requestDic.Add ("ptn", "update_user_rank");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}
}
