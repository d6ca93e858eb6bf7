/*
 * Wraps one sale-period row and answers whether the sale is running now and what end-time text to
 * show. Both methods work from start_at and end_at, which the constructor parses once.
 */
using System;
using System.Collections.Generic;

public class BargainSetting : RecordBase<BargainSetting>
{
	public int bargain_id { get; private set; }
	public DateTime start_at { get; private set; }
	public DateTime end_at { get; private set; }
	public int point_to_medal_rate { get; private set; }
	public int daily_max_total_point { get; private set; }
	public int priority { get; private set; }

	public BargainSetting(Dictionary<string, string> record)
	{
		this.bargain_id = int.Parse(record["bargain_id"]);
		this.start_at = DateTime.Parse(record["start_at"]);
		this.end_at = DateTime.Parse(record["end_at"]);
		this.point_to_medal_rate = int.Parse(record["point_to_medal_rate"]);
		this.daily_max_total_point = int.Parse(record["daily_max_total_point"]);
		this.priority = int.Parse(record["priority"]);
	}
	
	/// <summary>
	/// 有効な大安売りかを返す
	/// </summary>
	/// <returns></returns>
	public bool isEnable()
	{
		var nowTime = Util.DateTimeNow();
		// Both bounds are exclusive, so the sale counts as inactive at exactly start_at and at
		// exactly end_at.
		return (nowTime > this.start_at && this.end_at > nowTime);
	}

	/// <summary>
	/// 終了予定の表示
	/// </summary>
	/// <returns></returns>
	public string LastDatetime()
	{
		// end_at is converted to Unix seconds and narrowed to int before Util.LastTimestampText
		// formats it.
		return Util.LastTimestampText((int)Util.DateTimeToUnixTime(this.end_at));
	}
	
	public static implicit operator BargainSetting(Dictionary<string, string> record)
	{
		return new BargainSetting(record);
	}
}
