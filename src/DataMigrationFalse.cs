/*
 * Error dialog opened when a transfer code is not found; it sets its message and wires OK to
 * Close.
 */
using UnityEngine;


public class DataMigrationFalse : DialogBase {

	protected override void Awake ()
	{
		UILabel label1 = transform.FindChild("BG/inner/Label1").GetComponent<UILabel>();
		label1.text = L10n.Get("そのひきつぎコードは存在しないか、\nすでに使われています。\nお確かめのうえ、再度入力をおねがいします。");

		//ボタン
		GameObject BtnOk = transform.FindChild("BG/BtnOK").gameObject;
		UIEventListener.Get(BtnOk).onClick = Close;
	}
}
