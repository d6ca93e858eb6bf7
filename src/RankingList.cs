/*
 * One row of the ranking list for a single player. Initialize stores the player detail and
 * costume, marks the row ready and draws the fixed parts: icon, nickname, high score, rank digits,
 * background and bag-click wiring. Draw later refreshes the friend state and updates the badge,
 * plus the bag button when gifting is allowed. Sending a bag runs as a coroutine through a
 * temporary SendBag component, with a guard so only one send runs at a time. Its result either
 * redraws the row or asks the menu controller to reload friend info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ランキングのユーザー一覧.
/// </summary>
public class RankingList : MonoBehaviour {
	CosplayBase cosplayBase;
	/// <summary>
	/// フレンド情報.
	/// </summary>
	private Friend friend;
	/// <summary>
	/// プレイヤー詳細情報.
	/// </summary>
	private FriendDetail userDetail;
	/// <summary>
	/// 初期化済み判定.
	/// </summary>
	private bool isInitialize;
	/// <summary>
	/// 贈り物可能判定.
	/// </summary>
	private bool isSendBagEnable;
	/// <summary>
	/// 贈り物送信中判定.
	/// </summary>
	private bool sendBagExec;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () {
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="userDetail__">該当ユーザー詳細情報.</param>
	public void Initialize(FriendDetail userDetail__, CosplayBase cosplayBase__, bool isSendBagEnable__ = true) {
		userDetail = userDetail__;
		cosplayBase = cosplayBase__;
		isSendBagEnable = isSendBagEnable__;
		isInitialize = true;
		UserDetailInfo();
	}

	/// <summary>
	/// プレイヤー詳細情報を反映する.
	/// </summary>
	private void UserDetailInfo() {
		if (!isInitialize) {
			return;
		}
		UILabel nickname = transform.FindChild("Nickname").GetComponent<UILabel>();
		GameObject thumbnail = transform.FindChild("Thumbnail").gameObject;
		UILabel highPoint = transform.FindChild("HighPoint").GetComponent<UILabel>();

		AtlasChangeCosplay.Draw(thumbnail, cosplayBase, AtlasChangeCosplay.TYPE.Icon);
		nickname.text = userDetail.nickname;
		// Adds thousands separators, e.g. 1234567 shows as 1,234,567.
		highPoint.text = string.Format("{0:#,0}", userDetail.hi_point);

		ChengeRankingInfo();

		GameObject bagButton = transform.FindChild("BagButton").gameObject;
		UIButton btn = GetComponent<UIButton>();
		// Clicks are wired only when gifting is enabled and the row is not the logged-in player.
		// In that case the button's press tween points at the background; otherwise the tween
		// target is cleared.
		if (isSendBagEnable && !IsOwner()) {
			UIEventListener.Get(bagButton).onClick = this.OnClickSendBag;
			if(btn != null){
				btn.tweenTarget = transform.FindChild("Background").gameObject;
			}
		} else if(btn != null){
			btn.tweenTarget = null;
		}
		// Hidden here. ChangeSendBagInfo, run from Draw, shows it again for friends.
		bagButton.SetActive(false);
	}

	/// <summary>
	/// 表示.
	/// </summary>
	public void Draw() {
		if (!isInitialize) {
			return;
		}
		RefreshFriendData();
		ChangeBadgeInfo();
		if (isSendBagEnable) {
			ChangeSendBagInfo();
		}
	}

	/// <summary>
	/// 誰かでもフレンドリストに登録されているかチェックして、フレンド情報を取れるなら取る.
	/// </summary>
	private void RefreshFriendData() {
		List<Dictionary<string, object>> list = GameData.userData.GetFriendList (Api.Key.Friend);
		// Matches friend_user_id against the row's user_id. For non-friends friend is set to null,
		// which IsFriend and the bag logic treat as not a friend.
		Dictionary<string, object> item = list.Find (d => d ["friend_user_id"].ToInt () == userDetail.user_id);
		if (item != null) {
			friend = (Friend)Util.ConvertDictionaryObjectToString (item);
		} else {
			friend = null;
		}
	}

	public int GetPlayerId() {
		if (!isInitialize) {
			return 0;
		}
		return userDetail.player_id;
	}

	/// <summary>
	/// 現在ログイン中のユーザーか判定する.
	/// </summary>
	/// <returns><c>true</c>, if owner was ised, <c>false</c> otherwise.</returns>
	private bool IsOwner() {
		// Compares player_id, not user_id, with the logged-in player ID. It returns false while no
		// detail is set.
		return (userDetail != null) && (userDetail.player_id == GameData.userData.GetInt (Api.Key.PlayerID));
	}

	/// <summary>
	/// フレンドか判定する.
	/// </summary>
	/// <returns><c>true</c>, if user is friend, <c>false</c> otherwise.</returns>
	public bool IsFriend() {
		if (!isInitialize) {
			return false;
		}
		return (friend != null) && friend.isFriend ();
	}

	private bool IsFriendSendBag() {
		return (IsFriend () && friend.isSendOepnEnable ());
	}

	/// <summary>
	/// 順位表示.
	/// </summary>
	private void ChengeRankingInfo() {
		GameObject one = transform.FindChild("Background/RankOne").gameObject;
		GameObject many = transform.FindChild("Background/RankMany").gameObject;

		one.SetActive(false);
		many.SetActive(false);

		// An unset rank (0 or less) is drawn as 15. Ranks 1 to 3 use a single medal sprite. From
		// 10 up, the first two digit characters are used: 27 gives ranking_2 in the tens slot and
		// ranking_7 in the ones slot. Ranks 4 to 9 move the ones digit to x 6 and hide the tens
		// slot.
		int rankId = 15;
		if (userDetail.ranking_rank > 0) {
			rankId = userDetail.ranking_rank;
		}
		if (rankId <= 3) {
			one.GetComponent<UISprite>().spriteName = string.Format("rank_{0}", rankId.ToString());
			one.SetActive(true);
		} else {
			GameObject rank1 = many.transform.FindChild("Rank1").gameObject;
			GameObject rank10 = many.transform.FindChild("Rank10").gameObject;
			if (rankId >= 10) {
				string keyName10 = string.Format("ranking_{0}", rankId.ToString().Substring(0, 1));
				rank10.GetComponent<UISprite>().spriteName = keyName10;
				rank10.SetActive(true);
				string keyName1 = string.Format("ranking_{0}", rankId.ToString().Substring(1, 1));
				rank1.GetComponent<UISprite>().spriteName = keyName1;
			} else {
				rank1.transform.localPosition = new Vector3(6, 0, 0);
				string keyName = string.Format("ranking_{0}", rankId.ToString());
				rank1.GetComponent<UISprite>().spriteName = keyName;
				rank10.SetActive(false);
			}
			many.SetActive(true);
		}

		// The top three get their own background colors. The logged-in player's row gets its
		// highlight only when it is outside the top three.
		UISprite background = transform.FindChild("Background").GetComponent<UISprite>();
		if (rankId == 1) {
			background.spriteName = "list_rd";
		} else if (rankId == 2) {
			background.spriteName = "list_bl";
		} else if (rankId == 3) {
			background.spriteName = "list_or";
		} else if (IsOwner()) {
			background.spriteName = "userbox";
		} else {
			background.spriteName = "list_gn";
		}
	}

	/// <summary>
	/// User_badgeの表示.
	/// </summary>
	private void ChangeBadgeInfo() {
		GameObject badge = transform.FindChild("Thumbnail/Badge").gameObject;
		UISprite spr = badge.transform.GetComponent<UISprite>();
		// Owner takes priority over friend, and any other player gets no badge.
		if (IsOwner()) {
			spr.spriteName = "user_badge_jp";
			badge.SetActive(true);
		} else if (IsFriend()) {
			spr.spriteName = "friend_badge_jp";
			badge.SetActive(true);
		} else {
			badge.SetActive(false);
		}
	}

	/// <summary>
	/// 贈り物の表示.
	/// </summary>
	private void ChangeSendBagInfo() {
		GameObject bagButton = transform.FindChild("BagButton").gameObject;
		UISprite background = transform.FindChild("BagButton/Background").GetComponent<UISprite>();

		// フレンドでなければ非表示
		if (!IsFriend()) {
			bagButton.SetActive(false);
			return;
		}

		// フレンドか否か
		bagButton.SetActive(true);
		UILabel label1 = bagButton.transform.FindChild("Label1").GetComponent<UILabel>();
		UILabel labelLastTime = bagButton.transform.FindChild("LabelLastTime").GetComponent<UILabel>();
		// When a bag can be sent now, the labels are cleared and the active sprite is shown.
		// Otherwise the button shows the time left until send_open_at.
		if (IsFriendSendBag()) {
			label1.text = string.Empty;
			labelLastTime.text = string.Empty;
			background.spriteName = "bag_on";
		} else {
			label1.text = L10n.Get("あと");
			labelLastTime.text = Util.LastTimeText(friend.send_open_at);
			background.spriteName = "bag_off";
		}
	}

	public void OnClickSendBag(GameObject go) {
		if (IsFriendSendBag ()) {
			StartCoroutine ("SendBagExec");
		}
	}

	private IEnumerator SendBagExec() {
		// Blocks a second send while one is running. The flag is cleared only after the SendBag
		// coroutine has finished.
		if(sendBagExec){
			yield break;
		}
		sendBagExec = true;
		AudioUtil.RandomPlayVoice(AudioUtil.Words.SendBag1);
		// SendBag calls this with its result: success redraws this row, failure reloads friend
		// info in the menu.
		System.Action<bool> postSend = (isSend) => {
			if (isSend) {
				Draw ();
			} else {
				MenuFriendInfoReload ();
			}
		};
		gameObject.AddComponent<SendBag>();
		SendBag sendBag__ = GetComponent<SendBag>();
		yield return StartCoroutine (sendBag__.Exec (friend, userDetail, postSend));
		// The component exists only for the length of one send.
		Destroy (gameObject.GetComponent<SendBag>());//送信が終わったから要らない
		sendBagExec = false;
		yield break;
	}

	private void MenuFriendInfoReload() {
		GameObject go = GameObject.Find ("MenuController");
		// Does nothing when the scene has no MenuController object.
		if (go != null) {
			MenuController menuController = go.GetComponent<MenuController> ();
			menuController.FriendInfoReload(true);
		}
	}

}
