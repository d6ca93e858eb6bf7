/*
 * Bargain gacha confirmation dialog built on GachaConfirmBase. Draw checks that bargain is
 * enabled, shows either the start panel or the point-shortage panel, and adds one tension gauge.
 * The overrides give the base flow a request built from the gacha type and count, handle the
 * bargain-complete error, tell it which prizes need a user info update, and reload BargainTop when
 * the result or the complete dialog closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BargainConfirm
    : GachaConfirmBase
{
    public GameObject tentionGagePrefab;
    /// <summary>
    /// The new modifier hides any base field of the same name, so only this class's code reads this
    /// value.
    /// </summary>
    public new Vector3 postionTentionGage = new Vector3(0, -40f, 1f);
    private BargainStatus bargainStatus;
    /// <summary>
    /// Keeps the gauge to a single instance when Draw runs again.
    /// </summary>
    private bool isTenstionGage = false;

    public override void Draw ()
    {
        bargainStatus = new BargainStatus();
        // Its return value is ignored here, so after a disabled-bargain close Draw still builds a
        // panel.
        ValidateBargain();
        if (bargainStatus.isUserGachaExec(gachaMaster)) {
            ViewGachaStart ();
        } else {
            ViewPointShortage ();
        }
        // Placed after the panel choice, so the shortage panel's new position, y 120, takes effect
        // before the gauge is placed.
        if (!isTenstionGage) {
            // みさえテンションゲージ
            GameObject tentionGage = (GameObject)Instantiate (tentionGagePrefab);
            tentionGage.transform.parent = transform;
            tentionGage.transform.localPosition = postionTentionGage;
            tentionGage.transform.localRotation = Quaternion.identity;
            tentionGage.transform.localScale = new Vector3 (1f, 1f, 1f);
            tentionGage.GetComponent<BargainTentionGage> ().Draw (-1);
            isTenstionGage = true;
        }
    }

    private void ViewGachaStart ()
    {
        GameObject gachaStart = transform.FindChild ("GachaStart").gameObject;
        GameObject button2 = gachaStart.transform.FindChild("button2").gameObject;
        GameObject button1 = gachaStart.transform.FindChild("button1").gameObject;
        GameObject text = gachaStart.transform.FindChild ("text").gameObject;

        UILabel title = text.transform.FindChild ("label1").GetComponent<UILabel> ();
        UILabel point = text.transform.FindChild ("label3").GetComponent <UILabel> ();

        title.text = L10n.Format("{0}に突入しますか？", this.gachaMaster.GetGachaName());
        point.text = L10n.Format("みさえテンション 1回 [ffd800]{0}pt[-]", this.gachaMaster.price);

        // button2 starts the base gacha flow; button1 closes and reloads the bargain top.
        UIEventListener.Get(button2).onClick = GachaStart;
        UIEventListener.Get(button1).onClick = CloseAndReload;
        gachaStart.SetActive(true);
    }

    private void ViewPointShortage ()
    {
        GameObject shortage = transform.FindChild ("Shortage").gameObject;
        GameObject closeButton = shortage.transform.FindChild("button3").gameObject;
        GameObject gachaButton = shortage.transform.FindChild("button4").gameObject;
        UIEventListener.Get(closeButton).onClick = CloseAndReload;
        UIEventListener.Get(gachaButton).onClick = CloseAndGacha;
        UILabel string3 = shortage.transform.FindChild("string3").GetComponent<UILabel>();
        UILabel string4 = shortage.transform.FindChild("string4").GetComponent<UILabel>();
        int userPoint = GameData.userData.GetInt(Api.Key.BargainPoint);
        int gachaPoint = this.gachaMaster.price;
        List<Dictionary<string,string>> bargainPointList = GameData.masterData.GetList ("bargain_point");
        // The master row with the premium gacha point type is converted to BargainPoint to show
        // how many points a premium pull earns.
        BargainPoint bargainPoint = (BargainPoint)bargainPointList.Find(d => Int32.Parse(d["type"].ToString()) == (int)BargainPoint.PointType.GachaPremium);
        // Shortfall is price minus user points: a price of 100 with 40 held reads 60pt.
        string3.text = L10n.Format("あと {0}pt 足りないよ！", gachaPoint - userPoint);
        string4.text = L10n.Format("プレミアムガチャで {0}pt ゲット！", bargainPoint.min_point);
        shortage.SetActive(true);
        postionTentionGage = new Vector3(0f, 120f, 1f);
    }

    private bool ValidateBargain()
    {
        if (bargainStatus.IsBargainEnable()) {
            return true;
        }
        // Closes and reloads when bargain is disabled, which makes validation also act as the exit
        // path.
        CloseAndReload (gameObject);
        return false;
    }

    public void CloseAndReload (GameObject go)
    {
        // Both close handlers do nothing while a gacha is running.
        if (isGachaExec) { return; }
        AudioPlayer.PlaySE("Select");
        BargainTop top = parentObject.GetComponent<BargainTop>();
        if (top != null) {
            top.Reload();
        }
        Close(go);
    }

    public void CloseAndGacha (GameObject go)
    {
        if (isGachaExec) { return; }
        // ShopにDeepLinkさせる
        BargainTop top = parentObject.GetComponent<BargainTop>();
        // The deep link into the shop is left to BargainTop.
        top.CloseAndGacha();
    }

    public override bool GachaStartPre ()
    {
        // When this returns false, the dialog has already been closed and reloaded by
        // ValidateBargain.
        return ValidateBargain(); 
    }

    public override void ClickCloseGachaResult ()
    {
        // ガチャ結果画面の戻るボタンアクションセット
        BargainTop top = parentObject.GetComponent<BargainTop>();
        if (top != null) {
            top.Reload();
        }
    }

    public override bool ViewGachaRetry(GachaMaster gachaMaster)
    {
        return bargainStatus.isOpenGacha (gachaMaster);
    }

    protected override GameObject ApiParentGameObject()
    {
        return parentObject;
    }

    protected override RequestController GetRequestController()
    {
        var param = new Dictionary<string, string>
        {
            {"type",  this.gachaMaster.gacha_type},
            {"num", gachaNum.ToString()}
        };
        // The server receives the gacha type and the pull count as strings.
        return RequestController.Create(Api.RequestApi.BargainGacha, param);
    }

    protected override bool ApiErrorDialog (Api.FailedCode failedCode)
    {
        // Only the bargain-complete failure is handled here, with its own dialog; for any other
        // code the method returns false.
        switch (failedCode) {
        case Api.FailedCode.GachaBargainComplete :
            this.GachaCompleteDialog (this.ApiParentGameObject ());
            return true;
        }
        return false;
    }

    protected override bool IsUserInfoUpdate (List<Dictionary<string, object>> gachaResultPrize)
    {
        // Prizes without a kind are skipped; any Item, Cosplay or Adult prize requests an update,
        // and an empty list gives false.
        foreach (var prize in gachaResultPrize) {
            if (!prize.ContainsKey ("kind")) {
                continue;
            }
            switch ((ItemType.Kind)prize ["kind"].ToInt ()) {
            case ItemType.Kind.Item:
            case ItemType.Kind.Cosplay:
            case ItemType.Kind.Adult:
                return true;
            }
        }
        return false;
    }

    private GameObject GachaCompleteDialog (GameObject parent)
    {
        GameObject obj = DialogController.Open (parent, "Common", false);
        DialogCommon script = obj.transform.FindChild (childName).GetComponent<DialogCommon> ();
        // In a retry no close callback is attached, so closing the complete dialog does not reload
        // BargainTop.
        if (!isRetry) {
            script.closeDialogResult = new DialogCommon.CloseDialogResult(ClickCloseGachaResult);
        }
        script.Display (L10n.Format("{0}で\n\nこれ以上は引けないよ", this.gachaMaster.GetGachaName()));
        return obj;
    }
}
