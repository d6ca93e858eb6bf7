/*
 * One garapon entry with its price, four rank descriptions and a run period; isEnable tells
 * whether the current time from Util.DateTimeNow falls inside that period.
 */
using System;
using System.Collections.Generic;

public class GaraponMaster : RecordBase<GaraponMaster> {
    public int    id            	{ get; private set; }
    public int 	  price				{ get; private set; }
    public string rank1_desc        { get; private set; }
    public string rank2_desc        { get; private set; }
    public string rank3_desc        { get; private set; }
    public string rank4_desc        { get; private set; }
    public DateTime start_at        { get; private set; }
    public DateTime end_at          { get; private set; }

    public GaraponMaster(Dictionary<string, string> record) {
        id                = int.Parse(record["id"]);
        price             = int.Parse(record["price"]);
        rank1_desc        = record["rank1_desc"];
        rank2_desc        = record["rank2_desc"];
        rank3_desc        = record["rank3_desc"];
        rank4_desc        = record["rank4_desc"];
        // DateTime.Parse reads the dates using the current culture's format rules.
        start_at          = DateTime.Parse(record["start_at"]);
        end_at            = DateTime.Parse(record["end_at"]);
    }

    public bool isEnable() {
        DateTime now  = Util.DateTimeNow();
        // Both bounds are strict, so the entry is closed at exactly start_at and at exactly
        // end_at.
        return now > start_at && end_at > now;
    }

    public static implicit operator GaraponMaster(Dictionary<string, string> record) {
        return new GaraponMaster(record);
    }
}
