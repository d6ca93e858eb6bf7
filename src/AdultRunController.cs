/*
 * Drives a character that flies in from off-screen left, hovers beside the camera and then flies
 * back out and deactivates, through a StateMachine ticked from Update. Awake registers each state
 * with optional enter and update callbacks and starts in Initialize, which waits until the scene
 * and camera references are found and then parks in Wait. Callers set the delay and distance, then
 * call RunStart to begin the countdown. RunFinish starts the exit, and PlayerDeadStateChange hands
 * the body to a fixed velocity. Every position is an offset added to the camera position each
 * frame, so the character keeps pace with the scrolling view.
 */
using System;
using UnityEngine;


public class AdultRunController : MonoBehaviourExtends {
	/// <summary>
	/// ラン画面のシーンコントローラ
	/// </summary>
	RunSceneController scene;
	/// <summary>
	/// カメラ
	/// </summary>
	CameraController runCamera;
	/// <summary>
	/// 移動開始までの時間
	/// </summary>
	float waitStartTime;
	/// <summary>
	/// 角度
	/// </summary>
	float angle;
	/// <summary>
	/// 開始位置
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;
	/// <summary>
	/// 終了位置
	/// </summary>
	Vector3 endPosition = Vector3.zero;
	/// <summary>
	/// 距離
	/// </summary>
	float distance;
	/// <summary>
	/// 経過時間
	/// </summary>
	float elpsedTime;
	/// <summary>
	/// 半径
	/// </summary>
	float radius = 2.0f;
	/// <summary>
	/// 状態遷移
	/// </summary>
	StateMachine<State> stateMachine = new StateMachine<State>();

	/// <summary>
	/// Setter / Getter
	/// </summary>
	public int adult_id {get;set;}
	public EffectBase.Type effect_id {get;set;}

	/// <summary>
	/// 成人キャラの状態
	/// </summary>
	enum State {
		Initialize,
		Wait,
		SetUpTime,
		StartRocket,
		RunRocket,
		FinishRocket,
		PlayerDead
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		// Wait has no callbacks, so the machine idles there until RunStart, RunFinish or
		// PlayerDeadStateChange switches state.
		stateMachine.Add( State.Initialize, InitializeEnter, InitializeUpdate )
					.Add( State.Wait )
					.Add( State.SetUpTime, null, SetUpTimeUpdate )
					.Add( State.StartRocket, StartRocketEnter, StartRocketUpdate )
					.Add( State.RunRocket, RunRocketEnter, RunRocketUpdate )
					.Add( State.FinishRocket, FinishRocketEnter, FinishRocketUpdate )
					.Add( State.PlayerDead, PlayerDeadEnter )
					.SetState( State.Initialize );
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update() {
		// Time.deltaTime <= 0秒は更新しない
		if ( Time.deltaTime <= 0 ) {
			// A paused game (timeScale 0) gives a deltaTime of 0, so every timed state stops here.
			return;
		}

		stateMachine.Update();
	}

	/// <summary>
	/// アフロキャラInitialize開始処理
	/// </summary>
	void InitializeEnter() {
		// すごくがんばる中は演出なし
		if ( GameData.effectSetting == 0 ) {
			// With effectSetting 0 the reference lookup is skipped and gravity is left unchanged.
			// Otherwise gravity is zeroed so the Rigidbody2D does not pull the body down between
			// the per-frame position writes.
			stateMachine.SetState( State.Wait );
		} else {
			GetComponent<Rigidbody2D>().gravityScale = 0;
		}
	}

	/// <summary>
	/// アフロキャラInitialize更新処理
	/// </summary>
	void InitializeUpdate() {
		// The ?? keeps a reference once it is found and retries the lookup each frame until both
		// are available.
		scene = scene ?? RefCache.Get<RunSceneController>( "RunSceneController" );
		runCamera = runCamera ?? RefCache.Get<CameraController>( "CameraController" );
		if ( ! scene || ! runCamera ) {
			return;
		}

		stateMachine.SetState( State.Wait );
	}

	/// <summary>
	/// アフロキャラSetUpTime更新処理
	/// </summary>
	void SetUpTimeUpdate() {
		// Counts down the value given to RunWaitStartTime. For example, 1.5 seconds at 60 fps
		// takes about 90 frames before StartRocket.
		waitStartTime -= Time.deltaTime;
		if ( waitStartTime > 0 ) {
			return;
		}

		stateMachine.SetState( State.StartRocket );
	}

	/// <summary>
	/// アフロキャラStartRocket開始処理
	/// </summary>
	void StartRocketEnter() {
		// The start point lies 25 units left of the end point. With distance 3 the path runs from
		// x = -28 to x = -3 relative to the camera, at height 2.
		defaultPosition = new Vector3( -25 - distance, 2, 0 );
		endPosition = new Vector3( -distance, 2, 0 );

		// 初期座標
		Vector3 playerPosition = defaultPosition + runCamera.transform.position;
		playerPosition.z = 0;
		transform.position = playerPosition;
		elpsedTime = 0;
	}

