/*
 * Drops a pooled meteor after the target touches this sensor, with a warning guide shown first.
 * Construct gathers the shared scene, camera and ground references. Initialize hides the sensor's
 * renderer and guide and waits for scene.initialized. Leaving Initialize arms hitAction and fixes
 * the spawn point, and PreWait idles until the trigger fires. A hit moves to Wait, which plays an
 * alert, keeps the guide ahead of the camera and spawns the meteor when the camera nears the spawn
 * point, then stops.
 */
using UnityEngine;
using System;

/// <summary>
/// 隕石センサ
/// </summary>
/// <remarks>
/// センサーにプレイヤーが当たると「隕石注意」とした上で、隕石を降らす
/// </remarks>
public class MeteoSensorController : MonoBehaviourExtends {

	enum State {
		Construct,		// 構築中
		Initialize,		// 初期化
		PreWait,		// シーン有効待ち
		Wait,			// 待機中
		Stop,			// 停止中
	}

	/// <summary>
	/// Added on top of the distance the ground covers during appearTime when the spawn x is fixed.
	/// </summary>
	const float SpawnOffsetX = 31.0f;		// 隕石生成位置Xオフセット
	const float ActivatePositionX = 24.0f;	// アクティブ位置（隕石を降らす位置）

	StateMachine<State> stateMachine;

	Action<Collider2D> hitAction;	// プレイヤーに当たった場合の動作

	bool constructed;	// 構築済み状態か

	static RunSceneController scene;			// ランシーン（参照キャッシュ用）
	static CameraController runCamera;			// カメラ（参照キャッシュ用）
	static GroundController groundController;	// GroundController（背景、地面の参照キャッシュ用）

	public GameObject prefabs;	// 降らす隕石のPrefabs
	public string targetTag = "Player";	// センサーが反応するタグ
	public Transform guide;		// 隕石注意のガイド
	public float appearTime = 1.5f;		// 生成される場所の移動する時間
	public float guidePositionX = 17.5f;	// 「隕石注意」のX位置調整

	Vector3 spawnPosition = Vector3.zero;	// 出現位置

	void Awake() {
		// ステートマシン実体を構築
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, this.ConstructEnter, this.ConstructUpdate, this.ConstructExit);
		this.stateMachine.Add(State.Initialize, this.InitializeEnter, this.InitializeUpdate, this.InitializeExit);
		this.stateMachine.Add(State.PreWait);
		this.stateMachine.Add(State.Wait, this.WaitEnter, this.WaitUpdate);
		this.stateMachine.Add(State.Stop);

		// 初期状態を構築中状態に
		this.stateMachine.SetState(State.Construct);

