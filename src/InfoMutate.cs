/*
 * Shows a localized info image and one action button, whose role depends on whether gachaResult
 * was set before Draw is called. With a result, the button starts GachaExe: it refetches user
 * info, merges the returned cards into user data, updates the equipped card's level, and then
 * opens the gacha animation dialog with that result. Without a result, the button closes the
 * dialog. The isExec flag is shared by the close and gacha paths so that only the first click
 * acts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class InfoMutate : DialogBase
{
	/// <summary>
	/// Elements are expected to be dictionaries. CastArrObjToDictionary uses `as`, so any element
	/// that is not a dictionary becomes null.
	/// </summary>
	public List<object> gachaResult = null;
	/// <summary>
	/// Set by the first close or gacha run and checked by both handlers. GachaExe never clears it,
	/// so after a gacha run the button stays inert. Only OnClickCloseMutate resets it, to force a
	/// close.
	/// </summary>
	bool isExec = false;

	protected override void Awake()
	{
		// int.Parse throws if the stored language is not numeric. Only Es selects the Spanish
		// image, and every other language falls back to the English one.
		int lang = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.Language));
		string path;
		if (lang == (int)LanguageSelectBase.Lang.Es) {
			path = "Sprites/Info/transmodeEs";
		} else {
			path = "Sprites/Info/transmodeEn";
		}
		var sprite = Resources.Load<Sprite>(path);
		UI2DSprite image = transform.FindChild(@"BG/Image").GetComponent<UI2DSprite>();
		image.sprite2D = sprite;

		GameObject closeButtonObj = gameObject.transform.FindChild(@"BG/ButtonClose").gameObject;
		UIEventListener.Get(closeButtonObj).onClick = base.Close;
	}

	public void Draw()
	{
		GameObject button = transform.FindChild("BG/ButtonGacha").gameObject;
		UIButton uiButton = button.GetComponent<UIButton>();
		// Draw must run after gachaResult is assigned. The chosen background also becomes the
		// button's tween target, so the press effect animates the visible background.
		if (gachaResult != null)
		{
			GameObject bg = button.transform.FindChild("BackgroundGacha").gameObject;
			uiButton.tweenTarget = bg;
			bg.SetActive(true);
			UIEventListener.Get(button).onClick = OnClickGacha;
		}
		else
		{
			GameObject bg = button.transform.FindChild("BackgroundClose").gameObject;
			uiButton.tweenTarget = bg;
			bg.SetActive(true);
			UIEventListener.Get(button).onClick = OnClickClose;
		}
		button.SetActive(true);
	}

	public void OnClickClose(GameObject go)
	{
		if (isExec) return;
		isExec = true;
		base.Close(go);
	}

	public void OnClickCloseMutate()
	{
		isExec = false;
		OnClickClose(gameObject);
	}

	public void OnClickGacha(GameObject go)
	{
		if (isExec) return;
		// GachaExe repeats the isExec check and sets the flag itself.
		StartCoroutine("GachaExe");
	}

	protected void CloseFunc()
	{
	}

	void PostGachaExec()
	{
		var gachalist = GameData.masterData.GetList("gacha_master");
		// Picks the gacha_master row whose gacha_type matches the Mutate type. The cast assumes
		// the matched row is a GachaMaster, and it yields null when no row matches.
		GachaMaster gachaMaster = (GachaMaster)gachalist.Find((d) => d["gacha_type"] == GachaMaster.GetGachaTypeString(GachaMaster.GachaType.Mutate));

		// ▼ガチャ実行[演出読み込み]
		GameObject anime = DialogController.Open(gameObject, @"Gacha/GachaAnim", false);
		GameObject Child = anime.transform.FindChild(DialogBase.childName).gameObject;
		GachaAni gachaAni = Child.GetComponent<GachaAni>();

		// [ガチャ演出]へのパラメータ
		gachaAni.gachaResult = CastArrObjToDictionary(gachaResult);
		gachaAni.parentObject = gameObject;
		gachaAni.gachaMaster = gachaMaster;
		gachaAni.gachaNum = 1;
		gachaAni.isMutateGacha = true;

		gachaAni.SetGachaResult();
	}

	// ガチャ再挑戦が可能かどうか
	public bool ViewGachaRetry(GachaMaster gachaMaster)
	{
		// Always false.
		return false;
	}

	IEnumerator GachaExe()
	{
		if (isExec) yield break;
		isExec = true;
		
		var req = RequestController.Create(Api.RequestApi.UserInfoGet);
      	req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		// On failure the scene switches to Menu and the animation never opens. isExec stays set.
		if (req.error) {
			SceneLoader.LoadLevel("Menu");
			yield break;
		}

		var apiResult = req.apiResult;
		SetUserCosplayData(apiResult);

		PostGachaExec();

		yield break;
	}
	void SetUserCosplayData(Dictionary<string,object> apiResult)
	{
		var select_cosplay_id = GameData.userData.GetString(Api.Key.EquipCardID);

		// The response's "card" must be a list, or the cast throws.
		var cardArr = CastArrObjToDictionary((List<object>)apiResult["card"]);
		foreach (var jsonObj in cardArr)
		{
			GameData.userData.SetListValue(Api.Key.Card, jsonObj, "id");
			// Ids are compared as strings. When a returned card is the equipped one, its "lv" is
			// copied so the stored equip level follows the server.
			if (jsonObj["id"].ToString() == select_cosplay_id)
			{
				// 装備変更
				GameData.userData.Set(Api.Key.EquipCardLevel, jsonObj["lv"]);
			}
		}
	}
	List<Dictionary<string,object>> CastArrObjToDictionary(List<object> obj)
	{
		return obj.ConvertAll<Dictionary<string,object>>(o => o as Dictionary<string,object>);
	}
}
