/*
 * Spawns a needle from a pool once the camera nears this sensor, and plays its start animation
 * when something tagged targetTag touches the sensor. Construct waits for the shared camera and
 * scene references. Initialize waits for scene.initialized and for the sensor to be within 42
 * units ahead of the camera, then Spawn places the needle and Wait arms hitAction for a single
 * hit. Disabling or ClearNeedle forces Stop and drops the needle reference.
 */
using UnityEngine;
using System;

/// <summary>
/// 触れると針が出るセンサー
/// </summary>
public class SensorController : MonoBehaviourExtends {

	enum State {
		Construct,		// 構築中
		Initialize,		// 初期化
		Wait,			// 待機
		Stop,			// 完全停止（クリア演出で使用する）
	}

	StateMachine<State> stateMachine;

	Action<Collider2D> hitAction;	// 他オブジェクトに当たった場合の動作

	bool constructed;	// 構築済み状態か

	GameObject instance; // 生成したインスタンス

	static RunSceneController scene;			// ランシーン（参照キャッシュ用）
	static CameraController runCamera;			// カメラ（参照キャッシュ用）

	public string targetTag;				// 当たり判定をとるタグの種類
	public GameObject prefabs;				// センサーから生成されるプレハブ
	/// <summary>
	/// Example: a sensor at (80, 2, 0) places the needle at (93, 3.8, 0).
	/// </summary>
	Vector3 relativePosition = new Vector3(13.0f, 1.8f, 0.0f);	// センサーの位置から見た生成位置

	void Awake() {
		// ステートマシン実体を構築
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, null, this.ConstructUpdate);
		this.stateMachine.Add(State.Initialize, this.InitializeEnter, this.InitializeUpdate);
		this.stateMachine.Add(State.Wait, this.WaitEnter);
		this.stateMachine.Add(State.Stop);

		// 初期状態を構築中状態に
		this.stateMachine.SetState(State.Construct);

		// 動的オブジェクト更新処理マネージャーに登録
		UpdateProxy.Add(this.UpdateImpl);
	}

	/// <summary>
	/// プレイヤーに当たった時の動作
	/// </summary>
	/// <param name="other">当たったコライダー情報</param>
	void OnTriggerEnter2D(Collider2D other) {
		if(hitAction != null) {
			hitAction(other);
		}
	}

	/// <summary>
	/// 有効化イベント
	/// </summary>
	void OnEnable() {
		if(this.stateMachine == null) {
			return;
		}

		// Later enables restart at Initialize, so a reused sensor spawns a fresh needle.
		this.stateMachine.SetState(this.constructed ? State.Initialize : State.Construct);

		// 動的オブジェクト更新処理マネージャーに登録
		UpdateProxy.Add(this.UpdateImpl);

		EnemyContainers.Add(this);
	}

	/// <summary>
	/// 無効化イベント
	/// </summary>
	void OnDisable() {
		if(this.stateMachine != null) {
			this.stateMachine.SetState(State.Stop);
			this.stateMachine.Update();

			// 動的オブジェクト更新処理マネージャーから登録解除
			UpdateProxy.Remove(this.UpdateImpl);

			EnemyContainers.Remove(this);
		}

		// The needle is deactivated only while it is still a child of this sensor; in every case
		// the reference is dropped.
		if(this.instance != null && this.instance.transform.parent == this.transform) {
			this.instance.SetActive(false);
		}
		this.instance = null;
	}

	/// <summary>
	/// 廃棄時イベント
	/// </summary>
	void OnDestroy() {
		SensorController.scene = null;
		SensorController.runCamera = null;
	}

	/// <summary>
	/// 更新処理本体
	/// </summary>
	void UpdateImpl() {
		this.stateMachine.Update();
	}

	/// <summary>
	/// 構築中
	/// </summary>
	void ConstructUpdate() {
		SensorController.runCamera = SensorController.runCamera ?? RefCache.Get<CameraController>("CameraController");
		SensorController.scene = SensorController.scene ?? RefCache.Get<RunSceneController>("RunSceneController");
		if(SensorController.runCamera == null || SensorController.scene == null) {
			return;
		}

		// 構築済み状態へ
		this.constructed = true;

		// 待機開始へ
		this.stateMachine.SetState(State.Initialize);
	}

	/// <summary>
	/// 生成時初期化開始
	/// </summary>
	void InitializeEnter() {
		this.hitAction = null;
	}

	/// <summary>
	/// 生成時初期化中
	/// </summary>
	void InitializeUpdate() {
		if(SensorController.runCamera == null || SensorController.scene == null) {
			this.stateMachine.SetState(State.Construct);
			return;
		}

		// ゲーム開始シーケンス中は無視
		if(scene.initialized == false) {
			return;
		}

		// 生成 - カメラからの距離を見て遠いなら処理をしない
		Vector3 position = this.transform.position;
		// Example: a sensor x of 80 with the camera at 30 gives 50, so nothing happens yet; at
		// camera x 40 the gap is 40 and the needle spawns.
		if((position.x - runCamera.transform.position.x) > 42.0f) {
			return;
		}
		// 生成して待機状態へ
		this.Spawn();

		this.stateMachine.SetState(State.Wait);
	}

	/// <summary>
	/// 当たり判定待機状態開始
	/// </summary>
	void WaitEnter() {
		this.hitAction = this.HitOtherObject;
	}

	/// <summary>
	/// 対象が当たったら針を出す
	/// </summary>
	/// <param name="other">当たったコライダー</param>
	void HitOtherObject(Collider2D other) {
		if(other.tag.Equals(this.targetTag) == false) {
			return;
		}

		Animator needleAnimator = this.instance.GetComponent<Animator>();
		// The animator is optional; without one, a hit only disarms the sensor.
		if(needleAnimator != null) {
			needleAnimator.Play("Needle@start");
		}
		// Clearing hitAction makes each spawned needle fire once.
		this.hitAction = null;
	}

	/// <summary>
	///  オブジェクト生成
	/// </summary>
	void Spawn() {
		this.instance = PoolContainer.GetPool(this.prefabs).AllocateInstance();
		this.instance.transform.position = this.transform.position + this.relativePosition;
		// Parenting to the sensor is what OnDisable checks before it hides the needle.
		this.instance.transform.parent = this.transform;
	}

	/// <summary>
	/// 針を消す（ResetScene時などに使用する）
	/// </summary>
	public void ClearNeedle() {
		// インスタンスが存在していれば非表示に
		if(this.instance != null) {
			this.instance.SetActive(false);
		}
		this.instance = null;
		this.hitAction = null;
		// 停止状態に移行
		this.stateMachine.SetState(State.Stop);
		// Mirrors OnDisable, but this component stays registered with UpdateProxy and
		// EnemyContainers.
		this.stateMachine.Update();
	}


} // class SensorController
