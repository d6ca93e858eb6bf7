/*
 * Turns the yell seat dictionary stored under the YellSeat key of the user's additional store into
 * AdultSeat objects, which read released, adult_id, item_id and level and can write them back with
 * GetSeatData. UserAdultData's static methods load that dictionary, reorder, refresh or release
 * seats through AdultSeat, and store the dictionary back. Each of them then calls SetApiData,
 * which copies the seats keyed "1" to "3" into flat per-seat user data keys. Those keys reflect a
 * change only once SetApiData has run.
 */
using System.Collections.Generic;

public class AdultSeat {
    public int released{get; private set;}
    public AdultBase.AdultChara adult_id{get; private set;}
    public int item_id{get; private set;}
    public int level{get; private set;}

    /// <summary>
    /// All four keys must be present; a missing key makes the dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public AdultSeat(Dictionary<string, object> adultSeat) {
        this.released = adultSeat["released"].ToInt();
        this.adult_id = (AdultBase.AdultChara)adultSeat["adult_id"].ToInt();
        this.item_id = adultSeat["item_id"].ToInt();
        this.level = adultSeat["level"].ToInt();
    }
    public bool IsLocked() {
        return this.IsReleased() == false;
    }
    public bool IsReleased() {
        return this.released == 1;
    }
    /// <summary>
    /// A seat is active only when released equals 1 and both adult_id and item_id are above zero;
    /// for example, released 1, adult_id 2 and item_id 0 is inactive.
    /// </summary>
    public bool IsActived() {
        if (this.IsLocked()) {
            return false;
        }
        return (int)this.adult_id > 0 && this.item_id > 0;
    }
	public AdultBase GetAdultBase() {
		var adult_bases = GameData.masterData.GetList("adult_base");
		return (AdultBase)adult_bases.Find(master => master["adult_id"].ToInt() == (int)adult_id);
	}
	public AdultEffect GetAdultEffect() {
		var adult_effectes = GameData.masterData.GetList("adult_effect");
		return (AdultEffect)adult_effectes.Find(master => master["adult_id"].ToInt() == (int)this.adult_id && master["item_id"].ToInt() == this.item_id);
	}
    public string GetSeatSpriteName() {
        // Any adult_id not matched by the three named cases falls to the default sprite.
        switch (this.adult_id) {
         case AdultBase.AdultChara.Hiroshi:
            return "mod_19";
           case AdultBase.AdultChara.Misae:
            return "mod_20";
           case AdultBase.AdultChara.ActionK:
            return "mod_21";
           default:
            return "mod_22";
        }
    }
    /// <summary>
    /// Builds a new dictionary in the same shape the constructor reads, with adult_id stored back
    /// as an int, so the result can be passed to new AdultSeat again.
    /// </summary>
    public Dictionary<string, object> GetSeatData() {
        var adultSeatData = new Dictionary<string, object>();
        adultSeatData["released"] = this.released;
        adultSeatData["adult_id"] = (int)this.adult_id;
        adultSeatData["item_id"] = this.item_id;
        adultSeatData["level"] = this.level;
        return adultSeatData;
    }
}

public class UserAdultData {
    public UserAdultData() {
    }
    
    /// <summary>
    /// Compacts the seats so that active ones come first: keys "1" upward are overwritten with the
    /// active seats in enumeration order, then with the inactive ones. For example, if seat "1" is
    /// inactive and seats "2" and "3" are active, keys "1", "2" and "3" end up holding the old "2",
    /// "3" and "1" data.
    /// </summary>
    public static void ResetYellSeat() {
        var yellSeat = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.YellSeat];
        var actives = new List<Dictionary<string, object>>();
        var inactives = new List<Dictionary<string, object>>();
        var count = 0;
        // Every seat is copied into the two lists before any writing starts, because the loops
        // below overwrite entries of this same dictionary and it must not be modified while it is
        // being enumerated.
        foreach(var kv in yellSeat) {
            var seat = new AdultSeat((Dictionary<string, object>)kv.Value);
            if (seat.IsActived()) {
                actives.Add(seat.GetSeatData());
            } else {
                inactives.Add(seat.GetSeatData());
            }
            count++;
        }

