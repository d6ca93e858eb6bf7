/*
 * Dialog shown when there are too few bags: Start fills both message labels and routes the OK and
 * close buttons to Close. Close plays a select sound and runs the optional clickCloseEvent before
 * the base dialog closes itself.
 */
using UnityEngine;

public class MutateBagShortage : DialogBase
{
    /// <summary>
    /// Set by the opener; MutateModeController uses it to refresh its coin and bag counts after the
    /// dialog closes.
    /// </summary>
    public ClickCloseEvent clickCloseEvent;

    // Use this for initialization
    override protected void Start()
    {
        GameObject stringOne = transform.Find("BG/Inner/string1").gameObject;
        GameObject stringTwo = transform.Find("BG/Inner/string2").gameObject;

        UILabel labelOne = stringOne.GetComponent<UILabel>();
        UILabel labelTwo = stringTwo.GetComponent<UILabel>();

        labelOne.text = L10n.Get("バッグが足りません。");
        labelTwo.text = L10n.Get("バッグはともだちとおくりあって増やすことができます！");

        GameObject buttonOK = transform.FindChild("BG/ButtonOK").gameObject;
        GameObject buttonClose = transform.FindChild("BG/ButtonClose").gameObject;

        UIEventListener.Get(buttonOK).onClick = this.Close;
        UIEventListener.Get(buttonClose).onClick = this.Close;
    }


    public override void Close(GameObject go)
    {
        AudioPlayer.PlaySE("Select");
        if (clickCloseEvent != null)
        {
            // Runs before base.Close, so the callback fires while this dialog still exists.
            clickCloseEvent();
        }
        base.Close(gameObject);
    }

   
}
