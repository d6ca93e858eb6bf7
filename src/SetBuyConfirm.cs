/*
 * Confirms and carries out a starter set purchase. Display takes the price and name from the first
 * source with a non-zero price, in order MenuController, SessionSceneController, then the shared
 * StarterSet controller, and shows the buy button only when the coin total covers it.
 * OnClickButton2 runs ExchangeExe, which calls the master server and then the purchase API, writes
 * the returned currency and item lists into user data, refreshes whichever controller was found,
 * opens SetBuyComplete and closes itself. A static pushTrigger blocks a second purchase and
 * closing while the exchange runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetBuyConfirm : DialogBase
{
	private int exchangeGold;

	/// <summary>
	/// Static, so it is shared by every instance; Display clears it and OnClickButton2 sets it.
	/// </summary>
	private static bool pushTrigger;

	private MenuController menuController = null;
	private SessionSceneController sessionSceneController = null;
	private StarterSetController starterset = null;
	private string starterSetName = string.Empty;

	public void Display ()
	{
		GameObject managerObject = GameObject.Find( "MenuController" );

		if ( managerObject != null )
		{
			menuController = managerObject.GetComponent<MenuController>();

			if ( menuController != null )
			{
				if ( !menuController.starterSet.isActive )
				{
					Close( gameObject );
				}

				exchangeGold = menuController.starterSet.price;
				starterSetName = menuController.starterSet.starterSetName;
			}
		}

		// Still zero means the menu controller was absent or gave no price, so the session
		// controller is tried next.
		if ( exchangeGold == 0 )
		{
			managerObject = GameObject.Find( "SessionSceneController" );

			if ( managerObject != null )
			{
				sessionSceneController = managerObject.GetComponent<SessionSceneController>();

				if ( sessionSceneController != null )
				{
					if ( !sessionSceneController.starterSet.isActive )
					{
						Close( gameObject );
					}

					exchangeGold = sessionSceneController.starterSet.price;
					starterSetName = sessionSceneController.starterSet.starterSetName;
				}
			}
		}

		// Last source is the shared StarterSet controller, read without a null check.
		if ( exchangeGold == 0 )
		{
			starterset = StarterSet.GetStarterSetController();

			if ( !starterset.isActive )
			{
				Close( gameObject );
			}

			exchangeGold = starterset.price;
			starterSetName = starterset.starterSetName;
		}


		if ( exchangeGold == 0 )
		{
			Close( gameObject );
		}

		int gold = GameData.userData.GetInt( Api.Key.CoinSum );
		transform.Find( "pos_gball/goldAmount" ).GetComponent<UILabel>().text = gold.ToString();
		transform.Find( "string1" ).GetComponent<UILabel>().text = L10n.Format( "きんのたま [ffd800]{0}[-]こで\n{1}を購入しますか？", exchangeGold, starterSetName );
		transform.Find( "string2" ).GetComponent<UILabel>().text = L10n.Get( "きんのたま所持数" );
		var button2 = transform.Find( "button2" ).gameObject;
		button2.SetActive( checkExchange() );

		pushTrigger = false;
	}

	public void SetCosplayCaution()
	{
		transform.Find( "string3" ).GetComponent<UILabel>().text = L10n.Get( "※上限Lvを超えてしまうため\n無効になるコスプレがあります。" );
	}

	private bool checkExchange ()
	{
		int gold = GameData.userData.GetInt( Api.Key.CoinSum );

		// Equal amounts count as enough, e.g. 500 coins buy a 500-coin set.
		return ( gold >= exchangeGold ) ? true : false;
	}

	public void OnClickClose ()
	{
		// Closing is ignored while a purchase is in flight.
		if ( pushTrigger )
		{
			return;
		}

		Close( gameObject );
	}

	public void OnClickButton2 ()
	{
		if ( checkExchange() )
		{
			if ( pushTrigger )
			{
				return;
			}

			pushTrigger = true;
			AudioPlayer.PlaySingleSE( "Select" );
			StartCoroutine( "ExchangeExe" );
		}
	}

	private IEnumerator ExchangeExe ()
	{
		// The master server request runs before the purchase; an error from either request loads
		// the Title scene and abandons the rest.
		RequestController request = RequestController.Create( Api.RequestApi.MasterServer );
		request.errorDialogParent = gameObject;
		
		yield return StartCoroutine( request.SendRequest() );
		
		if ( request.error )
		{
			SceneLoader.LoadLevel( "Title" );
			yield break;
		}
		
		// ゴールド交換
		Dictionary<string, string> dataSet = new Dictionary<string, string>();

		string starterSetId = string.Empty;

		// The set ID follows the same source order as Display: menu, then session, then the shared
		// controller.
		if ( menuController != null )
		{
			starterSetId = menuController.starterSet.id.ToString();
		}
		else if ( sessionSceneController != null )
		{
			starterSetId = sessionSceneController.starterSet.id.ToString();
		}

		if ( string.IsNullOrEmpty( starterSetId ) )
		{
			starterSetId = starterset.id.ToString();
		}

		dataSet.Add( "id", starterSetId );
		dataSet.Add( "offset", "0" );
		dataSet.Add( "limit", "50" );

		request = RequestController.Create( Api.RequestApi.BuyPackageDeal, dataSet );
		request.errorDialogParent = gameObject;
		
		yield return StartCoroutine( request.SendRequest() );
		
		if ( request.error )
		{
			SceneLoader.LoadLevel( "Title" );
			yield break;
		}
		
		// The coin, HP, heal time and medal keys read next must all be present, since the
		// dictionary indexer throws KeyNotFoundException otherwise.
		Dictionary<string, object> apiResult = request.apiResult;
		// 交換したアイテムを反映
		// きんのたま
		GameData.userData.Set( Api.Key.CoinPurchase, apiResult["coin_purchase"] );
		GameData.userData.Set( Api.Key.CoinGive, apiResult["coin_give"] );
		GameData.userData.Set( Api.Key.CoinSum, apiResult["coin_sum"] );
		GameData.userData.Set( Api.Key.HP, apiResult["hp"] );
		GameData.userData.Set( Api.Key.LastHealTime, apiResult["last_heal_time"] );
		GameData.userData.Set( Api.Key.Medal, apiResult["medal"] );
		
		// Each yield return null spreads the user data updates over separate frames.
		yield return null;
		
		if ( apiResult.ContainsKey( Api.Key.Card ) )
		{
			List<object> cardList = apiResult["card"] as List<object>;
			
			if ( cardList != null )
			{
				foreach ( Dictionary<string, object> card in cardList )
				{
					GameData.userData.SetListValue( Api.Key.Card, card, "id" );
					
					// If the returned card is the equipped one, its level is copied to the
					// equipped-card level too.
					if ( card["id"].ToString() == GameData.userData.GetString( Api.Key.EquipCardID ) )
					{
						GameData.userData.Set( Api.Key.EquipCardLevel, card["lv"] );
					}
				}
				
				yield return null;
			}
		}
		
		if ( apiResult.ContainsKey( Api.Key.Character ) )
		{
			List<object> characterList = apiResult["character"] as List<object>;
			
			if ( characterList != null )
			{
				foreach ( Dictionary<string, object> character in characterList )
				{
					GameData.userData.SetListValue( Api.Key.Character, character, "id" );
				}
				
				yield return null;
			}
		}
		
		if ( apiResult.ContainsKey( Api.Key.Item ) )
		{
			List<object> itemList = apiResult["item"] as List<object>;
			
			if ( itemList != null )
			{
				foreach ( Dictionary<string, object> item in itemList )
				{
					GameData.userData.SetListValue( Api.Key.Item, item, "id" );
				}
				
				yield return null;
			}
		}

		if ( apiResult.ContainsKey( Api.Key.AdultCharacter ) )
		{
			List<Dictionary<string, object>> adultListUser = GameData.userData.GetList( Api.Key.AdultCharacter );
			List<object> adultList = apiResult[Api.Key.AdultCharacter] as List<object>;
			if ( adultList != null )
			{
				foreach ( Dictionary<string, object> adult in adultList )
				{
					// Adult entries are matched on the adult_id and item_id pair, the same pair
					// SetListValue uses as its key.
					Dictionary<string, object> tmp =
						adultListUser.Find( d => d["adult_id"].ToInt() == adult["adult_id"].ToInt() && d["item_id"].ToInt() == adult["item_id"].ToInt() );
					if ( tmp == null )
					{
						// An unknown pair starts from the default record with its ID, level and
						// count fields filled from the response.
						tmp = UserAdultData.GetDefaultAdultCharacterData();
						tmp["adult_id"] = adult["adult_id"];
						tmp["item_id"] = adult["item_id"];
						tmp["lv"] = adult["lv"];
						tmp["num"] = adult["num"];
					}
					else
					{
						// A shallow copy is edited, so level and count reach the user list only
						// through SetListValue.
						tmp = new Dictionary<string, object>( tmp );
						tmp["lv"] = adult["lv"];
						tmp["num"] = adult["num"];
					}

					GameData.userData.SetListValue( Api.Key.AdultCharacter, tmp, "adult_id", "item_id" );
				}

				yield return null;
			}
		}

		GameData.userData.SetYellSeatInfo( apiResult );
		if ( apiResult.ContainsKey( "yell_seat_release_list" ) )
		{
			UserAdultData.SetYellSeatData( (List<object>)apiResult["yell_seat_release_list"] );
		}

		yield return null;
		BargainStatus.UpdateBargainStatusFromApiResult( apiResult );
		yield return null;

		GameObject completeParent = null;

		if ( menuController != null )
		{
			menuController.starterSet.Initialize();
			// Setting isStarterSet to false also makes SetShop's Update close the shop.
			GameData.userData.additionalStore[ "isStarterSet" ] = false;

			menuController.checkStarterSet();
			menuController.UserInfoUpdate();

			menuController.SetCosplay();
			menuController.SetAdult( true );
			menuController.SetItem();

			completeParent = GameObject.Find( "PanelMenu" );
		}
		else if ( sessionSceneController != null )
		{
			sessionSceneController.starterSet.Initialize();
			GameData.userData.additionalStore[ "isStarterSet" ] = false;
			sessionSceneController.checkStarterSet();
			sessionSceneController.UserInfoUpdate();

			completeParent = GameObject.Find( "LoginPanel" );
		}
		
		// With neither scene controller found, the user status is refreshed and PanelMenu is used
		// as the parent.
		if( completeParent == null )
		{
			PartsUserStatusTop.RefreshUserStatus();
			completeParent = GameObject.Find( "PanelMenu" );
		}

		yield return null;
		// Present records are applied only when a menu controller exists.
		if( menuController != null && apiResult.ContainsKey( "present_records" ) )
		{
			GameData.presentData = new PresentData( (List<object>)apiResult["present_records"] );
			menuController.SetPresentFeed();
		}

		if ( completeParent != null )
		{
			GameObject child = DialogController.Open( completeParent, "Set/SetBuyComplete", false );
			SetBuyComplete panelScript = child.transform.Find( "DialogChild" ).GetComponent<SetBuyComplete>();
			panelScript.starterSetName = starterSetName;
			panelScript.Display();
		}

		// スターターセット初期化（セッションシーンのスターターセット）
		if ( starterset != null )
		{
			// Only the shared controller path refreshes the StarterSet status before this dialog
			// closes.
			StarterSet.RefreshStatus();
			yield return null;
		}
		// このダイアログを閉じる
		Close( gameObject );
		
		yield break;
	}
}
