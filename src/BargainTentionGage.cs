/*
 * Drives a point gauge: after Draw sets it up, Update polls the shared additionalStore for a
 * changed bargain_id or point total. It either redraws the gauge at once through ViewGage or, when
 * isMoveGage is set, points rose and bargain_moving_gage is non-zero, runs a four-state machine
 * that animates the slider from the old total to the new one. One full gauge equals
 * gageParentPoint, and each full gauge adds one to the count on the icon bag. SetTentionGageColor
 * swaps background and foreground sprites between odd and even counts. Update does nothing until
 * Draw sets isValidate.
 */
using System.Linq;
using UnityEngine;

public class BargainTentionGage : MonoBehaviour
{
	private enum State
	{
		Construct,
		Initialize,
		MoveSlider,
		PopUp
	}

	public bool isEnableButton = false;
	public bool isMoveGage = false;
	/// <summary>
	/// Starts at -1 so the first polled id always differs, which forces RefreshBargainStatus on the
	/// first frame after Draw.
	/// </summary>
	private int bargainId = -1;
	/// <summary>
	/// -1 means not yet known: RefreshBargainStatus loads the user's points only while this is
	/// negative, so a value passed to Draw takes precedence.
	/// </summary>
	private int bargainPoint = -1;
	/// <summary>
	/// Total before the latest change; InitializeEnter starts the slider animation from here.
	/// </summary>
	private int bargainPointBefore;
	private int dailyMaxTotalPoint;
	/// <summary>
	/// Points per full gauge, set by RefreshBargainStatus.
	/// </summary>
	private int gageParentPoint;
	/// <summary>
	/// Gates Update; RefreshBargainStatus clears it and restores it only when the bargain is
	/// enabled, so a disabled bargain stops polling.
	/// </summary>
	private bool isValidate = false;

	private UISlider uiSlider;
	private GameObject foreground;
	private UILabel labelGageName;
	private UILabel labelGageNormal;
	private UILabel labelGageMax;

	#region 自前スライダー
	/// <summary>
	/// Stepped only while isMove is true; SliderMacine registers its states each time an animation
	/// begins.
	/// </summary>
	private StateMachine<State> stateMacine = new StateMachine<State>();
	private bool isMove = false;
	private bool isCheckGageMax = false;
	private bool isCheckTentionMax = false;
	private float gageSlideMax = 1.0f;	// UIの作りでスライダーの最大値は1.0固定。
	private float moveGageSecond = 2.0f;
	private float movePopUpSecond = 3.0f;
	/// <summary>
	/// Slider value at which the next full gauge is counted; reset to 1.0 by ConstructEnter and
	/// raised by gageSlideMax at each crossing.
	/// </summary>
	private float gageCountUp = 1.0f;
    public GameObject parentObj;
	#endregion

	//カスカべ-phase2-start
	private int gachaCount = 0;
	TweenColor tc;
	TweenScale ts;
	public void Draw( int setBargainPoint = -1 )
	{
		// Seeds the three keys so the int.Parse reads in Update find a value.
		if ( !  GameData.userData.additionalStore.ContainsKey( "bargain_id" ) ){ GameData.userData.additionalStore[ "bargain_id" ] = 0; }
		if ( !  GameData.userData.additionalStore.ContainsKey( "bargain_moving_gage" ) ){ GameData.userData.additionalStore[ "bargain_moving_gage" ] = 0; }
		if ( !  GameData.userData.additionalStore.ContainsKey( "bargain_refresh" ) ){ GameData.userData.additionalStore[ "bargain_refresh" ] = 0; }
		if ( setBargainPoint > -1 ) { bargainPoint = setBargainPoint; }
		uiSlider = transform.FindChild( "Slider" ).GetComponent<UISlider>();
		isMove = false;
		// isMove is cleared, so any running animation stops being stepped and polling resumes.
		isValidate = true;

		// Creates the icon bag tween that ViewIconBag later starts through kasukabeAnimation.
		initOfKasukabe();
	}

