/*
 * Opens the gacha confirmation and result-list dialogs, on top of the data refresh in
 * GachaDataApply. OpenDialogGachaConfirm checks through GachaStatusFactory whether the draw can
 * run. It then opens either a shortage dialog or the confirmation prefab that the status names. It
 * passes the master, the draw count and the close callback to that dialog's GachaConfirmBase
 * before calling Draw. The static RefreshGacha walks the UI tree and refreshes every GachaLocalize
 * it finds.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GachaDialog : GachaDataApply {

    /// <summary>
    /// Prizes from the last draws; makeDetail lists them and does nothing while this is null.
    /// </summary>
    public List<Dictionary<string, object>> totalGachaResult;

    protected GachaDialog() {
    }

    protected void OpenDialogGachaConfirm(GameObject parentObject, GachaMaster gachaMaster, int num, CloseGachaResult closeGachaResult = null, bool isRetry = false) {

        GachaStatusFactory.GachaStatus gachaStatus = GachaStatusFactory.Make(gachaMaster, num);

        if (!gachaStatus.isGachaExec()) {

            SEPlay("Error");
            
            // The shortage dialog opens under this dialog's own gameObject, not under
            // parentObject.
            GameObject BargainDialog = DialogController.Open(gameObject, gachaStatus.GetShortagePrefabPath(), false);
            // Only bargain types configure a GachaConfirmBase inside the shortage prefab; for
            // other types the dialog is opened and left as it is.
            switch (gachaMaster.GetEnumGachaType()) {
                case GachaMaster.GachaType.BargainSilver:
                case GachaMaster.GachaType.BargainGold:
                    var go = BargainDialog.transform.FindChild(DialogBase.childName).gameObject;
                    GachaConfirmBase bargainListScript = go.GetComponent<GachaConfirmBase>();
                    bargainListScript.parentObject = parentObject;
                    bargainListScript.gachaMaster = gachaMaster;
                    bargainListScript.gachaNum = num;
                    bargainListScript.closeGachaResult = closeGachaResult;
                    bargainListScript.Draw();
                    break;
            }

            return;
        }

        string voice = gachaStatus.GetVoice();
        // An empty voice name means no voice is played.
        if (voice != string.Empty) {
            VoicePlay(voice);
        }

        var dialog = DialogController.Open(parentObject, gachaStatus.GetDialogPrefabPath(), false);
        var dialogGo = dialog.transform.FindChild(DialogBase.childName).gameObject;
        GachaConfirmBase dialogGachaConfirmScript = dialogGo.GetComponent<GachaConfirmBase>();
        dialogGachaConfirmScript.parentObject = parentObject;
        dialogGachaConfirmScript.gachaMaster = gachaMaster;
        dialogGachaConfirmScript.gachaNum = num;
        dialogGachaConfirmScript.closeGachaResult = closeGachaResult;
        // isRetry is set only on the confirmation path; the bargain shortage dialog never receives
        // it.
        dialogGachaConfirmScript.isRetry = isRetry;
        // Draw comes last because it reads the fields assigned above.
        dialogGachaConfirmScript.Draw();
    }

    protected void makeDetail(GameObject go) {

        if (this.totalGachaResult == null) {
            return;
        }

        AudioPlayer.PlaySE("Select");
        GameObject GachaDetailDialog = DialogController.Open(gameObject, "Gacha/GachaResultList", false);
        var gachaDetailGo = GachaDetailDialog.transform.FindChild(DialogBase.childName).gameObject;
        GachaResultList gachaDetailScript = gachaDetailGo.GetComponent<GachaResultList>();
        gachaDetailScript.gachaResultList = totalGachaResult;
        gachaDetailScript.Draw();
    }

    public static void RefreshGacha()
    {
        GameObject guiRoot = GameObject.Find("UI Root");
        if (guiRoot == null)
        {
            return;
        }

        // Collects every GachaLocalize under the UI root and returns early when there are none.
        GachaLocalize[] gachaLocalizeArray = guiRoot.transform.GetComponentsInChildren<GachaLocalize>();
        if (gachaLocalizeArray.Length == 0)
        {
            return;
        }

        foreach (GachaLocalize gachaLocalize in gachaLocalizeArray)
        {
            gachaLocalize.Refresh();
        }
    }

}
