/*
 * General dialog that shows a text set through Display. Closing through its ButtonClose button
 * runs the optional closeDialogResult callback, then calls the base close.
 */
using UnityEngine;

/// <summary>
/// 汎用ダイアログ
/// </summary>
public class DialogCommon : DialogBase
{
    public DialogCommon.CloseDialogResult closeDialogResult;
    protected override void Start()
    {
        GameObject button = this.transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(button).onClick = Close;
    }
    /// <summary>
    /// 表示する文字列を格納する
    /// </summary>
    /// <param name="displayText"></param>
    public void Display(string displayText)
    {
        UILabel text = this.transform.FindChild("Text").GetComponent<UILabel>();
        text.text = displayText;
    }
    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public override void Close(GameObject go)
    {
        // The callback is optional, and when set it runs before base.Close is called.
        if (closeDialogResult != null)
        {
            closeDialogResult();
        }
        base.Close(go);
    }
    public delegate void CloseDialogResult();
}