	void Update()
	{
		if( !isValidate ){ return; }

		if( isMove )
		{
			stateMacine.Update();		// 自前スライダー制御
		}
		else
		{
			// テンションゲージを動かす前に数値の確認を行う

			// バーゲンIDが変化した場合、ステータスを取り直す
			int currentId = int.Parse( GameData.userData.additionalStore[ "bargain_id" ].ToString( ) );
			// Returns after the refresh, so any point change is handled on a later frame against
			// the new settings.
			if ( currentId != bargainId ) {
				bargainId = currentId;
				RefreshBargainStatus();
				return;
			}

			// 所持バーゲンポイントが変化している
			int currentPoint = int.Parse( GameData.userData.additionalStore[ Api.Key.BargainPoint ].ToString() );
			if ( currentPoint != bargainPoint )
			{
				// 自前スライダー --------------
				if( isMoveGage  && ( currentPoint > bargainPoint )){		// 自前スライダーを表示するためにisMoveGageをtrueに設定でき、所持ポイントが増えている場合スライダー移動

					// When the flag is 0 this returns without touching bargainPoint, so the change
					// stays pending and is retried each frame; resetting the flag to 0 lets one
					// flag start only one animation.
					int isNowBargain = int.Parse( GameData.userData.additionalStore[ "bargain_moving_gage" ].ToString() );
					if(isNowBargain == 0)
					{
						return;
					}
					GameData.userData.additionalStore[ "bargain_moving_gage" ] = 0;

					// E.g. 250 held, 420 now: the animation runs from 250 to 420.
					bargainPointBefore = bargainPoint;
					bargainPoint = currentPoint;

					SliderMacine();			// 自前スライダー
					isMove = true;
				}
				else {											// ゲージ（テンション）を動かさない
					// Falling points, or animation not enabled: the gauge jumps straight to the
					// new value.
					bargainPointBefore = bargainPoint;
					bargainPoint = currentPoint;

					ViewGage( bargainPoint );
					isMove = false;
				}
				return;
			}

			if( !isMove ){		// ゲージ（テンション）が動いていない場合
				// With 0 points nothing else triggers a redraw, so this catches the max flags
				// flipping, e.g. when BargainTotalPoint in userData reaches dailyMaxTotalPoint;
				// bargainPoint already equals currentPoint here.
				if( bargainPoint == 0 ){			// 所持バーゲンポイントが0の場合
					if( ( isCheckGageMax != IsGageMax() ) || ( isCheckTentionMax != IsTentionMax() ) ){														// ゲージまたはテンションの最大値判定が変化している
						bargainPointBefore = bargainPoint;
						bargainPoint = currentPoint;

						ViewGage( bargainPoint );
					}
				}
			}
		}
	}

	// バーゲンの変化に応じてテンションゲージの表示を更新する
	private void RefreshBargainStatus() {

		// Polling stops while the status is read; on a disabled bargain it stays off, the label
		// box is hidden and bargain_refresh is set to 1.
		isValidate = false;
		BargainStatus bargainStatus = new BargainStatus();
		if( bargainStatus.IsBargainEnable() ) // 本日のセール画面を表示可能
		{
			// BargainStatusよりデータ取得
			BargainSetting bargainSetting = bargainStatus.GetBargainSetting();
			GachaMaster gachaMasterSilver = bargainStatus.GetGachaSilver();
			GachaMaster gachaMasterGold = bargainStatus.GetGachaGold();

			// パラメータ格納
			dailyMaxTotalPoint = bargainSetting.daily_max_total_point;
			// The larger of the two prices, 0 for a missing one; e.g. silver 100 and gold 300 give
			// 300 points per full gauge.
			gageParentPoint = Mathf.Max( gachaMasterSilver != null ? gachaMasterSilver.price : 0, gachaMasterGold != null ? gachaMasterGold.price : 0 );

			if ( bargainPoint < 0 ){ bargainPoint = bargainStatus.GetUserBargainPoint(); }	// 所持ポイント

			ViewGage( bargainPoint );	// ゲージ再表示
			isValidate = true;
		}
		else
		{
			GameObject boxBg = transform.FindChild( "BG/Label" ).gameObject;
			boxBg.SetActive( false );
			GameData.userData.additionalStore[ "bargain_refresh" ] = 1;
		}
	}

	/// <summary>テンションゲージ 規定値に達しているかの判定</summary>
	private bool IsGageMax() { return (bargainPoint >= dailyMaxTotalPoint); }

