/*
 * Fades a SpriteRenderer between clear and a set color over duration seconds, and deactivates its
 * GameObject once a fade-out completes. Update applies the color every frame but advances elapsed
 * only while time is running.
 */
using UnityEngine;

public class FadeController : MonoBehaviour
{
	private enum FadeState
	{
		Inactive,
		FadeIn,
		Active,
		FadeOut,
	}

	public Color color = Color.white;
	public float duration = 0.5f;
	private SpriteRenderer board;
	private float elapsed;
	private FadeState state;
	private Color beginColor = Color.clear;
	private Color endColor = Color.white;

	private void Start()
	{
		board = GetComponent<SpriteRenderer>();
		SetInactive();
	}

	private void Update()
	{
		float ratio = elapsed / duration;
		board.color = Color.Lerp(beginColor, endColor, ratio);

		// Exact equality works because elapsed is clamped to exactly duration further down.
		if (ratio == 1 && state == FadeState.FadeOut)
		{
			SetInactive();
		}

		if (Time.timeScale == 0)
		{
			return;
		}

		elapsed += Time.deltaTime;

		if (elapsed > duration)
		{
			elapsed = duration;
		}
	}

	public bool IsFinishFadeIn()
	{
		return state == FadeState.FadeIn && elapsed == duration;
	}

	public bool IsFinishFadeOut()
	{
		return !gameObject.activeSelf;
	}

	public void SetInactive()
	{
		board.color = Color.clear;

		elapsed = duration;
		state = FadeState.Inactive;

		gameObject.SetActive(false);
	}

	public void FadeIn()
	{
		beginColor = Color.clear;
		endColor = color;

		// Mirroring elapsed lets a reversal start from the current color: with duration 0.5, a
		// fade-out at elapsed 0.3 shows 40% of color, and FadeIn sets elapsed to 0.2, which also
		// shows 40%. After SetInactive elapsed equals duration, so a fresh FadeIn starts at 0.
		elapsed = duration - elapsed;
		state = FadeState.FadeIn;

		gameObject.SetActive(true);
	}

	public void FadeOut()
	{
		beginColor = color;
		endColor = Color.clear;

		// FadeOut does not activate the GameObject, so it only animates an object that is already
		// active.
		elapsed = duration - elapsed;
		state = FadeState.FadeOut;
	}

	public void ForceFadeInQuick()
	{
		beginColor = Color.clear;
		endColor = color;

		elapsed = duration;
		state = FadeState.FadeIn;

		float ratio = elapsed / duration;
		board.color = Color.Lerp(beginColor, endColor, ratio);

		gameObject.SetActive(true);
	}

	public void ForceFadeOutQuick()
	{
		elapsed = 0;
		SetInactive();
	}
}
