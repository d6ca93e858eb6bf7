/*
 * Turns one costume master-data row into a typed record and derives its display names, sprite and
 * image names, rarity-based max level and linked effects. Rarity drives both RareImgPath and
 * GetMaxLevel. card_id drives the image names and the lookup in GetEffects, whose first match
 * GetRecommendEffect returns.
 */
using System.Collections.Generic;
using System.Linq;

public class CosplayBase : RecordBase<CosplayBase>
{
	public new enum Rare
	{
		N = 1,
		R = 2,
		SR = 3,
		SSR = 4,
		SP = 9,
	}

	public int card_id { get; private set; }
	public int rare { get; private set; }
	public string name1 { get; private set; }
	public string name2 { get; private set; }
	public string text { get; private set; }
	public int sort { get; private set; }
	public int new_flg { get; private set; }
	public int index_atlas{ get; private set; }
	public int index_image{ get; private set; }
	public float dead_duration{ get; private set; } // ダメージを受けた際の無敵時間
	public int sweets_threshold{ get; private set; } // お菓子を食べる割合(下限)
	public int enemy_threshold{ get; private set; } // 妨害を食らうが割合(下限)

	public CosplayBase(Dictionary<string, string> record)
	{
		card_id = int.Parse(record["card_id"]);
		rare = int.Parse(record["rare"]);
		name1 = record["name1"];
		name2 = record["name2"];
		text = record["text"];
		sort = int.Parse(record["sort"]);
		new_flg = int.Parse(record["new_flg"]);
		// index_atlas and index_image are the only optional columns and default to 1 when missing;
		// every other key must be present.
		index_atlas = record.ContainsKey("index_atlas") ? int.Parse(record["index_atlas"]) : 1;
		index_image = record.ContainsKey("index_image") ? int.Parse(record["index_image"]) : 1;
		// Parsed with int.Parse and widened to float, so the column must hold a whole number; a
		// value like 1.5 throws FormatException.
		dead_duration = int.Parse(record["dead_duration"]);
		sweets_threshold = int.Parse(record["sweets_threshold"]);
		enemy_threshold = int.Parse(record["enemy_threshold"]);
	}

	/// <summary>
	/// コスプレのフルネームを返す
	/// </summary>
	/// <value>The name.</value>
	public string name
	{
		get {
			// A null or empty name2 yields name1 alone; otherwise the two parts are joined with
			// one space.
			if(string.IsNullOrEmpty(name2)) return name1;
			else return name1 + " " + name2;
		}
	}
	public string SprName
	{
		// Example: rare 3 gives Cosplay3000, and SP (9) gives Cosplay9000.
		get { return "Cosplay" + (rare * 1000).ToString(); }
	}

	public string imgName
	{
		// Card 12 gives cosplay_12, and the next two properties append _gr and _ico to the same
		// stem.
		get { return "cosplay_" + card_id.ToString(); }
	}

	public string imgNameGr
	{
		get { return "cosplay_" + card_id.ToString() + "_gr"; }
	}

	public string imgIco
	{
		get { return "cosplay_" + card_id.ToString() + "_ico"; }
	}

	/// <summary>
	/// レアリティを含めた画像名
	/// </summary>
	/// <value>The image rare.</value>
	public string imgRare
	{
		get {
			return RareImgPath();
		}
	}

	/// <summary>
	/// 新規かどうかを判定する
	/// </summary>
	/// <value>The is new.</value>
	public bool isNew
	{
		// Any positive flag counts, unlike AdultEffect.IsNew, which needs exactly 1.
		get { return new_flg > 0; }
	}

	/// <summary>
	/// レアリティを含める为のprefix名を返す
	/// </summary>
	/// <returns>The rare image path.</returns>
	string RareImgPath()
	{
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
	/// コスプレで使われるアトラスの参照インデックスを返す
	/// </summary>
	/// <returns>The atlas.</returns>
	public int IndexAtlas()
	{
		return index_atlas;
	}

	/// <summary>
	/// コスプレで使われる掲載画像の参照インデックスを返す
	/// </summary>
	/// <returns>The icon atlas.</returns>
	public int IndexImage()
	{
		return index_image;
	}

	/// <summary>
	/// レアリティに応じて最大レベルを返す
	/// </summary>
	/// <returns>The max level.</returns>
	public int GetMaxLevel()
	{
		// The limits are read from GameData.textData.cosplay_data at call time, and an unlisted
		// rare returns 99.
		switch (rare) {
		case (int)Rare.N:
			return GameData.textData.cosplay_data.max_level_n;
		case (int)Rare.R:
			return GameData.textData.cosplay_data.max_level_r;
		case (int)Rare.SR:
			return GameData.textData.cosplay_data.max_level_sr;
		case (int)Rare.SSR:
			return GameData.textData.cosplay_data.max_level_ssr;
		case (int)Rare.SP:
			return GameData.textData.cosplay_data.max_level_sp;
		default:
			return 99;
		}
	}

	/// <summary>
	/// このコスプレに紐づくエフェクトを返す
	/// </summary>
	/// <returns>The effects.</returns>
	public List<CosplayEffect> GetEffects()
	{
		// Scans the whole cosplay_effect list on each call and keeps the rows whose card_id equals
		// this card, in list order. The result is an empty list when none match.
		var effects = GameData.masterData.GetList("cosplay_effect")
			.FindAll(d => {
				return d["card_id"].ToInt() == card_id;
			});

		// Each matching row goes through the explicit conversion to CosplayEffect.
		return effects.ConvertAll<CosplayEffect>(e => (CosplayEffect)e);
	}

	/// <summary>
	/// このコスプレに最初から結びついているエフェクトを返す
	/// </summary>
	/// <returns>The effects.</returns>
	public CosplayEffect GetRecommendEffect()
	{
		// LINQ First throws InvalidOperationException when the card has no effect rows; otherwise
		// it returns the earliest matching row in master order.
		return GetEffects().First();
	}

	/// <summary>
	/// RecordをConsplayBaseに変換するための暗黙的な型変換
	/// </summary>
	/// <param name="record">Record.</param>
	public static implicit operator CosplayBase(Dictionary<string, string> record)
	{
		return new CosplayBase(record);
	}
}
