/*
 * Holds one weekday bonus period read from a record of Dictionary<string, object> values. The
 * record gives the bonus id, the multiplier and several time bounds. isBonus checks whether a
 * bonus, or one specific bonus, applies. calcBonus scales an amount only when the requested bonus
 * type matches the stored bonus_id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WeekdayBonus: RecordBase<WeekdayBonus>
{
	public enum BonusIdType 
	{	
		None = 0, // ボーナスなし
		Exp = 1, // 経験値
		Medal = 2, // メダル
	};

	/// <summary>
	/// Defaults mean no bonus: bonus_id 0, rate 0 and all times set to DateTime.MinValue.
	/// </summary>
	public WeekdayBonus() 
	{
		weekday_id=0;
		start_at=new DateTime();
		end_at=new DateTime();
		bonus_id=0;
		rate=0.0f;
		bonus_start_at=new DateTime();
		bonus_end_at=new DateTime();
		next_ranking_start_at=new DateTime();
	}

	public WeekdayBonus(Dictionary<string, object> record)
	{
		weekday_id = int.Parse(record["weekday_id"].ToString());
		// Times are parsed from their ToString text by DateTime.Parse, which throws
		// FormatException on text it cannot read.
		start_at = DateTime.Parse(record["start_at"].ToString());
		end_at = DateTime.Parse(record["end_at"].ToString());
		bonus_id = int.Parse(record["bonus_id"].ToString());
		rate = float.Parse(record["rate"].ToString());
		bonus_start_at = DateTime.Parse(record["bonus_start_at"].ToString());
		bonus_end_at = DateTime.Parse(record["bonus_end_at"].ToString());
		next_ranking_start_at = DateTime.Parse(record["next_ranking_start_at"].ToString());
		 
	}

	//プロパティ
	public int weekday_id {get; private set;}//曜日ID
	public DateTime start_at {get; private set;}//ボーナスが始まる
	public DateTime end_at {get; private set;}//ボーナスが終了する
	public int bonus_id {get; private set;}//ボーナスID
	public float rate {get; private set;}//ボーナスの倍率
	public DateTime bonus_start_at {get; private set;}//対象ユーザ向けのボーナス開始時刻
	public DateTime bonus_end_at {get; private set;}//対象ユーザ向けのボーナス終了時刻
	public DateTime next_ranking_start_at {get; private set;}//次の結果発表時間

	/// <summary>
	/// ボーナスがあるか
	/// </summary>
	/// <param name="check_bonus_id">Check_bonus_id.</param>
	public bool isBonus( int check_bonus_id = 0 ) 
	{
		// An argument of 0 asks whether any bonus is set. For example, with bonus_id 2, isBonus()
		// returns true, isBonus(2) returns true and isBonus(1) returns false.
		if( check_bonus_id == 0 )
		{
			return ( bonus_id > 0 ) ? true : false;
		}
		else
		{
			return ( check_bonus_id == bonus_id ) ? true : false;
		}
		
	}

	/// <summary>
	/// 数値計算
	/// </summary>
	/// <returns>The bonus.</returns>
	/// <param name="type">Type.</param>
	/// <param name="value">Value.</param>
	public int calcBonus( BonusIdType type, int value )
	{
		// Only a matching type is scaled, rounding down. With Medal, bonus_id 2 and rate 1.5, a
		// value of 7 gives 10.5, which becomes 10. A non-matching type returns the value
		// unchanged.
		if( (int)type == bonus_id ) 
		{
			value = Mathf.FloorToInt(value * rate);
		}
		return value;
	}

	/// <summary>
	/// キャスト
	/// </summary>
	/// <returns>クラス</returns>
	/// <param name="record">データ</param>
	public static implicit operator WeekdayBonus(Dictionary<string, object> record)
	{
		return new WeekdayBonus(record);
	}
}
