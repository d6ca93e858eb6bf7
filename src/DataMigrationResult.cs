/*
 * Confirmation dialog that previews the account behind a transfer code and then performs the
 * transfer. Awake instantiates the friendListObj prefab under BG/inner. SetInfo, called by the
 * input dialog, stores auth_code and fills that FriendList with a built Friend and a FriendDetail
 * from the response, then draws it. OK starts TransferUser once; on success the saved player id is
 * deleted and the Title scene is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class DataMigrationResult : DialogBase {

	public GameObject friendListObj;
	/// <summary>
	/// Set on the first OK click and cleared nowhere, so later clicks are ignored even after a
	/// failed request.
	/// </summary>
	private bool isMigra = false;

	private FriendList friendList;

	string authCode;

	protected override void Awake ()
	{
		UILabel label1 = transform.FindChild("BG/inner/Label1").GetComponent<UILabel>();
		label1.text = L10n.Get("このデータをひきつぎますか？");

		//ボタン
		GameObject BtnOk = transform.FindChild("BG/Btn/BtnOK").gameObject;
		GameObject BtnClose = transform.FindChild("BG/Btn/BtnClose").gameObject;
		UIEventListener.Get(BtnOk).onClick = OnClickMigration;
		UIEventListener.Get(BtnClose).onClick = Close;

		// friendListObj must be assigned before Awake runs; SetInfo depends on the friendList
		// taken from this instance.
		GameObject obj = Instantiate(friendListObj) as GameObject;
    obj.transform.parent = transform.FindChild("BG/inner").gameObject.transform;
    obj.transform.localPosition = new Vector3(0f,0f,0f);
		friendList = obj.GetComponent<FriendList>();
	}

	public void SetInfo(Dictionary<string, string> user_info){
		authCode = user_info["auth_code"];
		// FriendList draws from record, the cosplay_base master list, a Friend and a FriendDetail.
		// The Friend row uses the transferred user's id as both owner and friend, with fixed id,
		// status and timestamps.
		Dictionary<string,object> record = new Dictionary<string, object>();
		record ["send_open_at"] = "2015-06-26";

		List<Dictionary<string,string>> listCosplayBase =  GameData.masterData.GetList("cosplay_base");

		Dictionary<string,string> dataSet = new Dictionary<string, string>();
		dataSet["id"] = "1";
		dataSet["owner_user_id"] = user_info["user_id"];
		dataSet["friend_user_id"] = user_info["user_id"];
		dataSet["status"] = "0";
		dataSet["send_open_at"] = "2015-06-26";
		dataSet["created_at"] = "2015-06-26";
		dataSet["updated_at"] = "2015-06-26";
		Friend friend = new Friend(dataSet);
		FriendDetail friendDetail = new FriendDetail(user_info);

		friendList.record = record;
		friendList.listCosplayBase = listCosplayBase;
		friendList.friend = friend;
		friendList.friendDetail = friendDetail;
		friendList.Draw ();
	}

	public void OnClickMigration(GameObject go){
		if (isMigra) { return; }
		isMigra = true;

		StartCoroutine("TransferUser");
	}

	private IEnumerator TransferUser(){

		var dataSet = new Dictionary<string, string>();
		dataSet.Add("auth_code", authCode);
		RequestController req = RequestController.Create (Api.RequestApi.TransferUser,dataSet);
		req.openErrorDialogApi = false;
		req.errorDialogParent = this.gameObject;
		yield return StartCoroutine (req.SendRequest ());

		if (req.error) {
			if (req.errorType == RequestError.Type.ApiFailed) {
				if (req.apiFailedCode == Api.FailedCode.AuthCodeNotFound) {
					DialogController.Open (transform.parent.parent.parent.gameObject, "Option/DataMigration/DataMigrationFalse" , false);
				} else if (req.apiFailedCode == Api.FailedCode.AuthCodeSamePlayer){
					DialogController.Open (transform.parent.parent.parent.gameObject, "Option/DataMigration/DataMigrationError" , false);
				}

				Close(this.gameObject);
				yield break;
			}
			req.OpenErrorDailog ();
			yield break;
		}

		// Removes the locally saved player id and then loads the Title scene.
		GamePlayerPrefs.Delete (GamePlayerPrefs.PlayerId);
		SceneLoader.LoadLevel("Title");

	}
}
