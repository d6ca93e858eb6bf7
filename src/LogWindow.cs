/*
 * Keeps a single persistent text log. Duplicates destroy themselves in Awake, new lines are
 * prepended so the newest is on top, and OnGUI draws the log in a full-width strip while it is
 * visible.
 */
using UnityEngine;

public class LogWindow : MonoBehaviour
{
	
	[HideInInspector]
	public string log = "";
	public bool logVisibility = false;
	public int logAreaHeight = 200;
	
	private Rect logArea;
	
	public void Awake ()
	{
		// Only the object that GameObject.Find returns for "LogWindow" survives and persists
		// across scene loads; any other copy is destroyed.
		if (GameObject.Find ("LogWindow") != gameObject) {
			Destroy (this.gameObject);
		} else {
			DontDestroyOnLoad (gameObject);
		}
	}

	public void Add (string add)
	{
		log = add + "\n" + log;
	}
	
	public void ClearLog ()
	{
		log = "";
	}
	
	void Start ()
	{
		// The width is read once here, so a later change in screen size does not resize the strip.
		logArea = new Rect (0, 0, Screen.width, logAreaHeight);
	}
	
	void OnGUI ()
	{
		if (logVisibility) {
			GUI.TextArea (logArea, log);
		}
	}
	
	public void ToggleVisibility ()
	{
		logVisibility = !logVisibility;
	}	
	
}
