/*
 * Entry dialog of the transfer flow. It fills two localized labels and wires three buttons: output
 * and input play the Select sound and open the issue-code or enter-code dialog as children of this
 * dialog, and close dismisses it.
 */
using UnityEngine;


public class DataMigrationTop : DialogBase {

	protected override void Awake ()
	{
		UILabel label1 = transform.FindChild("BG/inner/Label1").GetComponent<UILabel>();
		UILabel label2 = transform.FindChild("BG/inner/Label2").GetComponent<UILabel>();
		label1.text = L10n.Get("スマホを変える前に「ひきつぎコードを発行」しておくと、\n新しいスマホでも同じデータでプレイができるゾ！");
		label2.text = L10n.Get("※複数のスマホから同時に同じデータを遊ぶことはできないよ！");

		//ボタン
		GameObject BtnOutput = transform.FindChild("BG/inner/Btn/OutputButton").gameObject;
		GameObject BtnInput = transform.FindChild("BG/inner/Btn/InputButton").gameObject;
		GameObject BtnClose = transform.FindChild("BG/ButtonClose").gameObject;
		UIEventListener.Get(BtnOutput).onClick = OnClickOutput;
		UIEventListener.Get(BtnInput).onClick = OnClickInput;
		UIEventListener.Get(BtnClose).onClick = Close;
	}

	public void OnClickOutput(GameObject go){
    AudioPlayer.PlaySingleSE("Select");
  DialogController.Open (this.gameObject, "Option/DataMigration/DataMigrationOutput" , false);
  }

	public void OnClickInput(GameObject go){
    AudioPlayer.PlaySingleSE("Select");
  DialogController.Open (this.gameObject, "Option/DataMigration/DataMigrationInput" , false);
  }
}
