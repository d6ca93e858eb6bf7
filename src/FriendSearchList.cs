/*
 * Draws one row of the friend search results. The parent fills the public fields and calls Draw,
 * which fills the nickname, last login, cosplay icon and high score. Clicking ButtonRegist hides
 * the parent's scroll view and opens FriendInfoDetail for this player, passing on both callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSearchList : MonoBehaviour {
  public Dictionary<string, object> record = null;
  public List<Dictionary<string, string>> listCosplayBase = null;
  public Friend friend = null;
  public FriendDetail friendDetail = null;
  public bool isFriend;
  public GameObject dialogParent;
  public ClickscrollView clickscrollView;
  public ClickReload clickReload;
  public RequesetSendFunc requesetSendFunc;
  // プレイヤー情報
  private CosplayBase friendCb = null;

  private UILabel friendNickname = null;
  private UILabel friendLastLogin = null;
  private GameObject friendThumbnail = null;
  private GameObject friendSendBag = null;
  private UISprite friendSendBagBG = null;
  private GameObject friendRankBG = null;
  private GameObject friendRank = null;
  private UILabel friendHighScore = null;

  public void Draw () {
    // GameObjectの設定
    this.friendNickname = this.gameObject.transform.FindChild ("Nickname").GetComponent<UILabel>();
    this.friendLastLogin = this.gameObject.transform.FindChild ("LastLogin").GetComponent<UILabel> ();
    this.friendThumbnail = this.gameObject.transform.FindChild ("Thumbnail").gameObject;
    // Matches card_id as a string against equip_card_id converted to a string.
    this.friendCb = (CosplayBase) listCosplayBase.Find (s => s["card_id"]==friendDetail.equip_card_id.ToString());

    // 文字列の描写
    this.friendNickname.text = friendDetail.nickname;
    this.friendLastLogin.text = Util.LastLoginText (friendDetail.last_login_date);
    AtlasChangeCosplay.Draw (friendThumbnail, friendCb, AtlasChangeCosplay.TYPE.Icon);

    // スコア
    this.friendHighScore = this.gameObject.transform.FindChild ("HighPoint").GetComponent<UILabel>();
    this.friendHighScore.text = string.Format ("{0:#,0}", friendDetail.hi_point);

    // イベントハンドラの指定
    GameObject buttonRegist = this.transform.FindChild ("ButtonRegist").gameObject;
    UIEventListener.Get (buttonRegist).onClick = OnClickDetail;
  }

  // 申請する前はプレイヤー情報
  public void OnClickDetail(GameObject go)
  {
    // The scroll view is hidden while the detail dialog is open; a later Reload redraw shows it
    // again.
    if (clickscrollView != null) {
      clickscrollView(false);
    }
    AudioPlayer.PlaySE ("Select");
    GameObject dailog = DialogController.Open (dialogParent, "FriendList/FriendInfoDetail", false);
    FriendInfoDetail fid = dailog.transform.FindChild (DialogBase.childName).GetComponent<FriendInfoDetail> ();
    // Id and callbacks must be set before Search starts the fetch.
    fid.playerId = friendDetail.player_id;
    fid.clickReload = clickReload;
    fid.requesetSendFunc = requesetSendFunc;
    fid.Search ();
  }
}
