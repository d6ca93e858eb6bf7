/*
 * Handlers for the battle tutorial panel's buttons: help opens the "Option/Help" dialog under the
 * panel and raises its UIPanel depth to 11; close deactivates the panel, relying on Start having
 * already looked it up.
 */
using UnityEngine;

public class BattleTutorialButtonController : MonoBehaviour
{
	private BattleTutorialController btlTutorial;

	// Use this for initialization
	void Start ()
	{
		btlTutorial = GameObject.Find ("BattleTutorialPanel").GetComponent<BattleTutorialController> ();
	}
	
	public void pushHelpBtn ()
	{
		GameObject parent = GameObject.Find ("BattleTutorialPanel");
		GameObject obj = DialogController.Open (parent, "Option/Help", false);
		changeDepth (obj, 11);
	}
	
	public void pushCloseBtn ()
	{
		btlTutorial.gameObject.SetActive (false);
	}
	
	
	private void changeDepth (GameObject obj, int depth)
	{
		obj.GetComponent<UIPanel> ().depth = depth;
	}
}
