/*
 * Controls the running player: Update reads touch input, checks the ground with linecasts, sets
 * the jump, hop and spring trigger flags and picks an animation; FixedUpdate consumes those flags
 * to write the Rigidbody2D velocity, ticks the timed modes and records ring-buffer logs that
 * shadow followers read. Setup is deferred: Update keeps calling InnerAwake until the scene,
 * camera and touch references exist and the scene reports initialized, then calls InnerStart once,
 * and only after that does gameplay run. Skill values and per-enemy resistances are read from
 * RunParameter at start and can later be narrowed by the SetAdult… methods.
 */
using UnityEngine;
using System.Collections.Generic;

using static Ferromagnetism;

public class PlayerController : MonoBehaviourExtends
{
    /// <summary>
    /// When true, InputJump, InputSpin and InputGlide all return false, so no jump, spin or glide
    /// starts from touch; jumps queued through ForceJump, Hop or Spring still take effect.
    /// </summary>
    public bool disableInput { get; set; }

    /// <summary>
    /// Set in InnerStart from RunParameter.glideDuration &gt; 0 and cleared by SetAdultGlidingOff;
    /// InputGlide and the glide-timer refill in Update both check it.
    /// </summary>
    public bool isGlidable;
    /// <summary>
    /// Recomputed each Update only while the player is not dashing and not rising; in every other
    /// frame it is first reset to false and stays false.
    /// </summary>
    public bool isGrounded { get; private set; }
    /// <summary>
    /// True while airborne with vertical velocity &lt;= 0; it is cleared on landing and whenever a
    /// jump, hop or spring is queued.
    /// </summary>
    public bool isFalling { get; private set; }
    /// <summary>
    /// Mirrors InputSpin each frame; releasing it while grounded queues a jump, and with the
    /// Resist_Spin effect it makes GetEnemyInvincible return true.
    /// </summary>
    public bool isSpinning { get; private set; }
    public bool isInvincibleMode;
    public bool isLadderMode;
    public bool isBarrierMode;
    public bool isMagnetMode;
    public bool isDashMode;
    public bool isGiganticMode;
    public bool isLastSpurtMode;
    public bool isShadowMode;
    private bool isFireMode;
    /// <summary>
    /// Seconds a touch must be held before it counts as a spin in InputSpin; shorter touches only
    /// register as jumps at touch begin.
    /// </summary>
    public float tapInterval = 0.5f;
    /// <summary>
    /// InnerAwake overwrites these three jump forces with the private default values, so inspector
    /// edits to them do not survive into play; each is written straight into velocity.y when its
    /// jump fires.
    /// </summary>
    public float firstJumpForce = 27.5f;
    public float secondJumpForce = 23.8f;
    public float thirdJumpForce = 23.8f;
    /// <summary>
    /// Used as the first-jump force when a jump follows a spin and the LongPress_Jump skill is on,
    /// and copied into firstJumpForce when SingleJumpUp is enabled.
    /// </summary>
    public float firstJumpPowerForce = 33.5f; //ジャンプ強化用

    /// <summary>
    /// Target offset of the player from the camera while dashing: the camera is kept at player.x −
    /// (−13.5), i.e. 13.5 units to the right of the player, and the player is held 3 units above
    /// the camera's y.
    /// </summary>
    public Vector2 dashRelativePosition = new Vector2(-13.5f, 3f);

    // MEMO:InitializeV7でstandby都合によりAwake関数が呼ばれないバグがあることが確認できたので対応
    private bool innerAwaked = false;
    /// <summary>
    /// Both flags are set once and never cleared; FixedUpdate does nothing until both are true.
    /// </summary>
    private bool innerStarted = false;

    /// <summary>
    /// Horizontal speed actually applied each physics step; it differs from innerBaseVelocityX only
    /// while dashing, when UpdateDashMode scales the base.
    /// </summary>
    private float innerVelocityX;
    private float innerBaseVelocityX;

    /// <summary>
    /// Writes always update the base speed but leave the applied speed untouched during a dash;
    /// UpdateDashMode then derives the applied speed from the new base, and EndDashMode copies the
    /// base back. Example: setting 10 mid-dash at rate 1 gives an applied speed of 10 × (1 + 3) =
    /// 40 on the next step.
    /// </summary>
    public float velocityX
    {
        get { return innerVelocityX; }
        set
        {
            innerBaseVelocityX = value;
            if (!isDashMode) {
                innerVelocityX = value;
            }
        }
    }

    /// <summary>
    /// Reads return the undashed base speed; writes go through velocityX, so both properties behave
    /// the same when set.
    /// </summary>
    public float baseVelocityX
    {
        get { return innerBaseVelocityX; }
        set { velocityX = value; }
    }

    public PlayerEffectController effect { get; private set; }
    public Transform headCheck { get; private set; }
    public Transform groundCheck { get; private set; }
    /// <summary>
    /// Assigned in InnerAwake from the CameraController; the dash code moves this transform
    /// directly, and Kill measures death position against it.
    /// </summary>
    public Transform cameraTransform { get; private set; }

    // インスペクタからの設定ができないようにprivateにした
    private float hopForce;
    /// <summary>
    /// Upward velocities handed in by Hop and Spring and applied in the next FixedUpdate.
    /// </summary>
    private float springForce;

    /// <summary>
    /// The three trigger flags are set in Update or by ForceJump, Hop and Spring, read in
    /// UpdateAnimation, and consumed and cleared in FixedUpdate, which writes the matching vertical
    /// velocity.
    /// </summary>
    private bool hopTrigger;
    private bool jumpTrigger;
    private bool springTrigger;
    private int addJumpScore;       // 1ジャンプするごとに獲得するスコアへ加算する値,最小0
    private int addDoubleJumpScore; // 1ダブルジャンプするごとに獲得するスコアへ加算する値,最小0
    /// <summary>
    /// Animation name that followers should show; it is logged each physics step into animationLog
    /// and is set separately from the player's own animation in UpdateAnimation and the fire-mode
    /// methods.
    /// </summary>
    private string supporterAnimationName = "@run";

    private RunSceneController scene;
    private CameraController runCamera;
    private TouchController touch;
    public SkillController skillController = null;
    /// <summary>
    /// Maps each "@…" key to "&lt;gameObject name&gt;@…" so animator state names are not rebuilt
    /// each frame; it is filled in Start and indexed directly, so using a key not added there
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> animationNameCache = new Dictionary<string, string>();

    /// <summary>
    /// Duration timer shared by the timed modes: elapsed grows only when Update is called, isActive
    /// holds while elapsed &lt; duration, and a duration of zero means idle. Mode timers are ticked
    /// from FixedUpdate, so Time.deltaTime there is the fixed step; glideTimer is ticked from
    /// Update.
    /// </summary>
    private class ActiveTimer
    {
        public float elapsed { get; private set; }


        public float duration { get; private set; }


        /// <summary>
        /// False when idle, because both values are zero.
        /// </summary>
        public bool isActive { get { return elapsed < duration; } }


        /// <summary>
        /// True during the first waitTime seconds, while a delayed start is still pending.
        /// </summary>
        public bool isWait { get { return elapsed < waitTime; } }


        public float waitTime { get; private set; }


        /// <summary>
        /// Returns the timer to idle so the next TimeExtension can set a fresh wait.
        /// </summary>
        public void Initialize()
        {
            elapsed = 0f;
            duration = 0f;
            waitTime = 0f;
        }
		
        
		/// <summary>
		/// time分継続するスキルをwait分遅れて追加する
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="wait">Wait.</param>
		public void TimeExtension(float time, float wait = 0f)
		{
			// The wait is only added when the timer is idle; a running timer only gains time.
			// Example: idle, TimeExtension(5, 2) gives duration 7 and waitTime 2; a later
			// TimeExtension(3, 1) gives duration 10 with waitTime still 2.
			if (duration == 0f) {
				// 遅延時間がある場合は遅延時間も加算する
				duration += wait;
				waitTime = wait;
			}
			duration += time;
		}


        /// <summary>
        /// Once elapsed has reached duration, the next call resets the timer to idle instead of
        /// advancing it; the mode update methods test isActive before calling this, so they see the
        /// expiry first.
        /// </summary>
        public void Update()
        {
            if (elapsed < duration) {
                elapsed += Time.deltaTime;
            } else {
                elapsed = 0f;
                duration = 0f;
                waitTime = 0f;
            }
        }
    }


    // 【WARNING】 配置を変更したら、下記のファイルも同時に修正が必要
    //   Skript/MyScript/ShadowMenberの [playerPositionLogNamber と positionLog.Length を合わせる]
    //   Skript/MyScript/ShadowMenberの [playerGroundCheckLogNamber と groundCheckLog.Length を合わせる]
    // positin logging
    public Vector3[] positionLog { get; private set; }

    // グラウンドチェックのログ用
    public Vector3[] groundCheckLog { get; private set; }

    /// <summary>
    /// Index of the newest entry in the four ring buffers; UpdatePlayerLog advances it modulo their
    /// length of 32.
    /// </summary>
    public int logFrameCount { get; private set; }

    // アニメーション用
    public string[] animationLog { get; private set; }

    //ゴーストのアニメーション用
    public string[] animationLogForShadow { get; private set; }
    public string playingAnimationName = "@run";

    /// <summary>
    /// Replaced in Awake by the Rigidbody2D's own gravity scale, which is restored after dashing,
    /// gliding and at InnerStart.
    /// </summary>
    private float defaultGravityScale = 7.0f;
    /// <summary>
    /// Values that InnerAwake copies into the public jump forces; SetAdultSkillValueOff also
    /// restores firstJumpForce from here.
    /// </summary>
    private float defaultFirstJumpForce = 27.5f;
    private float defaultSecondJumpForce = 23.8f;
    private float defaultThirdJumpForce = 23.8f;

    /// <summary>
    /// One timer per timed mode; fire mode has none and barrier mode is counted in hit points
    /// instead.
    /// </summary>
    private ActiveTimer glideTimer = new ActiveTimer();
    private ActiveTimer invincibleModeTimer = new ActiveTimer();
    private ActiveTimer ladderModeTimer = new ActiveTimer();
    private ActiveTimer magnetModeTimer = new ActiveTimer();
    private ActiveTimer dashModeTimer = new ActiveTimer();
    private ActiveTimer gigantModeTimer = new ActiveTimer();
    private ActiveTimer shadowModeTimer = new ActiveTimer();
    /// <summary>
    /// Damage spends adultBarrierHP first and only then barrierHP; UpdateBarrierMode ends the
    /// barrier once both are at or below zero.
    /// </summary>
    private int barrierHP;
    private int adultBarrierHP = 0;
    /// <summary>
    /// Set from RunParameter.tripleJump in InnerStart; when true, a third jump is allowed and
    /// gliding waits for the third jump instead of the second.
    /// </summary>
    private bool isTripleJumpable = false;

