using UnityEngine;

public class AdMobController : MonoBehaviour {
	/// <summary>
	/// Set to true from outside; the next frame clears it and loads the Menu scene, once per
	/// setting.
	/// </summary>
	public bool isFinishAdMobInter = false;
	
	// Update is called once per frame
	protected void Update () {
		if (isFinishAdMobInter == true) {
			isFinishAdMobInter = false;
			SceneLoader.LoadLevel("Menu");
		}
	}
}
