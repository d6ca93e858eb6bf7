/*
 * Typed views over single mission entries. BaseData parses the common fields and builds a
 * RewardView for the item. The subclasses differ only in how they fill type_id and in which
 * sprite, condition and title they report. NoClear, Cleared and Extra read type_id from the entry.
 * Bingo and Comp fix it at 0, hide the type image, show the reward name as the condition and use
 * the condition text as the title.
 */
using System.Collections.Generic;

public class EventMissionDataList {
	public class NoClear : BaseData
	{
		public NoClear(Dictionary<string, object> eventMission) : base(eventMission)
		{
			type_id = int.Parse(eventMission["type_id"].ToString());
		}

		public override string ClearSpriteName ()
		{
			// Cleared and NoClear return the same badge, and only is_clear decides whether it is
			// shown.
			return IsCleared() ? "mission_clear_jp" : string.Empty;
		}
	}

	public class Cleared : BaseData
	{
		public Cleared(Dictionary<string, object> eventMission) : base(eventMission)
		{
			type_id = int.Parse(eventMission["type_id"].ToString());
		}

		public override string ClearSpriteName ()
		{
			return IsCleared() ? "mission_clear_jp" : string.Empty;
		}
	}

	// ビンゴ用
	public class Bingo : BaseData
	{
		public Bingo(Dictionary<string, object> eventMission) : base(eventMission)
		{
			// Fixed at 0 instead of being read from the entry; IsTypeImage returns false for this
			// class.
			type_id = 0;
		}

		public override string ClearSpriteName ()
		{
			return IsCleared() ? "mission_bingo_jp" : string.Empty;
		}

		public override bool IsTypeImage ()
		{
			return false;
		}

		public override string GetCondition ()
		{
			return ItemName();
		}

		public override string GetTitle()
		{
			return condition;
		}
	}

	// コンプリート用
	public class Comp : BaseData
	{
		public Comp(Dictionary<string, object> eventMission) : base(eventMission)
		{
			type_id = 0;
		}

		public override string ClearSpriteName ()
		{
			// Comp uses the bingo badge rather than a separate one.
			return IsCleared() ? "mission_bingo_jp" : string.Empty;
		}

		public override bool IsTypeImage ()
		{
			return false;
		}

		public override string GetCondition ()
		{
			return ItemName();
		}

		public override string GetTitle()
		{
			return condition;
		}
	}

	public class Extra : BaseData
	{
		public Extra(Dictionary<string, object> eventMission) : base(eventMission)
		{
			// Extra keeps the base ClearSpriteName, so it shows no clear badge even when cleared.
			type_id = int.Parse(eventMission["type_id"].ToString());
		}
	}

	public abstract class BaseData {
		public string condition { get; protected set; }
		public int item_id { get; protected set; }
		public int kind { get; protected set; }
		public int item_num { get; protected set; }
		public int is_clear { get; protected set; }
		public int type_id { get; protected set; }

		private RewardView rewardView;

		public bool IsCleared()
		{
			// Only exactly 1 means cleared; 0, 2 and negative values all read as not cleared.
			return is_clear == 1;
		}

		public virtual string ClearSpriteName()
		{
			return string.Empty;
		}

		public virtual bool IsTypeImage()
		{
			return true;
		}

		public virtual string TypeSpriteName()
		{
			return Util.MissionSpriteName(type_id);
		}

		public virtual string TypeSpriteIconName()
		{
			return Util.MissionSpriteIconName(type_id);
		}

		public virtual string GetCondition ()
		{
			return condition;
		}

		public virtual string GetTitle()
		{
			return string.Empty;
		}

		protected string ItemName()
		{
			// rewardView is set in the constructor, so this returns the name of the reward built
			// from item_id, kind and item_num.
			return rewardView.GetRewardName();
		}

		public BaseData(Dictionary<string, object> record)
		{
			condition = record["condition"].ToString();
			item_id = int.Parse(record["item_id"].ToString());
			kind = int.Parse(record["kind"].ToString()); ;
			item_num = int.Parse(record["item_num"].ToString());
			is_clear = int.Parse(record["is_clear"].ToString()); ;

			// The base constructor runs before a subclass sets type_id, so type_id is still 0 at
			// this point.
			rewardView = new RewardView(item_id, kind, item_num);
		}
	}
}
