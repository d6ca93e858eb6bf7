/*
 * Shows a quit-confirmation dialog: Awake wires the close and quit buttons and sets a localized
 * label, and both actions are ignored while the interstitial flag openInters is set.
 */
using UnityEngine;

public class Quit : DialogBase
{
	public ClickPostClose postClose;	// クリックされたときに通知するデリゲート

	private bool openInters;	// インタースティシャルを表示しているか

	protected override void Awake()
	{
		// オブジェクトを取得
		GameObject buttonClose = transform.FindChild("BG/ButtonClose").gameObject;
		GameObject buttonQuit = transform.FindChild("BG/ButtonQuit").gameObject;

		// イベントハンドラを設定
		UIEventListener.Get(buttonClose).onClick = Close;
		UIEventListener.Get(buttonQuit).onClick = QuitOk;

		// ラベルを設定
		UILabel label = transform.FindChild("BG/Label").GetComponent<UILabel>();
		label.text = L10n.Get("ゲームを終了しますか？");
	}

	// ゲームを終了する
	public void QuitOk(GameObject go)
	{
		// インタースティシャルを表示中は終了しない
		if (openInters) {
			return;
		}

		Application.Quit();
	}

	// ダイアログを閉じる
	public override void Close(GameObject go)
	{
		// インタースティシャルを表示中は閉じない
		if (openInters) {
			return;
		}

		// ダイアログ閉じるのをコントローラに通知
		postClose();

		// The controller is notified before the base close runs, so a new back press can reopen
		// the dialog.
		base.Close(go);
	}

	// 動画広告が最後まで再生
	public void AdfurikunIntersAdClose(int index)
	{
		// Clearing the flag here and on a failed display lets both buttons act again.
		openInters = false;
	}

	// 動画広告が閉じられた
	public void AdfurikunIntersAdNotDisplayed(int index)
	{
		openInters = false;
	}

	// 動画広告を表示中か
	public bool isOpenInters()
	{
		return openInters;
	}
}
