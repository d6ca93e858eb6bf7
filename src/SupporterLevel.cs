/*
 * Parses one row of the supporter level master: the supporter id, the level, a price and six float
 * effect parameters. A Dictionary<string, string> row converts to this type implicitly.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// [サポーター・レベルマスタ取得データ]
/// </summary>
public class SupporterLevel : RecordBase<SupporterLevel>
{

	/// <summary>
	/// マスターデータ取得
	/// </summary>
	/// <param name="record"></param>
	public SupporterLevel (Dictionary<string, string> record)
	{
		// All nine columns are required; a missing key throws KeyNotFoundException, and a value
		// that does not parse throws FormatException.
		character_id = int.Parse(record["character_id"]);
		lv = int.Parse(record["lv"]);
		price = int.Parse(record["price"]);
		// The effect parameters are parsed as float, so fractional values such as 12.5 are kept.
		effect1_param = float.Parse(record["effect1_param"]);
		effect2_param = float.Parse(record["effect2_param"]);
		effect3_param = float.Parse(record["effect3_param"]);
		effect4_param = float.Parse(record["effect4_param"]);
		effect5_param = float.Parse(record["effect5_param"]);
		effect6_param = float.Parse(record["effect6_param"]);

	}
	
	// サポーターID
	public int character_id { get; private set; }
	// レベル
	public int lv { get; private set; }
	// 金額
	public int price { get; private set; }
	// エフェクトの値１
	public float effect1_param { get; private set; }
	// エフェクトの値２
	public float effect2_param { get; private set; }
	// エフェクトの値３
	public float effect3_param { get; private set; }
	// エフェクトの値４
	public float effect4_param { get; private set; }
	// エフェクトの値５
	public float effect5_param { get; private set; }
	// エフェクトの値６
	public float effect6_param { get; private set; }
	
	/// <summary>
	/// キャスト
	/// </summary>
	/// <returns>クラス</returns>
	/// <param name="record">データ</param>
	public static implicit operator SupporterLevel(Dictionary<string, string> record)
	{
		// Unlike SweetsBase, a null row is not checked here and throws in the constructor.
		return new SupporterLevel(record);
	}
}
