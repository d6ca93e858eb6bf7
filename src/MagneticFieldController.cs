/*
 * Times the expand and shrink phases of a field and deactivates the object once a shrink phase
 * finishes. ActiveField and InactiveField reverse a running phase by mirroring its elapsed time.
 */
using UnityEngine;

public class MagneticFieldController : MonoBehaviour {

	private bool action = false;
	private bool expand = false;
	private float elapsedTime = 0.0f;
	public float animationTime = 0.5f;

	private void FixedUpdate () {
		// A finished shrink turns the object off. A finished expand leaves it on and idle.
		if (!action) {
			if (!expand) {
				gameObject.SetActive (false);
			}
			return;
		}
	
		// The phase ends on the first step where elapsedTime has passed animationTime.
		var t = elapsedTime / animationTime;
		if (t > 1.0f) {
			t = 1.0f;
			action = false;
		}

		elapsedTime += Time.deltaTime;
	}

	private void OnEnable()
	{
		elapsedTime = 0.0f;
		expand = true;
		action = true;
	}
	private void OnDisable()
	{
		expand = false;
		action = false;
		elapsedTime = 0.0f;
	}

	public void ActiveField()
	{
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
			return;
		}
		if (!expand) {
			// Mirroring keeps reversal smooth. With animationTime 0.5, a shrink 0.2 seconds in
			// resumes expanding at 0.3, so it finishes in 0.2 seconds.
			elapsedTime = animationTime - elapsedTime;
			expand = true;
			action = true;
		}
	}
	public void InactiveField()
	{
		// A shrink already under way is left alone.
		if (action && !expand) {
			return;
		}
		elapsedTime = animationTime - elapsedTime;
		expand = false;
		action = true;
	}
}
