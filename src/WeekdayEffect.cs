using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// [有効曜日エフェクトマスター取得データ]
/// </summary>
public class WeekdayEffect : RecordBase<WeekdayEffect>
{	
	/// <summary>
	/// マスターデータ取得
	/// </summary>
	/// <param name="record"></param>
	public WeekdayEffect (Dictionary<string, string> record)
	{
		// Every column is required; a missing key or bad number throws.
		weekday_id = int.Parse(record["weekday_id"]);
		medal = float.Parse(record["medal"]);
		exp = float.Parse(record["exp"]);
	}

	// 曜日ID
	public int weekday_id { get; private set; }
	// メダルの倍率
	public float medal { get; private set; }
	// 経験の倍率
	public float exp { get; private set; }

	
	/// <summary>
	/// キャスト
	/// </summary>
	/// <returns>クラス</returns>
	/// <param name="record">データ</param>
	public static implicit operator WeekdayEffect(Dictionary<string, string> record)
	{
		return new WeekdayEffect(record);
	}
}
