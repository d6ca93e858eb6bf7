/*
 * Builds and refreshes a scrolling friend screen inside one UIGrid: an optional event bonus
 * banner, the player's own row, one row per friend, and search and invite rows. Reload runs
 * Initialize once to cache the panel, grid, scroll view and MenuController, then starts
 * ViewListAll. ViewListAll hides the grid, runs the four row builders in order as nested
 * coroutines, then shows and repositions the grid. The isInitialize flags let later reloads
 * refresh existing rows instead of recreating them, and Reset clears them so the next Reload
 * rebuilds. Rows are found and removed by their names, so the names set here must match those
 * lookups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フレンド情報一覧
/// </summary>
public class FriendInfo : MonoBehaviour {

    /// <summary>
    /// 自分表示用のPrefab
    /// </summary>
    public GameObject prefabUser;

    /// <summary>
    /// フレンド表示用のPrefab
    /// </summary>
    public GameObject prefabFriend;

    /// <summary>
    /// 友達紹介ボタン表示用のPrefab
    /// </summary>
    public GameObject prefabInvite;

    /// <summary>
    /// プレイヤー検索ボタン表示用のPrefab
    /// </summary>
    public GameObject prefabSearch;

    /// <summary>
    /// ダイアログを生成する親
    /// </summary>
    GameObject panelMain;

    /// <summary>
    /// ダイアログの親のScrollView
    /// </summary>
    UIScrollView scrollView;

    /// <summary>
    /// リストを並べるGrid
    /// </summary>
    UIGrid gridList;

    /// <summary>
    /// ダイアログを開いているか
    /// </summary>
    bool isDialogOpen = false;

    /// <summary>
    /// リスト生成中かどうか
    /// </summary>
    bool isMakingList = false;

    /// <summary>
    /// 自分の情報を生成したか
    /// </summary>
    bool isInitializeMine = false;

	/// <summary>
	/// フレンドの情報を生成したか
	/// </summary>
	bool isInitializeFriend = false;

	/// <summary>
	/// フレンド検索の情報を生成したか
	/// </summary>
	bool isInitializeSearch = false;

	/// <summary>
	/// 自分のリストのGameObject
	/// </summary>
	private GameObject listUser;

    /// <summary>
    /// Local position, scale and rotation given to every new row, so each row starts at the grid
    /// origin with unit scale until UIGrid repositions it.
    /// </summary>
    Vector3 pos = new Vector3(0f, 0f, 0f);
    Vector3 sca = new Vector3(1f, 1f, 1f);
    Quaternion qi = Quaternion.identity;

    /// <summary>
    /// initializeしたか
    /// </summary>
    bool isInitialized = false;

    /// <summary>
    /// メニューコントローラ
    /// </summary>
    MenuController menu;

    /// <summary>
    /// UFOキャンペーンの表示を生成したか
    /// </summary>
    bool isInitializeGalaxy = false;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {

        // Lookups are cached on the first call; later Reload calls skip them.
        if (isInitialized) return;

        // Dialogs opened from this screen use this object as their parent.
        panelMain = GameObject.Find("PanelMenu");

        gridList = transform.FindChild("Grid").GetComponent<UIGrid>();

        scrollView = GetComponent<UIScrollView>();

        menu = GameObject.Find("MenuController").GetComponent<MenuController>();

        isInitialized = true;

    }

    /// <summary>
    /// ギャラクシーフレンドボーナスの表示
    /// </summary>
    IEnumerator ViewListGalaxy()
    {

        // The banner is not kept between runs. Any earlier one is removed and, if the event still
        // applies, made again, so its point total follows the current friend count.
        if (isInitializeGalaxy)
        {
            int gridCnt = gridList.transform.childCount;
            if (gridCnt > 0)
            {
                for (int i = 0; i < gridCnt; i++)
                {
                    if (gridList.transform.GetChild(i).gameObject.name == "001_Galaxy")
                    {
                        // Unity defers Destroy to the end of the frame, so the child is still
                        // counted during this loop; break stops at the first match.
                        Destroy(gridList.transform.GetChild(i).gameObject);
                        break;
                    }
                }
            }
            isInitializeGalaxy = false;
        }

        // No banner without event data, when IsEventOpen is false, or with an empty friend list.
        if (menu.galaxyData == null) yield break;
        if (!menu.galaxyData.IsEventOpen()) yield break;

        var listFriend = GameData.userData.GetFriendList(Api.Key.Friend);

        if (listFriend.Count == 0) yield break;

        var listView = Instantiate(Resources.Load("Prefabs/Dialog/EventUfo/UfoPtPlusFriend")) as GameObject;
        listView.transform.parent = gridList.transform;
        listView.transform.localPosition = pos;
        listView.transform.localRotation = qi;
        listView.transform.localScale = sca;
        // Grid children are found by name, and the numeric prefix is assumed to set their order:
        // 001 banner, 010 self, 100 and up friends, 991 invite, 992 search.
        listView.name = "001_Galaxy";

        var labelPoint = listView.transform.FindChild("BG/LabelPlusPt").GetComponent<UILabel>();
        // The bonus is per friend: with friendPlusPoint 10 and 3 friends the formatted value is
        // +30pt.
        labelPoint.text = L10n.Format("ともだちボーナス UFOpt +{0}pt!", menu.galaxyData.friendPlusPoint * listFriend.Count);

        isInitializeGalaxy = true;

    }

    /// <summary>
    /// 自分のリストの表示
    /// </summary>
    /// <param name="listCosplayBase">キャラリストの情報</param>
    IEnumerator ViewListMine(List<Dictionary<string, string>> listCosplayBase)
    {
        // The own row is created on the first run, after Reset, or if it has been destroyed;
        // otherwise only its labels and thumbnail are refreshed below.
        if (! isInitializeMine || listUser == null)
		{

			int gridCnt = gridList.transform.childCount;
			if (gridCnt > 0)
			{
				// Destroy is deferred, so childCount and the child indices stay valid while rows
				// are deleted inside the loop.
				for (int i=0; i < gridCnt; i++)
				{
					if (gridList.transform.GetChild(i).gameObject.name == "010_Mine")
					{
						Destroy(gridList.transform.GetChild(i).gameObject);
					}
				}
			}
            listUser = Instantiate(prefabUser) as GameObject;
            listUser.transform.parent = gridList.transform;
            listUser.transform.localPosition = pos;
            listUser.transform.localRotation = qi;
            listUser.transform.localScale = sca;
			listUser.name = "010_Mine";
			isInitializeMine = true;

		}

        UILabel nickname = listUser.transform.FindChild("Nickname").GetComponent<UILabel>();
        UILabel hiPoint = listUser.transform.FindChild("HighPoint").GetComponent<UILabel>();

        nickname.text = GameData.userData.GetString(Api.Key.Nickname);
        // The #,0 format groups thousands: 1234567 becomes 1,234,567 with a comma group separator.
        hiPoint.text = string.Format("{0:#,0}", GameData.userData.GetLong(Api.Key.HiPoint));

        // The thumbnail uses the cosplay master row whose card_id equals the equipped card id;
        // List.Find gives null when none matches.
        var cb = (CosplayBase)listCosplayBase.Find(s => s["card_id"] == GameData.userData.GetString(Api.Key.EquipCardID));

        GameObject cosplayImage = listUser.transform.FindChild("Thumbnail").gameObject;

        AtlasChangeCosplay.Draw(cosplayImage, cb, AtlasChangeCosplay.TYPE.Icon);

        yield break;

    }

	/// <summary>
	/// フレンドのリストの表示
	/// </summary>
	/// <param name="listCosplayBase">キャラリストの情報</param>
	IEnumerator ViewListFriend(List<Dictionary<string, string>> listCosplayBase)
	{

		var listFriend = GameData.userData.GetFriendList(Api.Key.Friend);

		// Full build: remove every row whose name contains _Friend after its first character, then
		// make one row per friend.
		if (! isInitializeFriend)
		{
			int gridCnt = gridList.transform.childCount;
			if (gridCnt > 0)
			{
				for (int i=0; i < gridCnt; i++)
				{
					if (gridList.transform.GetChild(i).gameObject.name.IndexOf("_Friend") > 0)
					{
						Destroy(gridList.transform.GetChild(i).gameObject);
					}
				}
			}

			// Friend rows are named 100_Friend, 101_Friend and so on, in friend list order.
			var viewSort = 100;
			foreach (var record in listFriend)
			{

                var friendRecord = Util.ConvertDictionaryObjectToString(record);

				var viewFriend = Instantiate(prefabFriend) as GameObject;
				viewFriend.transform.parent = gridList.transform;
				viewFriend.transform.localPosition = pos;
				viewFriend.transform.localRotation = qi;
				viewFriend.transform.localScale = sca;
				viewFriend.name = string.Format("{0}_Friend", viewSort++);

                var friendList = viewFriend.transform.GetComponent<FriendList>();
				friendList.record = record;
				friendList.listCosplayBase = listCosplayBase;
				friendList.friend = (Friend)friendRecord;
				friendList.friendDetail = (FriendDetail)friendRecord;
				friendList.Draw();
				UIEventListener.Get(viewFriend).onClick = OnClickFriendDetail;

                // Waiting one frame per row spreads instantiation and Draw over several frames;
                // ViewListAll still waits for the whole coroutine to finish.
                yield return null;
			}

			isInitializeFriend = true;

		}
		else
		{

			// Refresh: each existing row is matched to the current list by id. A match gets the
			// new record and Friend; a row with no match is destroyed. No rows are added here, so
			// a friend not yet shown appears only after Reset forces a full build.
			int gridCnt = gridList.transform.childCount;
			if (gridCnt > 0)
			{
				for (int i=0; i < gridCnt; i++)
				{

                    var viewFriend = gridList.transform.GetChild(i).gameObject;

					if (viewFriend.gameObject.name.IndexOf("_Friend") > 0)
					{

                        var friendList = viewFriend.GetComponent<FriendList>();

						// The record's id is parsed as an int, so every record needs a numeric id.
						var friendRecordTmp = listFriend.Find(s => int.Parse(s["id"].ToString()) == friendList.friend.id);
						if (friendRecordTmp != null)
						{

                            var friendRecord = Util.ConvertDictionaryObjectToString(friendRecordTmp);
                            
							friendList.record = friendRecordTmp;
							friendList.friend = (Friend)friendRecord;
							// Draw on a row that is already drawn only refreshes the bag button
							// from the new Friend. Name, level, other labels and friendDetail keep
							// their values from the full build.
							friendList.Draw();

						}
						else
						{

							Destroy(gridList.transform.GetChild(i).gameObject);

						}

					}

				}
			}
		}

        yield break;

	}

    /// <summary>
    /// プレイヤー情報検索と友達紹介の表示
    /// </summary>
    IEnumerator ViewListSearch()
    {
        // Both rows are built once and kept until Reset.
        if (!isInitializeSearch)
        {
            var listSearch = GameData.userData.additionalStore;

            int gridCnt = gridList.transform.childCount;
            if (gridCnt > 0)
            {
                for (int i = 0; i < gridCnt; i++)
                {
                    if (gridList.transform.GetChild(i).gameObject.name == "992_Search" || gridList.transform.GetChild(i).gameObject.name == "991_Invite")
                    {
                        Destroy(gridList.transform.GetChild(i).gameObject);
                    }
                }
            }

            // The search row exists only when additionalStore holds bargain_id.
            // OnSubmitFriendSearch reads its input through the path 992_Search/InputSearch.
            if( listSearch.ContainsKey("bargain_id") )
            {
                var listSearchView = AddRow(prefabSearch, "992_Search");
                var buttonSearch = listSearchView.transform.FindChild("ButtonSearch").gameObject;
                UIEventListener.Get(buttonSearch).onClick = OnSubmitFriendSearch;
            }

            // 友達紹介ボタン
            var listInviteView = AddRow(prefabInvite, "991_Invite");
            UIEventListener.Get(listInviteView.transform.FindChild("ButtonInvite").gameObject).onClick = OnClickInvite;

            isInitializeSearch = true;

        }

        yield break;
    }

    /// <summary>
    /// A row made from the prefab under the grid, with the shared local transform and the name that orders it
    /// </summary>
    GameObject AddRow(GameObject prefab, string name)
    {
        var row = Instantiate(prefab) as GameObject;
        row.transform.parent = gridList.transform;
        row.transform.localPosition = pos;
        row.transform.localRotation = qi;
        row.transform.localScale = sca;
        row.name = name;
        return row;
    }

	/// <summary>
	/// リストの情報を変数に入れる
	/// </summary>
	IEnumerator ViewListAll()
	{

		// Prevents overlapping runs when Reload is called again before the list is finished.
		if (isMakingList) yield break;

		isMakingList = true;

		// The grid stays hidden while rows are added and removed, and is shown once after all four
		// builders finish.
		gridList.gameObject.SetActive(false);

		var listCosplayBase = GameData.masterData.GetList("cosplay_base");

        // Builders run in order banner, self, friends, search; each yield return StartCoroutine
        // waits for one builder to end before the next starts.
        yield return StartCoroutine(ViewListGalaxy());

		yield return StartCoroutine(ViewListMine(listCosplayBase));

		yield return StartCoroutine(ViewListFriend(listCosplayBase));

        yield return StartCoroutine(ViewListSearch());

        isMakingList = false;

		gridList.gameObject.SetActive(true);
		// ResetPosition and repositionNow come after reactivation so the grid lays out the final
		// set of children.
		scrollView.ResetPosition();
		gridList.repositionNow = true;

    }

    /// <summary>
    /// Playerの生成フラグをfalseにする
    /// </summary>
    public void Reset()
    {
        // The banner needs no flag here because ViewListGalaxy removes and rebuilds it on every
        // run.
        isInitializeMine = false;
        isInitializeFriend = false;
        isInitializeSearch = false;
    }

    /// <summary>
    /// リロード
    /// </summary>
    public void Reload()
    {
        Initialize();
        StartCoroutine("ViewListAll");
    }

    /// <summary>
    /// フレンドの詳細情報へ
    /// </summary>
    public void OnClickFriendDetail(GameObject go)
    {

        if (isDialogOpen) return;

		isDialogOpen = true;

        AudioPlayer.PlaySE("Select");
        var listFriend = go.transform.GetComponent<FriendList>();

        var dialog = DialogController.Open(panelMain, "FriendList/FriendInfoDetail", false);

        FriendInfoDetail dialogInfo = dialog.transform.FindChild(DialogBase.childName).GetComponent<FriendInfoDetail>();

        // The detail dialog is keyed on the tapped row's FriendDetail.player_id, not on its Friend
        // record.
        dialogInfo.playerId = listFriend.friendDetail.player_id;

        dialogInfo.Search();

		isDialogOpen = false;
    }

	/// <summary>
	/// 友達紹介へ
	/// </summary>
	public void OnClickInvite(GameObject go)
	{
		AudioPlayer.PlaySingleSE("Select");
		DialogController.Open(panelMain, "Invite/Invite", true);
	}

	/// <summary>
	/// フレンド検索の情報へ
	/// </summary>
	public void OnSubmitFriendSearch(GameObject go)
	{

        if (isDialogOpen) return;

		isDialogOpen = true;

		AudioPlayer.PlaySingleSE("Select");

		var inputBargainId = gridList.transform.FindChild("992_Search/InputSearch").gameObject;
		string bargain_id = Util.Trim(inputBargainId.GetComponent<UIInput>().value);

        int id;
        // Trimmed input made only of digits is treated as a player id: "12345" opens the detail
        // dialog for 12345. "abc12", or a number beyond int range such as 9999999999, fails
        // TryParse and goes to the search result dialog as text.
        var input_is_number = int.TryParse(bargain_id, out id);

        if (input_is_number)
        {

            #region 入力値が「整数値」の場合
            
            AudioPlayer.PlaySE("Select");

            var dialog = DialogController.Open(panelMain, "FriendList/FriendInfoDetail", true);

            FriendInfoDetail dialogComp = dialog.transform.FindChild(DialogBase.childName).GetComponent<FriendInfoDetail>();

            dialogComp.playerId = id;

            dialogComp.Search();
            
            #endregion

        }
        else
        {
            #region 入力値が「文字列」の場合（プレイヤー名、プレイヤー招待ID）

            var dialog = DialogController.Open(panelMain, "FriendList/FriendSearchResult", true);

            FriendSearchResult resultDialogComp = dialog.transform.FindChild(DialogBase.childName).GetComponent<FriendSearchResult>();

            resultDialogComp.inputValue = bargain_id;

            resultDialogComp.Search();

            #endregion
        }

		isDialogOpen = false;

	}

}
