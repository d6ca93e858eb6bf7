/*
 * Shared base for both language selectors. Awake wires the English and Spanish buttons; each plays
 * a select sound and passes its Lang to the subclass's OpenLanguageConfirm.
 */
using UnityEngine;

public abstract class LanguageSelectBase : DialogBase {

	// Use this for initialization
	protected override void Awake () {
		GameObject enBtn = gameObject.transform.FindChild ("BG/LanguageButton/EnglishBtn").gameObject;
		UIEventListener.Get (enBtn).onClick = this.SelectEnglish;

		GameObject esBtn = gameObject.transform.FindChild ("BG/LanguageButton/EspanolBtn").gameObject;
		UIEventListener.Get (esBtn).onClick = this.SelectEspanol;
	}

	public void SelectEnglish(GameObject go){
		AudioPlayer.PlaySE("Select");
			
		OpenLanguageConfirm(Lang.En);
	}

	public void SelectEspanol(GameObject go){
		AudioPlayer.PlaySE("Select");
		
		OpenLanguageConfirm(Lang.Es);
	}

	protected abstract void OpenLanguageConfirm(Lang language);

	/// <summary>
	/// Confirm dialogs save these numbers as strings in the Language preference. None means nothing
	/// has been chosen, and Ja has no button here.
	/// </summary>
	public enum Lang{
		Ja = 1,
		En = 2,
		Es = 3,
		None = 99,
	}
}
