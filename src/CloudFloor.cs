/*
 * Makes the box collider on the child "InvisibleFloor[Player]" act as a one-way floor for the
 * player. Construct finds that collider and the shared player, scene and camera references, and
 * Refresh then picks a mode from the player's dash flag. In dash mode the collider is a trigger.
 * In normal running it turns solid once the player's groundCheck is above the cloud and back to a
 * trigger once it drops below. The references are static, so all clouds share them, and a null one
 * sends a cloud back to Construct.
 */
using UnityEngine;
using System;

/// <summary>
/// 雲のフロア 分岐用スクリプト
/// </summary>
/// <remarks>
/// プレイヤーのジャンプ切り替え用
/// → プレイヤーが雲の上にいる時だけ床として乗れるようにする
/// </remarks>
public class CloudFloor : MonoBehaviourExtends {

	enum State {
		Construct,			// 構築中
		Refresh,			// データのリフレッシュを行っているか
		PlayerDash,			// プレイヤーがダッシュ状態か
		PlayerRun,			// プレイヤーが走っているか
	}

	StateMachine<State> stateMachine;

	Action<Collider2D> hitAction;	// プレイヤーに当たった場合の動作

	/// <summary>
	/// Set by ConstructExit; OnEnable uses it to go straight to Refresh on every enable after the
	/// first.
	/// </summary>
	bool constructed;	// 構築済み状態か
	bool refreshed;		// プレイヤーへの参照をリフレッシュしたか

	Transform playerFloor;			// PlayerFloor（transformキャッシュ用）
	BoxCollider2D floorCollider;	// プレイヤー用の床のコライダー

	static CameraController runCamera;	// カメラ（参照キャッシュ用）
	static PlayerController player;	// プレイヤー（参照キャッシュ用）
	static RunSceneController scene;	// ランシーン（参照キャッシュ用）

	void Awake() {
		// ステートマシン実体を構築
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, this.ConstructEnter, this.ConstructUpdate, this.ConstructExit);
		this.stateMachine.Add(State.Refresh, this.RefreshEnter, this.RefreshUpdate);
		this.stateMachine.Add(State.PlayerDash, this.PlayerDashEnter, this.PlayerDashUpdate);
		this.stateMachine.Add(State.PlayerRun, this.PlayerRunEnter, this.PlayerRunUpdate);

		// 初期状態を構築中状態に
		this.stateMachine.SetState(State.Construct);

