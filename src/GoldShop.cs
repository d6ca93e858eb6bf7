/*
 * Runs the gold-ball purchase dialog. Start lays out the shop tabs according to starter-set state,
 * fills each payment_coin button's name, price and bonus text from master data, and wires the
 * background and five purchase buttons. Update shows or hides the tabs on its first frame, and
 * again whenever isButtonView is cleared. While a coin bonus is active, Update also refreshes the
 * countdown and hides the bonus text once the store flag turns off. A purchase tap starts
 * PurchaseStatusCheck, which asks the server for a maintenance message and then opens either the
 * confirm dialog or a message dialog. isOnClick is first set at the end of Start and is cleared
 * during a request, so closing, tab switches and purchases are ignored until wiring is done and
 * while a request runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoldShop : DialogBase
{
	/// <summary>
	/// Clearing this (GoldShortage does) makes the next Update rerun SetViewButton; it is set back
	/// to true as soon as that happens.
	/// </summary>
	public bool isButtonView = false;
	/// <summary>
	/// Set in Start only when free items are enabled in ad data and the dialog is not in mutate
	/// mode; the free-item button itself is hidden in both cases.
	/// </summary>
	public bool freeItemGetButtonView = false;
	/// <summary>
	/// In mutate mode the tabs are hidden, shop dialogs are parented under MutateMode, and opened
	/// dialogs are moved to the NGUIPanel layer.
	/// </summary>
	public bool isMutated = false;

	/// <summary>
	/// Fired from Close before the base close, so the opener can react when the shop is dismissed
	/// through Close.
	/// </summary>
	public ClickCloseEvent clickCloseEvent = null;

	private GameObject freeItemGetButtonObj;
	private UILabel uiRemaintime;
	/// <summary>
	/// Copied from the store flag in Start; Update compares it with the live flag to detect the
	/// moment the bonus ends.
	/// </summary>
	private bool isCoinAddition = false;
	/// <summary>
	/// Handlers that check this return early, which blocks double taps and calls made before Start
	/// has finished.
	/// </summary>
	private bool isOnClick = false;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake(){
		GameObject oldBag = transform.FindChild("regal").gameObject;
		oldBag.SetActive(false);
	}

	// Use this for initialization
	protected override void Start ()
	{
		// 購入できない期間なら期間外アラートを表示
		MaintePurchase();

		// スターターセットを購入していない場合
		if (!GameData.userData.additionalStore.ContainsKey("isStarterSet") || bool.Parse(GameData.userData.additionalStore["isStarterSet"].ToString()) == false) {

			// Without a starter-set purchase the set tab is hidden and the other three tabs are
			// spaced 230 units apart at y 178, leaving no gap.
			Transform goldButton = transform.Find("goldButton");
			Transform medalButton = transform.Find("medalButton");
			Transform bagButton = transform.Find("bagButton");
			Transform setButton = transform.Find("setButton");

			goldButton.transform.localPosition = new Vector3(-230,178,0);
			medalButton.transform.localPosition = new Vector3(0,178,0);
			bagButton.transform.localPosition = new Vector3(230,178,0);

			setButton.gameObject.SetActive(false);
		}

		// きんのたま追加
		if (!GameData.userData.additionalStore.ContainsKey("isCoinAddition") || bool.Parse(GameData.userData.additionalStore["isCoinAddition"].ToString()) == false) {

			// uiRemaintime is only looked up in the else branch, so it stays null here; Update
			// reads it only while isCoinAddition is true.
			transform.FindChild("Remaintime").gameObject.SetActive(false);

		} else {
			uiRemaintime = transform.FindChild("Remaintime/Label").gameObject.GetComponent<UILabel>();
			isCoinAddition = true;

		}

		// 課金設定テキスト
		foreach (PaymentCoin record in GameData.masterData.GetList("payment_coin")) {

			// Each record maps to children named by its id: id 3 reads button3/description,
			// button3/label and button3/price.
			UILabel uiDescription = transform.FindChild("button" + record.id + "/description").gameObject.GetComponent<UILabel>();
			UILabel uiLabel = transform.FindChild("button" + record.id + "/label").gameObject.GetComponent<UILabel>();
			UILabel uiPrice = transform.FindChild("button" + record.id + "/price").gameObject.GetComponent<UILabel>();
			
			uiLabel.text = record.name;
			// Cleared first so that only a matching bonus entry below writes a description.
			uiDescription.text = "";
			uiPrice.text = record.price;

			// きんのたま追加を行っていない場合に消し込む処理
			if (!isCoinAddition) {
				transform.FindChild("button" + record.id + "/addition").gameObject.SetActive(false);
			} else {

				// 対象の課金きんのたま数を追加で獲得できる設定になっているか監視
				bool isAdding = false;
				// CoinAdditionAmount is read as a list of dictionaries with payment_coin_id and
				// amount keys. For example, {payment_coin_id: 2, amount: 5} sets button2's
				// description to "(+5こ)". If several entries match, the last one wins.
				foreach (Dictionary<string, object> coinAddition in (List<object>)GameData.userData.additionalStore ["CoinAdditionAmount"]) {

					if (int.Parse(coinAddition ["payment_coin_id"].ToString()) == record.id) {
						
						isAdding = true;
						uiDescription.text = L10n.Format("(+{0}こ)",coinAddition["amount"].ToString());
					}
				}
				
				// A button with no matching entry keeps an empty description, and its addition
				// badge is hidden.
				if (!isAdding) {
					transform.FindChild("button" + record.id + "/addition").gameObject.SetActive(false);
				}
			}
		}

		// フリー商品獲得用ボタン
		freeItemGetButtonObj = transform.FindChild("freeItemGet").gameObject;
		if (GameData.adData.free_item_metaps == true && freeItemGetButtonObj != null && isMutated == false) {
			freeItemGetButtonView = true;
			freeItemGetButtonObj.SetActive(false);
		}
		// Runs after the check above, so the free-item button is hidden whatever the ad flag is.
		freeItemGetButtonObj.SetActive(false);

		// イベントリスナーのセット
		GameObject background = transform.FindChild("BG/Button").gameObject;
		GameObject button1 = transform.FindChild("button1").gameObject;
		GameObject button2 = transform.FindChild("button2").gameObject;
		GameObject button3 = transform.FindChild("button3").gameObject;
		GameObject button4 = transform.FindChild("button4").gameObject;
		GameObject button5 = transform.FindChild("button5").gameObject;

		// Buttons 1–5 pass their own number to OpenConfirm, where it is matched against
		// payment_coin ids.
		UIEventListener.Get(background).onClick = Close;
		UIEventListener.Get(button1).onClick = OnClickButton1;
		UIEventListener.Get(button2).onClick = OnClickButton2;
		UIEventListener.Get(button3).onClick = OnClickButton3;
		UIEventListener.Get(button4).onClick = OnClickButton4;
		UIEventListener.Get(button5).onClick = OnClickButton5;
		isOnClick = true;

	}

	/// <summary>
	/// Sets the view button.
	/// </summary>
	private void SetViewButton() {

		// Called from Update, so fields the opener sets right after opening, such as isMutated,
		// are already in place. The set tab appears only when the starter set has been bought.
		GameObject goldButton = transform.FindChild("goldButton").gameObject;
		GameObject medalButton = transform.FindChild("medalButton").gameObject;
		GameObject bagButton = transform.FindChild("bagButton").gameObject;
		GameObject setButton = transform.FindChild("setButton").gameObject;

		if (isMutated == true) {

			goldButton.SetActive(false);
			medalButton.SetActive(false);
			bagButton.SetActive(false);
			setButton.SetActive(false);

		} else {
			goldButton.SetActive(true);
			medalButton.SetActive(true);
			bagButton.SetActive(true);


			// スターターパックについて購入済みの場合ボタン追加
			if (GameData.userData.additionalStore.ContainsKey("isStarterSet") && bool.Parse(GameData.userData.additionalStore["isStarterSet"].ToString()) == true) {
				setButton.SetActive(true);
			}
		}

	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update ()
	{
		
		if (!isButtonView) {
			isButtonView = true;
			SetViewButton();
		}

		if (isCoinAddition) {
			
			// When the flag turns off mid-session, the countdown, descriptions and badges are
			// hidden, and isCoinAddition is cleared so this branch runs once.
			if (!GameData.userData.additionalStore.ContainsKey("isCoinAddition") || bool.Parse(GameData.userData.additionalStore["isCoinAddition"].ToString()) == false) {

				transform.FindChild("Remaintime").gameObject.SetActive(false);

				foreach (PaymentCoin record in GameData.masterData.GetList("payment_coin")) {
					transform.FindChild("button" + record.id + "/description").gameObject.GetComponent<UILabel>().text = "";
					transform.FindChild("button" + record.id + "/addition").gameObject.SetActive(false);
				}

				isCoinAddition = false;


			} else {

				// CoinAdditionLimit is parsed as an int and formatted by Util.LastTimestampText on
				// every frame.
				uiRemaintime.text = Util.LastTimestampText(int.Parse(GameData.userData.additionalStore["CoinAdditionLimit"].ToString()));

			}
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy ()
	{
	}

	/// <summary>
	/// Close the specified go.
	/// </summary>
	/// <param name="go">Go.</param>
	public override void Close (GameObject go)
	{
		// Blocked before Start has finished and while a purchase request is running.
		if (!isOnClick) {
			return;
		}

		if (clickCloseEvent != null) {
			clickCloseEvent();
		}

		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);
		base.Close (go);
	}
	
	/// <summary>
	/// Each handler's number is used as a payment_coin id.
	/// </summary>
	public void OnClickButton1(GameObject go)
	{
		OpenConfirm (1);
	}
	
	public void OnClickButton2(GameObject go)
	{
		OpenConfirm (2);
	}
	
	public void OnClickButton3(GameObject go)
	{
		OpenConfirm (3);
	}
	
	public void OnClickButton4(GameObject go)
	{
		OpenConfirm (4);
	}

	public void OnClickButton5(GameObject go)
	{
		OpenConfirm (5);
	}

	public void OnClickButton6()
	{
	}

	public void OnClickButton7()
	{
	}

	public void OnClickFreeItemGetButton(){
	}

	/// <summary>
	/// AndroidのOfferWallを開く(metaps or CaRewardの
	/// </summary>
	private void ShowAndroidOfferWall(){
		if (Util.CheckRatioCaReward()) {
			ShowCaRewardWall ();

		} else {
			ShowMetapsWall ();

		}
	}

	/// <summary>
	/// Metapsのオファーウォールを開く
	/// </summary>
	private void ShowMetapsWall(){
	}

	/// <summary>
	/// CaRewardのオファーウォールを開く
	/// </summary>
	private void ShowCaRewardWall(){
	}


	/// <summary>
	/// Parents under MutateMode in mutate mode; otherwise uses PanelMenu, falling back to
	/// LoginPanel. If neither exists, this dialog closes itself and null is returned.
	/// </summary>
	private GameObject GetModalParent ()
	{
		if (isMutated) {
			return GameObject.Find ("MutateMode");
		}

		GameObject obj = GameObject.Find ("PanelMenu");
		if (obj == null) {
			obj = GameObject.Find ("LoginPanel");
		}
		if (obj == null) {
			// メニュー画面がないなら閉じる
			Close (gameObject);
		}

		return obj;
	}

	public void OnClickMedalButton ()
	{
		if (!isOnClick) {
			return;
		}
		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Medal);
		GameObject modalParentObj = GetModalParent ();
		DialogController.Open (modalParentObj, "Medal/MedalShop", false);
		// base.Close skips this class's Close, so switching tabs neither fires clickCloseEvent nor
		// plays the close voice.
		base.Close (gameObject);
	}

	public void OnClickBagButton ()
	{
		if (!isOnClick) {
			return;
		}
		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Bag);
		GameObject modalParentObj = GetModalParent ();
		DialogController.Open (modalParentObj, "Bag/BagShop", false);
		base.Close (gameObject);
	}

	public void OnClickSetButton ()
	{	
		if (!isOnClick) {
			return;
		}
		// スターターセットの単独購入を行っている場合は、金のたまパック購入を行っているモノではないため
		if (GameData.userData.additionalStore.ContainsKey("isStarterSet") && bool.Parse(GameData.userData.additionalStore["isStarterSet"].ToString()) == true) {

			GameObject modalParentObj = GetModalParent ();
			DialogController.Open (modalParentObj, "Set/SetShop", false);
			base.Close (gameObject);
		}
	}

	/// <summary>
	/// The purchase flow runs as a coroutine because it has to wait for a server response.
	/// </summary>
	private void OpenConfirm(int num)
	{
		StartCoroutine (PurchaseStatusCheck(num));
	}

	private IEnumerator PurchaseStatusCheck(int num){
		// A second tap during a request exits here. The flag is restored on the error path and at
		// the end.
		if (!isOnClick) {
			yield break;
		}
		isOnClick = false;

		// サーバーアクセス前に注意メッセージ(1701102
		Dictionary<string, string> data = new Dictionary<string,string> ();
		data ["pattern"] = 1.ToString();
		RequestController req = RequestController.Create (Api.RequestApi.MaintenanceStatus, data);
		// Automatic error dialogs are disabled so that the error can be shown under this dialog
		// and isOnClick restored afterwards.
		req.errorDialogParent = gameObject;
		req.openErrorDialogHttp = false;
		req.openErrorDialogApi = false;
		yield return StartCoroutine (req.SendRequest ());

		if (req.error) {
			req.OpenErrorDailog ();
			isOnClick = true;
			yield break;
		}

		// An empty message means purchases are open; any other text is treated as a maintenance
		// notice.
		string mainteMessage = req.apiResult ["message"].ToString();
		yield return null;

		GameObject openDialog = null;

		if (string.IsNullOrEmpty (mainteMessage)) {

			// If no id matches the tapped number, no dialog opens and openDialog stays null.
			foreach (PaymentCoin record in GameData.masterData.GetList("payment_coin")) {
				if (record.id == num) {

					openDialog = DialogController.Open (gameObject, "Gold/GoldBuyConfirm", false);
					GoldBuyConfirm panelScript = openDialog.transform.Find (DialogBase.childName).GetComponent<GoldBuyConfirm> ();

					panelScript.recordId = record.id;
					panelScript.isMutated = isMutated;
					panelScript.Display ();
					break;
				}
			}
			
		} else {
			
			openDialog = DialogController.Open(gameObject, "Common", false);
			openDialog.transform.FindChild(DialogBase.childName).GetComponent<DialogCommon>().Display(mainteMessage);
			// The message is stored globally, and MaintePurchase then rechecks maintenance state
			// to show the banner inside this dialog.
			GameData.mainteMessagePurchase = mainteMessage;
			MaintePurchase();
		}
		
		yield return null;
		// The layer change is applied one frame after the dialog opens.
		if (isMutated && openDialog != null) {
			Util.ChangeLayersRecursively (openDialog.transform,"NGUIPanel");
		}
		yield return null;

		// Taps stay blocked for a short extra delay after the dialog appears.
		yield return new WaitForSeconds (0.1f);
		isOnClick = true;
		yield break;
	}

	/// <summary>
	/// Opens the Houritu dialog over this one, with the same layer change in mutate mode.
	/// </summary>
	public void regal(){
		AudioPlayer.PlaySingleSE("Select");
		GameObject openDialog = DialogController.Open (gameObject, "Houritu", false);
		if (isMutated) {
			Util.ChangeLayersRecursively(openDialog.transform,"NGUIPanel");
		}
	}

	private void MaintePurchase() {
		
		// Only ever shows the banner; nothing shown hides it again, so it stays up for the rest of
		// the dialog's life.
		if (GameData.IsMaintenance(GameData.MaintePattern.Purchase)) {
			GameObject MaintePanel = transform.FindChild("BG/InnerOn").gameObject;
			GameObject MainteLabel = transform.FindChild("BG/InnerOnLabel").gameObject;
			UILabel label = MainteLabel.GetComponent<UILabel> ();
			label.text = GameData.MainteMessase (GameData.MaintePattern.Purchase);
			MaintePanel.SetActive(true);
			MainteLabel.SetActive(true);
		}
	}

}