        int i = 1;
        if (actives.Count > 0) {
            foreach(Dictionary<string, object> active in actives) {
                if (i <= count) {
                    yellSeat[i.ToString()] = active;
                    i++;
                }
            }
        }
        if (inactives.Count > 0) {
            foreach(Dictionary<string, object> inactive in inactives) {
                if (i <= count) {
                    yellSeat[i.ToString()] = inactive;
                    i++;
                }
            }
        }

        GameData.userData.additionalStore[Api.Key.YellSeat] = yellSeat;
        // Must follow the reorder so the per-seat keys match the new seat order.
        SetApiData();
    }

    /// <summary>
    /// Only keys "1", "2" and "3" are copied; the switch skips any other key.
    /// </summary>
    public static void SetApiData() {
        var yellSeat = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.YellSeat];
        foreach(var kv in yellSeat) {
            var seat = new AdultSeat((Dictionary<string, object>)kv.Value);
            switch (kv.Key) {
             case "1":
                   GameData.userData.Set(Api.Key.YellSeat1AdultId, (int)seat.adult_id);
                   GameData.userData.Set(Api.Key.YellSeat1ItemId, seat.item_id);
                   GameData.userData.Set(Api.Key.YellSeat1Level, seat.level);
                break;
             case "2":
                   GameData.userData.Set(Api.Key.YellSeat2AdultId, (int)seat.adult_id);
                   GameData.userData.Set(Api.Key.YellSeat2ItemId, seat.item_id);
                   GameData.userData.Set
                   (Api.Key.YellSeat2Level, seat.level);
                break;
             case "3":
                   GameData.userData.Set(Api.Key.YellSeat3AdultId, (int)seat.adult_id);
                   GameData.userData.Set(Api.Key.YellSeat3ItemId, seat.item_id);
                   GameData.userData.Set(Api.Key.YellSeat3Level, seat.level);
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the seats under their same keys, taking each active seat's level from the lv of the
    /// owned adult character whose adult_id and item_id both match. Inactive seats, and active
    /// seats with no matching character, keep their stored level.
    /// </summary>
    public static void RefreshYellSeat() {
        var yellSeat = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.YellSeat];
        var refreshedYellSeatData = new Dictionary<string, object>();
        var adultCharacters = GameData.userData.GetList(Api.Key.AdultCharacter);
        foreach(var kv in yellSeat) {
            var seat = new AdultSeat((Dictionary<string, object>)kv.Value);
            var seatData = seat.GetSeatData();
            if (seat.IsActived()) {
                var adultCharacter = adultCharacters.Find(d => d["adult_id"].ToInt() == (int)seat.adult_id && d["item_id"].ToInt() == seat.item_id);
                if (adultCharacter != null) {
                    seatData["level"] = adultCharacter["lv"];
                }
            }
            refreshedYellSeatData[kv.Key.ToString()] = seatData;
        }
        GameData.userData.additionalStore[Api.Key.YellSeat] = refreshedYellSeatData;

        SetApiData();
    }

    /// <summary>
    /// Sets released to 1 on each seat whose key equals a list entry's string form; entries with no
    /// matching key are skipped. An empty list returns before the store is touched or SetApiData is
    /// called.
    /// </summary>
    public static void SetYellSeatData(List<object> yellSeatReleaseList) {
        if (yellSeatReleaseList.Count == 0) {
            return;
        }
        var yellSeat = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.YellSeat];
        foreach(var target in yellSeatReleaseList) {
            if (yellSeat.ContainsKey(target.ToString())) {
                var tmpTarget = (Dictionary<string, object>)yellSeat[target.ToString()];
                tmpTarget["released"] = 1;
                yellSeat[target.ToString()] = tmpTarget;
            }
        }
        GameData.userData.additionalStore[Api.Key.YellSeat] = yellSeat;

        SetApiData();
    }

    /// <summary>
    /// Returns a blank adult character record with every numeric field zero and zeroed timestamp
    /// strings.
    /// </summary>
    public static Dictionary<string, object> GetDefaultAdultCharacterData() {
        var supporter = new Dictionary<string, object>();
        supporter.Add("pid",       0);
        supporter.Add("user_id",   0);
        supporter.Add("adult_id", 0);
        supporter.Add("item_id", 0);
        supporter.Add("lv",        0);
        supporter.Add("num",       0);

        supporter.Add("equip",     0);
        supporter.Add("created_at","0000-00-00 00:00:00");
        supporter.Add("updated_at","0000-00-00 00:00:00");
        return supporter; 

    }
}
