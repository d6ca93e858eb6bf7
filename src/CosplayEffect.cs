/*
 * Wraps one master-data row describing an effect attached to a card, and turns it into
 * level-scaled numbers and display text. The constructor parses the row's integer columns.
 * CalcCosplayEffect grows the base value linearly with level and, depending on the effect type,
 * divides it by 100 or leaves it raw. GetEffectParamFirstEffectView looks up the matching
 * effect_base, effect_view_target and effect_view rows in GameData.masterData and formats that
 * number with a unit. The implicit conversion lets any row dictionary stand wherever a
 * CosplayEffect is expected.
 */
using System;
using System.Collections.Generic;

public class CosplayEffect : RecordBase<CosplayEffect>
{
	/// <summary>
	/// Each column is read by key and parsed with int.Parse, so a row missing a key throws
	/// KeyNotFoundException and an empty or non-integer value throws FormatException; no column
	/// gets a default.
	/// </summary>
	public CosplayEffect(Dictionary<string, string> record)
	{
		card_id = int.Parse(record["card_id"]);
		id = int.Parse(record["id"]);
		effect_id = int.Parse(record["effect_id"]);
		effect_param_base = int.Parse(record["effect_param_base"]);
		effect_param_lv = int.Parse(record["effect_param_lv"]);
	}

	public int card_id { get; private set; }

	public int id { get; private set; }

	/// <summary>
	/// Numeric value of an EffectBase.Type; it is cast to that enum in CalcCosplayEffect and
	/// compared as an int against effect_base and effect_view_target rows.
	/// </summary>
	public int effect_id { get; private set; }

	/// <summary>
	/// Value at level 1; effect_param_lv is added once for each level above 1.
	/// </summary>
	public int effect_param_base { get; private set; }

	public int effect_param_lv { get; private set; }

	/// <summary>
	/// The value is linear in level: base + lv * (level - 1), summed in int arithmetic before
	/// conversion to float, so level 1 yields the base alone and level 0 subtracts one step. The
	/// case list the type sits in decides the scaling, not its numeric range: Incidence_Chocobi and
	/// ThresholdDown_* are divided by 100 while the other Incidence_* types are not. A type in
	/// neither list yields 0, including every type from 10010 to 10200 and any id absent from the
	/// enum.
	/// </summary>
	public float CalcCosplayEffect(int level)
	{
		float num = 0.0f;
		switch ((EffectBase.Type)effect_id)
		{
		// Divided by 100: with base 500, lv 50 and level 3 the sum is 500 + 50 * 2 = 600, and the
		// result is 6.0.
		case EffectBase.Type.ScoreUp_Sweets:
		case EffectBase.Type.ScoreUp_DropSweets:
		case EffectBase.Type.ScoreUp_Enemy:
		case EffectBase.Type.ScoreUp_Spin:
		case EffectBase.Type.TimePlus_Ladder:
		case EffectBase.Type.TimePlus_Magnet:
		case EffectBase.Type.TimePlus_Rocket:
		case EffectBase.Type.Starting_Rocket:
		case EffectBase.Type.RateUp_DropSweets:
		case EffectBase.Type.Skill_Gliding:
		case EffectBase.Type.ScoreUp_Perfect:
		case EffectBase.Type.TimePlus_Fire:
		case EffectBase.Type.DropObject_Gem:
		case EffectBase.Type.ScoreUp_DropSweetsAndGem:
		case EffectBase.Type.ScoreUpPlus_Sweets:
		case EffectBase.Type.ScoreUpPlus_DropSweets:
		case EffectBase.Type.ScoreUpPlus_Enemy:
		case EffectBase.Type.ScoreUpPlus_Spin:
		case EffectBase.Type.ScoreUpPlus_Perfect:
		case EffectBase.Type.DropObject_RedPant:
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
			num = (float)(effect_param_base + effect_param_lv * (level - 1));
			return num / 100f;
		// Returned unscaled: the same base 500, lv 50 and level 3 give 600.0.
		case EffectBase.Type.AddScore_Jump:
		case EffectBase.Type.AddScore_DoubleJump:
		case EffectBase.Type.Starting_Barrier:
		case EffectBase.Type.Skill_TripleJump:
		case EffectBase.Type.AddScore_Distance10m:
		case EffectBase.Type.FallObject_Heart:
		case EffectBase.Type.Defeat_Magnet:
		case EffectBase.Type.Defeat_Rocket:
		case EffectBase.Type.Defeat_Ladder:
		case EffectBase.Type.Defeat_Barrier:
		case EffectBase.Type.FallObject_BuriBuri:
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
		case EffectBase.Type.Equip_Rocket:
		case EffectBase.Type.Equip_Ladder:
		case EffectBase.Type.Starting_Barrier_x2:
		case EffectBase.Type.Equip_ConfeitoS:
		case EffectBase.Type.Equip_ConfeitoL:
		case EffectBase.Type.Equip_CandyS:
		case EffectBase.Type.Equip_CandyL:
		case EffectBase.Type.Equip_CookieS:
		case EffectBase.Type.Equip_CookieL:
		case EffectBase.Type.Equip_DonutS:
		case EffectBase.Type.Equip_DonutL:
		case EffectBase.Type.Equip_CakeS:
		case EffectBase.Type.Equip_CakeL:
		case EffectBase.Type.Equip_AllSweetsS:
		case EffectBase.Type.Equip_AllSweetsL:
		case EffectBase.Type.Equip_SpeedUpS:
		case EffectBase.Type.Equip_SpeedUpM:
		case EffectBase.Type.Equip_SpeedUpL:
		case EffectBase.Type.Equip_BananaS:
		case EffectBase.Type.Equip_BananaL:
		case EffectBase.Type.AddEventPoint_EventUFO:
			num = (float)(effect_param_base + effect_param_lv * (level - 1));
			return num;
		// num is still 0 here.
		default:
			return num;
		}
	}

