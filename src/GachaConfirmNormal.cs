/*
 * Confirmation dialog for a single medal gacha, built on GachaConfirmBase. Draw hooks up the close
 * button and writes the labels. It then enables OK and binds it to GachaStart only if
 * GachaStatusFactory reports that the draw can execute. gachaMaster, gachaNum and parentObject are
 * read throughout, and the opener in GachaDialog assigns them before calling Draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaConfirmNormal : GachaConfirmBase
{

	public GachaConfirmNormal() { }

	public override void Draw()
	{
        GameObject BG = gameObject.transform.FindChild("BG").gameObject;

        GameObject BtnClose = BG.transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(BtnClose).onClick += Close;

        SetL10nText();

        GameObject BtnOk = BG.transform.FindChild("ButtonOk").gameObject;
        // Hidden first, so a failed status check leaves OK off even if the prefab has it active.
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
		// The total cost is price times gachaNum; for example, 10 draws at price 30 shows 10 and
		// 300.
		ViewNeedAmountBGLabel.text = L10n.Format("[ffd605]{0}[-] かい メダル [ffd605]{1}[-] 枚", this.gachaNum, this.gachaMaster.price * this.gachaNum);
		LabelMedal.text = L10n.Get("メダル所持数");
		ViewAmountBGAmount.text = this.playerAmount().ToString();
		
    }

    protected GameObject GachaCompleteDialog(GameObject parent) {

        // Opens the Common dialog under the given parent with a fixed localized notice; the
        // callers here do not use the returned object.
        GameObject dialogObject = DialogController.Open(parent, "Common", false);
        DialogCommon dialogScript = dialogObject.transform.FindChild(DialogBase.childName).GetComponent<DialogCommon>();
        dialogScript.Display(L10n.Get("レベルアップできるコスプレがないよ\n\n新しいコスプレが追加されるまで\n待ってね"));

        return dialogObject;
    }

    /// <summary>
    /// Virtual so a currency subclass can change which balance the amount label shows.
    /// </summary>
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

        // Sends only the draw count, as "num", to the medal gacha API.
        return RequestController.Create(Api.RequestApi.GachaMedal, setDict);
               
	}	

    protected override bool ApiErrorDialog(Api.FailedCode failedCode)
    { 
        // Each handled code opens a dialog under parentObject and returns true; any other code
        // returns false and is left to the caller.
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


    protected override bool IsUserInfoUpdate(List<Dictionary<string, object>> gachaResultPrize) {
       
    	// Returns true for every prize list, so user info is always refreshed.
    	return true; 
    }

}
