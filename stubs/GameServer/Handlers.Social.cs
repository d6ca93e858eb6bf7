// Stands in for the game's web API server: the present box, friends, invite and serial codes, the push
// setting, data migration and the Ralbenor takeover, video-ad rewards and the debug commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Key = Api.Key;

namespace GameServer
{
	public partial class Handlers
	{
		Dictionary<string, Tuple<Player, int>> authCodes { get { return state.AuthCodes; } }   // kept by the state, so that a restart keeps them
		Dictionary<string, List<int>> serialUses { get { return state.SerialUses; } }
		Dictionary<string, int> videoViews { get { return state.VideoViews; } }
		readonly Random codeRandom = new Random();

		// ---- presents

		// Adds num of an item to what the player (the sender) holds (item ids as in the present box).
		void Grant(Player p, int itemId, int num)
		{
			var d = p.Data;
			if (itemId > (int)PresentData.PresentTypeId.ADULT_BORDER) AddTo(p, Key.AdultCharacter, Reply("adult_id", (itemId - (int)PresentData.PresentTypeId.ADULT_BORDER) / 1000 * 1000, "item_id", (itemId - (int)PresentData.PresentTypeId.ADULT_BORDER) % 1000), num);
			else if (itemId > (int)PresentData.PresentTypeId.SUPPORTER_BORDER) GainSupporter((itemId - (int)PresentData.PresentTypeId.SUPPORTER_BORDER).ToString(), p);
			else if (itemId > (int)PresentData.PresentTypeId.COSPLAY_BORDER)
			{
				var card = AddTo(p, Key.Card, Reply("id", itemId - (int)PresentData.PresentTypeId.COSPLAY_BORDER), num);
				if (card["id"].ToString() == d[Key.EquipCardID].ToString()) d[Key.EquipCardLevel] = card["lv"];	// the equipped costume's level follows
			}
			else if (itemId == (int)ItemType.Item.Bag) SetHp(p, Hp(p) + num);
			else if (itemId == (int)PresentData.PresentTypeId.GOLD_GIVE || itemId == (int)PresentData.PresentTypeId.GOLD_BUY) { string coin = itemId == (int)PresentData.PresentTypeId.GOLD_GIVE ? Key.CoinGive : Key.CoinPurchase; d[coin] = p.Int(coin) + num; d[Key.CoinSum] = p.Int(Key.CoinSum) + num; }
			else if (itemId == (int)ItemType.Item.Medal) d[Key.Medal] = p.Int(Key.Medal) + num;
			else if (itemId == (int)ItemType.Item.Tension) { d[Key.BargainPoint] = Int(d, Key.BargainPoint) + num; d[Key.BargainTotalPoint] = Int(d, Key.BargainTotalPoint) + num; }
			else AddTo(p, Key.Item, Reply("id", itemId), num);
		}

		// one more of a costume or adult levels it up; a new one starts at level 1
		static Dictionary<string, object> AddTo(Player p, string list, Dictionary<string, object> ids, int num)
		{
			if (!p.Data.ContainsKey(list)) p.Data[list] = new List<object>();
			var rows = (List<object>)p.Data[list];
			var row = rows.Cast<Dictionary<string, object>>().FirstOrDefault(r => ids.All(id => r[id.Key].ToString() == id.Value.ToString()));
			if (row == null) { rows.Add(row = ids); row["lv"] = list == Key.Item ? 1 : 0; row["num"] = 0; if (list == Key.AdultCharacter) row["equip"] = 0; }
			if (list != Key.Item) row["lv"] = Convert.ToInt32(row["lv"]) + 1;
			row["num"] = Convert.ToInt32(row["num"]) + num;
			return row;
		}

		static int Int(Dictionary<string, object> d, string key)
		{
			object v;
			return d.TryGetValue(key, out v) ? Convert.ToInt32(v) : 0;
		}

		// HP with the time-based recovery up to the maximum, as the client counts it
		int Hp(Player p)
		{
			int hp = p.Int(Key.HP);
			return hp >= state.MaxHp ? hp : Math.Min(state.MaxHp, hp + (ServerState.Now - p.Int(Key.LastHealTime)) / state.MasterInt("hp_setting", "heal_second"));
		}

