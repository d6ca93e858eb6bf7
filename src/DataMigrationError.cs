/*
 * Error dialog opened when a transfer code belongs to the same player; it sets its message and
 * wires OK to Close.
 */
using UnityEngine;


public class DataMigrationError : DialogBase {

	protected override void Awake ()
	{
		UILabel label1 = transform.FindChild("BG/inner/Label1").GetComponent<UILabel>();
		label1.text = L10n.Get("ひきつぎ元とひきつぎ先の\nユーザーが同じです。");

		//ボタン
		GameObject BtnOk = transform.FindChild("BG/BtnOK").gameObject;
		UIEventListener.Get(BtnOk).onClick = Close;
	}
}
