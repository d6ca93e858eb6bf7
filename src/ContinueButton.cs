/*
 * Shows a continue control while the game is paused and resumes play when it is touched. Update
 * retries InnerAwake every frame until the touch controller, pause button, return button and scene
 * controller are found and the scene is initialised. After that, the renderer stays hidden while
 * time runs or a countdown is active. A touch on the UI element tagged ContinueButton resumes
 * through the pause button and hides the return button.
 */
using UnityEngine;

public class ContinueButton : MonoBehaviour {
	private RunSceneController scene;
	private TouchController     touch;
	private PauseButtonController pause;
	private ReturnButton            returnButton;
	private bool                    innerAwaked = false;
	
	// Update is called once per frame
	void Update () {
	
		if( innerAwaked == false ) {
			InnerAwake();		
		} else {
			// The control shows only when time is fully stopped and no resume countdown is
			// running.
			if( Time.timeScale > 0.0f || pause.isCountDown == true ) {
				GetComponent<Renderer>().enabled = false;
				return;
			} else {
				GetComponent<Renderer>().enabled = true;
			}
		
			if( IsPressButton() == true ) {
				pause.Play();
				GetComponent<Renderer>().enabled = false;
				returnButton.ForceHide();
			}
		}
	}
	
	private void InnerAwake() {
		GetComponent<Renderer>().enabled = false;

		touch = RefCache.Get<TouchController>("TouchController");
		if(!touch) {
			return;
		}
		
		if( !pause ) {
			GameObject obj = GameObject.Find( "PauseButton" );
			if( !obj ) {
				return;
			}
			
			pause = obj.GetComponent<PauseButtonController>();
			if( !pause ) {
				return;
			}			
		}
		
		if( !returnButton ) {
			GameObject obj = GameObject.Find( "ReturnButton" );
			if( !obj ) {
				return;
			}
			returnButton = obj.GetComponent<ReturnButton>();
			if( !returnButton ) {
				return;
			}
		}
		
		
		scene = RefCache.Get<RunSceneController>("RunSceneController");
		if(!scene) {
			return;
		}
		
		// In the tutorial the object is deactivated, which stops Update; this check comes before
		// the initialised check, so it applies even if setup is not yet complete.
		if (scene.tutorialFlag) {
			gameObject.SetActive(false);
		}
		
		if(!scene.initialized) {
			return;
		}
		
		innerAwaked = true;
	}
	
	private bool IsPressButton() {
		
		// Returns false on the frame the touch begins, so only later frames of the touch can count
		// as a press.
		if( touch.isBegin ) return false;	// ボタン押した瞬間はとる
		// Giveには対応しない
		
		if( touch.isTouchUI == false ) return false;
		
		return (touch.recentryHitTag == "ContinueButton");
	}
}
