/*
 * Holds a friend's profile as shown to the player: nickname, level, league, distance, equipped
 * character and card, and high score. The equipped card id links to a "cosplay_base" master row,
 * which CosplayInfo looks up on first use and keeps. convert2Dictionary writes the parsed fields
 * back out, without ranking_rank.
 */
using System;
using System.Collections.Generic;

public class FriendDetail : RecordBase<FriendDetail> {
    public string  nickname   { get; private set; }
    public int     player_id  { get; private set; }
    public DateTime last_login_date { get; private set; }
    public int     level  { get; private set; }
    public int     league { get; private set; }
    public int     whole_distance { get; private set; }
    public int     equip_character_id { get; private set; }
    public int     equip_character_lv { get; private set; }
    public int     equip_card_id      { get; private set; }
    public int     equip_card_lv      { get; private set; }
    public int     user_id            { get; private set; }
    /// <summary>
    /// Stored as a long, so the high score may exceed the int range.
    /// </summary>
    public long    hi_point           { get; private set; }
    public int     ranking_rank           { get; private set; }
    /// <summary>
    /// Cache for CosplayInfo, filled by GetCosplayBase.
    /// </summary>
    private CosplayBase cosplayBase = null;

	public FriendDetail(Dictionary<string, string> record) {
		nickname              = record["nickname"];
		player_id             = int.Parse(record["player_id"]);
		last_login_date       = DateTime.Parse(record["last_login_date"]);
		level                 = int.Parse(record["level"]);
		league                = int.Parse(record["league"]);
		whole_distance        = int.Parse(record["whole_distance"]);
		equip_character_id    = int.Parse(record["equip_character_id"]);
		equip_character_lv    = int.Parse(record["equip_character_lv"]);
		equip_card_id         = int.Parse(record["equip_card_id"]);
		equip_card_lv         = int.Parse(record["equip_card_lv"]);
		user_id               = int.Parse(record["user_id"]);
		hi_point              = long.Parse(record["hi_point"]);
		// "rank" is optional; a record without it gets rank 0.
		ranking_rank          = (record.ContainsKey("rank")) ? record["rank"].ToInt() : 0;
	}

    /// <summary>
    /// Searches the "cosplay_base" list for the row whose card_id string equals equip_card_id. Only
    /// a non-null result is reused, so a lookup that yields null runs again on the next access.
    /// </summary>
    private CosplayBase GetCosplayBase() {
    	if (cosplayBase != null) {
    		return cosplayBase;
    	}

    	var datas = GameData.masterData.GetList("cosplay_base");
    	var data  = datas.Find(s => s["card_id"] == equip_card_id.ToString() );
    	cosplayBase = (CosplayBase)data;
        return cosplayBase;
    }

    /// <summary>
    /// Read-only entry point to the cached cosplay row.
    /// </summary>
    public CosplayBase CosplayInfo {
        get {return GetCosplayBase();}
    }

    public Dictionary<string, object> convert2Dictionary() {
        var dict = new Dictionary<string, object>();
        dict.Add("nickname", nickname);
        dict.Add("player_id", player_id);
        // DateTime and long values go in unconverted, not as strings.
        dict.Add("last_login_date", last_login_date);
        dict.Add("level", level);
        dict.Add("league", league);
        dict.Add("whole_distance", whole_distance);
        dict.Add("equip_character_id", equip_character_id);
        dict.Add("equip_character_lv", equip_character_lv);
        dict.Add("equip_card_id", equip_card_id);
        dict.Add("equip_card_lv", equip_card_lv);
        dict.Add("user_id", user_id);
        dict.Add("hi_point", hi_point);
	    return dict;
    }
	

	public static implicit operator FriendDetail(Dictionary<string, string> record) {
		return new FriendDetail(record);
	}
}
