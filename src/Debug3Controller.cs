/*
 * Debug panel built on DebugBase covering adult-character items, UUID renaming, bulk adds, the
 * stored last app version, and resets for video ads and daily missions. Start fills three item
 * popups from the adult_effect master table, shows UUID values, binds the bulk-add and reset
 * buttons, and preloads the saved last app version. Server-bound handlers write into the inherited
 * dataParams, wrap it with a "ptn" name, and start the "DebugUpdate" coroutine. Renaming a UUID
 * also saves the new value to local prefs, while updating the last app version only edits local
 * prefs and reloads the Title scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class Debug3Controller : DebugBase
{
	//大人
	private List<Dictionary<string, string>> adultEffect;
	/// <summary>
	/// One popup for each of the three AdultChara values matched in AdultUpdate.
	/// </summary>
	private UIPopupList popupList1;
	private UIPopupList popupList2;
	private UIPopupList popupList3;

	/// <summary>
	/// 開始.
	/// </summary>
	protected override void Start(){
		this.AdultUpdate ();
		this.UuidRename ();
		this.AddAll();
		this.UpdateLastAppVersion ();

		GameObject objResetVideo = base.transform.FindChild("ResetVideoAd/Update").gameObject;
		UIEventListener.Get(objResetVideo).onClick = OnClickResetVideoAd;

		GameObject objResetMission = base.transform.FindChild("ResetDailyMission/Update").gameObject;
		UIEventListener.Get(objResetMission).onClick = this.OnClickResetDailyMission;
	}

	//大人ランクアップデート
	private void AdultUpdate(){
		this.adultEffect = GameData.masterData.GetList("adult_effect");

		this.popupList1 = base.transform.FindChild ("Adult/Popup List1").GetComponent<UIPopupList> ();
		this.popupList2 = base.transform.FindChild ("Adult/Popup List2").GetComponent<UIPopupList> ();
		this.popupList3 = base.transform.FindChild ("Adult/Popup List3").GetComponent<UIPopupList> ();

		GameObject updateObj = base.transform.FindChild ("Adult/Update").gameObject;
		UIEventListener.Get (updateObj).onClick = OnClickButtonAdultUpdate;

		this.popupList1.items = new List<string> ();
		this.popupList2.items = new List<string> ();
		this.popupList3.items = new List<string> ();

		this.popupList1.items.Add (string.Empty);
		this.popupList2.items.Add (string.Empty);
		this.popupList3.items.Add (string.Empty);

		// Each element is cast to AdultEffect by the foreach, so the master list must hold that
		// type.
		foreach (AdultEffect gameDate in this.adultEffect)
		{
			// Rows whose adult_id matches none of the three cases are left out of every popup.
			switch(gameDate.adult_id)
			{
			case(int)AdultBase.AdultChara.Hiroshi:
				this.popupList1.items.Add(gameDate.item_name);
				break;
			case(int)AdultBase.AdultChara.Misae:
				this.popupList2.items.Add(gameDate.item_name);
				break;
			case(int)AdultBase.AdultChara.ActionK:
				this.popupList3.items.Add(gameDate.item_name);
				break;
			}

		}

		this.popupList1.value = this.popupList1.items [0];
		this.popupList2.value = this.popupList2.items [0];
		this.popupList3.value = this.popupList3.items [0];
	}

	//大人ランクアップデート
	public void OnClickButtonAdultUpdate(GameObject go) {
		// Both ids stay 0 and are sent as 0 when no popup value matches an item name.
		int adult_id = 0;
		int item_id = 0;

		foreach (AdultEffect adultData in this.adultEffect) {
			// The first row in master order whose item_name equals any of the three selections
			// supplies both ids.
			if (this.popupList1.value == adultData.item_name) {
				adult_id = adultData.adult_id;
				item_id = adultData.item_id;
				break;
			} else if (this.popupList2.value == adultData.item_name) {
				adult_id = adultData.adult_id;
				item_id = adultData.item_id;
				break;
			} else if (this.popupList3.value == adultData.item_name) {
				adult_id = adultData.adult_id;
				item_id = adultData.item_id;
				break;
			}
		}

		//アップデートパラメータ設定
		dataParams ["adult_id"] = adult_id;
		dataParams ["item_id"] = item_id;
		dataParams ["lv"] =  base.transform.FindChild ("Adult/Input").GetComponent<UIInput> ().value;
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		requestDic.Add("ptn", "update_adult_level");
		requestDic.Add("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //キャラを強制席開放
	public void OnClickReleaseAdultSeat2(GameObject go) {
		// Sends a fixed seat number of 2 under the same "release_adult_seat" pattern that the
		// seat-3 handler uses.
		dataParams ["seat_num"] =  2;
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "release_adult_seat");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //キャラを強制席開放
	public void OnClickReleaseAdultSeat3(GameObject go) {
		// Identical to the seat-2 handler apart from the fixed seat number 3.
		dataParams ["seat_num"] =  3;
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "release_adult_seat");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //UUIDリネーム.
	private void UuidRename(){
		UILabel uuidLabel_pp = base.transform.FindChild ("RenameUuid/UuidPP").GetComponent<UILabel> ();
		UILabel uuidLabel_ui = base.transform.FindChild ("RenameUuid/UuidUI").GetComponent<UILabel> ();

		// Appends to the label's existing text, so its first line keeps the prefab caption and the
		// UUID appears on the next line.
		uuidLabel_pp.text = string.Format("{0}\n{1}", uuidLabel_pp.text, Uuid.Get());
		uuidLabel_ui.text = string.Format("{0}\n{1}", uuidLabel_ui.text, Uuid.GetNew());

		GameObject updateObj = base.transform.FindChild ("RenameUuid/Update").gameObject;
		UIEventListener.Get (updateObj).onClick = OnClickRenameUuid;
	}

	// //UUIDリネーム.
	public void OnClickRenameUuid(GameObject go) {
		// An input that is empty after Util.Trim sends nothing and leaves stored prefs unchanged.
		string inputText = Util.Trim(base.transform.FindChild ("RenameUuid/Input").GetComponent<UIInput> ().value);

		//入力された値ある時だけ.
		if (inputText == string.Empty) {
			return;
		}

		//リネームのためにサーバに飛ばす.
		dataParams ["rename_uuid"] = inputText;
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		requestDic.Add("ptn", "rename_uuid");
		// This extra request key appears only on the rename request and is passed to DebugUpdate
		// with the others.
		requestDic.Add("unLoadLevelTitle", "1");
		// StartCoroutine runs DebugUpdate until its first yield, then control returns and the new
		// UUID is saved locally without waiting for the server result.
		requestDic.Add("params", dataParams);
		
		//もろもろコントロール.
		base.StartCoroutine("DebugUpdate", requestDic);
		
		//UIでつかうUUIDをかえる.
		GamePlayerPrefs.Save(GamePlayerPrefs.Uuid, dataParams["rename_uuid"].ToString());
	}

	// //全員追加.
	private void AddAll(){
		// Only binds the three bulk-add buttons; each handler reads its own level input at click
		// time.
		UIEventListener.Get (base.transform.FindChild ("AddAllCosplay/Update").gameObject).onClick = OnClickAllAddCosplay;
		UIEventListener.Get (base.transform.FindChild ("AddAllSupporter/Update").gameObject).onClick = OnClickAllAddSupporter;
		UIEventListener.Get (base.transform.FindChild ("AddAllAdult/Update").gameObject).onClick = OnClickAllAddAdult;
	}

	// //全コスプレ強制追加
	public void OnClickAllAddCosplay(GameObject go) {
		//入力欄の値取得.
		string level = base.transform.FindChild ("AddAllCosplay/Input").GetComponent<UIInput> ().value;
		// The level text is sent unparsed, and an empty field is sent as an empty string.
		dataParams ["lv"] = level;

		//アップデートパラメータ設定
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "cosplay_all");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //全サポーター強制追加
	public void OnClickAllAddSupporter(GameObject go) {
		//入力欄の値取得.
		string level = base.transform.FindChild ("AddAllSupporter/Input").GetComponent<UIInput> ().value;
		dataParams ["lv"] = level;

		//アップデートパラメータ設定
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "supporter_all");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //全大人強制追加
	public void OnClickAllAddAdult(GameObject go) {
		//入力欄の値取得.
		string level = base.transform.FindChild ("AddAllAdult/Input").GetComponent<UIInput> ().value;
		dataParams ["lv"] = level;

		//アップデートパラメータ設定
		Dictionary<string, object> requestDic = new Dictionary<string, object> ();
		requestDic.Add ("ptn", "adult_all");
		requestDic.Add ("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //LastAppVerを更新.
	private void UpdateLastAppVersion(){
		// Stays null when the key is absent, which leaves the label blank.
		string lastAppVer = null;
		if (GamePlayerPrefs.KeyExists (GamePlayerPrefs.LastAppVersion)) {
			lastAppVer = GamePlayerPrefs.Get (GamePlayerPrefs.LastAppVersion);
		}

		//現在設定されているLastAppVerいれとく.
		UILabel inputLable = base.transform.FindChild ("LastAppVersion/Input/Label").GetComponent<UILabel>();
		// Writes the label directly, so the UIInput's own value is not set from prefs here.
		inputLable.text = lastAppVer;

		//保存ボタン.
		GameObject saveButton = base.transform.FindChild ("LastAppVersion/Update").gameObject;
		UIEventListener.Get (saveButton).onClick = OnClickUpdateLastAppVersion;
	}

	// //kUIPrefs_LastAppVerをアップデートする..
	public void OnClickUpdateLastAppVersion(GameObject go) {
		string lastAppVer = base.transform.FindChild ("LastAppVersion/Input").GetComponent<UIInput> ().value;
		// Emptiness is judged after Util.Trim, but a non-empty entry is saved as originally typed,
		// untrimmed.
		if (string.IsNullOrEmpty(Util.Trim(lastAppVer))) {
			//空なら消しちゃいます.
			GamePlayerPrefs.Delete(GamePlayerPrefs.LastAppVersion);
		}else{
			//入力りがあればそれを設定.
			GamePlayerPrefs.Save(GamePlayerPrefs.LastAppVersion, lastAppVer);
		}

		//もう一回起動してもらう
		SceneLoader.LoadLevel ("Title");
	}

	// //動画広告視聴回数リセット.
	public void OnClickResetVideoAd(GameObject go) {
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		// Sends the inherited dataParams unchanged alongside the pattern name.
		requestDic.Add("ptn", "video_ad_reset");
		requestDic.Add("params", dataParams);

		base.StartCoroutine("DebugUpdate", requestDic);
	}

	// //デイリーミッションリセットデバッグ.
	public void OnClickResetDailyMission(GameObject go) {
		Dictionary<string, object> requestDic = new Dictionary<string, object>();
		// Like the video-ad reset, this adds no keys of its own to dataParams.
		requestDic.Add("ptn", "reset_daily_mission");
		requestDic.Add("params", dataParams);
		
		base.StartCoroutine("DebugUpdate", requestDic);
	}
}
