/*
 * Runs one multiplayer battle scene in Unity. A StateMachine<State> moves through these steps in
 * order: a playable check and loading screen, reference lookup, parameter setup, area and
 * background setup, player gauges, the battle-start API call, stage preloading and a ready
 * handshake. It then enters RunMode, where mission progress, fire points, ranks and the UI are
 * updated every frame. Each setup step publishes its objects in RefCache, and data shared with
 * other classes lives in the PlayersManager and BattleParameter singletons. The host
 * (session.isServer) moves to a new state only after every lobby member has reported through
 * LoadReady, NextBattle, OnGameReady or OnPartResut; guests change state locally and send a
 * packet. The session callbacks wired in Start apply other players' jumps, glides, positions,
 * modes and counts, the host resends each one to the guests, and a part ends with results gathered
 * from every slot, ranked and shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;


/// <summary>
/// Start creates the state machine and the session callbacks before the first Update. Update
/// iterates playTime, which Start allocates only inside its SessionController branch.
/// </summary>
public class BattleSceneController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Run order differs from declaration order: PlayableCheck, StartLoadingView, PreBattle,
    /// ReferenceInitialize, ApplyGameSettings, AreaInitialize, PlayersGauge, BattleStartApi,
    /// StageInitialize, RunReady, RunMode. The numeric values matter: LoadReadyPacket carries them,
    /// LoadReady checks them with Enum.IsDefined, and OnPeerDisconnected compares them with &lt;
    /// RunMode, so inserting or reordering members changes that behavior.
    /// </summary>
    private enum State
    {
        PreBattle,

        PlayableCheck,
        StartLoadingView,
        ReferenceInitialize,
        ApplyGameSettings,
        BattleMissionData,
        BattleStartApi,
        PlayersGauge,
        AreaInitialize,
        StageInitialize,
        RunReady,
        RunMode,
    }

    /// <summary>
    /// Percent milestones for the loading bar. State handlers write them into progressRatio, and
    /// ProgressBarUpdate moves the displayed value toward it. AreaInitializeUpdate also uses 5 and
    /// 6 as step markers, and StageInitializeUpdate spreads ground preloading over the range 9 to
    /// 97.
    /// </summary>
    private enum LoadingNo
    {
        LoadingStartLoadinView = 1,
        LoadingUpdateUserInfo = 2,
        LoadingReferenceInitialize = 3,
        LoadingApplyGameSettings = 4,
        LoadingAreaInitialize_SetAreaNo = 5,
        LoadingAreaInitialize_notChangeBG = 6,
        LoadingBattleMissionData = 7,
        LoadingGaugeMarkerData = 8,
        LoadingBattleStartAPI = 9,
        LoadingSetNum = 10,
        /// <summary>
        /// Upper end of the preload range; once progressRatio is at or above it,
        /// StageInitializeUpdate stops calling PreLoad and moves to the handshake.
        /// </summary>
        LoadingMaxNum = 97,
        /// <summary>
        /// Written when preloading finishes. RunReadyUpdate acts when progressDisplay is 98 and
        /// then 99. The bar can pass 99 only after Update raises progressRatio to 100 at the end of
        /// the GameReady handshake.
        /// </summary>
        LoadingRunReady = 98
    }

    /// <summary>
    /// ゲーム中のモード
    /// ゲームを画面表示やマイナスワード処理を動かすための物
    /// </summary>
    public enum GameModeType {
        /// <summary>
        /// Stored as an int in gameModeType. Counting, fire points, UI updates and position sync
        /// run only in GamePlay, and Update switches GameSetting to GamePlay once the start
        /// animation reports it has ended.
        /// </summary>
        GameSetting = 0,		// ゲーム設定中（開始前）
		GamePlay = 1,           // ゲーム中（プレイ中）
        GameDisConnect = 2,     // ゲーム中断中（通信回線切断中）
        GameMiddleResult = 3,   // ゲーム中断中（リザルト待ち）
        GameFinalResult = 4     // ゲーム中断中（リザルト待ち）
    }

    /// <summary>
    /// Sizes playTime and playerTimer, which are indexed by slot - 1 for slots 1 to 4, and bounds
    /// the gauge loop in PlayersGaugeEnter.
    /// </summary>
    private const int PLAYER_MAX = 4;               //プレイヤーの最大人数
    public float defaultGlideDuration;
    /// <summary>
    /// ApplyGameSettingsUpdate copies this and the next six defaults (not defaultGlideDuration)
    /// into BattleParameter. Gameplay code then reads the BattleParameter values, for example
    /// parameters.firePointNorma.
    /// </summary>
    public float defaultFireDuration = 8.0f;        //火力状態の持続時間
    public float defaultFirePointNorma = 600.0f;    //火力状態への切り替わりポイント
	public float defaultDashDuration = 1.0f;
	public float defaultLadderDuration = 5.0f;
    public int defaultBarrierHP;
    public int defaultSweetsThreshold = 20;
    public int defaultEnemyThreshold = 10;
	/// <summary>
	/// Mission progress is sent to other players only when it enters a new band of this many
	/// percent; see CountUpObject and CalculationMissionClearPercent.
	/// </summary>
	private const int SyncPercentUnit = 5;

    public UnityEngine.GameObject poolContainerPrefabs;
    public UnityEngine.GameObject touchControllerPrefabs;
    public UnityEngine.GameObject groundGeneratorPrefabs;
    public UnityEngine.GameObject rootUI;
    public UnityEngine.GameObject loadingUI;
    private UnityEngine.GameObject battleStartAni;
    private UnityEngine.GameObject battlePartResultPanel;
    private UnityEngine.GameObject connectError;
    /// <summary>
    /// PlayersGaugeEnter appends one entry per slot 1 to 4, so index i holds slot i + 1.
    /// ApplyToGameUI writes other players' distances here as x / 3.34, floored at 0.
    /// </summary>
    public System.Collections.Generic.List<float> mileageForMarker = new System.Collections.Generic.List<float>();
    /// <summary>
    /// Per-slot copy of mileageForMarker that CalculationMissionClearPercentForGauge keeps updated
    /// while the start animation has not ended.
    /// </summary>
    public System.Collections.Generic.List<float> submileageForMarker = new System.Collections.Generic.List<float>();

    /// <summary>
    /// ゲームの状態管理
    /// </summary>
    StateMachine<State> stateMachine = new StateMachine<State>();

    /// <summary>
    /// Target percent for the loading bar. AreaInitializeUpdate and StageInitializeUpdate also use
    /// it as a step marker, and Update sets it to 100 when the local clock passes loadFinishTime.
    /// </summary>
    private int progressRatio;      //経過の割合
    /// <summary>
    /// Lags progressRatio by at most one step every other frame. RunReadyUpdate branches on this
    /// displayed value, not on progressRatio.
    /// </summary>
    private int progressDisplay;    //実際に表示している経過の割合

    /// <summary>
    /// プレイヤーの走行距離
    /// </summary>
    public float mileage
    {
        get;
        private set;
    }

    /// <summary>
    /// Start point of the current part's distance mission. CalculationMissionClearPercent copies
    /// mileage into it until the start animation ends, so the counted distance is mileage minus
    /// submileage.
    /// </summary>
    public float submileage
    {
        get;
        private set;
    }

    /// <summary>
    /// 火力ポイント
    /// </summary>
    public int firePoint
    {
        get;
        private set;
    }


    /// <summary>
    /// 取得個数（問答無用のカウント数）
    /// </summary>
    public int sweetsCount
    {
        get;
        private set;
    }

    /// <summary>
    /// 取得個数（行ては行け内的カウント数）
    /// </summary>
    public int enemyCount
    {
        get;
        private set;
    }

    /// <summary>
    /// ゲームを初期化完了したかどうか
    /// </summary>
    public bool initialized
    {
        get;
        private set;
    }

    /// <summary>
    /// True while the frame rate is lowered to 5 because timeScale is 0, so Update changes
    /// targetFrameRate only on the transition.
    /// </summary>
    private bool lowerFPSMode;                    //ローファー待機時
    /// <summary>
    /// Holds a GameModeType value as an int; other classes may set it, since the setter is public.
    /// </summary>
    public int gameModeType	// ゲーム中のモード
    {
        get;
        set;
    }

    public RunSceneController.MissionType currentMissionType;              //現在のミッションタイプ
    /// <summary>
    /// Divisor for every percent calculation below and the cap for synced counts.
    /// </summary>
    public long currentMissionThreshold
    {
        get;
        private set;
    }

    public long currentMissionCount
    {
        get;
        private set;
    }

    /// <summary>
    /// Tally of every object name counted during GamePlay, whatever the current mission is.
    /// </summary>
    protected Dictionary<string, int> missionCounter = new Dictionary<string, int>();

    /// <summary>
    /// The local player's controller, assigned in the creation callback of
    /// ReferenceInitializeUpdate and read on every RunMode frame.
    /// </summary>
    protected BattlePlayerController playerController;    //こちらで動かすプレイヤー

    protected BattleGroundController groundController;

    protected BattleCameraController cameraController;

    protected TouchController touchController;

    protected GaugeController fireGaugeController;

    protected GaugeController missionGaugeController;

    private BattleAreaSettings areaSettings;   // バトルエリア設定参照

    public float[] speedList;

    /// <summary>
    /// Assigned in Start only if a SessionController object exists; isServer tells the host from
    /// the guests.
    /// </summary>
    private SessionController session;

    /// <summary>
    /// Host-side count of LoadReady reports for the pending state; reset when the state switches.
    /// </summary>
    int loadReadyCount = 0;

    /// <summary>
    /// Trigger followers retargeted in RunModeUpdate: the exiter follows the trailing player, the
    /// creater the leading one.
    /// </summary>
    ObjectFollower exiter;

    ObjectFollower creater;

    /// <summary>
    /// Current trailing (later) and leading (faster) player objects, kept between frames so
    /// ChangeTarget is called only when they change.
    /// </summary>
    UnityEngine.GameObject later = null;

    UnityEngine.GameObject faster = null;

    /// <summary>
    /// Number of player statuses at gauge setup, disconnected players included; loops over
    /// 0..players-1 map index i to slot i + 1.
    /// </summary>
    public int players;

    /// <summary>
    /// Keyed by zero-based index (slot - 1), filled in PlayersGaugeExit and read by ApplyToGameUI.
    /// </summary>
    protected Dictionary<int, UnityEngine.GameObject> playerStatusGauge = new Dictionary<int, UnityEngine.GameObject>();

    /// <summary>
    /// Keyed by 1-based slot; holds each slot's mission count while CheckArriveSameTime sorts them.
    /// </summary>
    protected Dictionary<int, long> RankingList = new Dictionary<int, long>();

    /// <summary>
    /// Slot to 0-based rank, where tied counts share a rank; it also indexes StampList.
    /// </summary>
    public Dictionary<int, int> RankData = new Dictionary<int, int>();

    /// <summary>
    /// Stamps awarded by rank: index 0 (first place) gets 4, index 3 gets 1.
    /// </summary>
    List<int> StampList = new List<int>(){
        4, // 1位
        3, // 2位
        2, // 3位
        1 // 4位
    };

    /// <summary>
    /// 自分のランク
    /// </summary>
    public int playerRank;

    /// <summary>
    /// 中間リザルトに飛ぶ前の情報登録フラグ(割込み防止)
    /// </summary>
    public bool registResultFlg = false;

    /// <summary>
    /// スロットごとに加算するタイムカウンター
    /// </summary>
    float[] playTime;

    /// <summary>
    /// ローカルで再生を開始する時間
    /// </summary>
    float loadFinishTime;

    /// <summary>
    /// A remote player's latest glide and spin flags with the sender's timestamps. Update copies
    /// each flag to the controller once that slot's clock passes its time.
    /// </summary>
    struct PlayerTimer
    {
        public float glideTime;
        public float spinTime;
        public bool glideFlag;
        public bool spinFlag;
    }

    /// <summary>
    /// Indexed by slot - 1 and written only by OnGlide and OnSpin after a bounds check.
    /// </summary>
    PlayerTimer[] playerTimer;

    public bool isUnrivalMode = false;

    /// <summary>
    /// Keeps the host from counting its own ApplyGameSettings report more than once, because the
    /// update handler runs every frame until LoadReady switches state.
    /// </summary>
    bool applyEnd = false;

    bool areaInitialized = false;

    bool initializeEnd = false;

    /// <summary>
    /// Makes RunReadyUpdate send or record the GameReady report only once.
    /// </summary>
    bool runReady = false;

    /// <summary>
    /// Position sent at the last sync of the local player; compared in RunModeUpdate.
    /// </summary>
    UnityEngine.Vector3 previousSyncPosition = UnityEngine.Vector3.zero;

    /// <summary>
    /// Seconds spent in RunMode, used to reactivate the start-animation object after a per-player
    /// delay.
    /// </summary>
    float battleStartAniTimer;

    /// <summary>
    /// Host-side count of GameReady reports; compared with the lobby size in OnGameReady and
    /// OnPeerDisconnected.
    /// </summary>
    int battleStartCount;


    /// <summary>
    /// When no object named GameData exists, loads the Title scene.
    /// </summary>
    void Awake()
    {
        if (UnityEngine.GameObject.Find("GameData") == null)
        {
            SceneLoader.LoadLevel("Title");
            return;
        }
    }

    void Start()
    {
        // Clears the per-battle parameters and the RefCache registry before any state registers
        // into them, and resets timeScale to 1 so Update starts at the normal frame rate.
        BattleParameter parameters = BattleParameter.instance;
        PlayersManager manager = PlayersManager.instance;

	    parameters.Clear();
        RefCache.Clear();
        UnityEngine.Time.timeScale = 1f;
        Util.UnloadUnusedAssets();

        // Gives PlayersManager a handle to this controller.
        manager.scene = GetComponent<BattleSceneController>();

        //バトルミッションデータ初期化(スレーブ時も初期化)
        if (manager.btlMissionData != null)
        {
            // Existing mission data is kept and only its per-player results are reset.
            manager.btlMissionData.initPlayerDatas();
        }
        else if (manager.nowBattleFlg)
        {
            // With no mission data object but a battle already running, moves on to the next
            // mission.
            changeMissionData();
        }

        //現在のミッションデータ取得
        if (manager.btlMissionData != null && manager.btlMissionData.initialized)
        {
            // Caches the current mission's type and threshold on this controller for the per-frame
            // code, and restarts its count at 0.
            manager.nowBtlMissionSetting = manager.btlMissionData.getNowMissionData();
            this.currentMissionThreshold = manager.nowBtlMissionSetting.threshold;
            this.currentMissionType = (RunSceneController.MissionType)manager.nowBtlMissionSetting.mission_type_id;
            this.currentMissionCount = 0;
        }

        // Registers enter, update and exit handlers per state, with null where a phase has no
        // work. BattleStartApi and StageInitialize are entered from other handlers and from the
        // BattleStartSession coroutine through SetState.
        stateMachine.Add(State.PlayableCheck, PlayableCheckEnter);
        stateMachine.Add(State.StartLoadingView, StartLoadingViewEnter, StartLoadingViewUpdate, StartLoadingViewExit);
        stateMachine.Add(State.PreBattle, PreBattleEnter, null, PreBattleExit);
        stateMachine.Add(State.ReferenceInitialize, null, ReferenceInitializeUpdate, ReferenceInitializeExit);
        stateMachine.Add(State.ApplyGameSettings, ApplyGameSettingsEnter, ApplyGameSettingsUpdate, ApplyGameSettingsExit);
        stateMachine.Add(State.AreaInitialize, AreaInitializeEnter, AreaInitializeUpdate, null);
		stateMachine.Add(State.StageInitialize, null, StageInitializeUpdate, null);
		stateMachine.Add(State.BattleStartApi, BattleStartApiEnter, null, null);
        stateMachine.Add(State.PlayersGauge, PlayersGaugeEnter, null, PlayersGaugeExit);
        stateMachine.Add(State.RunReady, RunReadyEnter, RunReadyUpdate, null);
        stateMachine.Add(State.RunMode, RunModeEnter, RunModeUpdate, null);
        // The sequence starts here; PlayableCheckEnter moves on to StartLoadingView in the same
        // call.
        stateMachine.SetState(State.PlayableCheck);
        gameModeType = (int)GameModeType.GameSetting;

        // Session events reach this class only through these delegates. Without a
        // SessionController none are wired and playTime is not allocated.
        UnityEngine.GameObject obj = UnityEngine.GameObject.Find ("SessionController");
		if (obj) {
			session = obj.GetComponent<SessionController> ();
			session.onGameReady = OnGameReady;
            session.onChangeSeed = OnChangeSeed;
            session.onReceiveBananaUse = OnReceiveBananaUse;
            session.areaSetting = AreaSetting;
            session.onLoadReady = LoadReady;
            session.onNextBattle = NextBattle;
            session.onPartEnd = OnPartEnd;
            session.onPartResult = OnPartResut;
            session.onBananaDamage = OnBananaDamage;
            session.onJump = OnJump;
            session.onGlide = OnGlide;
            session.onSpin = OnSpin;
            session.onPosition = OnPosition;
            session.onDead = OnDead;
            session.onMissionCount = OnMissionCount;
            session.onUnrivalMode = OnUnrivalMode;
            session.onRocketMode = OnRocketMode;
            session.onSpeedChange = OnSpeedChange;
            session.onPeerDisconnected = OnPeerDisconnected;
            session.onLadder = OnLadder;
            session.onBarrier = OnBarrier;
			// One clock per slot, advanced by Update. The GameReady handshake and the glide and
			// spin packets are timed against these values.
			playTime = new float[PLAYER_MAX];
            for (int i = 0; i < playTime.Length; i++)
            {
                playTime[i] = 0.0f;
            }
		}
        // One pending glide and spin record per slot, starting with both flags off and time 0.
        playerTimer = new PlayerTimer[PLAYER_MAX];
        for (int i = 0; i < playerTimer.Length; i++)
        {
            PlayerTimer timer = new PlayerTimer();
            timer.glideTime = 0.0f;
            timer.spinTime = 0.0f;
            timer.spinFlag = false;
            timer.glideFlag = false;
            playerTimer[i] = timer;
        }
    }

    /// <summary>
    /// On every frame, Update sets the frame rate from the time scale and starts play after the
    /// start animation. It then advances each slot's clock, applies queued remote glide and spin
    /// flags that are due, and finally runs the current state's update handler.
    /// </summary>
    void Update()
    {
        //バックグラウンド時は低負荷のために60FPSから
        if (UnityEngine.Time.timeScale > 0)
        {
            // A time scale of 0 drops the target to 5 fps, and any positive scale restores 60; the
            // flag makes each switch happen once rather than every frame.
            if (lowerFPSMode)
            {
                UnityEngine.Application.targetFrameRate = 60;
                lowerFPSMode = false;
            }
        }
        else if (!lowerFPSMode)
        {
            UnityEngine.Application.targetFrameRate = 5;
            lowerFPSMode = true;
        }
        // Only in GameSetting: once BattleStartController reports that its start animation has
        // ended, the mode becomes GamePlay.
        if(gameModeType == (int)GameModeType.GameSetting ) {
			BattleStartController battleStart = RefCache.Get<BattleStartController> ("BattleStartController");
			if (battleStart != null && battleStart.getEndStartAnim ()) {
				gameModeType = (int)GameModeType.GamePlay;		//スタートアニメーション後はゲームモードをプレイモードに切り替える
			}
		}

        PlayersManager manager = PlayersManager.instance;

        // Every slot's clock advances, including the local slot and empty slots, so the index
        // stays slot - 1.
        for (int i = 0; i < playTime.Length; i += 1)
        {
            playTime[i] += UnityEngine.Time.deltaTime;

            // The local player's glide and spin are driven on this device, and during GameSetting
            // remote flags stay queued.
            if (i == manager.myStatus.slot - 1) continue;

            if (gameModeType == (int)GameModeType.GameSetting) continue;

            var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == i + 1);
            if (player == null) continue;

			// A queued flag is applied only after this slot's clock passes the sender's timestamp.
			// Example: a glide sent with time 12.4 takes effect on the first frame where playTime
			// for that slot exceeds 12.4.
			if (player.glideFlag != playerTimer[i].glideFlag && playerTimer[i].glideTime < playTime[i])
            {
				player.glideFlag = playerTimer[i].glideFlag;
			}

			if (player.spinFlag != playerTimer[i].spinFlag && playerTimer[i].spinTime < playTime[i])
            {
				player.spinFlag = playerTimer[i].spinFlag;
			}
        }

        // OnGameReady sets loadFinishTime. Once the local slot's clock passes it, the bar target
        // becomes 100, which lets RunReadyUpdate start RunMode.
        if (loadFinishTime > 0 && loadFinishTime < playTime[manager.myStatus.slot - 1])
        {
            progressRatio = 100;

        }

        //状態の更新
        stateMachine.Update();
    }
    /// <summary>
    /// オブジェクトが破棄されるときに呼ばれる
    /// </summary>
    void OnDestroy()
    {
        //BattleParameterのクリア
        BattleParameter parameters = BattleParameter.instance;
        // The same registries are cleared here and in Start, so no entry carries over from one
        // battle scene to the next.
        parameters.Clear();

		RefCache.Clear ();
        AudioPlayer.StopLoopSE();

        //念のためTimeScaleを戻す
        UnityEngine.Time.timeScale = 1f;
    }

    /// <summary>
    /// Returns early only when the app resumes while the session is InRound. A pause, or a resume
    /// in any other session status, is treated as this device disconnecting: OnPeerDisconnected
    /// with its own peer ID takes the error-dialog branch and sets GameDisConnect, and then the
    /// session is ended.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
	    if (!pauseStatus && this.session.status == SessionStatus.InRound) {
            return;
        }
        this.OnPeerDisconnected(this.session.myPeerInfo.peerID);
        this.session.EndSession();
    }

    /// <summary>
    /// OnApplicationFocus
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
    }

    /// <summary>
    /// プレイ可能な状態かをチェックする
    /// </summary>
    void PlayableCheckEnter()
    {
        // Collects, lets finalizers run, and collects again, so objects released by finalizers are
        // also reclaimed before loading starts.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

	    // Here GameData is looked up by tag, while Awake looks it up by name. If it is missing,
	    // Title is loaded and the state machine stays in PlayableCheck.
	    UnityEngine.GameObject gamedataPrefab = UnityEngine.GameObject.FindWithTag ("GameData");
	    if (!gamedataPrefab) {
		    SceneLoader.LoadLevel ("Title");
		    return;
	    }

        stateMachine.SetState(State.StartLoadingView);
    }

    void StartLoadingViewEnter()
    {
	    UnityEngine.Application.targetFrameRate = 60;
        this.firePoint = 0;
        //初期化済み判定
        this.initialized = false;

        //バトルのページの背景を取り替えるための情報
		BattleAtlasSettings bas = gameObject.AddComponent<BattleAtlasSettings>();
		// Finds the cosplay_base row whose card_id equals the equipped card ID (compared as
		// strings) and passes its atlas index, as a string, to BattleAtlasSettings.
		int equipCardID = GameData.userData.GetInt(Api.Key.EquipCardID);
		var cosList = GameData.masterData.GetList("cosplay_base");
		CosplayBase equipCardData = (CosplayBase)cosList.Find (s => s["card_id"] == equipCardID.ToString());
		bas.equipCardAtlasID = equipCardData.index_atlas.ToString();
        
    	//バトル開始演出を実体化
        this.battleStartAni = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Battle/BattleStartAni")) as UnityEngine.GameObject;
        // Parented to rootUI with unit scale so the animation sits in the UI hierarchy at its
        // prefab size.
        this.battleStartAni.transform.parent = this.rootUI.transform;
        this.battleStartAni.transform.localScale = UnityEngine.Vector3.one;
        this.battleStartAni.name = "BattleStartAni";

        //念のためRootUIを登録しておく
        if (!RefCache.Contains("UI Root"))
        {
            // Each key is set only if missing, so an entry registered earlier is kept. Later code
            // fetches these by key; for example ProgressBarUpdate reads Loading and Update reads
            // BattleStartController.
            RefCache.Set("UI Root", this.rootUI);
        }

        if (!RefCache.Contains("LoadingUI"))
        {
            RefCache.Set("LoadingUI", this.loadingUI);
        }

        if (!RefCache.Contains("BattleStart"))
        {
            RefCache.Set("BattleStart", this.battleStartAni);
        }
        
        if (!RefCache.Contains("Loading"))
        {
            RefCache.Set("Loading", this.loadingUI.GetComponent<BattleLoading>());
        }
        if (!RefCache.Contains("BattleStartController"))
        {
            RefCache.Set("BattleStartController", this.battleStartAni.GetComponent<BattleStartController>());
        }

        if (!RefCache.Contains("SessionController"))
        {
            RefCache.Set("SessionController", this.session);
        }
    }

    /// <summary>
    /// ローディング画面を表示していいかの判断
    /// </summary>
    void StartLoadingViewUpdate()
    {
        // Checks every frame until the BattleLoading registered in Enter exists and reports that
        // its loading view is shown.
        BattleLoading loading = RefCache.Get<BattleLoading>("Loading");
        if (loading == null)
        {
            return;
        }

        if (loading.loadingView)
        {
            stateMachine.SetState(State.PreBattle);
        }
    }
    /// <summary>
    /// ローディング状態が始まったら抜けるとき
    /// </summary>
    void StartLoadingViewExit()
    {
        //残りの表示は後から
        this.progressRatio = 1;
    }

    /// <summary>
    /// バトル直前のリザルトなどから戻ってきた時
    /// </summary>
    void PreBattleEnter()
    {
        // Both sides enter PreBattle. The host counts itself through NextBattle, and each guest
        // sends a NextBattlePacket that the host's session hands to NextBattle; when the count
        // reaches the lobby size, the host moves everyone to ReferenceInitialize.
        if(this.session.isServer) {
            this.NextBattle();
        } else {
            this.session.SendPacket(new NextBattlePacket());
        }
    }

    void PreBattleExit()
    {
        PlayersManager playerManager = PlayersManager.instance;
        // Clears the host's PreBattle counter when the state ends, so the next part's handshake
        // starts from zero.
        playerManager.nextPlayerCount = 0;
    }

    /// <summary>
    /// 参照の初期化
    /// </summary>
    void ReferenceInitializeUpdate()
    {
        //念のため寄っている処理にする
        ProgressBarUpdate();

        //プールを初期化
        if (!RefCache.Contains("PoolContainer"))
        {
            // Each block registers one reference and returns, so setup spreads over several frames
            // in this order. A block whose object is not found yet returns without registering and
            // runs again next frame, and the state moves on only when every key exists.
            RefCache.Set("PoolContainer", UnityEngine.Object.Instantiate(this.poolContainerPrefabs) as UnityEngine.GameObject);
            return;
        }

        //BattleSceneControllerの参照
        if (!RefCache.Contains("BattleSceneController"))
        {
            RefCache.Set("BattleSceneController", GetComponent<BattleSceneController>());
            return;
        }

        //プレイヤーの参照
        if (!RefCache.Contains("PlayerController"))
        {
            // A placeholder under this key stops the block from running again while characters are
            // created asynchronously. The local player's callback, or the error fallback, replaces
            // it with the real controller.
            RefCache.Set("PlayerController", new object());

            var manager = PlayersManager.instance;
            int counter = 1; //プレイヤースロット計算用
            // Creates one battle character per connected player from its cosplay ID; the callbacks
            // may run after this method has returned.
            foreach(var peerID in manager.playersStatus.Keys) {
                var status = manager.playersStatus[peerID];

                //切断済プレイヤーはスキップ
                if(manager.disConnectedSlot.Contains(status.slot)) continue;

                var factory = GetComponent<PlayerFactory>();
                factory.CreateBattleAsync(status.cosplayID, (UnityEngine.GameObject instance) => {
                    var pbc = instance.GetComponent<BattlePlayerController>();
                    pbc.slot = status.slot; //0はそもそも存在してないのでバグでなければ問題ない
                    if(pbc.slot == 0) {
                        //NPCならスロット振りなおす
                        pbc.slot = counter;
                    }
                    // counter is shared by all callbacks and advances in completion order, so an
                    // NPC with slot 0 gets 1 plus the number of callbacks that finished before it.
                    counter++;
                    manager.AddPlayerControllers(status.peerID, pbc);

                    // Only the local peer's character is marked as the player and published under
                    // PlayerController.
                    if (status.peerID.Equals(manager.myStatus.peerID)) {
                        pbc.isMyPlayer = true;
                        playerController = pbc;
                        RefCache.Set("PlayerController", playerController);
                    }
                }, (string errorMessage) => {
                    // If creation fails, a character from PlayerFactory.Create(1000) becomes the
                    // local player instead.
                    var instance = GetComponent<PlayerFactory>().Create(1000);
                    playerController = instance.GetComponent<BattlePlayerController>();
                    RefCache.Set("PlayerController", playerController);
                });
            }

            return;
        }

        //地面ジェネレータの初期化
        if (!RefCache.Contains("GroundGenerator"))
        {
            RefCache.Set("GroundGenerator", UnityEngine.Object.Instantiate(this.groundGeneratorPrefabs) as UnityEngine.GameObject);
            return;
        }

        //地面ジェネレータの参照
        if (!RefCache.Contains("BattleGroundController"))
        {
            UnityEngine.GameObject obj = RefCache.Get<UnityEngine.GameObject>("GroundGenerator");
            this.groundController = obj.GetComponent<BattleGroundController>();

            // BattleGroundController is registered only after the component is found and a
            // BattlePlayerController is available under PlayerController; until then this block
            // runs again every frame.
            if (this.groundController)
            {
                var player = RefCache.Get<BattlePlayerController> ("PlayerController");
                if (player == null) {
                    return;
                }
                this.groundController.playerTransform = player.transform;
                RefCache.Set("BattleGroundController", groundController);
            }

            return;
        }
        
        //UIカメラの参照を取得
        UnityEngine.GameObject runUICameraObject = null;
        if (!RefCache.Contains("RunUICameraObject"))
        {
            // RunUICamera must exist first, because the fire gauge, mission gauge and item button
            // are looked up among its children.
            runUICameraObject = UnityEngine.GameObject.Find("RunUICamera");

            if (!runUICameraObject)
            {
                return;
            }

            RefCache.Set("RunUICameraObject", runUICameraObject);
            return;
        }
        runUICameraObject = RefCache.Get<UnityEngine.GameObject>("RunUICameraObject");
		
        //火力ゲージの参照を取得
        if (!RefCache.Contains("FireGaugeController"))
        {
            UnityEngine.Transform fireGauge = runUICameraObject.transform.Find("FireGauge");
			if (!fireGauge)
            {
                return;
            }

            this.fireGaugeController = fireGauge.GetComponent<GaugeController>();
            RefCache.Set("FireGaugeController", fireGaugeController);
            return;
        }

        //ミッションゲージの参照を取得
        if (!RefCache.Contains("MissionGaugeController"))
        {            
            UnityEngine.Transform missionGauge = runUICameraObject.transform.Find("MissionGauge");
			if (!missionGauge)
            {
                return;
            }

            this.missionGaugeController = missionGauge.GetComponent<GaugeController>();
            RefCache.Set("MissionGaugeController", missionGaugeController);
            return;
        }

        //アイテムボタン
        if (!RefCache.Contains("ItemButton"))
        {
            //アイテムボタンの参照を取得
            ItemButton button = runUICameraObject.transform.Find("ItemButton").GetComponent<ItemButton>();
			if (!button)
            {
                return;
            }

            RefCache.Set("ItemButton", button);
     
            return;
        }

        //カメラのオブジェクトの参照を取得
        if (!RefCache.Contains("CameraController"))
        {
            UnityEngine.GameObject subCameraObject = UnityEngine.GameObject.FindWithTag("SubCamera");
            this.cameraController = subCameraObject.GetComponent<BattleCameraController>();
            RefCache.Set("CameraController", this.cameraController);
            return;
        }

        //タッチコントローラの参照
        if (!RefCache.Contains("TouchControllerObject"))
        {
			// Reuses an object tagged TouchController if the scene has one and instantiates the
			// prefab only when none exists.
			UnityEngine.GameObject obj = UnityEngine.GameObject.FindWithTag("TouchController");

			if (!obj) {
                obj = UnityEngine.Object.Instantiate(this.touchControllerPrefabs) as UnityEngine.GameObject;
            }

            RefCache.Set("TouchControllerObject", obj);
            return;
        }
        if (!RefCache.Contains("TouchController"))
        {
            UnityEngine.GameObject obj = RefCache.Get<UnityEngine.GameObject>("TouchControllerObject");
            this.touchController = obj.GetComponent<TouchController>();
            RefCache.Set("TouchController", this.touchController);
            return;
        }

        if (!RefCache.Contains("ExiterTrigger"))
        {
            // These followers are retargeted in RunModeUpdate to the trailing and leading players.
            UnityEngine.GameObject exiterTriggerObj = UnityEngine.GameObject.FindWithTag("ExiterTrigger");
            this.exiter = exiterTriggerObj.GetComponent<ObjectFollower>();
            RefCache.Set("ExiterTrigger", this.exiter);
            return;
        }
        if (!RefCache.Contains("CreaterTrigger"))
        {
            UnityEngine.GameObject createrTriggerObj = UnityEngine.GameObject.FindWithTag("CreaterTrigger");
            this.creater = createrTriggerObj.GetComponent<ObjectFollower>();
            RefCache.Set("CreaterTrigger", this.creater);
            return;
        }

        if (!RefCache.Contains("SweetsFactory"))
        {
            UnityEngine.GameObject factoryObj = UnityEngine.GameObject.Find("SweetsFactory");
            RefCache.Set("SweetsFactory", factoryObj.GetComponent<SweetsFactory>());
            return;
        }

        if (!RefCache.Contains("BananaFactory"))
        {
            UnityEngine.GameObject factoryObj = UnityEngine.GameObject.Find("BananaFactory");
            RefCache.Set("BananaFactory", factoryObj.GetComponent<BananaFactory>());
            return;
        }

        BattleParameter battleParams = BattleParameter.instance;
        // Supporter level defaults to the local player's supporter value when nothing has set it
        // yet.
        if (battleParams.supporterLv == null)
        {
            PlayersManager manager = PlayersManager.instance;
            battleParams.supporterLv = manager.myStatus.supporter;
        }

        //プレイヤー設定を適用する
        stateMachine.SetState(State.ApplyGameSettings);
    }

    void ReferenceInitializeExit()
    {
        // Bar target 3. AreaInitializeUpdate relies on progressRatio being below 5 when it starts.
        this.progressRatio = (int)LoadingNo.LoadingReferenceInitialize;
    }

    void ApplyGameSettingsEnter()
    {
    }

    void ApplyGameSettingsUpdate()
    {
        ProgressBarUpdate();
        
        BattleParameter parameters = BattleParameter.instance;
		// Builds the parameters from the inspector defaults on every frame this state runs;
		// Initialize and then ApplyRunParameter set up BattleParameter for the run.
		BattleParameter.InitizalizeParameters initParam = default(BattleParameter.InitizalizeParameters);
        initParam.fireDuration = this.defaultFireDuration;
        initParam.firePointNorma = this.defaultFirePointNorma;
		initParam.dashDuration = this.defaultDashDuration;
		initParam.ladderDuration = this.defaultLadderDuration;
        initParam.barrierHP = this.defaultBarrierHP;
        initParam.sweetsThreshold = this.defaultSweetsThreshold;
        initParam.enemyThreshold = this.defaultEnemyThreshold;
        parameters.Initialize(initParam);

        // A guest advances at once and tells the host it reached AreaInitialize. The host counts
        // itself once (applyEnd) and keeps re-running this handler until LoadReady has a report
        // from every lobby member and switches state.
        if (!session.isServer) {
            parameters.ApplyRunParameter();
            stateMachine.SetState(State.AreaInitialize);
            session.SendPacket(new LoadReadyPacket((int)State.AreaInitialize));
        } else if (!applyEnd) {
            parameters.ApplyRunParameter();
            LoadReady((int)State.AreaInitialize);
            applyEnd = true;
        }
    }

    void ApplyGameSettingsExit()
    {
        // Bar target 4, still below the 5 that marks the first step of AreaInitialize.
        this.progressRatio = (int)LoadingNo.LoadingApplyGameSettings;
    }

    void AreaInitializeEnter() {

    }

    /// <summary>
    /// Works in three steps across frames, with progressRatio as the step marker: find
    /// AreaSettings, call SetAreaNo once (ratio 5), then call ChangeBG each frame until it returns
    /// true (ratio 6). After that it destroys the settings object, sends battle status, and runs
    /// the same guest/host LoadReady handshake toward PlayersGauge.
    /// </summary>
    void AreaInitializeUpdate() {
        ProgressBarUpdate();

        if (!areaSettings) {
            UnityEngine.GameObject obj = UnityEngine.GameObject.Find ("AreaSettings");
            if (obj) {
                areaSettings = obj.GetComponent<BattleAreaSettings> ();
            }
            return;
        }

        if (progressRatio < (int)LoadingNo.LoadingAreaInitialize_SetAreaNo) {
            areaSettings.SetAreaNo ();
            progressRatio = (int)LoadingNo.LoadingAreaInitialize_SetAreaNo;
            return;
        }

        if (progressRatio < (int)LoadingNo.LoadingAreaInitialize_notChangeBG) {

            if(!areaSettings.ChangeBG()) return;

            progressRatio = (int)LoadingNo.LoadingAreaInitialize_notChangeBG;
            return;
        }
        areaSettings = null;
        // The cached reference is cleared before the object is destroyed, so the field does not
        // keep a destroyed object.
        UnityEngine.Object.Destroy (UnityEngine.GameObject.Find ("AreaSettings"));

        PlayersManager manager = PlayersManager.instance;
        // Announces this player's battle status for its slot before the load handshake.
        manager.SendBattleStatus(manager.myStatus.slot);

        if (!session.isServer) {
            stateMachine.SetState (State.PlayersGauge);
            session.SendPacket(new LoadReadyPacket((int)State.PlayersGauge));
        } else if (!areaInitialized) {
            LoadReady ((int)State.PlayersGauge);
            areaInitialized = true;
        }


    }

    void PlayersGaugeEnter()
    {
        PlayersManager manager = PlayersManager.instance;
        // Counts every player status, disconnected ones included; slot numbers above this count
        // have no player.
        players = manager.playersStatus.Count;

        for (int i = 1; i <= PLAYER_MAX; i++)
        {
            //切断したプレイヤーのステータスゲージを非表示にしてスキップする
            if (manager.disConnectedSlot.Contains(i) || i > players )
            {
                // Unused or disconnected slots have their gauge, icon and name hidden if the gauge
                // object is found. They still get marker entries, so list index i - 1 stays slot
                // i.
                if ( UnityEngine.GameObject.Find (string.Format ("playerGauge_{0}p", i)) ) {
                    UnityEngine.GameObject.Find (string.Format ("playerGauge_{0}p", i)).gameObject.SetActive( false );
                    UnityEngine.GameObject.Find (string.Format ("CosplayIcon_{0}", i)).gameObject.SetActive( false );
                    UnityEngine.GameObject.Find (string.Format ("name{0}p", i)).gameObject.SetActive( false );
                }
                mileageForMarker.Add(0);
                submileageForMarker.Add(0);
                continue;
            }

            UnityEngine.GameObject playerGaugeObj = null;
			if(UnityEngine.GameObject.Find(string.Format("playerGauge_{0}p", i))){
	            playerGaugeObj = UnityEngine.GameObject.Find(string.Format("playerGauge_{0}p", i));
				// Registered as playerGauge_{i}p so that PlayersGaugeExit can read it back from
				// RefCache.
				RefCache.Set (string.Format ("playerGauge_{0}p", i), playerGaugeObj);
            
                //名前
    	        UnityEngine.GameObject nameObj = UnityEngine.GameObject.Find(string.Concat("name", i, "p"));
			   
	            if (!playerGaugeObj || !nameObj) {
                    mileageForMarker.Add(0);
                    submileageForMarker.Add(0);
                    continue;
                }

				BattlePlayerMissionGauge playerMissionGauge = playerGaugeObj.GetComponent<BattlePlayerMissionGauge>(); 
				playerMissionGauge.playerCount = players;

				var playerStatus = manager.playersStatus.Values.FirstOrDefault (s => s.slot == i);

				if (playerStatus == null) {
					mileageForMarker.Add(0);
					submileageForMarker.Add(0);
					continue;
				}
				playerMissionGauge.cosplayId = playerStatus.cosplayID;
            
				int myPlayerSlot = manager.myStatus.slot;
				if (i == myPlayerSlot)
				{
					playerMissionGauge.myPlayer = true;
				}
				// After Init, the name label is spaced evenly at x = -600 + 1180 / (players + 1) *
				// i. With 3 players, slot 2 sits at -600 + 295 * 2 = -10.
				playerMissionGauge.Init();

				// 位置を設定する
				nameObj.transform.localPosition = new UnityEngine.Vector3 (-600f + (1180f / (players+1) * i), nameObj.transform.localPosition.y, 1);
				// The display name comes from the session's lobby entry for the player's peer ID;
				// a null entry returns from the method immediately.
				PeerInfo peerInfo = session.lobbyMember[playerStatus.peerID];
				if (peerInfo == null) {
					return;
				}
				nameObj.GetComponent<UILabel> ().text = peerInfo.displayName;
			}

			mileageForMarker.Add(0);
			submileageForMarker.Add(0);
            
        }
        // PlayersGauge does all its work in Enter and leaves immediately.
        stateMachine.SetState(State.BattleStartApi);
    }

    void PlayersGaugeExit()
    {
        PlayersManager manager = PlayersManager.instance;

        // Walks zero-based indices 0..players-1 for slots 1..players and skips disconnected slots.
        // playerStatusGauge is keyed by index, RankingList by slot, and each counted slot's
        // ranking value starts at 0.
        for (int i = 0; i < players; i++)
        {
            if (manager.disConnectedSlot.Contains(i + 1))
            {
                continue;
            }

            UnityEngine.GameObject playerGaugeObj = null;
            playerGaugeObj = RefCache.Get<UnityEngine.GameObject>(string.Format("playerGauge_{0}p", i + 1));

            if (playerGaugeObj != null)
            {
                // The ContainsKey check keeps Add from throwing when this runs again for a later
                // part.
                if (!playerStatusGauge.ContainsKey(i))
                {
                    playerStatusGauge.Add(i, playerGaugeObj);
                }
            }

            if (!playerStatusGauge.ContainsKey(i))
            {
                this.RankingList.Add(i + 1, 0);
            }
            else
            {
                this.RankingList[i + 1] = 0;
            }

        }
        // Bar target 8 once the gauge tables exist.
        this.progressRatio = (int)LoadingNo.LoadingGaugeMarkerData;
    }

    void BattleStartApiEnter()
    {
        // Only the host calls the battle-start API, in a coroutine started by name, which enters
        // StageInitialize when it finishes without error. Guests go to StageInitialize
        // immediately.
        if (session.isServer) {
            StartCoroutine ("BattleStartSession");
        } else {
            stateMachine.SetState (State.StageInitialize);
        }
        this.progressRatio = (int)LoadingNo.LoadingBattleStartAPI;

    }

    void StageInitializeUpdate() {
        ProgressBarUpdate();

        // Width of the preload range: 97 - 9 = 88 percentage points.
        float value = (int)LoadingNo.LoadingMaxNum - (int)LoadingNo.LoadingBattleStartAPI;

        // Recreates GroundGenerator and caches its controller if the registry has no entry for it.
        if (!RefCache.Contains ("GroundGenerator")) {
            RefCache.Set ("GroundGenerator", UnityEngine.Object.Instantiate (groundGeneratorPrefabs) as UnityEngine.GameObject);
            UnityEngine.GameObject obj = RefCache.Get<UnityEngine.GameObject> ("GroundGenerator");
            this.groundController = obj.GetComponent<BattleGroundController> ();
        }

        //プレロードが済んでいないならプレロードへ
        if (progressRatio < (int)LoadingNo.LoadingMaxNum) {
            // PreLoad is called once per frame until it returns true, and meanwhile the bar target
            // follows its progress. Example: progressCount 5 of progressCountMax 10 gives 9 +
            // floor(88 * 5 / 10) = 53.
            if (!this.groundController.PreLoad ()) {

                this.progressRatio = (int)LoadingNo.LoadingBattleStartAPI + UnityEngine.Mathf.FloorToInt (value * groundController.progressCount / groundController.progressCountMax);
                return;

            }
            // 98 marks preloading done. Because 98 is not below 97, the next frame skips the
            // preload block and goes to the handshake.
            this.progressRatio = (int)LoadingNo.LoadingRunReady;
            return;
        }

        // The same guest/host LoadReady handshake, toward RunReady; initializeEnd keeps the host
        // from counting itself twice.
        if (!session.isServer) {
            stateMachine.SetState (State.RunReady);
            session.SendPacket(new LoadReadyPacket((int)State.RunReady));
        } else if (!initializeEnd) {
            LoadReady ((int)State.RunReady);
            initializeEnd = true;
        }
    }

    void RunReadyEnter() {
    }

    void RunReadyUpdate() {
        ProgressBarUpdate();

        PlayersManager manager = PlayersManager.instance;
        // Branches on the displayed percent. At 98 the host spawns the first ground group; at 99
        // the GameReady report is made once; at 100 RunMode starts; any other value is pushed up
        // one extra point per frame. The display passes 99 only after Update sets progressRatio to
        // 100.
        if (progressDisplay == (int)LoadingNo.LoadingRunReady)
        {//開始地点近辺のセクションはこの時点で、地域は見よう見まねで出現させる
            if (session.isServer) {
                // Guests spawn their first group in OnGameReady instead, when the host's reply for
                // their slot arrives.
                groundController.SetFirstGroup ();
            }
            progressDisplay = (int)LoadingNo.LoadingRunReady + 1;
        }
        else if (progressDisplay == (int)LoadingNo.LoadingRunReady + 1)
        {
            // A guest sends its slot and its current clock. The host records its own entry as slot
            // 1 by calling OnGameReady directly.
            if (!session.isServer && !runReady) {
                session.SendPacket (new GameReadyPacket (manager.myStatus.slot, playTime[manager.myStatus.slot - 1]));
                runReady = true;
            } else if(session.isServer && !runReady) {
                OnGameReady (1, playTime[0]);
                runReady = true;
            }

        }
        else if (progressDisplay == 100)
        {

            //ゲームの読み込みが完了した時点で
            manager.nowBattleFlg = true;

            //BGMが流れていれば止める。
            AudioPlayer.StopBGM();
            AudioPlayer.ClearCache();

            // nowBattleFlg, set just above, makes BattleStartSession skip the battle-start API
            // call for later parts.
            stateMachine.SetState(State.RunMode);
        }
        else
        {
            progressDisplay++;
        }
    }

    /// <summary>
    /// ランモードが始まる時に最初の1回だけ走る
    /// </summary>
    void RunModeEnter()
    {
        // Music and the fire, sweets and enemy counts are reset only on the first entry after
        // StartLoadingViewEnter cleared initialized. Every entry gives each player the ground
        // controller's horizontal speed and plays the start animation for the current mission.
        if (!this.initialized)
        {
            AudioPlayer.PlayOneShotBGM("Jingle_BattleIntro");
            AudioPlayer.PlayDelayedBGM("Battle", 3f);
            this.firePoint = 0;
            this.sweetsCount = 0;
            this.enemyCount = 0;

        }
        PlayersManager manager = PlayersManager.instance;
        var keys = manager.playerControllers.Keys;
        foreach (var key in keys)
        {
            //プレイヤーたちの速度を指定
            manager.playerControllers[key].velocityX = groundController.velocityX;
        }
        //バトルスタートをしてもいいか
        BattleStartController battle = RefCache.Get<BattleStartController>("BattleStartController");
        battle.AnimationStart(manager.btlMissionData.missionNowCount, manager.nowBtlMissionSetting.mission_type_id, manager.nowBtlMissionSetting.threshold);


        initialized = true;
    }
    /// <summary>
    /// スキル中の表示などのカットイン
    /// </summary>
	void RunModeUpdate()
    {

		// Waits 1.2 seconds per player after RunMode begins (4 players: 0.9 * 4 + 0.3 * 4 = 4.8
		// s). On the frame the timer crosses that value, the start-animation object is reactivated
		// if it is inactive.
		float displayTime = 0.9f * players + 0.3f * players;
		if (battleStartAniTimer < displayTime) {
			BattleStartController startController = RefCache.Get<BattleStartController> ("BattleStartController");
			battleStartAniTimer += UnityEngine.Time.deltaTime;
			if (!startController.gameObject.activeSelf && battleStartAniTimer >= displayTime) {
				startController.gameObject.SetActive (true);
			}
		}

        // Mission completion is checked even while the local player is dead; everything below is
        // skipped while dead.
        checkMissionStatus();

        if (playerController.IsDead())
        {
            return;
        }

        BattleParameter parameters = BattleParameter.instance;

        PlayersManager manager = PlayersManager.instance;
        // A full fire gauge is spent: points reset to 0 and the local player starts unrival mode
        // for its battle-status duration, which is also sent to the others.
        if (firePoint >= parameters.firePointNorma)
        {
            PlayersManager.BattleStatus status = manager.battleStatus[playerController.slot];
            firePoint = 0;
            playerController.StartUnrivalMode(status.unrivalDuration);
            sendUnrivalMode(playerController.slot, status.unrivalDuration);
        }

        // Mirrors the player's state so that ApplyToGameUI can choose between the fire percent and
        // the gauge's decrease animation.
        if (isUnrivalMode != playerController.isUnrivalMode)
        {
            isUnrivalMode = playerController.isUnrivalMode;
        }

        //火力切り替えだけはスキルを持っていない他のプレイヤーの火力状態も見なくてはいけないので
        var strs = manager.playerControllers.Keys;
        // Finds the trailing (smallest x) and leading (largest x) players. A destroyed target
        // tests false in Unity and is replaced, and ChangeTarget runs only when the chosen object
        // changes.
        foreach (var str in strs)
        {
            if (manager.playerControllers[str] == null)
            {
                continue;
            }
            var go = manager.playerControllers[str].gameObject;
            if (!this.later || go.transform.position.x < this.later.transform.position.x)
            {
                later = go;
                exiter.ChangeTarget(later);
            }
            if (this.faster)
            {
                if (!(go.transform.position.x > this.faster.transform.position.x))
                {
                    continue;
                }
            }
            faster = go;
            creater.ChangeTarget(faster);
        }

        UpdateDistanceRank();

        ApplyToGameUI();

        // Position sync runs only during GamePlay.
        if (gameModeType != (int)GameModeType.GamePlay) {
            return;
        }

		int slotNo = manager.myStatus.slot;
		// The local slot sends its position once every 180 frames, offset by 15 frames per slot
		// number: slot 1 at frames 15, 195 and so on, slot 2 at 30, 210 and so on, so players send
		// on different frames.
		if (UnityEngine.Time.frameCount % 180 == slotNo * 15) {
			var player = manager.playerControllers.Values.FirstOrDefault (p => p.slot == slotNo);
			if(player == null) return;

			if (UnityEngine.Vector3.Distance(previousSyncPosition, player.transform.position) < 1)
			{
                player.transform.position += UnityEngine.Vector3.up;
			}
			sendPosition (player.slot, player.transform.position);
			previousSyncPosition = player.transform.position;
		}
    }

    IEnumerator RegistPartResultDB ()
    {
        PlayersManager manager = PlayersManager.instance;
        // availableApi serves as a shared busy flag: wait while another request runs, set it
        // around this one, and clear it afterwards.
        while (manager.availableApi) {
            yield return 0;
        }
        // round is the current mission index; the request reports round + 1 and reads the results
        // recorded for round + 1.
        int round = manager.btlMissionData.missionNowCount;
        BattleMissionData missionData = manager.btlMissionData;

        Dictionary<string, string> data = new Dictionary<string, string> ();
        data.Add ("battle_id", manager.battleID.ToString ());
        data.Add ("round", (round + 1).ToString ());
        data.Add ("mission_id", manager.nowBtlMissionSetting.mission_type_id.ToString ());

        var rankData = new System.Collections.Generic.List<string>();
        var pointData = new System.Collections.Generic.List<string>();

        List<int> keyList = new List<int> (manager.battleStatus.Keys);
        // rank_data and point_data are parallel comma-separated lists in battleStatus key order,
        // holding each slot's user ID and its mission value.
        foreach (var slot in keyList) {
            var playerData = missionData.getResultPlayerData(round+1, slot);
            rankData.Add (playerData.userId.ToString());
            pointData.Add (playerData.missionValue.ToString());
        }

        data.Add("rank_data", string.Join(",", rankData.ToArray()));
        data.Add("point_data", string.Join(",", pointData.ToArray()));

        manager.availableApi = true;
        RequestController request = RequestController.Create (Api.RequestApi.BattlePartHistory, data);
        yield return StartCoroutine (request.SendRequest ());
        manager.availableApi = false;

        // On failure the session-disconnect dialog is created only if none exists yet.
        if (request.error && connectError == null) {
            connectError = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Dialog/Battle/Error/SessionDisconnect")) as UnityEngine.GameObject;
            connectError.transform.parent = this.rootUI.transform;
            connectError.transform.localScale = UnityEngine.Vector3.one;
            connectError.SetActive (true);
        }

    }
    IEnumerator BattleStartSession()
    {
        PlayersManager manager = PlayersManager.instance;
        while (manager.availableApi) {
            yield return 0;
        }
        // Only the first part calls the API; later parts keep manager.battleID and go straight to
        // StageInitialize.
        if (!manager.nowBattleFlg) {
            string guestIDs = string.Empty;
            // Builds a comma-separated list of every other player's user ID; the loop leaves a
            // trailing comma that the next step removes.
            foreach (var key in manager.playersStatus.Keys) {
                if (manager.playersStatus [key].peerID == manager.myStatus.peerID) {
                    continue;
                }
                guestIDs += manager.playersStatus [key].userID.ToString () + ",";
            }
            guestIDs = guestIDs.Remove (guestIDs.Length - 1, 1); //忘れると死ぬぞ

            Dictionary<string, string> data = new Dictionary<string, string> ();
            data.Add ("host", GameData.userData.GetString (Api.Key.UserID));
            data.Add ("guests", guestIDs);

            RequestController request = RequestController.Create (Api.RequestApi.BattleStart, data);

            manager.availableApi = true;
            yield return StartCoroutine (request.SendRequest ());
            manager.availableApi = false;

            // On error the dialog is shown and the coroutine stops, so the state does not advance
            // to StageInitialize.
            if (request.error) {
                if (connectError == null) {
                    connectError = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Dialog/Battle/Error/SessionDisconnect")) as UnityEngine.GameObject;
                    connectError.transform.parent = this.rootUI.transform;
                    connectError.transform.localScale = UnityEngine.Vector3.one;
                    connectError.SetActive (true);
                }
                yield break;
            }

            int battleID = int.Parse (request.apiResult ["battle_id"].ToString ());
            manager.battleID = battleID;
		}

        //セッション完了時に次の過程へ
		stateMachine.SetState (State.StageInitialize);
    }

    /// <summary>
    /// On even frames, moves the displayed percent one point toward progressRatio and shows it as a
    /// 0 to 1 slider value (53 becomes 0.53); it only counts upward. Does nothing until the Loading
    /// entry exists.
    /// </summary>
    void ProgressBarUpdate()
    {
        BattleLoading battleLoading = RefCache.Get<BattleLoading>("Loading");
        if (!battleLoading)
        {
            return;
        }

        if (UnityEngine.Time.frameCount % 2 == 0)
        {
            if (progressDisplay < progressRatio) progressDisplay++;
        }

        battleLoading.SetSliderValue(progressDisplay / 100f);
    }

    /// <summary>
    /// ゲーム中のプレイデータをUIに反映
    /// </summary>
    void ApplyToGameUI()
    {
        if (playerController.IsDead())
        {
            return;
        }

        if (gameModeType != (int)GameModeType.GamePlay) {
            return;
        }

        BattleParameter parameters = BattleParameter.instance;

        BattlePlayerController player = RefCache.Get<BattlePlayerController>("PlayerController");
        if (player == null) {
            return;
        }
        // Own distance is x / 3.34, floored at 0: x = 334 gives 100.
        this.mileage = UnityEngine.Mathf.Max(0, player.transform.position.x / 3.34f);

        PlayersManager manager = PlayersManager.instance;
        // Other connected players' distances go into mileageForMarker at index slot - 1.
        for (int i = 0; i < players; i += 1)
        {
            if (i+1 == player.slot) {
                continue;
            }
            //切断ユーザは除く
            if (manager.disConnectedSlot.Contains(i+1)) {
                continue;
            }

            var p = manager.playerControllers.Values.FirstOrDefault (v => v.slot == i + 1);
            if(p == null) continue;

            this.mileageForMarker[i] = UnityEngine.Mathf.Max(0, p.transform.position.x / 3.34f);
        }

        //火力ゲージの更新
        BattleFireGaugeController battleFireGauge = fireGaugeController.GetComponent<BattleFireGaugeController>();

		// Outside unrival mode the gauge shows firePoint as a percent of the norma (450 of 600
		// gives 75); during unrival mode it plays the decrease animation.
		if (!isUnrivalMode) {
			fireGaugeController.percent = UnityEngine.Mathf.FloorToInt (firePoint * 100f / parameters.firePointNorma);
			battleFireGauge.playerSlot = playerController.slot;
			battleFireGauge.PointReset ();
		} else {
			battleFireGauge.DecreaseGaugeAnimation();
		}

        //ミッションゲージの更新
        missionGaugeController.percent = CalculationMissionClearPercent();
        // Each connected slot's gauge shows that slot's progress from manager.missionCounts;
        // playerStatusGauge is indexed by slot - 1.
        for (int j = 0; j < players; j++)
        {
            //切断ユーザは除く
            if (manager.disConnectedSlot.Contains(j+1)) {
                continue;
            }

            GaugeController gc = playerStatusGauge[j].GetComponent<GaugeController>();
            gc.percent = CalculationMissionClearPercentForGauge(j);
        }

        //順位が入ってないプレイヤーで配列を作る
        CheckArriveSameTime();

    }

    /// <summary>
    /// ミッションクリアが同時に完了した時の処理
    /// </summary>
    private void CheckArriveSameTime() {

        PlayersManager manager = PlayersManager.instance;

        //フラグによりゴールは一度のみ処理する
        if (!registResultFlg){

            // Ranks are recomputed every frame until PartResultView sets registResultFlg, which
            // freezes them for the result screen.
            int playerCount;
            for (playerCount = 0; playerCount < players; playerCount++)
            {
                //切断ユーザは除く
                if (manager.disConnectedSlot.Contains(playerCount+1)) {
                    // Disconnected slots count as 0, so they rank at the bottom.
                    this.RankingList[playerCount + 1] = 0;
                    continue;
                }
                this.RankingList[playerCount + 1] = manager.missionCounts[playerCount + 1];
            }

            int[] keys = new int[this.RankingList.Count];
            long[] values = new long[this.RankingList.Count];

            // コピー
            this.RankingList.Keys.CopyTo(keys, 0);
            this.RankingList.Values.CopyTo(values, 0);

            // ソート
            Array.Sort(values, keys);
            // Sorting the values in ascending order with the keys alongside, and then reversing
            // both arrays, lists the slots from the highest mission count down.
            Array.Reverse(values);
            Array.Reverse(keys);

            // 辞書格納
            Dictionary<int, long> Sortedlist = new Dictionary<int, long>();
            for (int i = 0; i < keys.Length; i++) {
                Sortedlist.Add(keys[i], values[i]);
            }

            int slotNo = manager.myStatus.slot;
            // Ranks are 0-based and tied counts share the better rank: counts 50, 30, 30, 10 give
            // ranks 0, 1, 1, 3. sub drops by one per extra tie, so count + sub stays at the first
            // tied position, and it returns to 0 when the value changes.
            int count = 0;
            int sub = 0;
            long pCount = 0;

            foreach (var key in Sortedlist.Keys) {
                //count = 1 からプレイヤーのランクを格納していきます
                if (count > 0)
                {
                    if (Sortedlist[key] == pCount)
                    {
                        sub = sub - 1;
                    }
                    else
                    {
                        sub = 0;
                    }
                }
                if (this.RankData.ContainsKey(key))
                {
                    this.RankData[key] = count + sub;
                }
                else
                {
                    this.RankData.Add(key, count + sub);
                }
                pCount = Sortedlist[key];
                count = count + 1;
            }
            // The local slot's rank, read from RankData, which must already hold that slot.
            this.playerRank = RankData[slotNo];
        }
    }


    /// <summary>
    /// 距離を割合に変換
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    private int CountToPercent(long count) {
        // Rounds down to a whole percent: 47 of a threshold of 300 gives floor(15.67) = 15.
        return UnityEngine.Mathf.FloorToInt(count * 100f / currentMissionThreshold);
    }

    /// <summary>
    /// 割合を距離に変換
    /// </summary>
    /// <param name="percent"></param>
    /// <returns></returns>
    private int PercentToCount(int percent) {
        // Rounds up: 15% of 300 is 45, so the count sent for a band is at least that band's share
        // of the threshold.
        return UnityEngine.Mathf.CeilToInt(percent * currentMissionThreshold / 100f);
    }

    /// <summary>
    /// 指定した単位に切り捨て
    /// </summary>
    /// <param name="value">整数値</param>
    /// <param name="unit">単位倍数</param>
    /// <returns>切り捨て値</returns>
    private int FloorToUnit(int value, int unit) {
        // Removes the remainder: FloorToUnit(17, 5) = 15.
        return value - value % unit;
    }

    /// <summary>
    /// ミッションクリア割合の計算
    /// </summary>
    /// <returns></returns>
    protected int CalculationMissionClearPercent()
    {
	    // Score missions show no progress on the gauge.
	    if (this.currentMissionType == RunSceneController.MissionType.Score) {
		    return 0;
	    }

	    BattleStartController battle
	    = RefCache.Get<BattleStartController> ("BattleStartController");
	    // Until the start animation ends, submileage keeps following mileage, so the counted
	    // distance begins where the player stood when the part actually started.
	    if (!battle.getEndStartAnim ()) {
		    submileage = mileage;
		    return 0;
	    }

	    if (this.currentMissionType == RunSceneController.MissionType.Distance) {
			PlayersManager manager = PlayersManager.instance;
            // The distance count is the whole units run since then; the shared per-slot count is
            // capped at the threshold.
            this.currentMissionCount = UnityEngine.Mathf.FloorToInt(mileage - submileage);
			int slotNo = manager.myStatus.slot;
			manager.missionCounts [slotNo] = this.currentMissionCount;
			if (manager.missionCounts [slotNo] > this.currentMissionThreshold) {
				manager.missionCounts [slotNo] = this.currentMissionThreshold;
			}
            // 所定の割合増加するごとに同期する
            int percent = FloorToUnit(CountToPercent(currentMissionCount), SyncPercentUnit);
            // Syncs only when progress enters a new 5% band. Example: count 47 of 300 is 15%; if
            // the last sync was at 10%, 45 (15% of 300) is sent, and a later count of 52 is still
            // 15% and sends nothing. The band is recorded even when the mode is not GamePlay.
            if (percent > previousSyncPercent) {
                if (this.gameModeType == (int)GameModeType.GamePlay) {
                    sendMissionCount(slotNo, PercentToCount(percent));
                }
                previousSyncPercent = percent;
            }
 	    }

        //距離ミッションの場合は100パーセントキックを行う。
        if (currentMissionCount >= this.currentMissionThreshold) {
           return 100;
        }

        return UnityEngine.Mathf.FloorToInt(currentMissionCount*100f / this.currentMissionThreshold);
    }

    /// <summary>
    /// Highest 5% band this player has already sent; the distance path and the object-count path
    /// share it.
    /// </summary>
    private int previousSyncPercent;

    /// <summary>
    /// Gauge percent for a zero-based index, taken from the synced manager.missionCounts of slot
    /// index + 1. Before the start animation ends it copies the marker distance into
    /// submileageForMarker and returns 0.
    /// </summary>
    protected int CalculationMissionClearPercentForGauge(int slot)
    {
        long count = 0;

	    if (this.currentMissionType == RunSceneController.MissionType.Score) {
		    return 0;
	    }

	    BattleStartController battle = RefCache.Get<BattleStartController> ("BattleStartController");
	    if (!battle.getEndStartAnim ()) {
		    this.submileageForMarker [slot] = mileageForMarker [slot];
		    return 0;
	    }

        PlayersManager manager = PlayersManager.instance;
        count = manager.missionCounts[slot + 1];

        //距離ミッションの場合は100パーセントキックを行う。
        if (count >= this.currentMissionThreshold) {
           return 100;
        }

        return UnityEngine.Mathf.FloorToInt(count*100f / this.currentMissionThreshold);
    }

    /// <summary>
    /// リアルタイムの距離順位を更新する
    /// </summary>
    void UpdateDistanceRank()
    {
        PlayersManager manager = PlayersManager.instance;

        // Rank 0 is the largest x among connected players; AddFirePoint doubles points for anyone
        // not at rank 0.
        Dictionary<int, float> distanceDict = new Dictionary<int, float>();
        foreach(BattlePlayerController pbc in manager.playerControllers.Values) {
            if(manager.disConnectedSlot.Contains(pbc.slot)) continue;

            distanceDict.Add(pbc.slot, pbc.transform.position.x);
        }

        // 辞書の値でソート
        var sorted = from p in distanceDict orderby p.Value descending select p ;

        int c = 0;
        foreach (KeyValuePair<int, float> p in sorted) {
            manager.distanceRank[p.Key] = c;
            c += 1;
        }
    }

    void checkMissionStatus(){
        PlayersManager manager = PlayersManager.instance;
        //ミッションをクリアできていない場合は個数を無限に増やさないようにする
        if (gameModeType == (int)GameModeType.GamePlay) {
		    BattlePlayerController player
		    = RefCache.Get<BattlePlayerController> ("PlayerController");
		    int slotNo = player.slot;
		    // On reaching the threshold the count is clamped and the part ends. The host runs
		    // OnPartEnd itself; a guest switches to GameMiddleResult, which stops this check from
		    // firing again, and tells the host.
		    if (manager.missionCounts [slotNo] >= this.currentMissionThreshold) {
			    manager.missionCounts [slotNo] = this.currentMissionThreshold;
				if (session.isServer) {
					OnPartEnd ();
				} else {
					gameModeType = (int)GameModeType.GameMiddleResult;
					session.SendPacket (new PartEndPacket ());
				}
		    }
        }
    }

    void PartResultView() {

	    Util.UnloadUnusedAssets ();

	    // registResultFlg makes the result view run once per part; changeMissionData clears it
	    // again.
	    if (this.registResultFlg) {
		    return;
	    }

        PlayersManager manager = PlayersManager.instance;

	    BattleStartController battle 
	    = RefCache.Get<BattleStartController> ("BattleStartController");
	    // Clearing the start-animation flag stops CalculationMissionClearPercent and CountUpObject
	    // from counting until the next part's animation ends.
	    battle.setEndStartAnim(false);

	    // Results are registered before registResultFlg is set, so the CheckArriveSameTime calls
	    // inside still compute ranks.
	    RegistPartResult (manager.btlMissionData.missionNowCount);

        this.battlePartResultPanel = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Dialog/Battle/BattlePartResult")) as UnityEngine.GameObject;
        this.battlePartResultPanel.transform.parent = this.rootUI.transform;
        this.battlePartResultPanel.transform.localScale = UnityEngine.Vector3.one;

        BattlePartResult bpr = this.battlePartResultPanel.GetComponent<BattlePartResult>();
        bpr.Initialize();
        bpr.gameObject.SetActive(true);

        this.registResultFlg = true;
    }

    void RegistPartResult( int round ){

        PlayersManager manager = PlayersManager.instance;
	    //リモートプレイヤー含め結果を登録
	    var lobbyMember = session.getLobbyMember ();
	    // Handles one entry per slot in battleStatus, skipping slots with no status or no longer
	    // in the lobby. Each entry records its rank, a stamp count from StampList (rank 0 gives 4,
	    // rank 3 gives 1), its mission count, and the player's name, cosplay, peer and user IDs.
	    foreach (var slot in manager.battleStatus.Keys) {
		    long count = manager.missionCounts [slot];
		    StatusInfo status = manager.playersStatus.Values.FirstOrDefault (s => s.slot == slot);
		    if (status == null || !lobbyMember.ContainsKey(status.peerID)) {
			    continue;
		    }
		    PeerInfo peerInfo = lobbyMember [status.peerID];
		    CheckArriveSameTime ();

            manager.btlMissionData.setPlayerData(slot, RankData [slot], StampList [RankData [slot]], count, 
				peerInfo.displayName, status.cosplayID, peerInfo.peerID,status.userID);
	    }

        // Stores the round's results; the host also posts them to the server, and then per-player
        // data is reset for the next part.
        manager.btlMissionData.setBattleResult( round );

	    if (session.isServer) {
	        StartCoroutine ("RegistPartResultDB");
	    }
        manager.btlMissionData.initPlayerDatas();
    }

    /// <summary>
    /// Maps an object name to a mission type through substring tests in a fixed order, where the
    /// first match wins. Enemy is tested before Sweets and Jump, so a name containing both Enemy
    /// and Sweets counts as an enemy, and an Enemy name matching no sub-test falls through to None.
    /// </summary>
    protected RunSceneController.MissionType GetMissionType(string key) {

        if (key.IndexOf("Enemy") != -1)
        {

            if (key.IndexOf("NormalEnemy") != -1)
            {
                return RunSceneController.MissionType.EnemyPiment;
            }

            if (key.IndexOf("FlyingEnemy") != -1)
            {
                return RunSceneController.MissionType.EnemyPiment;
            }

            if (key.IndexOf("TallEnemy") != -1)
            {
                return RunSceneController.MissionType.EnemyCarrot;
            }

            if (key.IndexOf("Meteo") != -1)
            {
                return RunSceneController.MissionType.EnemyAll;
            }

        }
        else if (key.IndexOf("Sweets") != -1)
        {

            // MagnetSweets and DropSweets are tested before the lettered kinds, so DropSweetsA
            // yields SweetsChocobi rather than SweetsConfeito.
            if (key.IndexOf("MagnetSweets") != -1)
            {
                return RunSceneController.MissionType.SweetsCandy;
            }

            if (key.IndexOf("DropSweets") != -1)
            {
                return RunSceneController.MissionType.SweetsChocobi;
            }

            if (key.IndexOf("SweetsA") != -1)
            {
                return RunSceneController.MissionType.SweetsConfeito;
            }

            if (key.IndexOf("SweetsB") != -1)
            {
                return RunSceneController.MissionType.SweetsCandy;
            }

            // The parenthesis is part of the pattern: SweetsC( matches, but SweetsC followed by a
            // letter does not.
            if (key.IndexOf("SweetsC(") != -1)
            {
                return RunSceneController.MissionType.SweetsCookie;
            }

            if (key.IndexOf("SweetsD") != -1)
            {
                return RunSceneController.MissionType.SweetsDonut;
            }

            if (key.IndexOf("SweetsE") != -1)
            {
                return RunSceneController.MissionType.SweetsCake;
            }

            if (key.IndexOf("SweetsF") != -1)
            {
                return RunSceneController.MissionType.SweetsCake;
            }


            // Reached only when no lettered kind matched: SetBonus names count for no mission, and
            // any other Sweets name counts as SweetsAll.
            if (key.IndexOf("SetBonus") != -1)
            {
                return RunSceneController.MissionType.None;
            }

            return RunSceneController.MissionType.SweetsAll;

        }
        else if (key.IndexOf("Jump") != -1)
        {

            // DoubleJump names count as DoubleJump, TripleJump names for nothing, and any other
            // Jump name as Jump.
            if (key.IndexOf("DoubleJump") != -1)
            {
                return RunSceneController.MissionType.DoubleJump;
            }

            if (key.IndexOf("TripleJump") != -1)
            {
                return RunSceneController.MissionType.None;
            }

            if (key.IndexOf("Jump") != -1)
            {
                return RunSceneController.MissionType.Jump;
            }

        }

        return RunSceneController.MissionType.None;
    }

    /// <summary>
    /// True on an exact match, or when the mission is a group total and the object belongs to that
    /// group. NormalEnemy (EnemyPiment) counts for EnemyAll but not for EnemyCarrot, and a Meteo
    /// object (EnemyAll) counts only for EnemyAll.
    /// </summary>
    protected bool IsEqualToMissionType( string key , RunSceneController.MissionType type ) {

        RunSceneController.MissionType ms = GetMissionType(key);
        if (ms == type) {
            return true;
        }

        switch (ms) {
        case RunSceneController.MissionType.EnemyAll:
        case RunSceneController.MissionType.EnemyPiment:
        case RunSceneController.MissionType.EnemyCarrot:
            return ( type == RunSceneController.MissionType.EnemyAll );
        case RunSceneController.MissionType.SweetsAll:
        case RunSceneController.MissionType.SweetsConfeito:
        case RunSceneController.MissionType.SweetsCandy:
        case RunSceneController.MissionType.SweetsCookie:
        case RunSceneController.MissionType.SweetsDonut:
        case RunSceneController.MissionType.SweetsCake:
        case RunSceneController.MissionType.SweetsChocobi:
            return ( type == RunSceneController.MissionType.SweetsAll );
        default:
            return false;
        }
    
    }

    /// <summary>
    /// オブジェクトをカウントする
    /// </summary>
    /// <param name="objectName"></param>
    public void CountUpObject(string objectName)
    {
        // ミッションの達成数のカウント
        if (gameModeType != (int)GameModeType.GamePlay) return;

        // During GamePlay every object is tallied by name, whatever the mission.
        if (missionCounter.ContainsKey(objectName))
        {
            missionCounter[objectName] += 1;
        }
        else
        {
            missionCounter[objectName] = 1;
        }

	    // None, Score and Distance missions are not advanced by object counts; distance is counted
	    // in CalculationMissionClearPercent.
	    if (this.currentMissionType == RunSceneController.MissionType.None) {
            return;
	    }

	    if (this.currentMissionType == RunSceneController.MissionType.Score) {
		    return;
	    }

	    if (this.currentMissionType == RunSceneController.MissionType.Distance) {
		    return;
	    }

        //実績の更新
        if (IsEqualToMissionType( objectName, this.currentMissionType)) {

		    BattleStartController battle = RefCache.Get<BattleStartController> ("BattleStartController");
		    // Objects collected before the start animation ends do not count.
		    if (battle.getEndStartAnim ()) {
				++this.currentMissionCount;
		    }

		    PlayersManager manager = PlayersManager.instance;
		    // When myStatus.slot is 0, falls back to the local player controller's slot and writes
		    // it back.
		    int slotNo = int.Parse (manager.myStatus.slot.ToString ());
		    if (slotNo == 0) {
			    BattlePlayerController player
			    = RefCache.Get<BattlePlayerController> ("PlayerController");
			    slotNo = player.slot;
			    manager.myStatus.slot = byte.Parse (slotNo.ToString ());
		    }
		    // The shared count is capped at the threshold, and syncing uses the same 5% bands as
		    // the distance path.
		    manager.missionCounts [slotNo] = this.currentMissionCount;
		    if (manager.missionCounts [slotNo] > this.currentMissionThreshold) {
			    manager.missionCounts [slotNo] = this.currentMissionThreshold;
		    }
            // 所定の割合増加するごとに同期する
            int percent = FloorToUnit(CountToPercent(currentMissionCount), SyncPercentUnit);
            if (percent > previousSyncPercent) {
                sendMissionCount(slotNo, PercentToCount(percent));
                previousSyncPercent = percent;
            }
        }
    }

    /// <summary>
    /// ファイヤーポイントを加算する
    /// </summary>
    /// <param name="point"></param>
    public void AddFirePoint(int point)
    {
        // Fire points build up only in GamePlay and not during unrival mode. A player who is not
        // leading (distanceRank above 0) gets double points, and the total is capped at the norma:
        // 590 + 2 * 10 with a norma of 600 stops at 600.
        if (gameModeType != (int)GameModeType.GamePlay) return;

	    if (!playerController.isUnrivalMode) {
		    BattleParameter parameters = BattleParameter.instance;
            PlayersManager manager = PlayersManager.instance;
            if (manager.distanceRank[manager.myStatus.slot] > 0)
            {
                //先頭でない場合は2倍
                firePoint += (point * 2);
            }
            else {
                firePoint += point;
            }
		    firePoint = UnityEngine.Mathf.Min((int)parameters.firePointNorma, firePoint);
	    }
    }

    public void changeMissionData() {

        PlayersManager manager = PlayersManager.instance;
        // Advances to the next mission and resets what belongs to one part: type, threshold,
        // battle status, count, result flag and game mode.
        manager.btlMissionData.missionNowCount += 1;

        manager.nowBtlMissionSetting = manager.btlMissionData.getNowMissionData();

        this.currentMissionThreshold = manager.nowBtlMissionSetting.threshold;
        this.currentMissionType = (RunSceneController.MissionType)manager.nowBtlMissionSetting.mission_type_id;

        manager.ResetBattleStatus();

        this.currentMissionCount = 0;

        this.registResultFlg = false;

        this.gameModeType = (int)GameModeType.GameSetting;

        //プレイヤーコントローラーのディクショナリをクリアにして使いまわすのでクリアします。
        manager.playerControllers.Clear();
    }

    /// <summary>
    /// Resets and re-initializes the start animation, then replays it with the current mission
    /// number, type and threshold.
    /// </summary>
    public void reStartAnimation() {

        PlayersManager manager = PlayersManager.instance;
	    BattleStartController battle = RefCache.Get<BattleStartController> ("BattleStartController");
	    battle.Reset ();
        battle.Init();
	    battle.AnimationStart (manager.btlMissionData.missionNowCount, manager.nowBtlMissionSetting.mission_type_id, manager.nowBtlMissionSetting.threshold);
		battle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each send helper wraps one packet; on receiving devices the session passes it to the
    /// matching On* handler, where the host relays it.
    /// </summary>
    public void sendBanana(int slot, bool large) {
        session.SendPacket(new BattleBananaPacket(slot, large));
    }

    public void sendBananaDamage(int slot) {
        session.SendPacket(new BananaDamagePacket(slot));
    }
	public void sendJump ( int slot, UnityEngine.Vector3 position) {
		this.session.SendPacket (new JumpPacket (slot, position));
	}
	public void sendGlide ( int slot, bool enable, float time ) {
        // A time of 0 means now: the slot's current clock is sent, and receivers compare it with
        // their own clock for that slot in Update.
        if(time == 0f) time = playTime[slot - 1];
		this.session.SendPacket (new GlidePacket (slot, enable, time));
	}
	public void sendSpin ( int slot, bool enable, float time ) {
        if(time == 0f) time = playTime[slot - 1];
        this.session.SendPacket (new SpinPacket (slot, enable, time));
	}
	public void sendPosition(int slot, UnityEngine.Vector3 position ) {
        this.session.SendPacket(new BattlePositionPacket(slot, position));
    }

	public void sendDead(int slot, UnityEngine.Vector3 position ) {
        this.session.SendPacket(new DeadPacket(slot, position));
    }
    public void sendMissionCount(int slot, long count) {
        // Counts above the threshold are clamped before sending, and the clamped value is also
        // written to manager.missionCounts for that slot.
        if (count > currentMissionThreshold) {
            count = currentMissionThreshold;
            PlayersManager manager = PlayersManager.instance;
            manager.missionCounts[slot] = count;
        }
        session.SendPacket(new MissionCountPacket(slot, count));
    }

    public void sendUnrivalMode(int slot, float duration) {
        session.SendPacket (new UnrivalModePacket (slot, duration));
    }

    public void sendRocketMode ( int slot, float duration ){
        this.session.SendPacket(new RocketModePacket(slot, duration));
    }

    public void sendSpeedChange(int slot, int speed) {
        this.session.SendPacket(new SpeedChengePacket(slot, speed));
    }
	public void sendLadder( int slot, float duration ) {
		this.session.SendPacket(new LadderPacket(slot, duration));
	}
	public void sendBarrier(int slot, int barrier) {
        this.session.SendPacket(new BarrierPacket(slot, barrier));
    }

    void OnGameReady(int slot, float time) {

        PlayersManager manager = PlayersManager.instance;
        if (session.isServer) {
            // Reports for slots outside 1..4 are ignored, so playTime is only indexed within its
            // bounds here.
            if (slot < 1 || slot > playTime.Length) {
                return;
            }

			// The host records each slot's reported clock. When the number of reports equals the
			// lobby size, slots 2 to 4 are each told to finish loading at their own clock + 1
			// second, and the host uses its own clock + 1. A guest that reported 20.5 gets 21.5,
			// so each player starts one second after its own report, measured on its own clock.
			playTime[slot-1] = time;
            battleStartCount++;
            if (battleStartCount == session.lobbyMember.Count) {
                for (int i = 1; i < playTime.Length; i++) {
                    session.SendPacket(new GameReadyPacket(i + 1, playTime[i] + 1.0f));
                }
                loadFinishTime = playTime[0] + 1.0f;
            }

        } else {
            // A guest ignores replies for other slots. For its own slot it spawns the first ground
            // group and sets the time at which Update completes the bar.
            if (slot != manager.myStatus.slot) return;
            groundController.SetFirstGroup ();
            loadFinishTime = time;
        }
    }

    void OnChangeSeed(int seed) {
        // Seed changes that arrive before the ground controller exists are dropped.
        if (groundController == null) {
            return;
        }
        groundController.ChangeSeed (seed);
    }

	void OnReceiveBananaUse(int slot, bool large) {
		BattlePlayerController player = RefCache.Get<BattlePlayerController> ("PlayerController");
		if (player == null) {
			return;
		}
		// The host relays the packet to everyone. The player who used the banana ignores the
		// effect, and every other player's factory starts banana mode with 20 for a large banana
		// or 10 for a small one.
		if (session.isServer) {
			session.SendPacket (new BattleBananaPacket (slot, large));
		}
		if (player.slot == slot) {
			return;
		}
		BananaFactory factory = RefCache.Get<BananaFactory> ("BananaFactory");
        if (large) {
		    factory.StartBananaMode(20); //一定中蹴散らし無敵
        } else {
		    factory.StartBananaMode(10); //一定時間返しは無敵
        }
	}

    /// <summary>
    /// Applies an area number received through the session, looking AreaSettings up by name when it
    /// is not cached.
    /// </summary>
    void AreaSetting(int areaNo) {
        if (areaSettings == null) {
            UnityEngine.GameObject obj = UnityEngine.GameObject.Find ("AreaSettings");
            areaSettings = obj.GetComponent<BattleAreaSettings> ();
        }
        areaSettings.SetAreaNo (areaNo);
    }

    /// <summary>
    /// Host-only barrier. Each call counts one ready report for a target state, either the host's
    /// own or a guest's LoadReadyPacket. When the count reaches the lobby size, the host switches
    /// to that state and resets the counter; indexes that are not State members are not counted.
    /// </summary>
    void LoadReady (int index) {
        if (!session.isServer) {
            return;
        }
        if (!Enum.IsDefined(typeof(State), index)) {
            return;
        }
        loadReadyCount++;
        if (loadReadyCount >= session.lobbyMember.Count) {
            stateMachine.SetState ((BattleSceneController.State)index);
			loadReadyCount = 0;
        }
    }

    /// <summary>
    /// On the host, each call counts one PreBattle report; once all lobby members have reported, it
    /// enters ReferenceInitialize, resets the count and sends NextBattlePacket. On a guest, a call
    /// moves straight to ReferenceInitialize.
    /// </summary>
    void NextBattle() {
        if (session.isServer) {
            PlayersManager manager = PlayersManager.instance;
            manager.nextPlayerCount++;
            if (manager.nextPlayerCount >= session.lobbyMember.Count) {
                stateMachine.SetState(State.ReferenceInitialize);
                manager.nextPlayerCount = 0;
                session.SendPacket(new NextBattlePacket( ));
            }
        } else {
            stateMachine.SetState(State.ReferenceInitialize);
        }
    }

    /// <summary>
    /// Ends the part on this device. The host broadcasts PartEndPacket, sends its final count and
    /// records its own result through OnPartResut; a guest answers with its slot and final count in
    /// a PartResultPacket.
    /// </summary>
    void OnPartEnd() {
        gameModeType = (int)GameModeType.GameMiddleResult;
        PlayersManager playerManager = PlayersManager.instance;
		int slotNo = playerManager.myStatus.slot;
		if (session.isServer) {
			session.SendPacket(new PartEndPacket());
			sendMissionCount(slotNo, playerManager.missionCounts[slotNo]);
			OnPartResut(slotNo, playerManager.missionCounts[slotNo]);
		} else {
			session.SendPacket (new PartResultPacket (slotNo,
				playerManager.missionCounts [slotNo]));
		}
    }
    /// <summary>
    /// Slots whose final result has arrived in this part; guards against counting a slot twice.
    /// </summary>
    List<int> partEndCount = new List<int>();
    void OnPartResut(int slot, long count) {
        // 二度渡し防止
        if (partEndCount.Contains (slot)) {
            return;
        }
        partEndCount.Add (slot);
        // Slot 0 carries no result; for real slots the count is stored and synced again.
        if (slot > 0) {
            PlayersManager playerManager = PlayersManager.instance;
            playerManager.missionCounts [slot] = count;
            sendMissionCount(slot, count);
        }
		// 全プレイヤーの結果が取得できたかチェック
		if (session.isServer && slot > 0) {
            session.SendPacket(new PartResultPacket(slot, count));
            if (partEndCount.Count >= session.lobbyMember.Count) {
                partEndCount.Clear();
                PartResultView();
                session.SendPacket(new PartResultPacket(0, 0));
            }
        }
        // チェックしたプレイヤーデータを元に順位や獲得数をプレイヤー/サーバー端末同時に取得
        else if(slot == 0) {
			PartResultView ();
		}
    }
    /// <summary>
    /// Applies banana damage to whichever player holds the slot, the local player included.
    /// </summary>
    void OnBananaDamage(int slot) {
        PlayersManager manager = PlayersManager.instance;
        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
		player.BananaDamage ();
    }

	void OnJump(int slot, UnityEngine.Vector3 position) {
		PlayersManager playerManager = PlayersManager.instance;
		// The remote-player handlers share a pattern: ignore events about the local slot, find the
		// controller by slot, apply the event, and, on the host, send it again so that every guest
		// receives it.
		if ( slot == playerManager.myStatus.slot )
			return;

		var player = playerManager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
		if (player == null) {
			return;
		}
        // The position is corrected only in GamePlay; the jump itself plays in any mode.
        if(gameModeType == (int)GameModeType.GamePlay) {
			player.transform.position = position;
		}
		player.ForceJump ();

		if ( session.isServer ) {
            sendJump(slot, position);
		}
	}

    void OnGlide (int slot, bool enable, float glideTime) {
        PlayersManager playerManager = PlayersManager.instance;
        if ( slot == playerManager.myStatus.slot )
            return;
        if (slot < 1 || slot > playerTimer.Length)
            return;
        // 経過時間の多い物を優先して実行
		playerTimer[slot - 1].glideFlag = enable;
		playerTimer[slot-1].glideTime = glideTime;

        if (session.isServer) {
            sendGlide(slot, enable, glideTime);
        }
    }

	/// <summary>
	/// Same queueing as OnGlide, for the spin flag.
	/// </summary>
	void OnSpin (int slot, bool enable, float time) {
        PlayersManager playerManager = PlayersManager.instance;
        if( slot == playerManager.myStatus.slot )
            return;
        if (slot < 1 || slot > playerTimer.Length)
            return;
        // 経過時間の多い物を優先して実行
		playerTimer[slot - 1].spinFlag = enable;
		playerTimer[slot - 1].spinTime = time;

        if (session.isServer) {
            sendSpin(slot, enable, time);
        }
	}

	void OnPosition ( int slot, UnityEngine.Vector3 position ) {
        // Position updates are dropped outside GamePlay.
        if(gameModeType != (int)GameModeType.GamePlay) {
            return;
        }
        PlayersManager manager = PlayersManager.instance;
        if ( slot == manager.myStatus.slot )
            return;

        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
        player.transform.position = position;
	}

	void OnDead ( int slot, UnityEngine.Vector3 position){
        PlayersManager manager = PlayersManager.instance;
        if (slot == manager.myStatus.slot)
            return;

        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
        // Starts dead mode at the reported position for the remote player's own deadDuration.
        player.StartDeadMode(player.deadDuration, position);
        if (session.isServer) {
            sendDead(slot, position);
        }
	}

	void OnMissionCount ( int slot, long count ) {
        PlayersManager manager = PlayersManager.instance;
		if (slot == manager.myStatus.slot)
			return;

		var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
		if (player == null) {
			return;
		}
		// Stores the synced count that this slot's gauge and the ranking read; counts are accepted
		// only for slots that have a controller.
		manager.missionCounts [slot] = count;
		if( session.isServer ) {
            sendMissionCount(slot, count);
		}
	}

	void OnUnrivalMode (int slot, float duration) {
        PlayersManager manager = PlayersManager.instance;
        if (slot == manager.myStatus.slot)
            return;

        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
        player.StartUnrivalMode(duration);
        if (session.isServer) {
            this.sendUnrivalMode(slot, duration);
        }
	}

    void OnRocketMode(int slot, float duration) {
        PlayersManager manager = PlayersManager.instance;
        if (slot == manager.myStatus.slot)
            return;

        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
        player.SetStartDashTime(duration);
        if (session.isServer) {
            this.sendRocketMode(slot, duration);
        }
    }

    void OnSpeedChange(int slot, int speed) {
        PlayersManager manager = PlayersManager.instance;
        if (slot == manager.myStatus.slot)
            return;

        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
        player.ChangeSpeed(speed);
        if (session.isServer) {
            this.sendSpeedChange(slot, speed);
        }
    }

	void OnPeerDisconnected(string peerID) {
		PlayersManager manager = PlayersManager.instance;
        // Drops the peer's controller from the dictionary; another peer's character object is also
        // destroyed, while the local one is only removed.
        if (manager.playerControllers.ContainsKey(peerID)) {
            if (!manager.myStatus.peerID.Equals (peerID)) {
                BattlePlayerController player = manager.playerControllers [peerID];
                if (player != null) {
                    Destroy (player.gameObject);
                }
            }
            manager.playerControllers.Remove(peerID);
        }

        //ホスト端末のセッションが切断とそもそも自分が切断（タブを閉じた場合など）
        if ((!manager.myStatus.peerID.Equals(peerID) && !session.serverPeer.peerID.Equals(peerID))
            && session.lobbyMember.Count >= 2 )
		{
            //切断時のプレイヤーデータはみんなで共有しておく。
            StatusInfo status = manager.playersStatus[peerID];
			//プレイヤーのスロット情報を切断情報として格納
			manager.disConnectedSlot.Add(status.slot);

            //ゲームパラメータが切断済みになっている
            if (UnityEngine.GameObject.Find(string.Concat("playerGauge_", status.slot, "p")))
            {
                //プレイヤーのステータス用のゲージを非表示に
                UnityEngine.GameObject.Find(string.Concat("playerGauge_", status.slot, "p")).SetActive(false);
                UnityEngine.GameObject.Find(string.Concat("CosplayIcon_", status.slot)).SetActive(false);
                UnityEngine.GameObject.Find(string.Concat("name", status.slot, "p")).SetActive(false);
            }

            // This branch handles a peer that is neither this device nor the host leaving a lobby
            // of at least two: its slot is marked disconnected and its HUD hidden. Outside
            // GamePlay, a host waiting for reports may already have enough, so the pending
            // handshake is checked again.
            if (gameModeType != (int)GameModeType.GamePlay)
            {
                //全部のプレイヤーが揃った、全プレイヤーの読み込みが完了したなどホスト端末側の読み込み待ち状態になっている時
                int c = (int)this.stateMachine.nowKey;
                int d = this.session.lobbyMember.Count;

                // NextBattle
                if (c == (int)State.PreBattle && manager.nextPlayerCount == d)
                {
                    this.NextBattle();
                }
                // LoadReady
                else if (c < (int)State.RunMode && loadReadyCount >= d && session.isServer)
                {
                    // A load step already has enough reports, so the host advances to the state
                    // that step was waiting for.
                    LoadReady(NextLoadState(c));
                }
                // GameReady
                else if (c == (int)State.RunReady && battleStartCount >= d)
                {
                    // Runs the GameReady step again with the departed slot and a time of 0.
                    this.OnGameReady(status.slot, 0);
                }
                // PartResult
                else if (gameModeType == (int)GameModeType.GameMiddleResult && partEndCount.Count >= d)
                {
                    OnPartResut(status.slot, 0);
                }

            }

        } else {

			// Any other disconnect (this device, the host, or a lobby under two members) shows the
			// session-disconnect dialog once, hides an open part-result panel, and stops play with
			// GameDisConnect.
			if ( connectError == null) {
				connectError = UnityEngine.Object.Instantiate (UnityEngine.Resources.Load<UnityEngine.GameObject> ("Prefabs/Dialog/Battle/Error/SessionDisconnect")) as UnityEngine.GameObject;
				connectError.transform.parent = this.rootUI.transform;
				connectError.transform.localScale = UnityEngine.Vector3.one;
				connectError.SetActive (true);

                //バトル結果処理中であれば、結果を非表示にする
			    if (battlePartResultPanel != null)
			    {
                    battlePartResultPanel.SetActive(false);
			    }
			}
			// ゲームをストップする
            gameModeType = (int)GameModeType.GameDisConnect;
        }
     }

    /// <summary>
    /// Maps a state in which the host waits for LoadReady reports to the state those reports lead
    /// to.
    /// </summary>
    private int NextLoadState(int c) {
        switch ((State)c) {
        case State.ApplyGameSettings:
            return (int)State.AreaInitialize;
        case State.AreaInitialize:
            return (int)State.PlayersGauge;
        case State.StageInitialize:
            return (int)State.RunReady;
        default:
            // The host waits for no other load step; LoadReady ignores -1.
            return -1;
        }
    }

    void OnLadder(int slot, float duration) {
        PlayersManager manager = PlayersManager.instance;
        if (slot == manager.myStatus.slot)
            return;

        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
        // Starts ladder mode on the remote player for the reported duration; the host then relays
        // it.
        player.StartLadderMode(duration);
        if (session.isServer) {
            this.sendLadder(slot, duration);
        }
    }

	void OnBarrier(int slot, int barrier) {
        PlayersManager manager = PlayersManager.instance;
        if (slot == manager.myStatus.slot)
            return;

        var player = manager.playerControllers.Values.FirstOrDefault(p => p.slot == slot);
        if (player == null) {
            return;
        }
		player.AddBarrier (barrier);
        if (session.isServer) {
            this.sendBarrier(slot, barrier);
        }
	}
}
