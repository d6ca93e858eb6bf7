/*
 * Language selector for the first run. It adds the atlas settings component before the base Awake
 * binds the buttons, and opens its confirm dialog under PanelMain.
 */
using UnityEngine;

public class LanguageSelect : LanguageSelectBase
{
	protected override void Awake(){
		gameObject.AddComponent<LanguageSelectAtlasSettings>();
		base.Awake ();
	}

	protected override void OpenLanguageConfirm(Lang lang){
		GameObject panel = GameObject.Find ("PanelMain");
		
		GameObject dialog = DialogController.Open(panel , "LanguageSelect/LanguageSelectConfirm", false);		
		
		var child = dialog.transform.FindChild(childName);
		LanguageSelectConfirm cs = child.GetComponent<LanguageSelectConfirm> ();

		// 言語設定
		cs.SetLanguage (lang);
	}
}
