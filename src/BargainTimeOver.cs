/*
 * Dialog showing two fixed localized messages; closing it through btn1 or Close calls
 * bargainRefresh if one was set, plays a sound, then closes.
 */
using UnityEngine;

public class BargainTimeOver : DialogBase
{
	/// <summary>バーゲン更新デリゲート</summary>
	public BargainRefresh bargainRefresh;

	/// <summary>初期化</summary>
	public void Draw()
	{
		GameObject closeObj = transform.FindChild( "btn1" ).gameObject;
		UIEventListener.Get( closeObj ).onClick = this.Close;
		transform.FindChild( "Label1" ).GetComponent<UILabel>().text = L10n.Get( "ただいま商品を入れかえています。" );
		transform.FindChild( "Label2" ).GetComponent<UILabel>().text = L10n.Get( "この画面を閉じると、こうしんされるよ！" );
	}

	/// <summary>閉じる</summary>
	public override void Close( GameObject go )
	{
		if( bargainRefresh != null )
		{
			bargainRefresh();
		}

		AudioPlayer.PlaySingleSE( "Select" );
		base.Close( gameObject );
	}
}
