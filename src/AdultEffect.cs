/*
 * Turns one master-data row of string fields into a typed adult effect record, then derives
 * display names and level-scaled values from it. The constructor parses every column up front, and
 * the other members only read those fields. LimitAdultCheck, GetAdultMaxLevel, GetAdultTimeValue
 * and CalcAdultEffect share one growth rule: a value starts at a base, grows by a fixed step for
 * each level above 1, and stops at a limit. effect_up_flg chooses between the effect columns (1)
 * and the time columns (0). Sprite-name lookups switch on rare or adult_id and fall back to a
 * default for unlisted values.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdultEffect : RecordBase<AdultEffect>
{
	/// <summary>
	/// Rarity codes stored in the rare column. The values are not contiguous (SP is 9), so
	/// RareImgPath casts rare to this enum and any other number falls into its default case.
	/// </summary>
	public new enum Rare
	{
		N = 1,
		R = 2,
		SR = 3,
		SSR = 4,
		SP = 9,
	}

	public int adult_id { get; private set; }
	public int item_id { get; private set; }
	/// <summary>
	/// Cast straight from the parsed integer. C# does not check the value, so a code with no named
	/// EffectBase.Type member still constructs and later takes the default branch of
	/// CalcAdultEffect.
	/// </summary>
	public EffectBase.Type effect_id { get; private set; }
	public int rare { get; private set; }
	public string item_name { get; private set; }
	public string item_text { get; private set; }
	public string effect_text { get; private set; }
	/// <summary>
	/// Selects the growth formula: 1 means effect_param_base, up and limit scale with level, and 0
	/// means the effect_param_time_* columns do. The methods below treat any other value
	/// differently from each other, as noted on each.
	/// </summary>
	public int effect_up_flg { get; private set; }
	public int effect_param_base { get; private set; }
	public int effect_param_up { get; private set; }
	public int effect_param_limit { get; private set; }
	public int effect_param_time_base { get; private set; }
	public int effect_param_time_up { get; private set; }
	public int effect_param_time_limit { get; private set; }
	public int item_limit_medal { get; private set; }
	/// <summary>
	/// Read by IsNew, which treats only exactly 1 as new.
	/// </summary>
	public int new_flg { get; private set; }
	public int index_atlas{ get; private set; }
	public int index_image{ get; private set; }
	public int released{ get; private set; }

	/// <summary>
	/// Every key is required. A missing column raises KeyNotFoundException from the indexer, and a
	/// non-integer value raises FormatException from int.Parse, so one bad field stops the whole
	/// record from being built.
	/// </summary>
	public AdultEffect(Dictionary<string, string> record)
	{
		this.adult_id = int.Parse(record["adult_id"]);
		this.item_id = int.Parse(record["item_id"]);
		this.effect_id = (EffectBase.Type)int.Parse(record["effect_id"]);
		this.rare = int.Parse(record["rare"]);
		this.item_name = record["item_name"];
		this.item_text = record["item_text"];
		this.effect_text = record["effect_text"];
		this.effect_up_flg = int.Parse(record["effect_up_flg"]);
		this.effect_param_base = int.Parse(record["effect_param_base"]);
		this.effect_param_up = int.Parse(record["effect_param_up"]);
		this.effect_param_limit = int.Parse(record["effect_param_limit"]);
		this.effect_param_time_base = int.Parse(record["effect_param_time_base"]);
		this.effect_param_time_up = int.Parse(record["effect_param_time_up"]);
		this.effect_param_time_limit = int.Parse(record["effect_param_time_limit"]);
		this.item_limit_medal = int.Parse(record["item_limit_medal"]);
		this.new_flg = int.Parse(record["new_flg"]);
		this.index_atlas = int.Parse(record["index_atlas"]);
		this.index_image = int.Parse(record["index_image"]);
		this.released = int.Parse(record["released"]);
	}

	/// <summary>
	/// レアリティを含む大人アイコン画像のファイル名
	/// </summary>
	/// <value>The image rare.</value>
	public string imgRare
	{
		get {
			return RareImgPath();
		}
	}

	/// <summary>
	/// 大人アイコン画像のファイル名
	/// </summary>
	/// <value>The icon chara.</value>
	public string iconChara
	{
		get {
			return IconCharaPath();
		}
	}

	/// <summary>
	/// 大人が叫ぶメッセージボックスに使うファイル名
	/// </summary>
	/// <value>The bust chara.</value>
	public string yellChara
	{
		get {
			return YellCharaPath();
		}
	}

	/// <summary>
	/// 吹き出しの背景
	/// </summary>
	/// <value>The bust chara.</value>
	public string yellBg
	{
		get {
			return YellBgPath();
		}
	}

	/// <summary>
	/// 大人キャラに割り振られた任意のIDを取得する
	/// </summary>
	/// <returns>The id.</returns>
	public int AdultId()
	{
		return adult_id;
	}

	/// <summary>
	/// プレゼントボックスでリストから選択した際の書類ID
	/// </summary>
	/// <returns>The id.</returns>
	public int ItemId()
	{
		return item_id;
	}

	/// <summary>
	/// レアリティを含む大人アイコン画像のファイル名
	/// </summary>
	/// <returns>The rare image path.</returns>
	string RareImgPath()
	{
		// Example: rare 4 gives the SSR name, while 0, 5 or any other unlisted code gives the N
		// name, the same as rare 1.
		switch ((Rare)rare) {
		case Rare.SP:
			return "rare_sp_jp";
		case Rare.SSR:
			return "rare_ssr_jp";
		case Rare.SR:
			return "rare_sr_jp";
		case Rare.R:
			return "rare_r_jp";
		default:
			return "rare_n_jp";
		}
	}

	/// <summary>
	/// 大人アイコン画像のファイル名
	/// </summary>
	/// <returns>The chara path.</returns>
	string IconCharaPath()
	{
		// Any adult_id other than the three listed characters yields an empty string rather than a
		// fallback sprite name.
		switch ((AdultBase.AdultChara)adult_id) {
		case AdultBase.AdultChara.Hiroshi:
			return "otona_icon_chr1";
		case AdultBase.AdultChara.Misae:
			return "otona_icon_chr2";
		case AdultBase.AdultChara.ActionK:
			return "otona_icon_chr3";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// 大人が叫ぶメッセージボックスに使うファイル名
	/// </summary>
	/// <returns>The chara path.</returns>
	string YellCharaPath()
	{
		// Unlisted adult_id values fall back to the same name that YellBgPath uses as its own
		// fallback.
		switch ((AdultBase.AdultChara)adult_id) {
		case AdultBase.AdultChara.Hiroshi:
			return "yell_box1";
		case AdultBase.AdultChara.Misae:
			return "yell_box2";
		case AdultBase.AdultChara.ActionK:
			return "yell_box3";
		default:
			return "mod_22";
		}
	}

	/// <summary>
	/// 吹き出し画像
	/// </summary>
	/// <returns>The chara path.</returns>
	string YellBgPath()
	{
		// Shares its three per-character names with the equip branch of SheetSpriteName, but the
		// fallbacks differ: here unlisted ids get the non-equip sheet name, there they get the
		// first character's name.
		switch ((AdultBase.AdultChara)adult_id) {
		case AdultBase.AdultChara.Hiroshi:
			return "mod_19";
		case AdultBase.AdultChara.Misae:
			return "mod_20";
		case AdultBase.AdultChara.ActionK:
			return "mod_21";
		default:
			return "mod_22";
		}
	}

	/// <summary>
	/// 書類で使われるアトラスの参照インデックスを返す
	/// </summary>
	/// <returns>The atlas.</returns>
	public int IndexAtlas()
	{
		return index_atlas;
	}

	/// <summary>
	/// 書類で使われる掲載画像の参照インデックスを返す
	/// </summary>
	/// <returns>The image.</returns>
	public int IndexImage()
	{
		return index_image;
	}

	/// <summary>
	/// 効果値が上限以上であればTrueを返す
	/// <p>
	/// 効果値の上限またはレベル上限はGETメッセージの度に切り替わる可能性がある、使用時は注意が必要。
	/// ただし、効果の計算式は変わらないものとする。
	/// </p>
	/// </summary>
	/// <returns><c>true</c> if this instance limit adult check the specified level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public bool LimitAdultCheck(int level)
	{
		// Uses the same growth formula as CalcAdultEffect but without the clamp, so reaching or
		// passing the limit returns true. Example: base 100, step 10 and limit 150 give 150 at
		// level 6, the first level that returns true; GetAdultMaxLevel returns 6 for the same
		// numbers.
		if (effect_up_flg == 1){
			int val = effect_param_base + effect_param_up * (level - 1);
			if(val >= effect_param_limit){
				return true;
			}
		}else if (effect_up_flg == 0){
			int val = effect_param_time_base + effect_param_time_up * (level - 1);
			if(val >= effect_param_time_limit){
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 最大レベルを返す、最初にレベル上限値が書かれている場合、情報が古い可能性がある
	/// </summary>
	/// <returns>The adult max level.</returns>
	public int GetAdultMaxLevel()
	{
		// パラメータに変動がないエフェクトはレベル上限が極端に高くなるように設定
		int val = 9999;

		// The subtraction and division are integer operations, so the quotient is already
		// truncated toward zero before the float cast, and a step of 0 throws
		// DivideByZeroException. Example: (150 - 100) / 10 = 5, plus 1 because level 1 already
		// holds the base value, gives 6.
		if (effect_up_flg == 1){
			// floatを整数にする為、切り捨てをする必要がある（四捨五入ではいけない！）
			val = Mathf.FloorToInt((float)((effect_param_limit - effect_param_base) / effect_param_up)) + 1;
		}else if (effect_up_flg == 0){
			// Same computation on the time columns: base 3000, step 500 and limit 6000 give 3000 /
			// 500 + 1 = 7.
			val = Mathf.FloorToInt((float)((effect_param_time_limit - effect_param_time_base) / effect_param_time_up)) + 1;
		}
		
		return val;
	}

	/// <summary>
	/// 大人レベルごとの効果時間を通常表示用文字列で返す
	/// <p>
	/// MAX時間以上のレベルをに具体的に紙切れを入れない限りMAX値で計算する
	/// </p>
	/// </summary>
	/// <returns>The adult time value.</returns>
	/// <param name="level">Level.</param>
	public string GetAdultTimeValue(int level)
	{
		// Stays empty if the computed time is zero, because each unit is appended only when it is
		// non-zero.
		string val = string.Empty;
		int time = 0;

		// エフェクトのアップ効果値が有る場合は、この時点で一律にパーセントに変更して特殊処理に回す
		if (effect_up_flg == 1){
			// CalcAdultEffect returns val / 100 for percentage-type effects, so multiplying by 100
			// recovers the clamped integer. For effect types it returns unscaled, the result is
			// 100 times the value. The floor is taken on the float product.
			time = Mathf.FloorToInt(CalcAdultEffect(level) * 100);
		}else{
			// Any flag other than 1, not just 0, lands here. The time is capped at
			// effect_param_time_limit, so levels past the cap display the limit.
			time = effect_param_time_base + effect_param_time_up * (level - 1);
			if (time > effect_param_time_limit){ time = effect_param_time_limit; }
		}

		// time is read as hundredths of a second: 6000 units make a minute, and the remainder
		// divided by 100 gives seconds with decimals. Example: 9050 gives m = 1 and s = 30.5, so
		// the minute part is followed by the second part; 6000 gives only the minute part.
		int m = time / 6000; double s = (time % 6000) / 100d;
		if(m != 0) val += L10n.Format("{0}分", m.ToString());
		if(s != 0d) val += L10n.Format("{0}秒", s.ToString());
		
		return val;
	}

	/// <summary>
	/// 大人効果の実値を計算して返す
	/// <p>
	/// レアリティ毎、効果毎のベース値、上昇値、上限値で計算を行う
	/// </p>
	/// </summary>
	/// <returns>The adult effect.</returns>
	/// <param name="level">Level.</param>
	public float CalcAdultEffect(int level)
	{
		// Every branch computes the same value. When effect_up_flg is 1 it is base plus step times
		// (level - 1), capped at effect_param_limit; otherwise it is the base alone. The branches
		// differ only in how the result is scaled on return.
		int val = 0;
		switch (effect_id) {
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
			// Percentage-style effects divide the stored integer by 100. Base 20, step 5 and level
			// 3 give 30, which returns 0.3; with a limit of 25 it returns 0.25.
			val = effect_param_base;
			// Only flag 1 scales with level here. Flag 0 rows return the base at every level,
			// whatever their time columns hold.
			if (effect_up_flg == 1) {
				val += effect_param_up * (level - 1);
				if (val > effect_param_limit) {
					val = effect_param_limit;
				}
			}
			return (val / 100.0f);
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
			// Count-style effects return the clamped integer unscaled; for example base 1, step 1
			// and limit 3 return 3 from level 3 upward.
			val = effect_param_base;
			if (effect_up_flg == 1) {
				val += effect_param_up * (level - 1);
				if (val > effect_param_limit) {
					val = effect_param_limit;
				}
			}
			return val;
		default:
			// Unlisted effect types, including casts of unnamed codes, are handled the same way as
			// the count-style group above.
			val = effect_param_base;
			if (effect_up_flg == 1) {
				val += effect_param_up * (level - 1);
				if (val > effect_param_limit) {
					val = effect_param_limit;
				}
			}
			return val;
		}
	}

	/// <summary>
	/// 新規かどうかを返す
	/// </summary>
	/// <returns><c>true</c>, if this instance is new, <c>false</c> otherwise.</returns>
	public bool IsNew()
	{
		// Requires exactly 1, whereas CosplayBase.isNew accepts any positive flag.
		return new_flg == 1;
	}

	/// <summary>
	/// 書類ベースシートて使われるスプライト名
	/// </summary>
	/// <returns>The sprite name.</returns>
	/// <param name="equip">If set to <c>true</c> 装備シートなら表示が変わる, 書類シートを返す</param>
	public string SheetSpriteName(bool equip = false)
	{
		// With equip set, the name follows the character and unlisted ids get the first
		// character's name. Without it, every record returns the same name whatever its adult_id.
		if (equip) {
			switch ((AdultBase.AdultChara)adult_id) {
			case AdultBase.AdultChara.Hiroshi:
				return "mod_19";
			case AdultBase.AdultChara.Misae:
				return "mod_20";
			case AdultBase.AdultChara.ActionK:
				return "mod_21";
			default:
				return "mod_19";
			}
		}
		return "mod_22";
	}

	/// <summary>
	/// RecordをAdultEffectに変換するための暗黙的な型変換
	/// </summary>
	/// <param name="record">Record.</param>
	public static implicit operator AdultEffect(Dictionary<string, string> record)
	{
		// Lets a raw record dictionary be assigned or cast directly to AdultEffect. It runs the
		// full constructor, so the same parse exceptions apply.
		return new AdultEffect(record);
	}
}
