// Stands in for the game's web API server: the requests of start-up and login.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Handlers
	{
		// part_id 1 to 3: the master tables are dealt out over the three parts in file order
		Dictionary<string, object> GetMasterDataApart()
		{
			int part = IntParam("part_id");
			var tables = new Dictionary<string, object>();
			int i = 0;
			foreach (var table in state.MasterData)
			{
				if (i++ % 3 == part - 1) tables[table.Key] = table.Value;
			}
			return Reply("master_data", tables, "master_version", state.MasterVersion);
		}

		Dictionary<string, object> Language()
		{
			return Reply("language", Content("language"), "asset_bundle_version", state.MasterData["asset_bundle_version"],
				"cosplay_base", state.MasterData["cosplay_base"], "dictionary", LanguageDictionary());
		}

		Dictionary<string, object> LocalizeDictionary()
		{
			return Reply("dictionary", LanguageDictionary(), "asset_bundle_version", state.MasterData["asset_bundle_version"]);
		}

		// the translation table of the device's language (lang: 1 Ja, 2 En, 3 Es)
		object LanguageDictionary()
		{
			return ((Dictionary<string, object>)Content("dictionary"))[Param("lang")];
		}

		Dictionary<string, object> LocalizeTerms()
		{
			return Reply("terms", Content("terms"));
		}

		Dictionary<string, object> NgWord()
		{
			string word = Param("word");
			bool rejected = ((List<object>)Content("ng_words")).Any(ng => word.Contains(ng.ToString()));
			return rejected ? Failed(Api.FailedCode.NgWordReject) : Reply();
		}

		Dictionary<string, object> Register()
		{
			state.Register(Param("uuid"), Param("userName"));
			return Reply();
		}

		// the device's player: its whole data; an unknown device that signed in with the Ralbenor ID it
		// sends takes that ID's player (as TakeoverRalbenor), else gets UndefinedUuId
		Dictionary<string, object> Login()
		{
			string ralbenorId;
			if (player == null && state.RalbenorSignIns.TryGetValue(Param("uuid"), out ralbenorId) && ralbenorId == Param("ralbenor_id")) TakeoverRalbenor();
			if (player == null) return Failed(Api.FailedCode.UndefinedUuId);
			player.LoginDay = state.Today;
			player.Data["last_login_date"] = Date(DateTime.UtcNow);
			return new Dictionary<string, object>(player.Data);
		}

		// the menu's start: the player's data and what the menu shows with it
		Dictionary<string, object> LoginCheck()
		{
			var reply = new Dictionary<string, object>(player.Data);
			VideoAdState(reply);
			CollectionLoginCheck(reply);
			if (Convert.ToInt32(((Dictionary<string, object>)Content("galaxy"))["enable"]) == 1) reply["is_galaxy_enable"] = 1;
			MenuLoginCheck(reply);
			return reply;
		}

		Dictionary<string, object> InBoxInquiry()
		{
			return Reply("records", player.Presents.Skip(IntParam("offset")).Take(IntParam("limit")).ToList());
		}

		// the player's friendship rows with the other player's details, by status
		Dictionary<string, object> FriendInquiry()
		{
			Func<int, List<Dictionary<string, object>>> rows = status => state.Friendships
				.Where(f => Convert.ToInt32(f["owner_user_id"]) == player.UserId && Convert.ToInt32(f["status"]) == status)
				.Select(FriendRecord).ToList();
			return Reply(Api.Key.Friend, rows((int)Friend.FriendStatus.Friend), Api.Key.Receive, rows((int)Friend.FriendStatus.Receive), Api.Key.Send, rows((int)Friend.FriendStatus.Send), Api.Key.FriendMax, Content("friend_max"));
		}

		Dictionary<string, object> FriendRecord(Dictionary<string, object> friendship)
		{
			var record = Detail(state.PlayerByUserId(Convert.ToInt32(friendship["friend_user_id"])));
			foreach (var pair in friendship) record[pair.Key] = pair.Value;
			return record;
		}

		// what other players see of a player
		static Dictionary<string, object> Detail(Player other)
		{
			var detail = new Dictionary<string, object>();
			foreach (string key in new[] { Api.Key.UserID, Api.Key.PlayerID, Api.Key.Nickname, Api.Key.Level, "league", "whole_distance", "last_login_date",
				Api.Key.EquipCharacterID, Api.Key.EquipCharacterLevel, Api.Key.EquipCardID, Api.Key.EquipCardLevel, Api.Key.HiPoint })
			{
				detail[key] = other.Data[key];
			}
			return detail;
		}

		Dictionary<string, object> LoadingAnnounce()
		{
			var tips = (List<object>)Content("tips");
			var tip = (Dictionary<string, object>)tips[state.TipIndex++ % tips.Count];
			return Reply("text", tip["text"], "type", tip["type"]);
		}

		Dictionary<string, object> LoadingAnnounceList()
		{
			return Reply("tips_list", Content("tips"));
		}
	}
}
