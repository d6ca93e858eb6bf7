/*
 * Holds battle tuning values in one process-wide instance so they survive a scene change.
 * Initialize copies caller defaults into the durations and thresholds and resets the area flags.
 * ApplyRunParameter then runs its steps in a fixed order: master-data rows, supporter effects and
 * the other steps fill skillEffect and the base values, and the later steps read skillEffect to
 * adjust durations, thresholds and per-area item ratios. AsApplyingAsPossible writes the adjusted
 * values into the local player's battle status. Clear resets durations, thresholds, dictionaries,
 * flags, sprite slots and the mission ID between battles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルに使用するパラメータのシングルトンクラス
/// シーンを跨ぐ時に使用する。
/// </summary>
public partial class BattleParameter
{
	/// <summary>
	/// Volatile so that a thread which sees a non-null reference on the lock-free fast path also
	/// sees a fully constructed object.
	/// </summary>
	private static volatile BattleParameter instance__;
	/// <summary>
	/// Private lock object for the one-time creation, so no outside code can hold this lock and
	/// stall it.
	/// </summary>
	private static readonly object syncRoot__ = new object();

	public static BattleParameter instance {
		get {
			// Fast path: once the instance exists it is returned without taking the lock.
			if ( BattleParameter.instance__ != null )
				return BattleParameter.instance__;

			object syncRoot = BattleParameter.syncRoot__;
			// Monitor.Enter paired with Exit in finally acts like a lock statement, so the lock is
			// released even if the constructor throws.
			System.Threading.Monitor.Enter( syncRoot );
			try {
				// Checked again under the lock because another thread may have created the
				// instance between the first check and entering the lock; ?? assigns a new object
				// only while the field is still null.
				return BattleParameter.instance__ ?? ( BattleParameter.instance__ = new BattleParameter() );
			} finally {
				System.Threading.Monitor.Exit( syncRoot );
			}
		}
	}

	/// <summary>
	/// Private, so the instance property is the only way to get an object. Each collection is
	/// allocated once here, so later code fills or clears it without null checks; the five sprite
	/// slots and 32 area flags are fixed lengths that the loops and bound checks below rely on.
	/// </summary>
	private BattleParameter() {
		this.dropRate = new Dictionary<BattleSetting.Enemy, float>();
		this.itemWeight = new Dictionary<BattleSetting.Enemy, Dictionary<BattleSetting.DropSweets, int>>();
		this.itemRatio = new Dictionary<int, Dictionary<BattleItemRatio.ItemID, int>>();
		this.skillEffect = new Dictionary<EffectBase.Type, float>();
		this.groundSprites = new Sprite[5];
		this.areaEnabledFlags = new bool[32];
	}

	/// <summary>滑空時間のバトル中の値</summary>
	public float glideDuration {
		// Initialize and Clear set this to zero, and AsApplyingAsPossible adds the Skill_Gliding
		// effect value to it.
		get;
		private set;
	}

	/// <summary>メラ化時間のバトル中の値</summary>
	public float fireDuration {
		get;
		private set;
	}

	/// <summary>ワープ間隔の時間のバトル中の値</summary>
	public float dashDuration {
		get;
		private set;
	}

	/// <summary>ハシゴ使用時間のバトル中の値</summary>
	public float ladderDuration {
		get;
		private set;
	}

	/// <summary>バリアのHPのバトル中の値</summary>
	public int barrierHP {
		get;
		private set;
	}

	/// <summary>三段ジャンプが使用可能かどうか</summary>
	public bool tripleJump {
		// Set to true when a Skill_TripleJump key exists in skillEffect, whatever its value.
		get;
		private set;
	}

	/// <summary>死亡演出時間</summary>
	public float deadDuration {
		get;
		private set;
	}

	/// <summary>
	/// お菓子の出現・接触するY位置の閾値
	/// ターン変更によって変化する
	/// </summary>
	public int sweetsThreshold {
		// AsApplyingAsPossible lowers this in place, so running it again without Initialize in
		// between applies the reduction a second time.
		get;
		private set;
	}

	/// <summary>
	/// 敵の出現・接触するY位置の閾値
	/// </summary>
	public int enemyThreshold {
		get;
		private set;
	}

	/// <summary>
	/// 敵のドロップ確率
	/// </summary>
	public Dictionary<BattleSetting.Enemy, float> dropRate {
		// Values are fractions made from DropRate rows by dividing the master value by 100.
		get;
		private set;
	}

	/// <summary>
	/// 敵のアイテムドロップ比率
	/// </summary>
	public Dictionary<BattleSetting.Enemy, Dictionary<BattleSetting.DropSweets, int>> itemWeight {
		// Keyed by enemy, then by sweets type; the inner integers are relative weights taken from
		// ItemWait rows.
		get;
		private set;
	}

	/// <summary>
	/// 前の敵、アイテムが死亡した後、新しく敵、アイテムを出すまでの待機時間
	/// ※お菓子を取ると倍になる
	/// </summary>
	public float firePointNorma {
		// Initialize sets this from the defaults, and a FirePointNorma row later overwrites it
		// with param1 cast to int.
		get;
		private set;
	}

	/// <summary>
	/// お菓子の再出現までの時間
	/// </summary>
	public float sweetsRevivalTime {
		// Set from a SweetsRevivalTime row divided by 100: a master value of 250 becomes 2.5.
		get;
		private set;
	}

	/// <summary>
	/// 敵の再出現までの時間の値
	/// </summary>
	public float enemyRevivalTime {
		get;
		private set;
	}

	/// <summary>
	/// アイテムボックスの再出現までの時間の値
	/// </summary>
	public float itemBoxRevivalTime {
		get;
		private set;
	}

	/// <summary>
	/// アイテムの比率
	/// 各エリアのアイテムの比率　ItemIDの登場順番
	/// ＊レアリティと一致しない。都合上登場順が一致してる。
	/// </summary>
	public Dictionary<int, Dictionary<BattleItemRatio.ItemID, int>> itemRatio {
		// The outer key is an area index; ApplyItemSkill reads indices 0 to 3 whenever any
		// Incidence effect is present, so those four entries must exist before it runs.
		get;
		private set;
	}

	/// <summary>
	/// スキル効果
	/// </summary>
	public Dictionary<EffectBase.Type, float> skillEffect {
		// Effect values by type; ApplySupporterEffect adds to an existing entry instead of
		// replacing it, so two sources of the same type sum.
		get;
		private set;
	}

	/// <summary>
	/// サポーターのレベル
	/// </summary>
	public SupporterLevel supporterLv {
		// Must be assigned before ApplySupporterEffect, which reads its effect4 to effect6
		// parameters; Clear sets it to null.
		get;
		set;
	}

	/// <summary>
	/// バトル中生成された地面のspriteを保持
	/// </summary>
	public Sprite[] groundSprites {
		// Clear nulls each slot but keeps the array, so the length stays five unless a caller
		// assigns a new array.
		get;
		set;
	}

	/// <summary>
	/// A fresh instance starts at 20, but Clear sets it to 0; IsCurrentMission compares it in its
	/// decimal string form.
	/// </summary>
	public int missionID = 20;

	/// <summary>
	/// エリア設定の管理
	/// フロア
	/// </summary>
	public bool[] areaEnabledFlags {
		// Indexed by the zero-based area number from AreaEnabled rows; Initialize and Clear set
		// all 32 entries to false.
		get;
		private set;
	}

	/// <summary>
	/// 初期化パラメタの構造
	/// </summary>
	public struct InitizalizeParameters {

		/// <summary>
		/// メラ化時間
		/// </summary>
		public float fireDuration;

		/// <summary>
		/// お菓子取得から次アイテムボタンが出現する時間
		/// </summary>
		public float firePointNorma;

		/// <summary>
		/// ワープ間隔
		/// </summary>
		public float dashDuration;

		/// <summary>
		/// ハシゴの使用時間
		/// </summary>
		public float ladderDuration;

		/// <summary>
		/// バリアのHP
		/// </summary>
		public int barrierHP;

		/// <summary>
		/// 死亡演出時間
		/// </summary>
		public float deadDuration;

		/// <summary>
		/// お菓子の出現・接触するY位置の閾値
		/// 下半分見えない部分の実際の座標。UI部の高さ分減算して、それを低さで割る
		/// </summary>
		public int sweetsThreshold;

		/// <summary>
		/// 敵の出現・接触するY位置の閾値
		/// 同上
		/// </summary>
		public int enemyThreshold;
	}

	/// <summary>
	/// バトルに関わるパラメータの初期化
	/// </summary>
	/// <param name="defaults">Defaults.</param>
	public void Initialize( InitizalizeParameters defaults ) {
		// Copies the caller's defaults but leaves the dictionaries, revival times and mission ID
		// alone, so values loaded for those earlier are kept. Glide time and triple jump are not
		// in the struct; they start at zero and false and are raised later from skillEffect.
		this.fireDuration = defaults.fireDuration;
		this.dashDuration = defaults.dashDuration;
		this.ladderDuration = defaults.ladderDuration;
		this.barrierHP = defaults.barrierHP;
		this.firePointNorma = defaults.firePointNorma;
		this.glideDuration = 0;
		this.tripleJump = false;
		this.deadDuration = defaults.deadDuration;
		this.sweetsThreshold = defaults.sweetsThreshold;
		this.enemyThreshold = defaults.enemyThreshold;
		// Every area starts disabled, so an area is on only if a later AreaEnabled row turns it
		// on.
		for ( int i = this.areaEnabledFlags.Length - 1; 0 <= i; i-- ) {
			this.areaEnabledFlags[i] = false;
		}
	}

	/// <summary>
	/// バトルに関わるパラメータのロード
	/// </summary>
	public void ApplyRunParameter() {
		// Order matters: the first steps fill the base values, skillEffect and the item ratios, so
		// AsApplyingAsPossible and ApplyItemSkill see the totals. Because AsApplyingAsPossible
		// adds to the stored durations, running this sequence twice without Initialize in between
		// stacks the bonuses.
		ApplyRunSetting();
		ApplySupporterEffect();
		ApplyCosplayEffect();
		ApplyItemRatio();
		AsApplyingAsPossible();
		ApplyItemSkill();
	}

	/// <summary>
	/// マスターデータからバトルに関するパラメータを設定
	/// </summary>
	public void ApplyRunSetting() {
		// When the lookup gives no usable controller the method returns before reading any row, so
		// even rows that only touch this object's own fields are skipped.
		BattleGroundController bgc = RefCache.Get<BattleGroundController>( "BattleGroundController" );
		if ( !bgc ) return;

		// Rows are applied in list order, so a later row with the same key overwrites an earlier
		// one.
		List<Dictionary<string, string>> settings = GameData.masterData.GetList( "battle_setting" );
		if ( settings == null ) return;
		// foreach converts each raw row dictionary to BattleSetting with an explicit cast.
		foreach ( BattleSetting s in settings ) {
			switch ( s.setting_id ) {
				case BattleSetting.SettingType.GroupWait:
					{
						// param2 is one-based here; subtracting one gives the array index, so area
						// 1 updates groups[0].
						int missionID = (int)s.param1;
						int area = (int)s.param2 - 1;
						int weight = (int)s.param3;
						// The local missionID hides the field of the same name: the group is
						// picked by the row's param1, not by this.missionID.
						BattleGroundController.GroupSetting groupSetting = bgc.settings.Find( e => e.missionTypeID == missionID );

						// A missing mission group skips only this row; later rows are still
						// applied.
						if ( groupSetting == null ) break;

						// An area past the end of the group array is ignored for this row.
						if ( area < groupSetting.groups.Length ) {
							groupSetting.groups[area].weight = weight;
						}
						break;
					}
				case BattleSetting.SettingType.ItemBoxGroupWait:
					{
						int area = (int)s.param2 - 1;
						int weight = (int)s.param3;
						// Every item box row targets the one itemBoxGroupSettings object, whatever
						// mission is current.
						BattleGroundController.GroupSetting groupSetting = bgc.itemBoxGroupSettings;

						// A missing item box group stops processing of all remaining rows.
						if ( groupSetting == null ) return;

						if ( area < groupSetting.groups.Length ) {
							groupSetting.groups[area].weight = weight;
						}
						break;
					}
				case BattleSetting.SettingType.AreaEnabled:
					{
						// Unlike the group rows, this area number is used as given: param1 3 sets
						// areaEnabledFlags[3].
						int area = (int)s.param1;
						int enabled = (int)s.param2;

						if ( area < this.areaEnabledFlags.Length ) {
							// Any non-zero param2 enables the area; 0 disables it.
							this.areaEnabledFlags[ area ] = !( enabled == 0 );
						}

						break;
					}
				case BattleSetting.SettingType.DropRate:
					{
						int enemyId = (int)s.param1;
						// Any integer casts to the enum, so an ID with no named member still
						// becomes a key.
						BattleSetting.Enemy enemy = (BattleSetting.Enemy)enemyId;
						// Percent to fraction: a master value of 30 is stored as 0.3.
						this.dropRate[enemy] = s.param2 / 100.0f;
						break;
					}
				case BattleSetting.SettingType.ItemWait:
					{
						int enemyId = (int)s.param1;
						int itemId = (int)s.param2;

						BattleSetting.Enemy enemy = (BattleSetting.Enemy)enemyId;
						BattleSetting.DropSweets sweets = (BattleSetting.DropSweets)itemId;
						// The inner map is created the first time an enemy appears, so weights
						// from several rows for the same enemy gather in one map.
						if ( !this.itemWeight.ContainsKey( enemy ) ) {
							this.itemWeight[enemy] = new Dictionary<BattleSetting.DropSweets, int>();
						}
						Dictionary<BattleSetting.DropSweets, int> weight = this.itemWeight[enemy];
						weight[sweets] = (int)s.param3;
						this.itemWeight[enemy] = weight;
						break;
					}
				case BattleSetting.SettingType.FirePointNorma:
					this.firePointNorma = (int)s.param1;
					break;
				case BattleSetting.SettingType.SweetsRevivalTime:
					// Each revival time divides the master value by 100: 150 becomes 1.5.
					this.sweetsRevivalTime = s.param1 / 100.0f;
					break;
				case BattleSetting.SettingType.EnemyRevivalTime:
					this.enemyRevivalTime = s.param1 / 100.0f;
					break;
				case BattleSetting.SettingType.ItemBoxRevivalTime:
					this.itemBoxRevivalTime = s.param1 / 100.0f;
					break;
			}
		}
	}

	/// <summary>
	/// サポーター効果の属性値
	/// バトルに関わる値を変更する
	/// </summary>
	public void ApplySupporterEffect() {
		// A character ID that parses to 0 adds no supporter effect at all.
		string id = GameData.userData.GetString( Api.Key.EquipCharacterID );
		if ( int.Parse( id ) == 0 ) {
			return;
		}
		// Takes the first supporter_effect row whose character_id string equals the equipped ID
		// and converts it to SupporterEffect.
		SupporterEffect se = (SupporterEffect)GameData.masterData.GetList( "supporter_effect" ).Find( s => { return s["character_id"] == id; } );

		// Slots 4, 5 and 6 each add to the running total for their effect type, so two slots with
		// the same type sum. The level parameter is floored first: 2.7 is passed as 2.
		if ( skillEffect.ContainsKey( se.effect4 ) ) {
			skillEffect[se.effect4] += se.CalcSupproterEffectIndex( 4, Mathf.FloorToInt( supporterLv.effect4_param ) );
		} else {
			skillEffect[se.effect4] = se.CalcSupproterEffectIndex( 4, Mathf.FloorToInt( supporterLv.effect4_param ) );
		}
		if ( skillEffect.ContainsKey( se.effect5 ) ) {
			skillEffect[se.effect5] += se.CalcSupproterEffectIndex( 5, Mathf.FloorToInt( supporterLv.effect5_param ) );
		} else {
			skillEffect[se.effect5] = se.CalcSupproterEffectIndex( 5, Mathf.FloorToInt( supporterLv.effect5_param ) );
		}
		if ( skillEffect.ContainsKey( se.effect6 ) ) {
			skillEffect[se.effect6] += se.CalcSupproterEffectIndex( 6, Mathf.FloorToInt( supporterLv.effect6_param ) );
		} else {
			skillEffect[se.effect6] = se.CalcSupproterEffectIndex( 6, Mathf.FloorToInt( supporterLv.effect6_param ) );
		}
	}

	/// <summary>
	/// 各変数を初期状態に戻す。
	/// シーン開始の時系列から、ロードしなかった値を上書きしないように
	/// </summary>
	public void Clear() {
		// Resets the values set up between battles; the three revival times are not touched here
		// and keep their last loaded values until new rows overwrite them.
		this.glideDuration = 0.0f;
		this.fireDuration = 0.0f;
		this.dashDuration = 0.0f;
		this.ladderDuration = 0.0f;
		this.barrierHP = 0;
		this.tripleJump = false;
		this.deadDuration = 0.0f;
		this.sweetsThreshold = 0;
		this.enemyThreshold = 0;
		this.dropRate.Clear();
		this.itemWeight.Clear();
		this.firePointNorma = 0.0f;
		this.itemRatio.Clear();
		// Goes to 0, not back to the initial 20.
		this.missionID = 0;
		// After this, supporterLv has to be assigned again before ApplySupporterEffect reads it.
		this.supporterLv = null;
		for ( int i = this.areaEnabledFlags.Length - 1; 0 <= i; i-- ) {
			this.areaEnabledFlags[i] = false;
		}
		// Slots are nulled in place instead of replacing the array, so any code holding this array
		// sees the cleared slots.
		for ( int i = this.groundSprites.Length - 1; 0 <= i; i-- ) {
			this.groundSprites[i] = null;
		}
		this.skillEffect.Clear();

	}

	/// <summary>
	/// スクリーン設定値を適応できるだけする。
	/// バトル直前、ドロップした時
	/// </summary>
	void AsApplyingAsPossible() {
		// Takes the local player's status from the slot in myStatus, adjusts it from skillEffect,
		// and stores it back into the same slot at the end.
		PlayersManager pm = PlayersManager.instance;
		byte side = pm.myStatus.slot;
		PlayersManager.BattleStatus bs = pm.battleStatus[side];

		// Each bonus is added to this object's stored duration as well as copied into bs, so the
		// sum persists: ladderDuration 3 with TimePlus_Ladder 1.5 becomes 4.5.
		if ( this.skillEffect.ContainsKey( EffectBase.Type.TimePlus_Ladder ) ) {
			this.ladderDuration += this.skillEffect[EffectBase.Type.TimePlus_Ladder];
		}
		bs.ladderDuration = this.ladderDuration;

		if ( this.skillEffect.ContainsKey( EffectBase.Type.TimePlus_Rocket ) ) {
			this.dashDuration += this.skillEffect[EffectBase.Type.TimePlus_Rocket];
		}
		bs.dashDuration = this.dashDuration;

		if ( this.skillEffect.ContainsKey( EffectBase.Type.Skill_Gliding ) ) {
			this.glideDuration += this.skillEffect[EffectBase.Type.Skill_Gliding];
		}
		bs.glideDuration = this.glideDuration;

		if ( this.skillEffect.ContainsKey( EffectBase.Type.Skill_TripleJump ) ) {
			this.tripleJump = true;
		}
		bs.tripleJump = this.tripleJump;

		if ( this.skillEffect.ContainsKey( EffectBase.Type.TimePlus_Fire ) ) {
			this.fireDuration += this.skillEffect[EffectBase.Type.TimePlus_Fire];
		}
		// The fire duration goes into the status field named unrivalDuration.
		bs.unrivalDuration = this.fireDuration;

		if ( this.skillEffect.ContainsKey( EffectBase.Type.ThresholdDown_Sweets ) ) {
			// The effect value is the fraction removed: threshold 200 with 0.25 gives 200 - 50 =
			// 150, then floored to an int. A value of 1 or more gives 0 or less.
			float temp = this.sweetsThreshold - this.sweetsThreshold * this.skillEffect[EffectBase.Type.ThresholdDown_Sweets];
			this.sweetsThreshold = Mathf.FloorToInt( temp );
		}
		// The thresholds stay on this object; bs is not given them here.
		if ( this.skillEffect.ContainsKey( EffectBase.Type.ThresholdDown_Enemy ) ) {
			float temp = this.enemyThreshold - this.enemyThreshold * this.skillEffect[EffectBase.Type.ThresholdDown_Enemy];
			this.enemyThreshold = Mathf.FloorToInt( temp );
		}
		// The barrier effect sets bs.barrierHP directly, floored, replacing the old value; when
		// both barrier effects exist, the x2 check runs last and its value wins.
		if ( this.skillEffect.ContainsKey( EffectBase.Type.Starting_Barrier ) ) {
			int temp = Mathf.FloorToInt( this.skillEffect[EffectBase.Type.Starting_Barrier] );
			bs.barrierHP = temp;
		}
		if ( this.skillEffect.ContainsKey( EffectBase.Type.Starting_Barrier_x2 ) ) {
			int temp = Mathf.FloorToInt( this.skillEffect[EffectBase.Type.Starting_Barrier_x2] );
			bs.barrierHP = temp;
		}

		// Stores the adjusted status back into the manager's slot.
		pm.battleStatus[side] = bs;

	}


	/// <summary>
	/// マスターデータから利用したスキル効果値を対応させて設定
	/// スキル効果値
	/// </summary>
	void ApplyItemSkill() {
		// Each Incidence effect raises its target items in areas 0 to 3 and lowers every other
		// item there. With one target and 7 items, Ladder +12 gives Ladder +12 and each other item
		// -(int)(12 / 6) = -2, so the area total stays the same.
		if ( this.skillEffect.ContainsKey( EffectBase.Type.Incidence_Ladder ) ) {
			for ( int i = 0; i < 4; i++ ) {

				// Keys are copied into a list so values can be changed while looping over the copy
				// instead of the live dictionary.
				var work = new List<BattleItemRatio.ItemID>( this.itemRatio[i].Keys );
				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.Ladder ) {
						this.itemRatio[i][a] += (int)this.skillEffect[EffectBase.Type.Incidence_Ladder];
					} else {
						// Float division happens before the int cast: +10 over 6 other items gives
						// 1.67, cut to 1, so the others lose 6 in total while Ladder gains 10.
						this.itemRatio[i][a] += -(int)( this.skillEffect[EffectBase.Type.Incidence_Ladder] / ( itemRatio[i].Count - 1 ) );
					}
				}
			}
		}

		if ( this.skillEffect.ContainsKey( EffectBase.Type.Incidence_Confeito ) ) {
			for ( int i = 0; i < 4; i++ ) {

				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );
				foreach ( var a in work ) {
					// Paired items, L and S, each gain the full value, and the others share twice
					// the value divided by count - 1: with 8 items and +9, each pair member gains
					// 9 and each of the 6 others loses (int)(18 / 7) = 2.
					if ( a == BattleItemRatio.ItemID.ConfeitoL || a == BattleItemRatio.ItemID.ConfeitoS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_Confeito];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_Confeito] * 2 / ( itemRatio[i].Count - 1 ) );
					}
				}


			}

		}

		if ( this.skillEffect.ContainsKey( EffectBase.Type.Incidence_Candy ) ) {

			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( this.itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.CandyL || a == BattleItemRatio.ItemID.CandyS ) {
						this.itemRatio[i][a] += (int)this.skillEffect[EffectBase.Type.Incidence_Candy];
					} else {
						this.itemRatio[i][a] += -(int)( this.skillEffect[EffectBase.Type.Incidence_Candy] * 2 / ( itemRatio[i].Count - 1 ) );
					}
				}


			}
		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_Cookie ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.CookieL || a == BattleItemRatio.ItemID.CookieS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_Cookie];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_Cookie] * 2 / ( itemRatio[i].Count - 1 ) );
					}
				}


			}


		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_Dount ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.DonutL || a == BattleItemRatio.ItemID.DonutS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_Dount];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_Dount] * 2 / ( itemRatio[i].Count - 1 ) );
					}
				}


			}


		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_Cake ) ) {
			for ( int i = 0; i < 4; i++ ) {

				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.CakeL || a == BattleItemRatio.ItemID.CakeS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_Cake];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_Cake] * 2 / ( itemRatio[i].Count - 1 ) );
					}
				}


			}


		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_AllSweets ) ) {
			for ( int i = 0; i < 4; i++ ) {

				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.AllSweetsL || a == BattleItemRatio.ItemID.AllSweetsS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_AllSweets];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_AllSweets] * 2 / ( itemRatio[i].Count - 1 ) );
					}
				}


			}

		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_Rocket ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					// Single-item effects such as Rocket, Barrier and the speed items use the
					// value once, like Ladder, while paired ones like Banana double it.
					if ( a == BattleItemRatio.ItemID.Rocket ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_Rocket];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_Rocket] / ( itemRatio[i].Count - 1 ) );
					}
				}

			}
		}



		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_Barrier ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.Barrier ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_Barrier];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_Barrier] / ( itemRatio[i].Count - 1 ) );
					}
				}

			}
		}



		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_Banana ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.BananaL || a == BattleItemRatio.ItemID.BananaS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_Banana];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_Banana] * 2 / ( itemRatio[i].Count - 1 ) );
					}
				}

			}
		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_SpeedUpL ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.SpeedUpL ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_SpeedUpL];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_SpeedUpL] / ( itemRatio[i].Count - 1 ) );
					}
				}

			}
		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_SpeedUpM ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.SpeedUpM ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_SpeedUpM];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_SpeedUpM] / ( itemRatio[i].Count - 1 ) );
					}
				}

			}
		}



		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_SpeedUpS ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.SpeedUpS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_SpeedUpS];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_SpeedUpS] / ( itemRatio[i].Count - 1 ) );
					}
				}
			}

		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_SpeedDownL ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.SpeedDownL ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_SpeedDownL];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_SpeedDownL] / ( itemRatio[i].Count - 1 ) );
					}
				}
			}
		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_SpeedDownM ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.SpeedDownM ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_SpeedDownM];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_SpeedDownM] / ( itemRatio[i].Count - 1 ) );
					}
				}
			}
		}

		if ( skillEffect.ContainsKey( EffectBase.Type.Incidence_SpeedDownS ) ) {
			for ( int i = 0; i < 4; i++ ) {
				var work = new List<BattleItemRatio.ItemID>( itemRatio[i].Keys );

				foreach ( var a in work ) {
					if ( a == BattleItemRatio.ItemID.SpeedDownS ) {
						itemRatio[i][a] += (int)skillEffect[EffectBase.Type.Incidence_SpeedDownS];
					} else {
						itemRatio[i][a] += -(int)( skillEffect[EffectBase.Type.Incidence_SpeedDownS] / ( itemRatio[i].Count - 1 ) );
					}
				}
			}
		}




		String temp = "========Skill End=========\n";

		foreach ( var a in this.skillEffect.Keys ) {
			temp += "Skill : " + a + "  value : " + skillEffect[a] + "\n";
		}
		temp += "=========Ratio========\n";
		foreach ( var a in this.itemRatio[0].Keys ) {
			temp += "Item : " + a + "   rank  0  : " + this.itemRatio[0][a] + "   1 : " + this.itemRatio[1][a] + "\n";
		}


		// Each Equip effect present puts its item on the item button; the checks run in a fixed
		// order, so when several are present the ItemSet calls follow that order.
		ItemButton itembtn = RefCache.Get<ItemButton>( "ItemButton" );
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_AllSweetsL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.AllSweetsL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_AllSweetsS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.AllSweetsS );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_BananaL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.BananaL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_BananaS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.BananaS );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_CakeL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.CakeL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_CakeS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.CakeS );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_CandyL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.CandyL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_CandyS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.CandyS );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_ConfeitoL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.ConfeitoL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_ConfeitoS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.ConfeitoS );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_CookieL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.CookieL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_CookieS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.CookieS );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_DonutL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.DonutL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_DonutS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.DonutS );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_Ladder ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.Ladder );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_Rocket ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.Rocket );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_SpeedUpL ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.SpeedUpL );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_SpeedUpM ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.SpeedUpM );
		}
		if ( skillEffect.ContainsKey( EffectBase.Type.Equip_SpeedUpS ) ) {

			itembtn.ItemSet( (int)BattleItemRatio.ItemID.SpeedUpS );
		}


	}

	private static bool IsCommonMission( Dictionary<string, string> s ) {
		// Matches rows whose mission_type_id is exactly the string "0"; a row without that key
		// throws from the dictionary indexer.
		return s["mission_type_id"] == "0";
	}

	private bool IsCurrentMission( Dictionary<string, string> s ) {
		// Compares against missionID in its decimal string form, so missionID 20 matches "20" but
		// not "020".
		return s["mission_type_id"] == this.missionID.ToString();
	}
}
