/*
 * The first time the player enters this trigger, it pauses the game through the pause button's
 * quick pause; later entries do nothing.
 */
using UnityEngine;

// プレイヤーが入ってきたら、ポーズボタンを押す
public class ForcePauseController : MonoBehaviour
{
	private bool trigger;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (trigger)
		{
			return;
		}
		if (other.tag == "Player")
		{
			PauseButtonController pauseButton = GameObject.Find("PauseButton").GetComponent<PauseButtonController>();
			pauseButton.ForcePauseQuick();
			trigger = true;
		}
	}
}
