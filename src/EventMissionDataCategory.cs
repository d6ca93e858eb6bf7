/*
 * Display helpers for event mission categories. Each BaseCategory subclass chooses a SheetIndex,
 * and BaseCategory turns that index, the category id and the counts into atlas indexes and sprite
 * names. Status picks one of five sheets by sort_order, while Bingo and Comp always use their own
 * sheet.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventMissionDataCategory {
	public enum SheetIndex{
		SheetNo1,
		SheetNo2,
		SheetNo3,
		SheetNo4,
		SheetNo5,
		SheetBingo,
		SheetComp,
	}

	// ステータスで使用
	public class Status : BaseCategory
	{
		public Status(Dictionary<string, object> record) : base(record)
		{
		}

		protected override SheetIndex GetSheetIndex()
		{
			// A sort_order of 2 to 5 selects the matching sheet; 1 and any other value, including
			// 0 or 6, fall back to SheetNo1.
			switch(sort_order)
			{
			case 5:
				return SheetIndex.SheetNo5;
			case 4:
				return SheetIndex.SheetNo4;
			case 3:
				return SheetIndex.SheetNo3;
			case 2:
				return SheetIndex.SheetNo2;
			default:
				return SheetIndex.SheetNo1;
			}
		}
	}

	// ビンゴで使用
	public class Bingo : BaseCategory
	{
		public Bingo(Dictionary<string, object> record) : base(record)
		{
		}

		protected override SheetIndex GetSheetIndex()
		{
			return SheetIndex.SheetBingo;
		}
	}

	// コンプリートで使用
	public class Comp : BaseCategory
	{
		/// <summary>
		/// Comp has only the parameterless constructor, so every field stays 0: it has no character
		/// sprite, its atlas index is 0, and IsCleared is true since 0 &gt;= 0.
		/// </summary>
		protected override SheetIndex GetSheetIndex()
		{
			return SheetIndex.SheetComp;
		}
	}

	// カテゴリー用
	public abstract class BaseCategory
	{
		public int category_id { get; protected set; }
		public string category_name { get; protected set; }
		public int sort_order { get; protected set; }
		public int setting_count { get; protected set; }
		public int cleared_count { get; protected set; }

		public bool IsCleared()
		{
			// A setting_count of 0 or less counts as cleared, and clearing more than the required
			// number still counts.
			return cleared_count >= setting_count;
		}

		public int CharaAtlasIndex()
		{
			if(category_id == 0)
			{
				return 0;
			}

			// Integer division on the id's hundreds: 1101 gives (11 - 1) / 10 = 1 and 305 gives (3
			// - 1) / 10 = 0. Ids below 100 also give 0, since -1 / 10 truncates to 0.
			return (((category_id /100) -1)/10);
		}

		public string CharaSpriteName()
		{
			if(category_id == 0)
			{
				return string.Empty;
			}

			// For example, id 1101 gives mission_chr1101_02 when cleared and mission_chr1101_01
			// when not.
			string spriteName = string.Format("mission_chr{0}", category_id);
			return IsCleared() ? string.Format("{0}_02",spriteName) : string.Format("{0}_01",spriteName);
		}

		public string IconClearSpriteName()
		{
			return IsCleared() ? "icon_complete" : "icon_notcomplete";
		}

		public int SheetAtlasIndex()
		{
			// Sheets 4 and 5, bingo and complete come from atlas 1, and sheets 1 to 3 come from
			// atlas 0.
			switch(GetSheetIndex())
			{
			case SheetIndex.SheetNo4:
			case SheetIndex.SheetNo5:
			case SheetIndex.SheetBingo:
			case SheetIndex.SheetComp:
				return 1;
			default:
				return 0;
			}
		}

		public string SheetSpriteName()
		{
			string spriteName = "mission_sheet_";

			// The numeric suffix is not the sheet's position: SheetNo4 maps to mission_sheet_6 and
			// SheetNo5 to mission_sheet_7.
			switch(GetSheetIndex())
			{
			case SheetIndex.SheetComp:
				return string.Format("{0}10", spriteName);
			case SheetIndex.SheetBingo:
				return string.Format("{0}9", spriteName);
			case SheetIndex.SheetNo5:
				return string.Format("{0}7", spriteName);
			case SheetIndex.SheetNo4:
				return string.Format("{0}6", spriteName);
			case SheetIndex.SheetNo3:
				return string.Format("{0}3", spriteName);
			case SheetIndex.SheetNo2:
				return string.Format("{0}2", spriteName);
			default:
				return string.Format("{0}1", spriteName);
			}
		}

		public BaseCategory(Dictionary<string, object> record)
		{
			// Every field is required, and the counts and ids go through int.Parse, so a missing
			// key or a non-numeric value throws.
			category_id = int.Parse(record["category_id"].ToString());
			category_name = record["category_name"].ToString();
			sort_order = int.Parse(record["sort_order"].ToString());
			setting_count = int.Parse(record["setting_count"].ToString());
			cleared_count = int.Parse(record["cleared_count"].ToString());
		}

		public BaseCategory()
		{
		}

		protected abstract SheetIndex GetSheetIndex();
	}
}
