/*
 * Creates a native web view beside this object and points it at a page on the API server, with the
 * stored language appended. DrawWebView sets up the view, loads the page through Show and converts
 * the margins from UI units to screen pixels; Start runs it by default. Show, HideView and
 * OpenView do nothing until the view exists.
 */
using System;
using UnityEngine;

public class WebViewController : MonoBehaviour
{
    [Serializable()]
    public class Margins
    {
        public int left;
        public int top;
        public int right;       
        public int bottom;
    }
    public string url = string.Empty;
    public Margins margins;

    private string apiURL
    {
        get
        { 
            return Config.Get ("Url", "Api");
        }
    }


    WebViewObject webViewObject;

    float scale;		//3DUIScaleのスケール
    float heightOffset;	//高さのOffset
    
    protected virtual void Start()
    {
        DrawWebView();
    }
    
    protected void DrawWebView()
    {
        var root = GameObject.Find("UI Root");
        UIRoot uiRoot = root.GetComponent<UIRoot>();
        UIRootScale uir = root.GetComponent<UIRootScale>();

        // コンテンツの一般的な解像度をつかって計算する
        scale = (float)Screen.height / (float)uiRoot.manualHeight;

        // 解像度差分
        heightOffset = ((uiRoot.manualHeight - uir.manualHeight) / 2.0f);
        
        GameObject webObj = new GameObject("WebViewObject");
        webViewObject = webObj.AddComponent<WebViewObject>();
        
        // 親設定
        webViewObject.transform.parent = this.transform.parent;
        webViewObject.transform.localPosition = Vector3.zero;

        webViewObject.Init(null, false);
        Show();
        
        // Margins are scaled from UI units to pixels by Screen.height / manualHeight.
        // heightOffset, half the gap between the two roots' manual heights, is added to the top
        // and bottom only. A root of 960, a scaler of 900 and a screen of 1920 give scale 2 and
        // offset 30, so a top margin of 100 becomes 260 pixels.
        int left = Mathf.FloorToInt(margins.left * scale);                
        int top = Mathf.FloorToInt((margins.top + heightOffset) * scale);
        int right = Mathf.FloorToInt(margins.right * scale);
        int bottom = Mathf.FloorToInt((margins.bottom + heightOffset) * scale);
        
        webViewObject.SetMargins(left, top, right, bottom);
        webViewObject.SetVisibility(true);
    }

    /// <summary>
    /// 再描画
    /// </summary>
    public void Show()
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        
        if (webViewObject == null)
        {
            return;
        }
        
        // Appends lang with ? or & depending on whether url already has a query: "help" becomes
        // base + "help?lang=1", and "help?a=1" gets "&lang=1". With no stored language, the value
        // is 999.
        string format = url.IndexOf("?") < 0 ? "{0}{1}?lang={2}" : "{0}{1}&lang={2}";
        
        if( GamePlayerPrefs.KeyExists(GamePlayerPrefs.Language) )
        {
            webViewObject.LoadURL( String.Format(format, apiURL, url, GamePlayerPrefs.Get(GamePlayerPrefs.Language)) );
        }
        else
        {
            webViewObject.LoadURL( String.Format(format, apiURL, url, "999") );
        }
    }
    /// <summary>
    /// 画面非表示
    /// </summary>
    public void HideView()
    {
        if (webViewObject == null)
        {
            return;
        }
        webViewObject.SetVisibility(false);
    }

    /// <summary>
    /// 画面再表示
    /// </summary>
    public void OpenView()
    {
        if (webViewObject == null)
        {
            return;
        }
        webViewObject.SetVisibility(true);
    }



}