		// Update登録
		UpdateProxy.Add(this.UpdateImpl);
	}

	/// <summary>
	/// プレイヤーに当たった時の動作
	/// </summary>
	/// <param name="other">当たったコライダー情報</param>
	void OnTriggerStay2D(Collider2D other) {
		if(hitAction != null) {
			hitAction(other);
		}
	}

	/// <summary>
	/// 有効化イベント
	/// </summary>
	void OnEnable() {
		if(this.stateMachine != null) {
			this.stateMachine.SetState(this.constructed ? State.Refresh : State.Construct);
			UpdateProxy.Add(this.UpdateImpl);
		}
	}

	/// <summary>
	/// 有効化解除イベント
	/// </summary>
	void OnDisable() {
		if(this.stateMachine != null) {
			UpdateProxy.Remove(this.UpdateImpl);
		}
	}

	/// <summary>
	/// 廃棄時
	/// </summary>
	void OnDestroy() {
		// Clears the caches for every CloudFloor, not just this one; the others see the nulls on
		// their next update and return to Construct.
		CloudFloor.runCamera = null;
		CloudFloor.player = null;
		CloudFloor.scene = null;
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
	/// 構築中
	/// </summary>
	void ConstructUpdate() {
		// The ?? keeps what earlier ticks found, so the lookup retries on each update until both
		// the child and its collider exist.
		this.playerFloor = this.playerFloor ?? this.transform.Find("InvisibleFloor[Player]");
		if(this.playerFloor == null) {
			return;
		}
		this.floorCollider = this.floorCollider ?? this.playerFloor.GetComponent<BoxCollider2D>();
		if(this.floorCollider == null) {
			return;
		}

		// player is fetched afresh on each attempt, while scene and camera keep any non-null value
		// already cached.
		CloudFloor.player = RefCache.Get<PlayerController>("PlayerController");
		CloudFloor.scene = CloudFloor.scene ?? RefCache.Get<RunSceneController>("RunSceneController");
		CloudFloor.runCamera = CloudFloor.runCamera ?? RefCache.Get<CameraController>("CameraController");
		if(CloudFloor.scene == null || CloudFloor.runCamera == null || CloudFloor.player == null) {
			return;
		}

		// 床の当たり判定はトリガー有効にしておく
		this.floorCollider.isTrigger = true;

		// 構築完了、データのリフレッシュへ
		this.stateMachine.SetState(State.Refresh);
	}

	/// <summary>
	/// 構築終了
	/// </summary>
	void ConstructExit() {
		// 構築済み状態にする
		this.constructed = true;
	}

	/// <summary>
	/// データリフレッシュ開始
	/// </summary>
	void RefreshEnter() {
		this.hitAction = null;
	}

	/// <summary>
	/// データリフレッシュ中
	/// </summary>
	void RefreshUpdate() {
		// After a resurrection the player reference is fetched again. refreshed is set only here,
		// so this happens at most once per cloud, and the choice of mode waits until the next
		// tick.
		if(!this.refreshed && CloudFloor.scene != null && CloudFloor.scene.resurrected) {
			CloudFloor.player = RefCache.Get<PlayerController>("PlayerController");
			this.refreshed = (CloudFloor.player != null);
			return;
		}

		if(CloudFloor.scene == null || CloudFloor.runCamera == null || CloudFloor.player == null) {
			this.stateMachine.SetState(State.Construct);
			return;
		}
		// プレイヤーがダッシュ状態かどうか
		this.stateMachine.SetState(CloudFloor.player.isDashMode ? State.PlayerDash : State.PlayerRun);
	}

	/// <summary>
	/// プレイヤーダッシュ中開始
	/// </summary>
	void PlayerDashEnter() {
		this.hitAction = null;
		this.SetCloudFloor(false);
	}

	/// <summary>
	/// プレイヤーがダッシュ中
	/// </summary>
	void PlayerDashUpdate() {
		if(CloudFloor.scene == null || CloudFloor.runCamera == null || CloudFloor.player == null) {
			this.stateMachine.SetState(State.Construct);
			return;
		}
		// ダッシュモードが解除されたら、通常状態に移行する
		if(!CloudFloor.player.isDashMode) {
			this.stateMachine.SetState(State.PlayerRun);
		}
	}

	/// <summary>
	/// プレイヤー通常走行中開始
	/// </summary>
	void PlayerRunEnter() {
		// Only this state arms hitAction; Construct, Refresh and PlayerDash all clear it, so the
		// lift applies only during normal running.
		this.hitAction = this.HitOtherObject;
	}

	/// <summary>
	/// プレイヤー通常走行中
	/// </summary>
	void PlayerRunUpdate() {
		if(CloudFloor.scene == null || CloudFloor.runCamera == null || CloudFloor.player == null) {
			this.stateMachine.SetState(State.Construct);
			return;
		}
		if(CloudFloor.player.isDashMode) {
			this.stateMachine.SetState(State.PlayerDash);
		} else if(this.OverTheCloud()) {
			this.SetCloudFloor(true);
		} else if(this.UnderTheCloud()) {
			this.SetCloudFloor(false);
		}
	}

	/// <summary>
	/// トリガーに触れた（カメラの位置で動作を制御する）
	/// </summary>
	/// <param name="other">当たったコライダー</param>
	void HitOtherObject(Collider2D other) {
		if(other.tag.Equals("Player") == false) {
			return;
		}

		// カメラとプレイヤーの距離が離れている場合はプレイヤーを持ち上げる
		float distanceX = CloudFloor.runCamera.transform.position.x - CloudFloor.player.transform.position.x;
		// Example: camera x 30 and player x 15 give 15, which is over 14, so the player rises 1
		// unit. OnTriggerStay2D calls this for as long as the overlap lasts, so the lift repeats
		// each physics step.
		if(distanceX > 14.0f) {
			Vector3 position = CloudFloor.player.transform.position;
			position.y = position.y + 1.0f;
			CloudFloor.player.transform.position = position;
		}
	}

	/// <summary>
	/// 雲の上に来た判定（雲床の設定のON/OFFに使用する）
	/// </summary>
	/// <returns>true：雲の上, 上を判定</returns>
	bool OverTheCloud() {
		Vector3 position = CloudFloor.player.groundCheck.position;
		return position.y > this.transform.position.y;
	}

	/// <summary>
	/// 雲の下に来た判定（雲床の設定のON/OFFに使用する）
	/// </summary>
	/// <returns>true：雲の下, 下を判定</returns>
	bool UnderTheCloud() {
		Vector3 position = CloudFloor.player.groundCheck.position;
		return position.y < this.transform.position.y - 0.5f;
	}

	/// <summary>
	/// 雲床コライダーのON/OFF
	/// </summary>
	/// <param name="enabled">true:ON / false:OFF</param>
	void SetCloudFloor(bool enabled) {
		// isTrigger is the inverse of enabled, so the floor is solid when isTrigger is false. If
		// isTrigger already differs from enabled, the wanted setting is in place and nothing is
		// written.
		if(this.floorCollider.isTrigger != enabled) {
			return;
		} else {
			this.floorCollider.isTrigger = !enabled;
		}
	}

} // class CloudFloor
