/*
 * Shows the date-changed error screen: Awake sets localized text and wires the single close button
 * to OnClickReturnTitle, which plays a sound and calls clickFinish.
 */
using UnityEngine;

public class AppOverDate : ErrorBase
{

    private bool clickExec = false;

    protected override void Awake()
    {

        // テキスト差し替え
        UILabel labelText = transform.FindChild("Text").GetComponent<UILabel>();
        labelText.text = L10n.Get("日付が変わりました\nタイトル画面に戻ります");
        // ボタン処理を1個に整理したので元の値を無視している
        GameObject buttonClose = transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(buttonClose).onClick = OnClickReturnTitle;
        
    }

    public void OnClickReturnTitle(GameObject go)
    {
        // 多重防止の処理はコールバックで制御
        if (clickExec)
        {
            return;
        }
        // clickExec is not reset in this class, so every click after the first is ignored.
        clickExec = true;
        AudioPlayer.PlaySingleSE("Select");

        clickFinish();
    }
}