	/// <summary>
	/// アフロキャラStartRocket更新処理
	/// </summary>
	void StartRocketUpdate() {
		// 開始地点と終了地点から座標を計算
		var position = Easing.Apply ( defaultPosition, endPosition, elpsedTime / 10f, Easing.Type.OutCubic );
		// サイン使って上下に動かす
		position.y += Mathf.Sin( angle / 3f ) * radius;
		// The camera position is added after easing, so the path stays camera-relative. z is
		// zeroed to keep the sprite on the 2D plane.
		position += runCamera.transform.position;
		position.z = 0;

		transform.position = position;

		elpsedTime += Time.deltaTime;
		// angle grows per frame rather than per second. sin(angle/3) * radius swings y between -2
		// and +2.
		angle += 0.065f;

		// The entry eases with OutCubic over 10 seconds, as t = elpsedTime/10 goes from 0 to 1.
		// After that RunRocket holds the character at the end point.
		if(elpsedTime < 10) {
			return;
		}

		stateMachine.SetState( State.RunRocket );
	}

	/// <summary>
	/// アフロキャラRunRocket開始処理
	/// </summary>
	void RunRocketEnter() {
	}

	/// <summary>
	/// アフロキャラRunRocket更新処理
	/// </summary>
	void RunRocketUpdate() {
		// 座標
		var position = endPosition;
		// サイン使って上下に動かす
		position.y += Mathf.Sin( angle / 3f ) * radius;
		// RunRocket has no exit of its own. It keeps hovering at endPosition until RunFinish or
		// PlayerDeadStateChange is called.
		position += runCamera.transform.position;
		position.z = 0;

		transform.position = position;

		angle += 0.065f;
	}

	/// <summary>
	/// アフロキャラFinishRocket開始処理
	/// </summary>
	void FinishRocketEnter() {
		// 現在座標
		var position = endPosition + runCamera.transform.position;
		// The character snaps to the hover spot without the bob offset, and elpsedTime is reset so
		// the exit easing starts at t = 0.
		position.z = 0;
		transform.position = position;
		elpsedTime = 0;

		// 自身のspriteRendererを前に持ってくる
		// spriteRendererとロケットエフェクト
		var sr = gameObject.GetComponent<SpriteRenderer>();
		// Both renderers move to the Default layer, with the character at order 2 and the rocket
		// effect at order 1, so the character draws in front of its effect.
		sr.sortingLayerName = "Default";
		sr.sortingOrder = 2;

		var effect = gameObject.transform.Find("RocketEffect");
		var efsr = effect.GetComponent<SpriteRenderer>();
		efsr.sortingLayerName = "Default";
		efsr.sortingOrder = 1;
	}

	/// <summary>
	/// アフロキャラFinishRocket更新処理
	/// </summary>
	void FinishRocketUpdate() {
		// The exit runs linearly from endPosition back to defaultPosition over 10 seconds, with a
		// slower bob step of 0.055.
		var position = Easing.Apply ( endPosition, defaultPosition, elpsedTime / 10f, Easing.Type.Linear );
		position.y += Mathf.Sin( angle / 3f ) * radius;
		position += runCamera.transform.position;
		position.z = 0;

		transform.position = position;

		elpsedTime += Time.deltaTime;
		angle += 0.055f;

		if( elpsedTime < 10 ) {
			return;
		}

		// Deactivating the object stops further updates, and the machine stays in FinishRocket.
		ActiveFalse();
	}

	/// <summary>
	/// アフロキャラPlayerDead開始処理
	/// </summary>
	void PlayerDeadEnter() {
		// 落としっぱなしのオブジェクトみたいにする
		GroundController ground = RefCache.Get<GroundController>( "GroundController" );
		// Gives the body the ground's horizontal speed and no vertical speed, so it moves along
		// with the ground.
		GetComponent<Rigidbody2D>().velocity = new Vector2( ground.velocityX, 0 );
	}

	/// <summary>
	/// プレイヤーが死んだ時
	/// </summary>
	public void PlayerDeadStateChange () {
		stateMachine.SetState( State.PlayerDead );
	}

	/// <summary>
	/// 非アクティブ化
	/// </summary>
	public void ActiveFalse() {
		gameObject.SetActive (false);
	}

	/// <summary>
	/// アフロキャラの移動開始
	/// </summary>
	public void RunStart() {
		// Call RunWaitStartTime and SetDistance first, because SetUpTime counts down waitStartTime
		// and StartRocketEnter reads distance.
		stateMachine.SetState( State.SetUpTime );
	}

	/// <summary>
	/// アフロキャラの移動終了
	/// </summary>
	public void RunFinish() {
		stateMachine.SetState( State.FinishRocket );
	}

	/// <summary>
	/// 移動開始までの時間を設定
	/// </summary>
	public void RunWaitStartTime(float time) {
		waitStartTime = time;
	}

	/// <summary>
	/// 移動距離設定
	/// </summary>
	public void SetDistance(float dis) {
		distance = dis;
	}
}
