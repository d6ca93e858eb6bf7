/*
 * Holds one league reward row: the reward item, its kind and its count for a given rank, valid
 * between start_at and end_at. All seven columns are required and parsed in the constructor. A
 * missing key or a malformed number or date throws before the record exists.
 */
using System;
using System.Collections.Generic;

public class LeagueReward: RecordBase<LeagueReward>
{
	public int id { get; private set; }
	public int rank { get; private set; }
	public DateTime start_at { get; private set; }
	public DateTime end_at { get; private set; }
	public int item_id { get; private set; }
	public int kind { get; private set; }
	public int item_num { get; private set; }

	public static implicit operator LeagueReward(Dictionary<string, string> record)
	{
		return new LeagueReward(record);	
	}

	public LeagueReward(Dictionary<string, string> record)
	{
		id = Int32.Parse(record["id"]);
		rank = Int32.Parse(record["rank"]);
		start_at = DateTime.Parse(record["start_at"]);
		end_at = DateTime.Parse(record["end_at"]);
		item_id = Int32.Parse(record["item_id"]);
		kind = Int32.Parse(record["kind"]);
		item_num = Int32.Parse(record["item_num"]);
	}
}
