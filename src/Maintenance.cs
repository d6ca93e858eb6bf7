/*
 * Builds the maintenance error screen. Awake wires the retry and news buttons and sets three
 * sprites to language-specific names. Start replaces the body text with failed_mes from apiResult
 * when that entry is present. Retry plays a sound and calls clickFinish, and news opens the
 * Option/Info dialog over this screen.
 */
using UnityEngine;

public class Maintenance : ErrorBase
{
	private bool clickExec = false;

	protected override void Awake()
	{
		GameObject btnRetry = gameObject.transform.FindChild("BG/ButtonRetry").gameObject;
		UIEventListener.Get(btnRetry).onClick = OnClickRetry;
		GameObject btnInfo = gameObject.transform.FindChild("BG/ButtonNews").gameObject;
		UIEventListener.Get(btnInfo).onClick = OnClickInfo;

		// 画像がシンプルなのでスプライトをダウンロードせずにAtlasから書き換える
		UISprite btnSpriteJp = gameObject.transform.FindChild("BG/ButtonRetry/Background/BtnSpriteJp").GetComponent<UISprite>();
		// Each sprite-name helper reads the same stored language setting and falls back to the
		// English name when none is stored or when the value is neither Ja nor Es.
		btnSpriteJp.spriteName = GetRetryL10nSpriteName();
		UISprite btnSpriteJp2 = gameObject.transform.FindChild("BG/ButtonNews/Background/BtnSpriteJp").GetComponent<UISprite>();
		btnSpriteJp2.spriteName = GetInfoL10nSpriteName();
		UISprite ttlSpriteJp = gameObject.transform.FindChild("BG/MenteBox/Title/TtlSpriteJp").GetComponent<UISprite>();
		ttlSpriteJp.spriteName = GetTitleL10nSpriteName();
	}

	protected override void Start()
	{
		UILabel text = gameObject.transform.FindChild("BG/MenteBox/Text").GetComponent<UILabel>();
		// Titleからメンテ情報が取れた場合
		if (apiResult != null && apiResult.ContainsKey("failed_mes"))
		{
			text.text = apiResult["failed_mes"].ToString();
		}
	}

	public override void OnClickRetry(GameObject go)
	{
		// 多重防止の処理はコールバックで制御
		if (clickExec)
		{
			return;
		}
		clickExec = true;
		AudioPlayer.PlaySingleSE("Select");

		clickFinish();
		// clickExec is cleared right after clickFinish returns, so a later retry click is accepted
		// again.
		clickExec = false;
	}

	public void OnClickInfo(GameObject go) {
		if (clickExec)
		{
			return;
		}
		clickExec = true;
		GameObject infoView = DialogController.Open(gameObject, "Option/Info");
		UIPanel infoViewPanel = infoView.GetComponent<UIPanel>();
		// The Info wrapper panel is forced to depth 301, replacing the depth DialogController
		// assigned, so it draws above panels with a lower depth.
		infoViewPanel.depth = 301;

		clickExec = false;
	}

	private string GetRetryL10nSpriteName() {
		if (!GamePlayerPrefs.KeyExists (GamePlayerPrefs.Language)) {
			return "retry_en";
		}

		// int.Parse throws on a non-numeric stored value, and the number is cast to Lang without a
		// range check.
		LanguageSelectBase.Lang lang = (LanguageSelectBase.Lang)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.Language));

		switch (lang)
		{
		case LanguageSelectBase.Lang.Ja: return "retry_jp";
		case LanguageSelectBase.Lang.Es: return "retry_es";
		case LanguageSelectBase.Lang.En:
		default:
			return "retry_en";
		}
	}

	private string GetInfoL10nSpriteName() {
		if (!GamePlayerPrefs.KeyExists (GamePlayerPrefs.Language)) {
			return "info_en";
		}

		LanguageSelectBase.Lang lang = (LanguageSelectBase.Lang)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.Language));

		switch (lang)
		{
		case LanguageSelectBase.Lang.Ja: return "info_jp";
		case LanguageSelectBase.Lang.Es: return "info_es";
		case LanguageSelectBase.Lang.En:
		default:
			return "info_en";
		}
	}

	private string GetTitleL10nSpriteName() {
		if (!GamePlayerPrefs.KeyExists (GamePlayerPrefs.Language)) {
			return "ttl_maintenance_en";
		}

		LanguageSelectBase.Lang lang = (LanguageSelectBase.Lang)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.Language));

		switch (lang)
		{
		case LanguageSelectBase.Lang.Ja: return "ttl_maintenance_jp";
		case LanguageSelectBase.Lang.Es: return "ttl_maintenance_es";
		case LanguageSelectBase.Lang.En:
		default:
			return "ttl_maintenance_en";
		}
	}
}
