/*
 * News dialog that picks its title sprite from the saved language and closes either with a voice
 * clip or after hiding its web view.
 */
using UnityEngine;

public class Info : DialogBase {

    protected override void Awake()
    {
		  UISprite sprite = (gameObject.transform.FindChild ("Title/TtlSpriteJp")).GetComponent<UISprite> ();
		  sprite.spriteName = GetTitleL10nSpriteName();
	}

    /// <summary>
    /// Falls back to the English sprite when no language is saved or the saved value is not Ja or
    /// Es; int.Parse throws if the stored value is not an integer.
    /// </summary>
    private string GetTitleL10nSpriteName()
    {
        if(GamePlayerPrefs.KeyExists(GamePlayerPrefs.Language)){
            switch ((LanguageSelectBase.Lang) int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.Language)))
            {
            case LanguageSelectBase.Lang.Ja:
                return "ttl_news_jp";
            case LanguageSelectBase.Lang.Es:
                return "ttl_news_es";
            case LanguageSelectBase.Lang.En:
            default:
                return "ttl_news_en";
            }
        }else{
            return "ttl_news_en";
        }

        
    }

	public void CloseWithWebView(){
		transform.Find("WebView").GetComponent<WebViewController>().HideView();
		CloseWindow();
	}

	// お知らせを閉じるボタン
	public void OnClickClose() {
    AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
    Close(this.gameObject);
	}
}