		static void SetHp(Player p, int hp)
		{
			p.Data[Key.HP] = hp;
			p.Data[Key.LastHealTime] = ServerState.Now;
		}

		// present_id: the present leaves the box for what it holds; the reply is the player's data.
		// Misae tension past the day's maximum is refused; what goes past it is lost.
		Dictionary<string, object> GetPresent()
		{
			var present = player.Presents.Find(r => r["id"].ToString() == Param("present_id"));
			if (present == null) return Failed(Api.FailedCode.PresentNotFound);
			int itemId = Convert.ToInt32(present["item_id"]), num = Convert.ToInt32(present["item_num"]);
			if (itemId == (int)ItemType.Item.Tension)
			{
				BargainState(new Dictionary<string, object>());	// a new day's total starts at 0
				int room = state.MasterInt("bargain_setting", "daily_max_total_point") - Int(player.Data, Key.BargainTotalPoint);
				if (room <= 0) return Failed(Api.FailedCode.PresentTensionDaliyLimit);
				num = Math.Min(num, room);
			}
			player.Presents.Remove(present);
			Grant(player, itemId, num);
			return new Dictionary<string, object>(player.Data);
		}

		// ---- friends

		Player ByPlayerId(string playerId)
		{
			return state.Players.Find(p => p.Data[Key.PlayerID].ToString() == playerId);
		}

		Dictionary<string, object> Row(int owner, int friend)
		{
			return state.Friendships.Find(f => Convert.ToInt32(f["owner_user_id"]) == owner && Convert.ToInt32(f["friend_user_id"]) == friend);
		}

		static string Date(DateTime t)
		{
			return t.ToString("yyyy-MM-dd HH:mm:ss");
		}

		void SetRow(int owner, int friend, int status)
		{
			var row = Row(owner, friend);
			if (row == null)
			{
				row = Reply("id", state.Friendships.Select(f => Convert.ToInt32(f["id"])).DefaultIfEmpty().Max() + 1, "owner_user_id", owner, "friend_user_id", friend,
					"send_open_at", Date(DateTime.UtcNow), "created_at", Date(DateTime.UtcNow));
				state.Friendships.Add(row);
			}
			row["status"] = status;
			row["updated_at"] = Date(DateTime.UtcNow);
		}

		void DropRows(int a, int b)
		{
			var rows = new[] { Row(a, b), Row(b, a) };
			state.Friendships.RemoveAll(rows.Contains);
		}

		int FriendCount(int userId)
		{
			return state.Friendships.Count(f => Convert.ToInt32(f["owner_user_id"]) == userId && Convert.ToInt32(f["status"]) == (int)Friend.FriendStatus.Friend);
		}

		// 0, or why the two cannot become friends: OwnerFriendMax / SenderFriendMax
		int FriendRoom(int owner, int other)
		{
			int max = Convert.ToInt32(Content("friend_max"));
			return FriendCount(owner) >= max ? (int)Api.FailedCode.OwnerFriendMax : FriendCount(other) >= max ? (int)Api.FailedCode.SenderFriendMax : 0;
		}

		// player_id: that player's details and friend count; an unknown id gets user null
		Dictionary<string, object> FriendDetail()
		{
			var other = ByPlayerId(Param("player_id"));
			return Reply("user", other == null ? null : Detail(other), "friend_count", other == null ? 0 : FriendCount(other.UserId));
		}

		// user_ids: a request to each, who finds it among what they received
		Dictionary<string, object> FriendRequest()
		{
			var details = new List<object>();
			foreach (object id in (List<object>)param["user_ids"])
			{
				int other = Convert.ToInt32(id), detail = FriendRoom(player.UserId, other);
				if (detail == 0 && Row(player.UserId, other) == null)
				{
					SetRow(player.UserId, other, (int)Friend.FriendStatus.Send);
					SetRow(other, player.UserId, (int)Friend.FriendStatus.Receive);
				}
				details.Add(Reply("user_id", other, "detail", detail));
			}
			return Reply("user_details", details);
		}

