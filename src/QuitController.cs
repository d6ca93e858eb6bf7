/*
 * Opens the Quit dialog under "UI Root" on an Android back press, blocking repeats with openDialog
 * until the dialog's postClose callback reaches PostClose.
 */
using UnityEngine;

public class QuitController : MonoBehaviour
{
	public bool openDialog;	// ダイアログを表示しているか

	// 毎フレーム毎の処理
	void Update()
	{
		// Androidのバックキーを押したらメッセージ
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {

			// すでに閉じるメッセージを表示していたらおしまい
			if (openDialog) {
				return;
			}
			// Set before opening, so later presses return early.
			openDialog = true;

			// オブジェクトを取得
			GameObject obj = GameObject.Find("UI Root");

			// ダイアログを開く
			GameObject obj2 = DialogController.Open(obj, "Quit", false);

			// 閉じられた時のコーラバックを設定
			obj2.transform.FindChild(DialogBase.childName).GetComponent<Quit>().postClose = PostClose;
		}
	}

	// ダイアログが閉じられたのを受ける
	public void PostClose()
	{
		openDialog = false;
	}
}