	/// <summary>テンション 規定値に達しているかの判定</summary>
	private bool IsTentionMax() { return (GameData.userData.GetInt( Api.Key.BargainTotalPoint ) >= dailyMaxTotalPoint); }

	/// <summary>ゲージ再表示</summary>
	private void ViewGage( int point )
	{
		int gageNowPoint = 0;			//テンションゲージ所持pt
		int possessIcon = 0;			//所持数
		float sliderFlatio = 0.0f;;		//スライダー率

		// Saved so Update can tell when either flag changes.
		isCheckGageMax = IsGageMax();
		isCheckTentionMax = IsTentionMax();
		// At the daily maximum the label shows a full gauge, the slider is emptied and the bag
		// shows every completed gauge.
		if( isCheckGageMax )
		{
			gageNowPoint = gageParentPoint;
			possessIcon = point / gageParentPoint;
			sliderFlatio = 0.0f;
		}
		else if( ( bargainPoint > 0 ) && ( gageParentPoint > 0 ) )
		{
			// E.g. 250 points with 100 per gauge: 50 shown, 2 on the bag, slider 0.5; with 0
			// points or no price all three stay 0.
			gageNowPoint = point % gageParentPoint;
			possessIcon = point / gageParentPoint;
			sliderFlatio = (float) gageNowPoint / gageParentPoint;
		}

		// ゲージの色変更
		SetTentionGageColor(possessIcon);

		//カスカべ-phase2-end

		foreground = transform.FindChild( "Foreground" ).gameObject;
		labelGageName = transform.FindChild( "BG/LabelGageName" ).GetComponent<UILabel>();
		labelGageNormal = transform.FindChild( "BG/Label/LabelGageNormal" ).GetComponent<UILabel>();
		labelGageMax = transform.FindChild( "BG/Label/LabelGageMax" ).GetComponent<UILabel>();

		ViewIconBag( possessIcon, isCheckGageMax );
		ViewGageLabel( gageNowPoint, isCheckGageMax, isCheckTentionMax );
		ViewGageSlider( sliderFlatio, isCheckGageMax );

		if( isEnableButton )
		{
			// Assigning onClick replaces the handler, so repeated redraws do not stack clicks.
			UIEventListener.Get( gameObject ).onClick = OnClickBargain;
			GameObject popUpBg = transform.FindChild( "BG/PopUp" ).gameObject;
			UIEventListener.Get( popUpBg ).onClick = OnClickBargain;
		}
	}

	/// <summary>
	/// Shows either the normal or the max count label, writes the count into it, and starts the bag
	/// tween only for a count above 0.
	/// </summary>
	private void ViewIconBag( int gachaCount, bool isMax = false )
	{
		GameObject boxBg = transform.FindChild( "BG/Label" ).gameObject;
		GameObject gachaCntLabel = transform.FindChild( "BG/IconBag/LabelPoint" ).gameObject;
		GameObject gachaCntMaxLabel = transform.FindChild( "BG/IconBag/LabelPointMax" ).gameObject;
		GameObject showLabel;

		if( isMax )
		{
			gachaCntLabel.SetActive( false );
			gachaCntMaxLabel.SetActive( true );
			showLabel = gachaCntMaxLabel;
		}
		else
		{
			gachaCntMaxLabel.SetActive( false );
			gachaCntLabel.SetActive( true );
			showLabel = gachaCntLabel;
		}

		//カスカべ-phase2-start
		showLabel.GetComponent<UILabel>().text = gachaCount.ToString();
		boxBg.SetActive( true );

		// カスカべ-phase2-カスカべアニメーション開始
		kasukabeAnimation( gachaCount > 0 ? true : false );
		//カスカべ-phase2-end
	}