		// type permission (accept the requests of user_ids), reject (refuse them) or remove (end the friendships)
		Dictionary<string, object> FriendUpdate()
		{
			var details = new List<object>();
			foreach (object id in (List<object>)param["user_ids"])
			{
				int other = Convert.ToInt32(id), detail = FriendRoom(player.UserId, other);
				var row = Row(player.UserId, other);
				if (Param("type") != "permission") DropRows(player.UserId, other);
				else if (detail == 0 && row != null && Convert.ToInt32(row["status"]) == (int)Friend.FriendStatus.Receive)
				{
					SetRow(player.UserId, other, (int)Friend.FriendStatus.Friend);
					SetRow(other, player.UserId, (int)Friend.FriendStatus.Friend);
				}
				details.Add(Reply("user_id", other, "detail", detail));
			}
			return Reply("user_details", details);
		}

		// type nickname: up to limit other players of exactly that nickname
		Dictionary<string, object> FriendSearch()
		{
			return Reply("users", state.Players.Where(p => p != player && p.Uuid != null && p.Data[Key.Nickname].ToString() == Param("param"))
				.Take(IntParam("limit")).Select(Detail).ToList());
		}

		// send_user_id gets num of item id from a friend, who can send again after the set interval
		Dictionary<string, object> PresentSend()
		{
			int to = IntParam("send_user_id");
			if (!SendTo(to)) return Failed(Api.FailedCode.PresentSendUserNotFound);
			return Reply("send_open_at", Row(player.UserId, to)["send_open_at"]);
		}

		bool SendTo(int to)
		{
			var row = Row(player.UserId, to);
			if (row == null || Convert.ToInt32(row["status"]) != (int)Friend.FriendStatus.Friend) return false;
			state.Give(state.PlayerByUserId(to), IntParam("id"), IntParam("num"), string.Format(Content("present_send_mes").ToString(), player.Data[Key.Nickname]));
			row["send_open_at"] = Date(DateTime.UtcNow.AddSeconds(Convert.ToInt32(Content("present_send_interval"))));
			return true;
		}

		// the same to every friend who can be sent to now; the reply carries the friend lists
		Dictionary<string, object> PresentSendGift()
		{
			foreach (var row in state.Friendships.Where(f => Convert.ToInt32(f["owner_user_id"]) == player.UserId && DateTime.Parse(f["send_open_at"].ToString()) <= DateTime.UtcNow).ToList())
				SendTo(Convert.ToInt32(row["friend_user_id"]));
			return Reply("friend", FriendInquiry());
		}

		// ---- codes

		// code: a serial code from the data file, or the player id of the player who invited this one.
		// Both give their presents; an invitation makes the two friends when they have room.
		Dictionary<string, object> InviteCode()
		{
			string code = Param("code");
			var serial = ((List<object>)Content("serial_codes")).Cast<Dictionary<string, object>>().FirstOrDefault(s => s["code"].ToString() == code);
			if (serial != null)
			{
				List<int> used;
				if (!serialUses.TryGetValue(code, out used)) serialUses[code] = used = new List<int>();
				if (used.Contains(player.UserId)) return Failed(Api.FailedCode.InviteCodeSerialAlwaysReceive);
				if (Convert.ToInt32(serial["limit"]) > 0 && used.Count >= Convert.ToInt32(serial["limit"])) return Failed(Api.FailedCode.InviteCodeSerialAlwaysUse);
				used.Add(player.UserId);
				state.Give(player, Convert.ToInt32(serial["item_id"]), Convert.ToInt32(serial["item_num"]), serial["mes"].ToString());
				return Reply();
			}
			var inviter = ByPlayerId(code);
			if (inviter == null || inviter == player) return Failed(Api.FailedCode.AuthCodeNotFound);
			var reward = (Dictionary<string, object>)Content("invite_reward");
			if (player.Data.ContainsKey(Key.InvitedAt)
				|| state.Players.Count(p => Int(p.Data, "invited_by") == inviter.UserId) >= Convert.ToInt32(((Dictionary<string, object>)Content("text_data"))["invite_limit"])) return Failed(Api.FailedCode.InviteCodeLimitOrAlwaysRegist);
			player.Data[Key.InvitedAt] = Date(DateTime.UtcNow);
			player.Data["invited_by"] = inviter.UserId;
			foreach (var p in new[] { player, inviter }) state.Give(p, Convert.ToInt32(reward["item_id"]), Convert.ToInt32(reward["item_num"]), reward["mes"].ToString());
			if (FriendRoom(player.UserId, inviter.UserId) == 0)
			{
				SetRow(player.UserId, inviter.UserId, 3);
				SetRow(inviter.UserId, player.UserId, 3);
			}
			return Reply();
		}

