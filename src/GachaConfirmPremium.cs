/*
 * Switches the single-draw medal confirmation to the premium currency. It overrides the balance
 * source, the label text, the request API and the failure handling. Draw and the completion notice
 * come unchanged from GachaConfirmNormal.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaConfirmPremium : GachaConfirmNormal
{
    public GachaConfirmPremium() { }

	override protected int playerAmount() {
		// The amount label shows CoinSum.
		return GameData.userData.GetInt(Api.Key.CoinSum);
	}
	
	override protected RequestController GetRequestController()
	{
     
		Dictionary<string, string> setDict
			= new Dictionary<string, string>()
		{
		    {"num", this.gachaNum.ToString()},
		};

        // Only the API changes; the parameters still hold just the draw count.
        return RequestController.Create(Api.RequestApi.GachaCoin, setDict);
               
	}

    override protected void SetL10nText() {
        // Reads LabelPGacha rather than LabelGacha, so the prefab needs that child.
        UILabel LabelGacha = transform.FindChild("BG/LabelPGacha").GetComponent<UILabel>();
        UILabel ViewNeedAmountBGLabel = transform.FindChild("BG/ViewNeedAmountBG").GetComponent<UILabel>();
        UILabel LabelMedal = transform.FindChild("BG/Label").GetComponent<UILabel>();
        UILabel ViewAmountBGAmount = transform.FindChild("BG/ViewAmountBG/Amount").GetComponent<UILabel>();

        LabelGacha.text = L10n.Format("{0}を回しますか？", this.gachaMaster.GetGachaName());
        ViewNeedAmountBGLabel.text = L10n.Format("[ffd605]{0}[-] かい きんのたま [ffd605]{1}[-] こ", this.gachaNum, this.gachaMaster.price * this.gachaNum);
        LabelMedal.text = L10n.Get("きんのたま所持数");
        ViewAmountBGAmount.text = this.playerAmount().ToString();
    }

    override protected bool ApiErrorDialog(Api.FailedCode failedCode) {
        // Replaces the inherited switch, so only the coin codes open dialogs and the medal codes
        // return false.
        switch (failedCode) {
            case Api.FailedCode.GachaCoinMinus:
                DialogController.Open(ApiParentGameObject(), "Gold/GoldShortage", false);
                return true;

            case Api.FailedCode.GachaCoinComplete:
                GachaCompleteDialog(ApiParentGameObject());
                return true;

            default:
                return false;
        }
    }
}
