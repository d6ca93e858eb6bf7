using UnityEngine;

public class GaraponCameraScript : MonoBehaviour {
	private Animator thisAni;
	// Use this for initialization
	void Start () {
		thisAni = gameObject.GetComponent<Animator>();
		// The animator is frozen until startPlay sets the speed to 1.
		thisAni.speed = 0f;
	}
	
	// Update is called once per frame
	void Update () {

	}
	public void startPlay()
	{
		thisAni.SetBool("StartAni",true);
		thisAni.SetBool("FinishAni",false);
		thisAni.speed = 1f;
	}
	public void stopPlay()
	{
		thisAni.SetBool("StartAni",false);
		// stopPlay does not reset the speed. The animator plays on into the Finish state.
		thisAni.SetBool("FinishAni",true);
	}
}
