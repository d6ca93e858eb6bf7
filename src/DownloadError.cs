/*
 * Error dialog for a failed download. Awake wires the close button and sets the title and message
 * labels. Update writes errorCount into the ErrorCode label once and resets it to 0, so the label
 * changes only after a new positive value is assigned. Close plays the select sound, loads the
 * Title scene, unloads assets, clears the audio cache and forces a garbage collection.
 */
using System;
using UnityEngine;

/// <summary>
/// DLエラーダイヤログ
/// </summary>
public class DownloadError : DialogBase
{
	public int errorCount = 0;
	
	//初期化。
    protected override void Awake()
    {
        GameObject button = this.transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(button).onClick = Close;
		
		// ラベルに文字列を設定
		UILabel lbl = this.transform.FindChild("ErrorCodeTitle").GetComponent<UILabel>();
		lbl.text = L10n.Get("エラーコード：");
		lbl = this.transform.FindChild("ErrorString").GetComponent<UILabel>();
		lbl.text = L10n.Get("通信に失敗しました\nタイトル画面に戻ります");
    }
    protected override void Update()
    {
        // Zero or negative counts are ignored. Resetting to 0 after writing stops the label being
        // rewritten every frame.
        if(errorCount > 0)
        {
            GameObject button = this.transform.FindChild("ErrorCode").gameObject;
            
            UILabel lab = button.GetComponent<UILabel>();
            lab.text = errorCount.ToString();
            
            errorCount = 0;
            
        }
    }
    
    
    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public override void Close(GameObject go)
    {
        AudioPlayer.PlaySingleSE("Select");
        
        SceneLoader.LoadLevel("Title");
        AssetLoader.UnloadAll();
        AudioPlayer.ClearCache();
        
        // Collect, wait for finalizers, then collect again, so objects released by finalizers are
        // reclaimed as well.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }
    
}
