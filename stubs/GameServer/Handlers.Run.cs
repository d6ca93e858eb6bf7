// Stands in for the game's web API server: the requests of the solo run (its start, the effects of
// the equipment, the score and its rewards, the result's video ad) and of the galaxy/UFO event.
using System;
using System.Collections.Generic;
using System.Linq;
using Key = Api.Key;

namespace GameServer
{
	public partial class Handlers
	{
		readonly Dictionary<int, long> runKeys = new Dictionary<int, long>();    // user_id -> the one-time key of the player's run
		readonly Random runRandom = new Random();
		long galaxyPointAdded;     // everybody's UFO points beyond the players' own (the debug screen's)

		// the menu's start button: refused (by Refusal) on a new day, else nothing to answer
		Dictionary<string, object> CheckOverDate()
		{
			return Reply();
		}

		// A run starts: it takes one HP (none left: failed 34101, and the client goes back to the menu) and the starting items chosen (one held, else its medal price),
		// and answers the key that the score is sent back with, the mission to count and the run settings.
		// It keeps the equipment that it sends, put on in the menu, as UserEquipUpdate does.
		Dictionary<string, object> UserRunStart()
		{
			UserEquipUpdate();
			int hp = Hp(player);
			if (Param("is_tutorial") != "1")
			{
				if (hp <= 0) return Reply("failed", 34101, Key.HP, hp, Key.LastHealTime, player.Data[Key.LastHealTime]);
				SetHp(player, hp - 1);
				foreach (var use in new[] { Tuple.Create("use_rocket", (int)ItemType.Item.StartDash), Tuple.Create("use_barrier", (int)ItemType.Item.Barrier) })
				{
					if (Param(use.Item1) != "1") continue;
					var held = Rows(Key.Item).Find(i => i["id"].ToString() == use.Item2.ToString() && Convert.ToInt32(i["num"]) > 0);
					if (held != null) held["num"] = Convert.ToInt32(held["num"]) - 1;
					else player.Data[Key.Medal] = player.Int(Key.Medal) - Convert.ToInt32(Table(state, "item_type").First(t => t["item_id"].ToString() == use.Item2.ToString())["medal_price"]);
				}
			}
			long key = runKeys[player.UserId] = (long)(runRandom.NextDouble() * int.MaxValue);
			var reply = Reply("onetime_key", key, Key.HP, player.Data[Key.HP], Key.LastHealTime, player.Data[Key.LastHealTime], "run_ads_list", new List<object>());
			ContinueOffer(reply);
			var overwrite = (Dictionary<string, object>)Content("run_setting_overwrite");
			reply["run_setting_type"] = overwrite["run_setting_type"];
			reply["run_setting_version"] = overwrite["run_setting_version"];
			var mission = CurrentMission();
			if (GalaxyOpen())
			{
				var galaxy = (Dictionary<string, object>)Content("galaxy");
				mission = Reply(Key.MissionTypeId, (int)RunSceneController.MissionType.UFO, Key.Rank, 1, Key.Threshold, galaxy["ufo_point_cap"]);
				foreach (string k in new[] { "ufo_point_cap", "ufo_point_plus_run", "ufo_point_plus_mutate" }) reply[k] = galaxy[k];
			}
			if (mission != null)
			{
				var run = MissionRun();
				reply[Key.MissionKind] = (int)MissionController.MissionKind.Weekly;
				reply[Key.UserMission] = Reply("start_at", run["mission_start_at"], "end_at", run["mission_end_at"]);
				reply[Key.CurrentMission] = Reply(Key.MissionTypeId, mission[Key.MissionTypeId], Key.Rank, mission.ContainsKey(Key.Rank) ? mission[Key.Rank] : mission["mission_rank"], Key.Threshold, mission[Key.Threshold]);
			}
			return reply;
		}

		// the event's overwrite of the run settings (its type and version come with UserRunStart)
		Dictionary<string, object> RunDataUpdate()
		{
			var overwrite = (Dictionary<string, object>)Content("run_setting_overwrite");
			return Reply("run_setting_type", overwrite["run_setting_type"], "run_setting_version", overwrite["run_setting_version"], "run_setting", overwrite["run_setting"]);
		}

