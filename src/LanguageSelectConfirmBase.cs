/*
 * Base for both confirm dialogs. Awake binds the close and OK buttons, and SetLanguage records the
 * chosen Lang and swaps the dialog's sprites and labels. Subclasses set downLoadStart in
 * ConfirmOk. From then on, Close is ignored, so the dialog stays open while the subclass's
 * coroutine runs.
 */
using UnityEngine;


public abstract class LanguageSelectConfirmBase : DialogBase
{
	protected bool downLoadStart;

	// Use this for initialization
	protected override void Awake ()
	{
		// Reset on each Awake, so a newly opened dialog accepts both Close and OK.
		downLoadStart = false;

		GameObject close = gameObject.transform.FindChild ("BG/ButtonClose").gameObject;
		UIEventListener.Get (close).onClick = this.Close;
		
		GameObject ok = gameObject.transform.FindChild ("BG/ButtonOk").gameObject;
		UIEventListener.Get (ok).onClick = this.ConfirmOk;
	}
	
	protected abstract void ConfirmOk(GameObject go);
	
	// 選択言語
	protected LanguageSelectBase.Lang selectLang = LanguageSelectBase.Lang.None;

	// 言語設定
	public void SetLanguage(LanguageSelectBase.Lang lang){
		// 言語選択状態
		selectLang = lang;

		// Only Es gets Spanish assets. En, Ja and None all fall to the English default, though the
		// recorded selectLang keeps the value passed in.
		switch (lang) {
		case LanguageSelectBase.Lang.Es:
			SetLanguageImgName ("esp_jp");
			SetLanguageConfirmImgName ("ok_language_es");
			SetLanguageBackImgName ("back_m_es");
			SetLanguageConfirmLabel("*¡Dale a \"Atrás\" si quieres cambiar el idioma!");
			SetFirstLanguageExplain("*¡Puedes cambiar los ajustes en \"Opciones\"!");
			break;

		default:
			SetLanguageImgName ("eng_jp");
			SetLanguageConfirmImgName ("ok_language_en");
			SetLanguageBackImgName ("back_m_en");
			SetLanguageConfirmLabel ("*Tap \"Return\" if you want to choose a different language!");
			SetFirstLanguageExplain("*This setting can still be changed later on from the \"Options\" menu!");
			break;
		}
	}

	private void SetLanguageImgName(string languageImgName){
		UISprite sprite = transform.FindChild ("BG/innerBG/Language/BtnSpriteJp").GetComponent<UISprite> ();
		sprite.spriteName = languageImgName;
	}

	private void SetLanguageBackImgName(string languageImgName){
		UISprite sprite = transform.FindChild ("BG/ButtonClose/Background/BtnSpriteJp").GetComponent<UISprite> ();
		sprite.spriteName = languageImgName;
	}

	private void SetLanguageConfirmImgName(string confirmImgName){
		UISprite sprite = transform.FindChild ("BG/innerBG/ConfirmTextImg").GetComponent<UISprite> ();
		sprite.spriteName = confirmImgName;
	}

	private void SetLanguageConfirmLabel(string confirmMessage){
		UILabel label = transform.FindChild ("BG/innerBG/Label").GetComponent<UILabel> ();
		label.text = confirmMessage;
	}

	/// <summary>
	/// Unlike the other setters this one is public, so a caller can replace the explanatory text
	/// after SetLanguage has run.
	/// </summary>
	public void SetFirstLanguageExplain(string message){
		//テキスト設定
		UILabel label  = gameObject.transform.FindChild ("BG/innerBG/Label2").GetComponent<UILabel> ();
		label.text = message;
	}
	
	public override void Close (GameObject go)
	{
		// Once OK has started the work, a tap on close plays no voice and leaves the dialog open.
		if (downLoadStart == false) {
			AudioUtil.PlayVoice ("say_back");
			
			base.Close (go);
		}
	}
}
