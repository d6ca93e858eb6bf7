/*
 * Base for dialogs. Each close path (Close, CloseWindow and CloseAllWindow) runs CloseImplements.
 * CloseImplements marks the dialog finished, destroys it (with its PanelDialog parent when it is
 * the DialogChild), and then runs closeDialog.
 */
using System;
using UnityEngine;

/// <summary>
/// ダイアログの基底クラス
/// DialogController.Open が作った親（PanelDialog）の子 "DialogChild" に付く。
/// 閉じると親ごと破棄し、深度を戻す。閉じる時のSE・ボイスは各ダイアログ側で鳴らす。
/// </summary>
public class DialogBase : MonoBehaviour
{
	/// <summary>
	/// ダイアログ本体のオブジェクト名
	/// </summary>
	public static string childName = "DialogChild";

	/// <summary>
	/// 閉じたら true（待ち合わせ用）
	/// </summary>
	public bool isDialogFinished;

	/// <summary>
	/// 閉じた時に呼ばれる
	/// </summary>
	public Action closeDialog;

	/// <summary>
	/// ダイアログを開く処理の差し替え口（パネル名, イージング有無, スタック有無）
	/// </summary>
	public Func<string, bool, bool, GameObject> Open;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// ダイアログを閉じる（ボタンのイベントからも呼ばれる）
	/// </summary>
	public virtual void Close(GameObject go)
	{
		CloseImplements();
	}

	/// <summary>
	/// ダイアログを閉じる（引数なし）
	/// </summary>
	public virtual void CloseWindow()
	{
		CloseImplements();
	}

	/// <summary>
	/// このダイアログを、上に開いているダイアログごと閉じる
	/// </summary>
	public void CloseAllWindow()
	{
		CloseImplements();
	}

	protected void SEPlay(string name)
	{
		AudioPlayer.PlaySE(name);
	}

	protected void SEPlaySelect()
	{
		SEPlay("Select");
	}

	protected void VoicePlay(string name)
	{
		AudioUtil.PlayVoice(name);
	}

	protected void VoiceDelayedPlay(string name, float delayed)
	{
		AudioUtil.PlayDelayedVoice(name, delayed);
	}

	private void CloseImplements()
	{
		// The flag is set first, so anything polling it sees the dialog as finished in this same
		// frame.
		isDialogFinished = true;

		// DialogController.Open で作られたダイアログは親（PanelDialog）ごと破棄して深度を戻す
		if (gameObject.name == childName && transform.parent != null)
		{
			GameObject root = transform.parent.gameObject;
			// Counts the dialogs under the root other than this one. For example, this dialog plus
			// two stacked on it gives 2.
			int childLength = root.GetComponentsInChildren<DialogBase>().Length - 1;
			Destroy(root);
			// The root is read after Destroy because Unity defers destruction to the end of the
			// frame, so its UIPanel is still there.
			DialogController.DepthDownAtClose(root.GetComponent<UIPanel>().depth, childLength);
		}
		else
		{
			Destroy(gameObject);
		}

		// Runs last, after the object is queued for destruction; a null callback is skipped.
		if (closeDialog != null)
		{
			closeDialog();
		}
	}
}
