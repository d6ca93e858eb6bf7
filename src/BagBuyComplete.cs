/*
 * Final dialog of a bag purchase: Display fills in the bought count and the coin total from
 * userData, then refreshes the top status bar.
 */
using UnityEngine;

public class BagBuyComplete : DialogBase {

	protected override void Start ()
	{
		GameObject button1 = transform.FindChild("button1").gameObject;
		UIEventListener.Get(button1).onClick = Close;
	}

	/// <summary>
	/// Reads CoinSum as already stored, so callers must write the new total first, as BagBuyConfirm
	/// does before calling.
	/// </summary>
	public void Display(int buyCount){
		int hasGold = GameData.userData.GetInt(Api.Key.CoinSum);
		transform.Find("pos_gball/goldAmount").GetComponent<UILabel>().text = hasGold.ToString();
		transform.Find("string1").GetComponent<UILabel>().text = L10n.Format("バッグ [ffd800]{0}[-]こを購入しました！", buyCount);
		transform.Find("string2").GetComponent<UILabel>().text = L10n.Get("きんのたま所持数");

		PartsUserStatusTop.RefreshUserStatus();
	}

	public override void Close(GameObject go){
		AudioPlayer.PlaySE("Select");
		base.Close(go);
	}
}
