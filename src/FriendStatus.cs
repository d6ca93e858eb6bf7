/*
 * Shows one incoming friend request row and handles its refuse and accept buttons. Draw flattens
 * the raw record to strings and builds the Friend and FriendDetail views from it, wires both
 * buttons, then fills the icon, nickname and last-login text. Refusing sends a reject request for
 * this user, removes the record from the received list and asks the owner to rebuild its rows
 * through clickReload. Accepting hides the owner's scroll view and passes all of this row's data
 * and callbacks to the accept dialog. The owner must set record, the callbacks and dialogParent
 * before calling Draw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendStatus : MonoBehaviour {
	/// <summary>
	/// Raw request row. It is also the value matched when the row is removed from the received list
	/// after a reject.
	/// </summary>
	public Dictionary<string, System.Object> record;
	public Dictionary<string, string> friendValue;

	public ClickReload clickReload;
	public ClickscrollView clickscrollView;

	public GameObject dialogParent;

	private Friend friend;
	private FriendDetail friendDetail;

	private GameObject cosplayImage;
	private UILabel nickname;
	private UILabel distance;

	/// <summary>
	/// Ignores repeated taps while a reject request or the accept dialog setup is running.
	/// </summary>
	private bool pushExec = false;

	/// <summary>
	/// Stays false when no FriendDetail could be built; InBoxFriend destroys rows whose flag is
	/// false.
	/// </summary>
	public bool drawSuccess = false;

	public void Draw()
	{
		friendValue = Util.ConvertDictionaryObjectToString(record);
		friend = (Friend)friendValue;
		friendDetail = (FriendDetail)friendValue;

		// 拒否
		GameObject buttonRefuse = gameObject.transform.FindChild("ButtonRefuse").gameObject;
		UIEventListener.Get(buttonRefuse).onClick = ClickRefuse;

		// 承認
		GameObject buttonRegist = gameObject.transform.FindChild("ButtonRegist").gameObject;
		UIEventListener.Get(buttonRegist).onClick = ClickRegist;

		SetStatus();
	}

	private void SetStatus()
	{
		// Returns early with drawSuccess still false, leaving the child widgets unfilled.
		if (friendDetail == null) return;

		drawSuccess = true;

		cosplayImage = gameObject.transform.FindChild("CosplayImage").gameObject;
		nickname = gameObject.transform.FindChild("Nickname").gameObject.GetComponent<UILabel>();
		distance = gameObject.transform.FindChild("WholeDistance").gameObject.GetComponent<UILabel>();

		//コスプレイメージ
		AtlasChangeCosplay.Draw(cosplayImage, friendDetail.CosplayInfo, AtlasChangeCosplay.TYPE.Icon);
		//ニックネーム
		nickname.text = friendDetail.nickname;
		//最終ログイン
		distance.text = Util.LastLoginText(friendDetail.last_login_date);

		cosplayImage.SetActive(true);
	}

	// 友達申請を拒否
	public void ClickRefuse(GameObject go)
	{
		if (pushExec) return;
		pushExec = true;

		StartCoroutine("StatusReject");
	}

	// ダイアログを開く
	public void ClickRegist(GameObject go)
	{
		if (pushExec) return;
		pushExec = true;
		// Hides the owner's scroll view while the accept dialog is open.
		clickscrollView(false);
		GameObject acceptObj = DialogController.Open(dialogParent, "FriendList/Accept", false);
		Accept controller = acceptObj.transform.FindChild(DialogBase.childName).GetComponent<Accept>();

		controller.clickReload = clickReload;
		controller.record = record;
		controller.friendValue = friendValue;
		controller.friend = friend;
		controller.friendDetail = friendDetail;
		controller.Draw();
		// Released once the accept dialog has its data; the dialog carries on from there.
		pushExec = false;
	}

	IEnumerator StatusReject()
	{
		Dictionary<string, System.Object> dataSet = new Dictionary<string, System.Object>();
		dataSet["type"] = "reject";
		List<System.Object> user_ids = new List<System.Object>() { friend.friend_user_id };
		dataSet["user_ids"] = user_ids;
		RequestController req = RequestController.Create(Api.RequestApi.FriendUpdate, dataSet);
		req.errorDialogParent = gameObject;
		// After the request finishes, the record is removed from the received list by its id
		// field, and clickReload rebuilds every row from that list.
		yield return StartCoroutine(req.SendRequest());

		GameData.userData.RemoveFriendListValue(Api.Key.Receive, record, "id");
		clickReload();
		pushExec = false;
		yield return 0;
	}
}
