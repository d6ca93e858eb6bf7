/*
 * Holds global limits and settings read from one record of Dictionary<string, object> values. The
 * parameterless constructor fills every value with built-in defaults. The record constructor
 * overrides those defaults only for keys that are present, except invite_limit, which is required.
 * Nested cosplay level caps and per-platform reward values each have their own small class with
 * the same default-or-parse pattern.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// テキストデータ
/// </summary>
public class TextData : RecordBase<TextData>
{
	/// <summary>
	/// These defaults match the fallbacks the record constructor uses for each optional key.
	/// </summary>
	public TextData(){
		invite_limit = 30;
		point_cap = 999999999;
		medal_cap = 9999;
		run_medal_cap = 9999;
		exp_cap = 3000;
		run_exp_cap = 3000;

		cosplay_data = new TextDataCosplay();
		careward = new TextDataCAReward();
	}

	/// <summary>
	/// マスターデータ取得
	/// </summary>
	/// <param name="record"></param>
	public TextData(Dictionary<string, object> record)
	{
		// invite_limit has no fallback, so a record without it throws KeyNotFoundException.
		invite_limit = int.Parse(record["invite_limit"].ToString()); 
		// Each value is parsed from its ToString text, so both numbers and numeric strings are
		// accepted from the decoded JSON.
		point_cap = record.ContainsKey("point_cap") ? long.Parse(record["point_cap"].ToString()) : 999999999;
		medal_cap = record.ContainsKey("medal_cap") ? int.Parse(record["medal_cap"].ToString()) : 9999;
		run_medal_cap = record.ContainsKey("run_medal_cap") ? int.Parse(record["run_medal_cap"].ToString()) : 9999;
		exp_cap = record.ContainsKey("exp_cap") ? int.Parse(record["exp_cap"].ToString()) : 3000;
		run_exp_cap = record.ContainsKey("run_exp_cap") ? int.Parse(record["run_exp_cap"].ToString()) : 3000;
		// When a nested object is present, all of its fields are required. When it is absent, the
		// whole block falls back to defaults.
		cosplay_data = record.ContainsKey("cosplay_data") ? new TextDataCosplay(record["cosplay_data"]) : new TextDataCosplay();
		careward = record.ContainsKey("careward") ? new TextDataCAReward(record["careward"]) : new TextDataCAReward();
	}
	public int invite_limit { get; private set; } // ガチャで招待できる上限人数
	public long point_cap { get; private set; } // ポイント上限値
	public int medal_cap { get; private set; } // メダル上限値
	public int run_medal_cap { get; private set; } // 1プレイで獲得できるメダルの上限値
	public int exp_cap { get; private set; } // リザルト獲得経験値の上限値
	public int run_exp_cap { get; private set; } // リザルト獲得経験値の上限値
	public TextDataCosplay cosplay_data { get; private set; } // コスプレデータ
	public TextDataCAReward careward { get; private set; }

	/// <summary>
	/// キャスト
	/// </summary>
	/// <returns>クラス</returns>
	/// <param name="record">データ</param>
	public static implicit operator TextData(Dictionary<string, object> record)
	{
		return new TextData(record);
	}

	/// <summary>
	/// Level caps per rarity; by default SSR is limited to 5 and every other rarity to 99.
	/// </summary>
	public class TextDataCosplay
	{
		public TextDataCosplay(){
			max_level_n = 99;
			max_level_r = 99;
			max_level_sr = 99;
			max_level_ssr = 5;
			max_level_sp = 99;
		}
		public TextDataCosplay(object cosplayData){
			// If the value is not a Dictionary<string, object>, the as cast yields null and the
			// next line throws NullReferenceException.
			Dictionary<string, object> cosplay_data = cosplayData as Dictionary<string, object>;

			max_level_n = int.Parse(cosplay_data["max_level_n"].ToString());
			max_level_r = int.Parse(cosplay_data["max_level_r"].ToString());
			max_level_sr = int.Parse(cosplay_data["max_level_sr"].ToString());
			max_level_ssr = int.Parse(cosplay_data["max_level_ssr"].ToString());
			max_level_sp = int.Parse(cosplay_data["max_level_sp"].ToString());
		}
		public int max_level_n { get; private set; } // Nレアリティレベルの上限値
		public int max_level_r { get; private set; } // Rレアリティレベルの上限値
		public int max_level_sr { get; private set; } // SRレアリティレベルの上限値
		public int max_level_ssr { get; private set; } // SSRレアリティレベルの上限値
		public int max_level_sp { get; private set; } // SPレアリティレベルの上限値
	}

	public class TextDataCAReward
	{
		/// <summary>
		/// Defaults: iOS 1 and android 0.
		/// </summary>
		public TextDataCAReward(){
			iOS = 1;
			android = 0;
		}
		public TextDataCAReward(object careward){
			// Both platform keys are required once the object is present, and each is parsed as
			// float.
			Dictionary<string, object> _careward = careward as Dictionary<string, object>;
			
			iOS = float.Parse(_careward["iOS"].ToString());
			android = float.Parse(_careward["android"].ToString());
		}
		public float iOS { get; private set; } // iOS用ハート増減値
		public float android { get; private set; } // Android用ハート増減値
	}
}
