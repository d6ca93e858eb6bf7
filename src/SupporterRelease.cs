/*
 * Runs a confirmation dialog for unlocking a supporter with coins. Draw fills the price and
 * coin-total labels and wires the cancel and unlock buttons. OnClickUnLock either just closes the
 * dialog, or hands the supporter to the clickUnLock callback when the coin total covers
 * coin_price.
 */
using UnityEngine;

public class SupporterRelease : DialogBase {
	public ClickUnLockSupporter clickUnLock;//SupporterReleaseからの伝播用
	public SupporterBase supporterBase;//このダイアログで使うSupporterの情報<masterDataもち>
	public GameObject parentObj;
	public bool unlockCondition;//このダイアログで使う解放可能かを伝える変数(クリックされた時に出た変数と同じものがはまってる)
	private bool isUnLockExec = false;//一回だけ実行用

	public void Draw() {
		UILabel string1 = this.transform.FindChild("string1").GetComponent<UILabel>();
		UILabel string2 = this.transform.FindChild("string2").GetComponent<UILabel>();
		UILabel goldAmount = this.transform.FindChild("pos_gball/goldAmount").GetComponent<UILabel>();
		
		//String1
		string1.text = L10n.Format("きんのたま [ffd800]{0}[-]こで\nいますぐおともをゲットしますか？", new object[]{supporterBase.coin_price.ToString()});
		//String2
		string2.text = L10n.Get("きんのたま所持数");
		//GoldAmount
		goldAmount.text = string.Format("{0:#,0}", GameData.userData.GetString(Api.Key.CoinSum));

		//イベント登録
		UIEventListener.Get(this.transform.FindChild("button1").gameObject).onClick = this.Close;
		UIEventListener.Get(this.transform.FindChild("button2").gameObject).onClick = this.OnClickUnLock;
		
		return;
	}
	
	public void OnClickUnLock(GameObject go){
		// isUnLockExec blocks repeated clicks. It is cleared again only on the shortage path, so
		// the player can retry after the shortage dialog.
		if(isUnLockExec){return;}
		isUnLockExec = true;
		if(unlockCondition){//もう解放されてればただダイアログを閉じる。
			this.Close(base.gameObject);
		} else {
			  //だめなら解放をリロードさせる。
			int coinSum = GameData.userData.GetInt(Api.Key.CoinSum);
			// Equal amounts pass; for example, 300 coins against a coin_price of 300 proceeds.
			if(coinSum >= supporterBase.coin_price){//Coin数チェック
				AudioPlayer.PlaySE("Select");
				this.clickUnLock(supporterBase, unlockCondition, parentObj);
			}else{
				AudioPlayer.PlaySE("Error");
				DialogController.Open(base.gameObject,"Gold/GoldShortage", false);
				isUnLockExec = false;
			}
		}
	}
	
	public override void Close(GameObject go)
	{
		AudioPlayer.PlaySingleSE("Cancel");
    	base.Close(go);
		return;
	}
}