    /// <summary>
    /// Holds one entry per RunSetting.Enemy value, added in Awake, so lookups by enemy find a key;
    /// Awake uses Add, so it can run only once without throwing.
    /// </summary>
    private Dictionary<RunSetting.Enemy, bool> enemyInvincible = new Dictionary<RunSetting.Enemy, bool>();
    /// <summary>
    /// Effect type to the enemies or sweets it covers; filled in SetEffectDictionarys and indexed
    /// directly by SetEnemyInvincibleOFF and DisableSweetsMangetType, so an unlisted effect type
    /// throws KeyNotFoundException there.
    /// </summary>
    private Dictionary<EffectBase.Type, List<RunSetting.Enemy>> enemyEffectType = new Dictionary<EffectBase.Type, List<RunSetting.Enemy>>();
    private Dictionary<EffectBase.Type, List<SweetsType>> sweetEffectType = new Dictionary<EffectBase.Type, List<SweetsType>>();

    /// <summary>
    /// Captured in InnerAwake; EndGiganticMode snaps the scale back to it and the shrink phase
    /// interpolates toward it.
    /// </summary>
    private Vector3 defaultLocalScale = Vector3.zero;
    /// <summary>
    /// Box collider size saved on first entry into gigantic mode and restored when it ends; only x
    /// and y are used when it is assigned back.
    /// </summary>
    private Vector3 defaultBoxCollider = Vector2.zero;

    /// <summary>
    /// Scale reached during gigantic mode.
    /// </summary>
    private Vector3 endScale = new Vector3(2.5f, 2.5f, 1);

	// first rocket
	public float firstRocketTimeRate = 1.0f;

    /// <summary>
    /// Player's x offset from the camera and absolute y at dash start; UpdateDashMode interpolates
    /// from these toward dashRelativePosition over the first second.
    /// </summary>
    private float dashAdjustX;
    private float dashAdjustY;

    private bool isDead;
    /// <summary>
    /// The three jump flags form a ladder: a tap fires the first unused jump. firstJumped is also
    /// set when the player starts falling without jumping, so walking off an edge makes the next
    /// tap a double jump.
    /// </summary>
    private bool firstJumped;
    private bool secondJumped;
    private bool thirdJumped;

    private bool isGliding;
    /// <summary>
    /// Set while spinning and cleared by the first jump, so the power jump applies only to the jump
    /// that follows a spin.
    /// </summary>
    private bool before_spinning;
    /// <summary>
    /// Whether LongPress_Jump is enabled; together with before_spinning it selects
    /// firstJumpPowerForce.
    /// </summary>
    private bool jumpUpSkillHave;

    /// <summary>
    /// Pending durations set through the SetStart…Time methods; Update starts each mode only once
    /// the camera's rigidbody moves right, then zeros the value so it runs once.
    /// </summary>
    private float startDashTime = 0f;
    private float endDashTime = 0f;
    private float startGigantTime = 0f;
    private float startLadderTime = 0f;
    private float startShadowTime = 0f;

    /// <summary>
    /// Bit mask of the Ground and PlayerCloud layers, built in InnerAwake and used by the landing
    /// linecasts.
    /// </summary>
    private int groundCheckLayer;
    /// <summary>
    /// Bit flags of the sweets kinds the magnet attracts, combined with | and &amp; in the sweets
    /// methods.
    /// </summary>
    private SweetsType enabledSweets = SweetsType.None;

    /// <summary>
    /// isLastSpurt marks that a last-spurt revive is still available; Kill sets isKilled when it
    /// spends it, and EndDashMode clears isLastSpurt once that dash ends.
    /// </summary>
    private bool isLastSpurt = false;
    private bool isKilled = false;

    // ギガンティック用
    private float giantStartRate = 0;
    /// <summary>
    /// Interpolation progress for growing and shrinking; each grows by twice the step time, so a
    /// transition takes about half a second of steps.
    /// </summary>
    private float giantEndRate = 0;

    /// <summary>
    /// Vertical distance from the object centre down to the ground-check point, measured in
    /// InnerAwake.
    /// </summary>
    public float defaultDiffPos = 0f;           // 地面判定位置と、オブジェクトセンター座標との差分
    Vector3 startGigantLocalScale = Vector3.zero;

    public List<GameObject> shadowMenberList = new List<GameObject>();
    /// <summary>
    /// Number of shadow followers taken from the pool in InnerAwake.
    /// </summary>
    private int shadowCount = 4;
    private ShadowController shadowController;

    /// <summary>
    /// Key chosen by the latest UpdateAnimation, or empty when nothing new was chosen;
    /// UpdatePlayerLog also records it into animationLogForShadow.
    /// </summary>
    string nextAnimationName = string.Empty;

    /// <summary>
    /// Mileage set from outside via SetDeadMileage; SetAdultSkillValueOff subtracts it when
    /// recounting distance skills.
    /// </summary>
    private float deadMileage;


    /// <summary>
    /// Caches child references and builds the logs; scene-dependent setup waits for InnerAwake.
    /// </summary>
    void Awake()
    {
        effect = transform.Find("PlayerEffectController").GetComponent<PlayerEffectController>();

        defaultGravityScale = GetComponent<Rigidbody2D>().gravityScale;
        // Gravity stays at zero until InnerStart restores it, so the player does not fall while
        // setup is still waiting for the scene.
        GetComponent<Rigidbody2D>().gravityScale = 0;

        // All four buffers must share one length, because UpdatePlayerLog writes them with the
        // same index; the warning above ties this length to the follower code.
        positionLog = new Vector3[32];
        groundCheckLog = new Vector3[32];
        animationLog = new string[32];
        animationLogForShadow = new string[32];
        logFrameCount = 0;
        // Every slot starts at the spawn position so followers reading old entries do not jump to
        // the world origin.
        for (int frame = positionLog.Length - 1; frame >= 0; --frame) {
            positionLog[frame] = transform.position;
        }
        for (int frame = animationLog.Length - 1; frame >= 0; --frame) {
            animationLog[frame] = "@run";
        }
        for (int frame = animationLog.Length - 1; frame >= 0; --frame) {
            animationLogForShadow[frame] = "@run";
        }
        groundCheck = transform.Find("GroundCheck");
        headCheck = transform.Find("HeadCheck");

        for (int frame = groundCheckLog.Length - 1; frame >= 0; --frame) {
            groundCheckLog[frame] = transform.position;
        }

        // Starts every enemy as not resisted; SetEffectDictionarys later fills in the real values.
        foreach (RunSetting.Enemy e in System.Enum.GetValues(typeof(RunSetting.Enemy))) {
            enemyInvincible.Add(e, false);
        }
    }


    /// <summary>
    /// Runs once after Awake; UpdateAnimation and the mode methods rely on these cache entries
    /// existing.
    /// </summary>
    void Start()
    {
        // NOTE: アニメーション再生時のオーバーヘッドをへらすため唯一のインスタンスの場合キャッシュが可能
        var name = gameObject.name;
        // For example, an object named "Player" maps "@run" to "Player@run".
        animationNameCache["@run"] = $"{name}@run";
        animationNameCache["@fever"] = $"{name}@fever";
        animationNameCache["@hurry"] = $"{name}@hurry";
        animationNameCache["@dash"] = $"{name}@dash";
        animationNameCache["@jump"] = $"{name}@jump";
        animationNameCache["@hop"] = $"{name}@hop";
        animationNameCache["@fall"] = $"{name}@fall";
        animationNameCache["@doubleJump"] = $"{name}@doubleJump";
        animationNameCache["@rolling"] = $"{name}@rolling";
        animationNameCache["@holdOn"] = $"{name}@holdOn";
        animationNameCache["@spin"] = $"{name}@spin";
        animationNameCache["@dead"] = $"{name}@dead";
        animationNameCache["@invincible"] = $"{name}@invincible";
        animationNameCache["@otherPlayer"] = $"{name}@otherPlayer";
    }


