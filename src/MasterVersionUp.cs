/*
 * Shows the data-updated error screen: Awake sets localized text and picks a title sprite by the
 * stored language, and OnClickReturnTitle plays a sound and calls clickFinish, guarded against
 * re-entry.
 */
using UnityEngine;

public class MasterVersionUp : ErrorBase
{
	private bool clickExec = false;

	protected override void Awake()
	{
        // テキスト差し替え
		UILabel labelText = transform.FindChild("InfoBG/InnerBG/Label").GetComponent<UILabel>();
		labelText.text = L10n.Get("データが更新されました。\nタイトル画面に戻ります。");
		UISprite ttlSpriteJp = gameObject.transform.FindChild("InfoBG/Title/TtlSpriteJp").GetComponent<UISprite>();
		// English is the default; it is kept when no language is stored or when the stored value
		// is neither Ja nor Es.
		string ttlName = "ttl_update_en";
		if (GamePlayerPrefs.KeyExists (GamePlayerPrefs.Language)) {
			LanguageSelectBase.Lang lang = (LanguageSelectBase.Lang)int.Parse (GamePlayerPrefs.Get (GamePlayerPrefs.Language));
			switch (lang) {
			case LanguageSelectBase.Lang.Ja:
				ttlName = "ttl_update_jp";
				break;
			case LanguageSelectBase.Lang.Es:
				ttlName = "ttl_update_es";
				break;
			}
		}
		// Start処理による画像のちらつき対策
		ttlSpriteJp.spriteName = ttlName;
	}

	public void OnClickReturnTitle()
	{
		// 多重防止の処理はコールバックで制御
		if (clickExec)
		{
			return;
		}
		AudioPlayer.PlaySingleSE("Select");
		clickExec = true;

		clickFinish();
		clickExec = false;
	}
}
