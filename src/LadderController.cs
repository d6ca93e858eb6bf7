/*
 * Keeps a ladder hidden and without collisions until the player is in ladder mode and the camera
 * is close. Construct gathers the shared player, scene and camera references plus this object's
 * sprite renderers and colliders. Refresh re-checks them, and Initialize switches them all off.
 * Ready switches them back on once the ladder is at most 64 units ahead of the camera, then parks
 * in Wait, which has no handlers. Every enable after the first restarts at Refresh, so a reused
 * ladder is hidden again.
 */
using UnityEngine;

/// <summary>
/// はしご
/// </summary>
public class LadderController : MonoBehaviourExtends {

	enum State {
		Construct,		// 構築中
		Refresh,		// データをリフレッシュ中
		Initialize,		// 初期化
		Ready,			// 有効化判定待ち
		Wait,			// 待機中
	}

	StateMachine<State> stateMachine;

	bool constructed;
	bool refreshed;

	SpriteRenderer[] renderers;
	Collider2D[] colliders;

	/// <summary>
	/// Shared by all ladders. OnDestroy on any one clears them, and a null sends each ladder back
	/// to Construct.
	/// </summary>
	static RunSceneController scene;
	static PlayerController player;
	static CameraController runCamera;

	void Awake() {
		// ステートマシン実体を構築
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, null, this.ConstructUpdate);
		this.stateMachine.Add(State.Refresh, null, this.RefreshUpdate);
		this.stateMachine.Add(State.Initialize, null, this.InitializeUpdate);
		this.stateMachine.Add(State.Ready, null, this.ReadyUpdate);
		this.stateMachine.Add(State.Wait, null, null);

		// 初期状態を構築中状態に
		this.stateMachine.SetState(State.Construct);

		UpdateProxy.Add(this.UpdateImpl);
	}

	/// <summary>
	/// 有効化時イベント
	/// </summary>
	void OnEnable() {
		if(this.stateMachine == null) {
			return;
		}
		this.stateMachine.SetState(this.constructed ? State.Refresh : State.Construct);
		UpdateProxy.Add(this.UpdateImpl);
	}

	/// <summary>
	/// 有効化解除イベント
	/// </summary>
	void OnDisable() {
		if(this.stateMachine == null) {
			return;
		}
		UpdateProxy.Remove(this.UpdateImpl);
	}

	/// <summary>
	/// 廃棄時
	/// </summary>
	void OnDestroy() {
		LadderController.scene = null;
		LadderController.player = null;
		LadderController.runCamera = null;
	}

	/// <summary>
	/// 更新処理本体
	/// </summary>
	void UpdateImpl() {
		this.stateMachine.Update();
	}

	/// <summary>
	/// データ構築
	/// </summary>
	void ConstructUpdate() {
		// Unlike scene and camera, player is looked up again on every attempt rather than kept.
		LadderController.player = RefCache.Get<PlayerController>("PlayerController");
		LadderController.scene = LadderController.scene ?? RefCache.Get<RunSceneController>("RunSceneController");
		LadderController.runCamera = LadderController.runCamera ?? RefCache.Get<CameraController>("CameraController");
		if(LadderController.scene == null || LadderController.player == null || LadderController.runCamera == null) {
			return;
		}

		// Renderers come from this object and its children, but colliders come from this object
		// only.
		this.renderers = this.renderers ?? this.GetComponentsInChildren<SpriteRenderer>();
		this.colliders = this.colliders ?? this.GetComponents<Collider2D>();
		if(renderers == null || colliders == null) {
			return;
		}

		// 構築済み状態
		this.constructed = true;

		// データのリフレッシュへ
		this.stateMachine.SetState(State.Refresh);
	}

	/// <summary>
	/// データのリフレッシュ中
	/// </summary>
	void RefreshUpdate() {
		// 復活直後は、プレイヤーの参照をもう一度取る
		if(!this.refreshed && LadderController.scene != null && LadderController.scene.resurrected) {
			// refreshed is set only here, so this re-fetch runs at most once per ladder, and the
			// move to Initialize waits until the next tick.
			LadderController.player = RefCache.Get<PlayerController>("PlayerController");
			this.refreshed = (LadderController.player != null);
			return;
		}

		if(LadderController.scene == null || LadderController.player == null || LadderController.runCamera == null) {
			this.stateMachine.SetState(State.Construct);
			return;
		}
		this.stateMachine.SetState(State.Initialize);
	}

	/// <summary>
	/// 生成時初期化
	/// </summary>
	void InitializeUpdate() {
		// 各種見えなくして無効化
		foreach(SpriteRenderer renderer in this.renderers) {
			// These run on every pass through Initialize, so a ladder shown earlier is hidden
			// again when re-enabled.
			renderer.enabled = false;
		}
		foreach(Collider2D collider in this.colliders) {
			collider.enabled = false;
		}
		// 初期化終了
		this.stateMachine.SetState(State.Ready);
	}

	/// <summary>
	/// 有効化判定待ち
	/// </summary>
	void ReadyUpdate() {
		if(LadderController.scene == null || LadderController.player == null || LadderController.runCamera == null) {
			this.stateMachine.SetState(State.Construct);
			return;
		}

		// はしごモードでないなら処理は行わない
		if(LadderController.player.isLadderMode == false) {
			return;
		}

		// カメラがLadderに近づいたら
		Vector3 position = this.transform.position;
		// Example: a ladder at x 200 with the camera at 130 gives 70, so it stays hidden; at
		// camera x 140 the gap is 60 and it appears. A ladder already behind the camera gives a
		// negative gap and appears at once.
		if((position.x - LadderController.runCamera.transform.position.x) > 64.0f) {
			return;
		}
		foreach(SpriteRenderer renderer in this.renderers) {
			renderer.enabled = true;
		}
		foreach(Collider2D collider in this.colliders) {
			collider.enabled = true;
		}
		this.stateMachine.SetState(State.Wait);
	}

} // class LadderController
