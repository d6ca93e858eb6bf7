/*
 * Parses one league master row, reading hi_point as a 64-bit value, and reports whether the league
 * is open yet.
 */
using System;
using System.Collections.Generic;

public class LeagueBase: RecordBase<LeagueBase>
{
	public int id { get; private set; }
	public string name { get; private set; }

	public long hi_point { get; private set; }
	/// <summary>
	/// Icon sprite name built from the id; for example, id 3 gives "league_icon3".
	/// </summary>
	public string IcoName{ get{ return string.Format("league_icon{0}",id); } }
	public DateTime release_at { get; private set; }
	public DateTime ranking_start_at { get; private set; }

	public static implicit operator LeagueBase(Dictionary<string, string> record)
	{
		return new LeagueBase(record);	
	}

	public LeagueBase(Dictionary<string, string> record)
	{
		id = Int32.Parse(record["id"]);
		name = record["name"];
		hi_point = Int64.Parse(record["hi_point"]);
		release_at = DateTime.Parse(record["release_at"]);
		ranking_start_at = DateTime.Parse(record["ranking_start_at"]);
	}

	/// <summary>
	/// A league is enabled from its release moment onward, inclusive, as measured by
	/// Util.DateTimeNow.
	/// </summary>
	public bool IsEnable()
	{
		DateTime now = Util.DateTimeNow();
		return now >= release_at;
	}
}
