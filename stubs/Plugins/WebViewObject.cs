// Stand-in for the unity-webview plugin's WebViewObject: nothing is drawn or loaded; it keeps the URL it was
// given, where a run can read it.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string url { get; private set; }

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
		Action<string> ld = null, bool enableWKWebView = false) { }

	public void LoadURL(string url) { this.url = url; }
	public void SetVisibility(bool v) { }
	public void SetMargins(int left, int top, int right, int bottom) { }
}