		// The effects of the equipment, from the master data: the costume's (base, plus a step a level),
		// the supporter's at its level, the transform costume's, and the adults' on the yell seats.
		Dictionary<string, object> GetEffectParams()
		{
			var reply = Reply("cosplay", CardEffects(player.Data[Key.EquipCardID], player.Data[Key.EquipCardLevel]));
			string character = player.Data[Key.EquipCharacterID].ToString(), lv = player.Data[Key.EquipCharacterLevel].ToString();
			var effects = Table(state, "supporter_effect").FirstOrDefault(r => r["character_id"].ToString() == character);
			var level = Table(state, "supporter_level").FirstOrDefault(r => r["character_id"].ToString() == character && r["lv"].ToString() == lv);
			if (effects != null && level != null)
				reply["supporter"] = Enumerable.Range(1, 6).Where(i => Convert.ToInt32(effects["effect" + i]) != 0)
					.Select(i => (object)Reply("id", effects["effect" + i], "param", level["effect" + i + "_param"])).ToList();
			if (player.Int(Key.MutateCardID) != 0) reply["mutate"] = CardEffects(player.Data[Key.MutateCardID], player.Data[Key.MutateCardLevel]);
			if (Convert.ToInt32(Content("adult_enable")) == 1 && player.Data.ContainsKey(Key.YellSeat))
			{
				var adults = new List<object>();
				foreach (Dictionary<string, object> seat in ((Dictionary<string, object>)player.Data[Key.YellSeat]).Values)
				{
					var row = Table(state, "adult_effect").FirstOrDefault(r => r["adult_id"].ToString() == seat["adult_id"].ToString() && r["item_id"].ToString() == seat["item_id"].ToString());
					if (row == null) continue;
					Func<string, int> grown = p => Math.Min(Convert.ToInt32(row[p + "_limit"]), Convert.ToInt32(row[p + "_base"]) + Convert.ToInt32(row[p + "_up"]) * Math.Max(0, Convert.ToInt32(seat["level"]) - 1));
					adults.Add(Reply("id", row["effect_id"], "param", grown("effect_param"), "time", grown("effect_param_time"), "adult_id", row["adult_id"], "item_id", row["item_id"]));
				}
				reply["adult"] = adults;
			}
			return reply;
		}

		List<object> CardEffects(object cardId, object lv)
		{
			return Table(state, "cosplay_effect").Where(r => r["card_id"].ToString() == cardId.ToString())
				.Select(r => (object)Reply("id", r["effect_id"], "param", Convert.ToInt32(r["effect_param_base"]) + Convert.ToInt32(r["effect_param_lv"]) * (Convert.ToInt32(lv) - 1))).ToList();
		}

		// The run's result, with the key of its start: the best score and distance, the medals and
		// experience (a level reached by it brings the rank's bonus), the mission counted, the video ad.
		Dictionary<string, object> ScoreRegister()
		{
			long key;
			if (!runKeys.TryGetValue(player.UserId, out key) || Param("onetime_key") != key.ToString()) return Reply("failed", 10);
			runKeys.Remove(player.UserId);
			long point = long.Parse(Param("point")), hi = Convert.ToInt64(player.Data[Key.HiPoint]);
			int distance = IntParam("distance");
			var d = player.Data;
			var reply = Reply("prev_hi_point", hi, "is_score_update", point > hi ? 1 : 0, "is_level_up", 0, Key.MissionKind, IntParam("mission_kind"),
				"is_run_video", true, "video_ads_list", Content("video_ads_list"));
			if (point > hi) d[Key.HiPoint] = point;
			d[Key.HiDistance] = Math.Max(player.Int(Key.HiDistance), distance / 10);
			d["whole_distance"] = player.Int("whole_distance") + distance / 10;
			d["total_play"] = player.Int("total_play") + 1;
			d[Key.Medal] = player.Int(Key.Medal) + IntParam("medal") + IntParam("run_medal");
			d[Key.Exp] = player.Int(Key.Exp) + IntParam("exp") + IntParam("run_exp");
			var rank = Table(state, "user_rank").Where(r => Convert.ToInt32(r["need_exp"]) <= player.Int(Key.Exp)).OrderBy(r => Convert.ToInt32(r["no"])).Last();
			if (Convert.ToInt32(rank["no"]) > player.Int(Key.Level))
			{
				d[Key.Level] = rank["no"];
				d[Key.Medal] = player.Int(Key.Medal) + Convert.ToInt32(rank["rankup_bonus"]);
				reply["is_level_up"] = 1;
				reply[Key.Level] = rank["no"];
				reply["user_rank_new_record"] = rank;
			}
			var mission = CurrentMission();
			if (IntParam("mission_kind") == (int)MissionController.MissionKind.Weekly && mission != null && !GalaxyOpen())
			{
				long count = MissionCount(Convert.ToInt32(mission[Key.MissionTypeId]));
				reply[Key.MissionClear] = count >= Convert.ToInt64(mission[Key.Threshold]) ? 1 : 0;
				if (count >= Convert.ToInt64(mission[Key.Threshold]))
				{
					int cleared = Convert.ToInt32(mission["mission_rank"]);
					d[Key.UserMission] = Reply("mission_rank", cleared);
					state.Give(player, Convert.ToInt32(mission["item_id"]), Convert.ToInt32(mission["item_num"]), mission["mission_message"].ToString());
					var next = CurrentMission();
					reply[Key.MissionResult] = count;
					reply[Key.MissionList] = next == null ? new List<object> { mission } : new List<object> { mission, next };
					reply[Key.MissionNextDate] = MissionRun()["mission_end_at"];
				}
			}
			reply[Key.Ranking] = LeagueRanking(player.Int("league"), LeagueWeek());
			return reply;
		}

