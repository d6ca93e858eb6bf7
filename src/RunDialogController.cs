/*
 * Static dialog sequencer shared by the run dialogs. Paths waiting on the stack are shown before
 * queued ones. Each ShowDialog opens the next prefab under "UI Root" and destroys the caller. When
 * nothing is left, it destroys the caller, runs the last-dialog callback once and resets every
 * field.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RunDialogController : MonoBehaviour
{
	#region Queue System Functions
	
	static Queue<string> dialogQueue = new Queue<string> ();
	static Stack<string> dialogStack = new Stack<string> ();
	static Action onClosedLastDialog = null;
	static string currentDialogPath = string.Empty;

	public static void SetOnClosedLastDialog (Action onClosedLastDialog)
	{
		RunDialogController.onClosedLastDialog = onClosedLastDialog;
	}

	public static void Enqueue (string dialogPath)
	{
		dialogQueue.Enqueue (dialogPath);
	}

	public static void Push (string dialogPath)
	{
		// The current dialog is pushed back underneath the new one, so after the new dialog closes
		// it reopens. With "A" current, Push("B") shows B next, then A.
		if (!string.IsNullOrEmpty (currentDialogPath)) {
			dialogStack.Push (currentDialogPath);
		}
		dialogStack.Push (dialogPath);
	}

	public static void ShowDialog (GameObject callObject = null)
	{
		// currentDialogPath is overwritten here, which is what Push uses to know what to reopen.
		currentDialogPath = GetNextDialogPath ();
		if (!string.IsNullOrEmpty (currentDialogPath)) {
			GameObject obj = CreateDialog (currentDialogPath);
			obj.SetActive (true);
			
			if (callObject != null) {
				Destroy (callObject);
			}
		} else {
			if (callObject != null) {
				Destroy (callObject);
			}
			if (onClosedLastDialog != null) {
				onClosedLastDialog ();
			}
			
			// Clear also drops the callback, so each sequence has to register its own.
			Clear ();
		}
	}

	public static void ShowDialogImmediate (string dialogPath, GameObject callObject = null)
	{
		Enqueue (dialogPath);
		ShowDialog (callObject);
	}

	static string GetNextDialogPath ()
	{
		if (dialogStack.Count > 0) {
			return dialogStack.Pop ();
		} else if (dialogQueue.Count > 0) {
			return dialogQueue.Dequeue ();
		} else {
			return string.Empty;
		}
	}

	static GameObject CreateDialog (string dialogPath)
	{
		GameObject basePrefab = Resources.Load<GameObject> (string.Format ("Prefabs/Dialog/{0}", dialogPath));
		GameObject dialog = UnityEngine.Object.Instantiate (basePrefab) as GameObject;
		// The prefab's local position is saved because setting transform.parent keeps the world
		// position; it is restored after reparenting.
		Vector3 pos = dialog.transform.localPosition;
		
		Util.ChangeLayersRecursively (dialog.transform, "NGUIPanel");
		dialog.transform.parent = RefCache.Get<GameObject> ("UI Root").transform;
		dialog.transform.localPosition = pos;
		dialog.transform.localRotation = Quaternion.identity;
		dialog.transform.localScale = new Vector3 (1, 1, 1);
		
		return dialog;
	}

	static void Clear ()
	{
		dialogQueue.Clear ();
		dialogStack.Clear ();
		onClosedLastDialog = null;
		currentDialogPath = string.Empty;
	}
	
	#endregion
}
