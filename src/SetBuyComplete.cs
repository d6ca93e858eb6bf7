/*
 * Shows the purchase-complete message for a starter set with the player's current coin total from
 * user data; SetBuyConfirm sets starterSetName and then calls Display. The one button closes the
 * dialog with a select sound.
 */
using UnityEngine;

public class SetBuyComplete : DialogBase
{
	public string starterSetName;

	protected override void Awake ()
	{
		GameObject button = transform.FindChild( "button1" ).gameObject;
		UIEventListener.Get( button ).onClick = Close;
	}
	
	public void Display ()
	{
		// An unset name falls back to a generic localized label.
		if ( string.IsNullOrEmpty( starterSetName ) )
		{
			starterSetName = L10n.Get( "スターターセット" );
		}

		UILabel labelA = transform.FindChild( "string1" ).GetComponent<UILabel>();
		UILabel labelB = transform.FindChild( "string2" ).GetComponent<UILabel>();
		labelA.text = L10n.Format( "{0}を購入しました！", starterSetName );
		labelB.text = L10n.Get( "きんのたま所持数" );
		int gold = GameData.userData.GetInt( Api.Key.CoinSum );
		transform.Find( "pos_gball/goldAmount" ).GetComponent<UILabel>().text = gold.ToString();
	}

	public override void Close ( GameObject go )
	{
		AudioPlayer.PlaySingleSE( "Select" );
		base.Close( go );
	}
}
