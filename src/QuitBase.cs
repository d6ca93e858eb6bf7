/*
 * Base class for per-scene Android back-key handling. On key release, Update asks the subclass's
 * CheckQuit and then either runs QuitFinal or starts a 0.5 second cooldown. Off Android, Start
 * disables the component so Update never runs.
 */
using UnityEngine;
using System;
using System.Collections;

public abstract class QuitBase : MonoBehaviour {

	private bool enableQuit;
	private bool execQuit;


	protected abstract bool CheckQuit();
	protected abstract void QuitFinal();

	void Awake ()
	{
		enableQuit = (Application.platform == RuntimePlatform.Android);
	}

	void Start ()
	{
		if (!enableQuit) this.enabled = false;
	}

	void Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape)) 
		{
			if( execQuit ) {
				return;
			}
			// The cooldown starts only when CheckQuit fails, so after QuitFinal execQuit stays
			// true and later presses are ignored.
			execQuit = true;
			
			if(CheckQuit()){
				QuitFinal();
				return;
			}

			StartCoroutine("UpdateExecQuit");
		}
	}

	IEnumerator UpdateExecQuit()
	{
		yield return new WaitForSeconds(0.5f);
		execQuit = false;
		
	}

	protected bool CheckRequest ()
	{
		GameObject requestController = GameObject.Find("RequestController");
		if (requestController != null)
		{
		    return false;
		}
		return true;
	}



	protected bool CheckDialog ()
	{
		DialogBase[] childDialog = this.transform.GetComponentsInChildren<DialogBase>();
		if(childDialog.Length > 0){
			CloseDialog(childDialog);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Virtual so a subclass can change how open dialogs are closed. An exception from one dialog
	/// does not stop the rest from closing.
	/// </summary>
	protected virtual void CloseDialog (DialogBase[] dialogBases)
	{
		foreach(DialogBase dialog in dialogBases){
			try {
				dialog.CloseAllWindow();
			} catch (Exception) {
				continue;
			}			
		}
	}
}
