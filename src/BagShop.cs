/*
 * Runs the bag shop dialog: items from the coin_item master list fill numbered slot buttons, and a
 * slot click opens either a purchase confirmation or a gold shortage dialog. Awake fills coinItem
 * and the starter-set flag, and Start and OpenConfirm both read them. Both Start and OpenConfirm
 * turn item ids into slot numbers by subtracting ShopTypeId. The gold, medal and set buttons
 * replace this dialog with another shop.
 */
using System.Collections.Generic;

using UnityEngine;

public class BagShop
    : DialogBase
{
    private bool isStarterSet;
    private List<CoinItem> coinItem = new List<CoinItem>();

    protected override void Awake()
    {
        var dics = GameData.masterData.GetList("coin_item");
        foreach (var dic in dics)
        {
            coinItem.Add(new CoinItem(dic));
        }

        // The ContainsKey check short-circuits, so a missing key gives false without an exception;
        // a stored value that is not boolean text makes bool.Parse throw.
        isStarterSet = GameData.userData.additionalStore.ContainsKey("isStarterSet") && bool.Parse(GameData.userData.additionalStore["isStarterSet"].ToString());
    }

    protected override void Start()
    {
        // Without the starter set, the three other shop buttons are spread over the row at x -230,
        // 0 and 230, and the set button is hidden.
        if (isStarterSet == false)
        {
            transform.Find("goldButton").transform.localPosition = new Vector3(-230f, 178f, 0);
            transform.Find("medalButton").transform.localPosition = new Vector3(0, 178f, 0);
            transform.Find("bagButton").transform.localPosition = new Vector3(230f, 178f, 0);
            transform.Find("setButton").gameObject.SetActive(false);
        }

        int type = ShopTypeId();

        foreach (CoinItem item in coinItem)
        {
            if (item.shop_id == type)
            {
                // The slot is the id minus the shop type: with type 2000, item 2003 fills button3.
                UILabel label = transform.FindChild(string.Format("button{0}/label", item.id - type)).GetComponent<UILabel> ();
                UILabel description = transform.FindChild(string.Format("button{0}/description", item.id - type)).GetComponent<UILabel> ();
                UILabel price = transform.FindChild(string.Format("button{0}/price", item.id - type)).GetComponent<UILabel> ();
                label.text = L10n.Format("{0}こ",item.num);
                description.text = " ";
                price.text = "" + item.coin_price;
            }
        }

        GameObject closeButton = transform.FindChild ("BG/Button").gameObject;
        UIEventListener.Get (closeButton).onClick += Close;

    }

    public override void Close (GameObject go)
    {
        AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);
        base.Close (go);
    }

    /// <summary>
    /// True only when an item with exactly this id exists and the stored coin sum covers its price;
    /// an unknown id gives false.
    /// </summary>
    private bool CheckShortage(int id)
    {
        int coinSum = GameData.userData.GetInt(Api.Key.CoinSum);
        foreach(var item in coinItem)
        {
            if (item.id == id && coinSum >= item.coin_price) 
                return true;
        }
        return false;
    }

    public void OnClickButton1()
    {
        OpenConfirm(1);
    }

    public void OnClickButton2()
    {
        OpenConfirm(2);
    }

    public void OnClickButton3()
    {
        OpenConfirm(3);
    }

    public void OnClickButton4()
    {
        OpenConfirm(4);
    }

    public void OnClickButton5()
    {
        OpenConfirm(5);
    }

    public void OnClickGoldButton()
    {
        AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.GoldBall);
        GameObject parent = GameObject.Find("PanelMenu");

        // PanelMenu is preferred as the parent, and LoginPanel is used when the menu panel is
        // absent.
        if (parent == null) {parent = GameObject.Find ("LoginPanel");};

        DialogController.Open(parent, "Gold/GoldShop", false);
        // Calling base.Close skips this class's Close override, so the close voice does not play
        // over the gold voice.
        base.Close(this.gameObject);
    }

    public void OnClickMedalButton()
    {
        AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Medal);

        GameObject parent = GameObject.Find("PanelMenu");
        if (parent == null) {parent = GameObject.Find ("LoginPanel");};

        DialogController.Open(parent, "Medal/MedalShop", false);
        base.Close(this.gameObject);
    }

    public void OnClickSetButton()
    {
        if (isStarterSet)
        {
            GameObject parent = GameObject.Find("PanelMenu");
            if (parent == null) {parent = GameObject.Find ("LoginPanel");};
            DialogController.Open(parent, "Set/SetShop", false);
            base.Close(this.gameObject);
        }
    }

    /// <summary>
    /// Only id minus type is matched, not shop_id, and the first item that matches and is
    /// affordable wins.
    /// </summary>
    private void OpenConfirm(int num)
    {
        int type = ShopTypeId();
        int coinSum = GameData.userData.GetInt(Api.Key.CoinSum);

        foreach (CoinItem item in coinItem)
        {
            if (item.id - type == num && coinSum >= item.coin_price) 
            {
                SEPlay("Select");                                                              

                GameObject obj = DialogController.Open(transform.parent.gameObject, "Bag/BagBuyConfirm", false);
                BagBuyConfirm script = obj.transform.Find("DialogChild").GetComponent<BagBuyConfirm>();
                script.Display(item.coin_price, item.num, item.id);
                return;
            }
        }
        
        // Reached when no item maps to the slot and also when coins fall short, and the shortage
        // dialog opens under this dialog rather than its parent.
        SEPlay("Error");
        DialogController.Open(this.gameObject, "Gold/GoldShortage", false);
        return;

    }

    private int ShopTypeId()
    {
        return 2000;
    }
}
