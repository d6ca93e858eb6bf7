/*
 * Dialog with two buttons found under BG. The close button plays a voice and closes the dialog.
 * The extra button opens the event mission top dialog under parentObj and then closes this one.
 * Close only forwards to the base.
 */
using UnityEngine;

/// <summary>
/// エクストラミッション解放
/// </summary>
public class EventMissionExtraRelease : DialogBase
{
    public GameObject parentObj;

    #region パプリックメソッド
    // 初期化処理
    protected override void Awake()
    {
        GameObject btn;

        btn = this.transform.FindChild("BG/ButtonClose").gameObject;
        UIEventListener.Get(btn).onClick = this.OnClickCloseBtn;

        btn = this.transform.FindChild("BG/ButtonExtra").gameObject;
        UIEventListener.Get(btn).onClick = this.OnClickEventMission;
    }

    // 「とじる』ボタン：ダイアログを閉じる。
    public void OnClickCloseBtn(GameObject go)
    {
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
        
        this.Close(this.gameObject);
    }

    // エクストラボタン：
    public void OnClickEventMission(GameObject go)
    {
        // 切り替える
        DialogController.Open(this.parentObj, "EventMission/EventMissionTop2", true);
        this.Close(this.gameObject);
    }
    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public override void Close(GameObject go)
    {
        base.Close(go);
    }
    #endregion パブリックメソッド
}
