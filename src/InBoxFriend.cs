/*
 * Inbox tab that lists received friend requests. Awake wires the close and present-tab buttons and
 * sets the note text. Start runs the base badge setup, finds the scroll view, grid and dialog
 * parent, then builds the rows. SetRecieveAll creates one listFriendBase copy per received record
 * under the grid, gives its FriendStatus the record and callbacks, and drops rows that could not
 * draw. Reload destroys every row and rebuilds the list; FriendStatus calls it after a reject.
 */
using UnityEngine;
using System.Collections.Generic;

public class InBoxFriend : InBoxBase
{
	public GameObject listFriendBase;
	private GameObject scrollView;
	private GameObject gridList;
	private GameObject dialogParent;

	/// <summary>
	/// Keeps repeated taps from opening the present dialog more than once.
	/// </summary>
	private bool isAcceptExec = false;

	protected override void Awake(){

		//ボタンのUIEventListenerを取ってくる
		GameObject buttonClose = gameObject.transform.FindChild("ButtonClose").gameObject;
		UIEventListener.Get (buttonClose).onClick = Close;

		// プレゼントへのボタンのUIEventListener
		GameObject buttonPresent = gameObject.transform.FindChild("BG/InnerBG/ButtonPresent").gameObject;
		UIEventListener.Get (buttonPresent).onClick = Present;

		//NOTEの説明文
		UILabel note = transform.FindChild("BG/InnerBG/Label").GetComponent<UILabel>();
		note.text = L10n.Get("※届いてから７日か５０通を超えると古いものから順に削除されるゾ");

	}

	// Use this for initialization
	protected override void Start () {
		base.Start();

		//ScrollView
		scrollView = gameObject.transform.FindChild("BG/InnerBG/ScrollView").gameObject;
		gridList = gameObject.transform.FindChild("BG/InnerBG/ScrollView/GridList").gameObject;
		dialogParent = gameObject.transform.FindChild("BG/InnerBG").gameObject;
		SetRecieveAll ();

	}
	/// <summary>
	/// Overridden with an empty body and no base call, so this dialog does no per-frame work.
	/// </summary>
	protected override void Update () {
	}

	// ダイアログを消す
	override public void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}


	// ダイアログを消して、プレゼントダイアログを呼び出す
	public void Present(GameObject go)
	{
		if (isAcceptExec) return;
		isAcceptExec = true;

		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Present);

		GameObject panelmenu = GameObject.Find ("PanelMenu");
		DialogController.Open (panelmenu, "InBox/Present", false);

		// The present dialog is opened under PanelMenu before this dialog closes.
		base.Close (go);

		isAcceptExec = false;
	}

	// 友達申請
	private void SetRecieveAll()
	{
		Vector3 pos = new Vector3(0f,0f,0f);
		Vector3 scale = new Vector3(1f,1f,1f);
		Quaternion rot = Quaternion.identity;

		List<Dictionary<string, System.Object>> receiveList = GameData.userData.GetFriendList(Api.Key.Receive);
		foreach (Dictionary<string, System.Object> record in receiveList) {
			GameObject friendBase = Instantiate(listFriendBase) as GameObject;
			friendBase.transform.parent = gridList.transform;
			friendBase.transform.localPosition = pos;
			friendBase.transform.localRotation = rot;
			friendBase.transform.localScale = scale;

			FriendStatus statusController = friendBase.GetComponent<FriendStatus>();
			statusController.record = record;
			statusController.clickReload = this.Reload;
			statusController.clickscrollView = this.ClickscrollView;
			statusController.dialogParent = dialogParent;
			statusController.Draw();

			//古いバージョンのデータが入ってきていたら消す
			if ( !statusController.drawSuccess ) {
				Destroy (friendBase); }
		}
		// Tells the grid to lay out the rows again after they were added or removed.
		gridList.transform.GetComponent<UIGrid>().repositionNow = true;
		// Shows the scroll view again, since the accept flow hides it through
		// clickscrollView(false).
		this.ClickscrollView(true);
		// Refreshes the badges, since the received list may have shrunk.
		UpDateFeed ();
	}

	public void Reload()
	{
		// 中身を消す
		int listendCount = gridList.transform.childCount;
		if(listendCount > 0){
			for (int j = 0; j < listendCount; j++) {
				// Unity delays Destroy until the end of the frame, so childCount and the child
				// indexes stay the same during this loop.
				Destroy (gridList.transform.GetChild (j).gameObject);
			}
		}
		// 再度read
		SetRecieveAll();
	}

	public void ClickscrollView(bool flg)
	{
		this.scrollView.SetActive( flg );
	}

}
