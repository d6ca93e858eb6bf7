/*
 * Sets up the account-banned error screen: Awake shows the inquiry button only when
 * Util.IsInquiryPermit allows it and gives its sprite a language-specific name, and OnClickInquiry
 * opens the inquiry URL read from Config.
 */
using UnityEngine;

public class AccountBanned : ErrorBase
{

    protected override void Awake()
    {
		GameObject btnInquiry = transform.FindChild("inquiryButton").gameObject;
		if (Util.IsInquiryPermit ()) {
			btnInquiry.SetActive(true);
		} else {
			btnInquiry.SetActive(false);
		}

		// お問い合わせのボタン画像が言語別に異なるのでSpriteNameを変更する
		UISprite btnSpriteJp = gameObject.transform.FindChild("inquiryButton/BtnSpriteJp").GetComponent<UISprite>();
		btnSpriteJp.spriteName = GetInquiryL10nSpriteName();


    }

    public void OnClickInquiry() {
        //Url
        Application.OpenURL(Config.Get("Url", "Inquiry"));

    }

	/// <summary>
	/// 言語設定に応じてお問い合わせボタンの画像SpriteNameを返す
	/// </summary>
	/// <returns>The inquiry l10n sprite name.</returns>
	private string GetInquiryL10nSpriteName() {
		if (!GamePlayerPrefs.KeyExists (GamePlayerPrefs.Language)) {
			return "inquiry_en";
		}

		// The stored language is an integer string cast to Lang; any value other than Ja or Es,
		// including En, falls through to the English sprite, and a non-numeric stored value makes
		// int.Parse throw.
		LanguageSelectBase.Lang lang = (LanguageSelectBase.Lang)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.Language));

		switch (lang)
		{
		case LanguageSelectBase.Lang.Ja: return "inquiry_jp";
		case LanguageSelectBase.Lang.Es: return "inquiry_es";
		case LanguageSelectBase.Lang.En:
		default:
			return "inquiry_en";
		}
	}
}
