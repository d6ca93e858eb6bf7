using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One tuning row: a setting id plus three float parameters.
/// </summary>
public class RunSetting : RecordBase<RunSetting>
{
	public enum Enemy
	{
		BlackCloud = 0, // 進路隔壁雲
		FlyingEnemy = 1,// 島の間通行人
		Meteo = 2,		// 複数落下隕石
		Needle = 3,		// 地面の針
		NormalEnemy = 4,// 進路通行人
		TallEnemy	= 5,// 進路通行人（〜電柱）
		FlyingRedEnemy = 6,	//	島の間通行人（赤）
		RedEnemy = 7,		//	進路通行人（赤）
		FlyingYellowEnemy = 8,	//島の間通行人（黄）
		YellowEnemy = 9,		//進路通行人（黄）
		NormalCactus = 10,	// 進路盆栽（三間）
		TallCactus = 11,	// 進路盆栽（五間）
		Broccoli = 12,		// 島の間盆栽（ブロッコリー）
		NormalTomato = 13,	// 島の間盆栽（トマト）
		BigTomato = 14,		// 島の間盆栽（大トマト）
		Eggplant = 15,		// 島の間盆栽（ナス）
		Pumpkin = 16,		// 島の間盆栽（かぼちゃ）
		UFOLv1 = 17,		// ＵＦＯ（Lv1）
		UFOLv2 = 18,		// ＵＦＯ（Lv2）
		UFOLv3 = 19,		// ＵＦＯ（Lv3）
		UFOLv4 = 20,		// ＵＦＯ（Lv4）
		DogSoldier = 21,	// 進路イヌ（兵士）
	}

    public enum DropSweets
    {
        Lv1 = 0,        // お菓子Lv1
        Lv2 = 1,        // お菓子Lv2
        Lv3 = 2,        // お菓子Lv3
        Lv4 = 3,        // お菓子Lv4
		GemLv1 = 4,		// 宝石Lv1
        GemLv2 = 5,     // 宝石Lv2
        GemLv3 = 6,     // 宝石Lv3
        RedPant = 7,    // 赤パン
        DropMedalLv1 = 8,   // メダルLv１
		DropMedalLv2 = 9,	// メダルLv2
		DropMedalLv3 = 10,	//メダルLv3
		Grilled	= 11,	//焼き魚
    }

	public enum SettingType
	{
		/// <summary>
		/// Group order matters: the 500s are flags, and from 1000 up the settings go in hundreds
		/// and thousands by category. New values should stay inside their range.
		/// </summary>
		AreaEnabled = 500,		// 島の間の有効フラグ
		FireAreaEnabled = 501,		// 炎の時再生される島の間の有効フラグ

		/* １）区間 */
		StageScoreNorma = 1000,	// ステージ間のスコアノルマ
        StageSweetsNorma = 1001, // ステージ間の黄金貨ノルマ
		StageMileageNorma = 1002, // ステージ間の走行距離ノルマ

		/* ２）中間ポイント */
		GroupWait = 1100,		// グループ生成時の待ち時間の最大値
        FireGroupWait = 1101, // グループ生成時の待ち時間の最大値

        /* ３）ドロップ率 */
		DropRate = 1200,		// ドロップ率

		/* ４）イベント */
		ItemWait = 1300,		// アイテム登場までの待ち時間
		AddScore = 1400,		// イベントでの基礎スコア
		AddFirePoint = 1500,	// 火事イベント時但し書きのかかっているもの発動タイミング
        
        /* 5) ステージ */
        StageSpeed = 1600,        // ステージ速度
        FireStageSpeed = 1601,    // ステージ速度

		AddEventPoint = 1700,	// イベントカウントを増やすタイミング


        /* 2000) 火事演出 */
        FirePointNorma = 2000,  // 火事演出イベント終了
        
		/* 3000) 音 */
        SpinRate = 3000,        // スピン率


        /* 4000) 取得メダル量 */
        MedalAdjust = 4000, // メダル量


		/* 4100) 取得経験値 */
		ExpAdjust = 4100,	//取得経験値


		/* 5000) アイテム効果時間 */
        RocketDefaultTime = 5000,
		MagnetDefaultTime = 5001,
		LadderDefaultTime = 5002,
		GiantDefaultTime = 5003,
		ShadowDefaultTime = 5004,
	}

	public SettingType setting_id { get; private set; }
	public float param1 { get; private set; }
	public float param2 { get; private set; }
	public float param3 { get; private set; }
	
	public static implicit operator RunSetting(Dictionary<string, string> record)
	{
		return new RunSetting(record);	
	}
	
	public RunSetting(Dictionary<string, string> record)
	{
        // An id outside the enum is still stored without error, so callers cannot rely on it being
        // a named value.
        setting_id = (SettingType)Int32.Parse(record["setting_id"]);
        // float.Parse uses the current culture, so the decimal separator depends on the device
        // locale.
        param1 = float.Parse(record["param1"]);
        param2 = float.Parse(record["param2"]);
        param3 = float.Parse(record["param3"]);
	}
}
