/*
 * Confirms spending coins to add a seat. Draw fills in the price and the coin balance and wires
 * the unlock button. OnClickUnLock compares the balance with the cost, then either runs
 * onClickSeatGet and closes, or opens the gold-shortage dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class YellRelease : DialogBase
{
	public Dictionary<string, object> releaseCondition = new Dictionary<string, object>() {
		{ "condition", string.Empty },
		{ "condition_status", 0 },
		{ "counter", 0 },
		{ "limit", 0 },
		{ "coin", 0 },
		{ "explain", string.Empty },
		{ "explain_list", string.Empty },
		{ "counter_status", string.Empty },
		{ "sub_text1", string.Empty},
		{ "sub_text2", string.Empty},
	};
	public DelegateOnClickSeatGet	onClickSeatGet;
	private bool			isUnLockExec = false;

	protected override void Awake()
	{
		GameObject button1 = transform.FindChild("button1").gameObject;
		UIEventListener.Get(button1).onClick = Close;
	}

	public void Draw()
	{
		UILabel text = transform.FindChild("text1/label1").GetComponent<UILabel>();
		UILabel text2 = transform.FindChild("string2").GetComponent<UILabel>();
		UILabel text3 = transform.FindChild("pos_gball/goldAmount").GetComponent<UILabel>();
        text.text = L10n.Format("きんのたま [ffd800]{0}[-]こで\nおうえんせきをふやしますか？", releaseCondition["coin"].ToString() );
		text2.text = L10n.Get( "きんのたま所持数" );
		// The coin sum is passed as a string, so the {0:#,0} pattern leaves it as stored instead
		// of adding digit grouping.
		text3.text = string.Format("{0:#,0}",GameData.userData.GetString(Api.Key.CoinSum));

		GameObject toUnlockButton = transform.FindChild("button2").gameObject;
		// =========== Delegate 設定 ===========
		UIEventListener.Get(toUnlockButton).onClick = OnClickUnLock;
	}

	//=============== OnClick ===============
	public void OnClickUnLock(GameObject go) {

		if (isUnLockExec)
		{
			return;
		}
		isUnLockExec = true;

		// Without an onClickSeatGet delegate, the click does nothing except reset the guard.
		if (onClickSeatGet != null) {
			int userAmount = GameData.userData.GetInt(Api.Key.CoinSum);
			// Worked example: a balance of 500 against a cost of 500 passes, so the purchase goes
			// ahead when the balance exactly equals the cost.
			if (userAmount >= ObjectExtensions.ToInt(releaseCondition["coin"])) {
				AudioPlayer.PlaySE ("Select");
				onClickSeatGet ();
				base.Close (gameObject);
			} else {
				AudioPlayer.PlaySE( "Error" );
				DialogController.Open(gameObject, "Gold/GoldShortage");
			}
		}
		isUnLockExec = false;
	}

	public override void Close(GameObject go) {
		AudioPlayer.PlaySE ("Cancel");
		base.Close(go);
	}
}
