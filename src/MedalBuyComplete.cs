/*
 * Confirms a finished medal purchase by showing the current coin total and the purchased count,
 * then refreshing the top status bar and the gacha dialog. CoinSum must already hold the
 * post-purchase value when Display is called.
 */
using UnityEngine;

public class MedalBuyComplete : DialogBase
{
	protected override void Start()
	{
		GameObject button1 = transform.FindChild(@"button1").gameObject;
		UIEventListener.Get(button1).onClick = Close;
	}

	public void Display( int buyCount )
	{
		// userdata
		var CoinSum  = GameData.userData.GetInt(Api.Key.CoinSum);

		// ラベル群
		transform.Find(@"pos_gball/goldAmount").GetComponent<UILabel>().text   = CoinSum.ToString();
		transform.Find(@"string1").GetComponent<UILabel>().text                = L10n.Format( "メダル [ffd800]{0}[-]枚を購入しました！", buyCount );
		transform.Find(@"string2").GetComponent<UILabel>().text                = L10n.Get( "きんのたま所持数" );

		// PanelMenuのステータス表示刷新
		PartsUserStatusTop.RefreshUserStatus();

		// ガチャ持ってるかもしれないから刷新
		GachaDialog.RefreshGacha();
	}

	public override void Close(GameObject go)
	{
		AudioPlayer.PlaySE("Select");
		base.Close(go);
	}
}
