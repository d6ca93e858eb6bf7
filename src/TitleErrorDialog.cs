using UnityEngine;

public class TitleErrorDialog : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Returns to the scene named "Title", so a scene must exist under exactly that name.
	/// </summary>
	public void ButtonPressed ()
	{
		SceneLoader.LoadLevel( "Title" );
	}
}
