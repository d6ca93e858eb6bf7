/*
 * Drives the tutorial run through the base class's state machine, with each override advancing by
 * SetState. The order is CheckPlayable, StartLoadingView, InitializeReference, ApplyGameSettings,
 * InitializeArea, InitializeStage, InitializeRunMode, then RunMode. The loading states work one
 * step per frame, returning early until a lookup or load succeeds, and move progressRatio forward
 * from 8 to 100. Compared with a normal run it hides score and mileage UI, skips the player check,
 * uses the protagonist ID 1000, places the fire boss close, and lowers SE volume, which GoToMenu
 * restores.
 */
using System;
using UnityEngine;
using static Api;


/////////////////
//  チュートリアル用メイン制御
public class TutorialRunSceneController : RunSceneController
{
	protected override void ApplyGameSettingsEnter()
	{
		// スタートダッシュアイコン非表示
		GameObject actionIcon = RefCache.Get<GameObject>("StartDashIconObject");
		// These icons were cached during InitializeReference, which runs before this state.
		actionIcon.SetActive(false);

		// バリアホルダ非表示
		GameObject barrierIcon = RefCache.Get<GameObject>("BarrierIconObject");
		barrierIcon.SetActive(false);
	}

	/// <summary>
	/// Everything here happens in a single frame before moving to InitializeArea; each board is
	/// hidden only if it is found by name.
	/// </summary>
	protected override void ApplyGameSettingsUpdate()
	{
		ProgressBarUpdate();

		// UI非表示設定
		GameObject mileage = GameObject.Find("MileageBoard");
		if (mileage)
		{
			mileage.SetActive(false);
		}
		GameObject score = GameObject.Find("ScoreBoard");
		if (score)
		{
			score.SetActive(false);
		}
		GameObject speedGauge = GameObject.Find("SpeedGauge");
		if (speedGauge)
		{
			speedGauge.SetActive(false);
		}

		// パラメータ設定
		RunParameter p = RunParameter.instance;
		RunParameter.InitizalizeParameters ip = new RunParameter.InitizalizeParameters();

		ip.spinningScoreRate = defaultSpinningScoreRate;
		ip.fireDuration = 86400.0f;
		ip.firePointNorma = defaultFirePointNorma;
		ip.dashDuration = defaultDashDuration;
		ip.ladderDuration = defaultLadderDuration;
		ip.magnetDuration = defaultMagnetDuration;
		ip.barrierHP = defaultBarrierHP;
		p.Initialize(ip);

		// 炎ボスまでの距離をボス直前へ
		firePoint = Mathf.FloorToInt(defaultFirePointNorma) - 47;

		// 次の状態へ
		stateMachine.SetState(State.InitializeArea);
	}

	protected override void CheckPlayableEnter()
	{
		// メモリクリーンアップ
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();

		// チュートリアル用のアトラス設定
		TutorialAtlasSettings ras = gameObject.AddComponent<TutorialAtlasSettings>();

		// Tutorial ではプレイヤーチェックは不要
		// 次のステートへ
		stateMachine.SetState(State.StartLoadingView);
	}

	protected override void FireToRunExit()
	{
		// フェードアウト開始
		cameraController.fade.FadeOut();
	}

	protected override void InitializeAreaUpdate()
	{
		ProgressBarUpdate();

		if (!areaSettings)
		{
			GameObject areaSetting = GameObject.Find("AreaSettings");
			areaSettings = areaSetting.GetComponent<AreaSettings>();
			return;
		}

		// Trace: the first frame only caches AreaSettings, and the next sets the BGs and jumps to
		// 8. It then waits on ChangeBG until it returns true and moves to 9. The frame after that
		// switches to InitializeStage.
		if (progressRatio < 7)
		{
			areaSettings.SetAreaNo(1); // BGをエリア1に設定
			areaSettings.SetFireAreaNo(); // 炎ボス接近時のBGを設定
			progressRatio = 8;
			return;
		}
		if (progressRatio < 9)
		{
			// 解放エリアのBGロードする
			if (!areaSettings.ChangeBG())
			{
				return;
			}
			progressRatio = 9;
			return;
		}

		stateMachine.SetState(State.InitializeStage);
	}

	// 参照初期化状態の動作
	protected override void InitializeReferenceEnter()
	{
	}

