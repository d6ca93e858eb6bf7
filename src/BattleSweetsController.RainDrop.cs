/*
 * Animates a dropped sweet in three phases over four seconds. In the first second it rises by
 * turning (64, 8) from its start while spinning three turns. It then holds there until 1.5 s, with
 * its magnetism component and hit collider switched on. After that it spins back toward goal until
 * deactivation at duration. While the magnetism component reports activeMagnetic, this script
 * stops changing position and rotation and leaves movement to that component.
 */
using System;
using UnityEngine;

public class BattleDropSweetsController : MonoBehaviour
{
	public BattleFerromagnetism ferromagnetism;
	public Collider2D hitCollider;
	
	private bool innerAwaked;
	private bool initialized;

	private float elapsed;
	private float duration = 4.0f;

	private Vector3 start = Vector3.zero;
	private Vector3 turning = new Vector3(64.0f, 8.0f, 0.0f);
	private Vector3 goal = new Vector3(48, 0.0f, 0.0f);

	// delegates method

	void OnEnable()
	{
		this.initialized = false;
	}

	void OnDisable()
	{
		// 非アクティブになるときに座標のみセット
		transform.position = Vector3.zero;

		ferromagnetism.enabled = false;
		hitCollider.enabled = false;

		if (gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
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

		if (Time.timeScale == 0f) {
			return;
		}

		var p = transform.position;
		var r = transform.rotation;

		if (elapsed < 1) { // 飛び上がる
			var v = elapsed / 1;
			r = Quaternion.Euler(0, 0, 360 * 3 * v);
			p = Vector3.Lerp(Vector3.zero, this.turning, v) + this.start;
		} else if (elapsed < 1.5f) { // 滞空
			if (!ferromagnetism.enabled) {
				ferromagnetism.enabled = true;
			}

			if (!hitCollider.enabled) {
				hitCollider.enabled = true;
			}

			p = this.turning + this.start;
			r = Quaternion.identity;
		} else if (!ferromagnetism.activeMagnetic) {
			// At elapsed 2.75, v = 1.25 / 2.5 = 0.5: the sweet is halfway from turning to goal, at
			// -540 degrees.
			var v = (elapsed - 1.5f) / (this.duration - 1.5f);
			p = Vector3.Lerp(this.turning, this.goal, v) + this.start;
			r = Quaternion.Euler(0, 0, -360 * 3 * v);
		}
		// p and r start from the current transform, so while magnetism is active they are written
		// back unchanged, except that z is flattened to 0.
		p.z = 0;
		transform.position = p;
		transform.rotation = r;
		this.elapsed += Time.deltaTime;

		if (this.elapsed >= this.duration) {
			gameObject.SetActive(false);
		}
	}

	private void InnerAwake()
	{
		this.innerAwaked = true;
	}

	private void Initialize()
	{
		// The collider and the magnetism stay off until the hover phase switches them on.
		this.ferromagnetism.enabled = false;
		this.hitCollider.enabled = false;

		this.start = transform.position;
		this.start.z = 0.0f;
		// A new goal.y in [-7, -3) on each enable, so the sweet ends 48 units right of its start
		// and 3 to 7 units below it.
		this.goal.y = UnityEngine.Random.Range(-7.0f, -3.0f);

		this.elapsed = 0;
		this.initialized = true;
	}
}
