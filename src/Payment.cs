/*
 * Dialog whose only behaviour is closing through its ButtonClose child; Start and Update do
 * nothing.
 */
using UnityEngine;

public class Payment : DialogBase {

    protected override void Awake() {
      GameObject closeObject = gameObject.transform.FindChild("ButtonClose").gameObject;
      UIEventListener.Get(closeObject).onClick = Close;
    }

    protected override void Start()  {}

    protected override void Update() {}
}
