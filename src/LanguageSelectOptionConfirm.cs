/*
 * Options-menu confirm dialog. OK, taken only once, saves the chosen language as its number and
 * reloads Title without downloading anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LanguageSelectOptionConfirm : LanguageSelectConfirmBase
{
	protected override void ConfirmOk (GameObject go)
	{
		if(downLoadStart == false){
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
		
		SceneLoader.LoadLevel("Title");
	}
}