    /// <summary>
    /// Called from Update each frame until it completes; any missing reference or an uninitialized
    /// scene returns early and it is retried on the next frame, leaving innerAwaked false.
    /// </summary>
    void InnerAwake()
    {
        scene = RefCache.Get<RunSceneController>("RunSceneController");
        runCamera = RefCache.Get<CameraController>("CameraController");
        touch = RefCache.Get<TouchController>("TouchController");

        if (animator == null) return;
        if (!scene) return;
        if (!runCamera) return;
        if (!touch) return;

        if (!scene.initialized) {
            return;
        }

        // Rebinds the animator before any state is played.
        animator.Rebind();
        skillController = new SkillController();

        cameraTransform = runCamera.transform;

        // ORs one bit per layer index, so the landing linecasts hit either Ground or PlayerCloud
        // colliders.
        groundCheckLayer = 1 << (LayerMask.NameToLayer("Ground")) | 1 << (LayerMask.NameToLayer("PlayerCloud"));

        // Layer collision ignoring is a global Physics2D setting, and Kill and the dash methods
        // turn it on; these calls turn it off again for this player's layer.
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PlayerCloud"), false);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Ground"), false);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Default"), false);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Enemy"), false);

        // Replaces any inspector jump forces with the defaults before PlayerGiveSkills may raise
        // firstJumpForce.
        firstJumpForce = defaultFirstJumpForce;
        secondJumpForce = defaultSecondJumpForce;
        thirdJumpForce = defaultThirdJumpForce;

        defaultDiffPos = transform.position.y - groundCheck.position.y;
        defaultLocalScale = transform.localScale;

        // Shadow
        var shadow = (GameObject)Instantiate(gameObject);
        // The clone made above becomes a follower template: this controller is removed, a
        // ShadowRunController is added, and both colliders and the layer are marked Shadow. The
        // pool then hands out shadowCount instances, which start inactive, and the template itself
        // is destroyed.
        Destroy(shadow.GetComponent<PlayerController>());
        shadow.AddComponent<ShadowRunController>();
        shadow.GetComponent<BoxCollider2D>().tag = "Shadow";
        shadow.GetComponent<CircleCollider2D>().tag = "Shadow";
        shadow.layer = LayerMask.NameToLayer("Shadow");

        var pool = PoolContainer.GetPool(shadow);
        for (int i = 0; i < shadowCount; i++) {
            shadowMenberList.Add(pool.AllocateInstance());
        }
        for (int i = 0; i < shadowCount; i++) {
            shadowMenberList[i].SetActive(false);
        }

        // Added disabled; StartShadowMode enables it and it receives the same list of pooled
        // followers.
        shadowController = gameObject.AddComponent<ShadowController>();
        shadowController.enabled = false;
        shadowController.shadowMenberList = shadowMenberList;
        Destroy(shadow);

        innerAwaked = true;
    }


    /// <summary>
    /// Runs once after InnerAwake has succeeded; PlayerGiveSkills uses the skillController created
    /// there, so this order is required.
    /// </summary>
    void InnerStart()
    {
        GetComponent<Rigidbody2D>().gravityScale = defaultGravityScale;

		RunParameter param = RunParameter.instance;
		// Gliding is allowed only when the configured glide duration is positive;
		// SetAdultGlidingOff can clear it later.
		isGlidable = (param.glideDuration > 0f);	// なんか色々おかしかった気がするので変えた
		isTripleJumpable = param.tripleJump;

        PlayerGiveSkills();
        SetEffectDictionarys();

        innerStarted = true;
    }


    /// <summary>
    /// Order within a frame: finish setup, skip while paused, handle the post-last-spurt fall,
    /// apply edge kills and pending mode starts, then stop early when dead or dashing; otherwise
    /// detect ground, read input, handle glide and spin, and choose the animation.
    /// </summary>
    void Update()
    {
        // Returning here keeps each setup step in its own frame, so InnerStart runs at the
        // earliest on the frame after InnerAwake completes.
        if (!innerAwaked) {
            InnerAwake();
            return;
        }
        if (!innerStarted) {
            InnerStart();
            return;
        }
        // A time scale of zero means paused; no input or state changes happen.
        if (Time.timeScale == 0f) {
            return;
        }

        // Reached after a last-spurt dash has ended: the player falls through ground, cloud,
        // default and enemy layers and is killed for real once 20 units below the camera, because
        // isLastSpurt is now false.
        if (!isLastSpurt && isKilled) {
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PlayerCloud"), true);
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Ground"), true);
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Default"), true);
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Enemy"), true);

            if (runCamera.transform.position.y - transform.position.y > 20f) {
                Kill();
            }
            return;
        }

        // 壁
        if (transform.position.x > 0) {
            // These edge kills apply only once the player is at x > 0: 20 units below the camera
            // or 24 units left of it.
            if (runCamera.transform.position.y - transform.position.y > 20f) {
                Kill();
            }

            if (runCamera.transform.position.x - transform.position.x > 24f) {
                Kill();
            }
        }

        // MoveController による velocity 変更を検出
        if (startDashTime > 0f && cameraTransform.GetComponent<Rigidbody2D>().velocity.x > 0f) {
            // Pending dash, ladder, gigantic and shadow starts wait until the camera body is
            // moving right, then fire once.
            StartDashMode(startDashTime);
            startDashTime = 0f;
        }
        if (startLadderTime > 0f && cameraTransform.GetComponent<Rigidbody2D>().velocity.x > 0f) {
            StartLadderMode(startLadderTime);
            startLadderTime = 0f;
        }
        if (startGigantTime > 0f && cameraTransform.GetComponent<Rigidbody2D>().velocity.x > 0f) {
            StartGiganticMode(startGigantTime);
            startGigantTime = 0f;
        }
        if (startShadowTime > 0f && cameraTransform.GetComponent<Rigidbody2D>().velocity.x > 0f) {
            StartShadowMode(startShadowTime);
            startShadowTime = 0f;
        }

        //----------------------------------------------
        // 以降はリザルト時-アニメーション更新不可

        if (isDead) {
            // While dead, all running effects are turned off, and the death animation starts once
            // with an up-and-back velocity of (−8, 25); returning here skips input and
            // UpdateAnimation.
            effect.SetRun(false);
            effect.SetRolling(false);
            effect.SetRocket(false);
            effect.SetSpin(false);

            var prevState = animator.GetCurrentAnimatorStateInfo(0);
            if (!prevState.IsName(animationNameCache["@dead"])) {
                animator.Play(animationNameCache["@dead"]);
                playingAnimationName = "@dead";
                GetComponent<Rigidbody2D>().velocity = new Vector2(-8.0f, 25.0f);
            }
            return;
        }

        // ダッシュ中はアニメーションを変更できない仕様
        if (isDashMode) {
            // The rocket effect is switched on only after the animator has actually entered the
            // dash state, which follows the one-second crossfade.
            effect.SetRun(false);
            effect.SetSpin(false);
            effect.SetRolling(false);
            if (!effect.isActiveRocket) {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(animationNameCache["@dash"])) {
                    effect.SetRocket(true);
                }
            }
            return;
        }

        // 地面との接触判定
        isGrounded = false;
        // Ground is tested only while not rising, using three parallel downward linecasts.
        // Starting points are the player position shifted by (−0.5, −1.5) and the ground-check
        // point shifted by −0.5 in x; each pass moves both 0.5 right, giving columns at −0.5, 0
        // and +0.5.
        if (GetComponent<Rigidbody2D>().velocity.y <= 0) {
            var p1 = transform.position;
            var p2 = groundCheck.position;
            p1.x = p1.x - 0.5f;
            p1.y = p1.y - 1.5f;
            p2.x = p2.x - 0.5f;
            const int CheckNum = 3;         // 三本で判定
            for (int i = 0; i < CheckNum; i++) {
                isGrounded |= Physics2D.Linecast(p1, p2, groundCheckLayer);

                p1.x = p1.x + 0.5f;
                p2.x = p2.x + 0.5f;
            }

            // 着地時直前の状態が何かしらになっているなら着地SEを鳴らす
            if (isGrounded) {
                // The landing sound plays only on the frame the player arrives from a jump or a
                // fall, not on every grounded frame.
                if (firstJumped || secondJumped || thirdJumped || isFalling) {

                    if (isGiganticMode) {
                        AudioPlayer.PlaySE("GiganticLanding");
                    } else {
                        AudioPlayer.PlaySE("Grounded");
                    }
                }
            }

            // Landing re-arms the whole jump ladder.
            if (isGrounded) {
                firstJumped = false;
                secondJumped = false;
                thirdJumped = false;
                isFalling = false;
            }
        }
        if (!isGrounded) {
            // Falling becomes true when airborne with zero or downward vertical velocity, so the
            // peak of a jump already counts as falling.
            isFalling = GetComponent<Rigidbody2D>().velocity.y <= 0;
        }
        if (isFalling && !firstJumped) {
            // Falling without a jump counts as the first jump, so the next tap gives a double
            // jump.
            firstJumped = true;
        }

        //----------------------------------------------
        // キー入力処理

        if (springTrigger || hopTrigger) {
            // A pending hop or spring overrides the tap: no jump is queued this frame.
            isGrounded = false;
            isFalling = false;
        } else {
            if (InputJump())        // ジャンプ
            {
                // Queues whichever jump comes next on the ladder; FixedUpdate decides the force
                // and sets the flag. With triple jump off, taps after the double jump are ignored
                // until landing.
                if (!firstJumped) {
                    jumpTrigger = true;
                    secondJumped = false;
                    thirdJumped = false;
                    isGrounded = false;
                    isFalling = false;
                } else if (!secondJumped) {
                    jumpTrigger = true;
                    isGrounded = false;
                    isFalling = false;
                } else if (isTripleJumpable) {
                    // ダブルジャンプの後に実行される
                    if (!thirdJumped) {
                        jumpTrigger = true;
                        isGrounded = false;
                        isFalling = false;
                    }
                }
            }
        }

        // グライディング（基本のみ）
        if (isGlidable && !secondJumped && !glideTimer.isActive && !isTripleJumpable) {
            // While the last jump before gliding is still unused, an idle glide timer is re-armed
            // to the full duration, so each airborne sequence starts with a full glide; once
            // gliding has consumed part of it, the active timer is left alone.
            var param = RunParameter.instance;
            glideTimer.TimeExtension(param.glideDuration);
        }
        if (isGlidable && !thirdJumped && !glideTimer.isActive && isTripleJumpable) {
            var param = RunParameter.instance;
            glideTimer.TimeExtension(param.glideDuration);
        }

        // Glide time counts only while gliding, because glideTimer.Update runs only in this
        // branch. On entry a rising player has vertical velocity zeroed and gravity drops to 0.5;
        // when the timer expires it resets itself, isActive turns false and the next frame ends
        // the glide.
        if (InputGlide() && glideTimer.isActive) {
            if (isGliding) {
                glideTimer.Update();
            } else {
                 if (!isFalling) {
                    Vector2 firstJumpVelocity = GetComponent<Rigidbody2D>().velocity;
                    firstJumpVelocity.y = 0;
                    GetComponent<Rigidbody2D>().velocity = firstJumpVelocity;
                }
                GetComponent<Rigidbody2D>().gravityScale = 0.5f;
                isGliding = true;
				
				// The glide is counted only when mileage is positive and the player is moving
				// right.
				if(scene.mileage > 0.0f)	// モンスターに当たった直後はジャンプ!だけカウント
				{
                if (GetComponent<Rigidbody2D>().velocity.x > 0f) scene.CountUpObject("Glide");
				}
            }
        } else if (isGliding) {
            // Releasing the touch or running out of glide time restores normal gravity and empties
            // the timer; it can be re-armed by the refill above on a later frame.
            glideTimer.Initialize();
            GetComponent<Rigidbody2D>().gravityScale = defaultGravityScale;
            isGliding = false;
        }

        // スピン
        // 新しくスピン仕様が変わった　仕様は下
        // ・スピンは接地中に発動する
        // ・スピン中に離れるとジャンプする
        // ・ジャンプしてない時の地面についた瞬間からスピンしてもジャンプしない
        var spinInput = InputSpin();
        // Releasing a spin while grounded queues a first jump, unless a hop is pending;
        // FixedUpdate turns it into a power jump when before_spinning and the LongPress_Jump skill
        // are both set.
        if (isSpinning && !spinInput && isGrounded && !hopTrigger) {
            // ダブルジャンプなどを防止するため
            // ジャンプというよりはスピン解除時インパルスを追加している感じ
            jumpTrigger = true;
            secondJumped = false;
            thirdJumped = false;
            isGrounded = false;
            isFalling = false;
        }
        isSpinning = spinInput;

        // 描画系の処理
        if (isSpinning) {
            // Spin takes precedence over running for the effects; airborne without spin shows
            // neither.
            before_spinning = true;
            effect.SetRun(false);
            effect.SetSpin(true);
        } else if (isGrounded) {
            effect.SetRun(true);
            effect.SetSpin(false);
        } else {
            effect.SetRun(false);
            effect.SetSpin(false);
        }

        // Animation is chosen after all trigger flags for this frame are set, so it reflects the
        // jump, hop or spring FixedUpdate is about to apply.
        UpdateAnimation();
    }


    /// <summary>
    /// Runs only after both setup steps: records the logs, applies distance skills, ticks every
    /// mode in a fixed order, and then, unless dashing, writes the horizontal speed and applies at
    /// most one of the queued spring, hop or jump impulses per flag.
    /// </summary>
    void FixedUpdate()
    {
        if (!innerAwaked || !innerStarted) return;

        // Logging continues while dead so followers keep receiving positions.
        UpdatePlayerLog();

        if (isDead) {
            // Once the dead body drops below y = −32 it is frozen by removing gravity and
            // velocity.
            if (transform.position.y < -32f) {
                GetComponent<Rigidbody2D>().gravityScale = 0.0f;
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            }
            return;
        }

        skillController.AddScoreDistance();
        skillController.CountUpDistanceSkill();

        // Dash is updated before gigantic and shadow, and all modes run before the dash check
        // below, so their timers keep ticking during a dash.
        UpdateFireMode();
        UpdateInvincibleMode();
        UpdateLadderMode();
        UpdateBarrierMode();
        UpdateMagnetMode();
        UpdateDashMode();
        UpdateGiganticMode();
        UpdateShadowMode();

        // While dashing, UpdateDashMode has already set the velocity and position.
        if (isDashMode) {
            return;
        }

        //----------------------------------------------

        var velocity = GetComponent<Rigidbody2D>().velocity;

        // The horizontal speed is overwritten every step; when the camera reports the player as
        // delayed it is boosted, e.g. a base of 10 becomes 14, or 10.5 when only slightly delayed.
        velocity.x = innerVelocityX;

        // カメラが追いついてしまった場合は、速度を変更する
        if (runCamera.IsPlayerDelayed()) {
            velocity.x *= 1.4f;
        } else if (runCamera.IsPlayerDelayedLittle()) {
            velocity.x *= 1.05f;
        }

        //----------------------------------------------

        if (springTrigger) {
            // A spring also clears pending hop and jump, so it wins when both arrive in one step,
            // and it leaves the player on the ladder after a first jump so the next tap is a
            // double jump.
            springTrigger = false;
            velocity.y = springForce;
            firstJumped = true;
            secondJumped = false;
            thirdJumped = false;
            jumpTrigger = false;
            hopTrigger = false;

			// The frame count modulo 3 rotates among the three spring voices.
			switch ((Time.frameCount) % 3) {
			case 0:
            	AudioUtil.PlaySingleVoice("say_spring_a");
				break;
			case 1:
            	AudioUtil.PlaySingleVoice("say_spring_b");
				break;
			case 2:
            	AudioUtil.PlaySingleVoice("say_spring_c");
				break;
			}
            AudioPlayer.PlaySE("Spring");
        }

        // Like a spring, a hop discards a pending jump and leaves only the double jump available.
        if (hopTrigger) {
            hopTrigger = false;
            velocity.y = hopForce;
            firstJumped = true;
            secondJumped = false;
            thirdJumped = false;
            jumpTrigger = false;

            // Odd frames play the first stamp voice and even frames the second.
            if ((Time.frameCount) % 2 == 1) {
                AudioUtil.PlaySingleVoice("say_stamp_a");
            } else {
                AudioUtil.PlaySingleVoice("say_stamp_b");
            }
            AudioPlayer.PlaySE("Stamp");
        }

        if (jumpTrigger) {
            jumpTrigger = false;
            // The ladder is checked again here because flags may have changed since Update queued
            // the jump; a trigger that matches no rung is cleared without effect.
            if (!firstJumped) {

                //ここに弾む力を足す
                if (before_spinning && jumpUpSkillHave) {
                    // A jump straight out of a spin uses the stronger force only when
                    // LongPress_Jump is enabled.
                    velocity.y = firstJumpPowerForce;
                    before_spinning = false;
                } else {
                    velocity.y = firstJumpForce;
                }

                before_spinning = false;
                firstJumped = true;
                secondJumped = false;
                thirdJumped = false;

                AudioPlayer.PlaySE("Jump");
				switch ((Time.frameCount) % 3) {
				case 0:
                	AudioUtil.PlayVoice("say_jump_a");
					break;
				case 1:
                	AudioUtil.PlayVoice("say_jump_b");
					break;
				case 2:
                	AudioUtil.PlayVoice("say_jump_c");
					break;
				}
                AudioPlayer.PlaySE("Jump");
                effect.GenerateFirstJump();
                // A jump score of zero adds nothing, so the call is skipped.
                if (addJumpScore != 0) {
                    scene.AddScore(addJumpScore, "Jump");
                }
                scene.CountUpObject("Jump");
            } else if (!secondJumped) {
                velocity.y = secondJumpForce;
                secondJumped = true;

                AudioUtil.PlayVoice("say_double_jump");
                AudioPlayer.PlaySE("DoubleJump");
                effect.GeneratePreRolling();
                effect.GenerateSecondJump();
                if (addDoubleJumpScore != 0) {
                    scene.AddScore(addDoubleJumpScore, "DoubleJump");
                }
                skillController.CountUpDoubleJumpSkill();
                scene.CountUpObject("DoubleJump");
            } else if (isTripleJumpable && !thirdJumped) {
                velocity.y = thirdJumpForce;
                thirdJumped = true;

                AudioUtil.PlayVoice("say_double_jump");
                AudioPlayer.PlaySE("DoubleJump");
                effect.GeneratePreRolling();
                effect.GenerateSecondJump();
                skillController.CountUpTripleJumpSkill();
                scene.CountUpObject("TripleJump");
            }
        }
        // All changes go back to the body in a single write.
        GetComponent<Rigidbody2D>().velocity = velocity;
    }


    /// <summary>
    /// Stored only; SetAdultSkillValueOff subtracts it from the scene mileage when recomputing
    /// distance counts.
    /// </summary>
    public void SetDeadMileage(float deadMileage)
    {
        this.deadMileage = deadMileage;
    }


    public float GetDeadMileage()
    {
        return deadMileage;
    }


    /// <summary>
    /// Ignored while gigantic, dead or invincible. Each absorbed hit costs the adult barrier first,
    /// then the normal barrier, and grants 5 seconds of invincibility; with neither left the player
    /// is killed.
    /// </summary>
    public void Damage()
    {
        if (isGiganticMode) return;
        if (isDead || isInvincibleMode) return;

        AudioPlayer.PlaySE("Damage");

        if (adultBarrierHP > 0) {
            adultBarrierHP--;
            // Reaching zero on the adult barrier notifies the scene through FinishAdultBarrier.
            if (adultBarrierHP == 0) {
                FinishAdultBarrier();
            }
        } else if (barrierHP > 0) {
            barrierHP--;
        } else {
            Kill();
            // Kill may not mark the player dead, because fire mode ignores it and a last spurt
            // revives instead, so the death voice is guarded.
            if (isDead) {
                AudioUtil.PlayVoice("say_dead");
            }
            return;
        }
        // Reached only when a barrier absorbed the hit; the barrier bonus icon is hidden on every
        // such hit.
        scene.CountUpObject("Damage");
        StartInvincibleMode(5f);
        AudioUtil.PlayVoice("say_damage");
        var barrierBonusIcon = RefCache.Get<GameObject>("BarrierIconObject");
        if (barrierBonusIcon.activeSelf) {
            barrierBonusIcon.SetActive(false);
        }
    }


    /// <summary>
    /// Does nothing if already dead, and in fire mode unless the last spurt has already been spent.
    /// If a last spurt is still available, it is spent instead of dying: isKilled is set, the
    /// last-spurt dash starts and shadows stop, while isDead stays false.
    /// </summary>
    public void Kill()
    {
        if (isDead) {
            return;
        }

        if (isFireMode && !isKilled) {
            return;
        }

        if (isLastSpurt) {
            isKilled = true;
            isLastSpurtMode = true;

            AudioUtil.PlaySingleVoice("say_last_spurt");
            LastSpurtDashMode(endDashTime);

            // シャドウを止める
            EndShadowMode();

            return;
        }

        // A real death ends the magnet and shadows and lets the body fall through the ground,
        // cloud and default layers.
        isDead = true;
        EndMagnetMode();
        EndShadowMode();

        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Ground"), true);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PlayerCloud"), true);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Default"), true);

        // The death voice depends on where the player died relative to the camera: more than 15
        // units below, or else more than 23 units to the left.
        if (transform.position.y - cameraTransform.position.y < -15f)    // 落ちて死亡
        {
            AudioUtil.PlayVoice("say_dead_bottom");
        } else if (transform.position.x - cameraTransform.position.x < -23f)  // 画面左側を超えて死亡
        {
            AudioUtil.PlayVoice("say_dead_left");
        }
    }


    /// <summary>
    /// Queues a jump without the input checks; the jump ladder in FixedUpdate still decides whether
    /// it becomes a first, double or triple jump.
    /// </summary>
    public void ForceJump()
    {
        jumpTrigger = true;
    }


    /// <summary>
    /// Ignored during a dash or after death, and while a hop is already pending, so the first
    /// request in a physics step wins.
    /// </summary>
    public void Hop(float hoppingForce)
    {
        if (isDashMode || isDead) return;
        if (hopTrigger) return;

        hopForce = hoppingForce;
        hopTrigger = true;
    }


    /// <summary>
    /// Same rules as Hop: no spring while dashing or dead, and a pending spring keeps its original
    /// force.
    /// </summary>
    public void Spring(float springForce)
    {
        if (isDashMode || isDead) return;
        if (springTrigger) return;

        this.springForce = springForce;
        springTrigger = true;
    }


    public bool IsDead()
    {
        return isDead;
    }


    public bool IsKilled()
    {
        return isKilled;
    }


    /// <summary>
    /// Moves the player to y = 4, or 8 when gigantic, then calls UpdatePlayerLog once per slot of
    /// each buffer, overwriting every log entry with the new position so followers do not trail
    /// from the old spot.
    /// </summary>
    public void StartFireMode()
    {
        isFireMode = true;

        if (!isDashMode) {
            var position = transform.position;
            position.y = isGiganticMode ? 8f : 4f;
            transform.position = position;

            this.supporterAnimationName = "@run";
            for (int i = positionLog.Length; i > 0; --i) {
                UpdatePlayerLog();
            }
            for (int i = groundCheckLog.Length; i > 0; --i) {
                UpdatePlayerLog();
            }

            effect.SetFire(true);
        }
    }


    /// <summary>
    /// While fire mode is on, the fire effect is hidden during a dash and shown otherwise; unless
    /// the last spurt has been spent, falling below y = −8 puts the player back at y = 20 with no
    /// vertical speed, so it cannot fall out.
    /// </summary>
    void UpdateFireMode()
    {
        if (!isFireMode) {
            return;
        }

        if (isDashMode) {
            if (effect.isActiveFire) {
                effect.SetFire(false);
            }
        } else {
            if (!effect.isActiveFire) {
                effect.SetFire(true);
            }

            if (isKilled) {
                return;
            }

            if (transform.position.y < -8.0f) {
                var position = transform.position;
                position.y = 20f;   // 可動域
                transform.position = position;

                var velocity = GetComponent<Rigidbody2D>().velocity;
                velocity.y = 0;
                GetComponent<Rigidbody2D>().velocity = velocity;
            }
        }
    }


    public void EndFireMode()
    {
        if (!isDashMode && !isKilled)   // cameraがプレイヤーの座標を先回りして参照していないか？（そのチェックのDashを追加した）
        {
            var position = transform.position;
            position.y = 4f;
            transform.position = position;

            this.supporterAnimationName = "@jump";
            for (int i = positionLog.Length; i > 0; --i) {
                UpdatePlayerLog();
            }
            for (int i = groundCheckLog.Length; i > 0; --i) {
                UpdatePlayerLog();
            }
        }

        if (effect.isActiveFire) {
            effect.SetFire(false);
        }

        StartInvincibleMode(5f);
        StartLadderMode(5f);

        isFireMode = false;
    }


    /// <summary>
    /// Adds time rather than replacing it: with 1 of 5 seconds elapsed, another 5 makes the
    /// duration 10, leaving 9 seconds.
    /// </summary>
    public void StartInvincibleMode(float time)
    {
        isInvincibleMode = true;
        invincibleModeTimer.TimeExtension(time);
    }


    /// <summary>
    /// Animator layer 1 is shown at full weight while invincible, except during a dash, when it is
    /// hidden.
    /// </summary>
    void UpdateInvincibleMode()
    {
        if (!isInvincibleMode) {
            return;
        }

        if (!invincibleModeTimer.isActive) {
            EndInvincibleMode();
            return;
        }

        if (!isDashMode) {
            if (animator.GetLayerWeight(1) != 1.0f) {
                animator.SetLayerWeight(1, 1.0f);
            }
        } else {
            if (animator.GetLayerWeight(1) != 0.0f) {
                animator.SetLayerWeight(1, 0.0f);
            }
        }

        invincibleModeTimer.Update();
    }


    /// <summary>
    /// Clears the layer weight and the timer so a following StartInvincibleMode starts from zero.
    /// </summary>
    public void EndInvincibleMode()
    {
        if (!isInvincibleMode) {
            return;
        }
        animator.SetLayerWeight(1, 0.0f);
        invincibleModeTimer.Initialize();
        isInvincibleMode = false;
    }


    /// <summary>
    /// Turns ladder mode on at once; the other overload leaves the flag for UpdateLadderMode.
    /// </summary>
    public void StartLadderMode(float time)
    {
        isLadderMode = true;
        ladderModeTimer.TimeExtension(time, 0f);
    }


    /// <summary>
    /// Only arms the timer; UpdateLadderMode turns ladder mode on after waitTime seconds. The wait
    /// is honoured only when the timer was idle.
    /// </summary>
    public void StartLadderMode(float time, float waitTime)
    {
        ladderModeTimer.TimeExtension(time, waitTime);
    }


    void UpdateLadderMode()
    {
        // Nothing to do when neither active nor pending.
        if (!isLadderMode && ladderModeTimer.duration == 0f) {
            return;
        }

        // A delayed start becomes active as soon as the wait has elapsed.
        if (!isLadderMode && !ladderModeTimer.isWait) {
            isLadderMode = true;
        }

        if (!ladderModeTimer.isActive) {
            EndLadderMode();
            return;
        }

        ladderModeTimer.Update();
    }


    public void EndLadderMode()
    {
        // While a delayed start is still waiting the flag is false, so this call returns and
        // leaves the pending timer in place.
        if (!isLadderMode) {
            return;
        }
        ladderModeTimer.Initialize();
        isLadderMode = false;
    }


    /// <summary>
    /// The magnet loop sound starts only outside a dash; UpdateMagnetMode starts it later if no
    /// loop is playing.
    /// </summary>
    public void StartMagnetMode(float time)
    {
        isMagnetMode = true;
        magnetModeTimer.TimeExtension(time);
        effect.SetMagnet(true);

        if (!isDashMode) {
            AudioPlayer.PlayLoopSE("Magnet_Loop");
        }
    }


    void UpdateMagnetMode()
    {
        if (!isMagnetMode) {
            return;
        }

        if (!magnetModeTimer.isActive) {
            EndMagnetMode();
            return;
        }

        // Restarts the magnet loop after something else, such as the end of a dash, stopped the
        // loop sound.
        if (!isDashMode && !AudioPlayer.isPlayingLoopSE) {
            AudioPlayer.PlayLoopSE("Magnet_Loop");
        }

        magnetModeTimer.Update();
    }


    public void EndMagnetMode()
    {
        if (!isMagnetMode) {
            return;
        }
        magnetModeTimer.Initialize();
        effect.SetMagnet(false);

        isMagnetMode = false;
        AudioPlayer.StopLoopSE();
    }


    /// <summary>
    /// Keeps the larger hit count rather than adding: with 2 left, StartBarrierMode(1) keeps 2.
    /// </summary>
    public void StartBarrierMode(int barrierHP)
    {
        effect.SetBarrier(true);
        this.barrierHP = Mathf.Max(this.barrierHP, barrierHP);
        isBarrierMode = true;
    }


    /// <summary>
    /// Replaces the adult barrier count outright.
    /// </summary>
    public void StartAdultBarrierMode(int barrierHP)
    {
        effect.SetBarrier(true);
        this.adultBarrierHP = barrierHP;
        isBarrierMode = true;
    }


    /// <summary>
    /// Ends the barrier only when both counts are at or below zero.
    /// </summary>
    void UpdateBarrierMode()
    {
        if (barrierHP <= 0 && adultBarrierHP <= 0) {
            EndBarrierMode();
        }
    }


    public void EndBarrierMode()
    {
        if (!isBarrierMode) {
            return;
        }
        isBarrierMode = false;
        effect.SetBarrier(false);
    }


    /// <summary>
    /// Enters a dash like StartDashMode but without clearing enemies or checking isKilled, since
    /// Kill calls it after setting that flag; if a dash is already running it does nothing. Ladder,
    /// magnet and invincibility run for the same time.
    /// </summary>
    public void LastSpurtDashMode(float time)
    {
        if (isDashMode) {
            return;
        }

        scene.AdultLastSpurtIconFinish(time);

        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Ground"), true);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PlayerCloud"), true);
        GetComponent<Rigidbody2D>().gravityScale = 0f;

        dashAdjustX = transform.position.x - cameraTransform.position.x;
        dashAdjustY = transform.position.y;
        isDashMode = true;
        AudioPlayer.PlaySE("Rocket");
        animator.CrossFade(animationNameCache["@dash"], 1f);
        playingAnimationName = "@dash";

        AudioPlayer.PlayLoopSE("Rocket_Loop");

        StartLadderMode(time);
        StartMagnetMode(time);
        StartInvincibleMode(time);
        dashModeTimer.TimeExtension(time);

        scene.CountUpObject("LastSpurt");
    }


    /// <summary>
    /// Refused after the last spurt has been spent. Entry effects run only when not already
    /// dashing; a repeat call just extends the dash, ladder, magnet and invincibility timers.
    /// </summary>
    public void StartDashMode(float time)
    {
        if (isKilled) {
            return;
        }

        if (!isDashMode) {
            // Ground and cloud collisions are ignored and gravity removed, since UpdateDashMode
            // positions the player directly.
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Ground"), true);
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PlayerCloud"), true);
            GetComponent<Rigidbody2D>().gravityScale = 0f;

            dashAdjustX = transform.position.x - cameraTransform.position.x;
            dashAdjustY = transform.position.y;
            isDashMode = true;

            scene.ClearEnemiesWithoutUFO();

            AudioPlayer.PlaySE("Rocket");
            animator.CrossFade(animationNameCache["@dash"], 1f);
            playingAnimationName = "@dash";
            AudioPlayer.PlayLoopSE("Rocket_Loop");
        }

        StartLadderMode(time);
        StartMagnetMode(time);
        StartInvincibleMode(time);
        dashModeTimer.TimeExtension(time);
    }


    /// <summary>
    /// The pending start time is picked up by Update once the camera moves.
    /// </summary>
    public void SetStartDashTime(float time)
    {
        startDashTime = time;
    }


    public float GetStartDashTime()
    {
        return startDashTime;
    }


    public void SetStartLadderTime(float time)
    {
        startLadderTime = time;
    }


    public void SetStartGigantTime(float time)
    {
        startGigantTime = time;
    }


    public float GetStartGigantTime()
    {
        return startGigantTime;
    }


    public void SetStartShadowTime(float time)
    {
        startShadowTime = time;
    }


    public float GetStartShadowTime()
    {
        return startShadowTime;
    }


    /// <summary>
    /// Three phases keyed on elapsed time. In the first second the camera offset slides from the
    /// captured start to dashRelativePosition and speed ramps up; in the middle the offset is held;
    /// in the last second the camera x is left alone and speed ramps down. For durations under 2
    /// seconds the first phase takes precedence.
    /// </summary>
    void UpdateDashMode()
    {
        if (!isDashMode) {
            return;
        }

        if (!dashModeTimer.isActive) {
            EndDashMode();
            return;
        }

        float rate = 0f;
        var elapsed = dashModeTimer.elapsed;
        var duration = dashModeTimer.duration;
        if (elapsed < 1f) {
            // rate equals elapsed here, so it goes from 0 to 1 over the first second.
            rate = elapsed;
            var before = cameraTransform.position;
            var start = new Vector3(dashAdjustX, dashAdjustY, 0f);
            var end = new Vector3(dashRelativePosition.x, before.y + dashRelativePosition.y, 0f);
            var adjust = Vector3.Slerp(start, end, rate);
            var current = transform.position;
            before.x = current.x - adjust.x;
            cameraTransform.position = before;

            current.y = adjust.y;
            // A vertical bob of amplitude 3 with a 2-second period: at elapsed 0 it is 3·cos(0.5π)
            // = 0, at 0.5 it is −3.
            current.y += 3f * Mathf.Cos((elapsed + 0.5f) * Mathf.PI);
            transform.position = current;
        } else if (elapsed < duration - 1f) {
            rate = 1f;
            var current = transform.position;
            var before = cameraTransform.position;
            current.y = before.y + dashRelativePosition.y;
            current.y += 3f * Mathf.Cos((elapsed + 0.5f) * Mathf.PI);
            transform.position = current;

            // Camera x is kept 13.5 units ahead of the player with the default offset.
            before.x = current.x - dashRelativePosition.x;
            cameraTransform.position = before;
        } else {
            // fit last duration
            var current = transform.position;
            // rate = duration − elapsed falls from 1 to 0 over the final second.
            var before = cameraTransform.position;
            current.y = before.y + dashRelativePosition.y;
            current.y += 3f * Mathf.Cos((elapsed + 0.5f) * Mathf.PI);
            transform.position = current;
            rate = duration - elapsed;
        }

        // Speed multiplier runs from 1 to 4: with a base of 10 and rate 0.5 the applied speed is
        // 10 × 2.5 = 25. Vertical velocity is zeroed because y is set from the transform.
        innerVelocityX = innerBaseVelocityX * (1f + 3f * rate);
        var velocity = GetComponent<Rigidbody2D>().velocity;
        velocity.x = innerVelocityX;
        velocity.y = 0f;
        GetComponent<Rigidbody2D>().velocity = velocity;

        dashModeTimer.Update();
    }


    /// <summary>
    /// Restores collisions, gravity and base speed, and leaves the player on the jump ladder with
    /// only the double jump left. Invincibility is reset to exactly 2 seconds, cutting any longer
    /// remainder. Ladder and magnet keep running on their own timers.
    /// </summary>
    public void EndDashMode()
    {
        if (!isDashMode) {
            return;
        }

        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Ground"), false);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PlayerCloud"), false);
        GetComponent<Rigidbody2D>().gravityScale = defaultGravityScale;
        isDashMode = false;
        innerVelocityX = innerBaseVelocityX;
        firstJumped = true;
        secondJumped = false;
        thirdJumped = false;
        jumpTrigger = false;

        dashModeTimer.Initialize();

        EndInvincibleMode();
        StartInvincibleMode(2f);
        // MEMO: マジックストリングだが　ConvertTableでの実装が良さそうなのでいまのままにしている
        if (!(isLastSpurt && isKilled)) {
            // After a last-spurt dash the fall animation is skipped; clearing isLastSpurt below
            // then sends Update into the fall-through branch that ends the run.
            animator.CrossFade(animationNameCache["@fall"], 1f);
            playingAnimationName = "@fall";
        }
        effect.SetRocket(false);
        AudioPlayer.StopLoopSE();
        var iconObject = RefCache.Get<GameObject>("StartDashIconObject");
        iconObject.SetActive(false);
        if (isLastSpurt && isKilled) {
            isLastSpurt = false;
        }
    }


    /// <summary>
    /// The first entry enlarges the box collider after saving its size; every call restarts the
    /// growth from the current scale, so a repeat mid-shrink grows back from where it was. Ladder
    /// mode runs for the same time.
    /// </summary>
    public void StartGiganticMode(float time)
    {
        if (!isGiganticMode) {
            isGiganticMode = true;
            startGigantLocalScale = defaultLocalScale;

            AudioPlayer.PlaySE("Gigantic");

            var box = GetComponent<BoxCollider2D>();
            defaultBoxCollider = box.size;
            box.size = new Vector2(2.5f, 4f);
        }
        giantStartRate = 0;
        giantEndRate = 0;
        startGigantLocalScale = transform.localScale;


        StartLadderMode(time);
        gigantModeTimer.TimeExtension(time);
    }


    /// <summary>
    /// Scale grows during the first half second, shrinks during the last half second, and in
    /// between keeps growing if endScale has not been reached. The rates accumulate twice the step
    /// time per call and Vector3.Slerp clamps them at 1.
    /// </summary>
    void UpdateGiganticMode()
    {
        if (!isGiganticMode) {
            return;
        }

        if (!gigantModeTimer.isActive) {
            EndGiganticMode();
            return;
        }

        var elapsed = gigantModeTimer.elapsed;
        var duration = gigantModeTimer.duration;

        // MEMO : 累積していって一定ではなくなる
        if (elapsed < 0.5f) {
            // starting
            giantStartRate += Time.deltaTime * 2f;
            // With a 0.02-second step the rate gains 0.04 per call, so growth completes after 25
            // steps.
            transform.localScale = Vector3.Slerp(startGigantLocalScale, endScale, giantStartRate);
        } else if (duration - elapsed < 0.5f) {
            // ending
            giantEndRate += Time.deltaTime * 2f;
            transform.localScale = Vector3.Slerp(endScale, defaultLocalScale, giantEndRate);
        } else {
            if (transform.localScale != endScale) {
                giantStartRate += Time.deltaTime * 2f;
                transform.localScale = Vector3.Slerp(startGigantLocalScale, endScale, giantStartRate);
            }
        }

        gigantModeTimer.Update();
    }


    /// <summary>
    /// Snaps scale and collider back without waiting for the shrink, and adds 2 seconds of
    /// invincibility.
    /// </summary>
    public void EndGiganticMode()
    {
        if (!isGiganticMode) {
            return;
        }
        gigantModeTimer.Initialize();

        transform.localScale = defaultLocalScale;

        StartInvincibleMode(2f);
        isGiganticMode = false;
        GetComponent<BoxCollider2D>().size = defaultBoxCollider;
        gigantModeTimer.Initialize();
    }


    /// <summary>
    /// Refused after the last spurt has been spent. Only the first start enables the follower
    /// controller and calls StartShadow; later calls just extend the timer.
    /// </summary>
    public void StartShadowMode(float time)
    {
        if (isKilled) {
            return;
        }

        if (!isShadowMode) {
            shadowController.enabled = true;
            AudioPlayer.PlaySE("ShadowAppear");
            shadowController.StartShadow();
        }
        isShadowMode = true;
        shadowModeTimer.TimeExtension(time);

    }


    void UpdateShadowMode()
    {
        if (!isShadowMode) {
            return;
        }

        if (!shadowModeTimer.isActive) {
            EndShadowMode();
            return;
        }

        shadowModeTimer.Update();

    }


    /// <summary>
    /// Stops the followers through the controller; the timer is not reset here.
    /// </summary>
    void EndShadowMode()
    {
        if (!isShadowMode) {
            return;
        }

        AudioPlayer.PlaySE("ShadowAppear");
        shadowController.FinishShadow();
        isShadowMode = false;
    }


    // GC対策（プロパティはFixedUpdate内部で毎回問い合わせをしていた
    bool InputJump()
    {
        // A jump already queued blocks further taps until FixedUpdate consumes it, and touches on
        // the pause button never count.
        if (disableInput || jumpTrigger) return false;

        if (touch.isTouchUI) {
            if (touch.recentryHitTag == "PauseButton") {
                return false;
            }
        }

        // When the "monkey_play" entry is stored and true, the jump input comes from
        // Util.TrueOrFalse(1f / 32f) instead of the touch.
        if (GameData.userData.additionalStore.ContainsKey("monkey_play")) {
            if ((bool)GameData.userData.additionalStore["monkey_play"]) {
                return Util.TrueOrFalse(1f / 32f);
            }
        }

        return this.touch.isBegin;
    }


    bool InputSpin()
    {
        // A spin can only start on the ground but continues in the air once started; it holds
        // while the touch has lasted longer than tapInterval.
        if (disableInput || (!isSpinning && !isGrounded))
            return false;

        return this.touch.stayTime > tapInterval;
    }


    bool InputGlide()
    {
        // Gliding needs to be airborne after the last available jump, the second, or the third
        // with triple jump; it starts on a new touch and then continues while any touch is held.
        if (disableInput || !isGlidable || isGrounded) return false;
        if (!secondJumped) return false;
        if (isTripleJumpable && !thirdJumped) return false;

        return isGliding ? !touch.isNon : touch.isBegin;
    }


    void UpdateAnimation()
    {
        // Later checks override earlier ones, so priority runs from grounded or falling, then hop,
        // spring, spin, jump and dash up to death. Example: a queued first jump while spinning
        // ends as "@jump".
        nextAnimationName = string.Empty;

        if (isGrounded) {
            nextAnimationName = "@run";
            supporterAnimationName = "@run";

            if (runCamera.IsPlayerDelayed()) {
                nextAnimationName = "@hurry";
            } else if (isFireMode) {
                nextAnimationName = "@fever";
            }
        } else if (isFalling) {
            nextAnimationName = "@fall";
            supporterAnimationName = "@fall";

            if (isGliding) {
                nextAnimationName = "@holdOn";
                supporterAnimationName = "@rolling";
            }
        }

        if (hopTrigger) {
            nextAnimationName = "@hop";
            supporterAnimationName = "@jump";
        }

        if (springTrigger) {
            nextAnimationName = "@jump";
            supporterAnimationName = "@jump";
        }

        if (isSpinning) {
            nextAnimationName = "@spin";
        }

        if (jumpTrigger) {
            if (!firstJumped) {
                nextAnimationName = "@jump";
                supporterAnimationName = "@jump";
            } else if (!secondJumped) {
                nextAnimationName = "@doubleJump";
                supporterAnimationName = "@doubleJump";
            } else if (isTripleJumpable) {
                if (!thirdJumped) {
                    nextAnimationName = "@doubleJump";
                    supporterAnimationName = "@doubleJump";
                }
            }
        }

        if (isDashMode) {
            nextAnimationName = "@dash";
        }

        if (isDead) {
            nextAnimationName = "@dead";
            supporterAnimationName = "@rolling";
        }

        // With nothing chosen, such as while rising without a trigger, the current animation and
        // hold-on effect are left as they are. A state is replayed only when the animator is not
        // already in it, so running animations do not restart every frame.
        if (nextAnimationName != string.Empty) {

            var prevState = animator.GetCurrentAnimatorStateInfo(0);

            if (!prevState.IsName(animationNameCache[nextAnimationName])) {
                animator.Play(animationNameCache[nextAnimationName]);
                playingAnimationName = nextAnimationName;
                if (nextAnimationName == "@holdOn") {
                    AudioUtil.PlaySingleVoice("say_hold_on");
                }
            }

            if (nextAnimationName == "@holdOn") {
                effect.SetHoldOn(true);
            } else {
                effect.SetHoldOn(false);
            }
        }

        // These checks read the animator's actual state, which can differ from the one just
        // requested, and keep the rolling effect and follower animation in step with it.
        var currentState = animator.GetCurrentAnimatorStateInfo(0);
        if (currentState.IsName(animationNameCache["@rolling"])) {
            if (!effect.isActiveRolling) {
                effect.SetRolling(true);
            }
            supporterAnimationName = "@rolling";
        } else if (effect.isActiveRolling) {
            effect.SetRolling(false);
        }

        var stateExcept = animator.GetCurrentAnimatorStateInfo(0);
        if (stateExcept.IsName(animationNameCache["@jump"])) {
            supporterAnimationName = "@jump";
        }

        if (animator.GetCurrentAnimatorStateInfo(0).IsName(animationNameCache["@hop"])) {
            supporterAnimationName = "@jump";
        }
    }


    // アニメーションの補間用
    private void UpdatePlayerLog()
    {
        // Writes the newest sample into the slot after the previous one, wrapping modulo 32: a
        // count of 31 moves to 0, overwriting the oldest entry.
        int logFrame = positionLog.Length;
        logFrameCount = (logFrameCount + 1) % logFrame;

        Vector3[] logArray = positionLog;
        logArray[logFrameCount] = transform.position;

        Vector3[] groundLogArray = groundCheckLog;
        groundLogArray[logFrameCount] = groundCheck.position;

        animationLog[logFrameCount] = supporterAnimationName;
        animationLogForShadow[logFrameCount] = nextAnimationName;
    }


    // スキル付与
    private void PlayerGiveSkills()
    {
        // Reads the enabled effects once at start; each skill changes a value here only when its
        // effect is enabled, so disabled skills keep the defaults.
        RunParameter param = RunParameter.instance;
        
        
        // endDashTime is the duration Kill passes to the last-spurt dash.
        isLastSpurt = param.Last_Spurt;
        if (EffectUtil.IsEnable(EffectBase.Type.Last_Spurt))
            endDashTime = EffectUtil.GetValue(EffectBase.Type.Last_Spurt, 100f);
       

        // Score bonuses are floored to whole points, so a value of 2.9 adds 2.
        if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Jump))
            addJumpScore = Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.AddScore_Jump));
		
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_DoubleJump))
            addDoubleJumpScore = Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.AddScore_DoubleJump));
		
        if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Distance10m))
            skillController.SetAddDistanceDic(10, Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.AddScore_Distance10m)), 0);
		
        if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Distance100m))
            skillController.SetAddDistanceDic(100, Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.AddScore_Distance100m)), 0);
		
        if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Distance500m))
            skillController.SetAddDistanceDic(500, Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.AddScore_Distance500m)), 0);
		
        if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Distance1000m))
            skillController.SetAddDistanceDic(1000, Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.AddScore_Distance1000m)), 0);
        
        // With SingleJumpUp every first jump uses the power force, not only jumps after a spin.
        if (EffectUtil.IsEnable(EffectBase.Type.SingleJumpUp))
            firstJumpForce = firstJumpPowerForce;
        
        jumpUpSkillHave = EffectUtil.IsEnable(EffectBase.Type.LongPress_Jump);
        
        // The effect value is scaled down by 10000 and added: a value of 2000 makes the rate 1.2.
        if(EffectUtil.IsEnable(EffectBase.Type.FirstDashUp))
            firstRocketTimeRate += EffectUtil.GetValue(EffectBase.Type.FirstDashUp) / 10000f;	// キャンペーン対応

        // Distance triggers use the smallest configured value, floored to whole meters.
        if (EffectUtil.IsEnable(EffectBase.Type.Distance_Rocket))
            skillController.distanceRocketMeter = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Distance_Rocket));

        if (EffectUtil.IsEnable(EffectBase.Type.Distance_Magnet))
            skillController.distanceMagnetMeter = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Distance_Magnet));

        if (EffectUtil.IsEnable(EffectBase.Type.Distance_Ladder))
            skillController.distanceLadderMeter = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Distance_Ladder));

        if (EffectUtil.IsEnable(EffectBase.Type.Distance_Gigantic))
            skillController.distanceGiganticMeter = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Distance_Gigantic));
    }


    /// <summary>
    /// Fills the per-enemy resistance table from RunParameter, builds the effect-to-enemy and
    /// effect-to-sweets tables used when skills are turned off later, and enables the starting
    /// sweets magnets.
    /// </summary>
    private void SetEffectDictionarys()
    {
        var param = RunParameter.instance;

        enemyInvincible[RunSetting.Enemy.Meteo] = param.ResistOnion;
        enemyInvincible[RunSetting.Enemy.BlackCloud] = param.ResistBlackCloud;
        enemyInvincible[RunSetting.Enemy.Needle] = param.ResistGas;
        enemyInvincible[RunSetting.Enemy.NormalCactus] = param.ResistCactus;
        enemyInvincible[RunSetting.Enemy.TallCactus] = param.ResistCactus;
        enemyInvincible[RunSetting.Enemy.TallEnemy] = param.ResistCarrot;
		enemyInvincible[RunSetting.Enemy.FlyingRedEnemy] = param.ResistRedPimento;
        enemyInvincible[RunSetting.Enemy.RedEnemy] = param.ResistRedPimento;
        enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy] =  param.ResistYellowPimento;
        enemyInvincible[RunSetting.Enemy.YellowEnemy] = param.ResistYellowPimento;
        enemyInvincible[RunSetting.Enemy.FlyingEnemy] = param.ResistGreenPimento;
        enemyInvincible[RunSetting.Enemy.NormalEnemy] = param.ResistGreenPimento;
		
        enemyInvincible[RunSetting.Enemy.Broccoli] = param.ResistBroccoli;
        enemyInvincible[RunSetting.Enemy.NormalTomato] = param.ResistTomato;
        enemyInvincible[RunSetting.Enemy.BigTomato] = param.ResistTomato;
        enemyInvincible[RunSetting.Enemy.Eggplant] = param.ResistEggplant;
        enemyInvincible[RunSetting.Enemy.Pumpkin] = param.ResistPumpkin;
        enemyInvincible[RunSetting.Enemy.DogSoldier] = param.ResistSoldier;
        
        // The general resistance only fills gaps, so each of the six enemies is resisted when its
        // colour-specific or the general flag is set. Example: ResistRedPimento false and
        // ResistPimento true leaves both red enemies resisted.
        if(!enemyInvincible[RunSetting.Enemy.FlyingRedEnemy])
            enemyInvincible[RunSetting.Enemy.FlyingRedEnemy] = param.ResistPimento;
        
        if(!enemyInvincible[RunSetting.Enemy.RedEnemy])
            enemyInvincible[RunSetting.Enemy.RedEnemy] = param.ResistPimento;
        
        if(!enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy])
            enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy] = param.ResistPimento;
        
        if(!enemyInvincible[RunSetting.Enemy.YellowEnemy])
            enemyInvincible[RunSetting.Enemy.YellowEnemy] = param.ResistPimento;
        
        if(!enemyInvincible[RunSetting.Enemy.FlyingEnemy])
            enemyInvincible[RunSetting.Enemy.FlyingEnemy] = param.ResistPimento;
        
        if(!enemyInvincible[RunSetting.Enemy.NormalEnemy])
            enemyInvincible[RunSetting.Enemy.NormalEnemy] = param.ResistPimento;
        
		
        // The general resistance covers all six coloured enemies, while each colour entry covers
        // only its own pair.
        enemyEffectType[EffectBase.Type.Resist_BlackCloud] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.BlackCloud 
        };
        
        enemyEffectType[EffectBase.Type.Resist_Onion] = new List<RunSetting.Enemy>(){
            RunSetting.Enemy.Meteo 
        };
        enemyEffectType[EffectBase.Type.Resist_Gas] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.Needle 
        };
        enemyEffectType[EffectBase.Type.Resist_Cactus] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.NormalCactus, 
            RunSetting.Enemy.TallCactus 
        };
        enemyEffectType[EffectBase.Type.Resist_Pimento] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.NormalEnemy, 
            RunSetting.Enemy.FlyingEnemy, 
            RunSetting.Enemy.RedEnemy, 
            RunSetting.Enemy.FlyingRedEnemy, 
            RunSetting.Enemy.YellowEnemy, 
            RunSetting.Enemy.FlyingYellowEnemy
        };
        enemyEffectType[EffectBase.Type.Resist_RedPimento] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.RedEnemy, 
            RunSetting.Enemy.FlyingRedEnemy 
        };
        enemyEffectType[EffectBase.Type.Resist_YellowPimento] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.YellowEnemy, 
            RunSetting.Enemy.FlyingYellowEnemy 
        };
        enemyEffectType[EffectBase.Type.Resist_GreenPimento] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.NormalEnemy, 
            RunSetting.Enemy.FlyingEnemy
        };
        enemyEffectType[EffectBase.Type.Resist_Carrot] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.TallEnemy 
        };
        enemyEffectType[EffectBase.Type.Resist_Broccoli] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.Broccoli 
        };
        enemyEffectType[EffectBase.Type.Resist_Tomato] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.NormalTomato,
            RunSetting.Enemy.BigTomato 
        };
        enemyEffectType[EffectBase.Type.Resist_Eggplant] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.Eggplant
        };
        enemyEffectType[EffectBase.Type.Resist_Pumpkin] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.Pumpkin 
        };
        enemyEffectType[EffectBase.Type.Resist_Soldier] = new List<RunSetting.Enemy>(){ 
            RunSetting.Enemy.DogSoldier 
        };
        
        // Each sweets-magnet effect maps to exactly one sweets kind.
        sweetEffectType[EffectBase.Type.Donuts_Magnet] = new List<SweetsType>(){ 
            SweetsType.Donuts 
        };
        sweetEffectType[EffectBase.Type.Cakes_Magnet] = new List<SweetsType>(){ 
            SweetsType.Cakes 
        };
        sweetEffectType[EffectBase.Type.Chocobi_Magnet] = new List<SweetsType>(){ 
            SweetsType.Chocobi 
        };
        sweetEffectType[EffectBase.Type.Cookies_Magnet] = new List<SweetsType>(){ 
            SweetsType.Cookies 
        };
        sweetEffectType[EffectBase.Type.Confetties_Magnet] = new List<SweetsType>(){ 
            SweetsType.Confetties 
        };
        sweetEffectType[EffectBase.Type.Candys_Magnet] = new List<SweetsType>(){ 
            SweetsType.Candys 
        };
        sweetEffectType[EffectBase.Type.CottonCandy_Magnet] = new List<SweetsType>(){ 
            SweetsType.CottonCandy 
        };
        sweetEffectType[EffectBase.Type.Macaron_Magnet] = new List<SweetsType>(){ 
            SweetsType.Macaron 
        };
        sweetEffectType[EffectBase.Type.Curry_Magnet] = new List<SweetsType>(){ 
            SweetsType.Curry 
        };
        sweetEffectType[EffectBase.Type.Medal_Magnet] = new List<SweetsType>(){ 
            SweetsType.Medal 
        };
        
        // Each enabled magnet ORs its sweets kind into enabledSweets.
        if (param.Cookies_Magnet) EnableSweetsMagnetType(SweetsType.Cookies);
        if (param.Donuts_Magnet) EnableSweetsMagnetType(SweetsType.Donuts);
        if (param.Cakes_Magnet) EnableSweetsMagnetType(SweetsType.Cakes);
        if (param.Chocobi_Magnet) EnableSweetsMagnetType(SweetsType.Chocobi);
        if (param.Confetties_Magnet) EnableSweetsMagnetType(SweetsType.Confetties);
        if (param.Candys_Magnet) EnableSweetsMagnetType(SweetsType.Candys);
        if (param.CottonCandy_Magnet) EnableSweetsMagnetType(SweetsType.CottonCandy);
        if (param.Macaron_Magnet) EnableSweetsMagnetType(SweetsType.Macaron);
        if (param.Curry_Magnet) EnableSweetsMagnetType(SweetsType.Curry);
        if (param.Medal_Magnet) EnableSweetsMagnetType(SweetsType.Medal);
    }
    
    
    /// <summary>
    /// Turns triple jump off only when the skill is not among the RunParameter skill effects.
    /// </summary>
    public void SetAdultTripleJumpOff()
    {
        var param = RunParameter.instance;
        if(!param.skillEffect.ContainsKey(EffectBase.Type.Skill_TripleJump))
        {
            isTripleJumpable = false;
        }
    }
    
    
    /// <summary>
    /// Like SetAdultTripleJumpOff, but also sets the glide duration to zero.
    /// </summary>
    public void SetAdultGlidingOff()
    {
        var param = RunParameter.instance;
        if(!param.skillEffect.ContainsKey(EffectBase.Type.Skill_Gliding))
        {
            isGlidable = false;
            param.SetGlideDurationTime(0f);
        }
    }
    
    
    public float GetStartLadderTime()
    {
        return startLadderTime;
    }
    
    
    /// <summary>
    /// Sets resistance for one enemy without touching the effect tables.
    /// </summary>
    public void SetEnemyInvincibleON(RunSetting.Enemy enemy)
    {
        enemyInvincible[enemy] = true;
    }
    
    
    public void SetEnemyInvincibleOFF(EffectBase.Type enemyEffect)
    {
        // まずは有効になっている敵BPを一旦すべて無効にする
        for (int i = 0; i < enemyEffectType[enemyEffect].Count; i++) {
            // Clears every enemy the effect covers, then the switch grants resistance again from
            // any related skill still enabled. Example: turning off Resist_Pimento while
            // Resist_RedPimento is enabled leaves both red enemies resisted.
            enemyInvincible[enemyEffectType[enemyEffect][i]] = false;
        }
        
        switch (enemyEffect) {
            case EffectBase.Type.Resist_Pimento:
		        if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_RedPimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingRedEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_RedPimento);
                    enemyInvincible[RunSetting.Enemy.RedEnemy] =  EffectUtil.IsEnableSkill(EffectBase.Type.Resist_RedPimento);
                }
                
		        if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_YellowPimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy] =  EffectUtil.IsEnableSkill(EffectBase.Type.Resist_YellowPimento);
                    enemyInvincible[RunSetting.Enemy.YellowEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_YellowPimento);
                }
                
		        if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_GreenPimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_GreenPimento);
                    enemyInvincible[RunSetting.Enemy.NormalEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_GreenPimento);
                }
                // The general skill re-grants only enemies still unresisted after the
                // colour-specific checks.
                if(!enemyInvincible[RunSetting.Enemy.FlyingRedEnemy])
                    enemyInvincible[RunSetting.Enemy.FlyingRedEnemy] =  EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                if(!enemyInvincible[RunSetting.Enemy.RedEnemy])
                    enemyInvincible[RunSetting.Enemy.RedEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                if(!enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy])
                    enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                if(!enemyInvincible[RunSetting.Enemy.YellowEnemy])
                    enemyInvincible[RunSetting.Enemy.YellowEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                if(!enemyInvincible[RunSetting.Enemy.FlyingEnemy])
                    enemyInvincible[RunSetting.Enemy.FlyingEnemy] =  EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                if(!enemyInvincible[RunSetting.Enemy.NormalEnemy])
                    enemyInvincible[RunSetting.Enemy.NormalEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                break;
                
            case EffectBase.Type.Resist_RedPimento:
                if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_RedPimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingRedEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_RedPimento);
                    enemyInvincible[RunSetting.Enemy.RedEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_RedPimento);
                }
                // For a colour group either the colour skill or the general skill restores
                // resistance, and whichever check runs last decides the value it writes.
                if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingRedEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                    enemyInvincible[RunSetting.Enemy.RedEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                }
                
                break;
            case EffectBase.Type.Resist_YellowPimento:
                if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_YellowPimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_YellowPimento);
                    enemyInvincible[RunSetting.Enemy.YellowEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_YellowPimento);
                }
                if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingYellowEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                    enemyInvincible[RunSetting.Enemy.YellowEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                }
                break;
            case EffectBase.Type.Resist_GreenPimento:
                if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_GreenPimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_GreenPimento);
                    enemyInvincible[RunSetting.Enemy.NormalEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_GreenPimento);
                }
                if(EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento))
                {
                    enemyInvincible[RunSetting.Enemy.FlyingEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                    enemyInvincible[RunSetting.Enemy.NormalEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pimento);
                }
                break;
                
                
            case EffectBase.Type.Resist_Cactus:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Cactus)) {
                    enemyInvincible[RunSetting.Enemy.NormalCactus] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Cactus);
                    enemyInvincible[RunSetting.Enemy.TallCactus] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Cactus);
                }
                break;
                
            case EffectBase.Type.Resist_Onion:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Onion)) {
                    enemyInvincible[RunSetting.Enemy.Meteo] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Onion);
                }
                break;
			
            case EffectBase.Type.Resist_BlackCloud:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_BlackCloud)) {
                    enemyInvincible[RunSetting.Enemy.BlackCloud] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_BlackCloud);
                }
                break;
			
            case EffectBase.Type.Resist_Gas:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Gas)) {
                    enemyInvincible[RunSetting.Enemy.Needle] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Gas);
                }
                break;
			
            case EffectBase.Type.Resist_Carrot:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Carrot)) {
                    enemyInvincible[RunSetting.Enemy.TallEnemy] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Carrot);
                }
                break;

            case EffectBase.Type.Resist_Broccoli:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Broccoli)) {
                    enemyInvincible[RunSetting.Enemy.Broccoli] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Broccoli);
                }
                break;
                
            case EffectBase.Type.Resist_Tomato:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Tomato)) {
                    enemyInvincible[RunSetting.Enemy.NormalTomato] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Tomato);
                    enemyInvincible[RunSetting.Enemy.BigTomato] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Tomato);
                }
                break;
                
            case EffectBase.Type.Resist_Eggplant:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Eggplant)) {
                    enemyInvincible[RunSetting.Enemy.Eggplant] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Eggplant);
                }
                break;
                
            case EffectBase.Type.Resist_Pumpkin:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pumpkin)) {
                    enemyInvincible[RunSetting.Enemy.Pumpkin] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Pumpkin);
                }
                break;
                
            case EffectBase.Type.Resist_Soldier:
                if (EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Soldier)) {
                    enemyInvincible[RunSetting.Enemy.DogSoldier] = EffectUtil.IsEnableSkill(EffectBase.Type.Resist_Soldier);
                }
                break;
            default:
                break;
        }
    }
    
    
    /// <summary>
    /// Fire mode resists every enemy; spinning with Resist_Spin enabled also resists all; otherwise
    /// the table decides, and an enemy missing from it is not resisted.
    /// </summary>
    public bool GetEnemyInvincible(RunSetting.Enemy enemy)
    {
        if (isFireMode) {
            return true;
        }

        if (isSpinning) {
            if (EffectUtil.IsEnable(EffectBase.Type.Resist_Spin)) {
                return true;
            }
        }

        if (!enemyInvincible.ContainsKey(enemy)) {
            return false;
        }

        return enemyInvincible[enemy];
    }
    
    
    public void SetAdultHpZero()
    {
        adultBarrierHP = 0;
    }
    
    
    /// <summary>
    /// Called by Damage when the adult barrier runs out.
    /// </summary>
    public void FinishAdultBarrier()
    {
        scene.AdultCharacterAnimationSecondZero();
    }
    
    
    public void EnableSweetsMagnetType(SweetsType sweetType)
    {
        enabledSweets |= sweetType;
    }
    
    
    /// <summary>
    /// Leaves the magnet on while the effect is still in the RunParameter skill effects; otherwise
    /// clears each sweets kind the effect covers from enabledSweets.
    /// </summary>
    public void DisableSweetsMangetType(EffectBase.Type effect)
    {
        var param = RunParameter.instance;
        if (param.skillEffect.ContainsKey(effect)) {
            return;
        }

        for (int i=0; i<sweetEffectType[effect].Count; i++) {
            SweetsType type = sweetEffectType[effect][i];
            enabledSweets &= ~type;
        }
    }
    
    
    public bool CheckSweetsMagnetType(SweetsType sweetType)
    {
        // True when any flag overlaps: with Donuts and Cakes enabled, checking Cakes gives true.
        return (enabledSweets & sweetType) != SweetsType.None;
    }
    
    
    /// <summary>
    /// Resets one skill value to what the RunParameter skill effects still provide, or to zero or
    /// the default when the effect is absent.
    /// </summary>
    public void SetAdultSkillValueOff(EffectBase.Type effect)
    {
        var param = RunParameter.instance;
        // "歩くを超えた先へ"　で取得するスキルの大人スキル解除を記述していく
        switch(effect){
        case EffectBase.Type.LongPress_Jump:
            if(!param.skillEffect.ContainsKey(EffectBase.Type.LongPress_Jump))
            {
                jumpUpSkillHave = false;
            }
            break;
        case EffectBase.Type.SingleJumpUp:
            if(!param.skillEffect.ContainsKey(EffectBase.Type.SingleJumpUp))
            {
                firstJumpForce = defaultFirstJumpForce;
            }
            break;
        case EffectBase.Type.AddScore_Jump:
            addJumpScore = 0;
            if(param.skillEffect.ContainsKey(EffectBase.Type.AddScore_Jump))
            {
                addJumpScore = Mathf.FloorToInt(param.skillEffect[EffectBase.Type.AddScore_Jump]);
            }
            break;
        case EffectBase.Type.AddScore_DoubleJump:
            addDoubleJumpScore = 0;
            if(param.skillEffect.ContainsKey(EffectBase.Type.AddScore_DoubleJump))
            {
                addDoubleJumpScore = Mathf.FloorToInt(param.skillEffect[EffectBase.Type.AddScore_DoubleJump]);
            }
            break;
        case EffectBase.Type.AddScore_Distance10m:
            if(param.skillEffect.ContainsKey(EffectBase.Type.AddScore_Distance10m))
            {
                skillController.SetAddDistanceDic(10, Mathf.FloorToInt(param.skillEffect[EffectBase.Type.AddScore_Distance10m]),0);
            }else{
                skillController.SetAddDistanceDic(10, 0, 0);
            }
            break;
        case EffectBase.Type.AddScore_Distance100m:
            if(param.skillEffect.ContainsKey(EffectBase.Type.AddScore_Distance100m))
            {
                skillController.SetAddDistanceDic(100, Mathf.FloorToInt(param.skillEffect[EffectBase.Type.AddScore_Distance100m]),0);
            }else{
                skillController.SetAddDistanceDic(100, 0, 0);
            }
            break;
        case EffectBase.Type.AddScore_Distance500m:
            if(param.skillEffect.ContainsKey(EffectBase.Type.AddScore_Distance500m))
            {
                skillController.SetAddDistanceDic(500, Mathf.FloorToInt(param.skillEffect[EffectBase.Type.AddScore_Distance500m]),0);
            }else{
                skillController.SetAddDistanceDic(500, 0, 0);
            }
            break;
        case EffectBase.Type.AddScore_Distance1000m:
            if(param.skillEffect.ContainsKey(EffectBase.Type.AddScore_Distance1000m))
            {
                skillController.SetAddDistanceDic(1000, Mathf.FloorToInt(param.skillEffect[EffectBase.Type.AddScore_Distance1000m]),0);
            }else{
                skillController.SetAddDistanceDic(1000, 0, 0);
            }
            break;
        case EffectBase.Type.Distance_Rocket:
            skillController.distanceRocketMeter = 0;
            if(param.skillEffect.ContainsKey(EffectBase.Type.Distance_Rocket))
            {
                skillController.distanceRocketMeter = Mathf.FloorToInt(param.skillEffect[EffectBase.Type.Distance_Rocket]);
                // The distance count is rebuilt from mileage since deadMileage: 1250 mileage, 200
                // dead mileage and a 500 meter step give floor(1050 / 500) = 2.
                skillController.distanceRocketCount = Mathf.FloorToInt((scene.mileage - deadMileage) / skillController.distanceRocketMeter);
            }
            break;
        case EffectBase.Type.Distance_Magnet:
            skillController.distanceMagnetMeter = 0;
            if(param.skillEffect.ContainsKey(EffectBase.Type.Distance_Magnet))
            {
                skillController.distanceMagnetMeter = Mathf.FloorToInt(param.skillEffect[EffectBase.Type.Distance_Magnet]);
                skillController.distanceMagnetCount = Mathf.FloorToInt((scene.mileage - deadMileage) / skillController.distanceMagnetMeter);
            }
            break;
        case EffectBase.Type.Distance_Ladder:
            skillController.distanceLadderMeter = 0;
            if(param.skillEffect.ContainsKey(EffectBase.Type.Distance_Ladder))
            {
                skillController.distanceLadderMeter = Mathf.FloorToInt(param.skillEffect[EffectBase.Type.Distance_Ladder]);
                skillController.distanceLadderCount = Mathf.FloorToInt((scene.mileage - deadMileage) / skillController.distanceLadderMeter);
            }
            break;
        case EffectBase.Type.Distance_Gigantic:
            skillController.distanceGiganticMeter = 0;
            if(param.skillEffect.ContainsKey(EffectBase.Type.Distance_Gigantic))
            {
                skillController.distanceGiganticMeter = Mathf.FloorToInt(param.skillEffect[EffectBase.Type.Distance_Gigantic]);
                skillController.distanceGiganticCount = Mathf.FloorToInt((scene.mileage - deadMileage) / skillController.distanceGiganticMeter);
            }
            break;
            
        default:
            break;
        }
	}





    // 【WARNING】　initializeV7ではStandby開始時に設定が読まれないので、ここの設定では意味がなくなる
    //              PlayerController::InnerStart() → PlayerController::PlayerGiveSkills()へとスキル設定の流れを変える
	public void AdultFirstRocketTimeRateOff()
	{
		// Only reaches the scene when the first-rocket rate was raised above 1 by FirstDashUp.
		if(firstRocketTimeRate <= 1f)
			return;
		
		scene.AdultFirstRocketSkillTimeSet();
	}
}
