/// <summary>
/// Holds the parameter set for one run as a single lazily created shared instance: base durations,
/// resistance and magnet flags, per-enemy drop and score tables, and merged skill-effect values.
/// Initialize seeds base values, then ApplyRunParameter, or ApplyResurrectionParameter for a
/// resurrection run, reads the master "run_setting" records and any overwrite list, pushes stage
/// values into the GroundController, and folds the adult, supporter and cosplay effects from
/// effectparams into skillEffect and adultSkillEffect. In the normal path the adult pass must run
/// first, because it picks the skill-up effect and snapshots the pre-boost adult values that
/// CheckSkillEffectUp reads while supporter, cosplay and adult values are merged.
/// AsApplyingAsPossible then derives flags, drop tables and durations, partly by querying
/// EffectUtil. The SetAdult methods later remove or recompute adult contributions mid-run, and
/// Clear or RefreshParameter reset the state between runs.
/// </summary>
public class RunParameter
{
	/// <summary>
	/// Scaled so SpinRate records are divided by 10000 (2500 becomes 0.25). AsApplyingAsPossible
	/// raises it by ScoreUp_Spin, and SetAdultScoreUpSpinOff can lower it again.
	/// </summary>
	public float spinningScoreRate { get; private set; }
	/// <summary>
	/// Initialize sets this to zero, so only Skill_Gliding in AsApplyingAsPossible or
	/// SetGlideDurationTime give it a value.
	/// </summary>
	public float glideDuration { get; private set; }
	/// <summary>
	/// No run_setting record writes this; it comes only from the Initialize defaults plus any
	/// TimePlus_Fire bonus.
	/// </summary>
	public float fireDuration { get; private set; }
	public float dashDuration { get; private set; }
	public float ladderDuration { get; private set; }
	public float magnetDuration { get; private set; }
	public float giantDuration { get; private set; }
	public float shadowDuration { get; private set; }
	/// <summary>
	/// Comes only from the Initialize defaults; nothing else in this class changes it except the
	/// resets to zero.
	/// </summary>
	public int barrierHP { get; private set; }
	public bool tripleJump { get; private set; }
	/// <summary>
	/// Set true by AsApplyingAsPossible when FallObject_Heart is present in skillEffect or
	/// adultSkillEffect; the BuriBuri flag below follows the same rule for FallObject_BuriBuri.
	/// </summary>
	public bool needHeartFactory { get; private set; }
	public bool needBuriBuriFactory { get; private set; }
	/// <summary>
	/// The Resist and magnet flags are only ever switched on during an apply. Initialize does not
	/// reset them, so they stay set until Clear or RefreshParameter runs.
	/// </summary>
	public bool ResistOnion { get; private set; }
	public bool ResistPimento { get; private set; }
	public bool ResistBlackCloud { get; private set; }
	public bool ResistGas { get; private set; }
	public bool ResistCactus { get; private set; }
	public bool ResistCarrot { get; private set; }
	public bool ResistBroccoli { get; private set; }
	public bool ResistTomato { get; private set; }
	public bool ResistEggplant { get; private set; }
	public bool ResistPumpkin { get; private set; }
	public bool ResistSoldier { get; private set; }
	public bool Donuts_Magnet { get; private set; }
	public bool Cakes_Magnet { get; private set; }
	public bool Cookies_Magnet { get; private set; }
	public bool Chocobi_Magnet { get; private set; }
	public bool Last_Spurt { get; private set; }
	public bool Confetties_Magnet { get; private set; }
	public bool Candys_Magnet { get; private set; }
	public bool CottonCandy_Magnet { get; private set; }
	public bool Macaron_Magnet { get; private set; }
	public bool Curry_Magnet { get; private set; }
	public bool Medal_Magnet { get; private set; }
	public bool ResistRedPimento { get; private set; }
	public bool ResistYellowPimento { get; private set; }
	public bool ResistGreenPimento { get; private set; }
	/// <summary>
	/// Keyed by enemy id. DropRate records write it, and any DropObject skill overwrites every
	/// enemy's entry with the skill value.
	/// </summary>
	public System.Collections.Generic.Dictionary<RunSetting.Enemy, float> dropRate { get; private set; }
	/// <summary>
	/// Per enemy, a table of drop type to weight, filled from ItemWait records as param1 enemy,
	/// param2 drop type and param3 weight. AsApplyingAsPossible guarantees a table for every enemy
	/// value and forces the gem, RedPant and Grilled weights.
	/// </summary>
	public System.Collections.Generic.Dictionary<RunSetting.Enemy, System.Collections.Generic.Dictionary<RunSetting.DropSweets, int>> itemWeight { get; private set; }
	/// <summary>
	/// For each enemy the last AddScore record applied wins, so overwrite records beat master
	/// records. addFirePoint follows the same rule.
	/// </summary>
	public System.Collections.Generic.Dictionary<RunSetting.Enemy, int> addScore { get; private set; }
	public System.Collections.Generic.Dictionary<RunSetting.Enemy, int> addFirePoint { get; private set; }
	/// <summary>
	/// Keyed by the integer event id taken from param1 of AddEventPoint records.
	/// </summary>
	public System.Collections.Generic.Dictionary<int, int> addEventPoint { get; private set; }

	/// <summary>
	/// Seeded by Initialize. A FirePointNorma record replaces it with param1 truncated to an
	/// integer, so 12.7 becomes 12.
	/// </summary>
	public float firePointNorma { get; private set; }
	/// <summary>
	/// Initialize sets medalAdjust to 150 and expAdjust to 1000. MedalAdjust and ExpAdjust records
	/// replace those values outright, while Clear and RefreshParameter set both to zero.
	/// </summary>
	public float medalAdjust { get; private set; }
	public float expAdjust { get; private set; }

	/// <summary>
	/// Both start at zero. In this class only Starting_Grilled adds to grilledFactoryLifeTime;
	/// chocobiFactoryLifeTime is only reset here.
	/// </summary>
	public float chocobiFactoryLifeTime;
	public float grilledFactoryLifeTime;

	/// <summary>
	/// These rates use 10000 as a factor of one, because FallObject values get multiplied by rate /
	/// 10000. Supporter CosHeartScoreUp values add to heartScoreUpRate: supporter 5000 gives 15000,
	/// so a FallObject_Heart of 200 becomes 300.
	/// </summary>
	private float heartScoreUpRate = 10000f;
	private float buriburiScoreUpRate = 10000f;
	/// <summary>
	/// The adult rates grow only from adult CosHeartScoreUp and CosBuriBuriScoreUp values. The
	/// cosplay pass uses the larger of the supporter and adult rate, not their sum.
	/// </summary>
	private float adultHeartScoreUpRate = 10000f;
	private float adultBuriburiScoreUpRate = 10000f;

	/// <summary>
	/// Raw "param" values of the cosplay effects, stored before any scaling or boost so the
	/// SetAdult methods can rebuild skillEffect from them later.
	/// </summary>
	public System.Collections.Generic.Dictionary<EffectBase.Type, float> cosplaySkillEffect { get; private set; }
	/// <summary>
	/// Raw "param" values of the supporter effects, used the same way as the cosplay values above.
	/// </summary>
	public System.Collections.Generic.Dictionary<EffectBase.Type, float> supporterSkillEffect { get; private set; }
	/// <summary>
	/// Copy of adultSkillEffect taken before boosting. CheckSkillEffectUp reads the skill-up
	/// strength from it, and the adult pass boosts from it, so an already boosted value is never
	/// boosted again.
	/// </summary>
	public System.Collections.Generic.Dictionary<EffectBase.Type, AdultSkillPair> beforeAdultSkillEffect { get; private set; }
	/// <summary>
	/// Merged supporter and cosplay (or mutate) values. The Defeat, Distance, DoubleJump and
	/// TripleJump kinds keep the smallest value contributed, while every other kind is summed.
	/// </summary>
	public System.Collections.Generic.Dictionary<EffectBase.Type, float> skillEffect { get; private set; }
	/// <summary>
	/// Adult effects keyed by type; after ApplySkillEffectParams their value fields hold the
	/// boosted numbers.
	/// </summary>
	public System.Collections.Generic.Dictionary<EffectBase.Type, AdultSkillPair> adultSkillEffect { get; private set; }

