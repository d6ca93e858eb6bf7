/*
 * Runs a loading screen made of a progress slider with a digit-sprite percentage, a two-frame
 * character animation and a tappable tips window filled from a server request. Owners push
 * progress through SetSliderValue and call StartGetTips. The GetTipsList coroutine fills the tip
 * list and sets connectionFinished, after which each tap on the window advances to the next tip.
 * Update destroys the whole object once the slider reaches 1 and Time.time has passed MinLoadTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Loading : MonoBehaviour
{
	/// <summary>
	/// ローディングを消すのにかかる最小時間
	/// </summary>
	private const float MinLoadTime = 3f;

	/// <summary>
	/// スライダー
	/// </summary>
	private UISlider slider;

	/// <summary>
	/// ローディング % 一の位
	/// </summary>
	private UISprite loadNum1;

	/// <summary>
	/// ローディング % 十の位
	/// </summary>
	private UISprite loadNum10;

	/// <summary>
	/// ローディング % 百の位
	/// </summary>
	private UISprite loadNum100;

	/// <summary>
	/// アイコン
	/// </summary>
	private UISprite icon;

	/// <summary>
	/// ウインドウ
	/// </summary>
	private UISprite window;

	/// <summary>
	/// ウインドウ画像切り替え用コンポーネント
	/// </summary>
	private UIButton windowButton;

	/// <summary>
	/// キャラクター画像
	/// </summary>
	private UISprite chara;

	/// <summary>
	/// キャラクター画像IDX
	/// </summary>
	private int displayCharaNo;

	/// <summary>
	/// 表示中の数値
	/// </summary>
	private int displayValue;

	/// <summary>
	/// 文
	/// </summary>
	private UILabel word;

	/// <summary>
	/// タップアイコン表示
	/// </summary>
	private GameObject tapIcon;

	/// <summary>
	/// TIPSレイアウト
	/// </summary>
    private Dictionary<TipsType, List<string>> tipsLayout = new Dictionary<TipsType, List<string>>()
    {
        {TipsType.None, new List<string>{"None", "mod_14"}},
        {TipsType.Hint, new List<string>{"tip_jp", "mod_47"}},
        {TipsType.Event, new List<string>{"event_jp", "mod_11"}},
        {TipsType.New, new List<string>{"new_tip_jp", "mod_01"}},
        {TipsType.Stage, new List<string>{"stage_tip_jp", "mod_48"}},
    };

	/// <summary>
	/// TIPSのタイプ
	/// </summary>
	private enum TipsType
	{
		/// <summary>
		/// These values match the numeric "type" of a tip. Any number without a tipsLayout entry
		/// falls back to the None layout.
		/// </summary>
		None = 0,
		Hint = 1,
		Event = 2,
		New = 3,
		Stage = 4,
	}

	/// <summary>
	/// 通信状態を取得
	/// </summary>
	public bool connectionStarted {get; private set;}

	/// <summary>
	/// 通信状態を取得
	/// </summary>
	public bool connectionFinished {get; private set;}

	/// <summary>
	/// TIPSのリスト
	/// </summary>
	private List<Dictionary<string, object>> tipsList;

	/// <summary>
	/// TIPSの数
	/// </summary>
	private int tipsListCount;

	/// <summary>
	/// TIPSのIDX
	/// </summary>
	private int tipsCounter;

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake() {
		tapIcon = transform.FindChild("TapAnimation").gameObject;
		tapIcon.SetActive(false);
	}

	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		slider = transform.Find("SliderView").GetComponent<UISlider>();
		loadNum1 = transform.Find("Sprite1").GetComponent<UISprite>();
		loadNum10 = transform.Find("Sprite10").GetComponent<UISprite>();
		loadNum100 = transform.Find("Sprite100").GetComponent<UISprite>();
		chara = transform.Find("Chara").GetComponent<UISprite>();
		icon = transform.Find("Icon").GetComponent<UISprite>();
		windowButton = transform.Find("Window").GetComponent<UIButton>();
		window = transform.Find("Window").GetComponent<UISprite>();
		word = transform.Find("WordLabel").GetComponent<UILabel>();
		word.text = string.Empty;

		// Time.time floored mod 2 is 0 or 1, so starting at 1 makes the first frame-0 second set
		// the sprite.
		displayCharaNo = 1;
		// -1 never equals a computed percentage, so the first real change always draws the digits.
		displayValue = -1;
		SetSliderValue(0);

		// 画像を空にしておく
		icon.spriteName = "None";
		window.spriteName = "None";

		// コライダーサイズを画面全体に設定
		BoxCollider box = transform.Find("Window").GetComponent<BoxCollider>();
		// The window collider covers Screen.width by Screen.height, so a tap anywhere on it
		// reaches OnClickTips.
		box.size = new Vector3(Screen.width, Screen.height, 0f);

		UIEventListener.Get(window.gameObject).onClick = OnClickTips;

		connectionStarted = false;
		connectionFinished = false;
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		UpdateAnimation();

		// 経過時間が経って経過バーが100%に達していたら
		if (Time.time > MinLoadTime && slider.value >= 1f)
		{
			// Time.time counts from game start, so the 3 second minimum is measured from there,
			// not from when this screen appeared.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// 数値の更新
	/// </summary>
	private void UpdatePercentageNumber()
	{
		// For example, 0.473 gives 47: the ones digit is 7, the tens digit 4 and the hundreds
		// digit is hidden. 1.0 gives 100, drawn as 1, 0, 0.
		var number = Mathf.FloorToInt(slider.value * 100);
		if (displayValue == number)
		{
			return;
		}

		displayValue = number;

		loadNum1.spriteName = string.Format("score_num_{0}", number % 10);
		number /= 10;

		if (number > 0)
		{
			loadNum10.alpha = 1;
			loadNum10.spriteName = string.Format("score_num_{0}", number % 10);
			number /= 10;
		}
		else
		{
			loadNum10.spriteName = "None";
		}

		if (number > 0)
		{
			loadNum100.alpha = 1;
			loadNum100.spriteName = string.Format("score_num_{0}", number);
		}
		else
		{
			loadNum100.spriteName = "None";
		}
	}

	/// <summary>
	/// ローディングアニメーションの更新
	/// </summary>
	private void UpdateAnimation()
	{
		// Switches between sprite 1 and sprite 2 once per second of Time.time, and writes the name
		// only when the frame changes.
		var charaNo = Mathf.FloorToInt(Time.time) % 2;
		if (displayCharaNo != charaNo)
		{
			displayCharaNo = charaNo;
			chara.spriteName = string.Format("loadind2_chr{0}", displayCharaNo + 1);
		}
	}

	/// <summary>
	/// TIPSを取得
	/// </summary>
	private IEnumerator GetTips()
	{
		var request = RequestController.Create(Api.RequestApi.LoadingAnnounce);
		request.errorDialogParent = transform.parent.gameObject;
		yield return StartCoroutine( request.SendRequest() );

		var dic = request.apiResult;

		word.text = dic["text"].ToString().Replace("<br>", "\n");
        var type = (TipsType)dic["type"].ToInt();
        if (!tipsLayout.ContainsKey(type))
        {
            type = TipsType.None;
        }
        icon.spriteName = tipsLayout[type][0];
        window.spriteName = tipsLayout[type][1];

		connectionFinished = true;
	}

	/// <summary>
	/// スライダー値の設定
	/// </summary>
	/// <param name="value"></param>
	public void SetSliderValue(float value)
	{
		// An equal value returns before UpdatePercentageNumber, so setting the same value does not
		// redraw the digits.
		if (slider.value == value)
		{
			return;
		}
		slider.value = value;
		UpdatePercentageNumber();
	}

	/// <summary>
	/// TIPS取得開始
	/// </summary>
	public void StartGetTips()
	{
		connectionStarted = true;
		// connectionFinished is cleared so taps are ignored until GetTipsList finishes. The
		// coroutine is started by name, so StopCoroutine("GetTipsList") can stop it.
		connectionFinished = false;
		StartCoroutine("GetTipsList");
	}

	/// <summary>
	/// TIPS一覧データを取得
	/// </summary>
	private IEnumerator GetTipsList ()
	{
		var request = RequestController.Create(Api.RequestApi.LoadingAnnounceList);
		request.errorDialogParent = transform.parent.gameObject;
		yield return StartCoroutine( request.SendRequest() );

		var dic = request.apiResult;
		// "tips_list" must be a List<object>, or the cast throws.
		tipsList = Util.ConvertListObjectToDictionary ((List<object>)dic["tips_list"]);

		// The counter and count are reset together, so after a refetch the display starts again
		// from the first tip.
		tipsCounter = 0;
		tipsListCount = tipsList.Count;
		SetTips ();

		connectionFinished = true;
	}

	/// <summary>
	/// ウィンドウをクリックした時
	/// </summary>
	/// <param name="go"></param>
	public void OnClickTips(GameObject go)
	{
		if(!connectionFinished)
		{
			return;
		}

		// The index only increases here, and SetTips wraps it to 0 at tipsListCount. With 4 tips,
		// successive taps show 1, 2, 3, 0.
		tipsCounter++;
		SetTips ();
	}

	/// <summary>
	/// TIPSの表示
	/// </summary>
	private void SetTips ()
	{
		// Before a list exists, or when it is empty, the window is left as it is and the tap icon
		// stays hidden from Awake.
		if(tipsList == null)
		{
			return;
		}

		if(tipsListCount == 0)
		{
			return;
		}

		if (tipsCounter >= tipsListCount)
		{
			tipsCounter = 0;
		}

		// タップ対象IDをセット
		TipsType type = (TipsType)tipsList[tipsCounter]["type"].ToInt();
        if (!tipsLayout.ContainsKey(type))
        {
            type = TipsType.None;
		}

        icon.spriteName = tipsLayout[type][0];
        window.spriteName = tipsLayout[type][1];
		// Every button state gets the same window sprite, so the image does not change on hover or
		// press.
		windowButton.hoverSprite = tipsLayout[type][1];
		windowButton.pressedSprite = tipsLayout[type][1];
		windowButton.disabledSprite = tipsLayout[type][1];
		windowButton.normalSprite = tipsLayout[type][1];

		// "<br>" markers in the tip text become newlines for the label.
		word.text = tipsList[tipsCounter]["text"].ToString().Replace("<br>", "\n");
		tapIcon.SetActive(true);
	}
}
