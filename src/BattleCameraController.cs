using UnityEngine;

/// <summary>
/// Keeps this player's runner at a fixed offset on screen by moving the camera with it, and carries
/// the background along. While the runner is dead the camera holds still.
/// </summary>
public class BattleCameraController : MonoBehaviour
{
	public float playerRelativePositionX;

	private Transform background;
	private Vector3 backgroundRelativePosition;
	private BattlePlayerController player;

	void LateUpdate()
	{
		// One missing reference is resolved per frame.
		if (player == null) {
			player = RefCache.Get<BattlePlayerController>("PlayerController");
			return;
		}
		if (background == null) {
			background = GameObject.Find("BackgroundSprite").transform;
			backgroundRelativePosition = background.position - transform.position;
			return;
		}

		if (!player.IsDead()) {
			Vector3 position = transform.position;
			position.x = player.transform.position.x - playerRelativePositionX;
			transform.position = position;
		}
		background.position = transform.position + backgroundRelativePosition;
	}
}
