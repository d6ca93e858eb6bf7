//設定画面を管理するためのクラス
//WebViewは1つのMonoBehaviourにしなければならないのを回避した。         
using UnityEngine;

public class WebViewSettingController : WebViewController {

    bool isDraw = false;

    /// <summary>
    /// Left empty so that the web view is created only when Draw is called.
    /// </summary>
    protected override void Start()
    {
        //Startでは何もしない
    }

    /// <summary>
    /// WebView描画の開始を任意のタイミングで管理したい場合に使うメソッド
    /// </summary>
    public void Draw()
    {
        // Draw builds the view at most once per instance.
        if (isDraw)
        {
            return;
        }

        isDraw = true;
        DrawWebView();
    }
}