		// the count of a mission type in ScoreRegister's form: the form's field of that type
		long MissionCount(int type)
		{
			var fields = new Dictionary<int, string> { { (int)RunSceneController.MissionType.Score, "point" }, { (int)RunSceneController.MissionType.Distance, "distance" }, { (int)RunSceneController.MissionType.SweetsAll, "mission_sweets_all" }, { (int)RunSceneController.MissionType.EnemyAll, "mission_enemy_all" },
				{ (int)RunSceneController.MissionType.DoubleJump, "mission_double_jump" }, { (int)RunSceneController.MissionType.Jump, "mission_jump" }, { (int)RunSceneController.MissionType.Glide, "mission_glide" }, { (int)RunSceneController.MissionType.SpinScore, "mission_spin_score" }, { (int)RunSceneController.MissionType.FireMode, "mission_fire_mode" } };
			string field;
			return fields.TryGetValue(type, out field) && Param(field) != null ? long.Parse(Param(field)) : 0;
		}

		// the data file's normal missions (kind 1): the mission after the player's last cleared rank, or null when all are cleared
		Dictionary<string, object> MissionRun()
		{
			return (Dictionary<string, object>)((Dictionary<string, object>)Content("missions"))[((int)MissionController.MissionKind.Weekly).ToString()];
		}

		Dictionary<string, object> CurrentMission()
		{
			if (Convert.ToInt32(Content("mission_kind")) != (int)MissionController.MissionKind.Weekly) return null;
			var done = (Dictionary<string, object>)(player.Data.ContainsKey(Key.UserMission) ? player.Data[Key.UserMission] : MissionRun()[Key.UserMission]);
			object next;
			((Dictionary<string, object>)MissionRun()[Key.MissionList]).TryGetValue((Convert.ToInt32(done["mission_rank"]) + 1).ToString(), out next);
			return (Dictionary<string, object>)next;
		}

		// the rewards of the result's video ad
		Dictionary<string, object> RunVideoRewardInfo()
		{
			return Reply("rewards", Content("video_rewards"));
		}

		// a watched ad: its rewards go to the present box
		Dictionary<string, object> RunVideoRewardGet()
		{
			foreach (Dictionary<string, object> r in (List<object>)Content("video_rewards"))
				state.Give(player, Convert.ToInt32(r["item_id"]), Convert.ToInt32(r["item_num"]), Content("video_reward_mes").ToString());
			return Reply("rewards", Content("video_rewards"));
		}

		// ---- the galaxy/UFO event (the data file's "galaxy", its goals in the master data)

		bool GalaxyOpen()
		{
			var galaxy = (Dictionary<string, object>)Content("galaxy");
			DateTime now = DateTime.Now;
			return Convert.ToInt32(galaxy["enable"]) == 1 && now >= DateTime.Parse(galaxy["start_at"].ToString()) && now < DateTime.Parse(galaxy["end_at"].ToString());
		}

