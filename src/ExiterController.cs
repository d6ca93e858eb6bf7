/*
 * Watches 2D trigger contacts and, the first time it touches an object tagged ExiterTrigger after
 * being enabled, asks the GroundController to append the next ground group.
 */
using UnityEngine;

public class ExiterController : MonoBehaviourExtends
{
	private HitAction hitAction;
	private static GroundController groundController;

	private delegate void HitAction(Collider2D other);

	private void OnEnable()
	{
		hitAction = new HitAction(HitOtherObject);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (hitAction != null)
		{
			// hitAction acts as a one-shot latch: HitOtherObject clears it after one successful
			// call and OnEnable sets it again.
			hitAction(other);
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (hitAction != null)
		{
			hitAction(other);
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (hitAction != null)
		{
			hitAction(other);
		}
	}

	private void OnDestroy()
	{
		groundController = null;
	}

	private void HitOtherObject(Collider2D other)
	{
		if (!other.tag.Equals("ExiterTrigger"))
		{
			return;
		}

		// The controller is cached in a static field shared by all instances and cleared whenever
		// any instance is destroyed.
		groundController = groundController ?? RefCache.Get<GroundController>("GroundController");

		if (!groundController)
		{
			return;
		}

		groundController.ExitedGroundPart();
		hitAction = null;
	}
}
