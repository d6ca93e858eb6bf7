using UnityEngine;

/// <summary>
/// One runner of the battle. The own runner (isMyPlayer) takes the touch input (tap to jump up to
/// two or three times, hold on the ground to spin, hold in the air after the last jump to glide)
/// and tells the other players through the scene's send… methods. The other runners copy their
/// packets: ForceJump, glideFlag and spinFlag, StartDeadMode and the item modes. A hit hurts only
/// the own runner, since each device decides for its own player and sends its death.
/// </summary>
public class BattlePlayerController : MonoBehaviourExtends
{
	private const int SpeedLevelMax = 9;

	public int slot;
	public bool isMyPlayer { get; set; }

	public float tapInterval = 0.5f;
	public float firstJumpForce = 27.5f;
	public float secondJumpForce = 23.8f;
	public float thirdJumpForce = 23.8f;
	// スロットごとのスタート位置の間隔（スロット1が先頭）
	public float startInterval = 3f;
	// 速度レベル1つあたりの速度の増減率
	public float speedRate = 0.05f;
	// ロケット中の速度の倍率
	public float dashSpeedRate = 2f;
	// 倒れている時間
	public float deadDuration = 3f;
	// 倒れた後に戻ってくる高さ
	public float reviveHeight = 8f;
	// バナナで滑っている時間と速度の倍率
	public float bananaDuration = 2f;
	public float bananaSpeedRate = 0.5f;

	public bool isGrounded { get; private set; }
	public bool isFalling { get; private set; }
	public bool springTrigger { get; private set; }
	public int speedLevel { get; private set; }
	public PlayerEffectController effect { get; private set; }

	public bool isDashMode { get { return dashTime > 0f; } }
	public bool isLadderMode { get { return ladderTime > 0f; } }
	public bool isUnrivalMode { get { return unrivalTime > 0f; } }

	/// <summary>
	/// 滑空中。The own runner sets it from input; for the others the scene sets it from their packets.
	/// </summary>
	public bool glideFlag { get; set; }

	/// <summary>
	/// スピン中。Set in the same way as glideFlag.
	/// </summary>
	public bool spinFlag { get; set; }

	/// <summary>
	/// The course speed; the runner's own speed level and modes scale it.
	/// </summary>
	public float velocityX { get; set; }

	private BattleSceneController scene;
	private TouchController touch;
	private Transform cameraTransform;
	private Transform groundCheck;
	private int groundCheckLayer;
	private float defaultGravityScale;
	private bool innerAwaked;
	private bool innerStarted;

	private bool isTripleJumpable;
	private float glideDuration;
	private int barrierHP;

	private bool jumpTrigger;
	private bool hopTrigger;
	private float hopForce;
	private float springForce;
	private bool firstJumped;
	private bool secondJumped;
	private bool thirdJumped;
	private float glideTime;

	// 残り時間（0で終了）
	private float deadTime;
	private float dashTime;
	private float ladderTime;
	private float unrivalTime;
	private float invincibleTime;
	private float bananaTime;
	private float ladderElapsed;
	private float startDashTime;
	private Vector3 deadPosition;
	private string playingAnimationName = string.Empty;

	void Awake()
	{
		effect = transform.Find("PlayerEffectController").GetComponent<PlayerEffectController>();
		groundCheck = transform.Find("GroundCheck");
		defaultGravityScale = GetComponent<Rigidbody2D>().gravityScale;
		// Gravity stays off until the battle starts, so no runner falls while the scene loads.
		GetComponent<Rigidbody2D>().gravityScale = 0;
	}

	/// <summary>
	/// Waits for the scene's references; the slot is set by then, so the runner takes its place in
	/// the start line and its tag.
	/// </summary>
	void InnerAwake()
	{
		scene = RefCache.Get<BattleSceneController>("BattleSceneController");
		touch = RefCache.Get<TouchController>("TouchController");
		var battleCamera = RefCache.Get<BattleCameraController>("CameraController");
		if (!scene || !touch || !battleCamera) return;

		cameraTransform = battleCamera.transform;
		groundCheckLayer = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("PlayerCloud");

		Vector3 position = transform.position;
		position.x -= (slot - 1) * startInterval;
		transform.position = position;

		foreach (var tag in GetComponentsInChildren<TagController>(true)) {
			tag.ChangeTag(slot);
		}
		innerAwaked = true;
	}

