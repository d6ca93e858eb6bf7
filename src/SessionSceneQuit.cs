/*
 * Back-key quit rule for the session scene. It quits only with no pending request, no active
 * tutorial and no open child dialog. It then calls SessionSceneController.pushBackBtn, or loads
 * the Menu scene when that controller is absent.
 */
using UnityEngine;

public class SessionSceneQuit : QuitBase {

	#region implemented abstract members of QuitBase

	protected override bool CheckQuit ()
	{
		bool isRequest = CheckRequest();
		if(!isRequest) {
			return false;
		}

		bool isTutorial = CheckTutorial();
		if(!isTutorial) {
			return false;
		}

		bool isDialog = CheckDialog();
		if(!isDialog) {
			return false;
		}

		return true;
	}

	protected override void QuitFinal ()
	{
		GameObject sessionSceneController = GameObject.Find("SessionSceneController");
		if (sessionSceneController != null) {
			SessionSceneController script = sessionSceneController.GetComponent<SessionSceneController>();
			script.pushBackBtn();
		} else {
			SceneLoader.LoadLevel("Menu");
		}

	}

	#endregion

	private bool CheckTutorial ()
	{
		BattleTutorialController tutorial = this.transform.GetComponentInChildren<BattleTutorialController>();
		// A tutorial under this object blocks quitting only while its own GameObject is active
		// (activeSelf), whatever its parents' state.
		if(tutorial != null && tutorial.gameObject.activeSelf) {
			return false;
		}
		return true;
	}
}
