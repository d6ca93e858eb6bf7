/*
 * Inbox tab that lists presents and claims them one at a time. Drow clears the grid and adds one
 * PresentList row per GameData.presentData entry, giving each row its index and the callbacks. A
 * row tap reaches OnClickReceiveOne, which stores the target and starts ReceivePresent. That
 * coroutine sends a GetPresent request. On failure it handles two failure codes. On success it
 * merges the server's values into the local user data, drops the present, moves the scroll view,
 * redraws, and refreshes the menu. isPresentExec blocks new claims, closing and switching to the
 * friend tab while a claim is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using static Api;

public class InBoxPresent : InBoxBase
{
	public GameObject presentListPrefab;
	private GameObject grid;
	private List<string> list;
	private Dictionary<string, string> present_data;

	private bool isPresentExec = false;

	/// <summary>
	/// Set by OnClickReceiveOne and read by ReceivePresent; both describe the one claim in
	/// progress.
	/// </summary>
	private int presentId;
	PresentData.Present targetData;

	protected override void Awake(){

		// ◆友達申請ボタンのUIEventListener
		GameObject buttonFriendRequest = gameObject.transform.FindChild ("BG/InnerBG/ButtonFriend").gameObject;
		UIEventListener.Get (buttonFriendRequest).onClick = FriendReceive;

		//NOTEの説明文
		UILabel note = transform.FindChild ("BG/InnerBG/Label").GetComponent<UILabel> ();
		note.text = L10n.Get ("※届いてから７日か５０通を超えると古いものから順に削除されるゾ");
	}

	//Use this for initialization
	protected override void Start () {
		base.Start();
		grid = gameObject.transform.FindChild("BG/InnerBG/ScrollView/GridList").gameObject;

		//◆バッジを更新
		UpDateFeed ();

		this.Drow ();
	}

	public void Drow(){

		//Present内部のcloneを削除
		if (grid.transform.childCount > 0) {
			// Called only when old rows exist to be cleared.
			Util.UnloadUnusedAssets();

		}
		// Destroy takes effect at the end of the frame, so indexing children in this loop stays
		// valid.
		for (int j = 0; j < grid.transform.childCount; j++) {
			GameObject.Destroy (grid.transform.GetChild (j).gameObject);
		}

		// プレゼントのリストを引き出してくる
		for (int i = 0; i < GameData.presentData.Length; i++) {
			PresentData.Present data = GameData.presentData.GetData (i);

			/// プレゼントのリストのprefabを取ってきて、GridListの子供に入れる
			GameObject presentList = Instantiate (presentListPrefab) as GameObject;
			presentList.transform.parent = grid.transform; 
			presentList.transform.localScale = new Vector3(1f,1f,1f);
			// Rows are spaced 100 units apart, e.g. the third row (i = 2) sits at y = -200.
			presentList.transform.localPosition = new Vector3(0, 0+ (-100)*i, 0);

			PresentList controller = presentList.GetComponent<PresentList>();
			controller.parentObj = gameObject;
			controller.itemId = data.item_id;
			controller.itemNum = data.item_num;
			controller.message = data.mes;
			// The index into presentData that comes back to OnClickReceiveOne as _n.
			controller.itemNo = i;
			controller.onClickReceiveOne = OnClickReceiveOne;
			controller.onClickSetScrollView = SetScrollView;
			controller.Draw();
		}
		/// ScrollViewの位置を補正
		gameObject.transform.FindChild ("BG/InnerBG/ScrollView").GetComponent<UIScrollView>().MoveRelative(new Vector3(0, 0, 0));

		///プレゼントの数を再計算して表示する
		UpdateFeedPresent ();

	}

	public void OnClickReceiveOne(int _n)
	{
		if (isPresentExec) return;
		isPresentExec = true;
		AudioPlayer.PlaySE ("Select");

		// 受取らせるプレゼントのデータを取ってきて保持しておく
		targetData = GameData.presentData.GetData (_n);
		// The id is read through its string form into an int.
		presentId = int.Parse (targetData.id.ToString());

		// Only a positive id starts the request.
		if (presentId > 0) {
			StartCoroutine("ReceivePresent");
		}
	}


	private IEnumerator ReceivePresent()
	{
		Dictionary<string, string> dataSet = new Dictionary<string, string>();
		dataSet.Add("present_id", presentId.ToString());
		MenuController controller = GameObject.Find("MenuController").GetComponent<MenuController>();

		RequestController req = RequestController.Create(RequestApi.GetPresent, dataSet);
		req.errorDialogParent = GameObject.Find ("PanelMenu"); //エラー時にPanelMenuにエラーダイアログを打つ
		req.openErrorDialogHttp = false;//HTTPレスポンスエラー時にはエラー表示をしない
		req.openErrorDialogApi = false;//APIレスポンスエラー時にはエラー表示をしない
		yield return  StartCoroutine(req.SendRequest());

		//◆受信エラーが出た場合は、そのステータスに合わせて動作を追加する
		if(req.error){
			// The guard is cleared before the failure is handled, so the list stays usable.
			isPresentExec = false;

			// The error code is read as an int and cast to FailedCode; codes not listed here do
			// nothing.
			switch ((Api.FailedCode)req.errorCode.ToInt ()) {
			case FailedCode.PresentNotFound:
				//データ重複したときPresentがなかったらDropしておく
				GameData.presentData.DropPresent (presentId);
				// Redrawing removes the dropped present's row.
				this.Drow ();
				if(controller){
					controller.SetPresentFeed ();
				}
				break;
			case FailedCode.PresentTensionDaliyLimit:
				GameObject dialog = DialogController.Open(gameObject, "InBox/PresentTensionDailyLimit", false);
				PresentTensionDailyLimit ptdlController = dialog.transform.FindChild(DialogBase.childName).GetComponent<PresentTensionDailyLimit>();
				// Lets the limit dialog hide and show the grid.
				ptdlController.onClickSetScrollView = SetScrollView;
				ptdlController.Draw();
				break;
			}
			yield break;
		}else{
			//受信終わったらPresentを受け取る
			Dictionary<string, System.Object> result = req.apiResult;

			//◆アダルトデータ受信
			if(targetData.item_id>300000){
				//プレゼントのデータから対象ID取得
				List<Dictionary<string, System.Object>> list = GameData.userData.GetList( Key.AdultCharacter );
				// These two ids form the key used to find the entry both in the local list and in
				// the server result.
				int adultId = ItemType.convertItemIdFromKind (targetData.item_id, (int)ItemType.Kind.Adult);
				int adultSubId = ItemType.convertAdultSubIdFromItemId (targetData.item_id);

				// FirstOrDefault gives null when the user has no entry yet.
				Dictionary<string, System.Object> targetAdult =  list.FirstOrDefault(d => d["adult_id"].ToInt() == adultId && d["item_id"].ToInt() == adultSubId);

				Dictionary<string, System.Object> giftAdult = new Dictionary<string, System.Object>();
				List<object> apiListAdult = result[Api.Key.AdultCharacter] as List<object>;
				// The last server entry matching both ids becomes the source of the new values.
				foreach (Dictionary<string, System.Object> adult in apiListAdult)
				{
					if(adult["adult_id"].ToInt() == adultId && adult["item_id"].ToInt() == adultSubId){
						giftAdult = adult;
					}
				}

				// A new entry starts from the default adult record and takes all four fields from
				// the server. An existing entry only has lv and num replaced.
				if (targetAdult == null) {
					targetAdult = UserAdultData.GetDefaultAdultCharacterData();
					targetAdult["adult_id"] = giftAdult["adult_id"];
					targetAdult["item_id"] = giftAdult["item_id"];
					targetAdult["lv"] = giftAdult["lv"];
					targetAdult["num"] = giftAdult["num"];
				} else {
					// A new dictionary is built from the existing entry, and SetListValue receives
					// that copy keyed by adult_id and item_id.
					targetAdult = new Dictionary<string, System.Object>(targetAdult);
					targetAdult["lv"] = giftAdult["lv"];
					targetAdult["num"] = giftAdult["num"];
				}
				GameData.userData.SetListValue( Key.AdultCharacter, targetAdult, "adult_id", "item_id");

			//◆カードデータ受信
			}else if(targetData.item_id>100000){
				//プレゼントのデータから対象カードデータ取得
				List<Dictionary<string, System.Object>> list = GameData.userData.GetList( Key.Card );
				// The card id is item_id minus 100000, e.g. 100042 gives "42", and it is compared
				// as a string.
				Dictionary<string, System.Object> targetCard =  list.FirstOrDefault(d => d["id"].ToString() == (targetData.item_id - 100000).ToString()  );

				Dictionary<string, System.Object> giftCard = new Dictionary<string, System.Object>();
				List<object> apiListCard = result["card"] as List<object>;
				foreach (Dictionary<string, System.Object> card in apiListCard)
				{
					if(card["id"].ToString() == (targetData.item_id - 100000).ToString() ){
						giftCard = card;
					}
				}

				if (targetCard == null) {
					// A new card entry stores id, lv and num as strings.
					targetCard = new Dictionary<string, System.Object>(3);
					targetCard.Add("id", giftCard["id"].ToString());
					targetCard.Add("lv", giftCard["lv"].ToString());
					targetCard.Add("num", giftCard["num"].ToString());
				} else {
					targetCard = new Dictionary<string, System.Object>(targetCard);
					targetCard["lv"] = giftCard["lv"].ToString();
					targetCard["num"] = giftCard["num"].ToString();
				}
				GameData.userData.SetListValue( Key.Card, targetCard, "id" );
				//装備カードを抽出していたら、そのレベルも変わるので変更
				if(targetCard["id"].ToString() == GameData.userData.GetString(Key.EquipCardID)){
					//最終アバター・カード情報を更新する
					GameData.userData.Set(Key.EquipCardLevel, targetCard["lv"]);
				}
			//◆gvしか設定されていないとき
			}else{

				// Other ids are cast to PresentTypeId. A value not listed changes no user data,
				// but the present is still dropped below.
				switch((PresentData.PresentTypeId)targetData.item_id){
				case PresentData.PresentTypeId.GOLD_GIVE:
					//GOLD GIVE
					GameData.userData.Set(Api.Key.CoinGive, result["coin_give"]);
					GameData.userData.Set(Api.Key.CoinSum, result["coin_sum"]);
					break;
				case PresentData.PresentTypeId.GOLD_BUY:
					//GOLD BUY
					GameData.userData.Set(Api.Key.CoinPurchase, result["coin_purchase"]);
					GameData.userData.Set(Api.Key.CoinSum, result["coin_sum"]);
					break;
				case PresentData.PresentTypeId.ITEM_DASH:
				case PresentData.PresentTypeId.ITEM_SHELD:
					//ITEM
					List<Dictionary<string, System.Object>> list = GameData.userData.GetList( Key.Item );
					Dictionary<string, System.Object> targetItem =  list.FirstOrDefault(d => d["id"].ToString() == targetData.item_id.ToString() );

					Dictionary<string, System.Object> giftItem = new Dictionary<string, System.Object>();
					List<object> apiList = result["item"] as List<object>;
					foreach (Dictionary<string, System.Object> item in apiList)
					{
						if(item["id"].ToString() == targetData.item_id.ToString() ){
							giftItem = item;
						}
					}

					if (targetItem == null) {
						targetItem = new Dictionary<string, System.Object>();
						targetItem.Add("id", giftItem["id"].ToString());
						// A new item entry starts at level 1; for an existing entry only num is
						// replaced.
						targetItem.Add("lv", 1);
						targetItem.Add("num", giftItem["num"].ToString());
					} else {
						targetItem = new Dictionary<string, System.Object>(targetItem);
						targetItem["num"] = giftItem["num"].ToString();
					}
					GameData.userData.SetListValue( Key.Item, targetItem, "id" );
					break;
                case PresentData.PresentTypeId.TENSION:
                    // 緊張度データ(時間限定)プレゼント
                    BargainStatus.UpdateBargainStatusFromApiResult(req.apiResult);
                    break;
				case PresentData.PresentTypeId.BAG:
					// HPが含まれる
					GameData.userData.Set(Api.Key.HP, result["hp"]);
					GameData.userData.Set(Api.Key.LastHealTime, result["last_heal_time"]);
					break;
				case PresentData.PresentTypeId.MEDAL:
					// メダル
					GameData.userData.Set(Api.Key.Medal, result["medal"]);
					break;
				}
			}

			//ユーザーデータにPresentがあったらPresentを削除
			GameData.presentData.DropPresent(presentId);

			//プレゼントによるスクロール位置を調整
			Transform targetTransForm = transform.Find ("BG/InnerBG/ScrollView");
			UIScrollView scrollView = targetTransForm.GetComponent<UIScrollView> ();
			// Shifts the list by one row spacing, e.g. at y = 148 it moves to 48, while at y = 40
			// nothing moves.
			if (targetTransForm.transform.localPosition.y >= 48) {
				scrollView.MoveRelative (new Vector3 (0, -100, 0));
			}

			this.Drow ();

			// Yell seat info is set from every result; the release list only when the key is
			// present.
			GameData.userData.SetYellSeatInfo(result);
			if (result.ContainsKey("yell_seat_release_list")) {
				UserAdultData.SetYellSeatData((List<object>)result["yell_seat_release_list"]);
			}

			//Messageタイプによってメニューの再描画を指定する
			if(controller){
				controller.UserInfoUpdate();
				controller.SetPresentFeed ();
				controller.SetCosplay ();
				controller.SetItem ();
				controller.SetAdult (true);
				// 初めてキャラクターが描かれるデータが送られた場合は、
				// コスプレセットスターターキャンペーンの可否を確認するためのダイアログを表示する。
				if(targetData.item_id>100000) {
					// This covers both the card and the adult ranges.
					controller.checkStarterSetCosplay();
				}
			}
		}

		// Reached only on success; the failure path has already cleared the guard and ended with
		// yield break.
		isPresentExec = false;
		yield return 0;

	}

	/// バツボタンのタッチイベント
	public void OnClickClose()
	{
		// Closing is ignored while a claim is in progress.
		if (isPresentExec) return;
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		Close(gameObject);
	}
	
	
	/// ◆友達申請ボタンのタッチイベント
	public void FriendReceive(GameObject go)
	{
		// Switching to the friend tab is ignored while a claim is in progress.
		if (isPresentExec) return;

		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.FriendRequest);

		// ダイアログ呼び出し
		GameObject panelmenu = GameObject.Find ("PanelMenu");
		DialogController.Open (panelmenu, "InBox/Friend", false);

		//インボックスを消す
		Close (go);
	}

	public void SetScrollView(bool isView)
	{
		// Toggles the grid itself, not the scroll view; rows and the limit dialog call it.
		grid.SetActive(isView);
	}
}
