/*
 * Describes one effect type from the effect_base master data: the constructor reads its id, kind
 * and unit text, and the Type enum names the numeric ids used by CosplayEffect and the effect view
 * tables. Instance members map the type to a sprite name and, through effect_view_target rows in
 * GameData.masterData, to its effect_view entries. The static IsKindOf helpers sort a type into
 * the score-up or time-plus family. An id absent from the enum still casts, and then falls to each
 * switch's default.
 */
using System;
using System.Collections.Generic;

public class EffectBase : RecordBase<EffectBase>
{
	/// <summary>
	/// Ids are spaced by 10 in four bands: 10 to 1360, 5010 to 5390, 10010 to 10200, and 20010. The
	/// numbers come straight from master-data columns, so renumbering a member changes which rows
	/// it matches; CosplayEffect.isGalaxySpecialEffect compares against the literal 20010.
	/// </summary>
	public enum Type
	{
		ScoreUp_Sweets = 10,
		ScoreUp_DropSweets = 20,
		ScoreUp_Enemy = 30,
		ScoreUp_Spin = 40,
		AddScore_Jump = 50,
		AddScore_DoubleJump = 60,
		TimePlus_Ladder = 70,
		TimePlus_Magnet = 80,
		TimePlus_Rocket = 90,
		Starting_Rocket = 100,
		RateUp_DropSweets = 110,
		Starting_Barrier = 120,
		Skill_Gliding = 130,
		Skill_TripleJump = 140,
		ScoreUp_Perfect = 150,
		TimePlus_Fire = 160,
		AddScore_Distance10m = 170,
		FallObject_Heart = 180,
		DropObject_Gem = 190,
		ScoreUp_DropSweetsAndGem = 200,
		ScoreUpPlus_Sweets = 210,
		ScoreUpPlus_DropSweets = 220,
		ScoreUpPlus_Enemy = 230,
		ScoreUpPlus_Spin = 240,
		ScoreUpPlus_Perfect = 250,
		DropObject_RedPant = 260,
		Defeat_Magnet = 270,
		Defeat_Rocket = 280,
		Defeat_Ladder = 290,
		Defeat_Barrier = 300,
		FallObject_BuriBuri = 310,
		Resist_Onion = 320,
		Resist_Pimento = 330,
		Resist_BlackCloud = 340,
		Resist_Gas = 350,
		AddScore_Pimento = 360,
		Resist_Spin = 370,
		BarUp_FireMode = 380,
		Donuts_Magnet = 390,
		Cakes_Magnet = 400,
		Cookies_Magnet = 410,
		Chocobi_Magnet = 420,
		Last_Spurt = 430,
		CosHeartScoreUp_1 = 440,
		CosHeartScoreUp_2 = 450,
		CosBuriBuriScoreUp_1 = 460,
		CosBuriBuriScoreUp_2 = 470,
		Confetties_Magnet = 480,
		Candys_Magnet = 490,
		CottonCandy_Magnet = 500,
		Macaron_Magnet = 510,
		Curry_Magnet = 520,
		Medal_Magnet = 530,
		BarUp_FireMode_x2 = 540,
		Starting_Ladder = 550,
		Resist_RedPimento = 560,
		Resist_YellowPimento = 570,
		AddScore_Distance100m = 580,
		AddScore_Distance500m = 590,
		AddScore_Distance1000m = 600,
		Donuts_CoinChange = 610,
		Cakes_CoinChange = 620,
		Cookies_CoinChange = 630,
		Chocobi_CoinChange = 640,
		Confetties_CoinChange = 650,
		Candys_CoinChange = 660,
		CottonCandy_CoinChange = 670,
		Macaron_CoinChange = 680,
		Donuts_ExpChange = 690,
		Cakes_ExpChange = 700,
		Cookies_ExpChange = 710,
		Chocobi_ExpChange = 720,
		Confetties_ExpChange = 730,
		Candys_ExpChange = 740,
		CottonCandy_ExpChange = 750,
		Macaron_ExpChange = 760,
		SingleJumpUp = 770,
		Item_ChangeRocket = 780,
		Item_ChangeMagnet = 790,
		Item_ChangeLadder = 800,
		NoFire_SweetsScorex10 = 810,
		LongPress_Jump = 820,
		FirstDashUp = 830,
		EnemyCrushAddMedal = 840,
		ScoreUp_Confetties = 850,
		ScoreUp_Candys = 860,
		ScoreUp_Cookies = 870,
		ScoreUp_Donuts = 880,
		ScoreUp_Cakes = 890,
		ScoreUp_CottonCandy = 900,
		ScoreUp_Macaron = 910,
		Starting_Gigantic = 920,
		GetMedal_Up = 930,
		TimePlus_Giant = 940,
		Resist_GreenPimento = 950,
		Item_ChangeGiant = 960,
		Defeat_Giant = 970,
		AddScore_Cactus = 980,
		Resist_Cactus = 990,
		DropObject_Grilled = 1000,
		ScoreUp_Grilled = 1010,
		AddScore_Grilled = 1020,
		Starting_Grilled = 1030,
		Distance_Rocket = 1040,
		Distance_Magnet = 1050,
		Distance_Ladder = 1060,
		Distance_Gigantic = 1070,
		DoubleJump_Rocket = 1080,
		DoubleJump_Magnet = 1090,
		DoubleJump_Ladder = 1100,
		DoubleJump_Barrier = 1110,
		DoubleJump_Giant = 1120,
		TripleJump_Rocket = 1130,
		TripleJump_Magnet = 1140,
		TripleJump_Ladder = 1150,
		TripleJump_Barrier = 1160,
		TripleJump_Giant = 1170,
		Starting_Shadow = 1180,
		Defeat_Shadow = 1190,
		TimePlus_Shadow = 1200,
		ScoreUp_Sweets_Shadow = 1210,
		ScoreUp_Enemy_Shadow = 1220,
		ScoreUp_Perfect_Shadow = 1230,
		ScoreUp_Spin_Shadow = 1240,
		Resist_Carrot = 1250,
		Resist_Broccoli = 1260,
		Resist_Tomato = 1270,
		Resist_Eggplant = 1280,
		Resist_Pumpkin = 1290,
		AddScore_Carrot = 1300,
		AddScore_Broccoli = 1310,
		AddScore_Tomato = 1320,
		AddScore_Eggplant = 1330,
		AddScore_Pumpkin = 1340,
		Resist_Soldier = 1350,
		AddScore_Soldier = 1360,
		Incidence_Rocket = 5010,
		Incidence_Ladder = 5020,
		Incidence_Barrier = 5030,
		Incidence_Confeito = 5040,
		Incidence_Candy = 5050,
		Incidence_Cookie = 5060,
		Incidence_Dount = 5070,
		Incidence_Cake = 5080,
		Incidence_AllSweets = 5090,
		Incidence_SpeedUpS = 5100,
		Incidence_SpeedUpM = 5110,
		Incidence_SpeedUpL = 5120,
		Incidence_SpeedDownS = 5130,
		Incidence_SpeedDownM = 5140,
		Incidence_SpeedDownL = 5150,
		Incidence_Chocobi = 5160,
		Incidence_Banana = 5170,
		Equip_Rocket = 5180,
		Equip_Ladder = 5190,
		Starting_Barrier_x2 = 5200,
		Equip_ConfeitoS = 5210,
		Equip_ConfeitoL = 5220,
		Equip_CandyS = 5230,
		Equip_CandyL = 5240,
		Equip_CookieS = 5250,
		Equip_CookieL = 5260,
		Equip_DonutS = 5270,
		Equip_DonutL = 5280,
		Equip_CakeS = 5290,
		Equip_CakeL = 5300,
		Equip_AllSweetsS = 5310,
		Equip_AllSweetsL = 5320,
		Equip_SpeedUpS = 5330,
		Equip_SpeedUpM = 5340,
		Equip_SpeedUpL = 5350,
		Equip_BananaS = 5360,
		Equip_BananaL = 5370,
		ThresholdDown_Sweets = 5380,
		ThresholdDown_Enemy = 5390,
		Distance_Meter_x2 = 10010,
		Distance_Meter_x0_5 = 10020,
		Shiro_SweetsScoreUP = 10030,
		Shiro_EnemyScoreUP = 10040,
		Shiro_PerfectScoreUP = 10050,
		Himawari_SweetsScoreUP = 10060,
		Himawari_EnemyScoreUP = 10070,
		Himawari_PerfectScoreUP = 10080,
		OtomoScoreUpPlus_x1_2 = 10090,
		OtomoScoreUpPlus_x1_5 = 10100,
		OtomoScoreUPPlus_Heroine = 10110,
		OtomoScoreUpPlus_Girl = 10120,
		OtomoScoreUpPlus_Boy = 10130,
		CosScoreUpPlus_Animal = 10140,
		CosScoreUpPlus_Hiro = 10150,
		CosScoreUpPlus_Sports = 10160,
		CosScoreUpPlus_Musician = 10170,
		AllScoreUpPlus_TuenFuku = 10180,
		AllScoreUpPlus_Kasukabe = 10190,
		AllScoreUpPlus_ShinMen = 10200,
		AddEventPoint_EventUFO = 20010
	}

