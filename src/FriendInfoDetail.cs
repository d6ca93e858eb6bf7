/*
 * Shows a dialog with another player's profile and lets the user send that player a friend request
 * or remove them as a friend. A caller sets playerId and the two callbacks, then calls Search,
 * which runs StatusSearch to fetch the player from the server and then calls Draw to fill the
 * labels, spawn the cosplay and supporter models asynchronously, and wire either the Apply or the
 * Delete button. Apply and Delete start StatusRequest and StatusRemove, which send the change,
 * refresh the cached friend data in GameData.userData and close the dialog. The shared isExec flag
 * lets only the first of Close, Apply or Delete run. When no player record comes back, Draw hands
 * the id to a FriendSearchResult dialog and closes itself.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FriendInfoDetail : DialogBase
{
  /// <summary>
  /// Must be set before Search; it is sent as player_id and is matched against player_id in the
  /// cached friend list to choose the button.
  /// </summary>
  public int playerId;
  /// <summary>
  /// Called from Close and handed on to FriendResult after an Apply.
  /// </summary>
  public ClickReload clickReload;
  /// <summary>
  /// Only handed on to FriendResult.
  /// </summary>
  public RequesetSendFunc requesetSendFunc;
  private enum ResultStatus
  {
    Friend = 1,
    New,
    NotFound = 9,
  };

  private GameObject bg;
  private GameObject buttonClose;
  public GameObject playerObject { get; private set; }
  private GameObject buttonApply;
  private GameObject buttonDelete;
  private PlayerFactory playerFactory;
  private SupporterFactory supporterFactory;
  /// <summary>
  /// Filled slot by slot as the async supporter callbacks arrive, so entries can still be null.
  /// </summary>
  private GameObject[] supporterObjectList;

  /// <summary>
  /// Raw user dictionary from the FriendDetail response; Draw treats null as "player not found".
  /// </summary>
  public Dictionary<string, object> record = null;
  public FriendDetail friendDetail = null;
  /// <summary>
  /// Read from friend_count in the same response and shown as the first number of the "{0}/{1}"
  /// count.
  /// </summary>
  public int friendCout;
  /// <summary>
  /// Set by the first of Close, Apply or Delete so that later clicks are ignored; only
  /// StatusRequest and StatusRemove reset it.
  /// </summary>
  private bool isExec = false;

  /// <summary>
  /// Needs BG with ButtonClose, ButtonApply and ButtonDelete children, and a MenuController object
  /// carrying PlayerFactory and SupporterFactory.
  /// </summary>
  protected override void Awake()
  {
    bg = transform.FindChild ("BG").gameObject;
    buttonClose = bg.transform.FindChild ("ButtonClose").gameObject;
    buttonApply = bg.transform.FindChild ("ButtonApply").gameObject;
    buttonDelete = bg.transform.FindChild ("ButtonDelete").gameObject;

    GameObject menuController = GameObject.Find ("MenuController").gameObject;
    playerFactory = menuController.GetComponent<PlayerFactory>();
    supporterFactory = menuController.GetComponent<SupporterFactory>();
  }

  public void Search()
  {
    // The coroutine is started by name; playerId must already be set.
    StartCoroutine ("StatusSearch");
  }

  /// <summary>
  /// スクリーン描写
  /// </summary>
  private void Draw()
  {
    // 正しく取得できなかった時処理を抜ける
    if (record == null)
    {
      // Fallback: open the search-result dialog with the id as its search text, run that search,
      // then close this dialog.
      GameObject panelMenu = GameObject.Find ("PanelMenu").gameObject;
      GameObject dailog = DialogController.Open (panelMenu, "FriendList/FriendSearchResult", false);
      FriendSearchResult fsr = dailog.transform.FindChild (DialogBase.childName).GetComponent<FriendSearchResult> ();
      fsr.inputValue = this.playerId.ToString ();
      fsr.Search ();
      Close(gameObject);
      return;
    }

    friendDetail = (FriendDetail)Util.ConvertDictionaryObjectToString (record);

    // レベル
    GameObject labelLevel = bg.transform.FindChild ("RankBG/LabelLevel").gameObject;
    labelLevel.GetComponent<AtlasNumber>().number = friendDetail.level;
    // Moves the level label left for short numbers: level 7 goes to x -25, level 42 to x -12.5,
    // and 100 or more keeps its current position.
    if (friendDetail.level < 10) {
      labelLevel.transform.localPosition = new Vector3(-25, 0 , 0);
    } else if (friendDetail.level < 100) {
      labelLevel.transform.localPosition = new Vector3(-12.5f, 0, 0);
    }

    // ニックネーム
    UILabel nickname = bg.transform.FindChild ("Nickname").GetComponent<UILabel> ();
    nickname.text = friendDetail.nickname;

    // 人数
    UILabel friend = bg.transform.FindChild ("FriendInfo").GetComponent<UILabel> ();
    friend.text = L10n.Format ("{0}/{1}人", friendCout, GameData.userData.GetFriendMax());

    // 最終ログイン日時
    UILabel lastLogin = bg.transform.FindChild ("LastLogin").GetComponent<UILabel> ();
    lastLogin.text = Util.LastLoginText (friendDetail.last_login_date);

    // ハイスコア
    UILabel high = bg.transform.FindChild ("HighScore/HighPoint").GetComponent<UILabel> ();
    high.text = string.Format ("{0:#,0}", friendDetail.hi_point);

    // リーグ情報
    GameObject league = bg.transform.FindChild ("League").gameObject;
    GameObject logo = bg.transform.FindChild ("Class").gameObject;
    GameObject leagueName = bg.transform.FindChild ("ClassName").gameObject;
    // League widgets appear only when the league flag is set and league_base has an id equal to
    // friendDetail.league, both compared as strings.
    if (GameData.userData.GetBool (Api.Key.IsUserLeague)) {
      // リーグマスタ検索
      LeagueBase lb = (LeagueBase)GameData.masterData.GetList ("league_base").Find (input => {
        return input["id"].ToString() == this.friendDetail.league.ToString();
      });
      if (lb != null) {
        league.SetActive (true);
        logo.SetActive (true);
        leagueName.SetActive (true);
        logo.GetComponent<UISprite> ().spriteName = lb.IcoName;
        leagueName.GetComponent<UILabel> ().text = lb.name;
      }
    } else {
      league.SetActive (false);
      logo.SetActive (false);
      leagueName.SetActive (false);
    }

    // コスプレ情報
    this.SetCosplay();
    // サポーター情報
    this.SetSupporter();

    // フレンドリストから自分が含まれているか検索
    List<Dictionary<string, object>> friends = GameData.userData.GetFriendList (Api.Key.Friend);
    Dictionary<string, object> friend_info = friends.Find (input => input["player_id"].ToString() == this.playerId.ToString());
    if (friend_info != null) {
      // フレンド解除ボタン表示
      this.buttonDelete.SetActive (true);
      UIEventListener.Get (buttonDelete).onClick = Delete;
    } else {
      // フレンド申請ボタン表示
      this.buttonApply.SetActive (true);
      UIEventListener.Get (buttonApply).onClick = Apply;
    }

    UIEventListener.Get (buttonClose).onClick = Close;
    // BG is activated last, so the dialog becomes visible after every field is filled.
    bg.SetActive (true);
  }

  /// <summary>
  /// コスプレ情報の設定
  /// </summary>
  private void SetCosplay()
  {
    // コスプレID
    int cosplayID = this.friendDetail.equip_card_id;

    // The callback replaces any earlier model, puts its sprite on layer 17, parents it to BG at
    // (80, -120) with scale 27; the empty error callback leaves no model.
    this.playerFactory.CreateMenuAsync (cosplayID, (GameObject prefabs) => {
      if (playerObject != null) {
        Destroy (playerObject);
      }
      this.playerObject = prefabs;
      GameObject image = this.playerObject.transform.FindChild ("SpriteBase/Sprite").gameObject;
      image.layer = 17;
      this.playerObject.transform.parent = bg.transform;
      this.playerObject.transform.localPosition = new Vector3 (80, -120, 0);
      this.playerObject.transform.localScale = new Vector3 (27, 27, 0);
    }, (string errorMessage) => {
    });

    // The master row is found by parsing card_id to int and comparing it with the equipped card
    // id.
    CosplayBase cosplayBase = (CosplayBase)GameData.masterData.GetList ("cosplay_base").Find (
        s => int.Parse(s["card_id"]) == cosplayID);

    UILabel level = bg.transform.FindChild ("LabelCharaLevel").GetComponent<UILabel>();
    UILabel cosplayName = bg.transform.FindChild ("LabelCharaName").GetComponent<UILabel>();
    UISprite rank = bg.transform.FindChild ("RareBadge").GetComponent<UISprite>();

    level.text = L10n.Format ("Lv.{0}", friendDetail.equip_card_lv);
    cosplayName.text = cosplayBase.name;
    rank.spriteName = string.Format ("rare_{0}star", cosplayBase.rare);
  }

  private void SetSupporter()
  {
    // サポーターID
    int supporterID = this.friendDetail.equip_character_id;

    // Models from an earlier draw are destroyed before new ones are spawned.
    if (this.supporterObjectList != null) {
      if (this.supporterObjectList.Length > 0) {
        for (int i = 0; i < this.supporterObjectList.Length; i++) {
          Destroy (this.supporterObjectList [i]);
          this.supporterObjectList [i] = null;
        }
      }
    }

    UILabel level = bg.transform.FindChild ("LabelOtomoLevel").GetComponent<UILabel>();
    UILabel supporterName = bg.transform.FindChild ("LabelOtomoName").GetComponent<UILabel>();

    // An id of zero or less means no supporter: both labels are cleared and no models are created.
    if (supporterID <= 0) {
      level.text = string.Empty;
      supporterName.text = string.Empty;
      return;
    }

    SupporterBase sb = (SupporterBase)GameData.masterData.GetList ("supporter_base").Find (
      s => int.Parse(s["character_id"]) == supporterID);
    int[] supporterIDs = sb.SupporterIdList();

    System.Array.Reverse(supporterIDs);

    // x = startPoint + pitch * i; one model sits at -90, two at -100 and -30, three at -120, -65
    // and -10.
    int startPoint = -90;
    int pitch = 70;
    if (supporterIDs.Length > 1) {
      startPoint = -100;
    }
    if (supporterIDs.Length > 2) {
      startPoint = -120;
      pitch = 55;
    }
    this.supporterObjectList = new GameObject[supporterIDs.Length];
    for (int i = 0; i < supporterIDs.Length; i++) {
      int id = supporterIDs [i];
      int positionX = startPoint + pitch * i;
      // Per-iteration copies make each async callback write its own slot and use its own x
      // position.
      int index = i;
      this.supporterFactory.CreateMenuAsync (id, (GameObject prefabs) => {
        prefabs.layer = 17;
        prefabs.transform.parent = bg.transform;
        prefabs.transform.localScale = new Vector3 (27, 27, 0);
        prefabs.transform.localPosition = new Vector3 (positionX, -90, 0);
        this.supporterObjectList [index] = prefabs;
      }, (string errorMessage) => {
      });
    }
    level.text = L10n.Format ("Lv.{0}", friendDetail.equip_character_lv);
    supporterName.text = sb.imgCharaNameAll;
  }

  /// <summary>
  /// オブジェクトの無効化
  /// </summary>
  private void SetDisabled()
  {
    // Models are deactivated here rather than destroyed.
    if (this.playerObject != null) {
      this.playerObject.SetActive (false);
    }

    if (this.supporterObjectList != null) {
      if (this.supporterObjectList.Length > 0) {
        foreach (GameObject o in this.supporterObjectList) {
          if (o != null) {
            o.SetActive (false);
          }
        }
        // The list reference is dropped only when it held at least one slot.
        this.supporterObjectList = null;
      }
    }
  }

  /// <summary>
  /// 閉じる
  /// </summary>
  /// <param name="go">Go.</param>
  public override void Close (GameObject go)
  {
    // Runs the reload callback before the base close; ignored once isExec is set.
    if (!isExec) {
      isExec = true;
      if (clickReload != null) {
        clickReload ();
      }
      SetDisabled ();
      AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);
      base.Close(go);
    }
  }

  /// <summary>
  /// 申請をする
  /// </summary>
  /// <param name="go">Go.</param>
  public void Apply(GameObject go)
  {
    if (!isExec) {
      isExec = true;

      // Hides the models at once while the request runs.
      SetDisabled ();
      AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.FriendApply);
      StartCoroutine("StatusRequest");
    }
  }

  /// <summary>
  /// 解除をおこなう
  /// </summary>
  /// <param name="go">Go.</param>
  public void Delete(GameObject go)
  {
    if (!isExec) {
      isExec = true;

      AudioPlayer.PlaySE("Select");
      // Removal goes through StatusRemove; the models stay visible until it finishes.
      StartCoroutine("StatusRemove");
    }
  }

  /// <summary>
  /// プレイヤー情報の取得
  /// </summary>
  /// <returns>The status.</returns>
  private IEnumerator StatusSearch()
  {
    // Error dialogs from the API are turned off; an ApiFailed error still falls through so the
    // result can be read, and any other error ends the coroutine without drawing.
    Dictionary<string, string> dataSet = new Dictionary<string, string>();
    dataSet["player_id"] = playerId.ToString();

    RequestController req = RequestController.Create(Api.RequestApi.FriendDetail, dataSet);
    req.errorDialogParent = this.gameObject;
    req.openErrorDialogApi = false;
    yield return StartCoroutine(req.SendRequest());

    if (req.error)
    {
      if (req.errorType == RequestError.Type.ApiFailed)
      {
      } else
      {
        yield break;
      }
    }

    // 先に現在の人数を更新しないと表示位置がずれるので、先に処理をする
    // NotFoundでなければ処理を実行
    if (req.apiResult ["user"] != null)
    {
      this.record = req.apiResult ["user"] as Dictionary<string, object>;
      this.friendCout = int.Parse (req.apiResult ["friend_count"].ToString());
    }

    // フレンドボード描写
    this.Draw();
  }

  /// <summary>
  /// 承認処理
  /// </summary>
  /// <returns>The request.</returns>
  private IEnumerator StatusRequest()
  {
    Dictionary<string, object> dataSet = new Dictionary<string, object>();
    List<object> user_ids = new List<object>();
    // Requests use the server-side user_id from the fetched detail, not playerId.
    user_ids.Add (this.friendDetail.user_id);
    dataSet["user_ids"] = user_ids;

    RequestController req = RequestController.Create(Api.RequestApi.FriendRequest, dataSet);
    req.errorDialogParent = this.gameObject;
    yield return StartCoroutine (req.SendRequest ());

    if (req.error)
    {
      // Any error sends the game back to the Title scene.
      SceneLoader.LoadLevel("Title");
      yield break;
    }

    // 結果ダイアログの表示
    GameObject panelMenu = GameObject.Find ("PanelMenu").gameObject;
    GameObject dailog = DialogController.Open (panelMenu, "FriendList/Result", false);
    FriendResult fr = dailog.transform.FindChild (DialogBase.childName).GetComponent<FriendResult> ();
    fr.ResultStatusKey = FriendResult.ResultStatus.Apply;
    fr.clickReload = this.clickReload;
    fr.requesetSendFunc = this.requesetSendFunc;

    // user_details is optional; without it FriendResult keeps its empty list.
    if (req.apiResult.ContainsKey ("user_details")) {
      fr.resultDetails = req.apiResult ["user_details"] as List<object>;
    }

    // フレンド情報の再取得と、ホームフレンドの再描写
    req = RequestController.Create(Api.RequestApi.FriendInquiry);
    req.errorDialogParent = this.gameObject;
    yield return StartCoroutine (req.SendRequest ());

    if (req.error)
    {
      SceneLoader.LoadLevel("Title");
      yield break;
    }

    GameData.userData.SetFriendInfo (req.apiResult);

    MenuController mc = GameObject.Find ("MenuController").GetComponent<MenuController>();
    mc.FriendInfoReload (true);

    fr.Draw ();
    // Closes through the base class, so this class's Close, with its reload callback and voice, is
    // skipped here; FriendResult calls the callbacks when it closes.
    isExec = false;
    base.Close (gameObject);

    yield return 0;
  }

  /// <summary>
  /// 削除の為処理
  /// </summary>
  /// <returns>The remove.</returns>
  private IEnumerator StatusRemove()
  {
    Dictionary<string, object> dataSet = new Dictionary<string, object>();
    // Removal is a FriendUpdate request with type "remove" and a list holding this player's
    // user_id.
    dataSet["type"] = "remove";

    List<object> user_ids = new List<object>();
    user_ids.Add (this.friendDetail.user_id);
    dataSet["user_ids"] = user_ids;

    RequestController req = RequestController.Create(Api.RequestApi.FriendUpdate, dataSet);
    req.errorDialogParent = this.gameObject;
    yield return StartCoroutine (req.SendRequest ());

    // フレンド情報の再取得と、ホームフレンドの再描写
    req = RequestController.Create(Api.RequestApi.FriendInquiry);
    req.errorDialogParent = this.gameObject;
    yield return StartCoroutine (req.SendRequest ());

    if (req.error)
    {
      SceneLoader.LoadLevel("Title");
      yield break;
    }

    GameData.userData.SetFriendInfo (req.apiResult);

    MenuController mc = GameObject.Find ("MenuController").GetComponent<MenuController>();
    mc.FriendInfoReload(true);

    // isExec is cleared first so that Close passes its guard and runs the reload callback and the
    // close voice.
    isExec = false;
    this.SetDisabled ();
    Close (gameObject);
    yield return 0;
  }
}
