/*
 * Plays a short puff. Starting at a quarter size in opaque white, it grows to full size while
 * fading to transparent over 0.25 s of scaled time, then returns the object to its prefab pool.
 * The state machine ticks only while Time.timeScale is positive. Each enable after the first
 * restarts Run, which resets time, scale and colour.
 */
using UnityEngine;

public class SmogEffectController : MonoBehaviour {

	enum State {
		Construct,	// 構築中
		Run,		// 実行
		Stop,		// 停止中
	}

	StateMachine<State> stateMachine;

	bool constructed;

	/// <summary>
	/// Filled on first access through the spriteRenderer property; once a renderer has been found,
	/// GetComponent is not called again.
	/// </summary>
	SpriteRenderer spriteRenderer__; // spriteRendererのアクセサ実体
	SpriteRenderer spriteRenderer {
		get {
			if(this.spriteRenderer__ == null) {
				this.spriteRenderer__ = GetComponent<SpriteRenderer>();
			}
			return this.spriteRenderer__;
		}
	}

	static readonly Color endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	static readonly Vector3 startScale = new Vector3(0.25f, 0.25f, 1.0f);
	static readonly Vector3 endScale = new Vector3(1.0f, 1.0f, 1.0f);
	float elapsedTime = 0.0f;

	void Awake() {
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, null, this.ConstructUpdate, this.ConstructExit);
		this.stateMachine.Add(State.Run, this.RunEnter, this.RunUpdate);
		this.stateMachine.Add(State.Stop);
		this.stateMachine.SetState(State.Construct);

		this.elapsedTime = 0.0f;
		this.transform.localScale = startScale;
		this.spriteRenderer.color = Color.white;

		UpdateProxy.Add(this.UpdateImpl);
	}

	void OnEnable() {
		if(this.stateMachine != null) {
			this.stateMachine.SetState(this.constructed ? State.Run : State.Construct);
			UpdateProxy.Add(this.UpdateImpl);
		}
	}

	void OnDisable() {
		if(this.stateMachine != null) {
			this.stateMachine.SetState(State.Stop);
			this.stateMachine.Update();
			UpdateProxy.Remove(this.UpdateImpl);
		}
	}

	void UpdateImpl() {
		if(Time.timeScale > 0.0f) {
			this.stateMachine.Update();
		}
	}

	void ConstructUpdate() {
		if(this.spriteRenderer == null) {
			return;
		}
		stateMachine.SetState(State.Run);
	}

	void ConstructExit() {
		this.constructed = true;
	}

	void RunEnter() {
		this.elapsedTime = 0.0f;
		this.transform.localScale = startScale;
		this.spriteRenderer.color = Color.white;
	}

	void RunUpdate() {
		// Example: elapsed 0.1 gives r 0.4, a scale of 0.55 and an alpha of 0.6. Time is added
		// after drawing, so the first Run frame shows r 0.
		float r = Mathf.Clamp01(this.elapsedTime * 4.0f);
		this.transform.localScale = Vector3.Lerp(startScale, endScale, r);
		this.spriteRenderer.color = Color.Lerp(Color.white, endColor, r);

		this.elapsedTime += Time.deltaTime;
		// Reached exactly, because Clamp01 returns 1 once elapsed is 0.25 s or more.
		if(r == 1.0f) {
			PoolContainer.ReleaseToPrefabPools(this.gameObject);
		}
	}
} // class SmogEffectController
