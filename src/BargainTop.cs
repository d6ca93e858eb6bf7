/*
 * Bargain shop dialog. Start creates a web view and a gauge instance, then a coroutine requests
 * the bargain condition, stores it through BargainStatus and calls Draw, which validates the
 * bargain, wires the two gacha buttons plus help and list, and starts the remaining-time label.
 * isExec is the shared busy flag: while it is set, Update and each click handler return at once.
 * When the bargain is no longer valid, ValidateBargain closes child dialogs and either shows a
 * time-over popup or schedules another refresh, and it closes the shop once refreshCnt exceeds
 * refreshErrorLimit.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BargainTop : GachaDialog
{
	public GameObject tentionGagePrefab;	// ゲージ

	private bool isExec = false;
	private bool isRefresh = false;
	private bool isLabelLastTime = false;
	/// <summary>
	/// Once refreshCnt goes above this, ValidateBargain closes the shop; with 3 that happens on the
	/// fourth automatic refresh.
	/// </summary>
	private int refreshErrorLimit = 3;
	private int refreshCnt = 0;

	/// <summary>
	/// -1 ensures the first open store loads the web view URL.
	/// </summary>
	private int bargainIdNow = -1;				// 現在のバーゲンID
	private WebViewSettingController webViewController;
	private BargainStatus bargainStatus;		// サーバオブジェクト
	private BargainSetting bargainSetting;		// サーバオブジェクト
	private UILabel labelRemainTime;			// 残り時間
	private BargainTentionGage bargainTentionGage;	// ゲージスクリプト

	//カスカべ-phase2-start
	public Vector3 postionTentionGage = new Vector3( 150f, -100f, 1f );
	//カスカべ-phase2-end

	/// <summary>Awake</summary>
	protected override void Awake()
	{
		UILabel label = transform.FindChild( "BG/CloseStore/Label" ).GetComponent<UILabel>();

		label.text = L10n.Get( "本日のバーゲンは終了しました。\nまた明日きてね！" );
	}

	/// <summary>Start</summary>
	protected override void Start()
	{
		GameObject webViewObj = transform.FindChild( "BG/WebView" ).gameObject;
		webViewController = webViewObj.GetComponent<WebViewSettingController>();
		webViewController.Draw();
		webViewController.HideView();

		// The gauge is parented under BG at postionTentionGage; its Draw runs later, from Draw,
		// once data has arrived.
		GameObject tensionGage = GameObject.Instantiate( tentionGagePrefab );
		tensionGage.transform.parent = transform.FindChild("BG").gameObject.transform;
		tensionGage.transform.localPosition = postionTentionGage;
        tensionGage.transform.localRotation = Quaternion.identity;
        tensionGage.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		bargainTentionGage = tensionGage.GetComponent<BargainTentionGage>();

		RefreshBargainCondition();
	}

	/// <summary>Update</summary>
	protected override void Update()
	{
		if( isExec )
		{
			return;
		}

		// Refresh only sets this flag, so the request starts on the next frame where isExec is
		// clear, and each such refresh is counted.
		if ( isRefresh )
		{
			refreshCnt++;
			RefreshBargainCondition();
			isRefresh = false;
		}

		if ( isLabelLastTime )
		{
			string lastTime = bargainSetting.LastDatetime();

			// An empty string means time has run out: ticking stops, the counter resets, and
			// ValidateBargain runs, which shows the time-over popup because refreshCnt is 0.
			if ( lastTime != string.Empty )
			{
				labelRemainTime.text = lastTime;
			}
			else
			{
				labelRemainTime.text = L10n.Get( "開店準備中" );
				isLabelLastTime = false;
				refreshCnt = 0;
				ValidateBargain();
			}
		}
	}

	/// <summary>初期化</summary>
	private void Draw()
	{
		GameObject closeObj = transform.FindChild( "BG/ButtonClose" ).gameObject;
		UIEventListener.Get( closeObj ).onClick = this.Close;

		bargainStatus = new BargainStatus();
		bargainSetting = bargainStatus.GetBargainSetting();

		// On an invalid bargain, buttons, timer and gauge are not set up.
		if ( !ValidateBargain() )
		{
			return;
		}

		// Publishing the id lets the gauge's Update notice the change and reload its settings.
		GameData.userData.additionalStore[ "bargain_id" ] = bargainSetting.bargain_id;

		GameObject btnHowTo = transform.FindChild( "BG/BtnHowTo" ).gameObject;
		GameObject btnList = transform.FindChild( "BG/BtnList" ).gameObject;

		UIEventListener.Get( btnHowTo ).onClick = OnClickBargainHowTo;
		UIEventListener.Get( btnList ).onClick = OnClickBargainList;
		ViewButtonBargainNormal( bargainStatus.GetGachaSilver() );
		ViewButtonBargainPremium( bargainStatus.GetGachaGold() );

		labelRemainTime = transform.FindChild( "BG/Remaintime/Label" ).GetComponent<UILabel>();
		isLabelLastTime = true;
		isExec = false;

		bargainTentionGage.Draw();
		ViewMainViewer();
	}

	/// <summary>バーゲンの有効性検証</summary>
	private bool ValidateBargain()
	{
		//有効性に関わらず閉じておく
		webViewController.HideView();

		if ( bargainStatus.IsBargainEnable() )
		{
			return true;
		}

		// Closing does not end this method; child dialogs are still closed and a refresh or popup
		// still follows.
		if ( refreshCnt > refreshErrorLimit )
		{
			Close( gameObject );
		}

		// バーゲン終了に伴い表示中のバーゲンポップが起動してたら全部落とす
		DialogBase[] dialogs = transform.GetComponentsInChildren<DialogBase>();
		DialogBase topDialog = GetComponent<DialogBase>();
		if ( dialogs.Length > 0 )
		{
			foreach ( DialogBase dialog in dialogs )
			{
				if ( dialog == topDialog ) continue;
				try
				{
					dialog.CloseAllWindow();
				}
				catch { }
			}
		}

		// The first failure shows a popup whose close calls Refresh; later failures refresh
		// directly, looping through Update until the limit is passed.
		if ( refreshCnt > 0 )
		{
			Refresh();
		}
		else
		{
			// バーゲン時間外であることを案内するポップを表示する。
			GameObject timeOverObject = DialogController.Open( gameObject, "Bargain/BargainTimeOver", false );
			BargainTimeOver timeOverDialog = timeOverObject.transform.FindChild( DialogBase.childName ).GetComponent<BargainTimeOver>();
			timeOverDialog.bargainRefresh = Refresh;
			timeOverDialog.Draw();
		}

		return false;
	}

	private void ViewMainViewer()
	{
		if ( isOpenStore() )
		{
			// The URL is reloaded only when the bargain id changes; otherwise the existing view is
			// just reopened.
			if ( bargainIdNow != bargainSetting.bargain_id )
			{
				bargainIdNow = bargainSetting.bargain_id;
				webViewController.HideView();
				webViewController.url = string.Format( "bargain.php?img_id={0}", bargainSetting.bargain_id );
				webViewController.Show();
			}

			webViewController.OpenView();
		}
	}

	public void Reload()
	{
		Draw();
	}

	private void Refresh()
	{
		isRefresh = true;
	}

	private void preOpenDialog()
	{
		if ( webViewController != null )
		{
			webViewController.HideView();
		}
	}

	/// <summary>お店は開いてるかどうか</summary>
	private bool isOpenStore()
	{
		GameObject closeStore = transform.FindChild( "BG/CloseStore" ).gameObject;
		UISprite chara = transform.FindChild( "BG/Chara" ).GetComponent<UISprite>();
		// Resets to the open look first, so a reopened store recovers from an earlier closed
		// state.
		closeStore.SetActive( false );
		chara.spriteName = "bargain_cha1";

		if ( bargainStatus.isOpenStore() )
		{
			return true;
		}

		chara.spriteName = "bargain_cha3";
		closeStore.SetActive( true );

		return false;
	}

	/// <summary>ガチャノーマル表示</summary>
	private void ViewButtonBargainNormal( GachaMaster gachaMaster )
	{
		if ( gachaMaster == null ) return;

		GameObject parent = transform.FindChild( "BG/BtnNormal" ).gameObject;
		GameObject objOn = parent.transform.FindChild( "On" ).gameObject;
		GameObject objOff = parent.transform.FindChild( "Off" ).gameObject;

		objOn.SetActive( false );
		objOff.SetActive( false );

		GameObject target;

		// Affordable: the On button shows the price. Otherwise the Off button shows the shortfall,
		// e.g. price 300 with 120 held shows 180, and stays clickable only while isOpenGacha
		// holds.
		if ( bargainStatus.isUserGachaExec( gachaMaster ) )
		{
			UILabel label = objOn.transform.FindChild( "LabelPoint" ).GetComponent<UILabel>();
			label.text = L10n.Format( "{0}pt", gachaMaster.price );
			target = objOn;
			UIEventListener.Get( target ).onClick = OnClickGachaNormal;
		}
		else
		{
			UILabel label = objOff.transform.FindChild( "LabelPoint" ).GetComponent<UILabel>();
			label.text = L10n.Format( "あと{0}pt", gachaMaster.price - bargainStatus.GetUserBargainPoint() );
			target = objOff;

			if ( bargainStatus.isOpenGacha( gachaMaster ) )
			{
				UIEventListener.Get( target ).onClick = OnClickGachaNormal;
			}
			else
			{
				Destroy( target.GetComponent<UIEventListener>() );
			}
		}

		target.SetActive( true );
		parent.SetActive( true );
	}

	/// <summary>ガチャプレミアム表示</summary>
	private void ViewButtonBargainPremium( GachaMaster gachaMaster )
	{
		if ( gachaMaster == null ) return;

		GameObject parent = transform.FindChild( "BG/BtnPremium" ).gameObject;
		GameObject objOn = parent.transform.FindChild( "On" ).gameObject;
		GameObject objOff = parent.transform.FindChild( "Off" ).gameObject;

		objOn.SetActive( false );
		objOff.SetActive( false );

		GameObject target;

		if ( bargainStatus.isUserGachaExec( gachaMaster ) )
		{
			UILabel label = objOn.transform.FindChild( "LabelPoint" ).GetComponent<UILabel>();
			label.text = L10n.Format( "{0}pt", gachaMaster.price );
			target = objOn;
			UIEventListener.Get( target ).onClick = OnClickGachaPremium;
		}
		else
		{
			UILabel label = objOff.transform.FindChild( "LabelPoint" ).GetComponent<UILabel>();
			label.text = L10n.Format( "あと{0}pt", gachaMaster.price - bargainStatus.GetUserBargainPoint() );
			target = objOff;

			if ( bargainStatus.isOpenGacha( gachaMaster ) )
			{
				UIEventListener.Get( target ).onClick = OnClickGachaPremium;
			}
			else
			{
				Destroy( target.GetComponent<UIEventListener>() );
			}
		}

		// 確率がAの場合はONボタンが変わる
		bool istTypeA = false;
		List<Dictionary<string, string>> data = gachaMaster.GetListGachaBoxPrize();
		foreach ( GachaBoxPrize gachaBoxPrize in data )
		{
			if ( gachaBoxPrize.kind != (int)CharacterRaw.CATEGORY.PAIR )
			{
				istTypeA = false;
				break;
			}
			if ( gachaBoxPrize.rare != (int)CharacterRaw.RARITY.PLATINUM )
			{
				istTypeA = false;
				break;
			}
			istTypeA = true;
		}
		UISprite onSprite = objOn.GetComponent<UISprite>();
		UISprite offSprite = objOff.GetComponent<UISprite>();
		if ( istTypeA )
		{
			onSprite.spriteName = "pre2_on_jp";
			offSprite.spriteName = "pre2_off_jp";
		}
		else
		{
			onSprite.spriteName = "pre_on_jp";
			offSprite.spriteName = "pre_off_jp";
		}

		target.SetActive( true );
		parent.SetActive( true );
	}

	/// <summary>ガチャ申込み</summary>
	public void OnClickGachaNormal( GameObject go )
	{
		if ( isExec )
		{
			return;
		}

		// The flag is held across validation so that any click arriving meanwhile is ignored.
		isExec = true;

		if ( ValidateBargain() )
		{
			preOpenDialog();

			OpenDialogGachaConfirm( gameObject, bargainStatus.GetGachaSilver(), 1, null, false );
		}

		isExec = false;
	}

	/// <summary>ガチャ申込み</summary>
	public void OnClickGachaPremium( GameObject go )
	{
		if ( isExec )
		{
			return;
		}

		isExec = true;

		if ( ValidateBargain() )
		{
			preOpenDialog();

			OpenDialogGachaConfirm( gameObject, bargainStatus.GetGachaGold(), 1, null, false );
		}

		isExec = false;
	}

	/// <summary>バーゲン説明画面を開く</summary>
	public void OnClickBargainHowTo( GameObject go )
	{
		if ( isExec )
		{
			return;
		}

		isExec = true;

		if ( ValidateBargain() )
		{
			preOpenDialog();

			GameObject howtoObj = DialogController.Open( gameObject, "Bargain/BargainHowTo", false );
			BargainHowTo howto = howtoObj.transform.FindChild( childName ).GetComponent<BargainHowTo>();
			howto.bargainRefresh = ViewMainViewer;
			AudioPlayer.PlaySE( "Select" );
			howto.Draw();
		}

		isExec = false;
	}

	/// <summary>バーゲン一覧画面を開く</summary>
	public void OnClickBargainList( GameObject go )
	{
		if ( isExec )
		{
			return;
		}

		isExec = true;

		if ( ValidateBargain() )
		{
			preOpenDialog();

			GameObject listObj = DialogController.Open( gameObject, "Bargain/BargainList", false );
			BargainList list = listObj.transform.FindChild( childName ).GetComponent<BargainList>();
			list.bargainRefresh = ViewMainViewer;
			AudioPlayer.PlaySE( "Select" );
			list.Draw();
		}

		isExec = false;
	}

	/// <summary>閉じてガチャへ誘導する</summary>
	public void CloseAndGacha()
	{
		// base.Close skips this class's Close override and its voice line.
		GameObject panelMenu = GameObject.Find( "PanelMenu" ).gameObject;
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.GachaCall );
		DialogController.Open( panelMenu, "Gacha/Gacha" , false);
		base.Close( gameObject );
	}

	/// <summary>バーゲンコンディションを更新</summary>
	/// <remarks>バーゲンステータスとマスターデータの更新を行います</remarks>
	private void RefreshBargainCondition()
	{
		// Started by name, so the string must match the coroutine's method name.
		StartCoroutine( "BargainCondition" );
	}

	/// <summary>バーゲンコンディション取得ルーチン</summary>
	private IEnumerator BargainCondition()
	{
		// A refresh requested while busy is dropped.
		if ( isExec )
		{
			yield break;
		}

		isExec = true;

		RequestController req = RequestController.Create( Api.RequestApi.BargainCondition2 );
		req.errorDialogParent = gameObject;
		yield return StartCoroutine( req.SendRequest() );

		// On a request error the title scene loads and isExec stays set.
		if ( req.error )
		{
			SceneLoader.LoadLevel( "Title" );
			yield break;
		}
		BargainStatus.UpdateBargainStatusFromApiResult( req.apiResult );

		Draw();
		isExec = false;
	}

	/// <summary>クローズ</summary>
	public override void Close( GameObject go )
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
		base.Close( go );
	}

	/// <summary>ガチャマスターを選ぶ</summary>
	private GachaMaster FindGachaMaster( string gachaType )
	{
		// Returns the first enabled master of the given type, or null when none is enabled.
		List<Dictionary<string, string>> del= GameData.masterData.GetList( "gacha_master" );
		List<Dictionary<string, string>> data = del.FindAll( (Dictionary<string, string> d) => { return d[ "gacha_type" ] == gachaType; } );
		foreach ( GachaMaster master in data )
		{
			if ( master.isEnable() ){
				return master;
			}
		}

		return null;
	}
}
