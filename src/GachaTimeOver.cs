/*
 * Tells the user that the gacha lineup is being swapped. Draw sets the two localized messages and
 * wires the button. Closing runs the optional gachaRefresh callback, then plays the select sound
 * and does the base close.
 */
using UnityEngine;

public class GachaTimeOver : DialogBase 
{
    public GachaRefresh gachaRefresh;

    public void Draw()
    {
        GameObject button = transform.FindChild("btn1").gameObject;
        UIEventListener.Get(button).onClick = Close; 

        UILabel  label1    = transform.FindChild("Label1").GetComponent<UILabel>(); 
        // Each field resolves to its own label.
        UILabel  label2    = transform.FindChild("Label2").GetComponent<UILabel>();


        label1.text = L10n.Get("ただいま商品を入れかえています。");
        label2.text = L10n.Get("この画面を閉じると、こうしんされるよ！");

    }

    override public void Close(GameObject go)
    {
        if ( gachaRefresh != null )
        {
            gachaRefresh.Invoke();
        }
        AudioPlayer.PlaySingleSE("Select");
        base.Close(this.gameObject);
    }

}
