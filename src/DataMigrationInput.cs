/*
 * Dialog for entering a transfer code. OK reads the UIInput value and starts
 * EnterAuthorizationCode, which sends the value as auth_code. On success it opens
 * DataMigrationResult, passes the response to it converted to strings, and closes itself. The two
 * known API failures open their own error dialogs instead; other errors show the request's
 * standard error dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;


public class DataMigrationInput : DialogBase {

	protected override void Awake ()
	{
		UILabel label1 = transform.FindChild("BG/inner/Label1").GetComponent<UILabel>();
		label1.text = L10n.Get("８桁の「ひきつぎコード」を入力してね！");

		//ボタン
		GameObject BtnOk = transform.FindChild("BG/Btn/BtnOK").gameObject;
		GameObject BtnClose = transform.FindChild("BG/Btn/BtnClose").gameObject;
		UIEventListener.Get(BtnOk).onClick = OnClickResult;
		UIEventListener.Get(BtnClose).onClick = Close;
	}

	public void OnClickResult(GameObject go){
		string code = transform.FindChild("BG/inner/Code/Input").GetComponent<UIInput>().value;
		StartCoroutine(EnterAuthorizationCode(code));
	}

	private IEnumerator EnterAuthorizationCode (string inputCode)
	{
		var dataSet = new Dictionary<string, string>();
		dataSet.Add("auth_code", inputCode);
		RequestController req = RequestController.Create (Api.RequestApi.EnterAuthorizationCode,dataSet);
		// Automatic API error dialogs are turned off so that the two code-specific failures can be
		// sent to their own dialogs below.
		req.openErrorDialogApi = false;
		req.errorDialogParent = this.gameObject;
		yield return StartCoroutine (req.SendRequest ());

		if (req.error)
		{
			if (req.errorType == RequestError.Type.ApiFailed) {
				if (req.apiFailedCode == Api.FailedCode.AuthCodeNotFound) {

					// Opened under transform.parent.parent.parent rather than under this dialog,
					// which is closed right after.
					DialogController.Open (transform.parent.parent.parent.gameObject, "Option/DataMigration/DataMigrationFalse" , false);

				} else if (req.apiFailedCode == Api.FailedCode.AuthCodeSamePlayer){

					DialogController.Open (transform.parent.parent.parent.gameObject, "Option/DataMigration/DataMigrationError" , false);

				}

				// Any other ApiFailed code also closes this dialog, with no message shown.
				Close(this.gameObject);
				yield break;
			}
			req.OpenErrorDailog ();
			yield break;
		}

		var info = req.apiResult;
		GameObject dialog = DialogController.Open (transform.parent.parent.parent.gameObject, "Option/DataMigration/DataMigrationResult", false);
		DataMigrationResult resultDialog = dialog.transform.FindChild(DialogBase.childName).GetComponent<DataMigrationResult>();
		// Null values become empty strings, e.g. {user_id: 42, name: null} becomes
		// {"user_id":"42","name":""}. SetInfo reads auth_code and user_id from this map, so the
		// response must carry both keys.
		var userInfo = new Dictionary<string, string>(info.Count);
		foreach (var kv in info) {
			if (kv.Value != null) {
				userInfo[kv.Key] = kv.Value.ToString();
			}
			else {
				userInfo[kv.Key] = string.Empty;
			}
			
		}
		resultDialog.SetInfo(userInfo);

		Close(this.gameObject);
	}
}
