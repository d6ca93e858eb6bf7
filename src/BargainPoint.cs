/*
 * Represents one point-campaign row (its type, period, point range and daily cap) and builds the
 * text shown for the points needed. PointText prefers a text column from the record and otherwise
 * composes the range plus the cap text from DailyLimitText.
 */
using System;
using System.Collections.Generic;

public class BargainPoint : RecordBase<BargainPoint>
{
	/// <summary>
	/// ポイントタイプ
	/// </summary>
	public enum PointType
	{
		// ガチャプレミアム
		GachaPremium = 1,
		// ガチャ
		GachaNormal  = 13,
	}

	public int type { get; private set; }
	public string title { get; private set; }
	public DateTime start_at { get; private set; }
	public DateTime end_at { get; private set; }
	public int min_point { get; private set; }
	public int max_point { get; private set; }
	public int daily_limit { get; private set; }
	public string point_text { get; private set; }

	public BargainPoint(Dictionary<string, string> record)
	{
		this.type = int.Parse(record["type"]);
		this.title = record["title"];
		this.start_at = DateTime.Parse(record["start_at"]);
		this.end_at = DateTime.Parse(record["end_at"]);
		this.min_point = int.Parse(record["min_point"]);
		this.max_point = int.Parse(record["max_point"]);
		this.daily_limit = int.Parse(record["daily_limit"]);
		// point_text is the only optional column. When it is absent the field stays null, which
		// tells PointText to build the text itself; a present but empty value is returned as is.
		this.point_text = record.ContainsKey("point_text") ? record["point_text"] : null;
	}

	/// <summary>
	/// ポイントの必要数表示
	/// </summary>
	/// <returns></returns>
	public string PointText()
	{
		if (this.point_text == null) {
			var pointText = "";
			// Example: min 10 and max 10 give 10pt, while min 5 and max 20 give 5～20pt.
			if (this.min_point == this.max_point) {
				pointText = string.Format("{0}pt", this.min_point.ToString());
			}else {
				pointText = string.Format("{0}～{1}pt", this.min_point.ToString(), this.max_point.ToString());
			}
			return pointText + DailyLimitText();
		}else {
			return this.point_text;
		}
	}

	public string DailyLimitText()
	{
		if (this.daily_limit > 0) {
			// 上限を確認して、その倍数のptを一日の上限として表示する
			int count = (this.min_point <= this.max_point) ? this.max_point : this.min_point;
			return string.Format("(1日{0}ptまで)", count * this.daily_limit);
		}
		return string.Empty;
	}

	public static implicit operator BargainPoint(Dictionary<string, string> record)
	{
		return new BargainPoint(record);
	}
}
