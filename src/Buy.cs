/*
 * Fills the coin dialog and routes its buttons. Awake writes the purchased and given coin counts
 * from user data into labels, hides the free item button and sets the localized paid and free
 * titles. The option and log handlers each open another dialog under PanelMenu, then close this
 * one.
 */
using UnityEngine;
using static Api;

public class Buy : DialogBase
{
    /*
     * Constructor
     */
    public Buy()
    {
		
    }

    protected override void Awake()
    {
        // The "#,0" format adds group separators and prints zero as "0", so 1234567 shows as
        // "1,234,567".
        transform.Find ("Coin/PurchaseAmount").GetComponent<UILabel> ().text = GameData.userData.GetInt (Key.CoinPurchase).ToString ("#,0");
        transform.Find ("Coin/GiveAmount").GetComponent<UILabel> ().text = GameData.userData.GetInt (Key.CoinGive).ToString ("#,0");

        //新フリーアイテム取得ボタンを一旦無効にします
        GameObject freeItemGet = transform.FindChild("Button/freeItemGet").gameObject;
        // Deactivated in Awake, so the button receives no clicks unless something reactivates it.
        freeItemGet.SetActive(false);
		
		UILabel CoinPurchaseTitle = transform.FindChild("Coin/Purchase").GetComponent<UILabel>();
		UILabel CoinGiveTitle = transform.FindChild("Coin/Give").GetComponent<UILabel>();
		CoinPurchaseTitle.text = L10n.Get("有償：");
		CoinGiveTitle.text = L10n.Get("無償：");
    }

    public void OnClickOptionButton() {
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Option);
        GameObject Parent = GameObject.Find("PanelMenu");
        // The next dialog opens under the PanelMenu object, found by name, before this dialog
        // closes.
        DialogController.Open(Parent, "Option/Option", false);

        // 現在のダイアログを閉じる
        Close(gameObject);
    }

    public void OnClickLogButton() {
        AudioPlayer.PlaySingleSE("Select");
        GameObject Parent = GameObject.Find("PanelMenu");
        DialogController.Open(Parent, "Option/Log", false);

        // 現在のダイアログを閉じる
        Close(gameObject);
    }
    // ダイアログを閉じる
    public override void Close(GameObject go)
    {
        
        base.Close(go);
    }

	// Close
	public void OnClickClose() {
		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);
		base.Close(gameObject);
	}
    /**
     * Event
     */

    /**
     * フリーアイテム取得ボタン
    */
    public void OnClickFreeItemGet(){
    }
   
    private void ShowAndroidOfferWall()
    {
        // Picks one of the two wall methods from the result of the Util ratio check.
        if(Util.CheckRatioCaReward())
        {
            ShowCaRewardWall();
        }
        else
        {
            ShowMetapsWall();
        }
    }

    private void ShowMetapsWall()
    {
    }
    
    private void ShowCaRewardWall()
    {
    }

}