	/// <summary>
	/// Once the battle starts: gravity comes back, and the skills come from this slot's status.
	/// </summary>
	void InnerStart()
	{
		if (!scene.initialized) return;

		GetComponent<Rigidbody2D>().gravityScale = defaultGravityScale;
		PlayersManager.BattleStatus status = PlayersManager.instance.battleStatus[slot];
		glideDuration = status.glideDuration;
		isTripleJumpable = status.tripleJump;
		if (status.barrierHP > 0) AddBarrier(status.barrierHP);
		innerStarted = true;
	}

	void Update()
	{
		if (!innerAwaked) {
			InnerAwake();
			return;
		}
		if (!innerStarted) {
			InnerStart();
			return;
		}
		if (Time.timeScale == 0f || IsDead()) {
			return;
		}

		// 画面の下に落ちたら倒れる
		if (isMyPlayer && cameraTransform.position.y - transform.position.y > 20f) {
			Kill();
			return;
		}

		isGrounded = false;
		if (GetComponent<Rigidbody2D>().velocity.y <= 0) {
			Vector2 p1 = transform.position;
			Vector2 p2 = groundCheck.position;
			p1.y -= 1.5f;
			for (int i = -1; i <= 1; i++) {
				isGrounded |= Physics2D.Linecast(p1 + Vector2.right * (0.5f * i), p2 + Vector2.right * (0.5f * i), groundCheckLayer);
			}
			if (isGrounded && (firstJumped || isFalling)) {
				AudioPlayer.PlaySE("Grounded");
			}
			if (isGrounded) {
				firstJumped = secondJumped = thirdJumped = false;
				isFalling = false;
			}
		}
		if (!isGrounded) {
			isFalling = GetComponent<Rigidbody2D>().velocity.y <= 0;
			// Walking off a ledge counts as the first jump.
			firstJumped |= isFalling;
		}

		if (isMyPlayer) {
			UpdateInput();
		}
		UpdateGlide();

		effect.SetSpin(spinFlag);
		effect.SetRun(isGrounded && !spinFlag && !isDashMode);
		UpdateAnimation();
	}

	/// <summary>
	/// The own runner's taps and holds; only while the round is being played.
	/// </summary>
	void UpdateInput()
	{
		bool play = scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay && !isDashMode && !touch.isTouchUI;
		if (play && touch.isBegin && !springTrigger && !hopTrigger) {
			if (!firstJumped || !secondJumped || (isTripleJumpable && !thirdJumped)) {
				jumpTrigger = true;
			}
		}

		// スピンは接地中に長押しで始まり、離すとジャンプする
		bool spin = play && (spinFlag || isGrounded) && touch.stayTime > tapInterval;
		if (spinFlag && !spin && isGrounded) {
			jumpTrigger = true;
		}
		if (spin != spinFlag) {
			spinFlag = spin;
			scene.sendSpin(slot, spin, 0f);
		}

		// 滑空はジャンプを使い切ってから、押している間
		bool jumpsUsed = secondJumped && (!isTripleJumpable || thirdJumped);
		bool glide = play && glideDuration > 0f && !isGrounded && jumpsUsed && glideTime < glideDuration &&
			(glideFlag ? !touch.isNon : touch.isBegin);
		if (glide != glideFlag) {
			glideFlag = glide;
			scene.sendGlide(slot, glide, 0f);
		}
	}

	/// <summary>
	/// Gliding falls slowly, for at most the glide duration until the runner lands.
	/// </summary>
	void UpdateGlide()
	{
		var body = GetComponent<Rigidbody2D>();
		if (glideFlag && !isDashMode) {
			if (body.gravityScale != 0.5f) {
				Vector2 velocity = body.velocity;
				velocity.y = Mathf.Min(velocity.y, 0f);
				body.velocity = velocity;
				body.gravityScale = 0.5f;
			}
			glideTime += Time.deltaTime;
		} else if (!isDashMode) {
			body.gravityScale = defaultGravityScale;
		}
		effect.SetHoldOn(glideFlag);
		if (isGrounded) {
			glideTime = 0f;
		}
	}

