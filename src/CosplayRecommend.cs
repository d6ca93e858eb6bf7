/*
 * Holds one master-data row that recommends a card for a time window, together with a sort order
 * and explanation texts, and reports whether that window is open now.
 */
using System;
using System.Collections.Generic;

public class CosplayRecommend : RecordBase<CosplayRecommend>
{
	public CosplayRecommend(Dictionary<string, string> record)
	{
		cardId = int.Parse(record["card_id"]);
		startAt = DateTime.Parse(record["start_at"]);
		endAt = DateTime.Parse(record["end_at"]);
		sort = int.Parse(record["sort"]);
		explainTop = record["explain_top"];
		explainBoeforeGet = record["explain_before_get"];
		explainAfterGet = record["explain_after_get"];
	}

	public int cardId { get; private set; }

	public DateTime startAt { get; private set; }

	public DateTime endAt { get; private set; }

	public int sort { get; private set; }

	public string explainTop { get; private set; }

	public string explainBoeforeGet { get; private set; }

	public string explainAfterGet { get; private set; }

	/// <summary>
	/// The start is inclusive and the end exclusive: for a window from 10:00 to 12:00, 10:00 is
	/// enabled and 12:00 is not.
	/// </summary>
	public bool IsEnable()
	{
		DateTime dateTime = Util.DateTimeNow();
		return dateTime >= startAt && endAt > dateTime;
	}

	public static implicit operator CosplayRecommend(Dictionary<string, string> record)
	{
		return new CosplayRecommend(record);
	}
}
