/*
 * Flies a UFO once along a straight path set relative to the camera, bobbing and rocking on the
 * way, then destroys it. Unity's Update drives the state machine. Construct waits for the camera,
 * the scene and scene.initialized, and Run moves the object until dulation seconds have passed.
 */
using UnityEngine;

/// <summary>
/// UFO制御
/// </summary>
public class UFOController : MonoBehaviourExtends {

	enum State {
		Construct,		// 構築中
		Run,			// 制御
	}

	StateMachine<State> stateMachine;
	float elapsed;

	RunSceneController scene;
	CameraController runCamera;

	public Vector3 beginPosition = new Vector3(-24.0f, -8.0f, 0.0f);
	public Vector3 endPosition = new Vector3(24.0f, 8.0f, 0.0f);
	public float dulation = 4.0f;

	void Awake() {
		// ステートマシン実体を構築
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, null, this.ConstructUpdate);
		this.stateMachine.Add(State.Run, this.RunEnter, this.RunUpdate);

		// 初期状態を構築中状態に
		this.stateMachine.SetState(State.Construct);
	}

	void Update() {
		this.stateMachine.Update();
	}


	/// <summary>
	/// 構築中
	/// </summary>
	void ConstructUpdate() {
		this.runCamera = this.runCamera ?? RefCache.Get<CameraController>("CameraController");
		this.scene = this.scene ?? RefCache.Get<RunSceneController>("RunSceneController");
		if(this.runCamera == null || this.scene == null) {
			return;
		}

		// ゲーム開始前イベント中は処理を行わない
		if(this.scene.initialized == false) {
			return;
		}

		// 移動開始
		this.stateMachine.SetState(State.Run);
	}

	/// <summary>
	/// 運転開始
	/// </summary>
	void RunEnter() {
		this.elapsed = 0.0f;
	}        

	/// <summary>
	/// 運転中
	/// </summary>
	void RunUpdate() {
		// Paused frames leave both the position and elapsed unchanged.
		if(Time.timeScale == 0.0f) {
			return;
		}

		// Example: dulation 4 and elapsed 2 give t 0.5, the midpoint (0, 0, 0) of the default
		// path, which is then offset by the camera position.
		Vector3 position = Vector3.Lerp(this.beginPosition, this.endPosition, this.elapsed / this.dulation);
		position.x = position.x + this.runCamera.transform.position.x;
		// Adds a bob of ±0.5 units with a one-second period, while the next line rocks the UFO by
		// up to 12 degrees either way.
		position.y = position.y + this.runCamera.transform.position.y + (Mathf.Sin(Time.time * Mathf.PI * 2.0f) * 0.5f);
		this.transform.position = position;
		this.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 12.0f * Mathf.Cos( Time.time * 4.0f));

		this.elapsed += Time.deltaTime;
		if(this.elapsed >= this.dulation) {
			Destroy(this.gameObject);
		}
	}

} // class UFOController
