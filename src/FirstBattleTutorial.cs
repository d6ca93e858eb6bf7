/*
 * Shows the "Session/Tutorial" dialog only while a PlayerPrefs counter is missing or zero, then
 * stores 1. The dialog opens after a temporary touch-blocking parent has waited in 0.25-second
 * polls for the atlases to finish loading.
 */
using UnityEngine;
using System.Collections;

public class FirstBattleTutorial : MonoBehaviour
{
	void Start ()
	{
		if (tutorialFirst <= 0) {
			StartCoroutine ("OpenDialogDelayed");
			// The coroutine has already reached its first yield, so the flag is stored before the
			// dialog actually appears.
			tutorialFirst = 1;
		}
	}

	private System.Collections.IEnumerator OpenDialogDelayed ()
	{
		GameObject touchBlocker = DialogController.MakeParent (gameObject);

		while (!AtlasLoaderBase.isFinishLoad) {
			yield return new WaitForSeconds (0.25f);
		}
		
		Destroy (touchBlocker);
		DialogController.Open (gameObject, "Session/Tutorial", false);
	}

	private int tutorialFirst {
		get {
			return !PlayerPrefs.HasKey ("BattleTutorialFist") ? 0 : PlayerPrefs.GetInt ("BattleTutorialFist");
		}
		
		set {
			PlayerPrefs.SetInt ("BattleTutorialFist", value);
		}
	}
}
