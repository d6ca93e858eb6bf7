/*
 * Back-key quit rule for the pre-battle scene. QuitFinal runs only with no pending request, no
 * child dialog open, and no SessionController in a round. It then creates a SessionDisConnect
 * object and calls EndBattle.
 */
using UnityEngine;

public class PreBattleSceneQuit : QuitBase {

	#region implemented abstract members of QuitBase

	protected override bool CheckQuit ()
	{
		bool isRequest = CheckRequest();
		if(!isRequest) {
			return false;
		}

		// CheckDialog closes any open dialogs as a side effect, so such a press only closes them.
		bool isDialog = CheckDialog();
		if(!isDialog) {
			return false;
		}

		bool isSession = CheckSession();
		if(!isSession) {
			return false;
		}

		return true;
	}

	private bool CheckSession ()
	{
		GameObject sessionControllerObject = GameObject.Find("SessionController");
		if (sessionControllerObject) 
		{
			SessionController sessionController = sessionControllerObject.GetComponent<SessionController>();
			return sessionController.status != SessionStatus.InRound;
		}
		
		return true;

	}
	protected override void QuitFinal ()
	{
		GameObject sessionDisConnect = new GameObject("SessionDisConnect");
		sessionDisConnect.AddComponent<SessionDisConnect>();
		SessionDisConnect script = sessionDisConnect.GetComponent<SessionDisConnect>();
		script.EndBattle();
	}

	#endregion
}
