/*
 * Base for network error dialogs. The caller fills the public fields and then calls View. View
 * shows errorCode and wires whichever retry and finish buttons exist under this object to the two
 * handlers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通信エラーダイアログの基底
/// RequestError が結果とボタンのコールバックを設定してから View を呼ぶ。
/// リトライは clickRetry を呼んでダイアログを閉じ、終了は clickFinish を呼ぶ（タイトルへ戻る）。
/// </summary>
public class ErrorBase : MonoBehaviour
{
	public Dictionary<string, object> apiResult;
	public string sendUrl;
	public Dictionary<string, string> sendParams;
	public ClickRetry clickRetry;
	public ClickFinish clickFinish;
	public string errorCode;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// エラーコードを表示し、ダイアログにあるボタンにリトライ・終了を割り当てる
	/// </summary>
	public void View()
	{
		Transform code = transform.FindChild("ErrorCode");
		if (code != null)
		{
			code.GetComponent<UILabel>().text = errorCode;
		}
		Transform retry = transform.FindChild("ButtonRetry");
		if (retry != null)
		{
			UIEventListener.Get(retry.gameObject).onClick = OnClickRetry;
		}
		Transform finish = transform.FindChild("ButtonFinish");
		if (finish != null)
		{
			UIEventListener.Get(finish.gameObject).onClick = OnClickFinish;
		}
	}

	public virtual void OnClickRetry(GameObject go)
	{
		AudioPlayer.PlaySingleSE("Select");
		// clickRetry must be set before a retry click, and it runs before the dialog is destroyed.
		clickRetry();

		// DialogController.Open が作った親ごと破棄して深度を戻す
		GameObject root = transform.parent.gameObject;
		Destroy(root);
		// The depth is read after Destroy, which Unity defers to the end of the frame, so the
		// panel is still there.
		DialogController.DepthDownAtClose(root.GetComponent<UIPanel>().depth);
	}

	public void OnClickFinish(GameObject go)
	{
		AudioPlayer.PlaySingleSE("Select");
		// Finish leaves the dialog open, and clickFinish must be set before a click.
		clickFinish();
	}
}
