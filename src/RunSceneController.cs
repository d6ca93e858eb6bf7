/*
 * Runs one play session of the run scene as a state machine whose Enter, Update and Exit handlers
 * are registered in Start and driven every frame from Update. It checks that the game can be
 * played, shows the loading view, asks the server to start the run, optionally downloads
 * replacement run settings, gathers scene references, applies run parameters, and builds the area,
 * stage and run mode. During play it counts score, medals, experience, fire points and mission
 * progress, switches between run and fire mode, and times the adult helpers' skills. On death it
 * either offers one resurrection, rebuilding the player from the mutate card, or submits the
 * result, queues result dialogs and ends with an interstitial ad and a return to the menu. The
 * steps share state through the string-keyed RefCache, the RunParameter singleton and GameData,
 * and network coroutines move the state machine on when their responses arrive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RunSceneController : MonoBehaviour
{
	/// <summary>
	/// Target frame rates that Update switches between: LowFrameRate while the time scale is zero
	/// and HighFrameRate otherwise.
	/// </summary>
	protected const int LowFrameRate = 10;
	protected const int HighFrameRate = 60;
	/// <summary>
	/// Set by AdClosed and AdFailed and polled by ShowIntersAd. Both are cleared before each ad
	/// attempt, so a flag left by an earlier ad cannot end the wait early.
	/// </summary>
	bool isAdClosed = false;
	bool isAdFailed = false;

	/// <summary>
	/// Ad types come from the cached "RunAdsList", with each integer cast to this enum. ShowAction
	/// only maps AdMob to an action, so the other values are skipped when ads are shown.
	/// </summary>
	public enum ResultIntersAdType
	{
		Adfurikun	= 1,
		AdFox		= 2,
		AdMob		= 3,
	}
	/// <summary>
	/// Mission types are cast straight from integer ids in server responses, so the numeric values
	/// must match those ids. Event marks an event mission and None a run without mission progress.
	/// SendResultScoreEnter creates one counter for every value here before filling them from the
	/// mission aggregate.
	/// </summary>
	public enum MissionType 
	{
		Event					= -1,
		None					= 0,
		Score					= 10,
		Distance				= 20,
		SweetsAll				= 30,
		SweetsConfeito			= 40,
		SweetsCandy				= 50,
		SweetsCookie			= 60,
		SweetsDonut 			= 70,
		SweetsCake				= 80,
		SweetsChocobi   		= 90,
		EnemyAll				= 100,
		EnemyPiment				= 110,
		EnemyCarrot				= 120,
		DoubleJump				= 130,
		Jump					= 140,
		SweetsCottonCandy		= 150,
		SweetsMacaron   		= 160,
		Curry					= 170,
		RedPiment				= 180,
		YellowPiment			= 190,
		MedalTotalPrice			= 200,
		Exp						= 210,
		BlackCloud				= 220,
		Meteo					= 230,
		Needle					= 240,
		Glide					= 250,
		TripleJump				= 260,
		SpinScore				= 270,
		FireMode				= 280,
		ItemDash				= 290,
		ItemLadder				= 300,
		ItemMagnet				= 310,
		Gem						= 320,
		Heart					= 330,
		Buriburi				= 340,
		RedPants				= 350,
		DropSweetsLv1			= 360,
		DropSweetsLv2			= 370,
		DropSweetsLv3			= 380,
		DropSweetsLv4			= 390,
		StartDash				= 400,
		LastSpurt				= 410,
		GreenPiment				= 420,
		Medal					= 430,
		Damage					= 440,
		ItemGiant				= 450,
		Cactus					= 460,
		Grilled					= 470,
		Broccoli				= 480,
		Eggplant				= 490,
		Tomato					= 500,
		Pumpkin					= 510,
		UFO						= 520,
		Soldier					= 530,
		TestSweets				= 5010,
		TestEnemy				= 5020,
		TestHole				= 5030,
		TestItemBox				= 5040,
	}

	/// <summary>
	/// States registered in Start. A first run goes CheckPlayable, StartLoadingView,
	/// UpdateUserInfo, optionally OverwriteRunSettings, then InitializeReference,
	/// ApplyGameSettings, InitializeArea, InitializeStage, InitializeRunMode and RunMode.
	/// RunToFire, FireMode and FireToRun loop back to RunMode. Death leads to SendResultScore and
	/// StartResultView, or through InitializeResurrection to either CancelResurrection or the
	/// Refresh states and ReturnRunMode.
	/// </summary>
	protected enum State
	{
		CheckPlayable,
		StartLoadingView,
		UpdateUserInfo,
		OverwriteRunSettings,
		InitializeReference,
		ApplyGameSettings,
		InitializeArea,
		InitializeStage,
		InitializeRunMode,
		RunMode,
		RunToFire,
		FireMode,
		FireToRun,
		SendResultScore,
		StartResultView,
		InitializeResurrection,
		CancelResurrection,
		RefreshReference,
		RefreshGameSettings,
		RefreshStage,
		ReturnRunMode,
	}

	/// <summary>
	/// When true, AddScore ignores all points and InitializeMissionGauge forces the mission type to
	/// None. Start sets it false, and while it is set the back-key handler resumes play with
	/// ForcePlayQuick.
	/// </summary>
	public bool tutorialFlag{get; protected set;} //< チュートリアル
	/// <summary>
	/// Inspector defaults handed to RunParameter.Initialize in both ApplyGameSettingsUpdate and
	/// RefreshGameSettingsUpdate, so after a resurrection the skill effects are applied again on
	/// top of these base values.
	/// </summary>
	public float defaultSpinningScoreRate = 2.0f;
	public float defaultFireDuration = 8.0f;
	public float defaultFirePointNorma = 600.0f;
	public float defaultDashDuration = 5.0f;
	public float defaultLadderDuration = 5.0f;
	public float defaultMagnetDuration = 5.0f;
	public float defaultGiantDuration = 5.0f;
	public float defaultShadowDuration = 10.0f;
	public int defaultBarrierHP = 1;
	public float defaultGlideDuration; //< デフォルトの滑空スキル時間
	/// <summary>
	/// The pool container prefab is instantiated by InitializeReferenceImpl while no pool container
	/// is cached. The touch controller and ground generator prefabs are instantiated only when no
	/// tagged object exists in the scene. spinBonusRatePrefabs is allocated from the pool for each
	/// spin bonus popup.
	/// </summary>
	public GameObject poolContainerPrefabs;
	public GameObject touchControllerPrefabs;
	public GameObject groundGeneratorPrefabs;
	public GameObject spinBonusRatePrefabs;
	/// <summary>
	/// Fire gauge points added by AddFirePoint and clamped to RunParameter.instance.firePointNorma.
	/// RunModeUpdate switches to RunToFire once the points reach the norma, and they are reset to
	/// zero when fire mode starts and when it ends.
	/// </summary>
	public float firePoint{get; protected set;}
	/// <summary>
	/// True from RunToFireEnter until fire mode is ended in FireToRunUpdate or
	/// InitializeResurrectionUpdate. While it is set, AddSweetsCount and AddFirePoint add nothing.
	/// </summary>
	public bool isFireMode{get; protected set;}
	public GameObject rootUI;
	public GameObject loadingUI;
	/// <summary>
	/// Set by the first RunModeEnter and cleared at loading start. Until it is set, the pause,
	/// focus and back-key handlers do nothing. Afterwards RunModeEnter skips its one-time start-up,
	/// so returning from fire mode or resurrection does not replay the start jingle or restart the
	/// adults.
	/// </summary>
	public bool initialized{get; protected set;}
	public GameObject mutateModeUI;
	/// <summary>
	/// mutateMode is set when the dying player qualifies for resurrection and the offer is shown.
	/// runMutateMode is set only when the player accepts through StartResurrection. Both are sent
	/// to the server as is_mutate and run_mutate.
	/// </summary>
	public bool mutateMode{get; protected set;}
	public bool runMutateMode{get; protected set;}
	/// <summary>
	/// Collected sweets, not counted during fire mode. The count is passed with score and mileage
	/// to GroundController.IsLevelUp to decide speed-ups.
	/// </summary>
	public int sweetsCount{get; protected set;}
	/// <summary>
	/// CalculationDefeat sums the values of every key containing "Enemy" to give the defeat count
	/// sent with the result.
	/// </summary>
	protected Dictionary<string, int> eventMissionCounter = new Dictionary<string, int>();
	/// <summary>
	/// Backing fields for the properties below. All except mileage__ hold the value XORed with
	/// mask, and mileage__ holds the negated mileage. Read and write them only through the
	/// properties.
	/// </summary>
	protected int mask__;
	protected float mileage__;
	protected long score__;
	protected long spinScore__;
	protected int resultMedal__;
	protected int medal__;
	protected int adultMedal__;
	protected int exp__;

	/// <summary>
	/// Three slots each for supporters and adult helpers. The adult arrays are parallel:
	/// adultTimeCounter holds the seconds of skill time left, adultFinishFlg marks a finished
	/// skill, and adultAlphaFlg marks that the fading component was added in the last four seconds.
	/// </summary>
	protected SupporterRunController[] supporterController = new SupporterRunController[3];
	protected AdultRunController[] adultController = new AdultRunController[3];
	protected float[] adultTimeCounter = new float[3];
	protected bool[] adultFinishFlg = new bool[3];
	protected bool[] adultAlphaFlg = new bool[3];
	/// <summary>
	/// Last values written to the score and mileage text. StartLoadingViewEnter sets both to -1 so
	/// the first ApplyToGameUI call redraws; later frames redraw only when a value changes.
	/// </summary>
	protected long displayScore;
	protected int displayMileage;
	protected StateMachine<State> stateMachine;
	/// <summary>
	/// Time.time at which FireModeUpdate leaves fire mode. It includes the fade duration, so the
	/// full fire duration plays after the fade.
	/// </summary>
	protected float endFireTime;
	/// <summary>
	/// progressRatio is the loading target percent set by each loading step. progressDisplay is the
	/// value shown, which ProgressBarUpdate moves toward the target one percent every fourth frame.
	/// </summary>
	protected int progressRatio;
	protected int progressDisplay;
	/// <summary>
	/// Tracks which of the two frame rates is currently set, so Update only changes
	/// Application.targetFrameRate when the paused state changes.
	/// </summary>
	protected bool lowerFPSMode;
	protected ScoreCalculator scoreCalculator;
	protected MissionCounter missionCounter;
	private bool isGameOver;
	private bool keyTrigger;
	protected PlayerController playerController;
	protected GroundController groundController;
	protected CameraController cameraController;
	protected TouchController touchController;
	protected GaugeController fireGaugeController;
	protected GaugeController missionGaugeController;
	protected SpriteText mileageRenderer;
	protected SpriteText scoreRenderer;
	protected PauseButtonController pauseButton;
	/// <summary>
	/// Number of occupied adult seats. RunModeEnter uses it to space the adults so the last one
	/// keeps the same distance whatever the count.
	/// </summary>
	protected int adultMenberCount ;

	protected AreaSettings areaSettings;
	/// <summary>
	/// Key from the run-start response, sent back unchanged with the result score in
	/// SendResultScoreEnter.
	/// </summary>
	protected long onetimeKey;
	/// <summary>
	/// True when the run-start response contains "adult_released" at all, whatever its value.
	/// InitializeReferenceEnter only creates adult helpers when it is set.
	/// </summary>
	protected bool adultReleased = false;
	/// <summary>
	/// Mission read from the run-start response and turned into a MissionCounter by
	/// InitializeMissionGauge. The defaults (None, 0, 0) remain when the response carries no
	/// mission.
	/// </summary>
	protected MissionType currentMissionType;
	protected int currentMissionRank;
	protected int currentMissionThreshold;
	/// <summary>
	/// Weekly mission record. Its start_at and end_at are read only for weekly missions, and it is
	/// assigned only when the response has both the user mission and the current mission.
	/// </summary>
	protected Dictionary<string, object> userMission;
	/// <summary>
	/// Mission kind from the run-start response, 0 when absent. It chooses which mission fields
	/// UserUpdate reads and which form fields SendResultScoreEnter builds.
	/// </summary>
	protected int availableMissionKind;
	protected int availableEventMissionId;
	protected int availableDailyMissionSeriesId;
	protected int availableDailyMissionWeekDayId;
	/// <summary>
	/// Enemy defeats counted toward each defeat-triggered item in CountUpDefeat. Each counter
	/// resets to zero when its item fires, and all of them reset in ReturnRunModeUpdate.
	/// </summary>
	protected int defeatCount_Magnet;
	protected int defeatCount_Rocket;
	protected int defeatCount_Ladder;
	protected int defeatCount_Barrier;
	protected int defeatCount_Giant;
	protected int defeatCount_Shadow;
	/// <summary>
	/// Number of red pants collected. CountUpRedPant caps it at 100, after which its score bonus
	/// stops growing.
	/// </summary>
	protected int redPantCount;
	/// <summary>
	/// Resurrection offer settings from the run-start response, filled only when mutate_enable is
	/// nonzero. IsResurrection uses the score range and stage flags; the price, best score and
	/// kinds are handed to the mutate dialog.
	/// </summary>
	protected int resurrectionPrice;
	protected long resurrectionScoreRangeMin;
	protected long resurrectionScoreRangeMax;
	protected long bestScore;
	/// <summary>
	/// Bit i is set when stage i won its random roll in UserUpdate. IsResurrection tests the bit
	/// for the current ground level.
	/// </summary>
	protected int resurrectionFlags;
	protected Dictionary<string, object> resurrectionKinds = new Dictionary<string, object>();
	/// <summary>
	/// Result score that qualified for resurrection, shown in the mutate dialog. Only
	/// IsResurrection sets it, and only when the score is in range.
	/// </summary>
	protected long currentResultScore;
	/// <summary>
	/// True while the mutate dialog is up. The pause and focus handlers ignore events then, and the
	/// back key acts on the dialog.
	/// </summary>
	protected bool showResurrectionView;
	/// <summary>
	/// Debug-build score override from the run-start response. When positive, it replaces the
	/// computed record in IsResurrection.
	/// </summary>
	protected long mutateScore;
	protected IEvent runEvent;
	/// <summary>
	/// Extra distance added by the adult distance-meter effects, recomputed in ApplyToGameUI while
	/// one of them is active.
	/// </summary>
	private float offsetX;
	protected bool isAdFox = false;

	/// <summary>
	/// On first use this picks a random mask__ in [1, int.MaxValue) and returns its bitwise
	/// complement. XOR with the same value undoes itself, so storing v ^ mask and reading back (v ^
	/// mask) ^ mask returns v. For example, with mask__ = 5 the mask is -6, and 100 is stored as
	/// -98 and read back as 100. mask__ is only written here, so stored values stay readable. Long
	/// fields use the sign-extended mask.
	/// </summary>
	protected int mask{ get{ if (mask__ == 0) {mask__ = UnityEngine.Random.Range(1, int.MaxValue);} return ~mask__;}}
	/// <summary>
	/// Stored negated: the setter writes -value and the getter negates it back, so 12.5 is held as
	/// -12.5.
	/// </summary>
	public float mileage{ get { return -mileage__; } protected set { mileage__ = -value; }}
	/// <summary>
	/// Score, capped at GameData.textData.point_cap by each AddScore. StartLoadingViewEnter writes
	/// zero through this setter and the ones below, so each backing field is written with the mask
	/// before any addition.
	/// </summary>
	public long score{ get { return score__ ^ mask; } protected set { score__ = value ^ mask; }}
	public long spinScore{ get { return spinScore__ ^ mask; } protected set { spinScore__ = value ^ mask; }}
	public int resultMedal{ get { return resultMedal__ ^ mask; } protected set { resultMedal__ = value ^ mask; }}
	public int medal{ get { return medal__ ^ mask; } protected set { medal__ = value ^ mask; }}
	public int adultMedal{ get { return adultMedal__ ^ mask; } protected set { adultMedal__ = value ^ mask; }}
	public int exp{ get { return exp__ ^ mask; } protected set { exp__ = value ^ mask; }}
	/// <summary>
	/// Set once the resurrection has run. IsResurrection returns false afterwards, so a run can be
	/// resurrected only once.
	/// </summary>
	public bool resurrected{get; private set;}

	/// <summary>
	/// Reference-setup iterator stepped by hand, one MoveNext per frame, in
	/// InitializeReferenceUpdate rather than by StartCoroutine. The floats it yields only mark
	/// which step is waiting and are not read.
	/// </summary>
	protected IEnumerator<float> coroutine__;

	/// <summary>
	/// Fetches effect parameters and stores them in RunParameter.instance.effectparams, which
	/// ApplyGameSettingsUpdate polls. ApplyGameSettingsEnter sets that field to null before
	/// starting this coroutine, so the wait ends only when this assignment runs.
	/// </summary>
	private IEnumerator DownloadEffectParams()
	{
		RequestController request = RequestController.Create(Api.RequestApi.GetEffectParams);
		request.errorDialogParent = RefCache.Get<GameObject>("UI Root");
		yield return StartCoroutine(request.SendRequest());
		// The cosplay entry is read unconditionally. Supporter, adult and mutate entries are
		// copied only when the response contains them, so EffectParams sees missing keys rather
		// than null values.
		var paramDictionary = new Dictionary<string, object> {
			{"cosplay", request.apiResult["cosplay"]},
		};
		if (request.apiResult.ContainsKey("supporter"))
		{
			paramDictionary.Add("supporter", request.apiResult["supporter"]);
		}
		if (request.apiResult.ContainsKey("adult"))
		{
			paramDictionary.Add("adult", request.apiResult["adult"]);
		}
		if (request.apiResult.ContainsKey("mutate"))
		{
			paramDictionary.Add("mutate", request.apiResult["mutate"]);
		}
		RunParameter.instance.effectparams = new EffectParams(paramDictionary);
	}

	/// <summary>
	/// Sends the equipped character id and level, converts every value of the response's current
	/// record to a string, and casts the resulting dictionary to SupporterLevel for RunParameter.
	/// </summary>
	private IEnumerator DownloadSupporterLevel()
	{
		var id = GameData.userData.GetString(Api.Key.EquipCharacterID);
		var lv = GameData.userData.GetString(Api.Key.EquipCharacterLevel);

		// Waits one frame between reading the user data and building the request.
		yield return 0;

		var request = RequestController.Create(Api.RequestApi.CharacterInfo, new Dictionary<string, string> {
			{"id", id},
			{"level", lv},
		});
		request.errorDialogParent = RefCache.Get<GameObject>("UI Root");
		yield return StartCoroutine(request.SendRequest());
		var current = (Dictionary<string, object>)request.apiResult["current"];
		var currentDictionary = new Dictionary<string, string>();
		foreach (var kv in current)
		{
			currentDictionary[kv.Key] = kv.Value.ToString();
		}
		RunParameter.instance.supporterLv = (SupporterLevel)currentDictionary;
	}

	/// <summary>
	/// Posts the UFO counts gathered in ScoreRegist and copies the galaxy totals from the response
	/// into RefCache under Galaxy keys for the result dialogs. When a UFO event is present, this
	/// coroutine rather than ScoreRegist moves the state machine to StartResultView, so the result
	/// view opens only after these values are cached.
	/// </summary>
	private IEnumerator RegistGalaxyScore(Dictionary<string, string> form)
	{
		var request = RequestController.Create(Api.RequestApi.GalaxyScoreRegister, form);
		request.errorDialogParent = RefCache.Get<GameObject>("UI Root");
		yield return StartCoroutine(request.SendRequest());
		var response = request.apiResult;

		yield return 0;
		RefCache.Set("GalaxyClearedAchieveNo", response["cleared_achieve_no"]);
		RefCache.Set("GalaxyClearedAchieveNoFirst", response["cleared_achieve_no_first"]);
		RefCache.Set("GalaxyLv1Count", response["lv1_count"]);
		RefCache.Set("GalaxyLv2Count", response["lv2_count"]);
		RefCache.Set("GalaxyLv3Count", response["lv3_count"]);
		RefCache.Set("GalaxyLv4Count", response["lv4_count"]);
		RefCache.Set("GalaxyTotalPt", response["total_point"]);
		RefCache.Set("GalaxyUfoPt", response["ufo_point"]);
		RefCache.Set("GalaxyFriendPt", response["friend_point"]);
		RefCache.Set("GalaxySpecialPt", response["special_point"]);
		RefCache.Set("GalaxyFriendPtPlus", response["friend_point_plus"]);
		RefCache.Set("GalaxySpecialPtPlus", response["special_point_plus"]);
		RefCache.Set("GalaxyUfoPtCap", response["ufo_point_cap"]);

		yield return 0;
		stateMachine.SetState(State.StartResultView);
	}

	/// <summary>
	/// Started by OverwriteRunSettingsEnter when the run-start response reported run settings that
	/// need replacing. A type or version of zero clears any overwrite; otherwise the returned list
	/// replaces the settings. The state then moves to InitializeReference.
	/// </summary>
	private IEnumerator RunDataUpdate()
	{
		var request = RequestController.Create(Api.RequestApi.RunDataUpdate);
		request.errorDialogParent = RefCache.Get<GameObject>("UI Root");
		// The automatic error dialog is turned off so error code 34101 can be handled here. Other
		// errors open the dialog explicitly below.
		request.openErrorDialogApi = false;
		yield return StartCoroutine(request.SendRequest());
		var response = request.apiResult;
		if(request.error)
		{
			// For error code 34101 the response's HP and last-heal time are saved and the menu is
			// loaded. In every error case the coroutine stops without changing state.
			if (request.errorCode == "34101")
			{
				GameData.userData.Set(Api.Key.HP, response[Api.Key.HP.ToString()]);
				GameData.userData.Set(Api.Key.LastHealTime, response[Api.Key.LastHealTime.ToString()]);
				SceneLoader.LoadLevel("Menu");
			}
			else
			{
				request.OpenErrorDailog();
			}
			yield break;
		}
		yield return 0;

		var settingType = ((object)response["run_setting_type"]).ToInt();
		var settingVersion = ((object)response["run_setting_version"]).ToInt();
		// Zero in either field means no overwrite, so any cached overwrite settings are cleared
		// instead of applied.
		if (settingType == 0 || settingVersion == 0)
		{
			RunParameter.instance.ClearOverwriteRunSettings();
		}
		else
		{
			var overwriteSettings = (List<object>)response["run_setting"];
			RunParameter.instance.OverwriteRunSettings(settingType, settingVersion, overwriteSettings);
		}

		yield return 0;

		stateMachine.SetState(State.InitializeReference);
	}

	/// <summary>
	/// Converts the cached "RunAdsList", stored by UserUpdate from the run-start response, into ad
	/// types. It returns an empty list when the key is absent, in which case no ad is shown.
	/// </summary>
	protected List<ResultIntersAdType> RunAdsList()
	{
		var adType = new List<ResultIntersAdType>();
		if (RefCache.Contains("RunAdsList"))
		{
			var adList = (List<object>)RefCache.Get<object>("RunAdsList");
			adType = adList.ConvertAll( o => (ResultIntersAdType)((object)o).ToInt() );
		}

		return adType;
	}

	/// <summary>
	/// Called from the last-dialog-closed callback set in StartResultViewEnter, after the result
	/// dialogs are dismissed.
	/// </summary>
	protected void RunResultIntersAd()
	{
		StartCoroutine( ShowIntersAd(RunAdsList()) );
	}

	/// <summary>
	/// Tries the listed ad types in order until one closes without failing. Types with no action
	/// are skipped. For a type with an action, it waits every frame until AdClosed or AdFailed is
	/// called. For example, if the first type has no action and the second is AdMob, the first is
	/// skipped and AdMob is requested; whether it closes or fails, the list is then exhausted.
	/// AdEnd runs in every case, including an empty list.
	/// </summary>
	private IEnumerator ShowIntersAd(List<ResultIntersAdType> adList)
	{
		// Waits one frame before showing anything.
		yield return null;

		if (adList.Count > 0)
		{
			foreach (var adType in adList)
			{
				var actionAd = ShowAction(adType);
				if (actionAd == null)
				{
					//No action.
				}
				else
				{
					isAdClosed = false;
					isAdFailed = false;

					actionAd();
					// The wait ends only when AdClosed or AdFailed sets isAdClosed, so the chosen
					// action must lead to one of those calls.
					while(!isAdClosed)
					{
						yield return null;
					}
					// A failure keeps the loop running, so the next type in the list is tried.
					if (!isAdFailed)
						break;
				}
			}
		}
		AdEnd();
	}

	/// <summary>
	/// Clears every RefCache entry, including the ad list and result values, then returns to the
	/// menu scene.
	/// </summary>
	void AdEnd()
	{
		RefCache.Clear();
		SceneLoader.LoadLevel("Menu");
	}

	void AdClosed()
	{
		isAdClosed = true;
	}

	/// <summary>
	/// Sets both flags, so the wait loop ends and ShowIntersAd moves on to the next ad type.
	/// </summary>
	void AdFailed()
	{
		isAdFailed = true;
		isAdClosed = true;
	}

	/// <summary>
	/// Maps an ad type to the method that shows it. Only AdMob has one; every other value returns
	/// null.
	/// </summary>
	System.Action ShowAction(ResultIntersAdType adType)
	{
		switch(adType)
		{
			case ResultIntersAdType.AdMob:
				return ShowAdMob;
			default:
				break;
		}
		return null;
	}

	/// <summary>
	/// Asks the AdMob component on a child of the UI Root for a result interstitial and returns at
	/// once. The waiting happens in ShowIntersAd.
	/// </summary>
	void ShowAdMob()
	{
		Transform rootUI = RefCache.Get<GameObject>("UI Root").transform;
		Transform googleAdMob = rootUI.Find("GoogleAdMob__");
		googleAdMob.GetComponent<AdMob>().RequestInter(AdMob.AdType.AloneResultInter);

	}

	/// <summary>
	/// Posts the result form and turns the response into result-dialog data. It caches values in
	/// RefCache and enqueues dialogs in this order: Result, RankUp, RankingUp, one mission-clear
	/// dialog, the UFO point dialogs and VideoAds. It then updates the bargain status and either
	/// registers the galaxy score, which later opens the result view, or opens the result view
	/// itself.
	/// </summary>
	private IEnumerator ScoreRegist(Dictionary<string, string> form)
	{
		var request = RequestController.Create(Api.RequestApi.ScoreRegister, form);
		request.errorDialogParent = RefCache.Get<GameObject>("UI Root");
		yield return StartCoroutine(request.SendRequest());
		var response = request.apiResult;
		yield return 0;
		RefCache.Set("runResultMaxRecord", response["prev_hi_point"]);
		// Stored as the text "false". StartResultViewEnter parses it with bool.Parse, so only
		// "true" or "false" may be written here.
		RefCache.Set("runResultIsScoreUpdate", "false");
		RunDialogController.Enqueue("RunDialog/Result");

		if (response.ContainsKey(Api.Key.RankingResult))
		{
			GameData.userData.additionalStore[Api.Key.RankingResult] = response[Api.Key.RankingResult];
		}
		if (response.ContainsKey(Api.Key.RankingStatus))
		{
			GameData.userData.additionalStore[Api.Key.RankingStatus] = response[Api.Key.RankingStatus];
		}

		// A level-up shows the rank-up dialog only when the new rank record is non-empty. Its
		// bonus, rank and score bonus are cached for that dialog.
		if (response.IsMatch("is_level_up", (v) => ((object)v).ToInt() == 1))
		{
			var newRankRecordDic = Util.ConvertDictionaryObjectToString((Dictionary<string, object>)response["user_rank_new_record"]);
			if (newRankRecordDic.Count != 0)
			{
				var levelUpRecord = (UserRank)newRankRecordDic;
				RefCache.Set("runRankUpMedalAmount", levelUpRecord.rankup_bonus);
				RefCache.Set("runRankUpRank", response["level"]);
				RefCache.Set("runRankUpRankBonusRate", levelUpRecord.score_bonus);
				RunDialogController.Enqueue("RunDialog/RankUp");
			}
		}
		if (response.IsMatch("is_score_update", (v) => ((object)v).ToInt() == 1))
		{
			RefCache.Set("runResultIsScoreUpdate", "true");
		}

		yield return 0;

		// The ranking-up dialog needs all three ranking lists (before, after and next after) to be
		// non-empty.
		if (response.ContainsKey(Api.Key.Ranking))
		{
			var rankingDetail = GameData.userData.RankingBeforeAfter(response);
			if (rankingDetail["rankingBefore"].Count > 0 
				&& rankingDetail["rankingAfter"].Count > 0
				&& rankingDetail["rankingAfterNext"].Count > 0)
			{
				RefCache.Set("runRankingRankingDetail", rankingDetail);
				RefCache.Set("runRankingIsRankingUp", "true");
				RunDialogController.Enqueue("RunDialog/RankingUp");
			}
		}

		// Defaults for all three mission flags, so the result dialogs read false when the response
		// clears nothing.
		RefCache.Set("runEventMissionIsScore", "false");
		RefCache.Set("runDailyMissionIsClear", "false");
		RefCache.Set("runMissionIsClear", "false");

		// Kind 3 takes the daily path and kind 2 the event path. Only when neither matches is the
		// plain mission clear checked, and that also needs the mission list in the response.
		if (response.IsMatch(Api.Key.MissionKind, (v) => ((object)v).ToInt() == 3))
		{
			if (response.IsMatch(Api.Key.MissionClear, (v) => ((object)v).ToInt() == 1))
			{
				RefCache.Set("runDailyCurrentMission", response[Api.Key.CurrentMission]);
				RefCache.Set("runDailyMissionResult", response[Api.Key.MissionResult]);
				RefCache.Set("runDailyMissionIsClear", "true");
				RunDialogController.Enqueue("RunDialog/DailyMissionClear");
			}
		}
		else if (response.IsMatch(Api.Key.MissionKind, (v) => ((object)v).ToInt() == 2))
		{
			RefCache.Set("runEventMissionIsScore", "true");
			RefCache.Set("runEventMissionCurrentScore", response[Api.Key.MissionScoreCurrent]);
			RefCache.Set("runEventMissionIsClear", "false");
			// For kind 2, event progress is always cached. The clear dialog and the event info
			// update follow only when mission_clear is 1.
			if (((object)response[Api.Key.MissionClear]).ToInt() == 1)
			{
				GameData.userData.SetEventMissionInfo(response);
				RefCache.Set("runEventMissionIsClear", "true");
				RunDialogController.Enqueue("RunDialog/EventMissionClear");
			}
		}
		else if (response.IsMatch(Api.Key.MissionClear, (v) => ((object)v).ToInt() == 1)
			&& response.ContainsKey(Api.Key.MissionList))
		{
			List<object> missionList = (List<object>)response[Api.Key.MissionList];
			RefCache.Set("runMissionResult", response[Api.Key.MissionResult]);
			RefCache.Set("runMissionNextDate", response[Api.Key.MissionNextDate]);
			// The first list entry is the cleared mission. The next mission is cached only when
			// the list has exactly two entries.
			RefCache.Set("runMissionCurrentMission", missionList[0]);
			if (missionList.Count == 2)
			{
				RefCache.Set("runMissionNextMission", missionList[1]);
			}
			RefCache.Set("runMissionIsClear", "true");
			RunDialogController.Enqueue("RunDialog/MissionClear");
		}

		yield return 0;
		if (RefCache.Contains("UFOEvent"))
		{
			RunDialogController.Enqueue("RunDialog/ResultUfoPoint1");
			RunDialogController.Enqueue("RunDialog/ResultUfoPointOne");
		}

		// The video ad type is selected even when the list is empty. The diagnostic string is
		// cached only for a non-empty list, and the dialog is queued only when the selected type
		// is not None.
		if(response.IsMatch("is_run_video", (v) => (bool)v))
		{
			var videoAdList = (List<object>)response["video_ads_list"];
			var selectVideoAds = VideoAdsManager.SelectVideoAdsType(videoAdList, VideoAdsManager.Zone.Run);
			if (videoAdList.Count > 0)
			{
				var adsListTmp = videoAdList.ConvertAll(o => o.ToString()).ToArray();
				var adsAvailableResult = $"adsAvailableResult/Run [ adsList: {string.Join(",", adsListTmp)} / selected: {selectVideoAds} ({(int)selectVideoAds}) ]";
				RefCache.Set("RunVideoAds.adsAvailableResult", adsAvailableResult);
			}

			if (selectVideoAds != VideoAdsManager.AdType.None)
			{
				RunDialogController.Enqueue("RunDialog/VideoAds");
				RefCache.Set("RunVideoAds.SelectVideoAds", (int)selectVideoAds);
				if(response.ContainsKey("is_extra_rewards"))
				{
					RefCache.Set("RunVideoAds.ExtraRewards", response["is_extra_rewards"].ToString());
				}
			}
		}

		yield return 0;
		BargainStatus.UpdateBargainStatusFromApiResult( response );

		yield return 0;
		// With a UFO event, the counts for levels 1 to 4 of normal and mutate runs are sent, and
		// RegistGalaxyScore sets StartResultView when done. Otherwise the result view is opened
		// here. Exactly one of the two paths changes state.
		if (RefCache.Contains("UFOEvent"))
		{
			EventCount ufoCount = RefCache.Get<UFOEvent>("UFOEvent").count;
			var ufoForm = new Dictionary<string, string> {
				{"run_lv1", ufoCount.normalCounts[1].ToString()},
				{"run_lv2", ufoCount.normalCounts[2].ToString()},
				{"run_lv3", ufoCount.normalCounts[3].ToString()},
				{"run_lv4", ufoCount.normalCounts[4].ToString()},
				{"mutate_lv1", ufoCount.mutateCounts[1].ToString()},
				{"mutate_lv2", ufoCount.mutateCounts[2].ToString()},
				{"mutate_lv3", ufoCount.mutateCounts[3].ToString()},
				{"mutate_lv4", ufoCount.mutateCounts[4].ToString()},
			};
			StartCoroutine(RegistGalaxyScore(ufoForm));
		}
		else
		{
			stateMachine.SetState(State.StartResultView);
		}
	}

	/// <summary>
	/// Builds the run-start form, sends it, and unpacks the response into the run's state. Seats
	/// without data stay "0", and starting rocket and barrier items are added to the skill effects.
	/// The response supplies the one-time key, mission, resurrection offer, HP and ad settings. Its
	/// run setting type and version decide whether the next state is OverwriteRunSettings or
	/// InitializeReference. UpdateUserInfoEnter starts this coroutine, and the scene stays in
	/// UpdateUserInfo until it sets a state.
	/// </summary>
	private IEnumerator UserUpdate()
	{
		var rp = RunParameter.instance;
		var form = new Dictionary<string, string> {
			{"is_tutorial", tutorialFlag ? "1" : "0"},
			{"equip_card_id", GameData.userData.GetInt(Api.Key.EquipCardID).ToString()},
			{"equip_character_id", GameData.userData.GetInt(Api.Key.EquipCharacterID).ToString()},
			{"mutate_card_id", GameData.userData.GetInt(Api.Key.MutateCardID).ToString()},
			{"use_rocket", "0"},
			{"use_barrier", "0"},
			{"yell_seat1_adult_id", "0"},
			{"yell_seat1_item_id", "0"},
			{"yell_seat2_adult_id", "0"},
			{"yell_seat2_item_id", "0"},
			{"yell_seat3_adult_id", "0"},
			{"yell_seat3_item_id", "0"},
		};

		// Each yell seat field is replaced only when the user data has that key, so missing seats
		// are sent as "0".
		if (GameData.userData.HasKey(Api.Key.YellSeat1AdultId))
		{
			form["yell_seat1_adult_id"] = GameData.userData.GetInt(Api.Key.YellSeat1AdultId).ToString();
		}
		if (GameData.userData.HasKey(Api.Key.YellSeat1ItemId))
		{
			form["yell_seat1_item_id"] = GameData.userData.GetInt(Api.Key.YellSeat1ItemId).ToString();
		}
		if (GameData.userData.HasKey(Api.Key.YellSeat2AdultId))
		{
			form["yell_seat2_adult_id"] = GameData.userData.GetInt(Api.Key.YellSeat2AdultId).ToString();
		}
		if (GameData.userData.HasKey(Api.Key.YellSeat2ItemId))
		{
			form["yell_seat2_item_id"] = GameData.userData.GetInt(Api.Key.YellSeat2ItemId).ToString();
		}
		if (GameData.userData.HasKey(Api.Key.YellSeat3AdultId))
		{
			form["yell_seat3_adult_id"] = GameData.userData.GetInt(Api.Key.YellSeat3AdultId).ToString();
		}
		if (GameData.userData.HasKey(Api.Key.YellSeat3ItemId))
		{
			form["yell_seat3_item_id"] = GameData.userData.GetInt(Api.Key.YellSeat3ItemId).ToString();
		}

		form["adult_id_1"] = "0";
		form["adult_item_id_1"] = "0";
		form["adult_id_2"] = "0";
		form["adult_item_id_2"] = "0";
		form["adult_id_3"] = "0";
		form["adult_item_id_3"] = "0";

		// Equipped adults fill adult_id_1 to adult_id_3 in list order. After the third, i passes 3
		// and the loop stops, so with four equipped adults the fourth is not sent.
		if (GameData.userData.HasKey(Api.Key.AdultCharacter))
		{
			var adultList = GameData.userData.GetList(Api.Key.AdultCharacter);
			if(adultList != null)
			{
				var equipAdultList = adultList.FindAll(d => ((object)d["equip"]).ToInt() == 1);
				if(0 < equipAdultList.Count)
				{
					int i = 1;
					foreach(Dictionary<string,object> adultDic in equipAdultList)
					{
						form[string.Format("adult_id_{0}", i)] = adultDic["adult_id"].ToString();
						form[string.Format("adult_item_id_{0}", i)] = adultDic["item_id"].ToString();
						i++;
						if(3 < i)
						{
							break;
						}
					}
				}
			}
		}

		yield return 0;
		if (GameData.userData.additionalStore.ContainsKey(Api.UseItem.Rocket))
		{
			// The stored values are unboxed, so the rocket entry must be a boxed float and the
			// barrier entry a boxed int. Each is added to any rocket or barrier the skills already
			// grant. use_rocket or use_barrier is sent as "1" only for a positive count.
			var useRocket = (float)GameData.userData.additionalStore[Api.UseItem.Rocket];
			if (rp.skillEffect.ContainsKey(EffectBase.Type.Starting_Rocket))
			{
				rp.skillEffect[EffectBase.Type.Starting_Rocket] += useRocket;
			}
			else
			{
				rp.skillEffect[EffectBase.Type.Starting_Rocket] = useRocket;
			}
			if (useRocket > 0)
			{
				form["use_rocket"] = "1";
			}
		}
		if (GameData.userData.additionalStore.ContainsKey(Api.UseItem.Barrier))
		{
			var useBarrier = (int)GameData.userData.additionalStore[Api.UseItem.Barrier];
			if (rp.skillEffect.ContainsKey(EffectBase.Type.Starting_Barrier))
			{
				rp.skillEffect[EffectBase.Type.Starting_Barrier] += useBarrier;
			}
			else
			{
				rp.skillEffect[EffectBase.Type.Starting_Barrier] = useBarrier;
			}
			if (useBarrier > 0)
			{
				form["use_barrier"] = "1";
			}
		}

		var request = RequestController.Create(Api.RequestApi.UserRunStart, form);
		request.errorDialogParent = RefCache.Get<GameObject>("UI Root");
		request.openErrorDialogApi = false;
		yield return StartCoroutine(request.SendRequest());
		var response = request.apiResult;
		// Same error handling as RunDataUpdate: code 34101 saves HP and heal time and goes to the
		// menu, any other code opens the error dialog, and the state is left unchanged.
		if (request.error)
		{
			if (request.errorCode == "34101")
			{
				GameData.userData.Set(Api.Key.HP, response[Api.Key.HP.ToString()]);
				GameData.userData.Set(Api.Key.LastHealTime, response[Api.Key.LastHealTime.ToString()]);
				SceneLoader.LoadLevel("Menu");
			}
			else
			{
				request.OpenErrorDailog();
			}
			yield break;
		}
		yield return 0;

		// onetime_key is read without a presence check, so a successful response must contain it.
		onetimeKey = ((object)response["onetime_key"]).ToLong();
		adultReleased = response.ContainsKey("adult_released") ? true : false;

		availableMissionKind = response.ContainsKey("mission_kind") ? ((object)response["mission_kind"]).ToInt() : 0;
		// Daily missions read their series, weekday, type, rank and threshold from the current
		// mission. Event missions use MissionType.Event unless the extra mission counter supplies
		// a regular type. Weekly missions read the user and current mission records.
		if (availableMissionKind == (int)MissionController.MissionKind.Daily)
		{
			if (response.ContainsKey(Api.Key.CurrentMission))
			{
				var currentDailyMission = (Dictionary<string, object>)response[Api.Key.CurrentMission];
				availableDailyMissionSeriesId = ((object)currentDailyMission[Api.Key.DailyMissionSeriesId]).ToInt();
				availableDailyMissionWeekDayId = ((object)currentDailyMission[Api.Key.DailyMissionWeekDayId]).ToInt();
				currentMissionType = (MissionType)((object)currentDailyMission[Api.Key.DailyMissionTypeId]).ToInt();
				currentMissionRank = ((object)currentDailyMission[Api.Key.DailyMissionRank]).ToInt();
				currentMissionThreshold = ((object)currentDailyMission[Api.Key.DailyMissionThreshold]).ToInt();
			}
		}
		else if (availableMissionKind == (int)MissionController.MissionKind.Event)
		{
			availableEventMissionId = ((object)response[Api.Key.MissionId]).ToInt();
			currentMissionType = MissionType.Event;

			if (response.IsMatch("is_extra_mission_counter", (v) => ((object)v).ToInt() != 0))
			{
				currentMissionType = (MissionType)((object)response[Api.Key.ExtraMissionTypeId]).ToInt();
				currentMissionRank = ((object)response[Api.Key.ExtraMissionRank]).ToInt();
				currentMissionThreshold = ((object)response[Api.Key.ExtraMissionTheshold]).ToInt();
			}
		}
		else if(availableMissionKind == (int)MissionController.MissionKind.Weekly)
		{
			if (response.ContainsKey(Api.Key.UserMission) && response.ContainsKey(Api.Key.CurrentMission))
			{

				userMission = (Dictionary<string, object>)response[Api.Key.UserMission];
				Dictionary<string, object> curMission = (Dictionary<string, object>)response[Api.Key.CurrentMission];
				currentMissionType = (MissionType)((object)curMission[Api.Key.MissionTypeId]).ToInt();
				currentMissionRank = ((object)curMission[Api.Key.Rank]).ToInt();
				currentMissionThreshold = ((object)curMission[Api.Key.Threshold]).ToInt();

			}
			// A UFO mission reuses the cached UFOEvent or creates one. It keeps the event as
			// runEvent and sets its point cap, run and mutate point bonuses, and the optional
			// rare-encounter boost.
			if (currentMissionType.Equals(MissionType.UFO))
			{
				UFOEvent ufoEvent = RefCache.Get<UFOEvent>("UFOEvent");
				ufoEvent = ufoEvent ?? new UFOEvent();
				runEvent = ufoEvent;
				ufoEvent.SetMaxEventPoint(((object)response["ufo_point_cap"]).ToLong());
				ufoEvent.SetAdditionalPoint(((object)response["ufo_point_plus_run"]).ToInt(),((object)response["ufo_point_plus_mutate"]).ToInt());
				if (response.IsMatch("is_rare_ufo_encount_up", (v) => v.ToInt() == 1))
				{
					ufoEvent.SetRareUp();
				}
			}

		}

		yield return 0;
		if (response.IsMatch("mutate_enable", (v) => ((object)v).ToInt() != 0))
		{
			resurrectionPrice = ((object)response["mutate_price"]).ToInt();
			bestScore = ((object)response["score_max"]).ToLong();
			resurrectionScoreRangeMin = ((object)response["score_range_min"]).ToLong();
			resurrectionScoreRangeMax = ((object)response["score_range_max"]).ToLong();
			var stageRatio = (Dictionary<string, object>)response["stage_ratio_list"];
			// For stages Lv1 to Lv6, the rate is read in units of 1/10000 and passed to
			// Util.TrueOrFalse; when that returns true, bit i is set. For example, if Lv1 and Lv3
			// pass, resurrectionFlags is 1 | 4 = 5, so resurrection is offered at ground levels 0
			// and 2.
			for (int i = 0; i < 6; ++i)
			{
				var rate = ((object)stageRatio[string.Format("Lv{0}", i + 1)]).ToInt();
				if(Util.TrueOrFalse(rate / 10000.0f))
				{
					resurrectionFlags |= 1 << (i % 32);
				}
			}
			if (response.ContainsKey("mutate_kinds"))
			{
				resurrectionKinds = (Dictionary<string, object>)response["mutate_kinds"];
			}
			// The score override is only read in debug builds, where IsResurrection then uses it
			// instead of the run's record.
			if (Debug.isDebugBuild && response.ContainsKey("mutate_score"))
			{
				mutateScore = ((object)response["mutate_score"]).ToLong();
			}
		}

		yield return 0;
		GameData.userData.Set(Api.Key.HP, response["hp"]);
		GameData.userData.Set(Api.Key.LastHealTime, response["last_heal_time"]);

		yield return 0;
		if(response.IsMatch("is_ad_fox", (v) => ((object)v).ToInt() != 0))
		{
			isAdFox = true;
		}
		else
		{
			isAdFox = false;
		}

		// Cached for RunAdsList at the end of the run. When the key is absent, no interstitial is
		// shown.
		if(response.ContainsKey("run_ads_list"))
		{
			RefCache.Set("RunAdsList", response["run_ads_list"]);
		}

		yield return 0;
		// Without both setting fields the overwrite check is skipped and reference setup starts
		// directly.
		if (response.ContainsKey("run_setting_type") && response.ContainsKey("run_setting_version"))
		{
			int currentSettingType = ((object)response["run_setting_type"]).ToInt();
			int currentSettingVersion = ((object)response["run_setting_version"]).ToInt();
			if (rp.NeedOverwriteRunSettings(currentSettingType, currentSettingVersion))
			{
				stateMachine.SetState(State.OverwriteRunSettings);
			}
			else
			{
				yield return 0;
				stateMachine.SetState(State.InitializeReference);
			}
		}
		else
		{
			stateMachine.SetState(State.InitializeReference);
		}
	}

	/// <summary>
	/// Re-enables the back key half a second after the game-over button was sent, so one Escape
	/// press does not trigger the button several times. UpdateBackKeyState starts it by name.
	/// </summary>
	private IEnumerator WaitKeyTrigger()
	{
		yield return new WaitForSeconds(0.5f);
		keyTrigger = false;
	}

	/// <summary>
	/// Resets the shared run state left by an earlier scene and disables VSync so
	/// Application.targetFrameRate takes effect. It registers the handlers for every State, with
	/// null where a phase is unused, and starts at CheckPlayable.
	/// </summary>
	public virtual void Start()
	{
		RunParameter.instance.Clear();
		RefCache.Clear();
		EffectUtil.Initialize(RunParameter.instance.skillEffect, RunParameter.instance.adultSkillEffect);
		tutorialFlag = false;

		Time.timeScale = 1.0f;

		AssetLoader.UnloadAll();
		Util.UnloadUnusedAssets();

		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = HighFrameRate;

		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.CheckPlayable, CheckPlayableEnter, null, null);
		stateMachine.Add(State.StartLoadingView, StartLoadingViewEnter, StartLoadingViewUpdate, StartLoadingViewExit);
		stateMachine.Add(State.UpdateUserInfo, UpdateUserInfoEnter, UpdateUserInfoUpdate, UpdateUserInfoExit);
		stateMachine.Add(State.OverwriteRunSettings, OverwriteRunSettingsEnter, null, null);
		stateMachine.Add(State.InitializeReference, InitializeReferenceEnter, InitializeReferenceUpdate, InitializeReferenceExit);
		stateMachine.Add(State.ApplyGameSettings, ApplyGameSettingsEnter, ApplyGameSettingsUpdate, ApplyGameSettingsExit);
		stateMachine.Add(State.InitializeArea, null, InitializeAreaUpdate, null);
		stateMachine.Add(State.InitializeStage, null, InitializeStageUpdate, null);
		stateMachine.Add(State.InitializeRunMode, null, InitializeRunModeUpdate, null);
		stateMachine.Add(State.RunMode, RunModeEnter, RunModeUpdate, null);
		stateMachine.Add(State.RunToFire, RunToFireEnter, RunToFireUpdate, RunToFireExit);
		stateMachine.Add(State.FireMode, null, FireModeUpdate, null);
		stateMachine.Add(State.FireToRun, FireToRunEnter, FireToRunUpdate, FireToRunExit);
		stateMachine.Add(State.SendResultScore, SendResultScoreEnter, null, null);
		stateMachine.Add(State.StartResultView, StartResultViewEnter, null, null);
		stateMachine.Add(State.InitializeResurrection, InitializeResurrectionEnter, InitializeResurrectionUpdate, null);
		stateMachine.Add(State.CancelResurrection, CancelResurrectionEnter, CancelResurrectionUpdate, null);
		stateMachine.Add(State.RefreshReference, RefreshReferenceEnter, RefreshReferenceUpdate, null);
		stateMachine.Add(State.RefreshGameSettings, RefreshGameSettingsEnter, RefreshGameSettingsUpdate, null);
		stateMachine.Add(State.RefreshStage, null, RefreshStageUpdate, null);
		stateMachine.Add(State.ReturnRunMode, null, ReturnRunModeUpdate, null);

		stateMachine.SetState(State.CheckPlayable);
	}

	/// <summary>
	/// The condition is true exactly when the stored mode disagrees with the time scale: running
	/// (scale nonzero) while in low mode, or paused (scale zero) while in high mode. For example,
	/// when the time scale becomes 0 the rate drops to 10, and when it becomes nonzero again it
	/// returns to 60. The state machine runs before the back key is read each frame.
	/// </summary>
	public virtual void Update()
	{
		if ((Time.timeScale != 0) == lowerFPSMode)
		{
			lowerFPSMode = !lowerFPSMode;
			Application.targetFrameRate = lowerFPSMode ? LowFrameRate : HighFrameRate;
		}
		stateMachine.Update();
		UpdateBackKeyState();
	}

	/// <summary>
	/// Clears the shared caches and skill effects, stops looping sound and music, and restores the
	/// time scale, so the next scene does not start paused or with this run's data.
	/// </summary>
	public virtual void OnDisable()
	{
		RunParameter.instance.Clear();
		RefCache.Clear();
		EffectUtil.Clear();
		AudioPlayer.StopLoopSE();
		AudioPlayer.StopBGM();
		Time.timeScale = 1.0f;
		AudioPlayer.ClearCache();
	}

	private void OnDestroy()
	{
		EnemyContainers.Clear();
		RefCache.Clear();
		AssetLoader.UnloadAll();
	}

	/// <summary>
	/// On resume from the background (pauseStatus false), forces the pause screen. It skips this
	/// when setup has not finished, the mutate dialog is open, the player is dead, or the game is
	/// already paused without a countdown. A running resume countdown is also interrupted.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!initialized) 
		{
			return;
		}
		if (pauseStatus)
		{
			return;
		}
		if (showResurrectionView)
		{
			return;
		}
		if (playerController && playerController.IsDead())
		{
			return;
		}
		pauseButton = pauseButton ?? RefCache.Get<PauseButtonController>("PauseButtonController");
		if (Time.timeScale == 0.0f && !pauseButton.isCountDown)
		{
			return;
		}
		pauseButton.ForcePauseQuick();
	}

	/// <summary>
	/// The same checks as OnApplicationPause, but triggered when focus is lost rather than on
	/// resume.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		if (!initialized)
		{
			return;
		}
		if (focusStatus)
		{
			return;
		}
		if (showResurrectionView)
		{
			return;
		}
		if (playerController && playerController.IsDead())
		{
			return;
		}
		pauseButton = pauseButton ?? RefCache.Get<PauseButtonController>("PauseButtonController");
		if (Time.timeScale == 0.0f && !pauseButton.isCountDown)
		{
			return;
		}
		pauseButton.ForcePauseQuick();
	}

	/// <summary>
	/// Handles the Android back key once setup is done. With the mutate dialog up, it closes the
	/// child dialogs from last to first, or cancels the offer when none are open. After game over,
	/// it presses the result dialog's first button. Otherwise it toggles pause. Presses are ignored
	/// while keyTrigger is set.
	/// </summary>
	protected void UpdateBackKeyState()
	{
		if (!initialized) 
		{
			return;
		}

		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		if (keyTrigger)
		{
			return;
		}

		if (showResurrectionView)
		{
			// A modal named "mutateNeedModalName" blocks the back key entirely.
			if(GameObject.Find("mutateNeedModalName") != null)
			{
				return;
			}
			var dialogs = mutateModeUI.GetComponentsInChildren<DialogBase>();
			if (dialogs == null || dialogs.Length == 0)
			{
				mutateModeUI.GetComponent<MutateModeController>().OnClickCancel(null);
			}
			else
			{
				for (int i = dialogs.Length - 1 ; i >= 0 ; --i)
				{
					dialogs[i].CloseAllWindow();
				}
			}
		}
		else if (isGameOver)
		{
			// Every object under the UI Root receives OnClickButton1, and keyTrigger blocks
			// further presses for 0.5 seconds.
			GameObject rootUI = RefCache.Get<GameObject>("UI Root");
			rootUI.BroadcastMessage("OnClickButton1");
			keyTrigger = true;
			StartCoroutine("WaitKeyTrigger");
		}
		else
		{
			PauseButtonController pauseButton = RefCache.Get<PauseButtonController>("PauseButtonController");
			// A running game or a resume countdown is paused, unless the player is missing or
			// dead. A paused game resumes, with ForcePlayQuick in the tutorial and Play otherwise.
			// Touch input is cleared afterwards, so input held during the press is dropped.
			if (Time.timeScale > 0.0f || pauseButton.isCountDown)
			{
				if (!playerController || playerController.IsDead())
				{
					return;
				}
				pauseButton.ForcePauseQuick();
			}
			else if (tutorialFlag)
			{
				pauseButton.ForcePlayQuick();
			}
			else
			{
				pauseButton.Play();
			}
			touchController.ClearInput();
		}
	}

	/// <summary>
	/// Builds the MissionCounter used for progress and the result form, and sets up the mission
	/// gauge. It is called once, at progress step 91 of InitializeRunModeUpdate; CountUpObject
	/// ignores events until it has run.
	/// </summary>
	protected void InitializeMissionGauge()
	{
		if (tutorialFlag)
		{
			currentMissionType = MissionType.None;
		}
		string startAt = "0";
		string endAt = "0";
		// Only weekly missions have a period. userMission must then be set, which UserUpdate does
		// when it reads a weekly mission.
		if (currentMissionType != MissionType.None && availableMissionKind == (int)MissionController.MissionKind.Weekly)
		{
			startAt = userMission["start_at"] != null ? userMission["start_at"].ToString() : "0";
			endAt = userMission["end_at"] != null ? userMission["end_at"].ToString() : "0";
		}
		missionCounter = new MissionCounter(currentMissionType, currentMissionRank, startAt, endAt, currentMissionThreshold);
		// A UFO mission clears the gauge's viewPercentRendererFlg and hands the percent text to
		// UFOEvent. None and Event missions deactivate the percent renderer. Every type sets the
		// mission mark.
		if (currentMissionType.Equals(MissionType.UFO))
		{
			missionGaugeController.viewPercentRendererFlg = false;
			Transform percentRenderer = missionGaugeController.transform.Find("GaugePercentRenderer");
			RefCache.Get<UFOEvent>("UFOEvent").SetSpriteText(percentRenderer.GetComponent<SpriteText>());
			Transform missionMarkObject = missionGaugeController.transform.Find("MissionMark");
			var missionMarkController = missionMarkObject.GetComponent<MissionMarkController>();
			missionMarkController.SetMissionMark(currentMissionType);
		}
		else
		{
			if (currentMissionType == MissionType.None || currentMissionType == MissionType.Event)
			{
				Transform percentRenderer = missionGaugeController.transform.Find("GaugePercentRenderer");
				percentRenderer.gameObject.SetActive(false);
			}
			Transform missionMarkObject = missionGaugeController.transform.Find("MissionMark");
			var missionMarkController = missionMarkObject.GetComponent<MissionMarkController>();
			missionMarkController.SetMissionMark(currentMissionType);
		}
	}

	/// <summary>
	/// Decides at death whether to offer resurrection. It computes the same record as
	/// SendResultScoreEnter (tenfold distance plus score plus rank bonus), which must fall inside
	/// the inclusive score range, and the current ground level's flag must be set. Example: mileage
	/// 123.45, score 5000 and bonus rate 10 give 1234, a bonus of floor(6234 * 10 / 100) = 623, and
	/// a record of 6857. With range 5000-10000, level 2 and flags 5, bit 4 is set, so it returns
	/// true.
	/// </summary>
	protected bool IsResurrection()
	{
		if (resurrected)
		{
			return false;
		}
		var userLevel = GameData.userData.GetString(Api.Key.Level);
		var userRank = (UserRank)GameData.masterData.GetList("user_rank").Find(s => s["no"] == userLevel);
		float scoreRankBonusRate = userRank == null ? 0.0f : userRank.score_bonus;
		int scoreRankBonus = Mathf.FloorToInt((Mathf.Floor(mileage * 10) + score) * scoreRankBonusRate / 100f);
		long resultRecord = Mathf.FloorToInt(mileage * 10) + score + scoreRankBonus;
		if (Debug.isDebugBuild && mutateScore > 0)
		{
			resultRecord = mutateScore;
		}
		if (resurrectionScoreRangeMin > resultRecord)
		{
			return false;
		}
		if (resurrectionScoreRangeMax < resultRecord)
		{
			return false;
		}
		currentResultScore = resultRecord;
		int stageFlag = 1 << groundController.level;
		return (resurrectionFlags & stageFlag) != 0;
	}

	/// <summary>
	/// Moves the displayed progress one percent toward progressRatio on every fourth frame
	/// (frameCount &amp; 3 == 0). Going from 0 to 100 therefore takes at least 400 frames, about
	/// 6.7 seconds at 60 fps. It does nothing once Loading is removed from RefCache.
	/// </summary>
	protected void ProgressBarUpdate()
	{
		var loading = RefCache.Get<Loading>("Loading");
		if (!loading)
		{
			return;
		}
		if ((Time.frameCount & 3) == 0 && progressDisplay < progressRatio)
		{
			++progressDisplay;
		}
		loading.SetSliderValue(progressDisplay / 100.0f);
	}

	/// <summary>
	/// Updates the distance, score text, fire gauge and mission gauge each frame while the player
	/// is alive.
	/// </summary>
	protected void ApplyToGameUI()
	{
		if (playerController.IsDead())
		{
			return;
		}

		var adult = RunParameter.instance.adultSkillEffect;
		// Distance is the player's x divided by 3.34, never below zero. The adult meter effects
		// store their multiplier in units of 1/10000: a value of 20000 adds m * 1, doubling the
		// distance, and 5000 adds m * -0.5, halving it.
		float m = Mathf.Max(0, playerController.transform.position.x / 3.34f);
		if (adult.IsMatch(EffectBase.Type.Distance_Meter_x2,(v) => v.second != 0))
		{
			offsetX = m * (adult[EffectBase.Type.Distance_Meter_x2].value - 10000f) / 10000f;
		}
		else if (adult.IsMatch(EffectBase.Type.Distance_Meter_x0_5, (v) => v.second != 0))
		{
			offsetX = m * (adult[EffectBase.Type.Distance_Meter_x0_5].value - 10000f) / 10000f;
		}

		mileage = m + offsetX;
		// Text is reformatted only when the whole-number mileage or the score changes. "{0:#,0}"
		// groups digits, so 12345 becomes "12,345".
		int displayMileageOld = Mathf.FloorToInt(mileage);
		if (displayMileage != displayMileageOld)
		{
			displayMileage = displayMileageOld;
			mileageRenderer.text = string.Format("{0:#,0}", displayMileage);
		}
		if (displayScore != score)
		{
			displayScore = score;
			scoreRenderer.text = string.Format("{0:#,0}", displayScore);
		}

		// The gauge percent is floored: 300 fire points against a norma of 600 shows 50.
		fireGaugeController.percent = Mathf.FloorToInt(firePoint * 100.0f / RunParameter.instance.firePointNorma);

		// None, Event and UFO missions, and missions without a positive threshold, have no gauge
		// progress to show.
		if(currentMissionType == MissionType.None)
		{
			return;
		}
		if(currentMissionType == MissionType.Event)
		{
			return;
		}
		if(currentMissionType == MissionType.UFO)
		{
			return;
		}
		if(currentMissionThreshold <= 0)
		{
			return;
		}

		missionGaugeController.percent = CalculationMissionClearPercent();

		if(missionCounter.percent == 100)
		{
			var missionMarkObject = missionGaugeController.transform.Find("MissionMark");
			var missionMarkController = missionMarkObject.GetComponent<MissionMarkController>();
			missionMarkController.SetMissionClear();
		}
	}

	/// <summary>
	/// For the three value-based mission types, pushes the current score, spin score or mileage
	/// into the counter. Other types advance through CountUpObject. The counter's percent is
	/// returned in all cases.
	/// </summary>
	protected int CalculationMissionClearPercent()
	{
		switch(missionCounter.type)
		{
		case MissionType.Score:
			missionCounter.UpdateScore(score);
			break;
		case MissionType.SpinScore:
			missionCounter.UpdateSpinScore(spinScore);
			break;
		case MissionType.Distance:
			missionCounter.UpdateMileage(mileage);
			break;
		}
		return missionCounter.percent;
	}

	/// <summary>
	/// Counts one defeat toward each item triggered by defeats and fires any item whose count has
	/// reached its threshold. Nothing is counted during dash mode, and each counter also pauses
	/// while its own mode is active. The threshold is the effect's minimum value, floored: with a
	/// threshold of 10, every tenth counted defeat starts magnet mode and resets the counter.
	/// </summary>
	protected void CountUpDefeat()
	{
		if (!playerController.isDashMode) 
		{
			++defeatCount_Rocket;
			if (!playerController.isMagnetMode) 
			{
				++defeatCount_Magnet;
			}
			if (!playerController.isLadderMode) 
			{
				++defeatCount_Ladder;
			}
			if (!playerController.isBarrierMode) 
			{
				++defeatCount_Barrier;
			}
			if (!playerController.isGiganticMode) 
			{
				++defeatCount_Giant;
			}
			if (!playerController.isShadowMode) 
			{
				++defeatCount_Shadow;
			}
		}

		if (EffectUtil.IsEnable(EffectBase.Type.Defeat_Magnet))
		{
			var defeatCount_Magnet_max = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Defeat_Magnet));
			if (defeatCount_Magnet >= defeatCount_Magnet_max)
			{
				defeatCount_Magnet = 0;
				AudioUtil.PlaySingleVoice("say_magnet");
				playerController.StartMagnetMode(RunParameter.instance.magnetDuration);
				CountUpObject("ItemMagnet");
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Defeat_Rocket))
		{
			var defeatCount_Rocket_max = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Defeat_Rocket));
			if (defeatCount_Rocket >= defeatCount_Rocket_max)
			{
				defeatCount_Rocket = 0;
				AudioUtil.PlaySingleVoice("say_rocket");

				// A first-rocket rate above 1 lengthens this dash once: a 5-second dash at rate
				// 1.5 lasts 7.5 seconds. The rate is then reset to 1, and when the adult
				// first-dash skill is on, its bonus is switched off.
				if (playerController.firstRocketTimeRate > 1.0f)
				{
					playerController.StartDashMode(RunParameter.instance.dashDuration * playerController.firstRocketTimeRate);

					if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.FirstDashUp))
					{
						playerController.AdultFirstRocketTimeRateOff();
					}

					playerController.firstRocketTimeRate = 1.0f;
				}
				else
				{
					playerController.StartDashMode(RunParameter.instance.dashDuration);
				}
				CountUpObject("ItemDash");
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Defeat_Ladder))
		{
			var defeatCount_Ladder_max = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Defeat_Ladder));
			if (defeatCount_Ladder >= defeatCount_Ladder_max)
			{
				defeatCount_Ladder = 0;
				// The ladder voice and ladder mode use the same 0.5-second delay, so they start
				// together.
				const float delayTime = 0.5f;
				AudioUtil.PlayDelayedVoice("say_ladder", delayTime);
				playerController.StartLadderMode(RunParameter.instance.ladderDuration, delayTime);
				CountUpObject("ItemLadder");
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Defeat_Barrier))
		{
			var defeatCount_Barrier_max = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Defeat_Barrier));
			if (defeatCount_Barrier >= defeatCount_Barrier_max)
			{
				defeatCount_Barrier = 0;
				AudioUtil.PlaySingleVoice("say_barrier");
				// Barrier and shadow modes start without counting a mission object.
				playerController.StartBarrierMode(1);
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Defeat_Giant))
		{
			var defeatCount_Giant_max = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Defeat_Giant));
			if (defeatCount_Giant >= defeatCount_Giant_max)
			{
				defeatCount_Giant = 0;
				AudioUtil.PlaySingleVoice("say_big");
				playerController.StartGiganticMode(RunParameter.instance.giantDuration);
				CountUpObject("ItemGiant");
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Defeat_Shadow))
		{
			var defeatCount_Shadow_max = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.Defeat_Shadow));
			if (defeatCount_Shadow >= defeatCount_Shadow_max)
			{
				defeatCount_Shadow = 0;
				playerController.StartShadowMode(RunParameter.instance.shadowDuration);
			}
		}
	}

	/// <summary>
	/// Sum over eventMissionCounter of the counts whose key contains "Enemy"; other keys add 0.
	/// </summary>
	protected int CalculationDefeat()
	{
		return eventMissionCounter.Sum(kv => kv.Key.IndexOf("Enemy") == -1 ? 0 : kv.Value);
	}

	/// <summary>
	/// Places a spin bonus popup over the player's head on the UI camera by shifting the world
	/// position by the difference between the two cameras. With the head at x 105, the game camera
	/// at 100 and the UI camera at 0, the popup lands at x 5.
	/// </summary>
	protected void GenerateSpinBonusRate(float spinBonusRate)
	{
		var cameraObjectPosition = cameraController.transform.position;
		var runUICameraPosition = RefCache.Get<GameObject>("RunUICameraObject").transform.position;
		var playerHeadPosition = playerController.headCheck.position;
		playerHeadPosition.x = playerHeadPosition.x - cameraObjectPosition.x + runUICameraPosition.x;
		playerHeadPosition.y = playerHeadPosition.y - cameraObjectPosition.y + runUICameraPosition.y;
		GameObject spinningScoreObject = PoolContainer.GetPool(spinBonusRatePrefabs).AllocateInstance();
		spinningScoreObject.transform.position = playerHeadPosition;
		spinningScoreObject.GetComponent<SpinBonusRate>().bonusRate = spinBonusRate;
	}
	/// <summary>
	/// Each red pant adds 200 to every ScoreUpPlus effect the run already has; absent effects are
	/// not created. After 100 pickups the bonus stops at +20000 per effect.
	/// </summary>
	protected void CountUpRedPant()
	{
		if (redPantCount >= 100)
		{
			return;
		}
		var skillEffect = RunParameter.instance.skillEffect;
		if (skillEffect.ContainsKey(EffectBase.Type.ScoreUpPlus_Sweets))
		{
			skillEffect[EffectBase.Type.ScoreUpPlus_Sweets] += 200;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.ScoreUpPlus_DropSweets))
		{
			skillEffect[EffectBase.Type.ScoreUpPlus_DropSweets] += 200;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.ScoreUpPlus_Enemy))
		{
			skillEffect[EffectBase.Type.ScoreUpPlus_Enemy] += 200;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.ScoreUpPlus_Spin))
		{
			skillEffect[EffectBase.Type.ScoreUpPlus_Spin] += 200;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.ScoreUpPlus_Perfect))
		{
			skillEffect[EffectBase.Type.ScoreUpPlus_Perfect] += 200;
		}
		++redPantCount;
	}

	protected void CountUpMissionObject(string objectName, RunSetting.Enemy enemyType)
	{
		CountUpObject(objectName, enemyType);
	}

	protected void CountUpMissionObject(string objectName, SweetsBase.SweetsType sweetsType)
	{
		CountUpObject(objectName, sweetsType);
	}

	protected void CountUpMissionObject(string objectName)
	{
		CountUpObject(objectName);
	}

	/// <summary>
	/// Scores a defeated enemy: adds any crush medal, counts the enemy for missions and defeat
	/// items, then adds the calculated score capped at point_cap. It is ignored in the tutorial and
	/// before scoreCalculator is created at the end of InitializeRunMode.
	/// </summary>
	public void AddScore(long point, string objectName, RunSetting.Enemy enemyType)
	{
		if (tutorialFlag || scoreCalculator == null)
		{
			return;
		}

		if (EffectUtil.IsEnable(EffectBase.Type.EnemyCrushAddMedal))
		{
			AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.EnemyCrushAddMedal)));
		}

		CountUpMissionObject(objectName, enemyType);
		CountUpDefeat();
		// For enemies, the shadow-mode flag is passed as the spin action.
		bool spinAction = playerController.isShadowMode;
		score += scoreCalculator.CalculationScore(point, enemyType, spinAction);
		if(score > GameData.textData.point_cap)
		{
			score = GameData.textData.point_cap;
		}
	}

	/// <summary>
	/// Scores collected sweets. The mission count is taken first, so sweets converted to medals or
	/// experience still count. Both conversion checks run and award before the early return, so a
	/// type with both conversions gives medals and experience but no score.
	/// </summary>
	public void AddScore(long point, string objectName, SweetsBase.SweetsType sweetsType)
	{
		if (tutorialFlag || scoreCalculator == null)
		{
			return;
		}
		CountUpMissionObject(objectName, sweetsType);
		bool spinAction = playerController.isSpinning && !playerController.isDashMode;
		bool shadowMode = playerController.isShadowMode;
		bool coinChange = CoinChangeSkillHave( sweetsType );
		bool expChange = ExpChangeSkillHave( sweetsType );

		if(coinChange || expChange)
		{
			return;
		}

		long point_add = scoreCalculator.CalculationScore(point, sweetsType, spinAction, shadowMode);
		score += point_add;
		// Spin score only grows for the sweets listed in AddSpinScoreSweets, while spinning
		// outside dash mode. Both totals are capped at point_cap.
		if (spinAction && AddSpinScoreSweets(sweetsType))
		{
			spinScore += point_add;
		}
		if(score > GameData.textData.point_cap)
		{
			score = GameData.textData.point_cap;
		}
		if(spinScore > GameData.textData.point_cap)
		{
			spinScore = GameData.textData.point_cap;
		}

		if (sweetsType == SweetsBase.SweetsType.RedPant)
		{
			CountUpRedPant();
		}

		// Placement sweets collected while spinning show the spin bonus rate, raised by the shadow
		// spin effect in shadow mode.
		if (spinAction && scoreCalculator.IsPlacementSweets(sweetsType))
		{
			var spinningBonusRate = scoreCalculator.spinningScoreRate;
			if (shadowMode && EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Spin_Shadow))
			{
				spinningBonusRate += EffectUtil.GetValue(EffectBase.Type.ScoreUp_Spin_Shadow, 10000.0f);
			}
			GenerateSpinBonusRate(spinningBonusRate);
		}

		// Dropped medals return here, before the supporter bonus.
		switch (sweetsType)
		{
			case SweetsBase.SweetsType.DropMedalLv1:
			case SweetsBase.SweetsType.DropMedalLv2:
			case SweetsBase.SweetsType.DropMedalLv3:
				return;
		}

		// Sweets whose object name contains Supporter1, Supporter2 or Supporter3 show that
		// supporter's score point with factor 2.
		if (objectName.IndexOf("Supporter") != -1)
		{
			var ssp = RefCache.Get<SupporterScorePoint>("SupporterScorePoint");

			if(objectName.IndexOf("Supporter1") != -1)
			{
				ssp.ApplyScorePoint(1, 2.0f);
			}
			else if(objectName.IndexOf("Supporter2") != -1)
			{
				ssp.ApplyScorePoint(2, 2.0f);
			}
			else if(objectName.IndexOf("Supporter3") != -1)
			{
				ssp.ApplyScorePoint(3, 2.0f);
			}
		}
	}

	/// <summary>
	/// True for the sweets types whose score also counts as spin score; every other type returns
	/// false.
	/// </summary>
	private bool AddSpinScoreSweets(SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType)
		{
		case SweetsBase.SweetsType.DropSweetsLv1:
		case SweetsBase.SweetsType.DropSweetsLv2:
		case SweetsBase.SweetsType.DropSweetsLv3:
		case SweetsBase.SweetsType.DropSweetsLv4:
		case SweetsBase.SweetsType.SweetsALv1:
		case SweetsBase.SweetsType.SweetsALv2:
		case SweetsBase.SweetsType.SweetsALv3:
		case SweetsBase.SweetsType.SweetsBLv1:
		case SweetsBase.SweetsType.SweetsBLv2:
		case SweetsBase.SweetsType.SweetsBLv3:
		case SweetsBase.SweetsType.SweetsC:
		case SweetsBase.SweetsType.SweetsDLv1:
		case SweetsBase.SweetsType.SweetsDLv2:
		case SweetsBase.SweetsType.SweetsELv1:
		case SweetsBase.SweetsType.SweetsELv2:
		case SweetsBase.SweetsType.SweetsF:
		case SweetsBase.SweetsType.SweetsGLv1:
		case SweetsBase.SweetsType.SweetsGLv2:
		case SweetsBase.SweetsType.SweetsGLv3:
		case SweetsBase.SweetsType.SweetsHLv1:
		case SweetsBase.SweetsType.SweetsHLv2:
		case SweetsBase.SweetsType.MagnetSweets:
			return true;
		default:
			break;
		}
		return false;
	}

	/// <summary>
	/// If the coin-change effect for this sweets group is enabled, adds its floored value as medals
	/// and returns true, which tells AddScore to skip the score. The groups are: drop sweets Lv1-4;
	/// A Lv1-3; B Lv1-3 with magnet sweets; C; D Lv1-2; E Lv1-2 with F; G Lv1-3; and H Lv1-2.
	/// </summary>
	private bool CoinChangeSkillHave(SweetsBase.SweetsType sweetsType)
	{
		switch( sweetsType )
		{
		case SweetsBase.SweetsType.DropSweetsLv1:
		case SweetsBase.SweetsType.DropSweetsLv2:
		case SweetsBase.SweetsType.DropSweetsLv3:
		case SweetsBase.SweetsType.DropSweetsLv4:
			if( EffectUtil.IsEnable(EffectBase.Type.Chocobi_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Chocobi_CoinChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsALv1:
		case SweetsBase.SweetsType.SweetsALv2:
		case SweetsBase.SweetsType.SweetsALv3:
			if( EffectUtil.IsEnable(EffectBase.Type.Confetties_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Confetties_CoinChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsBLv1:
		case SweetsBase.SweetsType.SweetsBLv2:
		case SweetsBase.SweetsType.SweetsBLv3:
		case SweetsBase.SweetsType.MagnetSweets:
			if( EffectUtil.IsEnable(EffectBase.Type.Candys_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Candys_CoinChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsC:
			if( EffectUtil.IsEnable(EffectBase.Type.Cookies_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Cookies_CoinChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsDLv1:
		case SweetsBase.SweetsType.SweetsDLv2:
			if( EffectUtil.IsEnable(EffectBase.Type.Donuts_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Donuts_CoinChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsELv1:
		case SweetsBase.SweetsType.SweetsELv2:
		case SweetsBase.SweetsType.SweetsF:
			if( EffectUtil.IsEnable(EffectBase.Type.Cakes_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Cakes_CoinChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsGLv1:
		case SweetsBase.SweetsType.SweetsGLv2:
		case SweetsBase.SweetsType.SweetsGLv3:
			if( EffectUtil.IsEnable(EffectBase.Type.CottonCandy_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.CottonCandy_CoinChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsHLv1:
		case SweetsBase.SweetsType.SweetsHLv2:
			if( EffectUtil.IsEnable(EffectBase.Type.Macaron_CoinChange))
			{
				AddMedal(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Macaron_CoinChange)));
				return true;
			}
			break;
		default:
			break;
		}
		return false;
	}

	/// <summary>
	/// Same grouping as CoinChangeSkillHave, but the enabled exp-change effect's floored value is
	/// added as experience.
	/// </summary>
	private bool ExpChangeSkillHave(SweetsBase.SweetsType sweetsType)
	{
		switch( sweetsType )
		{
		case SweetsBase.SweetsType.DropSweetsLv1:
		case SweetsBase.SweetsType.DropSweetsLv2:
		case SweetsBase.SweetsType.DropSweetsLv3:
		case SweetsBase.SweetsType.DropSweetsLv4:
			if( EffectUtil.IsEnable(EffectBase.Type.Chocobi_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Chocobi_ExpChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsALv1:
		case SweetsBase.SweetsType.SweetsALv2:
		case SweetsBase.SweetsType.SweetsALv3:
			if( EffectUtil.IsEnable(EffectBase.Type.Confetties_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Confetties_ExpChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsBLv1:
		case SweetsBase.SweetsType.SweetsBLv2:
		case SweetsBase.SweetsType.SweetsBLv3:
		case SweetsBase.SweetsType.MagnetSweets:
			if( EffectUtil.IsEnable(EffectBase.Type.Candys_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Candys_ExpChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsC:
			if( EffectUtil.IsEnable(EffectBase.Type.Cookies_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Cookies_ExpChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsDLv1:
		case SweetsBase.SweetsType.SweetsDLv2:
			if( EffectUtil.IsEnable(EffectBase.Type.Donuts_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Donuts_ExpChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsELv1:
		case SweetsBase.SweetsType.SweetsELv2:
		case SweetsBase.SweetsType.SweetsF:
			if( EffectUtil.IsEnable(EffectBase.Type.Cakes_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Cakes_ExpChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsGLv1:
		case SweetsBase.SweetsType.SweetsGLv2:
		case SweetsBase.SweetsType.SweetsGLv3:
			if( EffectUtil.IsEnable(EffectBase.Type.CottonCandy_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.CottonCandy_ExpChange)));
				return true;
			}
			break;
		case SweetsBase.SweetsType.SweetsHLv1:
		case SweetsBase.SweetsType.SweetsHLv2:
			if( EffectUtil.IsEnable(EffectBase.Type.Macaron_ExpChange))
			{
				AddExp(Mathf.FloorToInt(EffectUtil.GetValue(EffectBase.Type.Macaron_ExpChange)));
				return true;
			}
			break;
		default:
			break;
		}
		return false;
	}

	/// <summary>
	/// Scores objects identified only by name. A set bonus also shows the spin bonus popup while
	/// spinning and hands the calculated points to the SetBonusPoint display.
	/// </summary>
	public void AddScore(long point, string objectName)
	{
		if (tutorialFlag || scoreCalculator == null)
		{
			return;
		}
		bool spinAction = playerController.isSpinning && !playerController.isDashMode;
		bool shadowMode = playerController.isShadowMode;
		point = scoreCalculator.CalculationScore(point, objectName, spinAction, shadowMode);
		score += point;
		if(score > GameData.textData.point_cap)
		{
			score = GameData.textData.point_cap;
		}

		if (objectName.Equals("SweetsSetBonus"))
		{
			if (spinAction)
			{
				var spinningBonusRate = scoreCalculator.spinningScoreRate;
				if (shadowMode && EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Spin_Shadow))
				{
					spinningBonusRate += EffectUtil.GetValue(EffectBase.Type.ScoreUp_Spin_Shadow, 10000.0f);
				}
				GenerateSpinBonusRate(spinningBonusRate);
			}

			var setBonusPoint = RefCache.Get<SetBonusPoint>("SetBonusPoint");
			setBonusPoint.bonusPoint = point;
		}
	}
	/// <summary>
	/// Forwarding overloads for mission counting. Each is ignored until InitializeMissionGauge has
	/// created the counter.
	/// </summary>
	public void CountUpObject(string objectName)
	{
		if (missionCounter == null)
		{
			return;
		}
		missionCounter.CountUpObject(objectName);
	}

	public void CountUpObject(string objectName, RunSetting.Enemy enemyType)
	{
		if (missionCounter == null)
		{
			return;
		}
		missionCounter.CountUpObject(objectName, enemyType);
	}

	public void CountUpObject(string objectName, SweetsBase.SweetsType sweetsType)
	{
		if (missionCounter == null)
		{
			return;
		}
		missionCounter.CountUpObject(objectName, sweetsType);
	}

	/// <summary>
	/// Sweets collected in fire mode are not counted toward the level-up sweets count.
	/// </summary>
	public void AddSweetsCount(int count)
	{
		if (isFireMode)
		{
			return;
		}
		sweetsCount += count;
	}

	/// <summary>
	/// Adds fire gauge points outside fire mode, scaled by 1 plus the GetValue results of the
	/// enabled bar-up effects and clamped to the norma. For example, a bar-up result of 0.5 makes
	/// 10 points add 15. The NoFire_SweetsScorex10 effect blocks all fire points.
	/// </summary>
	public void AddFirePoint(int point)
	{
		var rp = RunParameter.instance;
		if (EffectUtil.IsEnable(EffectBase.Type.NoFire_SweetsScorex10))
		{
			return;
		}
		
		if (!isFireMode)
		{
			var r = 1.0f;
			if (EffectUtil.IsEnable(EffectBase.Type.BarUp_FireMode))
			{
				r += EffectUtil.GetValue(EffectBase.Type.BarUp_FireMode, 10000.0f);
			}
			if (EffectUtil.IsEnable(EffectBase.Type.BarUp_FireMode_x2))
			{
				r += EffectUtil.GetValue(EffectBase.Type.BarUp_FireMode_x2, 10000.0f);
			}
			firePoint += point * r;
			firePoint = Mathf.Min(rp.firePointNorma, firePoint);
		}
	}

	/// <summary>
	/// Routes medals to medal or adultMedal according to which GetMedal_Up bonus will apply. They
	/// go to adultMedal when only the adult skill has the bonus or its value is larger, and to
	/// medal otherwise, including ties. At death, EffectUpMedal and EffectUpAdultMedal apply each
	/// bonus to its own pot, so every medal gets exactly one bonus. Zero is ignored.
	/// </summary>
	public void AddMedal(int point)
	{
		if( point == 0 )
		{
			return;
		}

		var efM = RunParameter.instance.skillEffect;
		var eadM = RunParameter.instance.adultSkillEffect;

		if (!EffectUtil.IsEnableAdultSkill(EffectBase.Type.GetMedal_Up))
		{
			medal += point;
		}
		else if (!EffectUtil.IsEnableSkill(EffectBase.Type.GetMedal_Up))
		{
			adultMedal += point;
		}
		else if (eadM[EffectBase.Type.GetMedal_Up].value > efM[EffectBase.Type.GetMedal_Up])
		{
			adultMedal += point;
		}
		else
		{
			medal += point;
		}
	}

	/// <summary>
	/// Adds run experience; zero is ignored. SendResultScoreEnter reports it as run_exp.
	/// </summary>
	public void AddExp(int point)
	{
		if( point == 0 )
		{
			return;
		}

		exp += point;
	}

	public void ClearEnemies()
	{
		EnemyContainers.ClearEnemies();
	}

	public void ClearEnemiesWithoutUFO()
	{
		EnemyContainers.ClearEnemiesWithoutUFO();
	}

	/// <summary>
	/// Callback for the mutate dialog's cancel button, registered in RefCache by
	/// InitializeResurrectionUpdate.
	/// </summary>
	public void CancelResurrection()
	{
		stateMachine.SetState(State.CancelResurrection);
	}

	/// <summary>
	/// Callback for the mutate dialog's start button. It marks the run as resurrected by choice and
	/// starts rebuilding with the mutate card.
	/// </summary>
	public void StartResurrection()
	{
		runMutateMode = true;
		stateMachine.SetState(State.RefreshReference);
	}
		
	/// <summary>
	/// Called when an adult's falling-object skill ends. The factory keeps running if the player's
	/// own skills grant the same effect; otherwise it is found by name and deactivated.
	/// </summary>
	public void StopAdultFallObject(EffectBase.Type effect)
	{
		if(RunParameter.instance.skillEffect.ContainsKey(effect))
		{
			return;
		}
		GameObject factoryObj = null;
		switch(effect)
		{
			case EffectBase.Type.FallObject_Heart:
				factoryObj = GameObject.Find("HeartFactory");
				break;
			case EffectBase.Type.FallObject_BuriBuri:
				factoryObj = GameObject.Find("BuriBuriFactory");
				break;
		}
		if(factoryObj)
		{
			factoryObj.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the barrier adult's remaining time to zero. The next RunModeUpdate makes the counter
	/// negative, so the skill ends on that frame if the fading component was already added, or one
	/// frame later otherwise.
	/// </summary>
	public void AdultCharacterAnimationSecondZero()
	{
		for(int i = 0; i < adultController.Length; i++)
		{
			if(adultController[i] == null)
			{
				continue;
			}
			if(adultController[i].effect_id != EffectBase.Type.Starting_Barrier)
			{
				continue;
			}
			adultTimeCounter[i] = 0.0f;	
		}
	}

	/// <summary>
	/// Sets the last-spurt adult's remaining time to endDashTime, so its icon ends with the dash
	/// instead of running on the 48-hour timer set in RunModeEnter.
	/// </summary>
	public void AdultLastSpurtIconFinish(float endDashTime)
	{
		for(int i = 0; i < adultController.Length; i++)
		{
			if(adultController[i] == null)
			{
				continue;
			}
			if(adultController[i].effect_id != EffectBase.Type.Last_Spurt)
			{
				continue;
			}	
			adultTimeCounter[i] = endDashTime;	
		}
	}

	/// <summary>
	/// Leaves one second on the first-rocket adult, so its icon starts fading at once and its skill
	/// ends about a second later.
	/// </summary>
	public void AdultFirstRocketSkillTimeSet()
	{
		for(int i = 0; i < adultController.Length; i++)
		{
			if(adultController[i] == null)
			{
				continue;
			}
			if(adultController[i].effect_id != EffectBase.Type.FirstDashUp)
			{
				continue;
			}
			adultTimeCounter[i] = 1.0f;	
		}
	}

	/// <summary>
	/// Sets effectparams to null so ApplyGameSettingsUpdate waits for the new download. It hides
	/// the start dash and barrier icons when the skills grant no starting rocket or barrier.
	/// </summary>
	protected virtual void ApplyGameSettingsEnter()
	{
		var rp = RunParameter.instance;
		bool startDashActivateFlg = false;
		rp.effectparams = null;
		StartCoroutine("DownloadEffectParams");
		if (rp.skillEffect.ContainsKey(EffectBase.Type.Starting_Rocket))
		{
			float rocket = rp.skillEffect[EffectBase.Type.Starting_Rocket] / 100;
			startDashActivateFlg = rocket > 0;
		}
		if (!startDashActivateFlg)
		{
			var startDashIconObject = RefCache.Get<GameObject>("StartDashIconObject");
			startDashIconObject.SetActive(false);
		}
		bool startBarrierActivateFlg = false;
		if (rp.skillEffect.ContainsKey(EffectBase.Type.Starting_Barrier))
		{
			int barrier = Mathf.FloorToInt(rp.skillEffect[EffectBase.Type.Starting_Barrier]);
			startBarrierActivateFlg = barrier > 0;
		}
		if (!startBarrierActivateFlg)
		{
			var barrierIconObject = RefCache.Get<GameObject>("BarrierIconObject");
			barrierIconObject.SetActive(false);
		}
	}

	/// <summary>
	/// Waits for the effect parameters, then rebuilds the run parameters from the inspector
	/// defaults, applies the skills and creates the factories they need. The grilled and chocobi
	/// factories get a LifeController that destroys them after their lifetime. It stays disabled
	/// until RunModeEnter enables it, so the time counts from the start of play.
	/// </summary>
	protected virtual void ApplyGameSettingsUpdate()
	{
		ProgressBarUpdate();
		var rp = RunParameter.instance;
		if (rp.effectparams == null)
		{
			return;
		}
		rp.Initialize(new RunParameter.InitizalizeParameters{
			spinningScoreRate = defaultSpinningScoreRate,
				fireDuration = defaultFireDuration,
				firePointNorma = defaultFirePointNorma,
				dashDuration = defaultDashDuration,
				ladderDuration = defaultLadderDuration,
				magnetDuration = defaultMagnetDuration,
				giantDuration = defaultGiantDuration,
				shadowDuration = defaultShadowDuration,
				barrierHP = defaultBarrierHP,
		});
		rp.ApplyRunParameter();
		if (rp.needHeartFactory)
		{
			GameObject heartObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Factorys/HeartFactory"));
			heartObject.name = "HeartFactory";
		}
		if (rp.needBuriBuriFactory)
		{
			GameObject buriBuriObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Factorys/BuriBuriFactory"));
			buriBuriObject.name = "BuriBuriFactory";
		}

		if (rp.grilledFactoryLifeTime > 0)
		{
			var factory = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Factorys/DropGrilledFactory"));
			factory.name = "DropGrilledFactory";
			var life = factory.AddComponent<LifeController>();
			life.life = rp.grilledFactoryLifeTime;
			life.isDestroy = true;
			life.enabled = false;
		}

		if (rp.chocobiFactoryLifeTime > 0)
		{
			var factory = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Factorys/DropSweetsFactory"));
			factory.name = "DropSweetsFactory";
			var life = factory.AddComponent<LifeController>();
			life.life = rp.chocobiFactoryLifeTime;
			life.isDestroy = true;
			life.enabled = false;
		}

		stateMachine.SetState(State.InitializeArea);
	}

	/// <summary>
	/// Moves the player out of view below the stage while loading continues. Progress 6 is the
	/// value InitializeAreaUpdate starts from.
	/// </summary>
	protected virtual void ApplyGameSettingsExit()
	{
		Vector3 playerPosition = playerController.transform.position;
		playerPosition.y = -128.0f;
		playerController.transform.position = playerPosition;
		progressRatio = 6;
	}

	/// <summary>
	/// Hides the resurrection board at once and fades the camera out before the result is sent.
	/// </summary>
	protected virtual void CancelResurrectionEnter()
	{
		Transform boardObject = RefCache.Get<GameObject>("RunUICameraObject").transform.Find("Board");
		FadeController boardFade = boardObject.GetComponent<FadeController>();
		boardFade.ForceFadeOutQuick();
		cameraController.fade.FadeOut();
	}

	/// <summary>
	/// Waits for the fade, then closes the offer and submits the score.
	/// </summary>
	protected virtual void CancelResurrectionUpdate()
	{
		if (!cameraController.fade.IsFinishFadeOut())
		{
			return;
		}
		showResurrectionView = false;
		stateMachine.SetState(State.SendResultScore);
	}

	/// <summary>
	/// Collects garbage twice around the finalizers, and returns to the title scene when no
	/// GameData object exists. It records the atlas ids of the equipped and mutate cards, using the
	/// equipped one when the mutate card is "0", and preloads the run audio.
	/// </summary>
	protected virtual void CheckPlayableEnter()
	{
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();

		if (!GameObject.FindWithTag("GameData"))
		{
			SceneLoader.LoadLevel("Title");
			return;
		}

		var runAtlasSettings = gameObject.AddComponent<RunAtlasSettings>();

		var equipCardID = GameData.userData.GetInt(Api.Key.EquipCardID).ToString();
		var mutateCardID = GameData.userData.GetInt(Api.Key.MutateCardID).ToString();

		var equipCosplayBase = (CosplayBase)GameData.masterData.GetList("cosplay_base").Find(s => s["card_id"] == equipCardID);
		runAtlasSettings.equipCardAtlasID = equipCosplayBase.index_atlas.ToString();

		if (mutateCardID != "0")
		{
			var mutateCosplayBase = (CosplayBase)GameData.masterData.GetList("cosplay_base").Find(s => s["card_id"] == mutateCardID);
			runAtlasSettings.mutateCardAtlasID = mutateCosplayBase.index_atlas.ToString();
		}
		else
		{
			runAtlasSettings.mutateCardAtlasID = equipCosplayBase.index_atlas.ToString();
		}

		AudioPlayer.PreLoad("PreLoadRunAudioList");

		stateMachine.SetState(State.StartLoadingView);
	}

	/// <summary>
	/// Ends fire mode once its time has passed. The run update keeps running in the same frame,
	/// both during fire mode and during both transitions.
	/// </summary>
	protected virtual void FireModeUpdate()
	{
		if (endFireTime < Time.time)
		{
			stateMachine.SetState(State.FireToRun);
		}
		RunModeUpdate();
	}

	protected virtual void FireToRunEnter()
	{
		cameraController.fade.FadeIn();
	}

	/// <summary>
	/// After the fade-in, every part leaves fire mode, the player takes the ground speed unless
	/// dead, and the gauge resets.
	/// </summary>
	protected virtual void FireToRunUpdate()
	{
		if (cameraController.fade.IsFinishFadeIn()) 
		{
			groundController.EndFireMode();
			playerController.EndFireMode();
			if (!playerController.IsDead())
			{
				playerController.velocityX = groundController.velocityX;
			}
			for (int i = 0; i < 3; ++i)
			{
				if (supporterController[i])
				{
					supporterController[i].EndFireMode();
				}
			}
			cameraController.EndFireMode();
			isFireMode = false;
			firePoint = 0.0f;
			stateMachine.SetState(State.RunMode);
		}
		RunModeUpdate();
	}

	/// <summary>
	/// Leaving FireToRun clears the remaining enemies, restores the main background, fades the
	/// camera back and plays the run music.
	/// </summary>
	protected virtual void FireToRunExit()
	{
		ClearEnemies();
		BackgroundSpriteController.ChangeToMain();
		cameraController.fade.FadeOut();
		AudioPlayer.PlayBGM("RunA");
	}

	/// <summary>
	/// Runs the area setup over several frames, using progressRatio as the step marker and starting
	/// from 6. It first finds AreaSettings, then sets the area and fire area numbers (8), then
	/// waits until ChangeBG reports done (9). Finally it destroys AreaSettings and moves to
	/// InitializeStage.
	/// </summary>
	protected virtual void InitializeAreaUpdate()
	{
		ProgressBarUpdate();
		if (!areaSettings)
		{
			GameObject areaSettingsObject = GameObject.Find("AreaSettings");
			areaSettings = areaSettingsObject.GetComponent<AreaSettings>();
			return;
		}
		if (progressRatio < 7)
		{
			areaSettings.SetAreaNo();
			areaSettings.SetFireAreaNo();
			progressRatio = 8;
		}
		else if (progressRatio < 9)
		{
			if (!areaSettings.ChangeBG())
			{
				return;
			}
			progressRatio = 9;
		}
		else
		{
			areaSettings = null;
			Destroy(GameObject.Find("AreaSettings"));
			stateMachine.SetState(State.InitializeStage);
		}
	}

	/// <summary>
	/// Starts loading the player, adults and supporters, and creates the iterator that
	/// InitializeReferenceUpdate steps until they are all cached. A failed player load falls back
	/// to id 1000. Adults from the occupied seats go into slots from 0 onward, under the keys
	/// AdultRunController, AdultRunController2 and AdultRunController3. Supporters load
	/// asynchronously under the matching SupporterRunController keys.
	/// </summary>
	protected virtual void InitializeReferenceEnter()
	{
		var equipCardID = GameData.userData.GetInt(Api.Key.EquipCardID);
		GetComponent<PlayerFactory>().CreateAsync(equipCardID,
			instance => {
				playerController = instance.GetComponent<PlayerController>();
				RefCache.Set("PlayerController", playerController);
				AssetLoader.Unload(instance.name);
			},
			errorMessage => {
				var instance = GetComponent<PlayerFactory>().Create(1000);
				playerController = instance.GetComponent<PlayerController>();
				RefCache.Set("PlayerController", playerController);
			});

		coroutine__ = InitializeReferenceImpl();

		if (adultReleased)
		{
			var adultFactory = GetComponent<AdultFactory>();
			var adultMenber1 = 0;
			var adultMenber2 = 0;
			var adultMenber3 = 0;
			if (GameData.userData.HasKey(Api.Key.YellSeat1AdultId))
			{
				adultMenber1 = GameData.userData.GetInt(Api.Key.YellSeat1AdultId);
			}
			if (GameData.userData.HasKey(Api.Key.YellSeat2AdultId))
			{
				adultMenber2 = GameData.userData.GetInt(Api.Key.YellSeat2AdultId);
			}
			if (GameData.userData.HasKey(Api.Key.YellSeat3AdultId))
			{
				adultMenber3 = GameData.userData.GetInt(Api.Key.YellSeat3AdultId);
			}
			//表示上の順番にするためにリスト化する。
			List<int> adultMenber = new List<int>();
			if(adultMenber1 != 0)
			{
				adultMenber.Add(adultMenber1);
			}
			if(adultMenber2 != 0)
			{
				adultMenber.Add(adultMenber2);
			}
			if(adultMenber3 != 0)
			{
				adultMenber.Add(adultMenber3);
			}
			if(adultMenber != null)
			{
				int adultNum = adultMenber.Count;
				adultMenberCount = adultMenber.Count;
				for(int i = 0 ; i < adultNum ; ++i)
				{
					var index = i;
					string key = string.Format("AdultRunController{0}", index <= 0 ? string.Empty : (index + 1).ToString());
					// With effects off, each adult is an empty object carrying only an
					// AdultRunController; otherwise the factory creates the full adult.
					if(GameData.effectSetting == 0)
					{
						//エフェクト演出なしの場合は常に新規生成とする。
						var goName = string.Format("Adult{0}",adultMenber[index].ToString());
						var go = new GameObject(goName);
						go.AddComponent<AdultRunController>();
						adultController[index] = go.GetComponent<AdultRunController>();
						adultController[index].adult_id = adultMenber[index];
						RefCache.Set(key, adultController[index]);
					}
					else
					{
						var adultController = adultFactory.Create(adultMenber[index]);
						this.adultController[index] = adultController.GetComponent<AdultRunController>();
						this.adultController[index].adult_id = adultMenber[index];
						RefCache.Set(key, this.adultController[index]);
					}
				}
			}
		}

		// A supporter id of 0 means none is equipped; the adults above are still created.
		var supporterID = GameData.userData.GetInt(Api.Key.EquipCharacterID);
		if (supporterID == 0)
		{
			//Supporter未装備
			return;
		}
		int[] supporterIDs = null;
		foreach (var item in GameData.masterData.GetList("supporter_base"))
		{
			var supporterBase = (SupporterBase)item;
			if (supporterBase.character_id != supporterID)
			{
				continue;
			}
			supporterIDs = supporterBase.SupporterIdList();
			break;
		}

		var supporterFactory = GetComponent<SupporterFactory>();
		var supporterNum = supporterIDs.Length;
		// Animation frame offsets spread the supporters: one gets 12, two get 7 and 14, three get
		// 2, 4 and 6. Each later supporter is also drawn one sorting order lower.
		var frameOffset = 12 - (supporterNum - 1) * 5;

		for (int i = 0; i < supporterNum; ++i)
		{
			var index = i;
			string key = string.Format("SupporterRunController{0}", index <= 0 ? string.Empty : (index + 1).ToString());
			supporterFactory.CreateAsync(supporterIDs[index], instance => {
				supporterController[index] = instance.GetComponent<SupporterRunController>();
				supporterController[index].frameOffset = frameOffset * (index + 1);
				var spriteRenderer = instance.GetComponent<SpriteRenderer>();
				spriteRenderer.sortingOrder = spriteRenderer.sortingOrder - index;
				RefCache.Set(key, supporterController[index]);
				AssetLoader.Unload(instance.name);
			}, errorMessage => {
				// The slot stays empty; Set ignores null, so a placeholder marks the key done and the
				// reference setup does not wait forever (Get<SupporterRunController> gives null for it).
				RefCache.Set(key, string.Empty);
			});
		}
	}

	/// <summary>
	/// Advances the reference iterator one step per frame while updating the bar. Once it finishes,
	/// it is disposed and the state moves to ApplyGameSettings.
	/// </summary>
	protected virtual void InitializeReferenceUpdate()
	{
		ProgressBarUpdate();
		if (coroutine__.MoveNext())
		{
			return;
		}
		coroutine__.Dispose();
		coroutine__ = null;
		stateMachine.SetState(State.ApplyGameSettings);
	}

	protected virtual void InitializeReferenceExit()
	{
		progressRatio = 5;
	}

	/// <summary>
	/// Each loop caches one reference and repeats every frame until the key exists, so objects that
	/// appear later are picked up. The order matters: the UI camera is found before its children
	/// are searched, the player is awaited before the ground controller gets its transform, and
	/// each supporter key is awaited before the iterator ends. A supporter key is set to a
	/// placeholder if its load fails.
	/// </summary>
	protected virtual IEnumerator<float> InitializeReferenceImpl()
	{
		while (!RefCache.Contains("PoolContainer"))
		{
			RefCache.Set("PoolContainer", Instantiate(poolContainerPrefabs));
			yield return 1.0f;
		}
		while (!RefCache.Contains("RunSceneController"))
		{
			RefCache.Set("RunSceneController", GetComponent<RunSceneController>());
			yield return 2.0f;
		}
		while (!RefCache.Contains("TouchController"))
		{
			GameObject touchControllerObject = GameObject.FindWithTag("TouchController") ?? Instantiate(touchControllerPrefabs);
			touchController = touchControllerObject.GetComponent<TouchController>();
			RefCache.Set("TouchController", touchController);
			yield return 3.0f;
		}
		// runUICameraObject is only set inside the next loop, so the child searches below depend
		// on that loop having found it.
		GameObject runUICameraObject = null;
		while (!RefCache.Contains("RunUICameraObject"))
		{
			runUICameraObject = GameObject.Find("RunUICamera");
			if (runUICameraObject)
			{
				RefCache.Set("RunUICameraObject", runUICameraObject);
			}
			yield return 5.0f;
		}
		while (!RefCache.Contains("MileageRenderer"))
		{
			Transform mileageRendererTransform = runUICameraObject.transform.Find("MileageBoard/MileageRenderer");
			if (mileageRendererTransform != null)
			{
				mileageRenderer = mileageRendererTransform.GetComponent<SpriteText>();
				RefCache.Set("MileageRenderer", mileageRenderer);
			}
			yield return 6.0f;
		}
		while (!RefCache.Contains("ScoreRenderer"))
		{
			Transform scoreRendererTransform = runUICameraObject.transform.Find("ScoreBoard/ScoreRenderer");
			if (scoreRendererTransform != null)
			{
				scoreRenderer = scoreRendererTransform.GetComponent<SpriteText>();
				RefCache.Set("ScoreRenderer", scoreRenderer);
			}

			yield return 7.0f;
		}
		while (!RefCache.Contains("FireGaugeController"))
		{
			Transform fireGaugeTransform = runUICameraObject.transform.Find("FireGauge");
			if (fireGaugeTransform != null)
			{
				fireGaugeController = fireGaugeTransform.GetComponent<GaugeController>();
				RefCache.Set("FireGaugeController", fireGaugeController);
			}
			yield return 8.0f;
		}
		while (!RefCache.Contains("MissionGaugeController"))
		{
			Transform missionGaugeTransform = runUICameraObject.transform.Find("MissionGauge");
			if (missionGaugeTransform != null)
			{
				missionGaugeController = missionGaugeTransform.GetComponent<GaugeController>();
				RefCache.Set("MissionGaugeController", missionGaugeController);
			}
			yield return 9.0f;
		}
		while (!RefCache.Contains("StartDashIconObject"))
		{
			Transform startDashIconObject = runUICameraObject.transform.Find("StartDashIcon");
			if (startDashIconObject)
			{
				RefCache.Set("StartDashIconObject", startDashIconObject.gameObject);
			}
			yield return 10.0f;
		}
		while (!RefCache.Contains("BarrierIconObject"))
		{
			Transform barrierIconObject = runUICameraObject.transform.Find("BarrierIcon");
			if (barrierIconObject)
			{
				RefCache.Set("BarrierIconObject", barrierIconObject.gameObject);
			}
			yield return 11.0f;
		}
		while (!RefCache.Contains("SetBonusPoint"))
		{
			var setBonusPointObject = GameObject.Find("SetBonusPoint");
			if (setBonusPointObject)
			{
				RefCache.Set("SetBonusPoint", setBonusPointObject.GetComponent<SetBonusPoint>());
			}
			yield return 12.0f;
		}
		while (!RefCache.Contains("PauseButtonController"))
		{
			pauseButton = pauseButton ?? GameObject.Find("PauseButton").GetComponent<PauseButtonController>();
			RefCache.Set("PauseButtonController", pauseButton);
			yield return 13.0f;
		}
		while (!RefCache.Contains("CameraController"))
		{
			GameObject runCameraObject = GameObject.FindWithTag("SubCamera");
			cameraController = runCameraObject.GetComponent<CameraController>();
			RefCache.Set("CameraController", cameraController);
			yield return 14.0f;
		}
		// InitializeReferenceEnter creates the player asynchronously; this loop only waits for its
		// callback.
		while (!RefCache.Contains("PlayerController"))
		{
			yield return 15.0f;
		}
		while (!RefCache.Contains("GroundController"))
		{
			GameObject groundGenerator = GameObject.FindWithTag("GroundGenerator") ?? Instantiate(groundGeneratorPrefabs);
			if (groundGenerator)
			{
				groundController = groundGenerator.GetComponent<GroundController>();
				if (groundController)
				{
					groundController.playerTransform = playerController.transform;
				}
			}
			RefCache.Set("GroundController", groundController);
			yield return 16.0f;
		}
		var supporterID = GameData.userData.GetInt(Api.Key.EquipCharacterID);
		if (supporterID == 0)
		{
			yield break;
		}
		int[] supporterIDs = null;
		foreach (var it in GameData.masterData.GetList("supporter_base"))
		{
			var supporterBase = (SupporterBase)it;
			if (supporterBase.character_id != supporterID)
			{
				continue;
			}
			supporterIDs = supporterBase.SupporterIdList();
			break;
		}
		while (!RefCache.Contains("SupporterRunController"))
		{
			yield return 17.0f;
		}
		
		// The second and third supporter keys are awaited only when the supporter list is that
		// long.
		if( supporterIDs.Length>=2 )
		{
			while (!RefCache.Contains("SupporterRunController2")) 
			{
				yield return 18.0f;
			}
		}
		
		if( supporterIDs.Length==3 )
		{
			while (!RefCache.Contains("SupporterRunController3")) 
			{
				yield return 19.0f;
			}
		}
		
		
		while (!RefCache.Contains("SupporterScorePoint"))
		{
			var supporterScorePointObject = GameObject.Find("SupporterScorePoint");
			if (supporterScorePointObject)
			{
				var supporterScorePoint = supporterScorePointObject.GetComponent<SupporterScorePoint>();
				RefCache.Set("SupporterScorePoint", supporterScorePoint);
			}
			yield return 20.0f;
		}
	}

	protected virtual void InitializeResurrectionEnter()
	{
		cameraController.fade.FadeIn();
	}

	/// <summary>
	/// Once the fade-in finishes, shows the mutate dialog a single time; showResurrectionView
	/// prevents repeats. Any active fire mode is ended first. The dialog reads its callbacks,
	/// scores, price and kinds from RefCache.
	/// </summary>
	protected virtual void InitializeResurrectionUpdate()
	{
		if (!cameraController.fade.IsFinishFadeIn())
		{
			return;
		}
		if (showResurrectionView)
		{
			return;
		}

		if (isFireMode)
		{
			groundController.EndFireMode();
			playerController.EndFireMode();
			for (int i = 0; i < 3; ++i)
			{
				if (supporterController[i])
				{
					supporterController[i].EndFireMode();
				}
			}
			cameraController.EndFireMode();
			isFireMode = false;
			firePoint = 0.0f;
			AudioPlayer.PlayBGM("RunA");
		}

		Transform boardObject = RefCache.Get<GameObject>("RunUICameraObject").transform.Find("Board");
		FadeController boardFade = boardObject.GetComponent<FadeController>();
		boardFade.ForceFadeInQuick();
		OnClickMutateCancel onClickMutateCancel = new OnClickMutateCancel(CancelResurrection);
		OnClickMutateStart onClickMutateStart = new OnClickMutateStart(StartResurrection);
		RefCache.Set("MutateModeController.onClickMutateCancel", onClickMutateCancel);
		RefCache.Set("MutateModeController.onClickMutateStart", onClickMutateStart);
		RefCache.Set("MutateModeController.currentScore.ToString", currentResultScore.ToString());
		RefCache.Set("MutateModeController.highScore.ToString", bestScore.ToString());
		RefCache.Set("MutateModeController.price.ToString", resurrectionPrice.ToString());
		RefCache.Set("MutateModeController.resurrectionKinds", resurrectionKinds);
		RunDialogController.SetOnClosedLastDialog(null);
		RunDialogController.ShowDialogImmediate("Mutate/MutateMode");
		AudioUtil.PlaySingleVoice("say_mutate");
		showResurrectionView = true;
	}

	/// <summary>
	/// Runs one loading step per frame, keyed by progressRatio from 90 to 100. The steps are: first
	/// ground group, mission gauge, wait for preloaded audio, wait for atlases, garbage collection
	/// split over three frames, and a count up to 100. Play starts only when the displayed progress
	/// reaches 100, after the starting skills are applied, the player is placed at y 1, and
	/// scoreCalculator is created.
	/// </summary>
	protected virtual void InitializeRunModeUpdate()
	{
		ProgressBarUpdate();
		if (progressRatio < 91)
		{
			groundController.SetFirstGroup();
			progressRatio = 91;
		}
		else if (progressRatio < 92)
		{
			InitializeMissionGauge();
			progressRatio = 92;
		}
		else if (progressRatio < 93)
		{
			if (AudioPlayer.isPreloaded)
			{
				progressRatio = 93;
			}
		}
		else if (progressRatio < 94)
		{
			if (!AtlasLoaderBase.isFinishLoad) 
			{
				return;
			}
			System.GC.Collect();
			progressRatio = 94;
		}
		else if (progressRatio < 95)
		{
			System.GC.WaitForPendingFinalizers();
			progressRatio = 95;
		}
		else if (progressRatio < 96)
		{
			System.GC.Collect();
			progressRatio = 96;
		}
		else if (progressRatio < 100)
		{
			++progressRatio;
		}
		else if (progressDisplay == 100)
		{
			// The starting barrier, rocket, ladder, giant and shadow effects are applied here.
			// StartDash counts as a mission object only for a positive start dash time.
			var rp = RunParameter.instance;
			if (EffectUtil.IsEnableSkill(EffectBase.Type.Starting_Barrier))
			{
				playerController.StartBarrierMode(Mathf.FloorToInt(rp.skillEffect[EffectBase.Type.Starting_Barrier]));
			}
			if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Starting_Barrier))
			{
				playerController.StartAdultBarrierMode(Mathf.FloorToInt(rp.adultSkillEffect[EffectBase.Type.Starting_Barrier].value));
			}
			if (EffectUtil.IsEnable(EffectBase.Type.Starting_Rocket))
			{
				var startDash = EffectUtil.GetValue(EffectBase.Type.Starting_Rocket, 100.0f);
				playerController.SetStartDashTime(startDash);
				if ( startDash > 0 )
				{
					CountUpObject("StartDash");
				}
			}
			if (EffectUtil.IsEnable(EffectBase.Type.Starting_Ladder))
			{
				playerController.SetStartLadderTime(EffectUtil.GetValue(EffectBase.Type.Starting_Ladder, 100.0f));
			}
			if (EffectUtil.IsEnable(EffectBase.Type.Starting_Gigantic))
			{
				playerController.SetStartGigantTime( EffectUtil.GetValue(EffectBase.Type.Starting_Gigantic, 100.0f));
			}
			if (EffectUtil.IsEnable(EffectBase.Type.Starting_Shadow))
			{
				playerController.SetStartShadowTime( EffectUtil.GetValue(EffectBase.Type.Starting_Shadow, 100.0f));
			}

			var position = playerController.transform.position;
			position.y = 1.0f;
			playerController.transform.position = position;
			// Removing the loading entries stops ProgressBarUpdate from touching the loading
			// slider.
			RefCache.Remove("LoadingUI");
			RefCache.Remove("Loading");
			loadingUI = null;
			mutateMode = false;
			runMutateMode = false;
			// Creating the calculator enables AddScore, which ignores points until now.
			scoreCalculator = new ScoreCalculator(rp.spinningScoreRate, rp.skillEffect, rp.adultSkillEffect);
			AudioPlayer.StopBGM();
			AudioPlayer.StopLoopSE();
			stateMachine.SetState(State.RunMode);
		}
	}

	/// <summary>
	/// Maps the ground preload progress 0..1 onto 9..89, so progress 0.5 gives 9 + 40 = 49. When
	/// preloading reaches 1, the ratio becomes 90, and the next frame unloads unused assets and
	/// moves on.
	/// </summary>
	protected virtual void InitializeStageUpdate()
	{
		ProgressBarUpdate();
		if (progressRatio < 90)
		{
			float progress = groundController.PreLoad();
			if (progress < 1.0f)
			{
				progressRatio = 9 + Mathf.FloorToInt(80.0f * progress);
			}
			else
			{
				progressRatio = 90;
			}
		}
		else
		{
			Util.UnloadUnusedAssets();
			stateMachine.SetState(State.InitializeRunMode);
		}
	}

	/// <summary>
	/// Downloads the replacement run settings; RunDataUpdate sets the next state.
	/// </summary>
	protected virtual void OverwriteRunSettingsEnter()
	{
		StartCoroutine("RunDataUpdate");
	}

	/// <summary>
	/// Destroys the heart and BuriBuri factories made for the first life before the parameters are
	/// refreshed, so RefreshGameSettingsUpdate can create them again for the new settings without
	/// duplicates.
	/// </summary>
	protected virtual void RefreshGameSettingsEnter()
	{
		var rp = RunParameter.instance;
		if (rp.needHeartFactory)
		{
			var factory = GameObject.Find("HeartFactory");
			Destroy(factory);
		}
		if (rp.needBuriBuriFactory)
		{
			var factory = GameObject.Find("BuriBuriFactory");
			Destroy(factory);
		}
		rp.RefreshParameter();
		groundController.ExtraLoad();
	}

	/// <summary>
	/// Rebuilds the run parameters from the inspector defaults with the resurrection parameters
	/// applied, recreates the needed factories, and moves to RefreshStage in the same frame.
	/// </summary>
	protected virtual void RefreshGameSettingsUpdate()
	{
		var rp = RunParameter.instance;
		rp.Initialize(new RunParameter.InitizalizeParameters
		{
			spinningScoreRate = defaultSpinningScoreRate,
			fireDuration = defaultFireDuration,
			firePointNorma = defaultFirePointNorma,
			dashDuration = defaultDashDuration,
			ladderDuration = defaultLadderDuration,
			magnetDuration = defaultMagnetDuration,
			giantDuration = defaultGiantDuration,
			shadowDuration = defaultShadowDuration,
			barrierHP = defaultBarrierHP,
		});
		rp.ApplyResurrectionParameter();
		if (rp.needHeartFactory)
		{
			GameObject heartObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Factorys/HeartFactory"));
			heartObject.name = "HeartFactory";
		}
		if (rp.needBuriBuriFactory)
		{
			GameObject buriBuriObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Factorys/BuriBuriFactory"));
			buriBuriObject.name = "BuriBuriFactory";
		}

		stateMachine.SetState(State.RefreshStage);
	}

	/// <summary>
	/// Clears enemies, ground groups and adult helpers, then loads the mutate-card player. A failed
	/// load falls back to id 1000, renamed to Player plus the mutate card id, so
	/// RefreshReferenceUpdate still sees the expected name.
	/// </summary>
	protected virtual void RefreshReferenceEnter()
	{
		ClearEnemies();
		groundController.ClearGroups(); 
		AdultRemove();
		GetComponent<PlayerFactory>().CreateAsync(
			GameData.userData.GetInt(Api.Key.MutateCardID),
			PlayerRefresh,
			errorMessage => {
				var instance = GetComponent<PlayerFactory>().Create(1000);
				instance.name = string.Format("Player{0}", GameData.userData.GetInt(Api.Key.MutateCardID));
				PlayerRefresh(instance);
			});
	}

	/// <summary>
	/// Waits until PlayerRefresh has swapped in the new player, which it recognises by object name:
	/// mutate card 205 gives "Player205".
	/// </summary>
	protected virtual void RefreshReferenceUpdate()
	{
		var playerName = "Player" + GameData.userData.GetInt(Api.Key.MutateCardID);
		if (playerController.gameObject.name != playerName)
		{
			return;
		}
		stateMachine.SetState(State.RefreshGameSettings);
	}

	/// <summary>
	/// Swaps the new player in at the old one's place to the left of the camera and keeps it still.
	/// It carries over the mileage at death, grants five seconds of invincibility and ladder mode,
	/// points the other controllers at the new player, and destroys the old one.
	/// </summary>
	protected virtual void PlayerRefresh(GameObject instance)
	{
		var old = playerController;
		playerController = instance.GetComponent<PlayerController>();
		Vector3 position = old.transform.position;
		position.x = cameraController.transform.position.x - 20.0f;
		position.y = 32768.0f; // プレイヤーデータ切り替え完了までは画面外へ移動
		playerController.transform.position = position;
		RefCache.Set("PlayerController", playerController);
		playerController.GetComponent<Rigidbody2D>().Sleep();
		playerController.SetDeadMileage(mileage);
		playerController.StartInvincibleMode(5.0f);
		playerController.StartLadderMode(5.0f);
		cameraController.RefreshReference();
		groundController.RefreshReference();
		pauseButton.RefreshReference();
		for (int i = 0, num = supporterController.Length; i < num; ++i)
		{
			if (supporterController[i])
			{
				supporterController[i].RefreshReference();
			}
		}
		var startDashIconObject = RefCache.Get<GameObject>("StartDashIconObject");
		var barrierIconObject = RefCache.Get<GameObject>("BarrierIconObject");
		startDashIconObject.SetActive(false);
		barrierIconObject.SetActive(false);

		Destroy(old.gameObject);
	}

	/// <summary>
	/// Destroys each adult object, found by the name Adult plus its id, and its icon AdultIcon1 to
	/// AdultIcon3.
	/// </summary>
	protected virtual void AdultRemove()
	{
		for(int i = 0 ; i < adultController.Length ; ++i)
		{
			if (adultController[i] == null)
			{
				continue;
			}
			Destroy(GameObject.Find(string.Format("Adult{0}",adultController[i].adult_id.ToString())));
			Destroy(GameObject.Find(string.Format("AdultIcon{0}", (i + 1).ToString())));
		}
	}

	/// <summary>
	/// Places the resurrection ground group, sets the player at y 1, and resumes play through the
	/// pause button.
	/// </summary>
	protected virtual void RefreshStageUpdate()
	{
		groundController.SetResurrectionGroup();
		Vector3 playerPosition = playerController.transform.position;
		playerPosition.y = 1.0f;
		playerController.transform.position = playerPosition;
		pauseButton.Play();
		stateMachine.SetState(State.ReturnRunMode);
	}

	/// <summary>
	/// Final resurrection step. It applies the starting barrier again, resets all defeat counters,
	/// wakes the player's physics, and creates a scoreCalculator for the refreshed parameters. It
	/// marks the run resurrected, so a second death goes straight to the result. RunModeEnter then
	/// skips its start-up because initialized is already true.
	/// </summary>
	protected virtual void ReturnRunModeUpdate()
	{
		var rp = RunParameter.instance;
		if (rp.skillEffect.ContainsKey(EffectBase.Type.Starting_Barrier))
		{
			int barrier = Mathf.FloorToInt(rp.skillEffect[EffectBase.Type.Starting_Barrier]);
			playerController.StartBarrierMode(barrier);
		}
		defeatCount_Magnet = 0;
		defeatCount_Rocket = 0;
		defeatCount_Ladder = 0;
		defeatCount_Barrier = 0;
		defeatCount_Giant = 0;
		defeatCount_Shadow = 0;
		
		Vector3 position = playerController.transform.position;
		position.y = 1.0f;
		playerController.transform.position = position;

		playerController.GetComponent<Rigidbody2D>().WakeUp();
		scoreCalculator = new ScoreCalculator(rp.spinningScoreRate, rp.skillEffect, rp.adultSkillEffect);

		// 復活ボードを閉じる演出
		Transform boardObject = RefCache.Get<GameObject>("RunUICameraObject").transform.Find("Board");
		FadeController boardFade = boardObject.GetComponent<FadeController>();
		boardFade.ForceFadeOutQuick();
		showResurrectionView = false;

		// ゲーム開始前フェードイン演出
		cameraController.fade.FadeOut();

		resurrected = true;

		if (RefCache.Contains("UFOEvent"))
		{
			RefCache.Get<UFOEvent>("UFOEvent").SetMutated();
		}

		stateMachine.SetState(State.RunMode);
	}

	/// <summary>
	/// Start-up for play, done only the first time: jingle and music, one of four start voices
	/// picked by frameCount % 4, a zeroed sweets count, the factory lifetimes started, and the
	/// adults' run positions, skill ids, icons and timers. Every call sets the player to the ground
	/// speed and marks the run initialized.
	/// </summary>
	protected virtual void RunModeEnter()
	{
		if (!initialized) 
		{
			firePoint = 0;
			AudioPlayer.PlayOneShotBGM("Jingle_Run");
			AudioPlayer.PlayDelayedBGM("RunA", 4.02f);

			switch (UnityEngine.Time.frameCount % 4)
			{
			case 0:
				AudioUtil.PlaySingleVoice("say_start_a");
				break;
			case 1:
				AudioUtil.PlaySingleVoice("say_start_b");
				break;
			case 2:
				AudioUtil.PlaySingleVoice("say_start_c");
				break;
			case 3:
				AudioUtil.PlaySingleVoice("say_start_d");
				break;
			}

			sweetsCount = 0;
			touchController.ClearInput();
			if (RunParameter.instance.chocobiFactoryLifeTime > 0)
			{
				var factory = GameObject.Find("DropSweetsFactory");
				if (factory)
				{
					var life = factory.GetComponent<LifeController>();
					life.enabled = true;
				}
			}
			if (RunParameter.instance.grilledFactoryLifeTime > 0)
			{
				var factory = GameObject.Find("DropGrilledFactory");
				if (factory)
				{
					var life = factory.GetComponent<LifeController>();
					life.enabled = true;
				}
			}
		}
		if (!initialized)
		{
			var rp = RunParameter.instance;
			for(int i = 0 ; i < adultController.Length ; ++i)
			{
				if (adultController[i] == null)
				{
					continue;
				}
				adultFinishFlg[i] = false;
				if(GameData.effectSetting == 1)
				{
					// Adults are spaced 7 units apart and start 0.625 seconds apart, shifted so
					// the last one keeps its place. With two adults, the slots get distances 7 and
					// 14.
					adultController[i].SetDistance((i + (adultController.Length - adultMenberCount)) * 7.0f);
					adultController[i].RunWaitStartTime((i / 1.6f));
					adultController[i].RunStart();	
				}
				foreach(var pair in rp.adultSkillEffect)
				{
					var skillEffect_value = pair.Value;
					if (skillEffect_value.adult_id != adultController[i].adult_id)
					{
						continue;
					}
					adultController[i].effect_id = pair.Key;
				}
			}

			int setBonusCount = 0;
			var adultEffectList = GameData.masterData.GetList("adult_effect");

			AdultVoiceController AVC = GetComponent<AdultVoiceController>();
			// Entries of adultSkillEffect are assigned to slots 0, 1 and 2 in enumeration order
			// for icons and timers. Skill seconds are stored in hundredths, so second 3000 gives a
			// 30-second timer. A zero timer marks the slot finished at once and hides that adult
			// and its icon.
			foreach (var pair in rp.adultSkillEffect)
			{
				var adult_id = pair.Value.adult_id;
				var item_id = pair.Value.item_id;
				var adultEffect = (AdultEffect)adultEffectList.Find(a => a["adult_id"] == adult_id.ToString() && a["item_id"] == item_id.ToString());
				StartCoroutine(SetAdultIcon(setBonusCount, adultEffect));

				var skillEffect_value_key = pair.Key;
				switch (skillEffect_value_key)
				{
				case EffectBase.Type.Last_Spurt:
					adultTimeCounter[setBonusCount] = 48.0f * 3600.0f; // 2日間
					break;
				default:
					adultTimeCounter[setBonusCount] = pair.Value.second / 100.0f;
					break;
				}
				if (adultTimeCounter[setBonusCount] == 0.0f)
				{
					adultFinishFlg[setBonusCount] = true;
					var adaptChildren = GameObject.Find(string.Format("Adult{0}",adult_id));
					if (adaptChildren.activeSelf)
					{
						adaptChildren.SetActive(false);
					}
					var adultIcon = GameObject.Find(string.Format("AdultIcon{0}", setBonusCount + 1));
					if (adultIcon.activeSelf)
					{
						adultIcon.SetActive(false);
					}
					Destroy(adultController[setBonusCount].gameObject.GetComponent<AdultItemIconController>());
				}
				else
				{
					AVC.SetAdultMenber(adult_id);
				}

				setBonusCount++;
			}
			AVC.RunStart();
		}
		playerController.velocityX = groundController.velocityX;
		initialized = true;
	}
	
	/// <summary>
	/// On death, the earned medals are banked and the run goes to resurrection or the result.
	/// Otherwise, before any resurrection, it counts down each adult's skill time, fading the adult
	/// and icon under four seconds and ending the skill below zero. It then checks for a speed
	/// level-up and a full fire gauge, and updates the UI.
	/// </summary>
	protected virtual void RunModeUpdate()
	{
		if (playerController.IsDead()) 
		{
			if(!mutateMode)
			{
				for(int i = 0 ; i < adultController.Length ; ++i)
				{
					if (adultController[i] == null)
					{
						continue;
					}
					if(GameData.effectSetting == 1)
					{
						adultController[i].PlayerDeadStateChange();	
					}
					var adultIcon = GameObject.Find(string.Format("AdultIcon{0}", i+1));
					if(adultIcon == null)
					{
						continue;
					}
					if(adultIcon.activeSelf)
					{
						adultIcon.SetActive(false);	
					}
				}
				AdultVoiceController AVC = this.GetComponent<AdultVoiceController>();
				if(AVC != null)
				{
					AVC.AllAdultMemberFinish();
				}
			}

			// Medals are banked with their skill bonus into resultMedal and both pots are zeroed,
			// so a second death after resurrection adds only the medals earned since.
			resultMedal += EffectUpMedal() + EffectUpAdultMedal();
			medal = 0;
			adultMedal = 0;

			if (IsResurrection())
			{
				mutateMode = true;
				stateMachine.SetState(State.InitializeResurrection);
			}
			else
			{
				stateMachine.SetState(State.SendResultScore);
			}
			return;
		}

		if (!mutateMode)
		{
			for(int i = 0 ; i < adultController.Length ; ++i)
			{
				if(adultController[i] == null || adultFinishFlg[i] == true)
				{
					continue;
				}
				adultTimeCounter[i] -= Time.deltaTime;

				if (adultTimeCounter[i] < 4f && !adultAlphaFlg[i])
				{
					if(GameData.effectSetting == 1)
					{
						var go = adultController[i].gameObject;
						go.AddComponent<AdultItemIconController>();
						go.transform.FindChild("RocketEffect").gameObject.AddComponent<AdultItemIconController>();
					}
					var go1 = GameObject.Find(string.Format("AdultIcon{0}", i + 1));
					go1.AddComponent<AdultItemIconController>();
					adultAlphaFlg[i] = true;
				}
				else if (adultTimeCounter[i] < 0 && !adultFinishFlg[i]) 
				{
					adultFinishFlg[i] = true;
					if(GameData.effectSetting == 1)
					{
						adultController[i].RunFinish();
						var go = adultController[i].gameObject;
						Destroy(go.GetComponent<AdultItemIconController>());
						Destroy(go.transform.Find("RocketEffect").GetComponent<AdultItemIconController>());
					}
					var obj = GameObject.Find(string.Format("AdultIcon{0}", i + 1));
					if (obj.activeSelf)
					{
						obj.SetActive(false);
					}
					int menberID = adultController[i].adult_id;
					var rp = RunParameter.instance;
					// Only the first skill entry matching the adult's id is ended.
					foreach (var pair in rp.adultSkillEffect)
					{
						if (pair.Value.adult_id != menberID)
						{
							continue;
						}
						AdultSkillFinish(pair.Key);
						break;
					}

					GetComponent<AdultVoiceController>().FinishAdultMember(menberID);
				}
			}
		}

		if (groundController.IsLevelUp(score, sweetsCount, mileage)) 
		{
			AudioPlayer.PlaySE("SpeedUp");
			groundController.LevelUp();
			playerController.velocityX = groundController.velocityX;
		}
		if (firePoint >= RunParameter.instance.firePointNorma) 
		{
			stateMachine.SetState(State.RunToFire);
		}
		ApplyToGameUI();
	}

	/// <summary>
	/// Reverts the player or run parameters changed by an adult skill when its time runs out. Cases
	/// that return skip SetAdultSecondZero; every other case, and any unlisted effect, ends with
	/// it.
	/// </summary>
	private void AdultSkillFinish(EffectBase.Type effect)
	{
		var rp = RunParameter.instance;
		switch (effect)
		{
			case EffectBase.Type.FirstDashUp:
				// An unused first-rocket bonus falls back to 1 plus the player's own share in
				// units of 1/10000, so a skill value of 5000 gives 1.5.
				if (playerController.firstRocketTimeRate > 1.0f)
				{
					playerController.firstRocketTimeRate = 1.0f;
					if (EffectUtil.IsEnableSkill(EffectBase.Type.FirstDashUp))
					{
						playerController.firstRocketTimeRate += rp.skillEffect[EffectBase.Type.FirstDashUp] / 10000;
					}
				}
				break;
			case EffectBase.Type.Starting_Barrier:
				playerController.SetAdultHpZero();
				return;
			case EffectBase.Type.Skill_TripleJump:
				playerController.SetAdultTripleJumpOff();
				return;
			case EffectBase.Type.Skill_Gliding:
				playerController.SetAdultGlidingOff();
				return;
			case EffectBase.Type.Resist_Onion:
			case EffectBase.Type.Resist_Pimento:
			case EffectBase.Type.Resist_BlackCloud:
			case EffectBase.Type.Resist_Gas:
			case EffectBase.Type.Resist_RedPimento:
			case EffectBase.Type.Resist_YellowPimento:
			case EffectBase.Type.Resist_GreenPimento:
			case EffectBase.Type.Resist_Cactus:
			case EffectBase.Type.Resist_Carrot:
			case EffectBase.Type.Resist_Broccoli:
			case EffectBase.Type.Resist_Tomato:
			case EffectBase.Type.Resist_Eggplant:
			case EffectBase.Type.Resist_Pumpkin:
			case EffectBase.Type.Resist_Soldier:
				playerController.SetEnemyInvincibleOFF(effect);
				return;
			case EffectBase.Type.AddScore_Jump:
			case EffectBase.Type.AddScore_DoubleJump:
			case EffectBase.Type.AddScore_Distance10m:
			case EffectBase.Type.AddScore_Distance100m:
			case EffectBase.Type.AddScore_Distance500m:
			case EffectBase.Type.AddScore_Distance1000m:
			case EffectBase.Type.SingleJumpUp:
			case EffectBase.Type.LongPress_Jump:
			case EffectBase.Type.Distance_Rocket:
			case EffectBase.Type.Distance_Magnet:
			case EffectBase.Type.Distance_Ladder:
			case EffectBase.Type.Distance_Gigantic:
				playerController.SetAdultSkillValueOff(effect);
				break;
			case EffectBase.Type.ScoreUp_Spin:
				rp.SetAdultScoreUpSpinOff();
				if (scoreCalculator != null)
				{
					scoreCalculator.SetDefaultSpinningScoreRate(rp.spinningScoreRate);
				}
				break;
			case EffectBase.Type.TimePlus_Ladder:
			case EffectBase.Type.TimePlus_Magnet:
			case EffectBase.Type.TimePlus_Rocket:
			case EffectBase.Type.TimePlus_Fire:
			case EffectBase.Type.TimePlus_Giant:
			case EffectBase.Type.TimePlus_Shadow:
				rp.SetAdultDurationOff(effect);
				break;
			case EffectBase.Type.Donuts_Magnet:
			case EffectBase.Type.Cakes_Magnet:
			case EffectBase.Type.Cookies_Magnet:
			case EffectBase.Type.Chocobi_Magnet:
			case EffectBase.Type.Confetties_Magnet:
			case EffectBase.Type.Candys_Magnet:
			case EffectBase.Type.CottonCandy_Magnet:
			case EffectBase.Type.Macaron_Magnet:
			case EffectBase.Type.Curry_Magnet:
			case EffectBase.Type.Medal_Magnet:
				playerController.DisableSweetsMangetType(effect);
				break;
			case EffectBase.Type.FallObject_Heart:
			case EffectBase.Type.FallObject_BuriBuri:
				StopAdultFallObject(effect);
				break;
			case EffectBase.Type.CosHeartScoreUp_1:
			case EffectBase.Type.CosHeartScoreUp_2:
				rp.SetAdultHeartSkillEffect();
				break;
			case EffectBase.Type.CosBuriBuriScoreUp_1:
			case EffectBase.Type.CosBuriBuriScoreUp_2:
				rp.SetAdultBuriBuriSkillEffect();
				break;
			case EffectBase.Type.OtomoScoreUpPlus_x1_2:
			case EffectBase.Type.OtomoScoreUpPlus_x1_5:
				rp.SetAdultScoreUpPlusOff();
				break;
		}
		rp.SetAdultSecondZero(effect);
	}

	/// <summary>
	/// Applies the player's GetMedal_Up bonus in units of 1/10000, floored: 50 medals with a bonus
	/// of 2000 give floor(50 * 12000 / 10000) = 60.
	/// </summary>
	private int EffectUpMedal()
	{
		if (!EffectUtil.IsEnableSkill(EffectBase.Type.GetMedal_Up))
		{
			return medal;
		}
		var divisor = 10000.0f + RunParameter.instance.skillEffect[EffectBase.Type.GetMedal_Up];
		return Mathf.FloorToInt(medal * divisor / 10000.0f);
	}

	/// <summary>
	/// Same as EffectUpMedal, for the adult medal pot with the adult skill's bonus.
	/// </summary>
	private int EffectUpAdultMedal()
	{
		if (!RunParameter.instance.adultSkillEffect.ContainsKey(EffectBase.Type.GetMedal_Up))
		{
			return adultMedal;
		}
		var divisor = 10000.0f + RunParameter.instance.adultSkillEffect[EffectBase.Type.GetMedal_Up].value;
		return Mathf.FloorToInt(adultMedal * divisor / 10000.0f);
	}

	/// <summary>
	/// Builds an adult's skill icon from its atlas over several frames, waiting for the atlas
	/// texture to load. The atlas gives sprite positions from the top edge while Sprite.Create
	/// expects them from the bottom, so y is flipped: a 64-high sprite at y 10 in a 512-high
	/// texture starts at 438. The image name is zero-padded, so image 7 is "no_07".
	/// </summary>
	private IEnumerator SetAdultIcon(int index, AdultEffect adultEffect)
	{
		var iconRenderer = GameObject.Find( string.Format("AdultIcon{0}", (index + 1))).GetComponent<SpriteRenderer> ();
		yield return null;
		// new GameObject() で AddComponent すると UIAtlas.pixelSize の変更が反映されず、
		// 等倍のサイズで読み込んでしまうため、
		// 本来アトラス PNG をリサイズした状態で保存して扱うところを 
		// pixelSize x アイコンパーツの矩形 x アトラス PNG の解像度 でサイズを決めている。
		// RunScene では等倍で適用すれば良い。
		var prefab = Resources.Load<GameObject>(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", adultEffect.adult_id, adultEffect.IndexAtlas()));
		yield return null;
		var atlas = prefab.GetComponent<UIAtlas>();
		yield return null;
		while (atlas.texture == null)
		{
			yield return null;
		}
		var tex2d = atlas.texture as Texture2D;
		var tex2d_Height = tex2d.height;
		var spriteData = atlas.GetSprite(
			string.Format("no_{0}", adultEffect.IndexImage().ToString().PadLeft(2, '0')));
		yield return null;
		var rect = new Rect(
			(float)spriteData.x,
			(float)(tex2d_Height - spriteData.y - spriteData.height),
			(float)spriteData.width,
			(float)spriteData.height);
		var pivot = Vector2.zero;
		yield return null;
		iconRenderer.sprite = Sprite.Create(tex2d, rect, pivot, 30f); // pixelSize はここで適用します。
	}

	/// <summary>
	/// Sets fire mode, empties the gauge, and schedules the end after the fire duration plus the
	/// fade time. The player gets one second of invincibility for the transition, and FireMode
	/// counts for missions.
	/// </summary>
	protected virtual void RunToFireEnter()
	{
		isFireMode = true;
		firePoint = 0.0f;
		endFireTime = Time.time + RunParameter.instance.fireDuration + cameraController.fade.duration;
		cameraController.fade.FadeIn();
		playerController.StartInvincibleMode(1.0f);
		CountUpObject("FireMode");
	}

	/// <summary>
	/// After the fade-in, every part enters fire mode, enemies are cleared, and FireMode starts.
	/// Until then the player is held at y -4 or above with no vertical speed.
	/// </summary>
	protected virtual void RunToFireUpdate()
	{
		if (cameraController.fade.IsFinishFadeIn())
		{
			groundController.StartFireMode();
			playerController.StartFireMode();
			if (!playerController.IsDead())
			{
				playerController.velocityX = groundController.velocityX;
			}
			for (int i = 0; i < 3; ++i)
			{
				if (supporterController[i])
				{
					supporterController[i].StartFireMode();
				}
			}
			ClearEnemies();
			cameraController.StartFireMode();
			stateMachine.SetState(State.FireMode);
		}
		RunModeUpdate();
		
		if (playerController.transform.position.y < -4)
		{
			Vector3 position = playerController.transform.position;
			position.y = -4;
			playerController.transform.position = position;

			Vector2 velocity = playerController.GetComponent<Rigidbody2D>().velocity;
			velocity.y = 0;
			playerController.GetComponent<Rigidbody2D>().velocity = velocity;
		}
	}

	/// <summary>
	/// Leaving RunToFire switches the background and fades back into the fire scene. It plays the
	/// event music when a UFO event is cached and the fire music otherwise, with one of two voices
	/// chosen by frame parity.
	/// </summary>
	protected virtual void RunToFireExit()
	{
		BackgroundSpriteController.ChangeToFire();
		cameraController.fade.FadeOut();
		if (RefCache.Contains("UFOEvent"))
		{
			AudioPlayer.PlayBGM("Event");
		}
		else
		{
			AudioPlayer.PlayBGM("Fire");
		}
		if (Time.frameCount % 2 == 1)
		{
			AudioUtil.PlaySingleVoice("say_fire_a");
		}
		else
		{
			AudioUtil.PlaySingleVoice("say_fire_b");
		}
	}

	/// <summary>
	/// Computes the final record, medals and experience, caches them for the result dialogs, turns
	/// the mission aggregate into per-type counts, and sends everything through ScoreRegist. The
	/// record is tenfold distance plus score plus the rank bonus, capped at point_cap. Medals come
	/// from the record and experience from those medals; both get the weekday bonus and their caps,
	/// separately from the banked run medals and experience.
	/// </summary>
	protected virtual void SendResultScoreEnter()
	{
		var userLevel = GameData.userData.GetString(Api.Key.Level);
		var userRank = (UserRank)GameData.masterData.GetList("user_rank").Find(s => s["no"] == userLevel);
		float scoreRankBonusRate = userRank == null ? 0.0f : userRank.score_bonus;
		long totalSpinScore = spinScore;
		if (totalSpinScore > GameData.textData.point_cap)
		{
			totalSpinScore = GameData.textData.point_cap;
		}
		float distance = mileage;
		long resultScore = score;
		int scoreRankBonusRate_cast = (int)scoreRankBonusRate;
		// The rank bonus rate is a percent, so a rate of 10 on a base of 6234 gives 623. The int
		// copy of the rate is only cached for display.
		long scoreRankBonus = (long)Mathf.Floor((Mathf.Floor(distance * 10) + resultScore) * scoreRankBonusRate / 100f);
		long resultRecord = Mathf.FloorToInt(distance * 10) + resultScore + scoreRankBonus;
		if(resultRecord > GameData.textData.point_cap)
		{
			resultRecord = GameData.textData.point_cap;
		}

		int totalPriceMedal = CalculationMedal(resultRecord);
		int mainMedal = GameData.weekdayBonus.calcBonus(WeekdayBonus.BonusIdType.Medal, totalPriceMedal);
		int rankMedal = GameData.weekdayBonus.calcBonus(WeekdayBonus.BonusIdType.Medal, resultMedal);

		if (mainMedal > GameData.textData.medal_cap)
		{
			mainMedal = GameData.textData.medal_cap;
		}

		if (rankMedal > GameData.textData.run_medal_cap)
		{
			rankMedal = GameData.textData.run_medal_cap;
		}

		int totalPriceExp = CalculationExp(totalPriceMedal);
		int runExp = exp;
		int mainExp = GameData.weekdayBonus.calcBonus(WeekdayBonus.BonusIdType.Exp, totalPriceExp);
		int rankExp = GameData.weekdayBonus.calcBonus(WeekdayBonus.BonusIdType.Exp, runExp);

		if (mainExp > GameData.textData.exp_cap)
		{
			mainExp = GameData.textData.exp_cap;
		}

		if (rankExp > GameData.textData.run_exp_cap)
		{
			rankExp = GameData.textData.run_exp_cap;
		}

		var form = new Dictionary<string, string>{
			{"onetime_key", onetimeKey.ToString()},
			{"stage_id", groundController.level.ToString()},
			{"character_id", GameData.userData.GetString(Api.Key.EquipCharacterID)},
			{"distance",  Mathf.FloorToInt(mileage * 10).ToString() },
			{"defeat",  CalculationDefeat().ToString() },
			{"mission_kind", availableMissionKind.ToString() },
			{"point",  resultRecord.ToString() },
			{"exp",  mainExp.ToString() },
			{"run_exp",  rankExp.ToString() },
			{"medal",  mainMedal.ToString() },
			{"run_medal",  rankMedal.ToString() },
			{"is_mutate",  mutateMode ? "1" : "0" },
			{"run_mutate",  runMutateMode ? "1" : "0" },
		};

		var uiRoot = RefCache.Get<GameObject>("UI Root");
		RefCache.Set("runResultIntersBG", uiRoot.transform.FindChild("IntersBG").gameObject);
		RefCache.Set("runResultMileage", (object)distance);
		RefCache.Set("runResultScore", (object)resultScore);
		RefCache.Set("runResultRankBonusRate", (object)scoreRankBonusRate_cast);
		RefCache.Set("runResultRankBonus", (object)scoreRankBonus);
		RefCache.Set("runResultMedal", (object)mainMedal);
		RefCache.Set("runResultPlusMedal", (object)rankMedal);
		RefCache.Set("runResultExp", (object)mainExp);
		RefCache.Set("runResultPlusExp", (object)rankExp);
		RefCache.Set("runResultResultRecord", (object)resultRecord);
		RefCache.Set("runResultMaxRecord", (object)"0");//サーバーから取ってくるまでのダミーです

		// Every MissionType starts at zero, so each form field below has a value even when nothing
		// was counted.
		var dictionary = new Dictionary<RunSceneController.MissionType, int>();
		foreach (RunSceneController.MissionType i in Enum.GetValues(typeof(RunSceneController.MissionType)))
		{
			dictionary [i] = 0;
		}
		// Keys of the aggregate are object names. Fixed names count for item and mode types,
		// sweets and enemies are told apart with IsEqualToMissionType, and finer types are matched
		// by substring. NormalEnemy and FlyingEnemy both count as green piment, both cactus kinds
		// as Cactus, and gems Lv1 to Lv3 as Gem.
		foreach (var kv in missionCounter.aggregate)
		{
			switch(kv.Key)
			{
				case "Glide":
					dictionary[RunSceneController.MissionType.Glide] += kv.Value;
					break;
				case "StartDash":
					dictionary[RunSceneController.MissionType.StartDash] += kv.Value;
					break;
				case "LastSpurt":
					dictionary[RunSceneController.MissionType.LastSpurt] += kv.Value;
					break;
				case "ItemDash":
					dictionary[RunSceneController.MissionType.ItemDash] += kv.Value;
					break;
				case "ItemMagnet":
					dictionary[RunSceneController.MissionType.ItemMagnet] += kv.Value;
					break;
				case "ItemLadder":
					dictionary[RunSceneController.MissionType.ItemLadder] += kv.Value;
					break;
				case "ItemGiant":
					dictionary[RunSceneController.MissionType.ItemGiant] += kv.Value;
					break;
				case "Damage":
					dictionary[RunSceneController.MissionType.Damage] += kv.Value;
					break;
				case "FireMode":
					dictionary[RunSceneController.MissionType.FireMode] += kv.Value;
					break;
			}

			if(missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsAll))
			{
				dictionary[RunSceneController.MissionType.SweetsAll] += kv.Value;
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsConfeito))
				{
					dictionary[RunSceneController.MissionType.SweetsConfeito] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsCandy))
				{
					dictionary[RunSceneController.MissionType.SweetsCandy] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsCookie))
				{
					dictionary[RunSceneController.MissionType.SweetsCookie] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsDonut))
				{
					dictionary[RunSceneController.MissionType.SweetsDonut] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsCake))
				{
					dictionary[RunSceneController.MissionType.SweetsCake] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsChocobi))
				{
					dictionary[RunSceneController.MissionType.SweetsChocobi] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsCottonCandy))
				{
					dictionary[RunSceneController.MissionType.SweetsCottonCandy] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.SweetsMacaron))
				{
					dictionary[RunSceneController.MissionType.SweetsMacaron] += kv.Value;
				}

				if (kv.Key.IndexOf("DropSweetsLv1") != -1)
				{
					dictionary[RunSceneController.MissionType.DropSweetsLv1] += kv.Value;
				}

				if (kv.Key.IndexOf("DropSweetsLv2") != -1)
				{
					dictionary[RunSceneController.MissionType.DropSweetsLv2] += kv.Value;
				}

				if (kv.Key.IndexOf("DropSweetsLv3") != -1)
				{
					dictionary[RunSceneController.MissionType.DropSweetsLv3] += kv.Value;
				}
				if (kv.Key.IndexOf("DropSweetsLv4") != -1)
				{
					dictionary[RunSceneController.MissionType.DropSweetsLv4] += kv.Value;
				}
			}
			else if(missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.EnemyAll))
			{
				dictionary[RunSceneController.MissionType.EnemyAll] += kv.Value;
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.EnemyPiment))
				{
					dictionary[RunSceneController.MissionType.EnemyPiment] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.EnemyCarrot))
				{
					dictionary[RunSceneController.MissionType.EnemyCarrot] += kv.Value;
				}
				if (kv.Key.IndexOf("YellowEnemy") != -1)
				{
					dictionary[RunSceneController.MissionType.YellowPiment] += kv.Value;
				}

				if (kv.Key.IndexOf("RedEnemy") != -1)
				{
					dictionary[RunSceneController.MissionType.RedPiment] += kv.Value;
				}
				if (kv.Key.IndexOf("NormalEnemy") != -1)
				{
					dictionary[RunSceneController.MissionType.GreenPiment] += kv.Value;
				}

				if (kv.Key.IndexOf("FlyingEnemy") != -1)
				{
					dictionary[RunSceneController.MissionType.GreenPiment] += kv.Value;
				}

				if (kv.Key.IndexOf("Meteo") != -1)
				{
					dictionary[RunSceneController.MissionType.Meteo] += kv.Value;
				}

				if (kv.Key.IndexOf("TallCactus") != -1)
				{
					dictionary[RunSceneController.MissionType.Cactus] += kv.Value;
				}

				if (kv.Key.IndexOf("NormalCactus") != -1)
				{
					dictionary[RunSceneController.MissionType.Cactus] += kv.Value;
				}

				if (kv.Key.IndexOf("Broccoli") != -1)
				{
					dictionary[RunSceneController.MissionType.Broccoli] += kv.Value;
				}

				if (kv.Key.IndexOf("Eggplant") != -1)
				{
					dictionary[RunSceneController.MissionType.Eggplant] += kv.Value;
				}

				if (kv.Key.IndexOf("Tomato") != -1)
				{
					dictionary[RunSceneController.MissionType.Tomato] += kv.Value;
				}

				if (kv.Key.IndexOf("Pumpkin") != -1)
				{
					dictionary[RunSceneController.MissionType.Pumpkin] += kv.Value;
				}
			}

			else
			{
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.Curry))
				{
					dictionary[RunSceneController.MissionType.Curry] += kv.Value;
				}

				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.Medal))
				{
					dictionary[RunSceneController.MissionType.Medal] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.TripleJump))
				{
					dictionary[RunSceneController.MissionType.TripleJump] += kv.Value;
				}
				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.DoubleJump))
				{
					dictionary[RunSceneController.MissionType.DoubleJump] += kv.Value;
				}

				if (missionCounter.IsEqualToMissionType(kv.Key, RunSceneController.MissionType.Jump))
				{
					dictionary[RunSceneController.MissionType.Jump] += kv.Value;
				}

				if (kv.Key.IndexOf("Needle") != -1)
				{
					dictionary[RunSceneController.MissionType.Needle] += kv.Value;
				}

				if (kv.Key.IndexOf("BlackCloud") != -1)
				{
					dictionary[RunSceneController.MissionType.BlackCloud] += kv.Value;
				}

				if (kv.Key.IndexOf("Heart") != -1)
				{
					dictionary[RunSceneController.MissionType.Heart] += kv.Value;
				}

				if (kv.Key.IndexOf("BuriBuri") != -1)
				{
					dictionary[RunSceneController.MissionType.Buriburi] += kv.Value;
				}
				if (kv.Key.IndexOf("GemLv1") != -1)
				{
					dictionary[RunSceneController.MissionType.Gem] += kv.Value;
				}
				if (kv.Key.IndexOf("GemLv2") != -1)
				{
					dictionary[RunSceneController.MissionType.Gem] += kv.Value;
				}
				if (kv.Key.IndexOf("GemLv3") != -1)
				{
					dictionary[RunSceneController.MissionType.Gem] += kv.Value;
				}
				if (kv.Key.IndexOf("RedPant") != -1)
				{
					dictionary[RunSceneController.MissionType.RedPants] += kv.Value;
				}
				if (kv.Key.IndexOf("Grilled") != -1)
				{
					dictionary[RunSceneController.MissionType.Grilled] += kv.Value;
				}
				if (kv.Key.IndexOf("DogSoldier") != -1)
				{
					dictionary[RunSceneController.MissionType.Soldier] += kv.Value;
				}
			}
		}


		// Event missions send event_mission_ fields with the mission id. Daily missions send
		// series and weekday ids, and the others send the mission period; both send mission_
		// fields. Score and distance are copied from the point and distance fields, and the medal
		// and exp fields add the main and run amounts.
		if(availableMissionKind == (int)MissionController.MissionKind.Event)
		{
			form.Add("mission_id", availableEventMissionId.ToString());
			form.Add("event_mission_score", form["point"]);
			form.Add("event_mission_spin_score", totalSpinScore.ToString());
			form.Add("event_mission_distance", form["distance"]);
			form.Add("event_mission_sweets", dictionary[RunSceneController.MissionType.SweetsAll].ToString());
			form.Add("event_mission_confeito", dictionary[RunSceneController.MissionType.SweetsConfeito].ToString());
			form.Add("event_mission_candy", dictionary[RunSceneController.MissionType.SweetsCandy].ToString());
			form.Add("event_mission_cookie", dictionary[RunSceneController.MissionType.SweetsCookie].ToString());
			form.Add("event_mission_donut", dictionary[RunSceneController.MissionType.SweetsDonut].ToString());
			form.Add("event_mission_cake", dictionary[RunSceneController.MissionType.SweetsCake].ToString());
			form.Add("event_mission_chocobi", dictionary[RunSceneController.MissionType.SweetsChocobi].ToString());
			form.Add("event_mission_normal_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv1].ToString());
			form.Add("event_mission_silver_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv2].ToString());
			form.Add("event_mission_gold_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv3].ToString());
			form.Add("event_mission_rainbow_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv4].ToString());
			form.Add("event_mission_cotton_candy", dictionary[RunSceneController.MissionType.SweetsCottonCandy].ToString());
			form.Add("event_mission_macaron", dictionary[RunSceneController.MissionType.SweetsMacaron].ToString());
			form.Add("event_mission_curry", dictionary[RunSceneController.MissionType.Curry].ToString());
			form.Add("event_mission_vegetables", dictionary[RunSceneController.MissionType.EnemyAll].ToString());
			form.Add("event_mission_piment", dictionary[RunSceneController.MissionType.EnemyPiment].ToString());
			form.Add("event_mission_red_piment", dictionary[RunSceneController.MissionType.RedPiment].ToString());
			form.Add("event_mission_yellow_piment", dictionary[RunSceneController.MissionType.YellowPiment].ToString());
			form.Add("event_mission_green_piment", dictionary[RunSceneController.MissionType.GreenPiment].ToString());
			form.Add("event_mission_carrot", dictionary[RunSceneController.MissionType.EnemyCarrot].ToString());
			form.Add("event_mission_black_cloud", dictionary[RunSceneController.MissionType.BlackCloud].ToString());
			form.Add("event_mission_onion", dictionary[RunSceneController.MissionType.Meteo].ToString());
			form.Add("event_mission_gas", dictionary[RunSceneController.MissionType.Needle].ToString());
			form.Add("event_mission_jump", dictionary[RunSceneController.MissionType.Jump].ToString());
			form.Add("event_mission_double_jump", dictionary[RunSceneController.MissionType.DoubleJump].ToString());
			form.Add("event_mission_triple_jump", dictionary[RunSceneController.MissionType.TripleJump].ToString());
			form.Add("event_mission_glide", dictionary[RunSceneController.MissionType.Glide].ToString());
			form.Add("event_mission_start_dash", dictionary[RunSceneController.MissionType.StartDash].ToString());
			form.Add("event_mission_last_spurt", dictionary[RunSceneController.MissionType.LastSpurt].ToString());
			form.Add("event_mission_medal", (mainMedal + rankMedal).ToString());
			form.Add("event_mission_exp", (mainExp + rankExp).ToString());
			form.Add("event_mission_get_medal_item", dictionary[RunSceneController.MissionType.Medal].ToString());
			form.Add("event_mission_fire_mode", dictionary[RunSceneController.MissionType.FireMode].ToString());
			form.Add("event_mission_get_crayon_rocket", dictionary[RunSceneController.MissionType.ItemDash].ToString());
			form.Add("event_mission_get_ladder", dictionary[RunSceneController.MissionType.ItemLadder].ToString());
			form.Add("event_mission_get_magnet", dictionary[RunSceneController.MissionType.ItemMagnet].ToString());
			form.Add("event_mission_consume_barrier", dictionary[RunSceneController.MissionType.Damage].ToString());
			form.Add("event_mission_get_milk", dictionary[RunSceneController.MissionType.ItemGiant].ToString());
			form.Add("event_mission_get_treasure", dictionary[RunSceneController.MissionType.Gem].ToString());
			form.Add("event_mission_get_heart", dictionary[RunSceneController.MissionType.Heart].ToString());
			form.Add("event_mission_get_buriburi", dictionary[RunSceneController.MissionType.Buriburi].ToString());
			form.Add("event_mission_get_hero_pants", dictionary[RunSceneController.MissionType.RedPants].ToString());
			form.Add("event_mission_cactus", dictionary[RunSceneController.MissionType.Cactus].ToString());
			form.Add("event_mission_grilled", dictionary[RunSceneController.MissionType.Grilled].ToString());
			form.Add("event_mission_broccoli", dictionary[RunSceneController.MissionType.Broccoli].ToString());
			form.Add("event_mission_eggplant", dictionary[RunSceneController.MissionType.Eggplant].ToString());
			form.Add("event_mission_tomato", dictionary[RunSceneController.MissionType.Tomato].ToString());
			form.Add("event_mission_pumpkin", dictionary[RunSceneController.MissionType.Pumpkin].ToString());
			form.Add("event_mission_soldier", dictionary[RunSceneController.MissionType.Soldier].ToString());
		}
		else
		{
			if(availableMissionKind == (int)MissionController.MissionKind.Daily)
			{
				form.Add("mission_rank", missionCounter.rank.ToString());
				form.Add("mission_series_id", availableDailyMissionSeriesId.ToString());
				form.Add("mission_weekday_id", availableDailyMissionWeekDayId.ToString());
			}
			else
			{
				form.Add("mission_rank", missionCounter.rank.ToString());
				form.Add("mission_start_at", missionCounter.startAt.ToString());
				form.Add("mission_end_at", missionCounter.endAt.ToString());
			}
			form.Add("mission_score", form["point"]);
			form.Add("mission_distance", form["distance"]);
			form.Add("mission_sweets_all", dictionary[RunSceneController.MissionType.SweetsAll].ToString());
			form.Add("mission_sweets_confeito", dictionary[RunSceneController.MissionType.SweetsConfeito].ToString());
			form.Add("mission_sweets_candy", dictionary[RunSceneController.MissionType.SweetsCandy].ToString());
			form.Add("mission_sweets_cookie", dictionary[RunSceneController.MissionType.SweetsCookie].ToString());
			form.Add("mission_sweets_donut", dictionary[RunSceneController.MissionType.SweetsDonut].ToString());
			form.Add("mission_sweets_cake", dictionary[RunSceneController.MissionType.SweetsCake].ToString());
			form.Add("mission_sweets_chocobi", dictionary[RunSceneController.MissionType.SweetsChocobi].ToString());
			form.Add("mission_enemy_all", dictionary[RunSceneController.MissionType.EnemyAll].ToString());
			form.Add("mission_enemy_piment", dictionary[RunSceneController.MissionType.EnemyPiment].ToString());
			form.Add("mission_enemy_carrot", dictionary[RunSceneController.MissionType.EnemyCarrot].ToString());
			form.Add("mission_double_jump", dictionary[RunSceneController.MissionType.DoubleJump].ToString());
			form.Add("mission_jump", dictionary[RunSceneController.MissionType.Jump].ToString());
			form.Add("mission_cotton_candy", dictionary[RunSceneController.MissionType.SweetsCottonCandy].ToString());
			form.Add("mission_macaron", dictionary[RunSceneController.MissionType.SweetsMacaron].ToString());
			form.Add("mission_curry", dictionary[RunSceneController.MissionType.Curry].ToString());
			form.Add("mission_red_piment", dictionary[RunSceneController.MissionType.RedPiment].ToString());
			form.Add("mission_yellow_piment", dictionary[RunSceneController.MissionType.YellowPiment].ToString());
			form.Add("mission_medal_price", (mainMedal + rankMedal).ToString());
			form.Add("mission_exp", (mainExp + rankExp).ToString());
			form.Add("mission_black_cloud", dictionary[RunSceneController.MissionType.BlackCloud].ToString());
			form.Add("mission_onion", dictionary[RunSceneController.MissionType.Meteo].ToString());
			form.Add("mission_gas", dictionary[RunSceneController.MissionType.Needle].ToString());
			form.Add("mission_glide", dictionary[RunSceneController.MissionType.Glide].ToString());
			form.Add("mission_triple_jump", dictionary[RunSceneController.MissionType.TripleJump].ToString());
			form.Add("mission_spin_score", totalSpinScore.ToString());
			form.Add("mission_fire_mode", dictionary[RunSceneController.MissionType.FireMode].ToString());
			form.Add("mission_get_crayon_rocket", dictionary[RunSceneController.MissionType.ItemDash].ToString());
			form.Add("mission_get_ladder", dictionary[RunSceneController.MissionType.ItemLadder].ToString());
			form.Add("mission_get_magnet", dictionary[RunSceneController.MissionType.ItemMagnet].ToString());
			form.Add("mission_get_treasure", dictionary[RunSceneController.MissionType.Gem].ToString());
			form.Add("mission_get_heart", dictionary[RunSceneController.MissionType.Heart].ToString());
			form.Add("mission_get_buriburi", dictionary[RunSceneController.MissionType.Buriburi].ToString());
			form.Add("mission_get_hero_pants", dictionary[RunSceneController.MissionType.RedPants].ToString());
			form.Add("mission_normal_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv1].ToString());
			form.Add("mission_silver_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv2].ToString());
			form.Add("mission_gold_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv3].ToString());
			form.Add("mission_rainbow_chocobi", dictionary[RunSceneController.MissionType.DropSweetsLv4].ToString());
			form.Add("mission_start_dash", dictionary[RunSceneController.MissionType.StartDash].ToString());
			form.Add("mission_last_spurt", dictionary[RunSceneController.MissionType.LastSpurt].ToString());
			form.Add("mission_green_piment", dictionary[RunSceneController.MissionType.GreenPiment].ToString());
			form.Add("mission_medal", dictionary[RunSceneController.MissionType.Medal].ToString());
			form.Add("mission_consume_barrier", dictionary[RunSceneController.MissionType.Damage].ToString());
			form.Add("mission_get_milk", dictionary[RunSceneController.MissionType.ItemGiant].ToString());
			form.Add("mission_cactus", dictionary[RunSceneController.MissionType.Cactus].ToString());
			form.Add("mission_grilled", dictionary[RunSceneController.MissionType.Grilled].ToString());
			form.Add("mission_broccoli", dictionary[RunSceneController.MissionType.Broccoli].ToString());
			form.Add("mission_eggplant", dictionary[RunSceneController.MissionType.Eggplant].ToString());
			form.Add("mission_tomato", dictionary[RunSceneController.MissionType.Tomato].ToString());
			form.Add("mission_pumpkin", dictionary[RunSceneController.MissionType.Pumpkin].ToString());
			form.Add("mission_soldier", dictionary[RunSceneController.MissionType.Soldier].ToString());
		}

		StartCoroutine(ScoreRegist(form));
	}

	/// <summary>
	/// Medals grow with the base-6 logarithm of the record, 45 per step, rounded up. Record 0 gives
	/// 0, 20000 gives ceil(log6(3) * 45) = 28, and 50000 gives log6(6) * 45 = 45.
	/// </summary>
	int CalculationMedal(long resultRecord)
	{
		return (int)System.Math.Ceiling(System.Math.Log((resultRecord + 10000d) / 10000d, 6) * 45d);
	}

	/// <summary>
	/// Experience is medals divided by 0.65, rounded: 28 medals give 43 and 45 give 69.
	/// </summary>
	int CalculationExp(int medal)
	{
		return Mathf.RoundToInt(medal / 0.65f);
	}

	/// <summary>
	/// Resets the run totals through their setters and sets the display caches to -1, so the first
	/// UI update redraws.
	/// </summary>
	protected virtual void StartLoadingViewEnter()
	{
		displayMileage = -1;
		displayScore = -1;
		score = 0;
		spinScore = 0;
		firePoint = 0;
		resultMedal = 0;
		medal = 0;
		adultMedal = 0;
		exp = 0;
		isFireMode = false;
		initialized = false;
	}

	/// <summary>
	/// Caches the UI Root, the loading UI and the Loading component, starts fetching tips once, and
	/// waits until that connection finishes before the run-start request.
	/// </summary>
	protected virtual void StartLoadingViewUpdate()
	{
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
		if (!loading.connectionStarted)
		{
			loading.StartGetTips();
		}
		if (loading.connectionFinished)
		{
			stateMachine.SetState(State.UpdateUserInfo);
		}
	}

	protected virtual void StartLoadingViewExit()
	{
		progressRatio = 1;
	}

	/// <summary>
	/// Shows the queued result dialogs and sets the callback that, after the last one closes,
	/// clears unused pooled objects and starts the interstitial ads. It also restores the time
	/// scale, makes the back key press the result button, plays the new-record or normal jingle,
	/// and shows the board.
	/// </summary>
	protected virtual void StartResultViewEnter()
	{
		RunDialogController.SetOnClosedLastDialog(() => {
			PoolContainer.DestroyUnusedObjects();
			RunResultIntersAd();
		});

		RunDialogController.ShowDialog();

		Time.timeScale = 1.0f;
		isGameOver = true;
		AudioPlayer.StopBGM();
		if(bool.Parse(RefCache.Get<object>("runResultIsScoreUpdate").ToString()))
		{
			AudioPlayer.PlayOneShotBGM("Jingle_NewRecord");
			AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.ResultHiScore);
		}
		else
		{
			AudioPlayer.PlayOneShotBGM("Jingle_Result");
			AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.ResultNormalScore);
		}

		Transform boardObject = RefCache.Get<GameObject>("RunUICameraObject").transform.Find("Board");
		FadeController boardFade = boardObject.GetComponent<FadeController>();
		boardFade.ForceFadeInQuick();

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();

		// 猿プレイの場合、渋滞解消と占いの為にメニューに戻ります
		if(GameData.userData.additionalStore.ContainsKey("monkey_play") && (bool)GameData.userData.additionalStore["monkey_play"])
		{
			SceneLoader.LoadLevel("Menu");
		}
	}

	/// <summary>
	/// UserUpdate chooses the next state itself; the update only keeps the bar moving.
	/// </summary>
	protected virtual void UpdateUserInfoEnter()
	{
		StartCoroutine("UserUpdate");
	}

	protected virtual void UpdateUserInfoUpdate()
	{
		ProgressBarUpdate();
	}

	/// <summary>
	/// Each loading phase's exit sets the bar target for the next: 1 after the loading view, 2
	/// after user info, 5 after references and 6 after settings.
	/// </summary>
	protected virtual void UpdateUserInfoExit()
	{
		progressRatio = 2;
	}

	/// <summary>
	/// Downloads the versioned audio bundles from the audio list into the disk cache one at a time.
	/// Each request sets isWorking, and the success or failure callback clears it so the loop moves
	/// on to the next bundle. Unversioned entries are skipped, and a frame is yielded between
	/// entries and between sheets.
	/// </summary>
	private IEnumerator AssetBundleDiskCache()
	{
		var audioList = Resources.Load<AudioList>("AudioXLS/AudioList");
		yield return null;
		
		var isWorking = false;
		foreach (var sheet in audioList.sheets)
		{
			foreach (var param in sheet.list)
			{
				// バージョンのあるバンドルのみ、ダウンロード
				if (param.version > 0)
				{
					// 前の処理が終わるまで待機
					void OnDownloadSucceed(bool fromCache)
					{
						isWorking = false;
					};
					
					void OnFailed(string errorMessage)
					{
						isWorking = false;
					}
					
					isWorking = true;
					Util.AssetBundleDiskCacheOnly(
						GetAssetBundleFromAudioList(param),
						new AssetLoader.DownloadSucceed(OnDownloadSucceed),
						new AssetLoader.Failed(OnFailed));
					while (isWorking)
					{
						yield return null;
					}
				}
				yield return null;
			}
			yield return null;
		}
		yield break;
	}
	
	/// <summary>
	/// Describes a bundle by the list entry's path, version and Android checksum.
	/// </summary>
	private AssetBundleVersion GetAssetBundleFromAudioList(AudioList.Param param)
	{
		AssetBundleVersion version =
			new AssetBundleVersion(param.path, param.version, param.checksum_android);
		return version;
	}
}
