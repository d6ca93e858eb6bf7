/*
 * Shows a shortage notice with two localized lines: button1 closes it with a select sound, and
 * OnClickButton2 opens the bag shop under PanelMenu before closing.
 */
using UnityEngine;

public class BagShortage
    : DialogBase
{  
    protected override void Start()
    {   
        transform.Find("string1").GetComponent<UILabel>().text = L10n.Get("バッグが足りません。");
        transform.Find("string2").GetComponent<UILabel>().text = L10n.Get("バッグショップへ行く？");

        GameObject button1 = transform.FindChild ("button1").gameObject;       
        UIEventListener.Get (button1).onClick = Close;
    }

    public override void Close (GameObject go)
    {
        AudioPlayer.PlaySE("Select");                     
        // Closes its own object whatever go was clicked.
        base.Close (gameObject);
    }

    public void OnClickButton2()
    {        
        GameObject gachaMain = GameObject.Find ("PanelMenu");
        DialogController.Open(gachaMain, "Bag/BagShop", false);
        base.Close (gameObject);
    }
}
