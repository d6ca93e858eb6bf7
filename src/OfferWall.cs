/*
 * Awake wires the ButtonClose child's click to the inherited Close handler; Start has an empty
 * body.
 */
using UnityEngine;

public class OfferWall : DialogBase
{
	/*
	 * Constructor
	 */
	
	public OfferWall() {
		
	}

	/*
	 * Dialog
	 */
	
	protected override void Awake() {
        GameObject btnClose = gameObject.transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(btnClose).onClick = Close;
    }
	
	protected override void Start()
    {
	}
}