	/// <summary>ゲージ</summary>
	private void ViewGageLabel( int gachaGagePointNow, bool isGageMax = false, bool isTentionMax = false )
	{
		// Both maxima reached: only the max label has text. Only the total maximum reached: a
		// highlighted name plus current/per-gauge points. Otherwise: the normal name plus the same
		// fraction.
		if( isGageMax && isTentionMax )
		{
			labelGageName.text = string.Empty;
			labelGageMax.text = L10n.Get( "今日のテンションMAX！" );
			labelGageNormal.text = string.Empty;
		}
		else if( isTentionMax )
		{
			labelGageMax.text = string.Empty;
			labelGageName.text = L10n.Get( "[ffd700]今日のテンションMAX！[-]" );
			labelGageNormal.text = string.Format( "{0}/{1}", gachaGagePointNow, gageParentPoint );
		}
		else
		{
			labelGageMax.text = string.Empty;
			labelGageName.text = L10n.Get( "[ffffff]みさえテンション[-]" );
			labelGageNormal.text = string.Format( "{0}/{1}", gachaGagePointNow, gageParentPoint );
		}
	}

	private void ViewGageSlider( float sliderValue, bool isMax = false )
	{
		// The foreground is hidden at 0 or below and shown for any positive value.
		if( sliderValue > 0 )
		{
			foreground.SetActive( true );
		}
		else
		{
			foreground.SetActive( false );
		}

		uiSlider.value = sliderValue;
	}

