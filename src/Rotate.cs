using UnityEngine;

public class Rotate : MonoBehaviour {
	
	private float degree =1f;
	
	// Update is called once per frame
	void Update () {
			// The angle per frame grows without bound: 1.33°, then 2°, then 2.67°, so the spin
			// keeps accelerating.
			transform.Rotate(0, 0, (degree+=1f)/1.5f);
	}
}
