/*
 * Squashes a cloud's vertical scale back and forth between two heights while it is on screen.
 * Awake builds a two-state machine and registers UpdateImpl with UpdateProxy. The Construct entry
 * captures the current x and z scale together with the two configured heights, and Run then
 * interpolates between them.
 */
using UnityEngine;

/// <summary>
/// 雲の拡大縮小 アニメーション
/// </summary>
public class CloudAnimation : MonoBehaviourExtends {

	enum State {
		Construct,	// 構築中
		Run,		// 実行
	}

	StateMachine<State> stateMachine;

	public float defaultScaleY = 1.1f;	// デフォルトの縦の大きさ（最小縦幅）
	public float animeScaleY = 0.9f;	// 変化後の縦の大きさ（最大縦幅）
	public float intervalTime = 0.25f;	// デフォルトから変化後に切り替わるまでの時間

	Vector3 defaultScale= new Vector3(1.0f, 1.0f, 1.0f);
	Vector3 animeScale = new Vector3(1.0f, 1.0f, 1.0f);
	float reciprocal = 4.0f;
	bool visibled = true;

	void Awake() {
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, this.ConstructEnter, this.ConstructUpdate);
		this.stateMachine.Add(State.Run, null, this.RunUpdate);
		this.stateMachine.SetState(State.Construct);
		UpdateProxy.Add(this.UpdateImpl);
	}

	void OnBecameVisible() {
		this.visibled = true;
	}

	void OnBecameInvisible() {
		this.visibled = false;
	}

	void OnEnable() {
		if(this.stateMachine != null) {
			UpdateProxy.Add(this.UpdateImpl);
		}
	}

	void OnDisable() {
		if(this.stateMachine != null) {
			UpdateProxy.Remove(this.UpdateImpl);
		}
	}

	void UpdateImpl() {
		this.stateMachine.Update();
	}

	void ConstructEnter() {
		// Precomputed so that PingPong's 0..intervalTime range maps onto 0..1; with intervalTime
		// 0.25 this is 4.
		this.reciprocal = 1.0f / this.intervalTime;
		this.defaultScale = new Vector3(this.transform.localScale.x, this.defaultScaleY, this.transform.localScale.z);
		this.animeScale = new Vector3(this.transform.localScale.x, this.animeScaleY, this.transform.localScale.z);
	}

	void ConstructUpdate() {
		this.stateMachine.SetState(State.Run);
	}

	void RunUpdate() {
		// 画面外には処理を行わない
		if(!this.visibled) {
			return;
		}
		// 毎フレーム行うと重いので1/4の処理に
		if((Time.frameCount & 3) != 2) {
			return;
		}

		// Example with intervalTime 0.25: at Time.time 0.35 PingPong returns 0.15, times 4 gives
		// 0.6, so the scale is 60% of the way from defaultScaleY to animeScaleY.
		this.transform.localScale = Vector3.Lerp(this.defaultScale, this.animeScale, Mathf.PingPong(Time.time, this.intervalTime) * this.reciprocal);
	}

} // class CloudAnimation
