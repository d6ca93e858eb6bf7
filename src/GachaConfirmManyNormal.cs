/*
 * Builds the confirmation dialog for a multi-draw medal gacha and sends the medal gacha request.
 * Draw wires the close button and fills the labels through SetL10nText. It reveals the OK button
 * only when the gacha status says a draw can run. Subclasses change the currency by overriding
 * playerAmount, SetL10nText, GetRequestController and ApiErrorDialog. gachaMaster, gachaNum and
 * parentObject must be set before Draw, because every label and the request read them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaConfirmManyNormal : GachaConfirmManyBase
{

    public GachaConfirmManyNormal() {}

    public override void Draw()
    {
    GameObject BG = gameObject.transform.FindChild("BG").gameObject;

    GameObject BtnClose = BG.transform.FindChild("ButtonClose").gameObject;
    UIEventListener.Get(BtnClose).onClick += Close;

    SetL10nText();

    GameObject BtnOk = BG.transform.FindChild("ButtonOk").gameObject;
    // OK stays hidden unless the status check below passes, so a draw that cannot run leaves only
    // the close button usable.
    BtnOk.SetActive(false);

        GachaStatusFactory.GachaStatus gachaStatus = GachaStatusFactory.Make(this.gachaMaster, this.gachaNum);

        if (gachaStatus.isGachaExec())
        {
            BtnOk.SetActive(true);
            UIEventListener.Get(BtnOk).onClick += GachaStart;
        }
    }

    protected virtual void SetL10nText()
    {

        UILabel LabelGacha = transform.FindChild("BG/LabelGacha").GetComponent<UILabel>();
        UILabel ViewNeedAmountBGLabel = transform.FindChild("BG/ViewNeedAmountBG").GetComponent<UILabel>();
        UILabel LabelMedal = transform.FindChild("BG/Label").GetComponent<UILabel>();
        UILabel ViewAmountBGAmount = transform.FindChild("BG/ViewAmountBG/Amount").GetComponent<UILabel>();

        LabelGacha.text = L10n.Format("{0}を回しますか？", this.gachaMaster.GetGachaName());
        // {0} is the draw count and {1} the total cost, price times gachaNum; for example, price
        // 30 with 5 draws shows 5 and 150.
        ViewNeedAmountBGLabel.text = L10n.Format("[ffd605]{0}[-] かい メダル [ffd605]{1}[-] 枚", this.gachaNum, this.gachaMaster.price * this.gachaNum);
        LabelMedal.text = L10n.Get("メダル所持数");
        // The held balance comes from the virtual playerAmount, so a subclass override changes
        // this label without replacing this method.
        ViewAmountBGAmount.text = this.playerAmount().ToString();

    }

    protected GameObject GachaCompleteDialog(GameObject parent) {

        // Opens the shared Common dialog under the given parent and shows a fixed localized notice
        // in it; the callers in this class ignore the returned object.
        GameObject dialogObject = DialogController.Open(parent, "Common", false);
        DialogCommon dialogScript = dialogObject.transform.FindChild(DialogBase.childName).GetComponent<DialogCommon>();
        dialogScript.Display(L10n.Get("レベルアップできるコスプレがないよ\n\n新しいコスプレが追加されるまで\n待ってね"));

        return dialogObject;
    }

    virtual protected int playerAmount() {
        return GameData.userData.GetInt(Api.Key.Medal);
       
    }

    protected override GameObject ApiParentGameObject()
    {
        return this.parentObject;
    }

    protected override RequestController GetRequestController()
    {
     
        Dictionary<string, string> setDict
            = new Dictionary<string, string>()
        {
            {"num", this.gachaNum.ToString()},
        };

        // The request parameters hold only the draw count, under the key "num".
        return RequestController.Create(Api.RequestApi.GachaMedal, setDict);
               
    }

    protected override bool ApiErrorDialog(Api.FailedCode failedCode)
    {
        // Returns true when this class has opened its own dialog for the failure code, and false
        // to leave any other code to the caller.
        switch (failedCode)
        {
            case Api.FailedCode.GachaMedalMinus:
                DialogController.Open(ApiParentGameObject(), "Medal/MedalShortage", false);
                return true;

            case Api.FailedCode.GachaMedalComplete:
                GachaCompleteDialog(ApiParentGameObject());
                return true;

            default:
                return false;
        }
    }


    /// <summary>
    /// Asks for a user info refresh after every draw, whatever prizes came back.
    /// </summary>
    protected override bool IsUserInfoUpdate(List<Dictionary<string, object>> gachaResultPrize) {
        return true;
    }

}