		Dictionary<string, object> PushStatus()
		{
			player.Data["push_ok"] = IntParam("push_ok");
			return Reply();
		}

		// ---- data migration and the Ralbenor takeover

		// a new 8-digit code for this player's data, in place of an earlier one, and when it ends
		Dictionary<string, object> GetAuthorizationCode()
		{
			foreach (var old in authCodes.Where(c => c.Value.Item1 == player).Select(c => c.Key).ToList()) authCodes.Remove(old);
			string code;
			do code = codeRandom.Next(100000000).ToString("D8"); while (authCodes.ContainsKey(code));
			authCodes[code] = Tuple.Create(player, ServerState.Now + Convert.ToInt32(Content("auth_code_life")));
			return Reply("auth_code", code, "life_time", authCodes[code].Item2);
		}

		// the player whose data auth_code moves, or why not
		Player CodeOwner(out Dictionary<string, object> refusal)
		{
			Tuple<Player, int> owner;
			refusal = null;
			if (!authCodes.TryGetValue(Param("auth_code") ?? "", out owner) || owner.Item2 < ServerState.Now) refusal = Failed(Api.FailedCode.AuthCodeNotFound);
			else if (owner.Item1 == player) refusal = Failed(Api.FailedCode.AuthCodeSamePlayer);
			return owner == null ? null : owner.Item1;
		}

		// auth_code: the details of the player whose data it moves
		Dictionary<string, object> EnterAuthorizationCode()
		{
			Dictionary<string, object> refusal;
			var owner = CodeOwner(out refusal);
			if (refusal != null) return refusal;
			var reply = Detail(owner);
			reply["auth_code"] = Param("auth_code");
			return reply;
		}

		// auth_code: this device takes that player's data; the code is used up
		Dictionary<string, object> TransferUser()
		{
			Dictionary<string, object> refusal;
			var owner = CodeOwner(out refusal);
			if (refusal != null) return refusal;
			authCodes.Remove(Param("auth_code"));
			MoveTo(owner);
			return Reply();
		}

		// owner becomes the device's player; the earlier one, if any, is left behind
		void MoveTo(Player owner)
		{
			if (player != null) player.Uuid = null;
			owner.Uuid = Param("uuid");
			player = owner;
		}

		// This device takes the data of the player registered to the Ralbenor ID it signed in with.
		Dictionary<string, object> TakeoverRalbenor()
		{
			string ralbenorId;
			var owner = state.RalbenorSignIns.TryGetValue(Param("uuid"), out ralbenorId) ? state.PlayerByRalbenorId(ralbenorId) : null;
			if (owner == null) return Failed(Api.FailedCode.AuthCodeNotFound);
			MoveTo(owner);
			return new Dictionary<string, object>(owner.Data);
		}

		// ---- video ads

		string ViewsKey { get { return player.UserId + "/" + state.Today.ToString("yyyyMMdd"); } }

		// what the menu reads of the day's video ads: views left, the ad networks
		Dictionary<string, object> VideoAdState(Dictionary<string, object> reply)
		{
			int views;
			videoViews.TryGetValue(ViewsKey, out views);
			reply["video_ad_limit"] = Math.Max(0, Convert.ToInt32(Content("video_ad_limit")) - views);
			reply["video_ad_enable"] = 1;
			reply["video_ads_list"] = Content("video_ads_list");
			reply["rewards"] = Content("video_rewards");
			return reply;
		}