	void FixedUpdate()
	{
		if (!innerStarted) return;

		var body = GetComponent<Rigidbody2D>();
		if (IsDead()) {
			deadTime -= Time.fixedDeltaTime;
			if (deadTime <= 0f) {
				Revive();
			}
			return;
		}

		if (startDashTime > 0f) {
			StartDashMode(startDashTime);
			startDashTime = 0f;
		}
		UpdateModes();

		Vector2 velocity = body.velocity;
		velocity.x = velocityX * (1f + speedLevel * speedRate);
		if (isDashMode) {
			velocity.x *= dashSpeedRate;
			velocity.y = 0f;
			body.velocity = velocity;
			return;
		}
		if (bananaTime > 0f) {
			velocity.x *= bananaSpeedRate;
		}

		if (springTrigger) {
			springTrigger = false;
			velocity.y = springForce;
			firstJumped = true;
			secondJumped = thirdJumped = jumpTrigger = hopTrigger = false;
			AudioPlayer.PlaySE("Spring");
		}
		if (hopTrigger) {
			hopTrigger = false;
			velocity.y = hopForce;
			firstJumped = true;
			secondJumped = thirdJumped = jumpTrigger = false;
			AudioPlayer.PlaySE("Stamp");
		}
		if (jumpTrigger) {
			jumpTrigger = false;
			velocity.y = Jump();
		}
		body.velocity = velocity;
	}

	/// <summary>
	/// The next jump of the three; the own runner counts it for the mission and tells the others.
	/// Returns the new vertical speed.
	/// </summary>
	float Jump()
	{
		float force;
		string counted;
		if (!firstJumped) {
			force = firstJumpForce;
			firstJumped = true;
			counted = "Jump";
			effect.GenerateFirstJump();
			AudioPlayer.PlaySE("Jump");
		} else if (!secondJumped) {
			force = secondJumpForce;
			secondJumped = true;
			counted = "DoubleJump";
			effect.GenerateSecondJump();
			AudioPlayer.PlaySE("DoubleJump");
		} else if (isTripleJumpable && !thirdJumped) {
			force = thirdJumpForce;
			thirdJumped = true;
			counted = "TripleJump";
			effect.GenerateSecondJump();
			AudioPlayer.PlaySE("DoubleJump");
		} else {
			return GetComponent<Rigidbody2D>().velocity.y;
		}
		if (isMyPlayer) {
			scene.CountUpObject(counted);
			scene.sendJump(slot, transform.position);
		}
		return force;
	}

	/// <summary>
	/// Counts the mode times down and ends the modes that run out.
	/// </summary>
	void UpdateModes()
	{
		float dt = Time.fixedDeltaTime;
		if (dashTime > 0f && (dashTime -= dt) <= 0f) {
			EndDashMode();
		}
		if (ladderTime > 0f) {
			ladderElapsed += dt;
			ladderTime -= dt;
		}
		if (unrivalTime > 0f && (unrivalTime -= dt) <= 0f) {
			effect.SetUnrival(false);
		}
		if (bananaTime > 0f && (bananaTime -= dt) <= 0f) {
			effect.SetBanana(false);
		}
		invincibleTime -= dt;
	}

	void UpdateAnimation()
	{
		string next = "@run";
		if (isDashMode) {
			next = "@dash";
		} else if (spinFlag) {
			next = "@spin";
		} else if (glideFlag) {
			next = "@holdOn";
		} else if (!isGrounded) {
			next = secondJumped ? "@doubleJump" : isFalling ? "@fall" : "@jump";
		}
		PlayAnimation(next);
	}

	void PlayAnimation(string name)
	{
		if (playingAnimationName == name) return;
		playingAnimationName = name;
		animator.Play(gameObject.name + name);
	}

	public bool IsDead()
	{
		return deadTime > 0f;
	}

	/// <summary>
	/// Only the own runner is hurt. A barrier takes the hit, and dash, fire (unrival) and the short
	/// invincibility after a hit or a revival let it pass.
	/// </summary>
	public void Damage()
	{
		if (!isMyPlayer || IsDead() || isDashMode || isUnrivalMode || invincibleTime > 0f) return;

		AudioPlayer.PlaySE("Damage");
		if (barrierHP > 0) {
			barrierHP--;
			effect.SetBarrier(barrierHP > 0);
			invincibleTime = 2f;
			return;
		}
		Kill();
	}

