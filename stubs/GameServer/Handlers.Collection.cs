// Stands in for the game's web API server: the requests of the collection screens (costumes,
// supporters, yell seats and adults) and what the menu's LoginCheck carries for them, for the
// missions and for the league rankings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Handlers
	{
		// the equipment chosen in the menu: costume, supporter, transform costume, the adults on the
		// yell seats and the skill each adult has equipped
		Dictionary<string, object> UserEquipUpdate()
		{
			Equip(Api.Key.Card, Api.Key.EquipCardID, Api.Key.EquipCardLevel, Param("equip_card_id"));
			Equip(Api.Key.Character, Api.Key.EquipCharacterID, Api.Key.EquipCharacterLevel, Param("equip_character_id"));
			Equip(Api.Key.Card, Api.Key.MutateCardID, Api.Key.MutateCardLevel, Param("mutate_card_id"));
			var adults = Rows(Api.Key.AdultCharacter);
			var seats = player.Data.ContainsKey(Api.Key.YellSeat) ? (Dictionary<string, object>)player.Data[Api.Key.YellSeat] : new Dictionary<string, object>();
			foreach (var pair in seats)
			{
				var seat = (Dictionary<string, object>)pair.Value;
				string adultId = Param("yell_seat" + pair.Key + "_adult_id"), itemId = Param("yell_seat" + pair.Key + "_item_id");
				if (Convert.ToInt32(seat["released"]) != 1 || adultId == null) continue;
				var adult = adults.Find(a => a["adult_id"].ToString() == adultId && a["item_id"].ToString() == itemId);
				seat["adult_id"] = adult == null ? 0 : int.Parse(adultId);
				seat["item_id"] = adult == null ? 0 : int.Parse(itemId);
				seat["level"] = adult == null ? 0 : adult["lv"];
			}
			foreach (var adult in adults)
			{
				adult["equip"] = Enumerable.Range(1, 3).Any(i => Param("adult_id_" + i) == adult["adult_id"].ToString() && Param("adult_item_id_" + i) == adult["item_id"].ToString()) ? 1 : 0;
			}
			return Reply();
		}

		// equips an owned card or supporter, or takes it off with id "0" (as the supporter screen does;
		// one not owned leaves it as it is)
		void Equip(string list, string idKey, string levelKey, string id)
		{
			var row = Rows(list).Find(r => r["id"].ToString() == id);
			if (row == null && id != "0") return;
			player.Data[idKey] = row == null ? 0 : row["id"];
			player.Data[levelKey] = row == null ? 0 : row["lv"];
		}

		// the player's rows of a list in its data (cards, supporters, adults), as stored
		List<Dictionary<string, object>> Rows(string key)
		{
			object list;
			return player.Data.TryGetValue(key, out list) ? ((List<object>)list).Cast<Dictionary<string, object>>().ToList() : new List<Dictionary<string, object>>();
		}

		static IEnumerable<Dictionary<string, object>> Table(ServerState state, string name)
		{
			return ((List<object>)state.MasterData[name]).Cast<Dictionary<string, object>>();
		}

		// per supporter not yet owned: whether it may be unlocked with medals (the player's level has
		// reached the one the data file names), else only with gold
		Dictionary<string, object> GetSupporterCondition()
		{
			var levels = (Dictionary<string, object>)Content("supporter_condition");
			var owned = Rows(Api.Key.Character).Select(r => r["id"].ToString()).ToList();
			var condition = new Dictionary<string, object>();
			foreach (var id in levels.Keys.Where(id => !owned.Contains(id)))
			{
				condition[id] = player.Int(Api.Key.Level) >= Convert.ToInt32(levels[id]);
			}
			return Reply("supporter_condition", condition);
		}

		// medals: unlocks a supporter whose condition is met, or raises an owned one a level
		Dictionary<string, object> ConsumeMedal()
		{
			string id = Param("id");
			var owned = Rows(Api.Key.Character).Find(r => r["id"].ToString() == id);
			int price;
			if (owned == null)
			{
				var condition = (Dictionary<string, object>)GetSupporterCondition()["supporter_condition"];
				if (!condition.ContainsKey(id) || !(bool)condition[id]) return Failed(Api.FailedCode.GachaMedalMinus);
				price = Convert.ToInt32(Supporter(id)["medal_price"]);
			}
			else
			{
				// a level's price is what the next level costs
				if (SupporterLevelRow(id, Convert.ToInt32(owned["lv"]) + 1) == null) return Failed(Api.FailedCode.GachaMedalMinus);
				price = Convert.ToInt32(SupporterLevelRow(id, Convert.ToInt32(owned["lv"]))["price"]);
			}
			if (player.Int(Api.Key.Medal) < price) return Failed(Api.FailedCode.GachaMedalMinus);
			player.Data[Api.Key.Medal] = player.Int(Api.Key.Medal) - price;
			var row = GainSupporter(id);
			return Reply("medal", player.Data[Api.Key.Medal], "id", row["id"], "lv", row["lv"]);
		}

		// gold: unlocks a supporter at its gold price
		Dictionary<string, object> ConsumeCoinSupporter()
		{
			string id = Param("id");
			if (Rows(Api.Key.Character).Any(r => r["id"].ToString() == id) || !SpendCoin(Convert.ToInt32(Supporter(id)["coin_price"])))
			{
				return Failed(Api.FailedCode.GachaCoinMinus);
			}
			var row = GainSupporter(id);
			return Reply("coin_give", player.Data[Api.Key.CoinGive], "coin_purchase", player.Data[Api.Key.CoinPurchase], "coin_sum", player.Data[Api.Key.CoinSum],
				"id", row["id"], "lv", row["lv"]);
		}

		// the supporter's level records: at the given level, the next one (if any) and the highest
		Dictionary<string, object> GetSupporterLevel()
		{
			string id = Param("id");
			var rows = Table(state, "supporter_level").Where(r => r["character_id"].ToString() == id).OrderBy(r => Convert.ToInt32(r["lv"])).ToList();
			var reply = Reply("current", SupporterLevelRow(id, IntParam("level")), "max", rows.Last());
			var next = SupporterLevelRow(id, IntParam("level") + 1);
			if (next != null) reply["next"] = next;
			return reply;
		}

		Dictionary<string, object> Supporter(string id)
		{
			return Table(state, "supporter_base").First(r => r["character_id"].ToString() == id);
		}

		Dictionary<string, object> SupporterLevelRow(string id, int level)
		{
			return Table(state, "supporter_level").FirstOrDefault(r => r["character_id"].ToString() == id && Convert.ToInt32(r["lv"]) == level);
		}

		// a new supporter at level 1, or one level more for an owned one (and the equipped level), for the given player or the sender
		Dictionary<string, object> GainSupporter(string id, Player p = null)
		{
			p = p ?? player;
			var list = (List<object>)p.Data[Api.Key.Character];
			var row = list.Cast<Dictionary<string, object>>().FirstOrDefault(r => r["id"].ToString() == id);
			if (row == null) list.Add(row = Reply("id", int.Parse(id), "lv", 1, "num", 1));
			else row["lv"] = Convert.ToInt32(row["lv"]) + 1;
			if (p.Data[Api.Key.EquipCharacterID].ToString() == id) p.Data[Api.Key.EquipCharacterLevel] = row["lv"];
			return row;
		}

		// gold balls: the given ones first, then the bought ones; false when they do not reach
		bool SpendCoin(int price)
		{
			int give = player.Int(Api.Key.CoinGive), purchase = player.Int(Api.Key.CoinPurchase);
			if (give + purchase < price) return false;
			int fromGive = Math.Min(give, price);
			player.Data[Api.Key.CoinGive] = give - fromGive;
			player.Data[Api.Key.CoinPurchase] = purchase - (price - fromGive);
			player.Data[Api.Key.CoinSum] = give + purchase - price;
			return true;
		}

		// opens the yell seat whose release condition is sent, for that condition's gold; the menu then
		// shows that a seat was added
		Dictionary<string, object> YellSeatRelease()
		{
			var info = (Dictionary<string, object>)player.Data[Api.Key.YellSeatReleaseInfo];
			var release = info.FirstOrDefault(p => ((Dictionary<string, object>)p.Value)["condition"].ToString() == Param("condition"));
			var condition = (Dictionary<string, object>)release.Value;
			if (condition == null || Convert.ToInt32(condition["condition_status"]) == 1 || !SpendCoin(Convert.ToInt32(condition["coin"])))
			{
				return Failed(Api.FailedCode.GachaCoinMinus);
			}
			condition["condition_status"] = 1;
			((Dictionary<string, object>)((Dictionary<string, object>)player.Data[Api.Key.YellSeat])[release.Key])["released"] = 1;
			return Reply("coin_give", player.Data[Api.Key.CoinGive], "coin_purchase", player.Data[Api.Key.CoinPurchase], "coin_sum", player.Data[Api.Key.CoinSum],
				Api.Key.YellSeat, player.Data[Api.Key.YellSeat], Api.Key.YellSeatReleaseInfo, info, "yell_seat_release_list", new List<object> { release.Key }, Api.Key.YellSeatOpenDialog, 1);
		}

		// LoginCheck's part for these screens: the adult switch, the running mission (the player's own
		// progress, where the player's data has it, before the data file's; mission_notice on the first
		// LoginCheck of a mission set, by its kind and start, that the player has not been told of) and the league
		void CollectionLoginCheck(Dictionary<string, object> reply)
		{
			if (Convert.ToInt32(Content("adult_enable")) == 1) reply[Api.Key.AdultEnable] = 1;
			var run = (Dictionary<string, object>)((Dictionary<string, object>)Content("missions"))[Content("mission_kind").ToString()];
			foreach (var pair in run)
			{
				if (!player.Data.ContainsKey(pair.Key)) reply[pair.Key] = pair.Value;
			}
			string set = Content("mission_kind") + " " + run[Api.Key.MissionStartDate];
			if (!player.Data.ContainsKey("mission_noticed") || (string)player.Data["mission_noticed"] != set)
			{
				reply[Api.Key.MissionNotice] = 1;
				player.Data["mission_noticed"] = set;
			}
			reply[Api.Key.MissionKind] = Content("mission_kind");
			LeagueLoginCheck(reply);
		}

		// The league ranking runs by the week. On the first LoginCheck of a new week, the week the
		// player last played in is closed: its result, its prize (sent to the present box) and the
		// league reached by the player's best score.
		void LeagueLoginCheck(Dictionary<string, object> reply)
		{
			int week = LeagueWeek();
			if (player.Data.ContainsKey("ranking_week") && player.Int("ranking_week") < week)
			{
				var result = LeagueRanking(player.Int("league"), week - 1);
				var own = result.First(r => r[Api.Key.PlayerID].ToString() == player.Data[Api.Key.PlayerID].ToString());
				var prize = Table(state, "league_reward").Where(r => r["id"].ToString() == own["league"].ToString() && r["rank"].ToString() == own[Api.Key.Rank].ToString())
					.Select(r => Reply("item_id", r["item_id"], "kind", r["kind"], "item_num", r["item_num"])).ToList();
				foreach (var item in prize)
				{
					state.Give(player, Convert.ToInt32(item["item_id"]), Convert.ToInt32(item["item_num"]), "League reward");
				}
				player.Data["league"] = Table(state, "league_base").Where(l => Convert.ToInt64(l["hi_point"]) <= Convert.ToInt64(player.Data[Api.Key.HiPoint]))
					.Select(l => Convert.ToInt32(l["id"])).Concat(new[] { player.Int("league") }).Max();
				reply[Api.Key.RankingResult] = Reply(Api.Key.Ranking, result, "prize", prize);
				reply[Api.Key.RankingStatus] = 1;
			}
			player.Data["ranking_week"] = week;
			reply[Api.Key.Ranking] = LeagueRanking(player.Int("league"), week);
			reply[Api.Key.UserLeague] = player.Data["league"];
		}

		// the ranking weeks, counted from a Monday
		int LeagueWeek()
		{
			return (state.Today - new DateTime(2000, 1, 3)).Days / 7;
		}

		// the players of a league by their best score, the player's own row with the week's start and end
		List<Dictionary<string, object>> LeagueRanking(int league, int week)
		{
			var rows = state.Players.Where(p => p.Uuid != null && p.Int("league") == league).OrderByDescending(p => Convert.ToInt64(p.Data[Api.Key.HiPoint])).Select(Detail).ToList();
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i][Api.Key.Rank] = i + 1;
				rows[i]["league"] = league;
				if (rows[i][Api.Key.PlayerID].ToString() != player.Data[Api.Key.PlayerID].ToString()) continue;
				rows[i]["start_at"] = Date(new DateTime(2000, 1, 3).AddDays(week * 7));
				rows[i]["end_at"] = Date(new DateTime(2000, 1, 3).AddDays(week * 7 + 7));
			}
			return rows;
		}
	}
}