		Dictionary<string, object> VideoRewardInfo()
		{
			return VideoAdState(Reply());
		}

		// a watched ad: its rewards go to the present box
		Dictionary<string, object> VideoRewardGet()
		{
			int views;
			videoViews.TryGetValue(ViewsKey, out views);
			videoViews[ViewsKey] = views + 1;
			foreach (Dictionary<string, object> r in (List<object>)Content("video_rewards"))
				state.Give(player, Convert.ToInt32(r["item_id"]), Convert.ToInt32(r["item_num"]), Content("video_reward_mes").ToString());
			return VideoAdState(Reply("records", player.Presents.ToList()));
		}

		// ---- debug screens

		// ptn: the change to make, with its values in params
		Dictionary<string, object> DebugUpdate()
		{
			var p = (Dictionary<string, object>)param["params"];
			Func<string, int> value = k => Convert.ToInt32(p[k]);
			switch (Param("ptn"))
			{
				case "update_level_plus_1": player.Data[Key.Level] = player.Int(Key.Level) + 1; break;
				// up to the next level at which something opens: transform mode, a supporter's medal unlock
				case "update_level_next_eve": player.Data[Key.Level] = ((Dictionary<string, object>)Content("supporter_condition")).Values.Concat(new[] { Content("mutate_open_level") })
					.Select(l => Convert.ToInt32(l)).Where(l => l > player.Int(Key.Level)).DefaultIfEmpty(player.Int(Key.Level) + 1).Min(); break;
				case "update_user_rank": player.Data[Key.Level] = value("level"); break;
				case "recover_hp_full": SetHp(player, state.MaxHp); break;
				case "hp_plus_1": Grant(player, (int)ItemType.Item.Bag, 1); break;
				case "add_medal_plus_10000": case "add_medal_plus_50000": Grant(player, (int)ItemType.Item.Medal, value("medal")); break;
				case "add_coin_give_plus_100": case "add_coin_give_plus_500": Grant(player, (int)ItemType.Item.GoldBall, value("coin")); break;
				case "add_cosplay": Grant(player, (int)PresentData.PresentTypeId.COSPLAY_BORDER + value("card_id"), 1); break;
				case "update_league": player.Data["league"] = value("league"); break;
				case "update_user_score": player.Data[Key.HiPoint] = value("score"); break;
				case "update_bargain_point": player.Data[Key.BargainPoint] = value("point"); break;
				// the login rewards start again from the first; today's comes again (the menu's day goes back one)
				case "reset_login_bonus": player.Data.Remove("login_bonus_number"); break;
				case "reset_today_login": player.Data["login_bonus_number"] = Math.Max(0, Int(player.Data, "login_bonus_number") - 1); goto case "set_login_yesterday";
				case "set_login_yesterday": player.LoginDay = state.Today.AddDays(-1); player.Data["menu_day"] = state.Today.AddDays(-1).ToString("yyyy-MM-dd"); break;
				// the running mission's progress: a rank cleared, or back to the data file's start
				case "set_mission_rank": case "set_daily_mission_rank": player.Data[Key.UserMission] = Reply("mission_rank", value("mission_rank")); break;
				case "reset_daily_mission": player.Data.Remove(Key.UserMission); break;
				case "reset_event_mission_clear": EventMissions(false, int.MaxValue); break;
				case "event_mission_mc1": EventMissions(true, 1); break;
				case "update_cosplay_level": SetLevel(Key.Card, Reply("id", value("id")), value("lv")); break;
				case "update_supporter_level": SetLevel(Key.Character, Reply("id", value("id")), value("lv")); break;
				case "update_adult_level": SetLevel(Key.AdultCharacter, Reply("adult_id", value("adult_id"), "item_id", value("item_id")), value("lv")); break;
				case "cosplay_all": foreach (var r in Table(state, "cosplay_base")) SetLevel(Key.Card, Reply("id", r["card_id"]), value("lv")); break;
				case "supporter_all": foreach (var r in Table(state, "supporter_base")) SetLevel(Key.Character, Reply("id", r["character_id"]), value("lv")); break;
				case "adult_all": foreach (var r in Table(state, "adult_effect")) SetLevel(Key.AdultCharacter, Reply("adult_id", r["adult_id"], "item_id", r["item_id"]), value("lv")); break;
				// the yell seat opens without its gold
				case "release_adult_seat":
					((Dictionary<string, object>)((Dictionary<string, object>)player.Data[Key.YellSeat])[p["seat_num"].ToString()])["released"] = 1;
					((Dictionary<string, object>)((Dictionary<string, object>)player.Data[Key.YellSeatReleaseInfo])[p["seat_num"].ToString()])["condition_status"] = 1; break;
				case "update_galaxy_point_self": player.Data["galaxy_point"] = Convert.ToInt64(p["point"]); break;
				case "update_galaxy_point_all": galaxyPointAdded += Convert.ToInt64(p["point"]) - (long)GalaxyData()["galaxy_point_all"]; break;
				case "video_ad_reset": videoViews.Remove(ViewsKey); break;
				case "rename_uuid": player.Uuid = p["rename_uuid"].ToString(); break;
				case "update_initialization": state.Players.Remove(player); break;
				default: throw new NotSupportedException("DebugUpdate " + Param("ptn"));
			}
			return Reply();
		}

