/*
 * Parses one supporter's effect master row into six effect-type slots and converts raw effect
 * parameters into usable values. The slots form two groups of three: slots 1–3 are reported by
 * EffectIdList and slots 4–6 by BattleEffectIdList. CalcSupproterEffectIndex picks a slot by
 * number and runs the caller's parameter through CalcEffectParam. That method either scales the
 * value as a percentage or passes it through, depending on the slot's effect type. Rows from
 * MasterData.GetList can be assigned directly to this type through the implicit conversion at the
 * end.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// [サポーター・エフェクトマスタ取得データ]
/// </summary>
public class SupporterEffect : RecordBase<SupporterEffect>
{
	/// <summary>
	/// マスターデータ取得
	/// </summary>
	/// <param name="record"></param>
	public SupporterEffect(Dictionary<string, string> record) {
		// Every column is required: a missing key throws KeyNotFoundException and non-numeric text
		// throws FormatException.
		character_id = int.Parse(record["character_id"]);
		rare = int.Parse(record["rare"]);
		// The enum cast does not check the number, so a value with no named member is stored as is
		// and later falls to the pass-through return in CalcEffectParam.
		effect1 = (EffectBase.Type)int.Parse(record["effect1"]);
		effect2 = (EffectBase.Type)int.Parse(record["effect2"]);
		effect3 = (EffectBase.Type)int.Parse(record["effect3"]);
		effect4 = (EffectBase.Type)int.Parse(record["effect4"]);
		effect5 = (EffectBase.Type)int.Parse(record["effect5"]);
		effect6 = (EffectBase.Type)int.Parse(record["effect6"]);
	}

	// サポーターID
	public int character_id { get; private set; }
	// レアリティ
	public int rare { get; private set; }
	// エフェクトの種類１
	public EffectBase.Type effect1 { get; private set; }
	// エフェクトの種類２
	public EffectBase.Type effect2 { get; private set; }
	// エフェクトの種類３
	public EffectBase.Type effect3 { get; private set; }
	// エフェクトの種類４
	public EffectBase.Type effect4 { get; private set; }
	// エフェクトの種類５
	public EffectBase.Type effect5 { get; private set; }
	// エフェクトの種類６
	public EffectBase.Type effect6 { get; private set; }

	// エフェクトの値取得
	float CalcEffectParam(EffectBase.Type type, float param)
	{
		// Types fall into two groups: percentage effects are divided by 100, and count or flag
		// effects keep their raw value.
		switch(type)
		{
		// %効果は100で割った値
		case EffectBase.Type.ScoreUp_Sweets:
		case EffectBase.Type.ScoreUp_DropSweets:
		case EffectBase.Type.ScoreUp_Enemy:
		case EffectBase.Type.ScoreUp_Spin:
		case EffectBase.Type.TimePlus_Ladder:
		case EffectBase.Type.TimePlus_Magnet:
		case EffectBase.Type.TimePlus_Rocket:
		case EffectBase.Type.Starting_Rocket:
		case EffectBase.Type.RateUp_DropSweets:
		case EffectBase.Type.ScoreUp_Perfect:
		case EffectBase.Type.TimePlus_Fire:
		case EffectBase.Type.ScoreUp_DropSweetsAndGem:
		case EffectBase.Type.ScoreUpPlus_Sweets:
		case EffectBase.Type.ScoreUpPlus_DropSweets:
		case EffectBase.Type.ScoreUpPlus_Enemy:
		case EffectBase.Type.ScoreUpPlus_Spin:
		case EffectBase.Type.ScoreUpPlus_Perfect:
		case EffectBase.Type.Last_Spurt:
		case EffectBase.Type.CosHeartScoreUp_1:
		case EffectBase.Type.CosHeartScoreUp_2:
		case EffectBase.Type.CosBuriBuriScoreUp_1:
		case EffectBase.Type.CosBuriBuriScoreUp_2:
		case EffectBase.Type.Starting_Ladder:
		case EffectBase.Type.NoFire_SweetsScorex10:
		case EffectBase.Type.FirstDashUp:
		case EffectBase.Type.ScoreUp_Confetties:
		case EffectBase.Type.ScoreUp_Candys:
		case EffectBase.Type.ScoreUp_Cookies:
		case EffectBase.Type.ScoreUp_Donuts:
		case EffectBase.Type.ScoreUp_Cakes:
		case EffectBase.Type.ScoreUp_CottonCandy:
		case EffectBase.Type.ScoreUp_Macaron:
		case EffectBase.Type.Starting_Gigantic:
		case EffectBase.Type.GetMedal_Up:
		case EffectBase.Type.TimePlus_Giant:
		case EffectBase.Type.DropObject_Grilled:
		case EffectBase.Type.ScoreUp_Grilled:
		case EffectBase.Type.Starting_Grilled:
		case EffectBase.Type.Starting_Shadow:
		case EffectBase.Type.TimePlus_Shadow:
		case EffectBase.Type.ScoreUp_Sweets_Shadow:
		case EffectBase.Type.ScoreUp_Enemy_Shadow:
		case EffectBase.Type.ScoreUp_Perfect_Shadow:
		case EffectBase.Type.ScoreUp_Spin_Shadow:
		case EffectBase.Type.Incidence_Chocobi:
		case EffectBase.Type.ThresholdDown_Sweets:
		case EffectBase.Type.ThresholdDown_Enemy:
			// For every percentage type listed above, a stored 25 becomes 0.25 and 150 becomes
			// 1.5.
			return param/100.0f;
		// そのままの値
		case EffectBase.Type.AddScore_Jump:
		case EffectBase.Type.AddScore_DoubleJump:
		case EffectBase.Type.Starting_Barrier:
		case EffectBase.Type.Skill_Gliding:
		case EffectBase.Type.Defeat_Magnet:
		case EffectBase.Type.Defeat_Rocket:
		case EffectBase.Type.Defeat_Ladder:
		case EffectBase.Type.Defeat_Barrier:
		case EffectBase.Type.Resist_Onion:
		case EffectBase.Type.Resist_Pimento:
		case EffectBase.Type.Resist_BlackCloud:
		case EffectBase.Type.Resist_Gas:
		case EffectBase.Type.AddScore_Pimento:
		case EffectBase.Type.Resist_Spin:
		case EffectBase.Type.BarUp_FireMode:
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
		case EffectBase.Type.BarUp_FireMode_x2:
		case EffectBase.Type.Resist_RedPimento:
		case EffectBase.Type.Resist_YellowPimento:
		case EffectBase.Type.AddScore_Distance100m:
		case EffectBase.Type.AddScore_Distance500m:
		case EffectBase.Type.AddScore_Distance1000m:
		case EffectBase.Type.Donuts_CoinChange:
		case EffectBase.Type.Cakes_CoinChange:
		case EffectBase.Type.Cookies_CoinChange:
		case EffectBase.Type.Chocobi_CoinChange:
		case EffectBase.Type.Confetties_CoinChange:
		case EffectBase.Type.Candys_CoinChange:
		case EffectBase.Type.CottonCandy_CoinChange:
		case EffectBase.Type.Macaron_CoinChange:
		case EffectBase.Type.Donuts_ExpChange:
		case EffectBase.Type.Cakes_ExpChange:
		case EffectBase.Type.Cookies_ExpChange:
		case EffectBase.Type.Chocobi_ExpChange:
		case EffectBase.Type.Confetties_ExpChange:
		case EffectBase.Type.Candys_ExpChange:
		case EffectBase.Type.CottonCandy_ExpChange:
		case EffectBase.Type.Macaron_ExpChange:
		case EffectBase.Type.SingleJumpUp:
		case EffectBase.Type.Item_ChangeRocket:
		case EffectBase.Type.Item_ChangeMagnet:
		case EffectBase.Type.Item_ChangeLadder:
		case EffectBase.Type.LongPress_Jump:
		case EffectBase.Type.EnemyCrushAddMedal:
		case EffectBase.Type.Resist_GreenPimento:
		case EffectBase.Type.Item_ChangeGiant:
		case EffectBase.Type.Defeat_Giant:
		case EffectBase.Type.AddScore_Cactus:
		case EffectBase.Type.Resist_Cactus:
		case EffectBase.Type.AddScore_Grilled:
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
		case EffectBase.Type.Resist_Carrot:
		case EffectBase.Type.Resist_Broccoli:
		case EffectBase.Type.Resist_Tomato:
		case EffectBase.Type.Resist_Eggplant:
		case EffectBase.Type.Resist_Pumpkin:
		case EffectBase.Type.AddScore_Carrot:
		case EffectBase.Type.AddScore_Broccoli:
		case EffectBase.Type.AddScore_Tomato:
		case EffectBase.Type.AddScore_Eggplant:
		case EffectBase.Type.AddScore_Pumpkin:
		case EffectBase.Type.Resist_Soldier:
		case EffectBase.Type.AddScore_Soldier:
		case EffectBase.Type.Incidence_Rocket:
		case EffectBase.Type.Incidence_Ladder:
		case EffectBase.Type.Incidence_Barrier:
		case EffectBase.Type.Incidence_Confeito:
		case EffectBase.Type.Incidence_Candy:
		case EffectBase.Type.Incidence_Cookie:
		case EffectBase.Type.Incidence_Dount:
		case EffectBase.Type.Incidence_Cake:
		case EffectBase.Type.Incidence_AllSweets:
		case EffectBase.Type.Incidence_SpeedUpS:
		case EffectBase.Type.Incidence_SpeedUpM:
		case EffectBase.Type.Incidence_SpeedUpL:
		case EffectBase.Type.Incidence_SpeedDownS:
		case EffectBase.Type.Incidence_SpeedDownM:
		case EffectBase.Type.Incidence_SpeedDownL:
		case EffectBase.Type.Incidence_Banana:
			// The types listed here are returned unchanged, so a parameter of 3 stays 3.0.
			return param;
		}
		// Types in neither list, including undefined numbers, also come back unchanged.
		return param;
	}

	/// <summary>
	/// エフェクト結果を返す
	/// </summary>
	/// <returns>The supproter effect index.</returns>
	/// <param name="index">Index.</param>
	/// <param name="param">Parameter.</param>
	public float CalcSupproterEffectIndex(int index, int param) {
		EffectBase.Type targetEffect;
		// Slots 2 through 6 map to their own effect. Any other index, including 0, 1, 7 or a
		// negative number, falls to the default and uses effect1.
		switch( index ) {
			case 6: targetEffect = effect6; break;
			case 5: targetEffect = effect5; break;
			case 4: targetEffect = effect4; break;
			case 3: targetEffect = effect3; break;
			case 2: targetEffect = effect2; break;
			default: targetEffect = effect1; break;
		}
		// The int parameter widens to float before scaling. For example, index 3 with effect3 set
		// to ScoreUp_Sweets and param 150 returns 1.5.
		return CalcEffectParam(targetEffect, param);
	}
	
	/// <summary>
	/// エフェクトIDリストを返す
	/// </summary>
	/// <returns>The id list.</returns>
	public List<int> EffectIdList()
	{
		List<int> effectTypes = new List<int>();

		// Enum values compare by their underlying number, so a slot holding 0 or a negative value
		// is left out. The list keeps slot order and may be empty.
		if( effect1 > 0 ) effectTypes.Add((int)effect1);
		if( effect2 > 0 ) effectTypes.Add((int)effect2);
		if( effect3 > 0 ) effectTypes.Add((int)effect3);

		return effectTypes;
	}
	
	/// <summary>
	/// バトルエフェクトIDリストを返す
	/// </summary>
	/// <returns>The id list.</returns>
	public List<int> BattleEffectIdList()
	{
		List<int> effectTypes = new List<int>();
		
		// Same rule as EffectIdList, but over slots 4 to 6.
		if( effect4 > 0 ) effectTypes.Add((int)effect4);
		if( effect5 > 0 ) effectTypes.Add((int)effect5);
		if( effect6 > 0 ) effectTypes.Add((int)effect6);

		return effectTypes;
	}

	/// <summary>
	/// キャスト
	/// </summary>
	/// <returns>クラス</returns>
	/// <param name="record">データ</param>
	public static implicit operator SupporterEffect(Dictionary<string, string> record)
	{
		// The conversion lets a Dictionary<string, string> row be assigned or cast to this type. A
		// null row throws inside the constructor.
		return new SupporterEffect(record);
	}
}