	/// <summary>
	/// The eleven effect types that act as a skill-up when found among the adult effects. The flags
	/// choose which sources (cosplay, supporter, adult) the skill-up boosts, and every entry here
	/// has kind 1, so CheckSkillEffectUp takes its score-up branch for all of them.
	/// </summary>
	System.Collections.Generic.Dictionary<EffectBase.Type, SkillUpDetail> skillUpFlgDicDetail = new System.Collections.Generic.Dictionary<EffectBase.Type, SkillUpDetail>{
		{EffectBase.Type.OtomoScoreUpPlus_x1_2, 	new SkillUpDetail { cosplayFlg = false, supporterFlg = true, adultFlg = false, kind = 1 }},
		{EffectBase.Type.OtomoScoreUpPlus_x1_5, 	new SkillUpDetail { cosplayFlg = false, supporterFlg = true, adultFlg = false, kind = 1 }},
		{EffectBase.Type.OtomoScoreUPPlus_Heroine, 	new SkillUpDetail { cosplayFlg = false, supporterFlg = true, adultFlg = false, kind = 1 }},
		{EffectBase.Type.OtomoScoreUpPlus_Boy, 		new SkillUpDetail { cosplayFlg = false, supporterFlg = true, adultFlg = false, kind = 1 }},
		{EffectBase.Type.OtomoScoreUpPlus_Girl, 	new SkillUpDetail { cosplayFlg = false, supporterFlg = true, adultFlg = false, kind = 1 }},
		{EffectBase.Type.CosScoreUpPlus_Hiro, 		new SkillUpDetail { cosplayFlg = true,  supporterFlg = false, adultFlg = false, kind = 1 }},
		{EffectBase.Type.CosScoreUpPlus_Sports, 	new SkillUpDetail { cosplayFlg = true,  supporterFlg = false, adultFlg = false, kind = 1 }},
		{EffectBase.Type.CosScoreUpPlus_Musician, 	new SkillUpDetail { cosplayFlg = true,  supporterFlg = false, adultFlg = false, kind = 1 }},
		{EffectBase.Type.AllScoreUpPlus_TuenFuku, 	new SkillUpDetail { cosplayFlg = true,  supporterFlg = true,  adultFlg = true,  kind = 1 }},
		{EffectBase.Type.AllScoreUpPlus_Kasukabe, 	new SkillUpDetail { cosplayFlg = true,  supporterFlg = true,  adultFlg = true,  kind = 1 }},
		{EffectBase.Type.AllScoreUpPlus_ShinMen, 	new SkillUpDetail { cosplayFlg = true,  supporterFlg = true,  adultFlg = true,  kind = 1 }}
	};

	/// <summary>
	/// Set from the equipped card in ApplyRunParameter and from the mutate card in
	/// ApplyResurrectionParameter.
	/// </summary>
	private string cosplayID { get; set; }
	private string cosplayLv { get; set; }
	/// <summary>
	/// Assigned from outside. Clear sets it to null, but RefreshParameter leaves it as it is.
	/// </summary>
	public SupporterLevel supporterLv { get; set; }

	/// <summary>
	/// Must be assigned before either apply method runs, because the effect passes read its members
	/// without checking effectparams itself. A null effect list just skips that pass.
	/// </summary>
	public EffectParams effectparams { get; set; }

	/// <summary>
	/// A five-slot array allocated once in the constructor; neither reset method touches it.
	/// </summary>
	public UnityEngine.Sprite[] groundSprites { get; set; }

	/// <summary>
	/// Area numbers switched on by AreaEnabled records. Initialize clears both sets, so their
	/// contents reflect only the records applied since then.
	/// </summary>
	public System.Collections.Generic.HashSet<int> areaList { get; private set; }
	public System.Collections.Generic.HashSet<int> fireAreaList { get; private set; }

	/// <summary>
	/// Lock object and backing field for the singleton; volatile makes the unlocked null check see
	/// an instance another thread published.
	/// </summary>
	private static object syncRoot__ = new object();
	private static volatile RunParameter instance__;
	public static RunParameter instance {
		get{
			// Fast path: once created, the instance is returned without taking the lock.
			if(instance__ != null){
				return instance__;
			}

			object obj = syncRoot__;
			// Monitor.Enter/Exit in try/finally is the same as a lock block, so the lock is
			// released even if the constructor throws.
			System.Threading.Monitor.Enter(obj);
			
			try {
				// Second null check under the lock, so two threads that both missed the fast path
				// cannot build two instances.
				return instance__ ?? (instance__ = new RunParameter());
			}
			finally {
				System.Threading.Monitor.Exit(obj);
			}
		}
	}

	//アドベンチャーの初期化パラメータ
	public struct InitizalizeParameters
	{
		/// <summary>
		/// Base values that Initialize copies in. SpinRate and the DefaultTime records can later
		/// replace the spin rate and most durations, and FirePointNorma replaces the fire-point
		/// value. fireDuration and barrierHP come only from here.
		/// </summary>
		public float spinningScoreRate;
		public float fireDuration;
		public float firePointNorma;
		public float dashDuration;
		public float ladderDuration;
		public float magnetDuration;
		public float giantDuration;
		public float shadowDuration;
		public int barrierHP;
	}

	/// <summary>
	/// Private, so only instance creates the object. Each collection is allocated once, and the
	/// resets call Clear instead of replacing it; only beforeAdultSkillEffect gets a new
	/// dictionary, in ApplyAdultEffectParams. Overwrite state starts at (0, 0), so
	/// NeedOverwriteRunSettings(0, 0) returns false.
	/// </summary>
	private RunParameter()
	{
		dropRate          = new System.Collections.Generic.Dictionary<RunSetting.Enemy, float>();
		itemWeight        = new System.Collections.Generic.Dictionary<RunSetting.Enemy, System.Collections.Generic.Dictionary<RunSetting.DropSweets, int>>();
		addScore          = new System.Collections.Generic.Dictionary<RunSetting.Enemy, int>();
		addFirePoint      = new System.Collections.Generic.Dictionary<RunSetting.Enemy, int>();
		addEventPoint     = new System.Collections.Generic.Dictionary<int, int>();
		cosplaySkillEffect= new System.Collections.Generic.Dictionary<EffectBase.Type, float>();
		supporterSkillEffect = new System.Collections.Generic.Dictionary<EffectBase.Type, float>();
		beforeAdultSkillEffect = new System.Collections.Generic.Dictionary<EffectBase.Type, AdultSkillPair>();
		skillEffect       = new System.Collections.Generic.Dictionary<EffectBase.Type, float>();
		adultSkillEffect  = new System.Collections.Generic.Dictionary<EffectBase.Type, AdultSkillPair>();
		groundSprites     = new UnityEngine.Sprite[5];
		areaList          = new System.Collections.Generic.HashSet<int>();
		fireAreaList      = new System.Collections.Generic.HashSet<int>();

		overwriteSetting      = null;
		overwriteSettingType  = 0;
		overwriteSettingVersion  = 0;
	}

	/// <summary>
	/// Resets the base scalars and the area sets only. Drop tables, skill dictionaries, resistance
	/// and magnet flags and the score-up rates stay as they are, so a fresh run needs Clear or
	/// RefreshParameter as well.
	/// </summary>
	public void Initialize(InitizalizeParameters defaults)
	{
		spinningScoreRate  = defaults.spinningScoreRate;
		fireDuration       = defaults.fireDuration;
		dashDuration       = defaults.dashDuration;
		ladderDuration     = defaults.ladderDuration;
		magnetDuration     = defaults.magnetDuration;
		giantDuration      = defaults.giantDuration;
		shadowDuration     = defaults.shadowDuration;
		barrierHP          = defaults.barrierHP;
		firePointNorma     = defaults.firePointNorma;

		glideDuration      = 0.0f;
		tripleJump         = false;
		needHeartFactory   = false;			
		needBuriBuriFactory= false;

		medalAdjust        = 150.0f;
		expAdjust          = 1000.0f;

		// Clearing here means AreaEnabled records applied afterwards define the enabled areas from
		// scratch.
		areaList.Clear();
		fireAreaList.Clear();
	}

	System.Collections.Generic.List<RunSetting> overwriteSetting { get; set; }
	private int overwriteSettingType { get; set; }
	private int overwriteSettingVersion { get; set; }