		// an owned costume, supporter or adult (a new one if not owned) put at level lv; the equipped ones' levels follow
		void SetLevel(string list, Dictionary<string, object> ids, int lv)
		{
			var row = AddTo(player, list, ids, 0);
			row["lv"] = lv;
			var equips = list == Key.Card ? new[] { Key.EquipCardID, Key.MutateCardID } : list == Key.Character ? new[] { Key.EquipCharacterID } : new string[0];
			foreach (string equip in equips.Where(e => player.Data[e].ToString() == row["id"].ToString())) player.Data[equip.Replace("_id", "_lv")] = lv;
		}

		// The player's event missions (kind 2; at first a copy of the data file's): up to most missions
		// move from noclear to cleared, or back; the categories' cleared counts, the bingos and their
		// count follow (a "comp" bingo is every category's).
		void EventMissions(bool clear, int most)
		{
			if (!player.Data.ContainsKey(Key.MissionData)) player.Data[Key.MissionData] = ServerState.Copy(((Dictionary<string, object>)((Dictionary<string, object>)Content("missions"))["2"])[Key.MissionData]);
			var data = (Dictionary<string, object>)player.Data[Key.MissionData];
			var categories = (Dictionary<string, object>)data["category"];
			Func<string, string, Dictionary<string, object>> missions = (part, category) =>
			{
				var all = (Dictionary<string, object>)data[part];
				if (!all.ContainsKey(category)) all[category] = new Dictionary<string, object>();
				return (Dictionary<string, object>)all[category];
			};
			string from = clear ? "noclear" : "cleared", to = clear ? "cleared" : "noclear";
			foreach (var m in categories.Keys.SelectMany(c => missions(from, c).Keys.Select(slot => Tuple.Create(c, slot))).Take(most).ToList())
			{
				var mission = (Dictionary<string, object>)missions(from, m.Item1)[m.Item2];
				missions(from, m.Item1).Remove(m.Item2);
				missions(to, m.Item1)[m.Item2] = mission;
				mission[Key.IsCleared] = clear ? 1 : 0;
			}
			foreach (var c in categories) ((Dictionary<string, object>)c.Value)["cleared_count"] = missions("cleared", c.Key).Count;
			Func<object, bool> bingo = c => Int((Dictionary<string, object>)c, "cleared_count") >= Int((Dictionary<string, object>)c, "setting_count");
			player.Data[Key.MissionBingoCount] = categories.Values.Count(bingo);
			foreach (var b in (Dictionary<string, object>)data["bingo"])
				((Dictionary<string, object>)b.Value)[Key.IsCleared] = (categories.ContainsKey(b.Key) ? bingo(categories[b.Key]) : categories.Values.All(bingo)) ? 1 : 0;
		}
	}
}
