/*
 * Language selector opened from the options menu. It shows the close button, opens its dialogs
 * under the PanelMenu object, and hands the chosen language to the option confirm dialog.
 */
using UnityEngine;

public class LanguageOptionSelect : LanguageSelectBase
{
	protected override void Start(){
		// 閉じるボタンを表示
		GameObject closeBtn = gameObject.transform.FindChild ("BG/CloseBtn").gameObject;
		UIEventListener.Get (closeBtn).onClick = this.Close;
		closeBtn.SetActive(true);

		// ダイアログ
		GameObject panel = GameObject.Find("PanelMenu");
		// Replacing the Open delegate makes any dialog opened through it go under PanelMenu; the
		// isEasing and isStack arguments are ignored.
		this.Open = (panelName, isEasing, isStack) => {
			return DialogController.Open(panel, panelName, false);
		};
	}

	protected override void OpenLanguageConfirm(Lang lang){
		GameObject panel = GameObject.Find("PanelMenu");
		
		GameObject dialog = DialogController.Open(panel , "Option/LanguageSelectConfirm", false);	

		// childName is inherited and names the child of the dialog that carries the confirm
		// script.
		var child = dialog.transform.FindChild(childName);
		LanguageSelectOptionConfirm cs = child.GetComponent<LanguageSelectOptionConfirm> ();

		// 言語設定
		cs.SetLanguage (lang);
	}


	public override void Close(GameObject go){
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		
		base.Close (go);
	}
}
