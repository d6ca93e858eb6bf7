// Stand-in for the unity-webview plugin's WebViewObject: nothing is drawn; it loads the URL it is given (through
// the engine's WWW, so from the server stand-in), keeps it where a run can read it and prints it once loaded.
using System;
using System.Collections;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string url { get; private set; }

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
		Action<string> ld = null, bool enableWKWebView = false) { }

	public void LoadURL(string url) { this.url = url; StartCoroutine(Load(url)); }
	public void SetVisibility(bool v) { }
	public void SetMargins(int left, int top, int right, int bottom) { }

	IEnumerator Load(string url)
	{
		var page = new WWW(url);
		yield return page;
		Debug.Log("WebView: " + url + (page.error == null ? "" : " (" + page.error + ")"));
	}
}