	public bool isAloneEffect()
	{
		return !isBattleEffect();
	}

	/// <summary>
	/// Decided by the row's own id, not by its effect type: an id of 10 or less counts as alone,
	/// and 11 or more counts as battle. isAloneEffect is exactly the complement.
	/// </summary>
	public bool isBattleEffect()
	{
		return id > 10;
	}

	public bool isGalaxySpecialEffect()
	{
		// 20010 is the numeric value of EffectBase.Type.AddEventPoint_EventUFO.
		return effect_id == 20010;
	}

	/// <summary>
	/// Three lookups chain together: the effect_base row supplies the unit, the effect_view_target
	/// row for this effect_id supplies an effect_view_id, and that id is matched against the
	/// effect_view rows' effect_view_target_id column. Each Find takes the first matching row, and
	/// each dictionary is converted through the target type's conversion operator. lv goes straight
	/// into CalcCosplayEffect; that result times ViewFactor is printed with the unit appended and
	/// no separator.
	/// </summary>
	public string GetEffectParamFirstEffectView(int lv)
	{
		EffectBase effectBase = (EffectBase)GameData.masterData.GetList("effect_base").Find((Dictionary<string, string> d) => d["effect_id"].ToInt() == effect_id);
		EffectViewTarget effectViewTarget = (EffectViewTarget)GameData.masterData.GetList("effect_view_target").Find((Dictionary<string, string> d) => d["effect_id"].ToInt() == effect_id);
		EffectView effectView = (EffectView)GameData.masterData.GetList("effect_view").Find((Dictionary<string, string> d) => d["effect_view_target_id"].ToInt() == effectViewTarget.effect_view_id);
		if (effectView.IsViewParameter())
		{
			return string.Format("{0}{1}", (float)CalcCosplayEffect(lv) * effectView.ViewFactor(), effectBase.unit);
		}
		// When the view does not show parameters, the caller gets an empty string rather than a
		// number.
		return string.Empty;
	}

	/// <summary>
	/// Allows a row dictionary to be cast or assigned to CosplayEffect; each conversion builds a
	/// new instance and can fail in the same ways as the constructor.
	/// </summary>
	public static implicit operator CosplayEffect(Dictionary<string, string> record)
	{
		return new CosplayEffect(record);
	}
}
