// Stands in for the game's web API server: the requests of the battles between nearby players.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Handlers
	{
		// the battles started: battle_id, host, guests, and per round (1 to 3) its mission_id, rank_data and point_data
		readonly List<Dictionary<string, object>> battles = new List<Dictionary<string, object>>();
		readonly Random battleRandom = new Random();

		// the garapon coupons won by each final rank
		Dictionary<string, object> BattleCoupon()
		{
			return Reply("battle_coupon", Content("battle_coupon"));
		}

		// the supporter level record of a supporter (id) at a level
		Dictionary<string, object> SupporterLevel()
		{
			var current = ((List<object>)state.MasterData["supporter_level"]).Cast<Dictionary<string, object>>()
				.First(r => r["character_id"].ToString() == Param("id") && r["lv"].ToString() == Param("level"));
			return Reply("current", current);
		}

		// num missions drawn from the battle mission table, one per round
		Dictionary<string, object> GetMission()
		{
			var table = (List<object>)state.MasterData["battle_mission_setting"];
			var missions = new List<object>();
			for (int i = 0; i < IntParam("num"); i++)
			{
				var row = (Dictionary<string, object>)table[battleRandom.Next(table.Count)];
				missions.Add(Reply("id", row["id"], "mission_type_id", row["mission_type_id"], "threshold", row["threshold"], "unit_type", row["unit_type"]));
			}
			return Reply("mission_setting", missions);
		}

		// host and guests (comma-separated user ids) start a battle
		Dictionary<string, object> BattleStart()
		{
			var battle = Reply("battle_id", battles.Count + 1, "host", Param("host"), "guests", Param("guests"));
			battles.Add(battle);
			return Reply("battle_id", battle["battle_id"]);
		}

		// one round's ranks (user ids) and points
		Dictionary<string, object> BattlePartHistory()
		{
			var battle = battles[IntParam("battle_id") - 1];
			battle["round" + Param("round")] = Reply("mission_id", Param("mission_id"), "rank_data", Param("rank_data"), "point_data", Param("point_data"));
			return Reply();
		}

		// the final ranks (user ids) and stamps: every player in them has played one more battle
		Dictionary<string, object> BattleFinalHistory()
		{
			var battle = battles[IntParam("battle_id") - 1];
			battle["final"] = Reply("rank_data", Param("rank_data"), "point_data", Param("point_data"));
			foreach (string userId in Param("rank_data").Split(','))
			{
				var other = state.PlayerByUserId(int.Parse(userId));
				other.Data[Api.Key.TotalBattle] = other.Int(Api.Key.TotalBattle) + 1;
			}
			return Reply();
		}
	}
}
