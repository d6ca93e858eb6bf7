/*
 * Confirms a gold purchase. Start wires the close button. Display shows buyCount in the message
 * along with the current CoinSum balance, then refreshes the user status bar and the gacha dialog
 * so both reflect the new balance.
 */
using UnityEngine;


public class GoldBuyComplete : DialogBase  
{
    // Use this for initialization
    protected override void Start()
    {
        GameObject buttonClose = transform.FindChild("button1").gameObject;
        UIEventListener.Get(buttonClose).onClick = Close;
    }

    public void Display(int buyCount)
    {
        int coin = GameData.userData.GetInt(Api.Key.CoinSum);
        transform.Find("pos_gball/goldAmount").GetComponent<UILabel>().text = coin.ToString();
        transform.Find("string1").GetComponent<UILabel>().text = L10n.Format("きんのたま [ffd800]{0}[-]こを購入しました！", buyCount);
        transform.Find("string2").GetComponent<UILabel>().text = L10n.Get("きんのたま所持数");

        PartsUserStatusTop.RefreshUserStatus();
        GachaDialog.RefreshGacha();
    }

    override public void Close(GameObject go)
    {
        AudioPlayer.PlaySingleSE("Select");
        base.Close (go);
    }
}