		Dictionary<string, object> GalaxyMasters()
		{
			var reply = Reply();
			foreach (string table in new[] { "galaxy_achieve_all", "galaxy_achieve_self", "galaxy_achieve_rewards_all", "galaxy_achieve_rewards_self" }) reply[table] = state.MasterData[table];
			return reply;
		}

		// the event's times, everybody's points and the player's, and the goals reached
		Dictionary<string, object> GalaxyData()
		{
			var galaxy = (Dictionary<string, object>)Content("galaxy");
			long all = galaxyPointAdded + state.Players.Sum(GalaxyPoint), self = GalaxyPoint(player);
			int reachedAll = GoalReached("galaxy_achieve_all", all), lastAll = Table(state, "galaxy_achieve_all").Max(r => Convert.ToInt32(r["no"]));
			return Reply("galaxy_event_no", galaxy["galaxy_event_no"], "galaxy_start_at", galaxy["start_at"], "galaxy_end_at", galaxy["end_at"],
				"galaxy_aggregate_end_at", galaxy["aggregate_end_at"], "galaxy_result_end_at", galaxy["result_end_at"], "galaxy_logs", new List<object>(),
				"galaxy_join_event_min_point", galaxy["join_event_min_point"], "galaxy_friend_plus_point", galaxy["friend_plus_point"],
				"galaxy_point_all", all, "galaxy_point_self", self, "galaxy_achieve_all_clear", reachedAll == lastAll ? 1 : 0,
				"galaxy_achieve_no_all", reachedAll, "galaxy_achieve_no_self", GoalReached("galaxy_achieve_self", self), "galaxy_last_result", 0);
		}

		static long GalaxyPoint(Player p)
		{
			return p.Data.ContainsKey("galaxy_point") ? Convert.ToInt64(p.Data["galaxy_point"]) : 0;
		}

		// the last goal of a goal table that the points reach (0: none)
		int GoalReached(string table, long points)
		{
			return Table(state, table).Where(r => Convert.ToInt64(r["threshold_point"]) <= points).Select(r => Convert.ToInt32(r["no"])).DefaultIfEmpty(0).Max();
		}

		// A UFO run's result: the UFOs of each level met (run_lv1..4, and after a transform mutate_lv1..4)
		// are worth the event's points a level, up to the cap; each friend adds the friend points.
		// A goal of the player's reached by them sends its rewards to the present box.
		Dictionary<string, object> GalaxyScoreRegister()
		{
			var galaxy = (Dictionary<string, object>)Content("galaxy");
			var points = (List<object>)galaxy["ufo_points"];
			int[] counts = Enumerable.Range(1, 4).Select(lv => IntParam("run_lv" + lv) + IntParam("mutate_lv" + lv)).ToArray();
			long cap = Convert.ToInt64(galaxy["ufo_point_cap"]), ufo = Math.Min(cap, Enumerable.Range(0, 4).Sum(i => counts[i] * Convert.ToInt64(points[i])));
			long friend = FriendCount(player.UserId) * Convert.ToInt64(galaxy["friend_plus_point"]);
			long before = GalaxyPoint(player);
			player.Data["galaxy_point"] = before + ufo + friend;
			int from = GoalReached("galaxy_achieve_self", before), to = GoalReached("galaxy_achieve_self", before + ufo + friend);
			foreach (var reward in Table(state, "galaxy_achieve_rewards_self").Where(r => Convert.ToInt32(r["achieve_no"]) > from && Convert.ToInt32(r["achieve_no"]) <= to))
				state.Give(player, Convert.ToInt32(reward["item_id"]), Convert.ToInt32(reward["item_num"]), "UFO event reward");
			return Reply("cleared_achieve_no", to > from ? to : 0, "cleared_achieve_no_first", to > from ? from + 1 : 0,
				"lv1_count", counts[0], "lv2_count", counts[1], "lv3_count", counts[2], "lv4_count", counts[3],
				"total_point", ufo + friend, "ufo_point", ufo, "friend_point", friend, "special_point", 0, "friend_point_plus", friend, "special_point_plus", 0, "ufo_point_cap", cap);
		}
	}
}