		// Update登録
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
		if(this.stateMachine != null) {
			// A reused sensor skips Construct and rebuilds its hidden, armed state from
			// Initialize.
			this.stateMachine.SetState(this.constructed ? State.Initialize : State.Construct);
			UpdateProxy.Add(this.UpdateImpl);

			// 敵コンテナに自分を登録する
			EnemyContainers.Add(this);
		}
	}

	/// <summary>
	/// 無効化イベント
	/// </summary>
	void OnDisable() {
		if(this.stateMachine != null) {
			// Runs the state machine once more after Stop is requested, because UpdateImpl is
			// deregistered on the next line.
			this.stateMachine.SetState(State.Stop);
			this.stateMachine.Update();
			UpdateProxy.Remove(this.UpdateImpl);

			// 敵コンテナから自分を削除する
			EnemyContainers.Remove(this);
		}
	}

	/// <summary>
	/// 廃棄時イベント
	/// </summary>
	void OnDestroy() {
		MeteoSensorController.scene = null;
		MeteoSensorController.runCamera = null;
		MeteoSensorController.groundController = null;
	}

	/// <summary>
	/// 更新処理本体
	/// </summary>
	void UpdateImpl() {
		this.stateMachine.Update();
	}

	/// <summary>
	/// 構築開始
	/// </summary>
	void ConstructEnter() {
		this.hitAction = null;
	}

	/// <summary>
	/// データ要素の構築中
	/// </summary>
	void ConstructUpdate() {
		MeteoSensorController.scene = MeteoSensorController.scene ?? RefCache.Get<RunSceneController>("RunSceneController");
		MeteoSensorController.runCamera = MeteoSensorController.runCamera ?? RefCache.Get<CameraController>("CameraController");
		MeteoSensorController.groundController = MeteoSensorController.groundController ?? RefCache.Get<GroundController>("GroundController");
		if(MeteoSensorController.scene == null || MeteoSensorController.runCamera == null || MeteoSensorController.groundController == null) {
			return;
		}

		// 初期化開始へ
		this.stateMachine.SetState(State.Initialize);
	}

	/// <summary>
	/// 構築終了
	/// </summary>
	void ConstructExit() {
		// 構築済み状態にする
		this.constructed = true;
	}

	/// <summary>
	/// 生成時初期化開始
	/// </summary>
	void InitializeEnter() {
		this.hitAction = null;
		// 見えなくする
		this.gameObject.GetComponent<Renderer>().enabled = false;
		this.guide.gameObject.SetActive(false);
	}

	/// <summary>
	/// 生成時初期化中
	/// </summary>
	void InitializeUpdate() {
		// 初期化完了待ち
		if(scene.initialized == false) {
			return;
		}

		// シーン有効待ちへ
		this.stateMachine.SetState(State.PreWait);
	}

	/// <summary>
	/// 生成時初期化終了
	/// </summary>
	void InitializeExit() {
		// プレイヤーキャラのタグに当たった場合に処理する
		this.hitAction = this.HitOtherObject;
		// 隕石が生成される位置
		this.spawnPosition = this.transform.position;
		// Example: a sensor x of 100, velocityX 10 and appearTime 1.5 give 100 + 15 + 31 = 146.
		this.spawnPosition.x += groundController.velocityX * this.appearTime + SpawnOffsetX;

	}

	/// <summary>
	/// 隕石注意開始
	/// </summary>
	void WaitEnter() {
		this.hitAction = null;
		AudioPlayer.PlaySE("Alert");
		this.GuidePositionUpdate();
		this.guide.gameObject.SetActive(true);
	}

	/// <summary>
	/// 隕石注意中
	/// </summary>
	void WaitUpdate() {
		if(scene == null || runCamera == null || groundController == null) {
			return;
		}
		// ガイドの位置は常に画面端に表示する
		this.GuidePositionUpdate();

		// カメラとの位置を確認
		if((this.spawnPosition.x - runCamera.transform.position.x) > ActivatePositionX) {
			return;
		}

		// 隕石を生成する
		this.Spawn();
		this.guide.gameObject.SetActive(false);
		this.stateMachine.SetState(State.Stop);

	}

	/// <summary>
	/// プレイヤーが当たったか
	/// </summary>
	/// <param name="other">プレイヤー</param>
	void HitOtherObject(Collider2D other) {
		if(other.tag.Equals(targetTag) == false) {
			return;
		}

		// 隕石注意へ
		this.hitAction = null;
		this.stateMachine.SetState(State.Wait);
	}

	/// <summary>
	/// ガイドの位置
	/// </summary>
	void GuidePositionUpdate() {
		Vector3 position = this.guide.transform.position;
		// Example: camera x 50 with guidePositionX 17.5 puts the guide at x 67.5, at the sensor's
		// height.
		position.x = runCamera.transform.position.x + this.guidePositionX;
		position.y = this.transform.position.y;
		this.guide.transform.position = position;
	}

	/// <summary>
	/// 隕石の生成
	/// </summary>
	void Spawn() {
		// The instance comes from the pool for prefabs and is only repositioned here, not
		// parented.
		GameObject instance = PoolContainer.GetPool(this.prefabs).AllocateInstance();
		instance.transform.position = this.spawnPosition;
	}

	/// <summary>
	/// 隕石の生成停止（ResetScene時などに使用する）
	/// </summary>
	public void ClearGuide() {
		this.hitAction = null;
		this.guide.gameObject.SetActive(false);
		// Same shutdown as OnDisable, but this component stays registered with UpdateProxy and
		// EnemyContainers.
		this.stateMachine.SetState(State.Stop);
		this.stateMachine.Update();
	}

} // class MeteoSensorController
