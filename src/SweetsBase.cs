/*
 * Parses one sweets master row into its id, display name, score and fire-point rewards and an
 * optional medal reward. The id is read as a SweetsType, whose members are the known item codes.
 */
using UnityEngine;
using System.Collections.Generic;

//[お菓子基本データ取得]
public class SweetsBase : RecordBase<SweetsBase>
{
	/// <summary>
	/// Members have negative codes or codes spaced in tens, and rows store these numbers directly
	/// in their id column.
	/// </summary>
	public enum SweetsType
	{
		Heart       = -100,
		RedPant     = -200,
		BuriBuri    = -300,
		DropSweetsLv1 = 100,
		DropSweetsLv2 = 110,
		DropSweetsLv3 = 120,
		DropSweetsLv4 = 130,
		SweetsALv1  = 200,
		SweetsALv2  = 210,
		SweetsALv3  = 220,
		SweetsBLv1  = 300,
		SweetsBLv2  = 310,
		SweetsBLv3  = 320,
		SweetsC     = 400,
		SweetsDLv1  = 500,
		SweetsDLv2  = 510,
		SweetsELv1  = 600,
		SweetsELv2  = 610,
		SweetsF     = 700,
		SweetsGLv1  = 800,
		SweetsGLv2  = 810,
		SweetsGLv3  = 820,
		SweetsHLv1  = 900,
		SweetsHLv2  = 910,
		MagnetSweets = 5000,
		CurryLv1 = 5010,
		CurryLv2 = 5020,
		CurryLv3 = 5030,
		GemLv1 = 10010,
		GemLv2 = 10020,
		GemLv3 = 10030,
		MedalLv1 = 11000,
		MedalLv2 = 11010,
		MedalLv3 = 11020,
		DropMedalLv1 = 12000,
		DropMedalLv2 = 12010,
		DropMedalLv3 = 12020,
		Grilled = 13000
	}

	/// <summary>
	/// キャスト
	/// </summary>
	/// <param name="record">データ</param>
	/// <returns>クラス</returns>
	public static implicit operator SweetsBase(Dictionary<string, string> record) 
	{
		// A null row converts to null instead of throwing, so a failed lookup can be assigned
		// straight to a SweetsBase variable.
		return (record != null) ? new SweetsBase(record) : null;
	}

	/// <summary>
	/// マスターデータ取得
	/// </summary>
	/// <param name="record"></param>
	public SweetsBase(Dictionary<string, string> record)
	{
		// The cast accepts any integer, even one with no named member.
		id = (SweetsType)int.Parse(record["id"]);
		name = record["name"];
		add_score = int.Parse(record["add_score"]);
		add_fire_point = int.Parse(record["add_fire_point"]);

		// add_medal is the only optional column, and rows without it get 0.
		if (record.ContainsKey("add_medal"))
		{
			add_medal = int.Parse(record["add_medal"]);
		}
		else
		{
			add_medal = 0;
		}

	}

	/// <summary>
	/// プロパティ
	/// </summary>
	public SweetsType id			{ get; private set; }	// ID
	public string name			    { get; private set; }	// 表示名	NULLの場合は表示しない
	public int add_score			{ get; private set; }	// 取得スコア
	public int add_fire_point		{ get; private set; }	// 取得ファイヤーポイント
	public int add_medal			{ get; private set; }	// 付与メダル

}
