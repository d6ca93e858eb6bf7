/*
 * Asks the player to confirm exchanging coins for medals. Display stores the price, the medal
 * count and the coin_item record id, and shows the exchange button only if the balance covers the
 * price. Confirming runs ExchangeExe, which calls MasterServer and then ConsumeCoin with the
 * record id, loading Title if either call fails. On success it writes the returned coin and medal
 * values to user data, opens MedalBuyComplete and closes itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MedalBuyConfirm : DialogBase
{
	int buyCount;
	int buyRecordId;	// メダル情報をマスタから引くのに使用するレコードID
	int exchangeGold;
	/// <summary>
	/// Static, so it is shared by every instance. It is set when an exchange starts, which blocks
	/// both closing and repeat exchanges, and only Display clears it.
	/// </summary>
	static bool pushTrigger;
	
	public void Display( int gold, int medal, int recordId )
	{
		exchangeGold = gold;
		buyRecordId = recordId;

		// userdata
		var CoinSum   = GameData.userData.GetInt(Api.Key.CoinSum);


		// ラベル群
		transform.Find(@"pos_gball/goldAmount").GetComponent<UILabel>().text   = CoinSum.ToString();
		transform.Find(@"pos_gball/Label").GetComponent<UILabel>().text        = L10n.Get("きんのたま所持数");

		UILabel label = transform.FindChild(@"string1_1").GetComponent<UILabel>();
		label.text           = L10n.Format("きんのたま [ffd800]{0}[-]こで\nメダル [ffd800]{1}[-]枚を購入しますか？", gold, medal );
		
		buyCount = medal;

		GameObject button2 = transform.Find(@"button2").gameObject;
		// For example, a balance of 500 against a price of 600 hides the button.
		button2.SetActive( checkExchange() );

		pushTrigger = false;
	}
	
	bool checkExchange()
	{
		int CoinSum   = GameData.userData.GetInt(Api.Key.CoinSum);
		return (CoinSum >= exchangeGold);
	}
	
	// クリックされたら
	// 閉じる
	public void OnClickClose()
	{
		if (pushTrigger)
		{
			return;
		}
		AudioPlayer.PlaySE("Error");
		base.Close(gameObject);
	}

	// 交換するボタンが押された
	public void OnClickButton2()
	{
		// Checked again against the current balance when the button is clicked.
		if( checkExchange() )
		{
			if (pushTrigger)
			{
				return;
			}
			pushTrigger = true;
			AudioPlayer.PlaySE("Select");
			StartCoroutine("ExchangeExe");
		}
	}
	
	IEnumerator ExchangeExe()
	{
		// ------- [START] リクエスト派生処理 -------
		RequestController req = RequestController.Create(Api.RequestApi.MasterServer);
      	req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}
		// ------- [END]   リクエスト派生処理 -------
		

		// ------- [START] リクエスト派生処理 -------
		Dictionary<string, string> dataSet = new Dictionary<string, string>();
		// The stored record id tells ConsumeCoin which coin_item to buy.
		dataSet.Add("id", buyRecordId.ToString());
		req = RequestController.Create(Api.RequestApi.ConsumeCoin, dataSet);
      	req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}
		// ------- [END]   リクエスト派生処理 -------
		
		// resultの中身確認
		var result = req.apiResult;

		
		// userDataのjsonを更新する		
		GameData.userData.Set(Api.Key.CoinPurchase, result["coin_purchase"]);
		GameData.userData.Set(Api.Key.CoinGive, result["coin_give"]);
		GameData.userData.Set(Api.Key.CoinSum, result["coin_sum"]);
		GameData.userData.Set(Api.Key.Medal, result["medal"]);


		// bargainの更新
        BargainStatus.UpdateBargainStatusFromApiResult(result);

		// 「メダル購入完了ダイアログ」を表示
		GameObject child = DialogController.Open( transform.parent.gameObject.transform.parent.gameObject, @"Medal/MedalBuyComplete", false );
		MedalBuyComplete panelScript  = child.transform.Find(@"DialogChild").GetComponent<MedalBuyComplete>();
		panelScript.Display( buyCount );

		// 閉じる
		base.Close(gameObject);
	}
}