	/// <summary>
	/// True when either the type or the version differs from the stored pair: stored (2, 5) and
	/// asked (2, 6) returns true, and asked (2, 5) returns false.
	/// </summary>
	public bool NeedOverwriteRunSettings(int settingType, int settingVersion)
	{
		return settingType != overwriteSettingType || settingVersion != overwriteSettingVersion;
	}

	/// <summary>
	/// Stores the new type and version, then rebuilds the overwrite list from scratch, so records
	/// from an earlier overwrite are dropped rather than merged.
	/// </summary>
	public void OverwriteRunSettings(int settingType, int settingVersion, System.Collections.Generic.List<object> records)
	{
		overwriteSettingType    = settingType;
		overwriteSettingVersion = settingVersion;
		overwriteSetting        = new System.Collections.Generic.List<RunSetting>();
		var overwriteSettingDictionaryObject = Util.ConvertListObjectToDictionary(records);
		foreach(System.Collections.Generic.Dictionary<string,object> item in overwriteSettingDictionaryObject){
			overwriteSetting.Add((RunSetting)Util.ConvertDictionaryObjectToString(item));
		}
	}

	/// <summary>
	/// Back to the (0, 0) state. ApplyRunSetting then uses master records only, and
	/// NeedOverwriteRunSettings returns true for any nonzero type or version.
	/// </summary>
	public void ClearOverwriteRunSettings()
	{
		overwriteSettingType    = 0;
		overwriteSettingVersion = 0;
		overwriteSetting        = null;
	}

	/// <summary>
	/// The order matters. The adult pass chooses the skill-up effect and takes the snapshot; the
	/// supporter and cosplay passes only copy raw values; ApplySkillEffectParams merges and boosts
	/// them; AsApplyingAsPossible derives flags from the result. The adult pass adds to
	/// adultSkillEffect with Add, which throws on a key left over from an earlier apply, so a reset
	/// must come between calls.
	/// </summary>
	public void ApplyRunParameter()
	{
		cosplayID = GameData.userData.GetString(Api.Key.EquipCardID);
		cosplayLv = GameData.userData.GetString(Api.Key.EquipCardLevel);
		ApplyRunSetting();
		ApplyAdultEffectParams();
		ApplySupporterEffectParams();
		ApplyCosplayEffectParams();
		ApplySkillEffectParams();
		AsApplyingAsPossible ();
	}
	/// <summary>
	/// Resurrectionの実行パラメータを適用する
	/// </summary>
	public void ApplyResurrectionParameter()
	{
		// The mutate card replaces the equipped card. Supporter and mutate effects are merged
		// straight into skillEffect without the adult pass or any skill-up boost, and
		// supporterSkillEffect is not filled.
		cosplayID = GameData.userData.GetString(Api.Key.MutateCardID);
		cosplayLv = GameData.userData.GetString(Api.Key.MutateCardLevel);
		// Resurrection mode skips the group-weight records, while the speed, norma, drop and
		// duration records are applied again.
		ApplyRunSetting(true);
		ApplyMutateSupporterEffectParams();
		ApplyMutateEffectParams();
		// Removed after both merges, so skillEffect ends without Starting_Rocket whichever source
		// supplied it; adultSkillEffect is not touched.
		skillEffect.Remove(EffectBase.Type.Starting_Rocket);
		AsApplyingAsPossible ();
	}
	/**
	 *	@brief	Adventureの外部変数を適用
	 */
	private void ApplyRunSetting(bool resurrection = false)
	{
		// Master records go first and overwrite records after. Almost every handler assigns rather
		// than adds, so for the same target the overwrite value wins.
		var records = GameData.masterData.GetList("run_setting");
		foreach(RunSetting record in records){
			ApplyRunSettingRecord(record,resurrection);
		}
		if(overwriteSetting == null){
			return;
		}
		foreach(RunSetting record in overwriteSetting){
			ApplyRunSettingRecord(record,resurrection);
		}
	}

	/**
	 *	@brief	Adventureの外部変数を適用
	 */
	private void ApplyRunSettingRecord(RunSetting record,bool resurrection=false)
	{
		// Setting ids without a case fall through the switch and are ignored.
		switch (record.setting_id)
		{
		case RunSetting.SettingType.GroupWait:
			// Skipped when resurrecting, so the group weights set for the first run stay in force.
			if(resurrection){
				break;
			}
			RefCache.Get<GroundController>("GroundController").SetGroupWeight((int)record.param1, (int)record.param2, (int)record.param3);
			break;
		case RunSetting.SettingType.FireGroupWait:
			if(resurrection){
				break;
			}
			RefCache.Get<GroundController>("GroundController").SetFireGroupWeight((int)record.param1, (int)record.param2, (int)record.param3);
			break;
		case RunSetting.SettingType.StageSpeed:
			// param1 is a one-based group number, so a record with param1 3 writes element 2;
			// param2 is the speed.
			RefCache.Get<GroundController>("GroundController").mainGroupSettings[(int)record.param1 - 1].baseVelocityX = record.param2;
			break;
		case RunSetting.SettingType.FireStageSpeed:
			RefCache.Get<GroundController>("GroundController").fireGroupSettings[(int)record.param1 - 1].baseVelocityX = record.param2;
			break;
		case RunSetting.SettingType.StageScoreNorma:
			// The score and sweets normas are truncated to int; the mileage norma below keeps
			// param2 as a float.
			RefCache.Get<GroundController>("GroundController").mainGroupSettings[(int)record.param1 - 1].needScore = (int)record.param2;
			break;
		case RunSetting.SettingType.StageSweetsNorma:
			RefCache.Get<GroundController>("GroundController").mainGroupSettings[(int)record.param1 - 1].needSweetsCount = (int)record.param2;
			break;
		case RunSetting.SettingType.StageMileageNorma:
			RefCache.Get<GroundController>("GroundController").mainGroupSettings[(int)record.param1 - 1].needMileage = record.param2;
			break;
		case RunSetting.SettingType.DropRate:
			// The last DropRate record for an enemy wins, and a DropObject skill can still
			// overwrite it for every enemy.
			dropRate[(RunSetting.Enemy)record.param1] = record.param2;
			break;
		case RunSetting.SettingType.ItemWait:
			RunSetting.Enemy baseEnemyId  = (RunSetting.Enemy)record.param1;
			RunSetting.DropSweets dropSweetsId = (RunSetting.DropSweets)record.param2;
			// Creates the per-enemy table on the first ItemWait record for that enemy; later
			// records add to it or replace single drop types.
			if(!itemWeight.ContainsKey(baseEnemyId)){
				itemWeight[baseEnemyId] = new System.Collections.Generic.Dictionary<RunSetting.DropSweets, int>();
			}
			var baseWeight = itemWeight[baseEnemyId];
			// param3 is truncated to an int weight.
			baseWeight[dropSweetsId] = (int)record.param3;
			itemWeight[baseEnemyId] = baseWeight;
			break;
		case RunSetting.SettingType.AddScore:
			RunSetting.Enemy pointSetId = (RunSetting.Enemy)record.param1;
			addScore[pointSetId] = (int)record.param2;
			break;
		case RunSetting.SettingType.AddFirePoint:
			RunSetting.Enemy fireSetId = (RunSetting.Enemy)record.param1;
			addFirePoint[fireSetId] = (int)record.param2;
			break;
		case RunSetting.SettingType.AddEventPoint:
			int eventId = (int)record.param1;
			addEventPoint[eventId] = (int)record.param2;
			break;
		case RunSetting.SettingType.FirePointNorma:
			firePointNorma= (int)record.param1;
			break;
		case RunSetting.SettingType.RocketDefaultTime:
			// Each DefaultTime record replaces its default with param1 / 100, so 350 gives 3.5.
			dashDuration= record.param1 / 100.0f;
			break;
		case RunSetting.SettingType.MagnetDefaultTime:
			magnetDuration= record.param1 / 100.0f;
			break;
		case RunSetting.SettingType.LadderDefaultTime:
			ladderDuration= record.param1 / 100.0f;
			break;
		case RunSetting.SettingType.GiantDefaultTime:
			giantDuration= record.param1 / 100.0f;
			break;
		case RunSetting.SettingType.ShadowDefaultTime:
			shadowDuration= record.param1 / 100.0f;
			break;
		case RunSetting.SettingType.SpinRate:
			// Divided by 10000, so 1500 gives 0.15.
			spinningScoreRate = record.param1 / 10000.0f;
			break;
		case RunSetting.SettingType.AreaEnabled:
		{
			int areaNo


				 = (int)record.param1;
			int enabled= (int)record.param2;
			// Any nonzero param2 switches the area on and zero switches it off. The set ignores
			// duplicates, and the last record for an area decides.
			if( enabled != 0 )
			{
				areaList.Add(areaNo);
			}
			else
			{
				areaList.Remove(areaNo);
			}
		}
			break;
		case RunSetting.SettingType.FireAreaEnabled:
		{
			int areaNo= (int)record.param1;
			int enabled= (int)record.param2;
			// Same rule as AreaEnabled, applied to the fire-area set.
			if( enabled != 0 )
			{
				fireAreaList.Add(areaNo);
			}
			else
			{
				fireAreaList.Remove(areaNo);
			}
		}
			break;
		case RunSetting.SettingType.MedalAdjust:
			// Replaces the 150 that Initialize set.
			medalAdjust = (float)record.param1;
			break;
		case RunSetting.SettingType.ExpAdjust:
			expAdjust = (float)record.param1;
			break;
		}
	}

