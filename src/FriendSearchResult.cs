/*
 * Searches users by the text in inputValue and lists those the user can send a friend request to.
 * Search runs StatusSearch, which asks for up to 15 users, stores them in listUsers and calls
 * Draw. Draw skips anyone already in the cached friend, sent or received lists and builds one
 * FriendSearchList row per remaining user, wiring Reload, ClickscrollView and RequestSend into
 * each row. If no row is built, a not-found panel with the user's own ID replaces the scroll view.
 * Reload destroys the rows and redraws from the same listUsers against the current cached lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendSearchResult : DialogBase {

  public GameObject listFriendBase;
  public string inputValue;
  private GameObject bg;
  private GameObject buttonClose;
  private GameObject scrollView;

  /// <summary>
  /// Makes the search voice play only on the first draw that has rows.
  /// </summary>
  private bool isFirstView;

  /// <summary>
  /// Stays empty unless the response holds "users", in which case Draw shows the not-found panel.
  /// </summary>
  private List<Dictionary<string, object>> listUsers = new List<Dictionary<string, object>>();

  // Use this for initialization
  protected override void Awake () {
    bg = transform.FindChild ("BG").gameObject;
    buttonClose = bg.transform.FindChild ("ButtonClose").gameObject;
    scrollView = this.transform.FindChild ("BG/ScrollView").gameObject;
    this.isFirstView = false;
  }
	
	private void Draw () {
    // スクロール有無のフラグ
    bool scroll = false;
    // グリッドメニューを取得
    GameObject listObject = this.transform.FindChild ("BG/ScrollView/GridList").gameObject;
    if (listUsers.Count > 0) {
      int count = 0;
      Vector3 baseV3 = new Vector3 (0, 0, 0);
      Vector3 VectorScale = new Vector3 (1, 1, 1);
      Quaternion baseQ = Quaternion.identity;

      // キャラクターリストを取得
      List<Dictionary<string, string>> listCosplayBase = GameData.masterData.GetList ("cosplay_base");

      // フレンドリストを取得
      List<Dictionary<string, object>> listFriend = GameData.userData.GetFriendList (Api.Key.Friend);

      // フレンド申請中のリストを取得
      List<Dictionary<string, object>> listSend = GameData.userData.GetFriendList (Api.Key.Send);

      // フレンド申請されているリストを取得
      List<Dictionary<string, object>> listReceive = GameData.userData.GetFriendList (Api.Key.Receive);

      // データを取得してリストにする
      foreach (Dictionary<string, object> record in this.listUsers) {

        // フレンドリストに含まれているか
        Dictionary<string, object> findFriends;
        // The user_id of a search result is compared as a string with friend_user_id in each
        // cached list.
        findFriends = listFriend.Find(d => d["friend_user_id"].ToString() == record["user_id"].ToString());
        if (findFriends != null) {
          // フレンドのユーザは表示をしない
          continue;
        }

        // フレンド申請中のリストをチェック
        findFriends = listSend.Find (d => d["friend_user_id"].ToString() == record["user_id"].ToString());
        if (findFriends != null) {
          // フレンド申請中のユーザは表示をしない
          continue;
        }

        // フレンド申請されているリストをチェック
        findFriends = listReceive.Find (d => d["friend_user_id"].ToString() == record["user_id"].ToString());
        if (findFriends != null) {
          // フレンド申請中のユーザは表示をしない
          continue;
        }

        // 表示の追加
        GameObject addFriend = (GameObject)Object.Instantiate (listFriendBase);
        addFriend.transform.parent = listObject.transform;
        addFriend.transform.localPosition = baseV3;
        addFriend.transform.localRotation = baseQ;
        addFriend.transform.localScale = VectorScale;
        FriendSearchList fsl = addFriend.GetComponent<FriendSearchList> ();
        fsl.record = record;
        fsl.listCosplayBase = listCosplayBase;
        fsl.friend = null;
        fsl.friendDetail = (FriendDetail) Util.ConvertDictionaryObjectToString (record);
        fsl.isFriend = false;
        fsl.clickReload = Reload;
        fsl.clickscrollView = ClickscrollView;
        // The grandparent of this dialog's transform is used, so the detail dialog opens beside
        // this dialog rather than inside it.
        fsl.dialogParent = this.transform.parent.gameObject.transform.parent.gameObject;
        fsl.requesetSendFunc = RequestSend;
        fsl.Draw ();

        count++;
      }
      // Asks UIGrid to lay out the new rows.
      listObject.transform.GetComponent<UIGrid> ().repositionNow = true;

      // Rows exist only if at least one user survived the filters; when all are filtered out, the
      // not-found panel is shown.
      if (count > 0) {
        scroll = true;
      }
    }

    UIEventListener.Get (buttonClose).onClick = Close;

    // フレンド申請できる相手がみつからなかった時
    if (!scroll) {
      AudioPlayer.PlaySE ("Error");

      // エラーメッセージ
      GameObject notFound = this.transform.FindChild ("BG/NotFoundBG").gameObject;
      notFound.transform.FindChild ("Label1").GetComponent<UILabel> ().text = L10n.Get ("ともだち申請できる相手がみつかりません\n\nともだちは、おなまえ(完全一致)\nまたはプレイヤーIDで\nさがすことができます");
      notFound.transform.FindChild ("Label2").GetComponent<UILabel> ().text = L10n.Get ("あなたのプレイヤーID");
      notFound.SetActive (true);

      // スクロールの部分を非表示にする
      scrollView.SetActive(false);
    } else {
      if (!isFirstView) {
        AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.FriendSearchResult);
        isFirstView = true;
      }
      this.ClickscrollView(true);
    }
	}

  /// <summary>
  /// 閉じる
  /// </summary>
  private void Close() {
    AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);
    this.Close(this.gameObject);
  }

  /// <summary>
  /// Given to each row as clickReload, so closing a detail dialog rebuilds the list and drops users
  /// who were just requested.
  /// </summary>
  public void Reload()
  {
    // グリッドメニューを取得
    GameObject listObject = this.transform.FindChild ("BG/ScrollView/GridList").gameObject;
    // The child count is read once, before any destroy call.
    int count = listObject.transform.childCount;

    if (count > 0) {
      for (int i = 0; i < count; i++) {
        Destroy (listObject.transform.GetChild (i).gameObject);
      }
    }

    // フレンドボード描写
    this.Draw();
  }

  /// <summary>
  /// Given to rows as requesetSendFunc; a true value from FriendResult closes this dialog as well.
  /// </summary>
  public void RequestSend(bool flg)
  {
    if (flg) {
      base.Close(gameObject);
    }
  }

  /// <summary>
  /// スクロールビューの表示の切り替え
  /// </summary>
  /// <param name="flg">If set to <c>true</c> flg.</param>
  public void ClickscrollView(bool flg)
  {
    this.scrollView.SetActive (flg);
  }
  public override void Close(GameObject go)
  {
    AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);
    base.Close(go);
  }

  public void Search()
  {
    this.StartCoroutine ("StatusSearch");
  }

  /// <summary>
  /// ユーザの検索
  /// </summary>
  /// <returns>The status.</returns>
  private IEnumerator StatusSearch()
  {
    // 検索条件を送信
    Dictionary<string, string> dataSet = new Dictionary<string, string>();
    dataSet["type"] = "nickname";
    dataSet["param"] = inputValue;
    // The limit is sent as a string.
    dataSet["limit"] = "15";

    RequestController req = RequestController.Create(Api.RequestApi.FriendSearch, dataSet);
    req.errorDialogParent = this.gameObject;
    yield return StartCoroutine(req.SendRequest());

    if (req.error)
    {
      // Any error sends the game back to the Title scene.
      SceneLoader.LoadLevel("Title");
      yield break;
    }

    if (req.apiResult.ContainsKey ("users")) {
      this.listUsers = Util.ConvertListObjectToDictionary (req.apiResult ["users"] as List<object>);
    }

    // フレンドボード描写
    this.Draw();
  }
}
