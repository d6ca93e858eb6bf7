/*
 * Launches a player that touches it by calling Spring with springForce, and drives the animator's
 * action and reset bools for the bounce. Update only completes setup, and setup reruns after each
 * disable.
 */
using UnityEngine;

public class BattleSpringController : MonoBehaviour
{
	public float springForce = 40;

	private Animator anime;
	private bool innerAwaked;
	private bool initialized;

	// delegates method

	void OnDisable()
	{
		this.initialized = false;
	}

	void Update()
	{
		if (!this.innerAwaked) {
			this.InnerAwake();
			return;
		} else if (!this.initialized) {
			this.Initialize();
			return;
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (!this.initialized) {
			return;
		}

		if (other.tag != "Player") {
			return;
		}

		var player = other.GetComponent<BattlePlayerController>();
		// A player whose springTrigger is already set is skipped, so an ongoing spring is not
		// restarted.
		if (player.springTrigger) {
			return;
		}

		player.Spring(this.springForce);

		this.anime.SetBool("action", true);
		this.anime.SetBool("reset", false);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		// Any collider that leaves resets the animation, not only players.
		this.anime.SetBool("action", false);
		this.anime.SetBool("reset", true);
	}

	private void InnerAwake()
	{
		this.anime = !this.anime ? GetComponent<Animator>() : this.anime;
		if (!this.anime) {
			return;
		}

		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (!spriteRenderer) {
			return;
		}

		// A fixed sorting order of 10 draws the spring over sprites with lower order in the same
		// layer.
		spriteRenderer.sortingOrder = 10;

		this.innerAwaked = true;
	}

	private void Initialize()
	{
		this.anime.SetBool("action", false);
		this.anime.SetBool("reset", true);

		GetComponent<Collider2D>().enabled = true;
		this.initialized = true;
	}
}
