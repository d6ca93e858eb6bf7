/*
 * Parses one event mission record from the API into typed properties and groups its cleared and
 * not-cleared missions into ordered lists per category. The record constructor reads the title,
 * period, flags and counts and casts the nested category, cleared, noclear and bingo tables. It
 * then calls SetEventMissionCategoryDataAll, which needs missionCategory, missionCleared and
 * missionNoClear to be set already. GetMissionFeed reads missionNoClear on its own to count
 * missions still open. An instance made with the parameterless constructor has isEnable false and
 * every table null.
 */
using System.Collections.Generic;
using System;

public class EventMissionData {
	public bool isEnable {get; private set;}

	public string title { get; private set; }
	public bool isExtra { get; private set; }
	public DateTime start_at { get; private set; }
	public DateTime end_at { get; private set; }
	public Dictionary<string, object> missionCategory { get; private set; }
	public Dictionary<string, object> missionCleared { get; private set; }
	public Dictionary<string, object> missionNoClear { get; private set; }
	public Dictionary<string, object> missionBingo { get; private set; }
	public Dictionary<string, object> missionExtra { get; private set; }
	public Dictionary<int, List<EventMissionDataList.BaseData>> missionCategoryDataAll { get; private set; }
	public int categoryCount { get; private set; }
	public int bingoCount { get; private set; }
	public bool isExtraOpen { get; private set; }
	public int extraCategory { get; private set; }

	// 未挑戦ミッションで使用
	public enum MissionType
	{
		Cleared = 0,
		NoClear = 1,
		Bingo = 2,
		Extra = 3,
	}

	public EventMissionData()
	{
		// Every table stays null here, so isEnable is what tells this empty instance apart from a
		// parsed one.
		isEnable = false;
	}

	public EventMissionData(Dictionary<string, object> record)
	{
		title = record[Api.Key.MissionTitle].ToString();
		// Only the exact string "1" counts as true; any other value, such as "0" or "true", gives
		// false.
		isExtra = record[Api.Key.MissionExtra].ToString() == "1" ? true : false;
		start_at = DateTime.Parse(record[Api.Key.MissionStartDate].ToString());
		end_at = DateTime.Parse(record[Api.Key.MissionEndDate].ToString());
		// These casts throw if a key is missing or holds another type, so unlike the extra data,
		// these four tables are required.
		Dictionary<string, object> data = (Dictionary<string, object>)record[Api.Key.MissionData];
		missionCategory = (Dictionary<string, object>)data["category"];
		missionCleared = (Dictionary<string, object>)data["cleared"];
		missionNoClear = (Dictionary<string, object>)data["noclear"];
		missionBingo = (Dictionary<string, object>)data["bingo"];

		categoryCount = int.Parse(record[Api.Key.MissionCategoryCount].ToString());
		bingoCount = int.Parse(record[Api.Key.MissionBingoCount].ToString());

		// Extra data is optional and falls back to an empty table rather than null.
		if(record.ContainsKey(Api.Key.MissionExtraData))
		{
			missionExtra = (Dictionary <string, object>)record[Api.Key.MissionExtraData];
		}
		else{
			missionExtra = new Dictionary<string, object>();
		}

		extraCategory = record.ContainsKey(Api.Key.MissionExtraCategory) ? record[Api.Key.MissionExtraCategory].ToInt() : 0;

		if(record.IsMatch(Api.Key.MissionExtraOpen,v => v.ToString() == "1"))
		{
			isExtraOpen = true;
		}
		else{
			isExtraOpen = false;
		}

		SetEventMissionCategoryDataAll();
		isEnable = true;
	}

	/// <summary>
	/// Builds missionCategoryDataAll, which holds, for each category id, up to five missions
	/// ordered by slot number. Entries come from missionCleared and then from missionNoClear, and
	/// both tables are keyed first by category id and then by slot.
	/// </summary>
	private void SetEventMissionCategoryDataAll()
	{
		missionCategoryDataAll = new Dictionary<int, List<EventMissionDataList.BaseData>>();

		EventMissionDataList.BaseData data;

		// オフセット用
		Dictionary<int, Dictionary<int, EventMissionDataList.BaseData>> offSetData = new Dictionary<int, Dictionary<int, EventMissionDataList.BaseData>>();

		foreach(KeyValuePair<string, object> pair in missionCategory)
		{
			Dictionary<string, object> r = (Dictionary<string, object>)pair.Value;
			offSetData[r["category_id"].ToInt()] = new Dictionary<int, EventMissionDataList.BaseData>();
		}

		if(missionCleared != null && missionCleared.Count > 0)
		{
			foreach(KeyValuePair<string, object> pair in missionCleared)
			{
				foreach(KeyValuePair <string, object>ev in pair.Value as Dictionary<string, object>)
				{
					data = new EventMissionDataList.Cleared((Dictionary<string, object>)ev.Value);
					offSetData[pair.Key.ToInt()][ev.Key.ToInt()] = data;
				}
			}
		}

		// This pass runs after the cleared pass, so when both tables hold the same category and
		// slot, the NoClear entry replaces the Cleared one.
		if(missionNoClear != null && missionNoClear.Count > 0)
		{
			foreach(KeyValuePair<string, object> pair in missionNoClear)
			{
				foreach(KeyValuePair <string, object>ev in pair.Value as Dictionary<string, object>)
				{
					data = new EventMissionDataList.NoClear((Dictionary<string, object>)ev.Value);
					offSetData[pair.Key.ToInt()][ev.Key.ToInt()] = data;
				}
			}
		}

		foreach(KeyValuePair<string, object> pair in missionCategory)
		{
			Dictionary<string, object> r = (Dictionary<string, object>)pair.Value;

			missionCategoryDataAll[r["category_id"].ToInt()] = new List<EventMissionDataList.BaseData>(5);

			// Slots are read in order from 1 to 5 and missing ones are skipped. For example, slots
			// {3, 1, 8} give a list of slot 1 then slot 3, and slot 8 is dropped.
			for(int i = 1; i <= 5; i++)
			{
				if(offSetData[r["category_id"].ToInt()].ContainsKey(i))
				{
					missionCategoryDataAll[r["category_id"].ToInt()].Add(offSetData[r["category_id"].ToInt()][i]);
				}
			}
		}
	}

	/// <summary>
	/// Counts missions in missionNoClear whose is_clear is not 1 and returns 0 for a null or empty
	/// table. Each call builds a new NoClear, and with it a RewardView, for every entry.
	/// </summary>
	public int GetMissionFeed()
	{
		int count = 0;

		if(missionNoClear == null || missionNoClear.Count == 0)
		{
			return count;
		}

		foreach(KeyValuePair<string, object> pair in missionNoClear)
		{
			Dictionary<string, object> c = (Dictionary<string,object>)pair.Value;

			foreach(KeyValuePair<string, object> evpair in c)
			{
				EventMissionDataList.NoClear noClear = new EventMissionDataList.NoClear((Dictionary<string,object>)evpair.Value);

				if(!noClear.IsCleared())
				{
					count++;
				}
			}
		}

		return count;
	}
}
