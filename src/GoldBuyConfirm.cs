using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Confirms buying a gold ball pack with real money. The store charges first; only a paid purchase
/// is sent on to the server, which credits the gold balls, and then the completion dialog opens. A
/// purchase that is not paid (cancelled, refused or failed) opens GoldBuyError and changes nothing.
/// </summary>
public class GoldBuyConfirm : DialogBase
{
	public int recordId;			// payment_coin のレコードID
	public bool isMutated = false;	// へんしん中に開かれたか (ダイアログを NGUIPanel レイヤーに移す)

	private PaymentCoin paymentCoin;
	/// <summary>
	/// Static like the other buy confirmations: Display clears it, and while a purchase runs it blocks
	/// the buy and close buttons.
	/// </summary>
	private static bool pushTrigger;

	public void Display()
	{
		paymentCoin = (PaymentCoin)GameData.masterData.GetList("payment_coin").Find(d => StringExtensions.ToInt(d["id"]) == recordId);

		int hasGold = GameData.userData.GetInt(Api.Key.CoinSum);
		transform.Find("pos_gball/goldAmount").GetComponent<UILabel>().text = hasGold.ToString();
		transform.Find("string1").GetComponent<UILabel>().text = L10n.Format("{0}\n({1})を購入しますか？", paymentCoin.name, paymentCoin.price);
		transform.Find("string2").GetComponent<UILabel>().text = L10n.Get("きんのたま所持数");
		pushTrigger = false;
	}

	public void OnClickClose()
	{
		if (pushTrigger) return;
		AudioPlayer.PlaySE("Error");
		Close(gameObject);
	}

	public void OnClickButton2()
	{
		if (pushTrigger) return;
		pushTrigger = true;
		AudioPlayer.PlaySE("Select");
		StartCoroutine("PurchaseExe");
	}

	private IEnumerator PurchaseExe()
	{
		GameObject parent = transform.parent.parent.gameObject;

		// ストアの処理中は画面を覆う
		GameObject storeBack = OpenDialog(parent, "StoreTransactionBack");
		bool isFinished = false;
		bool isPaid = false;
		string receipt = string.Empty;
		// A store that does not take the request counts as not paid.
		if (!PurchaseController.Purchase(paymentCoin.product_id, (paid, data) => { isPaid = paid; receipt = data; isFinished = true; }))
		{
			isFinished = true;
		}
		while (!isFinished)
		{
			yield return null;
		}
		storeBack.transform.FindChild(DialogBase.childName).GetComponent<StoreTransactionBack>().Close(storeBack);

		if (!isPaid)
		{
			OpenDialog(parent, "Gold/GoldBuyError");
			base.Close(gameObject);
			yield break;
		}

		// 支払い済みの購入をサーバーに渡して、きんのたまを受け取る
		Dictionary<string, string> dataSet = new Dictionary<string, string>();
		dataSet.Add("id", recordId.ToString());
		dataSet.Add("receipt", receipt);
		RequestController req = RequestController.Create(Api.RequestApi.PaymentCoin, dataSet);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}
		var result = req.apiResult;

		GameData.userData.Set(Api.Key.CoinPurchase, result["coin_purchase"]);
		GameData.userData.Set(Api.Key.CoinGive, result["coin_give"]);
		GameData.userData.Set(Api.Key.CoinSum, result["coin_sum"]);

		GameObject child = OpenDialog(parent, "Gold/GoldBuyComplete");
		child.transform.Find(DialogBase.childName).GetComponent<GoldBuyComplete>().Display(paymentCoin.coin_num);
		base.Close(gameObject);
	}

	/// <summary>
	/// During a transform the dialog goes to the NGUIPanel layer, as the gold shop does, so the camera
	/// of that mode draws it.
	/// </summary>
	private GameObject OpenDialog(GameObject parent, string path)
	{
		GameObject dialog = DialogController.Open(parent, path, false);
		if (isMutated)
		{
			Util.ChangeLayersRecursively(dialog.transform, "NGUIPanel");
		}
		return dialog;
	}
}
