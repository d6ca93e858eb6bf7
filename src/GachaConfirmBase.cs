/*
 * Runs one gacha draw from a confirm dialog and passes the result to an animation or result
 * dialog. GachaStart checks GachaStartPre, looks up the MenuController and starts the GachaExec
 * coroutine. That coroutine sends a master-server request, then the subclass's draw request, then
 * a user-info request if the subclass asks for one. It then updates cached user data, reapplies
 * gacha data, rebinds gachaMaster to the refreshed master row and opens the result dialog, which
 * closes this dialog. isGachaExec blocks a second start and any Close while a draw is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GachaConfirmBase : GachaDataApply
{
	public GameObject parentObject;
	public GachaMaster gachaMaster;
	/// <summary>
	/// This count reaches the result dialog through LastGachaNum, which subclasses may override to
	/// compute it another way.
	/// </summary>
	public int gachaNum = 0;
	/// <summary>
	/// Invoked from Close before base.Close, except on the API-failure path in GachaExec, which
	/// calls base.Close directly.
	/// </summary>
	public CloseGachaResult closeGachaResult;
	
	public bool isRetry = false;
	
	/// <summary>
	/// isGachaExec is true from the start of GachaExec until the draw fails or the result opens.
	/// isClickOK is set on the success paths so that Close does not play the Cancel sound.
	/// </summary>
	protected bool isFinished = false;
	protected bool isGachaExec = false;
	protected bool isClickOK = false;
	#region
	private List<Dictionary<string, object>> gachaPrize;
	/// <summary>
	/// Stays null when no object named MenuController exists, and the menu refresh steps are then
	/// skipped.
	/// </summary>
	private MenuController menuController;
	
	public abstract void Draw();
	/// <summary>
	/// GetRequestController supplies the draw request itself, and ApiParentGameObject supplies the
	/// parent for dialogs. ApiErrorDialog returns true when it has shown its own dialog for a
	/// failed code. IsUserInfoUpdate decides whether user info must be fetched after the draw.
	/// </summary>
	protected abstract RequestController GetRequestController();
	
	protected abstract GameObject ApiParentGameObject();
	protected abstract bool ApiErrorDialog( Api.FailedCode failedCode );
	protected abstract bool IsUserInfoUpdate( List<Dictionary<string, object>> gachaResultPrize );
	
	public virtual bool GachaStartPre()
	{
		// GachaStart goes ahead only when CheckGachaTimeOver returns true; otherwise it stops
		// without a sound or a request.
		if( CheckGachaTimeOver( gachaMaster, gameObject ) )
		{
			return true;
		}
		return false;
	}
	
	// ガチャ開始
	public void GachaStart( GameObject go )
	{
		// A tap while a draw is running is ignored.
		if( isGachaExec )
			return;
		if( !GachaStartPre() )
			return;
		
		AudioPlayer.PlaySingleSE("Select");
		
		GameObject MenuControllerGameObject = GameObject.Find("MenuController");
		if (MenuControllerGameObject != null)
		{
			menuController = MenuControllerGameObject.GetComponent<MenuController> ();
		}
		
		StartCoroutine("GachaExec");
	}
	
	// 通常演出ボタン押下
	public virtual void ClickCloseGachaResult()
	{
	}
	
	public virtual bool ViewGachaRetry( GachaMaster gachaMaster )
	{
		return true;
	}
	
	//=============================================================
	// ガチャデータの反映完了を待つ
	protected override void Update()
	{
		// isApplyGachaData is inherited; until it is set, Update does nothing in that frame.
		if( !isApplyGachaData ){
			return;
		}
		GachaDialog.RefreshGacha ();
		// Marks this close as confirmed so that Close skips the Cancel sound.
		isClickOK = true;
		this.Close(this.gameObject);
	}
	
	public override void Close( GameObject go )
	{
		// Closing is refused while GachaExec runs, which is why OpenResultDialog clears
		// isGachaExec before its own Close call.
		if( isGachaExec )
			return;

		if (closeGachaResult != null)
		{
			closeGachaResult ();
		}

		if (!isClickOK)
		{
			AudioPlayer.PlaySingleSE("Cancel");
		}
		
		base.Close( go );
		
	}
	// ガチャ実行
	protected IEnumerator GachaExec()
	{
		// The same guard appears here as in GachaStart because the coroutine sets the flag itself,
		// so any second start is refused.
		if( isGachaExec )
			yield break;
		isGachaExec = true;

		// The first request goes to the master server. Any error from it reloads the Menu scene
		// instead of staying in the dialog.
		RequestController req = RequestController.Create( Api.RequestApi.MasterServer );
		req.errorDialogParent = gameObject;
		yield return StartCoroutine( req.SendRequest() );
		if( req.error )
		{
			SceneLoader.LoadLevel("Menu");
			yield break;
		}
		
		req = GetRequestController();
		req.errorDialogParent = ApiParentGameObject ();
		// Automatic error dialogs are turned off so that an API failure can be shown by the
		// subclass first.
		req.openErrorDialogApi = false;
		yield return StartCoroutine( req.SendRequest() );
		if( req.error ){
			// ApiFailed errors are handled inside this dialog; any other error type reloads the
			// Menu scene.
			if( req.errorType == RequestError.Type.ApiFailed )
			{
				// Apiの失敗はエラーダイアログを表示して閉じる
				if( !ApiErrorDialog( req.apiFailedCode ) )
				{
					// Reached only when ApiErrorDialog returned false; the generic error dialog is
					// opened instead.
					req.OpenErrorDailog();
				}
				
				// The flag is cleared before closing. base.Close is called directly, so this path
				// skips closeGachaResult and the Cancel sound.
				isGachaExec = false;
				base.Close( gameObject );
				yield break;
			}
			// apiで想定していないエラー画面
			SceneLoader.LoadLevel("Menu");
			yield break;
		}
		// ガチャ結果からユーザーデータに反映させるパラメータがある場合はガチャの結果を取得する
		Dictionary<string, object> gachaApiResult = req.apiResult;
		// The response must carry a "prize" list. Each entry becomes a dictionary that is used
		// both to update local data and to fill the result dialog.
		List<Dictionary<string, object>> gachaResultPrize = Util.ConvertListObjectToDictionary( (List<object>) gachaApiResult[ "prize" ] );
		if( IsUserInfoUpdate( gachaResultPrize ) )
		{
			req = RequestController.Create(Api.RequestApi.UserInfoGet);
			req.errorDialogParent = gameObject;
			yield return StartCoroutine( req.SendRequest() );
			if( req.error )
			{
				SceneLoader.LoadLevel( "Menu" );
				yield break;
			}
			// Only the records that match the prizes just drawn are written into local user data.
			SetUserInfoData( req.apiResult, gachaResultPrize );
		}
		
		// Fills the inherited applyGachaDataSet before ApplyGachaData runs. If several coin or
		// medal master rows exist, the last one in the list wins. A type with no row leaves its
		// key unchanged.
		applyGachaDataSet[ "gacha_last_count_medal" ] = "1";
		applyGachaDataSet[ "gacha_last_count_coin"  ] = "1";
		List<Dictionary<string,string>> listGachaMaster = GameData.masterData.GetList("gacha_master");
		foreach( GachaMaster gm in listGachaMaster )
		{
			switch( gm.GetEnumGachaType() )
			{
			case GachaMaster.GachaType.Coin:
				applyGachaDataSet[ "box_gacha_id_coin"  ] = gm.id.ToString();
				break;
			case GachaMaster.GachaType.Medal:
				applyGachaDataSet[ "box_gacha_id_medal" ] = gm.id.ToString();
				break;
			}
		}
		// ガチャのデータを変更
		yield return StartCoroutine( "ApplyGachaData" );
		// 更新されたガチャのデータを選択する
		listGachaMaster = GameData.masterData.GetList("gacha_master");
		// The master list is read again after ApplyGachaData, and gachaMaster becomes the first
		// row with the same gacha_type, so the result dialog sees the updated row. If no row
		// matches, the old object is kept.
		foreach( GachaMaster gm in listGachaMaster )
		{
			if( gachaMaster.gacha_type == gm.gacha_type )
			{
				gachaMaster = gm;
				break;
			}
		}
		
		// 取得結果の反映
		SetUserStatus( gachaApiResult );
		// ガチャの演出
		PostGachaExec();
		
		// Refreshed after the cached user status and the menu are updated, so the gacha screen
		// reflects the new balances.
		GachaDialog.RefreshGacha ();
		// 結果の描画
		OpenResultDialog( gachaResultPrize );
	}
	
	
	/// <summary>
	/// Copies only the keys present in the response, so a response without "medal" leaves the
	/// cached medal count as it was. hp and last_heal_time are written only as a pair.
	/// </summary>
	protected virtual void SetUserStatus(Dictionary<string, object> apiResult)
	{
		if( apiResult.ContainsKey( "coin_give" ) ){
			GameData.userData.Set( Api.Key.CoinGive, apiResult[ "coin_give" ] );
		}
		if( apiResult.ContainsKey( "coin_purchase" ) ){
			GameData.userData.Set( Api.Key.CoinPurchase, apiResult[ "coin_purchase" ] );
		}
		if( apiResult.ContainsKey( "coin_sum" ) ){
			GameData.userData.Set( Api.Key.CoinSum, apiResult[ "coin_sum" ] );
		}
		
		if( apiResult.ContainsKey( "medal" ) ){
			GameData.userData.Set(Api.Key.Medal, apiResult["medal"] );
		}
		
		if( apiResult.ContainsKey( "hp" ) && apiResult.ContainsKey( "last_heal_time" ) ){
			GameData.userData.Set( Api.Key.HP, apiResult[ "hp" ] );
			GameData.userData.Set( Api.Key.LastHealTime, apiResult[ "last_heal_time" ] );
		}

		// Receives the whole response on every draw, whatever keys it holds.
		GameData.userData.SetYellSeatInfo( apiResult );
		
		if( apiResult.ContainsKey( "yell_seat_release_list" ) ){
			// 座席情報を反映
			UserAdultData.SetYellSeatData( (List<object>)apiResult[ "yell_seat_release_list" ] );
		}

		// バーゲンの状態を保存する
		BargainStatus.UpdateBargainStatusFromApiResult( apiResult );
	}
	
	/// <summary>
	/// Collects the ids of the drawn prizes by kind, then copies from the user-info response only
	/// the matching card, item and adult records into local user data. Prizes without "kind", and
	/// kinds other than cosplay, item and adult, are ignored.
	/// </summary>
	private void SetUserInfoData( Dictionary<string, object> apiResult, List<Dictionary<string, object>> gachaResultPrize )
	{
		List<int> listCosplayId = new List<int>();  // コスプレID一覧
		List<int> listItemId    = new List<int>();     // アイテム ID一覧
		List<Dictionary<string, int>> listAdultId        = new List<Dictionary<string, int>>();         // 分岐イベントID一覧
		
		foreach( Dictionary<string, object> prize in gachaResultPrize )
		{
			if( !prize.ContainsKey("kind") )
				continue;

			switch( (ItemType.Kind)prize[ "kind" ].ToInt() ){
			// コスプレ
			case ItemType.Kind.Cosplay:
				// Cosplay ids are converted from the item id and kind so they can be compared with
				// the card "id" values in the response.
				int cID = ItemType.convertItemIdFromKind( prize[ "item_id" ].ToInt(), prize[ "kind" ].ToInt() );
				listCosplayId.Add( cID );
				break;
				
			// アイテム
			case ItemType.Kind.Item:
				listItemId.Add( prize[ "item_id" ].ToInt() );
				break;

			// 黄色エフェクト
			case ItemType.Kind.Adult:
				int eID = ItemType.convertItemIdFromKind( prize[ "item_id" ].ToInt(), prize[ "kind" ].ToInt() );
				int subID = ItemType.convertAdultSubIdFromItemId( prize[ "item_id" ].ToInt() );
				// Adult prizes are identified by the pair adult_id and item_id; a response record
				// matches only when both values agree.
				listAdultId.Add( new Dictionary<string, int>(){{"adult_id", eID},{"item_id", subID}} );
				break;
			}
		}
		
		if( 0 < listCosplayId.Count )
		{
			// コスプレ
			string equipCardID = GameData.userData.GetString( Api.Key.EquipCardID );
			// 該当コスプレが見つかった場合、データの更新を行う
			List<Dictionary<string, object>> listCard = Util.ConvertListObjectToDictionary( (List<object>)apiResult["card"]);
			// For example, drawing cosplay id 12 writes only the card whose "id" is 12; the other
			// cards in the response are skipped.
			foreach( Dictionary<string, object> card in listCard )
			{
				// 該当コスプレが見つからなかったら、以下処理を飛ばす
				if( !listCosplayId.Contains( int.Parse( card[ "id" ].ToString() ) ) )
					continue;
				
				// 端末データに反映する
				GameData.userData.SetListValue( Api.Key.Card, 
				                               card,
				                               "id" );
				
				// 装備カードのレベルを設定する
				if( card[ "id" ].ToString() == equipCardID )
				{
					// The equipped card's cached level is also updated when that card was one of
					// the prizes.
					GameData.userData.Set( Api.Key.EquipCardLevel, card[ "lv" ] );
				}
			}

			if( menuController != null )
			{
				menuController.checkStarterSetCosplay();
			}
		}
		
		// アイテム
		if( 0 < listItemId.Count )
		{
			// アイテム
			List<Dictionary<string, object>> listItem = Util.ConvertListObjectToDictionary( (List<object>)apiResult["item"]);
			// Item ids are compared as they are, with no kind conversion.
			foreach( Dictionary<string, object> item in listItem )
			{
				// 該当アイテムが見つからなかったら、以下処理を飛ばす
				if( !listItemId.Contains( int.Parse( item[ "id" ].ToString() ) ) )
					continue;
				
				// 端末データに反映する
				GameData.userData.SetListValue( Api.Key.Item,
				                               item,
				                               "id" );
			}
		}
		
		if( 0 < listAdultId.Count )
		{
			// 分岐イベント
			List<Dictionary<string, object>> listAdult = Util.ConvertListObjectToDictionary( (List<object>)apiResult[Api.Key.AdultCharacter]);
			List<Dictionary<string, object>> listAdultOrg = GameData.userData.GetList(Api.Key.AdultCharacter);
			foreach( Dictionary<string, object> adult in listAdult )
			{
				// 該当分岐イベントが見つからなかったら、以下処理を飛ばす
				Dictionary<string, int> bookDic = listAdultId.Find( d => d[ "adult_id" ] == adult[ "adult_id" ].ToInt()
				                                                         && d[ "item_id" ] == adult[ "item_id" ].ToInt() );
				if( bookDic == null )
					continue;
				
				// 現在の分岐イベント情報を取得する
				Dictionary<string, object> beforeAdult = listAdultOrg.Find(
					d => d[ "adult_id" ].ToInt() == bookDic[ "adult_id" ]
						&& d[ "item_id" ].ToInt() == bookDic[ "item_id" ] );
				// Before saving, the server record takes the locally stored "equip" value, so the
				// equip state comes from the local copy. A record with no local match keeps the
				// server value.
				if( beforeAdult != null )
				{
					adult[ "equip" ] = beforeAdult[ "equip" ];
				}
				
				// 端末データに反映する
				GameData.userData.SetListValue( Api.Key.AdultCharacter,
				                               adult,
				                               "adult_id", "item_id" );
			}
		}
	}
	
	/// <summary>
	/// Refreshes the menu's user info, cosplay, item and adult displays; it does nothing when no
	/// MenuController was found.
	/// </summary>
	protected void PostGachaExec()
	{
		// メニューのコントローラの反映
		if( menuController != null )
		{
			menuController.UserInfoUpdate();
			menuController.SetCosplay();
			menuController.SetItem();
			menuController.SetAdult( true );
		}
	}
	
	protected virtual int LastGachaNum()
	{
		return gachaNum;
	}
	
	/// <summary>
	/// Medal, coin and mutate draws open the gacha animation. The two bargain types open the
	/// bargain animation, with isPremium set for the gold one. Any other type opens the plain
	/// result dialog. Each dialog gets the prizes, the current master row, the count and both
	/// callbacks.
	/// </summary>
	protected virtual void OpenResultDialog( List<Dictionary<string, object>> gachaResultPrize )
	{
		switch( gachaMaster.GetEnumGachaType() )
		{
		case GachaMaster.GachaType.Medal:
		case GachaMaster.GachaType.Coin:
		case GachaMaster.GachaType.Mutate:
			GameObject apiParent = ApiParentGameObject();
			GameObject dialogAnim = DialogController.Open( apiParent, "Gacha/GachaAnim", false);
			GameObject dialogAnimController = dialogAnim.transform.FindChild( DialogBase.childName ).gameObject;
			GachaAni gachaAni = dialogAnimController.GetComponent<GachaAni>();
			gachaAni.parentObject = apiParent;
			gachaAni.gachaResult = gachaResultPrize;
			gachaAni.parentObject = apiParent;
			gachaAni.gachaMaster = gachaMaster;
			gachaAni.gachaNum = LastGachaNum();
			gachaAni.clickCloseGachaResult = ClickCloseGachaResult;
			gachaAni.viewGachaRetry = ViewGachaRetry;
			gachaAni.SetGachaResult();
			dialogAnim.SetActive(true);
			break;
			
		case GachaMaster.GachaType.BargainSilver:
		case GachaMaster.GachaType.BargainGold:
			GameObject apiParent2 = ApiParentGameObject();
			GameObject dialogAnim2 = DialogController.Open( apiParent2, "Bargain/BargainAnimationContent", false);
			GameObject dialogAnimController2 = dialogAnim2.transform.FindChild( DialogBase.childName ).gameObject;
			BargainAnimation bargainAnimation = dialogAnimController2.GetComponent<BargainAnimation>();
			if( gachaMaster.GetEnumGachaType() == GachaMaster.GachaType.BargainGold )
			{
				// ゴールド保証の場合はプレミアムに設定
				bargainAnimation.isPremium = true;
			}
			bargainAnimation.parentObject = apiParent2;
			bargainAnimation.gachaResult = gachaResultPrize;
			bargainAnimation.parentObject = apiParent2;
			bargainAnimation.gachaMaster = gachaMaster;
			bargainAnimation.gachaNum = LastGachaNum();
			bargainAnimation.clickCloseGachaResult = ClickCloseGachaResult;
			bargainAnimation.viewGachaRetry = ViewGachaRetry;
			bargainAnimation.SetGachaResult();
			dialogAnim2.SetActive(true);
			break;
			
		default:
			GameObject apiParent3 = ApiParentGameObject();
			GameObject dialogResult = DialogController.Open( apiParent3, "Gacha/GachaResult", false);
			GameObject dialogResultController = dialogResult.transform.FindChild( DialogBase.childName ).gameObject;
			GachaResult gachaResult = dialogResultController.GetComponent<GachaResult>();
			gachaResult.gachaResult = gachaResultPrize;
			gachaResult.parentObject = apiParent3;
			gachaResult.gachaMaster = gachaMaster;
			gachaResult.gachaNum = LastGachaNum();
			gachaResult.clickCloseGachaResult = ClickCloseGachaResult;
			gachaResult.viewGachaRetry = ViewGachaRetry;
			dialogResult.SetActive(true);
			break;
		}
		// isGachaExec must be cleared before Close, since Close returns early while it is set.
		// isClickOK keeps the Cancel sound from playing.
		isFinished = false;
		isGachaExec = false;
		isClickOK = true;
		Close(gameObject);
	}
	
	#endregion
}