	// 参照初期化状態の更新
	protected override void InitializeReferenceUpdate()
	{
		// 立ち上がりを画面変化するまでの進行率
		ProgressBarUpdate();

		// Each frame caches at most one missing reference and returns, so this takes at least one
		// frame per entry. The order matters: GroundController needs playerController, and the UI
		// lookups need the cached RunUICamera.
		if (!RefCache.Contains("PoolContainer"))
		{
			RefCache.Set("PoolContainer", Instantiate(poolContainerPrefabs));
			return;
		}

		if (!RefCache.Contains("RunSceneController"))
		{
			RefCache.Set("RunSceneController", GetComponent<RunSceneController>());
			return;
		}

		if (!RefCache.Contains("PlayerController"))
		{
			int supporterID = 1000; // protagonist
			PlayerFactory factory = GetComponent<PlayerFactory>();
			// An existing Player-tagged object is reused; otherwise the factory creates the
			// protagonist.
			GameObject obj = GameObject.FindWithTag("Player") ?? factory.Create(supporterID);
			if (!obj)
			{
				return;
			}

			playerController = obj.GetComponent<PlayerController>();
			RefCache.Set("PlayerController", playerController);
			return;
		}

		if (!RefCache.Contains("GroundController"))
		{
			GameObject generator = GameObject.FindWithTag("GroundGenerator") ?? Instantiate(groundGeneratorPrefabs);
			if (!generator)
			{
				return;
			}

			groundController = generator.GetComponent<GroundController>();
			if (!groundController)
			{
				return;
			}
			groundController.playerTransform = playerController.transform;
			RefCache.Set("GroundController", groundController);
			return;
		}

		// ※以下、キャッシュ内にカメラが必要である
		GameObject runUI = null;

		if (!RefCache.Contains("RunUICameraObject"))
		{
			runUI = GameObject.Find("RunUICamera");
			if (!runUI)
			{
				return;
			}
			RefCache.Set("RunUICameraObject", runUI);
			return;
		}

		runUI = RefCache.Get<GameObject>("RunUICameraObject");

		if (!RefCache.Contains("MileageRenderer"))
		{
			Transform t = runUI.transform.Find("MileageBoard/MileageRenderer");
			if (!t)
			{
				return;
			}
			mileageRenderer = t.GetComponent<SpriteText>();
			RefCache.Set("MileageRenderer", mileageRenderer);
			return;
		}

		if (!RefCache.Contains("ScoreRenderer"))
		{
			Transform t = runUI.transform.Find("ScoreBoard/ScoreRenderer");
			if (!t)
			{
				return;
			}
			scoreRenderer = t.GetComponent<SpriteText>();
			RefCache.Set("ScoreRenderer", scoreRenderer);
			return;
		}

		if (!RefCache.Contains("FireGaugeController"))
		{
			Transform t = runUI.transform.Find("FireGauge");
			if (!t)
			{
				return;
			}
			fireGaugeController = t.GetComponent<GaugeController>();
			RefCache.Set("FireGaugeController", fireGaugeController);
			return;
		}

		if (!RefCache.Contains("MissionGaugeController"))
		{
			Transform t = runUI.transform.Find("MissionGauge");
			if (!t)
			{
				return;
			}
			missionGaugeController = t.GetComponent<GaugeController>();
			RefCache.Set("MissionGaugeController", missionGaugeController);
			return;
		}

		if (!RefCache.Contains("StartDashIconObject"))
		{
			Transform t = runUI.transform.Find("StartDashIcon");
			if (!t)
			{
				return;
			}
			RefCache.Set("StartDashIconObject", t.gameObject);
			return;
		}

		if (!RefCache.Contains("BarrierIconObject"))
		{
			Transform t = runUI.transform.Find("BarrierIcon");
			if (!t)
			{
				return;
			}
			RefCache.Set("BarrierIconObject", t.gameObject);
			return;
		}

		if (!RefCache.Contains("PauseButtonController"))
		{
			PauseButtonController target = GameObject.Find("PauseButton").GetComponent<PauseButtonController>();
			RefCache.Set("PauseButtonController", target);
			return;
		}

		if (!RefCache.Contains("CameraController"))
		{
			GameObject camera = GameObject.FindWithTag("SubCamera");
			cameraController = camera.GetComponent<CameraController>();
			RefCache.Set("CameraController", cameraController);
			return;
		}

		if (!RefCache.Contains("TouchController"))
		{
			GameObject touch = GameObject.FindWithTag("TouchController") ?? Instantiate(touchControllerPrefabs);
			touchController = touch.GetComponent<TouchController>();
			RefCache.Set("TouchController", touchController);
			return;
		}

		// 次の状態へ
		stateMachine.SetState(State.ApplyGameSettings);
	}

