/*
 * Gates a coin purchase behind an age prompt, a parental-consent prompt and an arithmetic check,
 * which are four panels of one dialog. Start fills the BG map and the math problem. DispBG then
 * shows one panel at a time as the button handlers move between them. The fields answer, num and
 * isMutated carry state from setup to DispConfirm. DispConfirm opens the purchase confirmation for
 * the payment_coin record whose id equals num, then closes this dialog. A wrong answer rebinds the
 * close button so that closing shuts every GoldShop window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AgeVerification : DialogBase
{
	/// <summary>
	/// PlayerPrefs key that ChkCulc sets to "1" once the arithmetic answer is correct.
	/// </summary>
	private const string AgeVerifyCulc = "AgeVerifyCulc";
	private Dictionary<int, GameObject> BG = new Dictionary<int, GameObject> (4);	// Key:DisplayNumber、Value:表示パネル
	private int answer;															// 計算問題の正解

	private UIButton buttonClose;												// クローズボタン
	/// <summary>
	/// Id matched against payment_coin records in DispConfirm; it is 0 unless assigned.
	/// </summary>
	public int num = 0;
	/// <summary>
	/// Forwarded to GoldBuyConfirm; when true, DispConfirm also renames the opened dialog and moves
	/// it to the NGUIPanel layer.
	/// </summary>
	public bool isMutated = false;

	protected override void Awake(){
		UILabel body = transform.FindChild("BG1/Body").GetComponent<UILabel>();
		UILabel body2 =	transform.FindChild("BG1/Body2").GetComponent<UILabel>();
		UILabel label1 = transform.FindChild("BG1/Label1").GetComponent<UILabel>();
		UILabel label2 = transform.FindChild("BG1/Label2").GetComponent<UILabel>();
		UILabel label3 = transform.FindChild("BG1/Label3").GetComponent<UILabel>();
		body.text = L10n.Get("あなたの年齢(ねんれい)によって\nきんのたまを買える金額(きんがく)が決まっています。\nかならず正しい年齢をえらんでください。");
		body2.text = L10n.Get("※13さいみまん\nゲーム内できんのたまの購入はできません。\nストアの年齢制限を満たしていません。");
		label1.text = L10n.Get("(1ヶ月\u30005,000円まで)");
		label2.text = L10n.Get("(1ヶ月\u300020,000円まで)");
		label3.text = L10n.Get("(制限なし)");

		UILabel title = transform.FindChild("BG2/Title").GetComponent<UILabel>();
		UILabel body3 =	transform.FindChild("BG2/Body").GetComponent<UILabel>();
		title.text = L10n.Get("未成年のかたへ");
		body3.text = L10n.Get("かならず、お父さんやお母さんの\nおゆるしをもらってから買ってください。\n\nおゆるしはもらいましたか？");

		UILabel body4 =	transform.FindChild("BG3/Body").GetComponent<UILabel>();
		UILabel label4 = transform.FindChild("BG3/Input/Label").GetComponent<UILabel>();
		body4.text = L10n.Get("以下の問題に答えてください。");
		label4.text = L10n.Get("答え");

		UILabel body5 =	transform.FindChild("BG4/Body").GetComponent<UILabel>();
		body5.text = L10n.Get("こたえがまちがっています。");
	}

	/// <summary>
	/// Start 関数を置き換える
	///  Awake で割り当てると null エラー引っかかる
	/// </summary>
	protected override void Start ()
	{
		VoicePlay("say_notice_c");
		// Keys 1 to 4 are the ids that DispBG and the click handlers use.
		BG [1] = GameObject.Find ("BG1");
		BG [2] = GameObject.Find ("BG2");
		BG [3] = GameObject.Find ("BG3");
		BG [4] = GameObject.Find ("BG4");

		buttonClose = GameObject.Find ("ButtonClose").GetComponent<UIButton> ();
		//EventDelegate設定
		EventDelegate.Set (this.buttonClose.onClick, new EventDelegate.Callback (CloseWindow));

		// Integer Random.Range excludes its upper bound, so num1 is 12..99 and num2 is at most 9.
		// ceil(101/num1) is never above 9, so num2's range is never empty and num1*num2 is at
		// least 101.
		int num1 = UnityEngine.Random.Range (12, 100);
		int num2 = UnityEngine.Random.Range (Mathf.CeilToInt (101f / num1), 10);
		int x = num1 * num2;
		// For x of 200 or more, num3 is x-99..x-1; otherwise it is 100..x-1. Either way answer
		// lands in 1..99. Example: num1 50 and num2 3 give x 150, num3 100..149, answer 50..1.
		int num3 = UnityEngine.Random.Range ((x >= 200) ? x - 99 : 100, x);
		this.answer = x - num3;

		BG [3].transform.Find ("Num1").GetComponent<UILabel> ().text = num1.ToString ();
		BG [3].transform.Find ("Num2").GetComponent<UILabel> ().text = num2.ToString ();
		BG [3].transform.Find ("Num3").GetComponent<UILabel> ().text = num3.ToString ();

		DispBG (1);
	}

	/// <summary>
	/// The first two age choices lead to the consent panel 2; the third skips it.
	/// </summary>
	public void onClickAge16 ()
	{
		DispBG (2);
	}

	public void onClickAge19 ()
	{
		DispBG (2);
	}

	public void onClickAge20 ()
	{
		DispCulcOrConfirm ();
	}

	/// <summary>
	/// Consent on panel 2 continues the same way as the third age choice.
	/// </summary>
	public void onClickYes ()
	{
		DispCulcOrConfirm ();
	}

	public void onClickOK ()
	{
		ChkCulc ();
	}

	private void DispCulcOrConfirm()
	{
		// A true result opens the confirmation directly; false shows the arithmetic panel 3.
		if (isAgeVerifyCulc ()) {
			DispConfirm ();
		} else {
			DispBG (3);
		}
	}

	private void ChkCulc ()
	{
		UIInput answerInut = BG [3].transform.Find ("Input").GetComponent<UIInput> ();
		int input = int.Parse (answerInut.value);
		if (answer == input) {
			GamePlayerPrefs.Save (AgeVerifyCulc, "1");
			DispConfirm ();
		} else {
			DispBG (4);
			// From here on the close button calls CloseParentWindow instead of CloseWindow,
			// closing the whole shop rather than only this dialog.
			EventDelegate.Set (this.buttonClose.onClick, new EventDelegate.Callback (CloseParentWindow));
		}
	}

	private bool isAgeVerifyCulc ()
	{
		return true;
	}

	/// <summary>
	/// Every entry is switched, so only the panel keyed id stays active; an id outside 1..4 hides
	/// all four.
	/// </summary>
	private void DispBG (int id)
	{
		foreach (KeyValuePair<int, GameObject> b in BG) {
			if (b.Key == id) {
				b.Value.SetActive (true);
			} else {
				b.Value.SetActive (false);
			}
		}
	}

	private void DispConfirm ()
	{
		var paymentCoinArray = GameData.masterData.GetList ("payment_coin");
		var paymentCoin = (PaymentCoin)paymentCoinArray.Find (o => ((PaymentCoin)o).id == num);
		// With no matching record, nothing opens and this dialog stays as it is.
		if (paymentCoin == null) {
			return;
		}
		// Opened under this dialog's grandparent, the same object CloseParentWindow uses to reach
		// GoldShop.
		GameObject dialog = DialogController.Open(transform.parent.parent.gameObject, "Gold/GoldBuyConfirm");
		var goldBuyConfirmScript = dialog.transform.Find ("DialogChild").GetComponent<GoldBuyConfirm> ();
		goldBuyConfirmScript.recordId = paymentCoin.id;
		goldBuyConfirmScript.isMutated = isMutated;
		goldBuyConfirmScript.Display ();
		if (isMutated) {
			dialog.name = "mutateNeedModalName";
			Util.ChangeLayersRecursively (dialog.transform, "NGUIPanel");
		}
		base.Close(this.gameObject);
	}

	public void CloseParentWindow(){
		transform.parent.parent.GetComponent<GoldShop>().CloseAllWindow();
	}
}
