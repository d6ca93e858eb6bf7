/*
 * One battle tuning row: a setting id and three float parameters whose meaning depends on the id.
 * The DropSweets and Enemy enumerations are declared alongside, but the constructor reads only
 * setting_id and the three params.
 */
using System.Collections.Generic;

public class BattleSetting : RecordBase<BattleSetting>
{
	/// <summary>
	/// Ids are sparse and grouped by hundreds, so a row maps to a named member only if its id
	/// equals one of these exact values.
	/// </summary>
	public new enum SettingType
	{
		// モジュールのオンオフ情報
		AreaEnabled                     = 500,

		// ID情報
		MissionTypeID                   = 1003,

		// 対戦の設定処理
		GroupWait                       = 1100,
		ItemBoxGroupWait                = 1101,

		// ドロップ設定処理
		DropRate                        = 1200,

		// アイテムの出現
		ItemWait                        = 1300,

		// 火モードのノルマ
		FirePointNorma                  = 2000,

		// 復帰の時間
		SweetsRevivalTime               = 5000,
		EnemyRevivalTime                = 5100,
		ItemBoxRevivalTime              = 5200,
	}

	// ビッグブロックにドロップするお菓子
	public new enum DropSweets
	{
		/// <summary>
		/// Numbered consecutively from 0, as is Enemy below.
		/// </summary>
		Lv1     = 0,
		Lv2     = 1,
		Lv3     = 2,
		Lv4     = 3,
		GemLv1  = 4,
		GemLv2  = 5,
		GemLv3  = 6,
		RedPant = 7,
	}

	// 邪魔キャラ
	public new enum Enemy
	{
		BlackCloud  = 0,
		FlyingEnemy = 1,
		Meteo       = 2,
		Needle      = 3,
		NormalEnemy = 4,
		TallEnemy   = 5,
		Banana      = 6,
	}

	public SettingType setting_id { get; private set; }

	public float param1 { get; private set; }

	public float param2 { get; private set; }

	public float param3 { get; private set; }

	public BattleSetting(Dictionary<string, string> record)
	{
		this.setting_id = (SettingType)int.Parse(record["setting_id"]);
		// float.Parse follows the current culture, so a decimal separator that differs from the
		// data's can throw or be misread. All three params must be present even if a setting uses
		// fewer.
		this.param1 = float.Parse(record["param1"]);
		this.param2 = float.Parse(record["param2"]);
		this.param3 = float.Parse(record["param3"]);
	}
	
	public static implicit operator BattleSetting(Dictionary<string, string> record)
	{
		return new BattleSetting(record);
	}
}
