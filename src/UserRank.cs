using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// [ユーザーランクマスタ取得データ]
/// </summary>
public class UserRank : RecordBase<UserRank>
{

	/// <summary>
	/// マスターデータ取得
	/// </summary>
	/// <param name="record"></param>
	public UserRank (Dictionary<string, string> record)
	{
		// Every column is required; a missing key or bad number throws.
		no = int.Parse(record["no"]);
		rank_name = record["rank_name"];
		need_exp = int.Parse(record["need_exp"]);
		score_bonus = float.Parse(record["score_bonus"]);
		rankup_bonus = int.Parse(record["rankup_bonus"]);
	}

	// No
	public int no { get; private set; }
	// ランク名
	public string rank_name { get; private set; }
	// 次のランクに必要な経験値
	public int need_exp { get; private set; }
	// スコアボーナス
	public float score_bonus { get; private set; }
	// ランクアップ時のボーナス
	public int rankup_bonus { get; private set; }

	
	/// <summary>
	/// キャスト
	/// </summary>
	/// <returns>クラス</returns>
	/// <param name="record">データ</param>
	public static implicit operator UserRank(Dictionary<string, string> record)
	{
		return new UserRank(record);
	}
}
