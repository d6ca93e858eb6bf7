/*
 * Wires the close button to the inherited Close and fills two localized labels. The first text
 * keeps four line breaks between its phrases, and the second label holds the class name.
 */
using UnityEngine;

public class MutateDetail : DialogBase
{
    /*
     * Dialog
     */

    protected override void Start()
    {
        GameObject btnClose = gameObject.transform.FindChild("BG/ButtonClose").gameObject;
        UIEventListener.Get(btnClose).onClick = Close;

        UILabel label01 = transform.FindChild("BG/Label1").GetComponent<UILabel>();
        UILabel label02 = transform.FindChild("BG/Label2").GetComponent<UILabel>();
        label01.text = L10n.Get("ごきんじょランキングで\n\n\n\nになると使えるようになるよ！");
        label02.text = L10n.Get("チータークラス");
    }
}