	protected override void InitializeRunModeUpdate()
	{
		ProgressBarUpdate();

		// Works one step per frame. First it places the initial ground group (96), then the
		// mission gauge (100). It then waits until progressDisplay also reads 100 before lifting
		// the player to y = 1 and starting RunMode.
		if (progressRatio < 96)
		{
			groundController.SetFirstGroup();   // 最初の〜グループを配置
			progressRatio = 96;
		}
		else if (progressRatio < 97)
		{
			InitializeMissionGauge();           // ミッション進捗表示は、ここ(一番最後)へ
			progressRatio = 100;
		}
		else if (progressDisplay == 100)
		{
			Vector3 pos = playerController.transform.position;
			pos.y = 1.0f; // プレイヤー位置上昇用
			playerController.transform.position = pos;
			stateMachine.SetState(State.RunMode);
		}
	}

	protected override void InitializeStageUpdate()
	{
		ProgressBarUpdate();
		if (progressRatio < 95)
		{
			float preloadRate = groundController.PreLoad();
			if (preloadRate < 1f)
			{
				// Maps preload progress onto 9 to 93: a rate of 0.5 gives 9 + 42 = 51, and
				// anything below 1 stays at most 93. A finished preload jumps to 95.
				progressRatio = 9 + Mathf.FloorToInt(85f * preloadRate);
			}
			else
			{
				progressRatio = 95;
			}
			return;
		}

		stateMachine.SetState(State.InitializeRunMode);
	}

	protected override void RunModeEnter()
	{
		// This setup runs only on the first RunMode entry; later entries only resync the player
		// speed.
		if (!initialized)
		{
			AudioPlayer.PlayBGM("Tutorial");	// BGM再生
			sweetsCount = 0;					// 多段砲台抑止後、カウント開始用

			// メニュー未到達の場合のみ、バンドルをキャッシュする
			if (!GameData.userData.additionalStore.ContainsKey(AdditionalStoreKey.MenuAccession) ||
				!bool.Parse(GameData.userData.additionalStore[AdditionalStoreKey.MenuAccession].ToString()))
			{
				StartCoroutine("AssetBundleDiskCache"); // バンドル差分DLキャッシュ
			}
		}

		// プレイヤー速度を地面のスクロールと同期
		playerController.velocityX = groundController.velocityX;
		initialized = true;
	}

	protected override void RunToFireExit()
	{
		// フェードアウト開始
		cameraController.fade.FadeOut();

		// Alternates the fire voice by frame parity: odd frames play say_fire_a, even ones
		// say_fire_b.
		if (Time.frameCount % 2 == 1)
		{
			AudioUtil.PlaySingleVoice("say_fire_a");
		}
		else
		{
			AudioUtil.PlaySingleVoice("say_fire_b");
		}

		// フェードアウト終了判定はここでは行わず、プレイヤーの死亡演出で行う。
		// 演出が終わる前に炎ボスが出てこないようにするため
	}

	protected override void StartLoadingViewUpdate()
	{
		// Each reference is cached only when absent, so repeated frames do not overwrite it.
		if (!RefCache.Contains("UI Root"))
		{
			RefCache.Set("UI Root", rootUI);
		}
		if (!RefCache.Contains("LoadingUI"))
		{
			RefCache.Set("LoadingUI", loadingUI);
		}
		if (!RefCache.Contains("Loading"))
		{
			RefCache.Set("Loading", loadingUI.GetComponent<Loading>());
		}

		Loading loading = RefCache.Get<Loading>("Loading");
		if (!loading)
		{
			return;
		}

		// ローディング開始
		if (!loading.connectionStarted)
		{
			// The tips request is started once. This state then polls each frame and moves to
			// InitializeReference once connectionFinished is true.
			loading.StartGetTips();
		}

		// ローディング終了
		if (loading.connectionFinished)
		{
			// 次の状態へ
			stateMachine.SetState(State.InitializeReference);
		}
	}

	public override void Start()
	{
		base.Start();
		// Set after base.Start so the tutorial begins at CheckPlayable.
		stateMachine.SetState(State.CheckPlayable);

		Application.targetFrameRate = 60;

		// チュートリアル状態の記録
		tutorialFlag = true;

		// チュートリアルではSE音量を下げる
		AudioPlayer.volumeSE = 0.3f;
	}

	public override void Update()
	{
		// Does not call base.Update, so only the state machine and the back key run here.
		stateMachine.Update();

		// バックキーの状態更新
		UpdateBackKeyState();
	}

	public override void OnDisable()
	{
		// StopCoroutine with a string only stops coroutines started with the same string, which
		// matches the StartCoroutine call in RunModeEnter.
		StopCoroutine("AssetBundleDiskCache");
		base.OnDisable();
	}
}
