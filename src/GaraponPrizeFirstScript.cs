using UnityEngine;

public class GaraponPrizeFirstScript : MonoBehaviour {
	private Animator thisAni;
	// Use this for initialization
	void Start () {
		thisAni = gameObject.GetComponent<Animator>();
		// The animator is frozen at its first frame. startPlay and stopPlay only toggle its speed.
		thisAni.speed = 0f;
		
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	public void startPlay()
	{
		thisAni.speed = 1f;
	}
	public void stopPlay()
	{
		thisAni.speed = 0f;		
	}
}
