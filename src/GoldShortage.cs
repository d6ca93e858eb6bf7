/*
 * Shows the not-enough-gold-balls prompt and leads to the gold shop. Awake caches the buttons and
 * sets the localized texts. The first Update shows either button1/button2 or the free-item/shop
 * pair, depending on defaultButtonView and the ad flag. OnClickButton2 opens GoldShop; in mutate
 * mode it passes its mode and close callback on to the shop, and then closes itself.
 */
using UnityEngine;

public class GoldShortage : DialogBase
{
	public bool isButtonView = false;
	public bool defaultButtonView = false;
	public bool isMutated = false;

	public ClickCloseEvent clickCloseEvent = null;
	/// <summary>
	/// Called just before the shop opens, in normal mode only.
	/// </summary>
	public DelegateOnClickGoldShop clickGoldShop = null;

	private GameObject button1;
	private GameObject button2;
	private GameObject freeItemGet;
	private GameObject shopBtn;

	protected override void Awake(){
		button1 = transform.FindChild("button1").gameObject;
		button2 = transform.FindChild("button2").gameObject;
		freeItemGet = transform.FindChild("freeItemGet").gameObject;
		shopBtn = transform.FindChild("shopBtn").gameObject;

		UILabel label1 = transform.FindChild ("string1").GetComponent<UILabel> ();
		UILabel label2 = transform.FindChild ("string2").GetComponent<UILabel> ();
		UILabel label3 = transform.FindChild ("string3").GetComponent<UILabel> ();

		label1.text = L10n.Get("きんのたまが足りません。");
		label2.text = L10n.Get("きんのたまショップへ行く？");
		label3.text = L10n.Get("※13さいみまん\nゲーム内できんのたまの購入はできません。");
	}

	private void SetViewButton() {

		button1.SetActive(false);
		button2.SetActive(false);
		freeItemGet.SetActive(false);
		shopBtn.SetActive(false);


		// defaultButtonView takes priority over the ad flag: with it false and free_item_metaps
		// true, freeItemGet and shopBtn are shown.
		if (defaultButtonView) {
			button1.SetActive(true);
			button2.SetActive(true);
		} else if (GameData.adData.free_item_metaps) {
			freeItemGet.SetActive(true);
			shopBtn.SetActive(true);
		} else {
			button1.SetActive(true);
			button2.SetActive(true);
		}

	}
	// Update is called once per frame
	protected override void Update ()
	{
		if (!isButtonView) {
			isButtonView = true;
			SetViewButton();
		}
	}

	public override void Close (GameObject go)
	{
		if (clickCloseEvent != null) {
			clickCloseEvent();
		}

		base.Close (go);
	}

	public void OnClickButton2()
	{
		if (isMutated) {

			GameObject mutateModeModalParentObj = GameObject.Find ("mutateModeModalName");
			GameObject openDialog = DialogController.Open (mutateModeModalParentObj, "Gold/GoldShop", false);
			Util.ChangeLayersRecursively(openDialog.transform,"NGUIPanel");

			// Clearing isButtonView makes the shop's Update rerun SetViewButton with isMutated
			// already true, which hides its tabs.
			GoldShop panelScript = openDialog.transform.Find (DialogBase.childName).GetComponent<GoldShop> ();
			panelScript.isMutated = true;
			panelScript.isButtonView = false;
			panelScript.clickCloseEvent = clickCloseEvent;

		} else {

			GameObject modalParentObj = GameObject.Find("PanelMenu");

			if (modalParentObj == null) {
				modalParentObj = GameObject.Find("LoginPanel");
			}
			if (clickGoldShop != null) {
				clickGoldShop();
			}
			DialogController.Open (modalParentObj, "Gold/GoldShop", false);
		}

		// base.Close bypasses this class's Close, so clickCloseEvent is not fired here.
		base.Close (gameObject);
	}

	public void OnClickFreeItemGet()
	{
	}

	public override void CloseWindow ()
	{
		AudioPlayer.PlaySE ("Select");
		if (clickCloseEvent != null) {
			clickCloseEvent ();
		}
		RefreshScrollView();
		
		
		base.CloseWindow ();
	}
	
	private void RefreshScrollView()
	{
		// Expects the menu panel two levels up; its ScrollView and ArrowPanel are re-enabled only
		// if they exist.
		GameObject listPanel = gameObject.transform.parent.gameObject;
		GameObject panelMenu = listPanel.gameObject.transform.parent.gameObject;
		if (panelMenu.transform.Find ("ScrollView") != null) {
			GameObject scrollView = panelMenu.transform.Find ("ScrollView").gameObject;
			scrollView.SetActive (true);
		}
		if (panelMenu.transform.Find ("ArrowPanel") != null) {
			GameObject arrowPanel = panelMenu.transform.Find ("ArrowPanel").gameObject;
			arrowPanel.SetActive (true);
		}
	}
}
