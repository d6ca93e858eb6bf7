/*
 * Prompt shown when the tension gauge is full: button1 closes it, button2 plays a voice, opens
 * BargainTop under parentObj and closes this dialog. Start adds a tension gauge and sets two
 * localized labels.
 */
using UnityEngine;

public class BargainGo : DialogBase {
    public GameObject tentionGagePrefab;
    public GameObject parentObj;
    /// <summary>
    /// The new modifier hides any base field of the same name; this value places the gauge below
    /// the prompt text.
    /// </summary>
    public new Vector3 postionTentionGage = new Vector3(0, -40f, 1f);

    protected override void Start()
    {
        GameObject button1 = transform.FindChild ("BargainStart/button1").gameObject;
        GameObject button2 = transform.FindChild ("BargainStart/button2").gameObject;
        UIEventListener.Get (button1).onClick = Close;
        UIEventListener.Get (button2).onClick = OnClickBargain;

        // みさえテンションゲージ
        GameObject tentionGage = (GameObject)Instantiate (tentionGagePrefab);
        tentionGage.transform.parent = transform;
        tentionGage.transform.localPosition = postionTentionGage;
        tentionGage.transform.localRotation = Quaternion.identity;
        tentionGage.transform.localScale = new Vector3 (1f, 1f, 1f);
        // The gauge is drawn with -1, the same argument BargainConfirm passes.
        tentionGage.GetComponent<BargainTentionGage> ().Draw (-1);

        UILabel label1 = transform.FindChild ("BargainStart/text/label1").GetComponent<UILabel>();
        UILabel label2 = transform.FindChild ("BargainStart/text/label2").GetComponent<UILabel>();
        label1.text = L10n.Get("みさえテンションがたまったよ！");
        label2.text = L10n.Get("[ffd800]カスカベバーゲン[-]で商品をゲットしよう！");
    }

    public void OnClickBargain(GameObject go)
    {
        AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Bargain);
        // The bargain top opens under parentObj, which the opener must set.
        DialogController.Open (parentObj, "Bargain/BargainTop", false);
        Close (gameObject);
    }
}
