/*
 * Shows a queue of notice pages one at a time in a web view. ShowNotice(queue, type) stores the
 * ids and the type, then shows the first page. Each button click dequeues the next id, builds the
 * page URL, saves that id as the last seen one, and closes the dialog once the queue is empty.
 * After each page is shown, clicks are ignored for one second through isCloseButton and
 * CloseButtonEnable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class InfoCutin: DialogBase {

    private GameObject buttonRight;
    private GameObject buttonLeft;
    private WebViewController webViewController;
    /// <summary>
    /// The public ShowNotice replaces this with the caller's queue and dequeues from that same
    /// instance.
    /// </summary>
    private Queue<int> queueNotice = new Queue<int>();
    private string baseUrl;
    private Type noticeType;

    public enum Type {
        Normal = 0,
        Extra  = 1,
    }

    /// <summary>
    /// Gate for NextShowOrClose: cleared when a page is shown, set again one second later by
    /// CloseButtonEnable, and set directly by ShowNotice so its own first call can proceed.
    /// </summary>
    private bool isCloseButton = false;

    protected override void Awake()
    {
            buttonRight = (gameObject.transform.FindChild("BG/Button")).gameObject;
            buttonLeft = (gameObject.transform.FindChild("BG/ButtonLeft")).gameObject;

            webViewController = gameObject.transform.Find("WebView").GetComponent<WebViewController>();
            // Stored once because url is overwritten for each notice; every notice URL is built
            // from this base.
            baseUrl = webViewController.url;

            UIEventListener.Get(buttonRight).onClick = NextShowOrClose;
            UIEventListener.Get(buttonLeft).onClick = NextShowOrClose;

            buttonRight.SetActive(false);
            buttonLeft.SetActive(false);
    }

    private void ShowNotice (string url){
        webViewController.url = url;
        webViewController.Show();
    }

    public void ShowNotice(Queue<int> queueNotice__, Type noticeType__){
        queueNotice = queueNotice__;
        noticeType = noticeType__;
        isCloseButton = true;
        NextShowOrClose(this.gameObject);
    }

    public void NextShowOrClose(GameObject go){
        if (isCloseButton == false){
            return;
        }

        if (queueNotice.Count > 0)
        {
            isCloseButton = false;
            int noticeIndex = queueNotice.Dequeue();
            string noticeUrl;
            string lastNoticeId;
            switch (noticeType)
            {
            case Type.Extra:
                // Example: base notice.html and id 7 give notice.html?extraId=7. Extra notices
                // show only the left button and normal notices only the right, and both buttons
                // call this handler.
                noticeUrl = string.Format("{0}?extraId={1}", baseUrl, noticeIndex);
                lastNoticeId = GamePlayerPrefs.LastNoticeExtraId;
                buttonRight.SetActive(false);
                buttonLeft.SetActive(true);
                break;
            case Type.Normal:
            default:
                noticeUrl = string.Format("{0}?id={1}", baseUrl, noticeIndex);
                lastNoticeId = GamePlayerPrefs.LastNoticeId;
                buttonLeft.SetActive(false);
                buttonRight.SetActive(true);
                break;
            }

            ShowNotice(noticeUrl);
            // The key depends on the type, so normal and extra notices record their last shown ids
            // separately.
            GamePlayerPrefs.Save(lastNoticeId, noticeIndex.ToString());

            StartCoroutine("CloseButtonEnable");
        }
        else
        {
            // With an empty queue, even the first ShowNotice call hides the view and closes the
            // dialog at once.
            webViewController.HideView();
            Close(go);
        }
    }

    IEnumerator CloseButtonEnable()
    {
        yield return new WaitForSeconds(1.0f);
        isCloseButton = true;
    }
}
