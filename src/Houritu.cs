/*
 * Dialog showing two legal notice pages in one embedded web view, with two tab buttons. Drow
 * creates the web view once under this dialog, sets fixed margins, and uses buttonNo to choose the
 * page and which button gets the highlighted sprite. ChangeView works out buttonNo from the
 * pressed button's name and redraws. OnClickClose destroys the web view before closing the dialog.
 */
using UnityEngine;

public class Houritu : DialogBase
{
    private int buttonNo = 0;
    private GameObject webViewPrefab;
    private UISprite leagalAos;
    private UISprite leagalSctl;

    protected override void Start()
    {
        leagalAos = transform.Find("Button1").GetComponent<UISprite>();
        leagalSctl = transform.Find("Button2").GetComponent<UISprite>();
        // 描画
        Drow();
    }

    private void Drow()
    {
        // Later draws reuse this web view and only change its url and the button sprites.
        if (webViewPrefab == null)
        {
            webViewPrefab = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/WebView"));
            webViewPrefab.transform.parent = this.transform;
        }
        WebViewController webController = webViewPrefab.GetComponent<WebViewController>();

        //left, top, right, bottom
        webController.margins.left = 222;
        webController.margins.top = 88;
        webController.margins.right = 230;
        webController.margins.bottom = 194;

        if (buttonNo == 0)
        {
            //資金決済法に基づく表記
            webController.url = "legal_funds.php";
            leagalAos.spriteName = "btn_07";
            leagalSctl.spriteName = "btn_04";
        }
        else
        {
            //特定商取引法に基づく表記
            webController.url = "legal_commerce.php";
            leagalAos.spriteName = "btn_04";
            leagalSctl.spriteName = "btn_07";
        }
        webController.Show();
    }

    public void ChangeView()
    {
        AudioPlayer.PlaySE("Select");

        //ボタン名からWEB画面切り替え
        buttonNo = UIButton.current.name.Substring(6, 1).ToInt()-1;
        Drow();
    }

    public void OnClickClose()
    {
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);

        // The web view object is destroyed on its own before the dialog closes.
        Destroy(webViewPrefab);
        Close(this.gameObject);
    }

}
