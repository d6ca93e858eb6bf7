using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バネ床
/// </summary>
public class SpringController : MonoBehaviourExtends {

	enum State {
		Construct,		// 構築中
		Initialize,		// 初期化
		Run,			// 運転中
	}

	StateMachine<State> stateMachine;

	Action<Collider2D> hitAction;	// 他オブジェクトに当たった場合の動作

	bool constructed;	// 構築済み状態か

	public float springForce = 40.0f;	// バネで跳ねあがる力

	void Awake() {
		// ステートマシン実体を構築
		this.stateMachine = new StateMachine<State>();
		this.stateMachine.Add(State.Construct, this.ConstructEnter, this.ConstructUpdate, this.ConstructExit);
		this.stateMachine.Add(State.Initialize, this.InitializeEnter, this.InitializeUpdate);
		this.stateMachine.Add(State.Run, this.RunEnter);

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
			this.stateMachine.SetState(this.constructed ? State.Initialize : State.Construct);
			UpdateProxy.Add(this.UpdateImpl);
		}
	}

	/// <summary>
	/// 無効化イベント
	/// </summary>
	void OnDisable() {
		if(this.stateMachine != null) {
			UpdateProxy.Remove(this.UpdateImpl);
		}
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
		// animatorの確認
		if(this.animator == null) {
			return;
		}

		// SpriteRendererの確認
		SpriteRenderer spriteRenderer = this.GetComponent<SpriteRenderer>();
		if(spriteRenderer == null) {
			return;
		}
		// Drawn above anything with a lower sortingOrder.
		spriteRenderer.sortingOrder = 10;

		// 初期化へ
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
	/// 生成初期化開始
	/// </summary>
	void InitializeEnter() {
		// "reset" and "action" are always set as opposite pairs so the animator shows the idle or
		// sprung pose.
		this.animator.SetBool("action", false);
		this.animator.SetBool("reset", true);
		this.hitAction = null;
	}

	/// <summary>
	/// 生成初期化中
	/// </summary>
	void InitializeUpdate() {
		this.stateMachine.SetState(State.Run);
	}

	/// <summary>
	/// 運転中開始
	/// </summary>
	void RunEnter() {
		this.hitAction = this.HitOtherObject;
	}

	/// <summary>
	/// プレイヤーが当たったか
	/// </summary>
	/// <param name="other">プレイヤー</param>
	void HitOtherObject(Collider2D other) {
		if(other.tag.Equals("Player") == false) {
			return;
		}

		// Looked up on each hit rather than cached, so a replaced player is still found.
		RefCache.Get<PlayerController>("PlayerController").Spring(this.springForce);
		// 一度ジャンプ（バネで跳ねる）したら、接触判定をなくして連続でジャンプするようにしない
		this.animator.SetBool("action", true);
		this.animator.SetBool("reset", false);
		this.hitAction = null;
	}

} // class SpringController
