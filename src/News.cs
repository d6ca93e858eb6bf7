/*
 * Awake wires the ButtonClose child to the inherited Close handler; Start and Update have empty
 * bodies.
 */
using UnityEngine;
public class News : DialogBase
{
    public News()
    {
		
    }

    /**
	* Dialog
	*/

    protected override void Awake()
    {
        GameObject btnClose = gameObject.transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(btnClose).onClick = Close;
    }

    protected override void Start()
    {
    }

    /**
 	* Util
 	*/
    protected override void Update()
    {
    }
}
