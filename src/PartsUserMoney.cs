/*
 * Shows gold and medal counts from user data, and opens the gold shop from its pay button if the
 * isModalOpen check allows it. The first Refresh caches the labels and wires the button.
 */
using UnityEngine;

public class PartsUserMoney : MonoBehaviour
{
    public GameObject parentObj;
    public IsModalOpen isModalOpen;
    private bool isInitialize = false;
    private UILabel labelGold = null;
    private UILabel labelMedal = null;

    private void Initialize()
    {
        if (isInitialize) { return; }

        labelGold = gameObject.transform.FindChild("LabelGold").GetComponent<UILabel>();
        labelMedal = gameObject.transform.FindChild("LabelMedal").GetComponent<UILabel>();

        GameObject addGoldObj = gameObject.transform.FindChild("ButtonPay").gameObject;
        UIEventListener.Get(addGoldObj).onClick = OnClickGoldShop;

        isInitialize = true;
    }

    public void Refresh()
    {
        Initialize();

        // The counts are clamped for display: gold above 9999999 shows as 9999999, and medals stop
        // at 99999999.
        labelGold.text = Mathf.Min(GameData.userData.GetInt(Api.Key.CoinSum), 9999999).ToString();
        labelMedal.text = Mathf.Min(GameData.userData.GetInt(Api.Key.Medal), 99999999).ToString();
    }

    public void OnClickGoldShop(GameObject go)
    {
        // A null isModalOpen allows the click; otherwise the delegate must return true.
        if (isModalOpen != null && !isModalOpen.Invoke()) { return; }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.GoldBall);
        DialogController.Open(parentObj, "Gold/GoldShop", true);
    }
}
