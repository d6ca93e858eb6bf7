/*
 * Starter set shop dialog showing a web page for the set. Start takes the first active set among
 * MenuController, SessionSceneController and the shared StarterSet controller, copying its buy
 * sprite and ID, and closes if none is active. The remaining time is refreshed each frame from the
 * menu or session set, or once a second by UpdateRemainTime for the shared one. Buying hides the
 * web view and opens SetBuyConfirm or a gold-shortage dialog; Update reopens the view once the
 * dialog count falls back to the value recorded then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetShop : DialogBase
{
	private MenuController menuController = null;
	private SessionSceneController sessionSceneController = null;
	private UILabel uiRemaintime = null;

	// WebViewController
	private WebViewSettingController webViewController;

	// 確認画面遷移カウント
	private int dialogCnt;

	// WebView表示確認用
	private bool checkWebView;

	// スターターセットID
	private int packageDealId = 1;

	// スターターセット
	private StarterSetController starterset = null;

	protected override void Awake ()
	{
		// クローズボタン
		GameObject button = transform.FindChild( "BG/Button" ).gameObject;
		UIEventListener.Get( button ).onClick = Close;
	}

	protected override void Start ()
	{
		uiRemaintime = transform.FindChild( "Remaintime/Label" ).gameObject.GetComponent<UILabel>();
		bool conditionToOpen = false;
		GameObject managerObject = GameObject.Find( "MenuController" );

		if ( managerObject != null )
		{
			menuController = managerObject.gameObject.GetComponent<MenuController>();
			conditionToOpen = menuController.starterSet.isActive;
			transform.Find( "Buy" ).GetComponent<UISprite>().spriteName = menuController.starterSet.buyButtonSpriteName;
			transform.Find( "Buy" ).GetComponent<UIButton>().normalSprite = menuController.starterSet.buyButtonSpriteName;
			packageDealId = menuController.starterSet.id;
		}

		if ( !conditionToOpen )
		{
			managerObject = GameObject.Find( "SessionSceneController" );

			if ( managerObject != null )
			{
				sessionSceneController = managerObject.gameObject.GetComponent<SessionSceneController>();
				conditionToOpen = sessionSceneController.starterSet.isActive;
				transform.Find( "Buy" ).GetComponent<UISprite>().spriteName = sessionSceneController.starterSet.buyButtonSpriteName;
				transform.Find( "Buy" ).GetComponent<UIButton>().normalSprite = sessionSceneController.starterSet.buyButtonSpriteName;
				packageDealId = sessionSceneController.starterSet.id;
			}
		}

		starterset = StarterSet.GetStarterSetController();

		// The shared controller is used only when neither scene controller had an active set, and
		// only this path starts the countdown coroutine.
		if ( !conditionToOpen && starterset.isActive )
		{
			conditionToOpen = true;
			transform.Find( "Buy" ).GetComponent<UISprite>().spriteName = starterset.buyButtonSpriteName;
			transform.Find( "Buy" ).GetComponent<UIButton>().normalSprite = starterset.buyButtonSpriteName;
			packageDealId = starterset.id;

			StartCoroutine( "UpdateRemainTime" );
		}

		// 条件が満たされていない場合は開かずに終了
		if ( !conditionToOpen )
		{
			base.Close( gameObject );
		}

		GameObject webViewObject = transform.FindChild( "BG/WebView" ).gameObject;
		webViewController = webViewObject.GetComponent<WebViewSettingController>();
		// The page is chosen by package deal ID, which stays 1 if no source matched.
		webViewController.url = string.Format( "package_deal.php?img_id={0}", packageDealId );
		webViewController.Draw();
		
		// WebView 起動
		OpenWebView();
	}

	protected override void Update ()
	{
		// The shop closes when isStarterSet is missing or false; bool.Parse needs the stored
		// value's text to be True or False, or it throws FormatException.
		if( !GameData.userData.additionalStore.ContainsKey( "isStarterSet" ) || !bool.Parse( GameData.userData.additionalStore[ "isStarterSet" ].ToString() ) )
		{
			base.Close( this.gameObject );
		}
		
		if ( menuController != null )
		{
			uiRemaintime.text = Util.LastTimestampText( menuController.starterSet.limitTime );
		}
		else if ( sessionSceneController != null )
		{
			uiRemaintime.text = Util.LastTimestampText( sessionSceneController.starterSet.limitTime );
		}

		// dialogCnt was taken before the confirm or shortage dialog opened, so an equal count
		// means that dialog has closed.
		if ( checkWebView && DialogController.AliveDialogCount() == dialogCnt )
		{
			OpenWebView();
			checkWebView = false;
		}
	}

	private void OnDestroy ()
	{

	}

	public void OnClickBuy ()
	{
		OpenConfirm();
	}
	
	// モーダル先の親を取得
	private GameObject GetModalParent ()
	{
		GameObject parent;
		parent = GameObject.Find( "PanelMenu" );

		if ( parent == null )
		{
			parent = GameObject.Find( "LoginPanel" );
		}

		// With neither panel present, the shop closes and null is returned as the parent.
		if ( parent == null )
		{
			Close( gameObject );
		}
		
		return parent;
	}

	public void OnClickGoldButton()
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.GoldBall );
		DialogController.Open( GetModalParent(), "Gold/GoldShop", false );
		// base.Close skips this class's close voice, since the chosen shop plays its own voice
		// above.
		base.Close( gameObject );
	}
	
	public void OnClickMedalButton()
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Medal );
		DialogController.Open( GetModalParent(), "Medal/MedalShop", false );
		base.Close( gameObject );
	}
	
	public void OnClickBagButton()
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Bag );
		DialogController.Open( GetModalParent(), "Bag/BagShop", false );
		base.Close( gameObject );
	}

	private void OpenConfirm ()
	{
		// Recorded before any dialog opens, for the web view check in Update.
		dialogCnt = DialogController.AliveDialogCount();

		// WebView非表示
		HideWebView();

		int gold = GameData.userData.GetInt( Api.Key.CoinSum );
		int price = 0;
		Dictionary<string, object> cosplayList = new Dictionary<string, object>();

		if ( menuController != null )
		{
			price = menuController.starterSet.price;
			cosplayList = menuController.starterSet.cosplayIdList;
		}
		else if ( sessionSceneController != null )
		{
			price = sessionSceneController.starterSet.price;
			cosplayList = sessionSceneController.starterSet.cosplayIdList;
		}

		// The shared controller is consulted only when the scene controllers gave no price.
		if ( price == 0 && starterset.isActive )
		{
			price = starterset.price;
			cosplayList = starterset.cosplayIdList;
		}

		// Equal amounts count as enough, as in SetBuyConfirm.
		if ( gold >= price )
		{

			SEPlay( "Select" );

			GameObject confirm = DialogController.Open( transform.parent.gameObject, "Set/SetBuyConfirm", false );

			SetBuyConfirm dialogScript = confirm.transform.Find( "DialogChild" ).GetComponent<SetBuyConfirm>();
			dialogScript.Display();

			//コスプレの注意プレート追加
			bool isCaution = false;

			if ( cosplayList != null && cosplayList.Count > 0 )
			{
				foreach ( KeyValuePair<string, object> kv in cosplayList )
				{
					Dictionary<string, object> cosplayUser = GameData.userData.GetListValue( Api.Key.Card, "id", kv.Key.ToString() );

					if ( cosplayUser != null )
					{
						// ユーザーデータの存在確認
						if ( cosplayUser != null )
						{
							CosplayBase cosplayBase = ( CosplayBase )GameData.masterData.GetList( "cosplay_base" ).Find( d => d["card_id"].ToInt() == kv.Key.ToInt() );

							// Caution is shown if current level plus the set's added levels passes
							// the maximum, e.g. 8 + 3 = 11 > 10.
							if ( cosplayUser["lv"].ToInt() + kv.Value.ToInt() > cosplayBase.GetMaxLevel() )
							{
								isCaution = true;
							}
						}
					}
				}
			}

			if ( isCaution )
			{
				dialogScript.SetCosplayCaution();
			}

			checkWebView = true;
		}
		else
		{
			AudioPlayer.PlaySingleSE( "Error" );
			GameObject modal = DialogController.Open( gameObject, "Gold/GoldShortage", false );
			GoldShortage dialogScript = modal.transform.FindChild( childName ).GetComponent<GoldShortage>();

			// Choosing the gold shop from the shortage dialog also closes this shop.
			dialogScript.clickGoldShop = CloseSetShop;
			checkWebView = true;
		}
	}

	public void OpenWebView ()
	{
		// WebView表示
		if ( webViewController != null )
		{
			webViewController.OpenView();
		}
	}

	private void HideWebView ()
	{
		// WebView非表示
		if ( webViewController != null )
		{
			webViewController.HideView();
		}
	}

	public void CloseSetShop ()
	{
		Close( gameObject );
	}

	public override void Close ( GameObject go )
	{


		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
		base.Close( go );
	}

	private IEnumerator UpdateRemainTime ()
	{
		if ( !starterset.isActive )
		{
			yield break;
		}
		
		while ( true )
		{
			int limit = starterset.limitTime;
			
			// A negative limit ends the loop; otherwise the label updates once a second.
			if ( limit < 0 )
			{
				break;
			}
			
			uiRemaintime.text = Util.LastTimestampText( limit );

			yield return new WaitForSeconds( 1f );
		}

		yield break;
	}
}
