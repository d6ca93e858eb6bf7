/*
 * First-run confirm dialog. OK saves the language, downloads the localization dictionary and asset
 * bundle version, then loads UserRegist for a player with no id or Title otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Api;

public class LanguageSelectConfirm : LanguageSelectConfirmBase
{
	protected override void ConfirmOk (GameObject go)
	{
		// Setting downLoadStart blocks repeated taps and also makes the base Close do nothing
		// while the download runs.
		if (!downLoadStart) {
			downLoadStart = true;

			AudioPlayer.PlaySE ("Select");
			StartCoroutine ("LanguageExec");
		}
	}

	private IEnumerator LanguageExec ()
	{
		if (selectLang == LanguageSelectBase.Lang.None) {
			yield break;
		}

		GamePlayerPrefs.Save (GamePlayerPrefs.Language, ((int)selectLang).ToString ());

		RequestController req = RequestController.Create (RequestApi.LocalizeDictionary);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine (req.SendRequest ());

		// On error, Title loads without applying a dictionary; the language preference has already
		// been saved.
		if (req.error) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		L10n.Initialize ((Dictionary<string, object>)req.apiResult["dictionary"]);
		GameData.masterData.UpdateMasterData ("asset_bundle_version", req.apiResult ["asset_bundle_version"]);

		// クリエイターボタンからの場合も考慮
		if (GameData.appPlayerId == 0) {
			SceneLoader.LoadLevel ("UserRegist");
		} else {
			SceneLoader.LoadLevel ("Title");
		}
	}
}