	/// <summary>
	/// Set by ApplyAdultEffectParams whenever an adult effect is one of the skillUpFlgDicDetail
	/// keys. With several such effects, the last one enumerated becomes skillUpEffectID.
	/// </summary>
	private bool skillUpEffectHave = false;
	private EffectBase.Type skillUpEffectID;

	private void ApplyAdultEffectParams()
		{
			// Reset first so a skill-up from an earlier apply cannot carry over, even when
			// adultEffects is null and the method returns at once.
			skillUpEffectHave = false;
			if (effectparams.adultEffects == null)
				return;

			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, System.Collections.Generic.Dictionary<string, int>> effect in effectparams.adultEffects)
			{
				if(skillUpFlgDicDetail.ContainsKey(effect.Key)){
					skillUpEffectHave = true;
					skillUpEffectID = effect.Key;
				}

				AdultSkillPair pair = new AdultSkillPair();
				// Each adult entry must contain "param", "second", "adult_id" and "item_id"; a
				// missing key makes the indexer throw KeyNotFoundException.
				pair.value = effect.Value["param"];
				pair.second = effect.Value["second"];
				pair.adult_id = effect.Value["adult_id"];
				pair.item_id = effect.Value["item_id"];
				//今のところ秒数が関係ないのはこれだけ
				switch (effect.Key)
				{
					case EffectBase.Type.Starting_Rocket:
					case EffectBase.Type.Last_Spurt:
					case EffectBase.Type.Starting_Ladder:
					case EffectBase.Type.Starting_Gigantic:
					case EffectBase.Type.Starting_Grilled:
					case EffectBase.Type.Starting_Shadow:
						// For these start types the second field takes the effect value, so param
						// 300 with second 0 ends with second 300.
						pair.second = pair.value;
						break;
				}
				// Add throws ArgumentException on a key that is already present, so
				// adultSkillEffect must be empty on entry.
				adultSkillEffect.Add(effect.Key , pair);
            }
            // A new dictionary holding the same entries, so later entry reassignments in
            // adultSkillEffect, such as the boosted values, do not change it.
            beforeAdultSkillEffect = new System.Collections.Generic.Dictionary<EffectBase.Type, AdultSkillPair>(adultSkillEffect);
			//ここでパワーアップスキルを上げるだけ上げとく
			//冒険開始時にしか発動しない
			//アダルトコスプレはパワーアップ計算前の値を使用し、加算していく。
			if (adultSkillEffect.ContainsKey(EffectBase.Type.CosHeartScoreUp_1))
			{
				// Builds on the adult rate's current value: starting from 10000, _1 = 2000 and _2
				// = 3000 give 15000. Without Clear or RefreshParameter between applies the rate
				// keeps growing.
				adultHeartScoreUpRate += adultSkillEffect[EffectBase.Type.CosHeartScoreUp_1].value;
			}
			if (adultSkillEffect.ContainsKey(EffectBase.Type.CosHeartScoreUp_2))
			{
				adultHeartScoreUpRate += adultSkillEffect[EffectBase.Type.CosHeartScoreUp_2].value;
			}
			if (adultSkillEffect.ContainsKey(EffectBase.Type.CosBuriBuriScoreUp_1))
			{
				adultBuriburiScoreUpRate += adultSkillEffect[EffectBase.Type.CosBuriBuriScoreUp_1].value;
			}
			if (adultSkillEffect.ContainsKey(EffectBase.Type.CosBuriBuriScoreUp_2))
			{
				adultBuriburiScoreUpRate += adultSkillEffect[EffectBase.Type.CosBuriBuriScoreUp_2].value;
			}
		}

		private void ApplySupporterEffectParams()
		{
			if (effectparams.supporterEffects == null)
				return;

			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, System.Collections.Generic.Dictionary<string, float>> effect in effectparams.supporterEffects)
			{
				// Only raw values are copied here, one per key; rates, sums and boosts are applied
				// later in ApplySkillEffectParams.
				supporterSkillEffect[effect.Key] = effect.Value["param"];
			}
		}

		private void ApplyCosplayEffectParams()
		{
			if (effectparams.cosplayEffects == null)
				return;

			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, System.Collections.Generic.Dictionary<string, float>> effect in effectparams.cosplayEffects)
			{
				cosplaySkillEffect[effect.Key] = effect.Value["param"];
			}
		}

		/// <summary>
		/// サポーターエフェクトの値を適用させる(Resurrection用)
		/// </summary>
		private void ApplyMutateSupporterEffectParams()
		{
			// Resurrection variant: each supporter value goes straight into skillEffect or the
			// score-up rates, with no skill-up boost.
			if (effectparams.supporterEffects == null)
			{
				return;
			}
			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, System.Collections.Generic.Dictionary<string, float>> effect in effectparams.supporterEffects)
			{
				ApplyMutateSupporterSkillEffectParams(effect.Key, effect.Value["param"]);
			}
		}
		/// <summary>
		/// サポーターについてるスキルエフェクトの値を適用させる(Resurrection用)
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		private void ApplyMutateSupporterSkillEffectParams(EffectBase.Type key , float value)
		{
			switch (key)
			{
				case EffectBase.Type.CosHeartScoreUp_1:
				case EffectBase.Type.CosHeartScoreUp_2:
					// Heart and BuriBuri score-up values raise the rates instead of entering
					// skillEffect, so these keys never appear in skillEffect from this path.
					heartScoreUpRate += value;
					break;
				case EffectBase.Type.CosBuriBuriScoreUp_1:
				case EffectBase.Type.CosBuriBuriScoreUp_2:
					buriburiScoreUpRate += value;
					break;
				case EffectBase.Type.Defeat_Magnet:
				case EffectBase.Type.Defeat_Rocket:
				case EffectBase.Type.Defeat_Ladder:
				case EffectBase.Type.Defeat_Barrier:
				case EffectBase.Type.Defeat_Giant:
				case EffectBase.Type.Distance_Rocket:
				case EffectBase.Type.Distance_Magnet:
				case EffectBase.Type.Distance_Ladder:
				case EffectBase.Type.Distance_Gigantic:
				case EffectBase.Type.DoubleJump_Rocket:
				case EffectBase.Type.DoubleJump_Magnet:
				case EffectBase.Type.DoubleJump_Ladder:
				case EffectBase.Type.DoubleJump_Barrier:
				case EffectBase.Type.DoubleJump_Giant:
				case EffectBase.Type.TripleJump_Rocket:
				case EffectBase.Type.TripleJump_Magnet:
				case EffectBase.Type.TripleJump_Ladder:
				case EffectBase.Type.TripleJump_Barrier:
				case EffectBase.Type.TripleJump_Giant:
				case EffectBase.Type.Defeat_Shadow:
					// The first value is stored and later ones keep the smaller: 5 then 3 leaves
					// 3.
					skillEffect[key] = skillEffect.ContainsKey(key) ? UnityEngine.Mathf.Min(skillEffect[key], value) : value;
					break;
				default:
					// Summed kinds start from zero, so two supporters giving 100 and 50 leave 150.
					if (!skillEffect.ContainsKey(key))
					{
						skillEffect[key] = 0.0f;
					}
					skillEffect[key] += value;
					break;
			}
		}
		/// <summary>
		/// コスプレエフェクトの値を適用させる(Resurrection用)
		/// </summary>
		private void ApplyMutateEffectParams()
		{
			if (effectparams.mutateEffects == null)
			{
				return;
			}
			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, System.Collections.Generic.Dictionary<string, float>> effect in effectparams.mutateEffects)
			{
				ApplyMutateCosplaySkillEffectParams(effect.Key, effect.Value["param"]);
			}
		}
		/// <summary>
		/// コスプレエフェクトについているスキルの値を適用させる(Resurrection用)
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		private void ApplyMutateCosplaySkillEffectParams(EffectBase.Type key, float value)
		{
			// Runs after the supporter merge, so existing keys are combined with supporter values
			// and FallObject values are scaled by the supporter rates only, because no adult pass
			// ran.
			if (skillEffect.ContainsKey(key))
			{
				switch (key)
				{
					case EffectBase.Type.Defeat_Magnet:
					case EffectBase.Type.Defeat_Rocket:
					case EffectBase.Type.Defeat_Ladder:
					case EffectBase.Type.Defeat_Barrier:
					case EffectBase.Type.Defeat_Giant:
					case EffectBase.Type.Distance_Rocket:
					case EffectBase.Type.Distance_Magnet:
					case EffectBase.Type.Distance_Ladder:
					case EffectBase.Type.Distance_Gigantic:
					case EffectBase.Type.DoubleJump_Rocket:
					case EffectBase.Type.DoubleJump_Magnet:
					case EffectBase.Type.DoubleJump_Ladder:
					case EffectBase.Type.DoubleJump_Barrier:
					case EffectBase.Type.DoubleJump_Giant:
					case EffectBase.Type.TripleJump_Rocket:
					case EffectBase.Type.TripleJump_Magnet:
					case EffectBase.Type.TripleJump_Ladder:
					case EffectBase.Type.TripleJump_Barrier:
					case EffectBase.Type.TripleJump_Giant:
					case EffectBase.Type.Defeat_Shadow:
						skillEffect[key] = UnityEngine.Mathf.Min(skillEffect[key], value);
						break;
					case EffectBase.Type.FallObject_Heart: 
						// With value 200 and heartScoreUpRate 12500, this adds 200 * 12500 / 10000
						// = 250; the arithmetic is done in double and then cast.
						skillEffect[key] += (float)((double)value * (double)heartScoreUpRate / 10000f);
						break;
					case EffectBase.Type.FallObject_BuriBuri: 
						skillEffect[key] += (float)((double)value * (double)buriburiScoreUpRate / 10000f);
						break;
					
					default:
						skillEffect[key] += value;
						break;
				}
			}
			else{
				// A new key takes the value directly. The minimum kinds fall into default because
				// there is nothing to compare with, and the FallObject kinds are still scaled by
				// the rate.
				switch(key){
					case EffectBase.Type.FallObject_Heart: 
						skillEffect[key] = (float)((double)heartScoreUpRate * (double)value / 10000f);
						break;
					case EffectBase.Type.FallObject_BuriBuri: 
						skillEffect[key] = (float)((double)buriburiScoreUpRate * (double)value / 10000f);
						break;
					default:
						skillEffect[key] = value;
						break;
				}
			}
		}

	private void ApplySkillEffectParams()
	{
		// Supporter values are merged before cosplay ones, so the cosplay minimum and sum logic
		// sees them and the supporter score-up rates are final before cosplay scales FallObject
		// values. Each branch is gated on the effectparams list but iterates the copied
		// dictionaries.
		if (effectparams.supporterEffects != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, float> effect in supporterSkillEffect)
			{
				ApplySupporterSkillEffectParams(effect.Key, effect.Value);
			}
		}
		if (effectparams.cosplayEffects != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, float> effect in cosplaySkillEffect)
			{
				ApplyCosplaySkillEffectParams(effect.Key, effect.Value);
			}
		}
		if (effectparams.adultEffects != null)
		{
			// Each adult value is rebuilt from the unboosted snapshot and passed through
			// CheckSkillEffectUp as an adult source; the other pair fields are kept.
			foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, AdultSkillPair> effect in beforeAdultSkillEffect)
			{
				AdultSkillPair pair = effect.Value;
				pair.value = CheckSkillEffectUp(effect.Key,effect.Value.value, "adult");
				adultSkillEffect[effect.Key] = pair;
			}
		}
	}

	private void ApplySupporterSkillEffectParams(EffectBase.Type key , float value)
	{
		// Same merge as the resurrection supporter path, except that each value stored in
		// skillEffect passes through CheckSkillEffectUp; score-up rate values are never boosted.
		switch (key)
		{
			case EffectBase.Type.CosHeartScoreUp_1:
			case EffectBase.Type.CosHeartScoreUp_2:
				heartScoreUpRate += value;
                    break;
			case EffectBase.Type.CosBuriBuriScoreUp_1:
			case EffectBase.Type.CosBuriBuriScoreUp_2:
				buriburiScoreUpRate += value;
                    break;
			case EffectBase.Type.Defeat_Magnet:
			case EffectBase.Type.Defeat_Rocket:
			case EffectBase.Type.Defeat_Ladder:
			case EffectBase.Type.Defeat_Barrier:
			case EffectBase.Type.Defeat_Giant:
			case EffectBase.Type.Distance_Rocket:
			case EffectBase.Type.Distance_Magnet:
			case EffectBase.Type.Distance_Ladder:
			case EffectBase.Type.Distance_Gigantic:
			case EffectBase.Type.DoubleJump_Rocket:
			case EffectBase.Type.DoubleJump_Magnet:
			case EffectBase.Type.DoubleJump_Ladder:
			case EffectBase.Type.DoubleJump_Barrier:
			case EffectBase.Type.DoubleJump_Giant:
			case EffectBase.Type.TripleJump_Rocket:
			case EffectBase.Type.TripleJump_Magnet:
			case EffectBase.Type.TripleJump_Ladder:
			case EffectBase.Type.TripleJump_Barrier:
			case EffectBase.Type.TripleJump_Giant:
			case EffectBase.Type.Defeat_Shadow:
                    // The minimum is taken before boosting and the boosted result replaces the
                    // entry: existing 5 and new 3 store boost(3).
                    value = skillEffect.ContainsKey(key) ? UnityEngine.Mathf.Min(skillEffect[key], value) : value;
					skillEffect[key] = CheckSkillEffectUp(key , value, "supporter");
                    break;
			default:
                    if (!skillEffect.ContainsKey(key))
                    {
                        skillEffect[key] = 0;
                    }
                    // Each contribution is boosted on its own before it is added to the running
                    // sum.
                    skillEffect[key] += CheckSkillEffectUp(key , value, "supporter");
                    break;
            }
		}

		private void ApplyCosplaySkillEffectParams(EffectBase.Type key , float value)
		{
			// Runs after the supporter merge, so an existing key means a supporter already
			// contributed a value.
			if (skillEffect.ContainsKey(key))
			{
				switch (key)
				{
					case EffectBase.Type.Defeat_Magnet:
					case EffectBase.Type.Defeat_Rocket:
					case EffectBase.Type.Defeat_Ladder:
					case EffectBase.Type.Defeat_Barrier:
					case EffectBase.Type.Defeat_Giant:
					case EffectBase.Type.Distance_Rocket:
					case EffectBase.Type.Distance_Magnet:
					case EffectBase.Type.Distance_Ladder:
					case EffectBase.Type.Distance_Gigantic:
					case EffectBase.Type.DoubleJump_Rocket:
					case EffectBase.Type.DoubleJump_Magnet:
					case EffectBase.Type.DoubleJump_Ladder:
					case EffectBase.Type.DoubleJump_Barrier:
					case EffectBase.Type.DoubleJump_Giant:
					case EffectBase.Type.TripleJump_Rocket:
					case EffectBase.Type.TripleJump_Magnet:
					case EffectBase.Type.TripleJump_Ladder:
					case EffectBase.Type.TripleJump_Barrier:
					case EffectBase.Type.TripleJump_Giant:
					case EffectBase.Type.Defeat_Shadow:
                        value = UnityEngine.Mathf.Min(skillEffect[key], value);
						skillEffect[key] = CheckSkillEffectUp(key , value, "cosplay");
						break;
					case EffectBase.Type.FallObject_Heart:
						// Scaled by the larger supporter or adult heart rate, then boosted: rates
						// 12000 and 15000 with value 200 give 200 * 15000 / 10000 = 300 before the
						// boost.
						value = (float)((double)UnityEngine.Mathf.Max(heartScoreUpRate, adultHeartScoreUpRate) * value / 10000.0);
						skillEffect[key] += CheckSkillEffectUp(key, value, "cosplay");
                    	break;
					case EffectBase.Type.FallObject_BuriBuri: 
						value = (float)((double)UnityEngine.Mathf.Max(buriburiScoreUpRate, adultBuriburiScoreUpRate) * value / 10000.0);
						skillEffect[key] += CheckSkillEffectUp(key, (float)value, "cosplay");
                    	break;
					default:
						skillEffect[key] += CheckSkillEffectUp(key , value, "cosplay");
						break;
				}
			}
			else{
				switch(key){
					case EffectBase.Type.FallObject_Heart: 
						value = (float)((double)UnityEngine.Mathf.Max(heartScoreUpRate, adultHeartScoreUpRate) * value / 10000.0);
						skillEffect[key] = CheckSkillEffectUp(key, value, "cosplay");
						break;					
					case EffectBase.Type.FallObject_BuriBuri: 
						value = (float)((double)UnityEngine.Mathf.Max(buriburiScoreUpRate, adultBuriburiScoreUpRate) * value / 10000.0);
						skillEffect[key] = CheckSkillEffectUp(key, (float)value, "cosplay");
						break;
					default:
						skillEffect[key] = CheckSkillEffectUp(key , value, "cosplay");
						break;
				}
			}
		}

		/// <summary>
		/// Returns the value unchanged when there is no skill-up, when the effect is the skill-up
		/// itself, when the skill-up does not cover this source, when its snapshot value is zero,
		/// or when the effect is not of the boosted kind. A kind string other than the three listed
		/// skips the source check.
		/// </summary>
		private float CheckSkillEffectUp(EffectBase.Type effectID, float effectValue, string kind)
		{
			if (!skillUpEffectHave)
			{
				return effectValue;
			}
			if (effectID == skillUpEffectID)
			{
				return effectValue;
			}

			if(kind=="cosplay"){
				SkillUpDetail cosDetail = skillUpFlgDicDetail[skillUpEffectID];
				if(!cosDetail.cosplayFlg){
					return effectValue;
				}
			}else if(kind=="supporter"){
				SkillUpDetail supDetail = skillUpFlgDicDetail[skillUpEffectID];
				if(!supDetail.supporterFlg){
					return effectValue;
				}
			}else if(kind=="adult"){
				SkillUpDetail adultDetail = skillUpFlgDicDetail[skillUpEffectID];
				if(!adultDetail.adultFlg){
					return effectValue;
				}
			}
			
			// In the normal apply flow the key is present, because the skill-up was chosen from
			// the same adult effects that were copied into the snapshot. Reading the snapshot
			// keeps the factor unboosted.
			AdultSkillPair checkValue = beforeAdultSkillEffect[skillUpEffectID];
			if(checkValue.value == 0f){
				return effectValue;
			}
			float ret = effectValue;

			SkillUpDetail detail = skillUpFlgDicDetail[skillUpEffectID];

			if(detail.kind == 1){
				//スコアアップ処理
				if (EffectBase.IsKindOfScoreUp(effectID))
				{
					// A snapshot value of 2000 gives a factor of 2000 / 10000 + 1 = 1.2, so 500
					// becomes 600.
					ret = ret * (beforeAdultSkillEffect[skillUpEffectID].value/10000.0f+1.0f);
				}
			}else if(skillUpFlgDicDetail[skillUpEffectID].kind == 2){
				//タイムボーナス処理
				if(EffectBase.IsKindOfTimePlus(effectID)){
					ret = ret * (beforeAdultSkillEffect[skillUpEffectID].value/10000.0f+1.0f);
				}
			}
			return ret;
		}

		/// <summary>
		/// Resets scalars and flags to zero or false and the four score-up rates to the 10000 base,
		/// clears the skill and area collections, and sets supporterLv to null. dropRate,
		/// itemWeight, groundSprites and the overwrite state are left alone.
		/// </summary>
		public void Clear()
	{
		spinningScoreRate = 0;
		glideDuration = 0;
		fireDuration = 0;
		dashDuration = 0;
		ladderDuration =0;	
		magnetDuration =0;		
		giantDuration=0;	
		shadowDuration=0;		
		barrierHP=0;	
		tripleJump=false;	
		needHeartFactory = false;			
		needBuriBuriFactory = false;	
		ResistOnion=false;	
		ResistPimento=false;		
		ResistBlackCloud=false;	
		ResistGas=false;		
		ResistCactus=false;		
		ResistCarrot=false;		
		ResistBroccoli=false;		
		ResistTomato=false;		
		ResistEggplant=false;	
		ResistPumpkin=false;	
		ResistSoldier=false;	
		Donuts_Magnet=false;		
		Cakes_Magnet=false;	
		Cookies_Magnet = false;
		Chocobi_Magnet = false;
		Last_Spurt=false;	
		Confetties_Magnet=false; 
		Candys_Magnet=false; 
		CottonCandy_Magnet=false; 
		Macaron_Magnet=false; 
		Curry_Magnet=false; 
		Medal_Magnet=false; 
		ResistRedPimento =false;
		ResistYellowPimento =false;
		ResistGreenPimento =false;
		chocobiFactoryLifeTime = 0.0f;
		grilledFactoryLifeTime = 0.0f;
		heartScoreUpRate = 10000;
		buriburiScoreUpRate = 10000;
		adultHeartScoreUpRate = 10000;
		adultBuriburiScoreUpRate = 10000;

		addScore.Clear();
		addFirePoint.Clear();
		addEventPoint.Clear();
		firePointNorma= 0;			
		medalAdjust = 0;
		expAdjust = 0;
		supporterLv = null;
		cosplaySkillEffect.Clear();
		supporterSkillEffect.Clear();
		areaList.Clear();
		fireAreaList.Clear();
		skillEffect.Clear();
		beforeAdultSkillEffect.Clear();
		adultSkillEffect.Clear();
	}

	/// <summary>
	/// Same reset as Clear, except that it also empties dropRate and itemWeight and keeps
	/// supporterLv.
	/// </summary>
	public void RefreshParameter()
	{
		spinningScoreRate = 0;
		glideDuration = 0;
		fireDuration = 0;
		dashDuration = 0;
		ladderDuration =0;	
		magnetDuration =0;		
		giantDuration=0;	
		shadowDuration=0;		
		barrierHP=0;	
		tripleJump=false;	
		needHeartFactory = false;			
		needBuriBuriFactory = false;	
		ResistOnion=false;	
		ResistPimento=false;		
		ResistBlackCloud=false;	
		ResistGas=false;		
		ResistCactus=false;		
		ResistCarrot=false;		
		ResistBroccoli=false;		
		ResistTomato=false;		
		ResistEggplant=false;	
		ResistPumpkin=false;	
		ResistSoldier=false;	
		Donuts_Magnet=false;		
		Cakes_Magnet=false;	
		Cookies_Magnet = false;
		Chocobi_Magnet = false;
		Last_Spurt=false;	
		Confetties_Magnet=false; 
		Candys_Magnet=false; 
		CottonCandy_Magnet=false; 
		Macaron_Magnet=false; 
		Curry_Magnet=false; 
		Medal_Magnet=false; 
		ResistRedPimento =false;
		ResistYellowPimento =false;
		ResistGreenPimento =false;
		chocobiFactoryLifeTime = 0.0f;
		grilledFactoryLifeTime = 0.0f;
		heartScoreUpRate = 10000;
		buriburiScoreUpRate = 10000;
		adultHeartScoreUpRate = 10000;
		adultBuriburiScoreUpRate = 10000;
		dropRate.Clear();
		itemWeight.Clear();
		addScore.Clear();
		addFirePoint.Clear();
		addEventPoint.Clear();
		firePointNorma= 0;			
		medalAdjust = 0;
		expAdjust = 0;
		areaList.Clear();
		fireAreaList.Clear();
		cosplaySkillEffect.Clear();
		supporterSkillEffect.Clear();
		skillEffect.Clear();
		beforeAdultSkillEffect.Clear();
		adultSkillEffect.Clear();
	}

	/// <summary>
	/// Derives run state from the merged effects. It sets the factory flags, guarantees an
	/// itemWeight table for every enemy, applies at most one DropObject table, then adds duration
	/// and spin bonuses and switches on the flags that EffectUtil reports as enabled.
	/// </summary>
	private void AsApplyingAsPossible (){
		if(skillEffect.ContainsKey(EffectBase.Type.FallObject_Heart) || adultSkillEffect.ContainsKey(EffectBase.Type.FallObject_Heart)){
			needHeartFactory = true;
		}
		if(skillEffect.ContainsKey(EffectBase.Type.FallObject_BuriBuri) || adultSkillEffect.ContainsKey(EffectBase.Type.FallObject_BuriBuri)){
			needBuriBuriFactory = true;
		}

		//追加されたレアリティの対応(雑だが上書きしてしまう)
		foreach (RunSetting.Enemy baseEnemyId in System.Enum.GetValues(typeof(RunSetting.Enemy))) {
			if(!itemWeight.ContainsKey(baseEnemyId)){
				itemWeight[baseEnemyId]  = new System.Collections.Generic.Dictionary<RunSetting.DropSweets, int>();
			}
			itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv1] = 0;
			itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv2] = 0;
			itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv3] = 0;
			itemWeight[baseEnemyId][RunSetting.DropSweets.RedPant] = 0;
			itemWeight[baseEnemyId][RunSetting.DropSweets.Grilled] = 0;
		}

		// The gem drop table: every enemy's drop rate becomes the skill value and the weights
		// become 60, 30 and 10 across the three gem levels, with all others at zero.
		if(skillEffect.ContainsKey(EffectBase.Type.DropObject_Gem)){
			foreach (RunSetting.Enemy baseEnemyId in System.Enum.GetValues(typeof(RunSetting.Enemy))) {
				dropRate[baseEnemyId] = skillEffect[EffectBase.Type.DropObject_Gem];
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv1] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv2] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv3] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv4] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv1] = 60;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv2] = 30;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv3] = 10;
				itemWeight[baseEnemyId][RunSetting.DropSweets.RedPant] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Grilled] = 0;
			}
		}
        // Checked after gems and before Grilled, and each block writes all nine weights, so with
        // several DropObject skills Grilled beats RedPant and RedPant beats gems.
        if(skillEffect.ContainsKey(EffectBase.Type.DropObject_RedPant)){
			foreach (RunSetting.Enemy baseEnemyId in System.Enum.GetValues(typeof(RunSetting.Enemy))) {
				dropRate[baseEnemyId] = skillEffect[EffectBase.Type.DropObject_RedPant];
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv1] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv2] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv3] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv4] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv1] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv2] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv3] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.RedPant] = 100;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Grilled] = 0;
			}
		}
        if(skillEffect.ContainsKey(EffectBase.Type.DropObject_Grilled)){
			foreach (RunSetting.Enemy baseEnemyId in System.Enum.GetValues(typeof(RunSetting.Enemy))) {
				dropRate[baseEnemyId] = skillEffect[EffectBase.Type.DropObject_Grilled];
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv1] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv2] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv3] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Lv4] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv1] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv2] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.GemLv3] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.RedPant] = 0;
				itemWeight[baseEnemyId][RunSetting.DropSweets.Grilled] = 100;
			}
		}			

		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Spin))
		{
			// Passes the same 10000 scale that SpinRate records are divided by; the duration
			// bonuses below pass 100, the scale of the DefaultTime records.
			spinningScoreRate += EffectUtil.GetValue(EffectBase.Type.ScoreUp_Spin, 10000.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TimePlus_Ladder))
		{
			ladderDuration += EffectUtil.GetValue(EffectBase.Type.TimePlus_Ladder, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TimePlus_Magnet))
		{
			magnetDuration += EffectUtil.GetValue(EffectBase.Type.TimePlus_Magnet, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TimePlus_Rocket))
		{
			dashDuration += EffectUtil.GetValue(EffectBase.Type.TimePlus_Rocket, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TimePlus_Fire))
		{
			fireDuration += EffectUtil.GetValue(EffectBase.Type.TimePlus_Fire, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TimePlus_Giant))
		{
			giantDuration += EffectUtil.GetValue(EffectBase.Type.TimePlus_Giant, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TimePlus_Shadow))
		{
			shadowDuration += EffectUtil.GetValue(EffectBase.Type.TimePlus_Shadow, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Skill_Gliding))
		{
			// Adds onto the zero that Initialize set, unless SetGlideDurationTime was called
			// earlier.
			glideDuration += EffectUtil.GetValue(EffectBase.Type.Skill_Gliding, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Starting_Grilled))
		{
			grilledFactoryLifeTime += EffectUtil.GetValue(EffectBase.Type.Starting_Grilled, 100.0f);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Skill_TripleJump))
		{
			// These flags are only switched on here, never off, so they rely on Clear or
			// RefreshParameter to start a run false.
			tripleJump = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Onion))
		{
			ResistOnion = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Pimento))
		{
			ResistPimento = true;
		}

		if (EffectUtil.IsEnable(EffectBase.Type.Resist_BlackCloud))
		{
			ResistBlackCloud = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Gas))
		{
			ResistGas = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Cactus))
		{
			ResistCactus = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_RedPimento))
		{
			ResistRedPimento = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_YellowPimento))
		{
			ResistYellowPimento = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_GreenPimento))
		{
			ResistGreenPimento = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Carrot))
		{
			ResistCarrot = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Broccoli))
		{
			ResistBroccoli = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Tomato))
		{
			ResistTomato = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Eggplant))
		{
			ResistEggplant = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Pumpkin))
		{
			ResistPumpkin = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Resist_Soldier))
		{
			ResistSoldier = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Cookies_Magnet))
		{
			Cookies_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Donuts_Magnet))
		{
			Donuts_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Cakes_Magnet))
		{
			Cakes_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Chocobi_Magnet))
		{
			Chocobi_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Confetties_Magnet))
		{
			Confetties_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Candys_Magnet))
		{
			Candys_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.CottonCandy_Magnet))
		{
			CottonCandy_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Macaron_Magnet))
		{
			Macaron_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Curry_Magnet))
		{
			Curry_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Medal_Magnet))
		{
			Medal_Magnet = true;
		}
		if (EffectUtil.IsEnable(EffectBase.Type.Last_Spurt))
		{
			Last_Spurt = true;
		}
	}

	/// <summary>
	/// Glide時間のセット
	/// </summary>
	/// <param name="glideTime">Glide時間</param>
	public void SetGlideDurationTime(float glideTime){
		// Replaces the glide duration outright, dropping any Skill_Gliding bonus that was added.
		glideDuration = glideTime;
	}

	/// <summary>
	/// 時間延長の減算(アダルト)
	/// </summary>
	/// <param name="effect">引かれるエフェクト</param>
	public void SetAdultDurationOff(EffectBase.Type effect){
		//エフェクトを持っていたら差が出ているかチェックする
		bool hasEffect = false;
		// When the regular skill is enabled and its value is not below the adult value, the method
		// returns without changing anything. adultSkillEffect must hold the effect, and when the
		// skill is enabled skillEffect must too, or the indexers throw.
		if(EffectUtil.IsEnableSkill(effect)){
			AdultSkillPair adultPair = adultSkillEffect[effect];
			if(adultPair.value > skillEffect[effect]){
				hasEffect = true;
			}else{
				return;
			}
		}

		// Removes the adult bonus at value / 100 and, if a smaller regular bonus exists, adds that
		// back. With adult 500, regular 300 and ladderDuration 8.0 the result is 8.0 - 5.0 + 3.0 =
		// 6.0; with no regular skill it is 3.0. Other effect types are ignored.
		switch(effect){
			case EffectBase.Type.TimePlus_Ladder :
			ladderDuration = ladderDuration - adultSkillEffect[effect].value / 100f;
			if(hasEffect && EffectUtil.IsEnableSkill(effect)){
				ladderDuration += skillEffect[effect] / 100f;
			}
			break;
			case EffectBase.Type.TimePlus_Magnet : 
			magnetDuration = magnetDuration - adultSkillEffect[effect].value / 100f;
			if(hasEffect && EffectUtil.IsEnableSkill(effect)){
				magnetDuration += skillEffect[effect] / 100f;
			}
			break;
			case EffectBase.Type.TimePlus_Rocket : 
			dashDuration = dashDuration - adultSkillEffect[effect].value / 100f;
			if(hasEffect && EffectUtil.IsEnableSkill(effect)){
				dashDuration += skillEffect[effect] / 100f;
			}
			break;
			case EffectBase.Type.TimePlus_Fire : 
			fireDuration = fireDuration - adultSkillEffect[effect].value / 100f;
			if(hasEffect && EffectUtil.IsEnableSkill(effect)){
				fireDuration += skillEffect[effect] / 100f;
			}
			break;
			case EffectBase.Type.TimePlus_Giant : 
			giantDuration = giantDuration - adultSkillEffect[effect].value / 100f;
			if(hasEffect && EffectUtil.IsEnableSkill(effect)){
				giantDuration += skillEffect[effect] / 100f;
			}
			break;
			case EffectBase.Type.TimePlus_Shadow : 
			shadowDuration = shadowDuration - adultSkillEffect[effect].value / 100f;
			if(hasEffect && EffectUtil.IsEnableSkill(effect)){
				shadowDuration += skillEffect[effect] / 100f;
			}
			break;
		}
	}

	/// <summary>
	///スピンのスコアアップ(アダルト)
	/// </summary>
	public void SetAdultScoreUpSpinOff(){
		// Without a regular ScoreUp_Spin the adult share value / 10000 is removed. With a smaller
		// regular value the adult share is swapped for it: rate 1.5, adult 3000 and regular 1000
		// give 1.5 - 0.3 + 0.1 = 1.3. A regular value at least as large leaves the rate unchanged.
		// adultSkillEffect must contain ScoreUp_Spin.
		if(!skillEffect.ContainsKey(EffectBase.Type.ScoreUp_Spin)){
			spinningScoreRate = spinningScoreRate - adultSkillEffect[EffectBase.Type.ScoreUp_Spin].value / 10000f;
		}else{
			if(skillEffect[EffectBase.Type.ScoreUp_Spin] < adultSkillEffect[EffectBase.Type.ScoreUp_Spin].value){
				spinningScoreRate = spinningScoreRate - adultSkillEffect[EffectBase.Type.ScoreUp_Spin].value / 10000f;
				spinningScoreRate += skillEffect[EffectBase.Type.ScoreUp_Spin] / 10000f;
			}
		}
	}

	/// <summary>
	///アダルトスキルの時間を０にする
	/// </summary>
	public void SetAdultSecondZero(EffectBase.Type effect){
		// Read, modify and write back; the key must already exist, or the indexer throws.
		AdultSkillPair pair = adultSkillEffect[effect] ;
		pair.second = 0;
		adultSkillEffect[effect] = pair;
	}

	/// <summary>
	///ハートのスコアアップ加算の再計算
	/// </summary>
	public void SetAdultHeartSkillEffect (){
		// Rebuilds the heart value from raw supporter and cosplay values with no boost, scaling
		// cosplay by the supporter rate only: supporter 100, cosplay 200 and rate 12000 give 100 +
		// 240 = 340. It writes only when the key is already in skillEffect.
		float heartDropUpSpare = 0f;
		if(supporterSkillEffect.ContainsKey(EffectBase.Type.FallObject_Heart)){
			heartDropUpSpare += supporterSkillEffect[EffectBase.Type.FallObject_Heart];
		}
		if(cosplaySkillEffect.ContainsKey(EffectBase.Type.FallObject_Heart)){
			heartDropUpSpare += (float)((double)cosplaySkillEffect[EffectBase.Type.FallObject_Heart] * (double)heartScoreUpRate / 10000f);
		}
		if(skillEffect.ContainsKey(EffectBase.Type.FallObject_Heart)){
			skillEffect[EffectBase.Type.FallObject_Heart] = heartDropUpSpare;
		}
	}
	/// <summary>
	///ブリブリのスコアアップ加算の再計算
	/// </summary>
	public void SetAdultBuriBuriSkillEffect (){
		// Same rebuild as the heart version, using the BuriBuri values and buriburiScoreUpRate.
		float BuriBuriDropUpSpare = 0f;
		if(supporterSkillEffect.ContainsKey(EffectBase.Type.FallObject_BuriBuri)){
			BuriBuriDropUpSpare += supporterSkillEffect[EffectBase.Type.FallObject_BuriBuri];
		}
		if(cosplaySkillEffect.ContainsKey(EffectBase.Type.FallObject_BuriBuri)){
			BuriBuriDropUpSpare += (float)((double)cosplaySkillEffect[EffectBase.Type.FallObject_BuriBuri] * (double)buriburiScoreUpRate / 10000f);
		}
		if(skillEffect.ContainsKey(EffectBase.Type.FallObject_BuriBuri)){
			skillEffect[EffectBase.Type.FallObject_BuriBuri] = BuriBuriDropUpSpare;
		}
	}


	/// <summary>
	///スコアアップ系(コスプレ)を加算に戻す(アダルト)
	/// </summary>
	public void SetAdultScoreUpPlusOff(){
		// Resets every score-up key found in the raw cosplay or supporter values to their
		// unboosted sum. A key in both maps gets the same cosplay + supporter total from either
		// loop, while other keys in skillEffect are untouched.
		foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, float> efItem in cosplaySkillEffect)
		{
			if(EffectBase.IsKindOfScoreUp(efItem.Key)){
				skillEffect[efItem.Key] = cosplaySkillEffect[efItem.Key];
				if(supporterSkillEffect.ContainsKey(efItem.Key)){
					skillEffect[efItem.Key] += supporterSkillEffect[efItem.Key];
				}
			}
		}

		foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, float> efItem in supporterSkillEffect)
		{
			if(EffectBase.IsKindOfScoreUp(efItem.Key)){
				skillEffect[efItem.Key] = supporterSkillEffect[efItem.Key];
				if(cosplaySkillEffect.ContainsKey(efItem.Key)){
					skillEffect[efItem.Key] += cosplaySkillEffect[efItem.Key];
				}
			}
		}
	}

	/// <summary>
	///時間延長系(コスプレ)を加算に戻す(アダルト)
	/// </summary>
	public void SetAdultTimePlusOff(){
		// Same unboosted rebuild as SetAdultScoreUpPlusOff, applied to time-plus keys.
		foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, float> efItem in cosplaySkillEffect)
		{
			if(EffectBase.IsKindOfTimePlus(efItem.Key)){
				skillEffect[efItem.Key] = cosplaySkillEffect[efItem.Key];
				if(supporterSkillEffect.ContainsKey(efItem.Key)){
					skillEffect[efItem.Key] += supporterSkillEffect[efItem.Key];
				}
			}
		}

		foreach (System.Collections.Generic.KeyValuePair<EffectBase.Type, float> efItem in supporterSkillEffect)
		{
			if(EffectBase.IsKindOfTimePlus(efItem.Key)){
				skillEffect[efItem.Key] = supporterSkillEffect[efItem.Key];
				if(cosplaySkillEffect.ContainsKey(efItem.Key)){
					skillEffect[efItem.Key] += cosplaySkillEffect[efItem.Key];
				}
			}
		}

    	// Magnet flags are switched on from key presence in skillEffect rather than through
    	// EffectUtil, and never switched off here.
    	if (skillEffect.ContainsKey(EffectBase.Type.Confetties_Magnet))
		{
			Confetties_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Candys_Magnet))
		{
			Candys_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.CottonCandy_Magnet))
		{
			CottonCandy_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Macaron_Magnet))
		{
			Macaron_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Curry_Magnet))
		{
			Curry_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Medal_Magnet))
		{
			Medal_Magnet = true;
		}

		if (skillEffect.ContainsKey(EffectBase.Type.Confetties_Magnet))
		{
			Confetties_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Candys_Magnet))
		{
			Candys_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.CottonCandy_Magnet))
		{
			CottonCandy_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Macaron_Magnet))
		{
			Macaron_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Curry_Magnet))
		{
			Curry_Magnet = true;
		}
		if (skillEffect.ContainsKey(EffectBase.Type.Medal_Magnet))
		{
			Medal_Magnet = true;
		}
	}

	/// <summary>
	/// Per skill-up entry: the three flags pick the sources CheckSkillEffectUp boosts, and kind
	/// picks score-up (1) or time-plus (2) targets.
	/// </summary>
	private struct SkillUpDetail{
		public bool cosplayFlg;
		public bool supporterFlg;
		public bool adultFlg;
		public int kind;
	}
}
