/*
 * Shared base for the inbox dialogs that shows unread-count badges on the friend and present tab
 * buttons. Start finds both badge objects, then UpDateFeed refreshes them. A badge is shown by
 * setting alpha to 1 with the count as its text, and hidden by alpha 0 and empty text. The counts
 * come from GameData.presentData.Length and the received friend list. UpdateFeedMenu also asks
 * MenuController to refresh its own present badge. Subclasses must call base.Start before any
 * UpDateFeed call, because the badge fields are set there.
 */
using UnityEngine;
using System.Collections.Generic;
using static Api;

public class InBoxBase : DialogBase {

	protected GameObject friendFeed;
	protected GameObject presentFeed;

	protected override void Start()
	{
		friendFeed = gameObject.transform.FindChild("BG/InnerBG/ButtonFriend/Feed").gameObject;
		presentFeed = gameObject.transform.FindChild("BG/InnerBG/ButtonPresent/Feed").gameObject;

		UpDateFeed();
	}

	// 未開封数を描画
	protected void UpDateFeed()
	{
		UpdateFeedPresent();
		UpdateFeedFriend();
		// プレゼントの数を表示
		UpdateFeedMenu();
	}

	protected void UpdateFeedPresent()
	{
		// プレゼント
		if (GameData.presentData.Length > 0) {
			// The badge is hidden with alpha rather than deactivated, so the object stays active.
			presentFeed.transform.GetComponent<UISprite>().alpha = 1;
			presentFeed.transform.FindChild ("Label").GetComponent<UILabel> ().text = GameData.presentData.Length.ToString ();
		} else {
			//プレゼントの数が0の場合、表示しない。
			presentFeed.transform.GetComponent<UISprite>().alpha = 0;
			presentFeed.transform.FindChild ("Label").GetComponent<UILabel> ().text = string.Empty;
		}

	}

	protected void UpdateFeedFriend()
	{

		// 友達
		List<Dictionary<string, System.Object>> receivelist = GameData.userData.GetFriendList(Key.Receive);
		if (receivelist.Count > 0) {
			friendFeed.transform.GetComponent<UISprite>().alpha = 1;
			friendFeed.transform.FindChild ("Label").GetComponent<UILabel> ().text = receivelist.Count.ToString ();
		} else {
			//受信登録数
			friendFeed.transform.GetComponent<UISprite>().alpha = 0;
			friendFeed.transform.FindChild ("Label").GetComponent<UILabel> ().text = string.Empty;
		}

	}

	private void UpdateFeedMenu(){
		// プレゼントの数を表示
		GameObject mc = GameObject.Find("MenuController");
		// When no MenuController is in the scene, only the inbox badges are updated.
		if(mc!=null){
			MenuController controller = GameObject.Find("MenuController").GetComponent<MenuController>();
			controller.SetPresentFeed();
		}
	}

}
