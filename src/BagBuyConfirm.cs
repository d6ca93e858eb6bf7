/*
 * Asks the player to confirm trading coins for bags, then runs the exchange through two server
 * requests and hands off to the completion dialog. Display must run first, because it stores the
 * cost, count and record id that the click path and ExchangeExe read. The static pushTrigger
 * blocks repeat clicks and closing while a request is in flight, and Display clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BagBuyConfirm : DialogBase
{
	private int exchangeGold;	// 消費する金の玉の数
	private int buyCount;		// 購入するバックの数
	private int buyRecordId;	// 購入するバックの
	/// <summary>
	/// Static, so every instance shares it; any new Display resets it for all of them.
	/// </summary>
	private static bool pushTrigger = false;

	public void Display(int gold, int bag, int recordId){
		exchangeGold = gold;
		buyRecordId = recordId;

		int hasGold = GameData.userData.GetInt(Api.Key.CoinSum);
		transform.Find("pos_gball/goldAmount").GetComponent<UILabel>().text = hasGold.ToString();
		transform.Find("string1").GetComponent<UILabel>().text =
			L10n.Format("きんのたま [ffd800]{0}[-]こで\nバッグ [ffd800]{1}[-]こを購入しますか？", gold, bag);
		transform.Find("string2").GetComponent<UILabel>().text = L10n.Get("きんのたま所持数");
		buyCount = bag;

		GameObject button2 = transform.Find("button2").gameObject;
		// The buy button appears only when CoinSum is at least the cost; for example, holding 30
		// against a cost of 50 hides it.
		button2.SetActive(checkExchange());
		pushTrigger = false;
	}

	private bool checkExchange(){
		int hasGold = GameData.userData.GetInt(Api.Key.CoinSum);
		return (hasGold >= exchangeGold);
	}

	public void OnClickClose(){
		if(pushTrigger) return;
		AudioPlayer.PlaySE("Error");
		Close(this.gameObject);
	}

	public void OnClickButton2(){
		// Checked again at click time against the current CoinSum, not the value seen in Display.
		if(checkExchange()){
			if(pushTrigger) return;
			pushTrigger = true;

			AudioPlayer.PlaySE("Select");
			StartCoroutine("ExchangeExe");
		}
	}

	private IEnumerator ExchangeExe(){
		var req = RequestController.Create(Api.RequestApi.MasterServer);
		req.errorDialogParent = this.gameObject;

		yield return StartCoroutine(req.SendRequest());
		// Any failed request sends the player back to the Title scene and leaves pushTrigger set.
		if (req.error) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		var dataSet = new Dictionary<string, string>();
		dataSet.Add("id", buyRecordId.ToString());

		req = RequestController.Create(Api.RequestApi.ConsumeCoin, dataSet);
		req.errorDialogParent = this.gameObject;

		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}
		var result = req.apiResult;

		// Server values replace the local coin, HP and heal-time fields before the completion
		// dialog reads CoinSum.
		GameData.userData.Set(Api.Key.CoinPurchase, result["coin_purchase"]);
		GameData.userData.Set(Api.Key.CoinGive, result["coin_give"]);
		GameData.userData.Set(Api.Key.CoinSum, result["coin_sum"]);
		GameData.userData.Set(Api.Key.HP, result["hp"]);
		GameData.userData.Set(Api.Key.LastHealTime, result["last_heal_time"]);
		BargainStatus.UpdateBargainStatusFromApiResult(result);

		GameObject child = DialogController.Open(transform.parent.gameObject.transform.parent.gameObject, "Bag/BagBuyComplete");
		var panelScript = child.transform.Find("DialogChild").GetComponent<BagBuyComplete>();
		panelScript.Display(buyCount);
		base.Close(this.gameObject);
	}
}
