/*
 * Help dialog. Awake shows the inquiry button only when Util.IsInquiryPermit allows it; that
 * button opens the configured inquiry URL externally. Each close path either plays a voice clip or
 * hides the embedded web view first.
 */
using System;
using UnityEngine;

public class Help : DialogBase {

    protected override void Awake()
    {
        // 問い合わせボタン
        GameObject inquiry = (gameObject.transform.FindChild("Inquiry")).gameObject;
        if (Util.IsInquiryPermit()) {
            inquiry.SetActive(true);
        } else {
            inquiry.SetActive(false);
        }
    }

    public void OnClickInquiry()
    {
        // System.Uri throws UriFormatException if the configured string is not a valid absolute
        // URI.
        var url = new System.Uri(Config.Get("Url", "Inquiry"));
        Application.OpenURL(url.AbsoluteUri);
    }
    public void CloseWithWebView(){
    	transform.Find("WebView").GetComponent<WebViewController>().HideView();
    	CloseWindow();
    }

    public void OnClickClose() {
			AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
      Close(this.gameObject);
    }
}