	public EffectBase(Dictionary<string, string> record)
	{
		// int.Parse followed by a cast to Type; the cast does not check that the value is a
		// declared member.
		effect_id = (Type)int.Parse(record["effect_id"]);
		kind = int.Parse(record["kind"]);
		unitText = record["unit"];
	}

	/// <summary>
	/// Typed form of the effect_id column; GetListEffectView turns it back into an int string for
	/// its lookup.
	/// </summary>
	public Type effect_id { get; private set; }

	/// <summary>
	/// Returns unitText unchanged through UnitStr; CosplayEffect appends it after the formatted
	/// number.
	/// </summary>
	public string unit
	{
		get
		{
			return UnitStr();
		}
	}

	/// <summary>
	/// Computed from effect_id by SprImg on every read rather than stored.
	/// </summary>
	public string sprite
	{
		get
		{
			return SprImg();
		}
	}

	public int kind { get; private set; }

	public string unitText { get; private set; }

	private string UnitStr()
	{
		return unitText;
	}

	/// <summary>
	/// Several types share a sprite. The four ScoreUp types and the two AddScore jump types all
	/// give skill_10, and ScoreUp_DropSweetsAndGem with the five ScoreUpPlus types give skill_210.
	/// Any other type, including later ids such as Resist_Onion, returns string.Empty, so callers
	/// get an empty name rather than null.
	/// </summary>
	private string SprImg()
	{
		switch (effect_id)
		{
		case Type.ScoreUp_Sweets:
		case Type.ScoreUp_DropSweets:
		case Type.ScoreUp_Enemy:
		case Type.ScoreUp_Spin:
		case Type.AddScore_Jump:
		case Type.AddScore_DoubleJump:
			return "skill_10";
		case Type.TimePlus_Ladder:
			return "skill_70";
		case Type.TimePlus_Magnet:
			return "skill_80";
		case Type.TimePlus_Rocket:
			return "skill_90";
		case Type.Starting_Rocket:
			return "skill_100";
		case Type.RateUp_DropSweets:
			return "skill_110";
		case Type.Starting_Barrier:
			return "skill_120";
		case Type.Skill_Gliding:
			return "skill_130";
		case Type.Skill_TripleJump:
			return "skill_140";
		case Type.ScoreUp_Perfect:
			return "skill_150";
		case Type.TimePlus_Fire:
			return "skill_160";
		case Type.AddScore_Distance10m:
			return "skill_170";
		case Type.FallObject_Heart:
			return "skill_180";
		case Type.DropObject_Gem:
			return "skill_190";
		case Type.DropObject_RedPant:
			return "skill_260";
		case Type.Defeat_Magnet:
			return "skill_270";
		case Type.Defeat_Rocket:
			return "skill_280";
		case Type.Defeat_Ladder:
			return "skill_290";
		case Type.Defeat_Barrier:
			return "skill_300";
		case Type.FallObject_BuriBuri:
			return "skill_310";
		case Type.ScoreUp_DropSweetsAndGem:
		case Type.ScoreUpPlus_Sweets:
		case Type.ScoreUpPlus_DropSweets:
		case Type.ScoreUpPlus_Enemy:
		case Type.ScoreUpPlus_Spin:
		case Type.ScoreUpPlus_Perfect:
			return "skill_210";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Matches effect_view_target rows by comparing the effect_id column as text with the decimal
	/// string of this id, so a column value such as "0100" would not match 100. Every matching row
	/// is kept in list order, and an empty list comes back when none match.
	/// </summary>
	public List<EffectView> GetListEffectView()
	{
		List<Dictionary<string, string>> list = GameData.masterData.GetList("effect_view_target").FindAll((Dictionary<string, string> d) => d["effect_id"] == ((int)effect_id).ToString());
		List<EffectView> list2 = new List<EffectView>();
		// foreach converts each row dictionary to EffectViewTarget through that type's conversion
		// and asks it for its EffectView, adding one entry for each matching row.
		foreach (EffectViewTarget item in list)
		{
			list2.Add(item.GetEffectView());
		}
		return list2;
	}

	/// <summary>
	/// Membership comes from this explicit list, not from names or ranges. Every AddScore_* type
	/// counts, as do FallObject_Heart, FallObject_BuriBuri, NoFire_SweetsScorex10 and the Shiro and
	/// Himawari types. CosHeartScoreUp_*, CosBuriBuriScoreUp_*, Otomo*, CosScoreUpPlus_* and
	/// AllScoreUpPlus_* do not count. Unlisted or undeclared ids return false.
	/// </summary>
	public static bool IsKindOfScoreUp(Type effectID)
	{
		switch (effectID)
		{
		case Type.ScoreUp_Sweets:
		case Type.ScoreUp_DropSweets:
		case Type.ScoreUp_Enemy:
		case Type.ScoreUp_Spin:
		case Type.AddScore_Jump:
		case Type.AddScore_DoubleJump:
		case Type.ScoreUp_Perfect:
		case Type.AddScore_Distance10m:
		case Type.FallObject_Heart:
		case Type.ScoreUp_DropSweetsAndGem:
		case Type.ScoreUpPlus_Sweets:
		case Type.ScoreUpPlus_DropSweets:
		case Type.ScoreUpPlus_Enemy:
		case Type.ScoreUpPlus_Spin:
		case Type.ScoreUpPlus_Perfect:
		case Type.FallObject_BuriBuri:
		case Type.AddScore_Pimento:
		case Type.AddScore_Distance100m:
		case Type.AddScore_Distance500m:
		case Type.AddScore_Distance1000m:
		case Type.NoFire_SweetsScorex10:
		case Type.ScoreUp_Confetties:
		case Type.ScoreUp_Candys:
		case Type.ScoreUp_Cookies:
		case Type.ScoreUp_Donuts:
		case Type.ScoreUp_Cakes:
		case Type.ScoreUp_CottonCandy:
		case Type.ScoreUp_Macaron:
		case Type.AddScore_Cactus:
		case Type.ScoreUp_Grilled:
		case Type.AddScore_Grilled:
		case Type.ScoreUp_Sweets_Shadow:
		case Type.ScoreUp_Enemy_Shadow:
		case Type.ScoreUp_Perfect_Shadow:
		case Type.ScoreUp_Spin_Shadow:
		case Type.AddScore_Carrot:
		case Type.AddScore_Broccoli:
		case Type.AddScore_Tomato:
		case Type.AddScore_Eggplant:
		case Type.AddScore_Pumpkin:
		case Type.AddScore_Soldier:
		case Type.Shiro_SweetsScoreUP:
		case Type.Shiro_EnemyScoreUP:
		case Type.Shiro_PerfectScoreUP:
		case Type.Himawari_SweetsScoreUP:
		case Type.Himawari_EnemyScoreUP:
		case Type.Himawari_PerfectScoreUP:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Includes Last_Spurt and the Starting_* types for Rocket, Ladder, Gigantic, Grilled and
	/// Shadow. Starting_Barrier, Starting_Barrier_x2 and TimePlus_Giant are left out, and anything
	/// unlisted returns false.
	/// </summary>
	public static bool IsKindOfTimePlus(Type effectID)
	{
		switch (effectID)
		{
		case Type.TimePlus_Ladder:
		case Type.TimePlus_Magnet:
		case Type.TimePlus_Rocket:
		case Type.Starting_Rocket:
		case Type.TimePlus_Fire:
		case Type.Last_Spurt:
		case Type.Starting_Ladder:
		case Type.Starting_Gigantic:
		case Type.Starting_Grilled:
		case Type.Starting_Shadow:
		case Type.TimePlus_Shadow:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Lets a row dictionary be cast to EffectBase, as CosplayEffect does with the result of Find;
	/// each cast builds a new instance.
	/// </summary>
	public static implicit operator EffectBase(Dictionary<string, string> record)
	{
		return new EffectBase(record);
	}
}