	/// <summary>バーゲン申込み</summary>
	public void OnClickBargain( GameObject go )
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Bargain );
		// parentObj is a public field and must be assigned for the dialog to open under it.
		DialogController.Open( parentObj, "Bargain/BargainTop", false );
	}
	private void SliderMacine()
	{
		// Enter callbacks run on SetState; the update callbacks run from stateMacine.Update in
		// Update.
		stateMacine.Add( State.Construct, ConstructEnter );
		stateMacine.Add( State.Initialize, InitializeEnter );
		stateMacine.Add( State.MoveSlider, MoveSliderEnter, MoveSliderUpdate );
		stateMacine.Add( State.PopUp, PopUpEnter, PopUpUpdate );
		stateMacine.SetState( State.Construct );
	}

	// ステート
	private void ConstructEnter()
	{
		// 自前スライダー
		gageStart = 0;
		gageEnd = 0;
		elpsedTime = 0;
		gachaCount = 0;
		gageCountUp = 1.0f;

		// Caches the popup parts used by the later states, then moves straight on to Initialize.
		popUpObj = transform.FindChild( "BG/PopUp" ).gameObject;
		popUpSprite = popUpObj.GetComponent<UISprite>();
		popUpLavel = popUpObj.transform.FindChild( "LabelPointText" ).GetComponent<UILabel>();

		stateMacine.SetState( State.Initialize );
	}

	private void InitializeEnter()
	{
		// ゲージの現在のスライダー域~移動後のスライダー域までの間を移動させる
		float possessGageBefore = bargainPointBefore % gageParentPoint;
		float moveGageValue = (float)(bargainPoint - bargainPointBefore) / gageParentPoint;

		gageStart = (float) ( possessGageBefore / gageParentPoint );
		gageEnd = gageStart + moveGageValue;
		gachaCount = bargainPointBefore / gageParentPoint;
		SetTentionGageColor(gachaCount);

		stateMacine.SetState( State.MoveSlider );
	}

	private float gageStart = 0.0f;
	private float gageEnd = 0.0f;
	private float elpsedTime = 0.0f;
	private GameObject popUpObj;
	private UISprite popUpSprite;
	private UILabel popUpLavel;

	// テンションスライダー移動
	private void MoveSliderEnter()
	{
		popUpLavel.color = Color.white;
		popUpLavel.text = L10n.Get( "[573317]みさえテンションが上がったよ！" );

		popUpSprite.alpha = 1;
		popUpObj.SetActive( true );
	}

	// テンションスライダー移動
	private void MoveSliderUpdate()
	{
		// Lerp clamps t at 1, so gageValue reaches gageEnd once moveGageSecond (2 s) has passed;
		// the final ViewGage then draws exact values and the popup state begins.
		float gageValue = Mathf.Lerp( gageStart, gageEnd, (float) ( elpsedTime / moveGageSecond ) );

		if( gageValue >= gageEnd )
		{
			ViewGage( bargainPoint );
			stateMacine.SetState( State.PopUp );
		}
		else
		{
			// The fractional part is the position within the current gauge; e.g. 1.37 gives slider
			// 0.37 and label 37 with 100 per gauge. The slider value is truncated to three
			// decimals.
			float value = gageValue % gageSlideMax;
			ViewGageSlider( Mathf.FloorToInt( value * 1000 ) / 1000f );
			ViewGageLabel( (int) (value * gageParentPoint) );

			// ゲージMAXごとにガチャブックを増やす
			if( gageValue > gageCountUp )
			{
				gachaCount++;
				ViewIconBag( gachaCount );		// ガチャブック
				gageCountUp += gageSlideMax;

				SetTentionGageColor(gachaCount);
			}
		}

		// Added after drawing, so the first frame shows gageStart.
		elpsedTime += Time.deltaTime;
	}

	private void PopUpEnter()
	{
		elpsedTime = 0;
		popUpLavel.color = Color.white;
		popUpLavel.text = L10n.Get( "[ff2d50]いますぐタップ！" );
	}

	private void PopUpUpdate()
	{
		elpsedTime += Time.deltaTime;
		// The popup stays fully opaque while more than 1 s remains of movePopUpSecond (the first 2
		// s). Alpha then equals the remaining time and fades from 1 to 0; past 3 s it is hidden
		// and isMove returns Update to polling.
		if( movePopUpSecond - elpsedTime > 1.0f )
		{
			return;
		}

		popUpSprite.alpha = movePopUpSecond - elpsedTime;

		if( elpsedTime > movePopUpSecond ){
			isMove = false;
			popUpObj.SetActive( false );
			return;
		}
	}

	#region テンションスライダー関連　処理 (kasukabe)
	private void initOfKasukabe()
	{

		// The tween is added disabled; kasukabeAnimation turns it on.
		ts = transform.FindChild( "BG/IconBag" ).gameObject.AddComponent<TweenScale>();
		ts.from = new Vector3( 1.0f, 1.0f, 1.0f );
		ts.to = new Vector3( 1.2f,1.2f, 1.2f );
		ts.style =  UITweener.Style.Loop;

		ts.duration = 4.0f;
		ts.animationCurve = new AnimationCurve( new Keyframe( 0, 0.0003271156f, 20.73162f, 20.73162f ) , new Keyframe( 0.2001110f, -0.009721405f, -19.76124f, 3.66331530f ), new Keyframe( 0.3515289f, -0.002411354f, -3.155602f, 0.0f ), new Keyframe(1f,0.0f,0.0f,0.0f)  );
		ts.enabled = false;

	}

	// アニメーションをキックする 引数はtrue:動きます、false:動きません
	public void kasukabeAnimation( bool sw )
	{
		// When enabled, the loop restarts from its beginning each time.
		ts.enabled = sw;
		if(sw){
			ts.ResetToBeginning();
			ts.PlayForward();
		}
	}

	private GameObject tensionGageBGObj;
	private UISprite tensionGageBG;
	private UISprite foregroundSprite;
	/// <summary>
	/// Looks the sprites up on first use and caches them. Count 0 hides the background and resets
	/// the foreground. Otherwise the two sprite names swap with the count's parity, e.g. 3 gives
	/// background gauge_pk and foreground gauge_bl.
	/// </summary>
	private void SetTentionGageColor(int gachaCount ) {
		if ( tensionGageBGObj == null ) { tensionGageBGObj = gameObject.transform.FindChild( "BG/TensionGageBG" ).gameObject; }
		if ( tensionGageBG == null ) { tensionGageBG = tensionGageBGObj.GetComponent<UISprite>(); }
		if ( foregroundSprite == null ) { foregroundSprite = gameObject.transform.FindChild( "Foreground" ).GetComponent<UISprite>(); }

		if ( gachaCount > 0 ) {
			tensionGageBGObj.SetActive( true );
			if ( gachaCount % 2 == 0 ) {
				tensionGageBG.spriteName = "gauge_bl";
				foregroundSprite.spriteName = "gauge_pk";
			} else {
				tensionGageBG.spriteName = "gauge_pk";
				foregroundSprite.spriteName = "gauge_bl";
			}
		} else {
			foregroundSprite.spriteName = "gauge_pk";
			tensionGageBGObj.SetActive( false );
		}
	}
	#endregion
	//カスカべ-phase2-end

}
