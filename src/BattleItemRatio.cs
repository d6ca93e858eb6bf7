/*
 * Typed view of one battle item row: which item, for which mission type, plus four integer columns
 * named first through fourth, all parsed from a string record. It holds no logic beyond parsing
 * and the implicit conversion from the record.
 */
using System.Collections.Generic;

public class BattleItemRatio : RecordBase<BattleItemRatio>
{
	/// <summary>
	/// NoItem is 0, so a default-initialised battle_item_id reads as NoItem.
	/// </summary>
	public new enum ItemID
	{
		NoItem     = 0,
		Ladder     = 1,
		SpeedUpL   = 2,
		SpeedUpM   = 3,
		SpeedUpS   = 4,
		SpeedDownL = 5,
		SpeedDownM = 6,
		SpeedDownS = 7,
		Rocket     = 8,
		BananaL    = 9,
		BananaS    = 10,
		AllSweetsL = 11,
		AllSweetsS = 12,
		ConfeitoL  = 13,
		ConfeitoS  = 14,
		CandyL     = 15,
		CandyS     = 16,
		CookieL    = 17,
		CookieS    = 18,
		DonutL     = 19,
		DonutS     = 20,
		CakeL      = 21,
		CakeS      = 22,
		Barrier    = 23,
	}
	public int id { get; private set; }
	public int mission_type_id { get; private set; }
	public ItemID battle_item_id { get; private set; }
	public int first { get; private set; }
	public int second { get; private set; }
	public int third { get; private set; }
	public int fourth { get; private set; }

	public BattleItemRatio(Dictionary<string, string> record)
	{
		this.id = int.Parse(record["id"]);
		this.mission_type_id = int.Parse(record["mission_type_id"]);
		// The cast does not validate, so an id with no named member is kept as an unnamed ItemID
		// value.
		this.battle_item_id = (ItemID)int.Parse(record["battle_item_id"]);
		this.first = int.Parse(record["first"]);
		this.second = int.Parse(record["second"]);
		this.third = int.Parse(record["third"]);
		this.fourth = int.Parse(record["fourth"]);
	}
	
	public static implicit operator BattleItemRatio(Dictionary<string, string> record)
	{
		return new BattleItemRatio(record);
	}
}
