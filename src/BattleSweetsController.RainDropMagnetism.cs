/*
 * Pulls its object toward the player found under "PlayerController" once activeMagnetic is set,
 * easing with InQuad from startPosition to the player's current position over duration seconds.
 * Update only moves the object while activeMagnetic is true, and Initialize clears it on each
 * enable.
 */
using System;
using UnityEngine;

public class BattleFerromagnetism : MonoBehaviour
{
	public float validDistance = 16;
	public float duration = 0.25f;

	private float elapsedTime;

	private bool initialized;
	private bool innerAwake;

	private Vector3 startPosition = Vector3.zero;
	private BattlePlayerController player;

	public bool activeMagnetic { get; private set; }

	// delegates method

	void OnEnable()
	{
		this.initialized = false;
	}

	void OnDisable()
	{
		// 非アクティブになるときに座標のみセット
		transform.position = Vector3.zero;

		if (gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
    }

    void Update()
    {
		if (!this.innerAwake) {
			this.InnerAwake();
			return;
		} else if (!this.initialized) {
			this.Initialize();
			return;
		}

		if (Time.timeScale == 0f) {
			return;
		}
		
		if (this.activeMagnetic) {
			this.elapsedTime += Time.deltaTime;
			// The factor is clamped at 1. With duration 0.25, an elapsedTime of 0.125 gives 0.5;
			// after 0.25 s the object sits on the player.
			var factor = Mathf.Min(this.elapsedTime / this.duration, 1.0f);
			// The player position is read every frame, so the object follows a moving player.
			transform.position = Easing.Apply(this.startPosition, this.player.transform.position, factor, Easing.Type.InQuad);
		}
    }

	private void InnerAwake()
	{
		this.player = this.player ?? RefCache.Get<BattlePlayerController>("PlayerController");
		if (!this.player) {
			return;
		}

		this.innerAwake = true;
	}

	private void Initialize()
	{
		this.activeMagnetic = false;
		this.elapsedTime = 0;
		this.initialized = true;
	}
}