	/// <summary>
	/// The own runner falls for deadDuration and tells the others where.
	/// </summary>
	public void Kill()
	{
		if (!isMyPlayer || IsDead()) return;

		AudioUtil.PlayVoice("say_dead");
		StartDeadMode(deadDuration, transform.position);
		scene.sendDead(slot, transform.position);
	}

	/// <summary>
	/// The runner lies at position for duration, then comes back from above at the same x.
	/// </summary>
	public void StartDeadMode(float duration, Vector3 position)
	{
		deadTime = duration;
		deadPosition = position;
		transform.position = position;
		dashTime = ladderTime = bananaTime = 0f;
		glideFlag = spinFlag = false;
		var body = GetComponent<Rigidbody2D>();
		body.velocity = Vector2.zero;
		body.gravityScale = 0f;
		effect.SetRun(false);
		effect.SetSpin(false);
		effect.SetRocket(false);
		effect.SetHoldOn(false);
		PlayAnimation("@dead");
	}

	void Revive()
	{
		deadTime = 0f;
		transform.position = new Vector3(deadPosition.x, reviveHeight, deadPosition.z);
		GetComponent<Rigidbody2D>().gravityScale = defaultGravityScale;
		firstJumped = true;
		invincibleTime = 2f;
	}

	public void ForceJump()
	{
		jumpTrigger = true;
	}

	public void Hop(float hoppingForce)
	{
		if (isDashMode || IsDead() || hopTrigger) return;
		hopForce = hoppingForce;
		hopTrigger = true;
	}

	public void Spring(float springForce)
	{
		if (isDashMode || IsDead() || springTrigger) return;
		this.springForce = springForce;
		springTrigger = true;
	}

	/// <summary>
	/// Whether the cloud floor carries this runner (true above the cloud, false below it).
	/// </summary>
	public void SetCloudConfrict(bool flg)
	{
		Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PlayerCloud"), !flg);
	}

	/// <summary>
	/// 速度レベルを変える (-9 to 9, 0 is the course speed)
	/// </summary>
	public void ChangeSpeed(int level)
	{
		speedLevel = Mathf.Clamp(level, -SpeedLevelMax, SpeedLevelMax);
	}

	/// <summary>
	/// The runner slips on a banana and runs slowly for a while; the own runner tells the others.
	/// </summary>
	public void BananaDamage()
	{
		if (IsDead() || isDashMode || isUnrivalMode) return;
		bananaTime = bananaDuration;
		effect.SetBanana(true);
		if (isMyPlayer) {
			AudioPlayer.PlaySE("Damage");
			scene.sendBananaDamage(slot);
		}
	}

	/// <summary>
	/// Fire mode: the runner cannot be hurt or slowed down for duration.
	/// </summary>
	public void StartUnrivalMode(float duration)
	{
		unrivalTime = duration;
		effect.SetUnrival(true);
	}

	/// <summary>
	/// The rocket starts on the next physics step.
	/// </summary>
	public void SetStartDashTime(float time)
	{
		startDashTime = time;
	}

	void StartDashMode(float time)
	{
		if (!isDashMode) {
			GetComponent<Rigidbody2D>().gravityScale = 0f;
			effect.SetRocket(true);
			AudioPlayer.PlaySE("Rocket");
		}
		dashTime += time;
	}

	void EndDashMode()
	{
		dashTime = 0f;
		GetComponent<Rigidbody2D>().gravityScale = defaultGravityScale;
		effect.SetRocket(false);
		firstJumped = true;
		secondJumped = thirdJumped = false;
		invincibleTime = 2f;
	}

	public void StartLadderMode(float duration)
	{
		if (!isLadderMode) {
			ladderElapsed = 0f;
		}
		ladderTime += duration;
	}

	/// <summary>
	/// How long the current ladder has been out.
	/// </summary>
	public float GetLadderTime()
	{
		return ladderElapsed;
	}

	public void AddBarrier(int barrier)
	{
		barrierHP += barrier;
		effect.SetBarrier(true);
	}
}
