/*
 * Confirmation dialog for accepting a friend request. Draw wires the close and OK buttons and
 * passes the candidate's data to a FriendList child. OK starts StatusRegist, which sends a
 * permission update for friend.friend_user_id and reloads the friend info. It then opens a result
 * dialog and closes this one. The isAcceptExec flag is shared by Regist, Close and the coroutine,
 * so a second tap cannot send a second request and the dialog cannot be closed while one is
 * running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Accept : DialogBase {

	public ClickReload clickReload;

	public Dictionary<string, object> record;

	public Dictionary<string, string> friendValue;

	public Friend friend;
	public FriendDetail friendDetail;

	private GameObject cosplayImage;
	private UILabel nickname;
	private UILabel distance;


	/// <summary>
	/// Set in Regist and cleared only at the end of StatusRegist; while it is true, both OK and
	/// Close do nothing.
	/// </summary>
	bool isAcceptExec = false;

	public void Draw(){
		GameObject obj1, obj2;

		obj1	 = transform.FindChild("BG/ButtonClose").gameObject;
		obj2	 = transform.FindChild("BG/ButtonOk").gameObject;

		UIEventListener.Get(obj1).onClick = Close;
		UIEventListener.Get(obj2).onClick = Regist;

		// The buttons are wired before this check, so without a detail the dialog still responds
		// but shows no text or list.
		if(friendDetail == null) return;

		// テキスト表示
		transform.FindChild("BG/Label1").GetComponent<UILabel>().text = L10n.Get("このユーザーとともだちになりますか？");
		transform.FindChild("BG/Label2").GetComponent<UILabel>().text = L10n.Get("ともだちにはバッグをおくれるゾ！");


		List<Dictionary<string, string>> l = GameData.masterData.GetList("cosplay_base");

		GameObject obj = transform.FindChild("BG/FriendList").gameObject;

		FriendList fl = obj.GetComponent<FriendList>();
		fl.record = record;
		fl.listCosplayBase = l;
		fl.friend = friend;
		fl.friendDetail = friendDetail;
		fl.Draw();

		obj.SetActive(true);
	}

	public void Regist(GameObject go){
		if(isAcceptExec) return;
		isAcceptExec = true;
		StartCoroutine("StatusRegist");
	}

	public override void Close(GameObject go)
	{
		if(isAcceptExec)
			return;

		// clickReload is invoked without a null check, so it must be assigned before the user can
		// close the dialog.
		clickReload();
		base.Close (go);
	}

	IEnumerator StatusRegist(){
		Dictionary<string, object> dataSet = new Dictionary<string, object>();
		dataSet["type"] = "permission";
		List<object> user_ids = new List<object>();
		user_ids.Add(friend.friend_user_id);
		dataSet["user_ids"] = user_ids;

		RequestController req = RequestController.Create(Api.RequestApi.FriendUpdate,dataSet);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());

		List<object> details = new List<object>();
		// The as cast yields null when user_details is not a list, which is why the result dialog
		// receives details only when they are non-null.
		if(req.apiResult.ContainsKey("user_details")) details = req.apiResult["user_details"] as List<object>;

		req = RequestController.Create(Api.RequestApi.FriendInquiry);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		// On an inquiry error the game returns to the Title scene, and everything below is
		// skipped, including the reset of isAcceptExec.
		if( req.error ) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}
		GameData.userData.SetFriendInfo(req.apiResult);

		// The result dialog is opened under this object's grandparent and is handed the same
		// clickReload delegate.
		GameObject dialog = DialogController.Open(transform.parent.gameObject.transform.parent.gameObject, "FriendList/Result", false);

		FriendResult fr = dialog.transform.FindChild(DialogBase.childName).GetComponent<FriendResult>();
		fr.ResultStatusKey = FriendResult.ResultStatus.Accept;
		if(details != null) fr.resultDetails = details;
		fr.clickReload = clickReload;
		fr.Draw();

		GameObject mcObj = GameObject.Find("MenuController");
		if(mcObj != null){
			MenuController mc = GameObject.Find("MenuController").GetComponent<MenuController>();
			mc.FriendInfoReload(true);
			mc.SetPresentFeed();
		}

		isAcceptExec = false;
		// base.Close is called directly, bypassing the override, so clickReload is not invoked
		// here.
		base.Close(gameObject);

		yield return 0;
	}
}
