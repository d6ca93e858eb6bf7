// Stands in for the game's web API server: the state it keeps in memory (players, friendships)
// and what it serves from its data file, plus the switches a test sets to get the error replies
// the client handles (maintenance, version up, ban, a new day).
using System;
using System.Collections.Generic;
using System.IO;
using Conversion;

namespace GameServer
{
	public class ServerState
	{
		// GameServer.json: master_version, master_data (table name -> records), new_player (the
		// data a registered player starts with) and the served content (terms, tips, ng_words, ...)
		public readonly Dictionary<string, object> Data;
		public int MasterVersion;
		public Dictionary<string, object> MasterData { get { return (Dictionary<string, object>)Data["master_data"]; } }

		// Error replies come from here only: null / false / today by default.
		public string Maintenance;          // a message: every request gets ServerMaintenacne
		public string RequiredVersion;      // an app version older than this gets AppVersionUp
		public string PurchaseMaintenance;  // a message: gold ball purchases are stopped (MaintenanceStatus, LoginCheck)
		public DateTime Today = DateTime.UtcNow.Date;   // players who logged in before it get AppOverDate

		public readonly List<Player> Players = new List<Player>();
		// friendship rows, one per owner: id, owner_user_id, friend_user_id, status (1 send, 2 receive, 3 friend), send_open_at, created_at, updated_at
		public readonly List<Dictionary<string, object>> Friendships = new List<Dictionary<string, object>>();
		public int TipIndex;
		// the Ralbenor ID each device's user signed in with on the Ralbenor web pages (SignIn)
		public readonly Dictionary<string, string> RalbenorSignIns = new Dictionary<string, string>();
		public readonly Dictionary<string, Tuple<Player, int>> AuthCodes = new Dictionary<string, Tuple<Player, int>>();   // migration code -> its player, the unix time it ends
		public readonly Dictionary<string, List<int>> SerialUses = new Dictionary<string, List<int>>();   // serial code -> the user ids that used it
		public readonly Dictionary<string, int> VideoViews = new Dictionary<string, int>();       // "user_id/day" -> ads watched that day
		int lastId, lastPresentId;

		public ServerState(string dataFile)
		{
			Data = (Dictionary<string, object>)Json.Decode(File.ReadAllText(dataFile));
			MasterVersion = Convert.ToInt32(Data["master_version"]);
		}

		public Player PlayerByUuid(string uuid)
		{
			return Players.Find(p => p.Uuid == uuid);
		}

		public Player PlayerByUserId(int userId)
		{
			return Players.Find(p => p.UserId == userId);
		}

		// The players, friendships, codes and counts, kept in a file between runs (the Player keeps them beside its data folder).
		public void Save(string file)
		{
			var codes = new Dictionary<string, int[]>();
			foreach (var c in AuthCodes) codes[c.Key] = new[] { c.Value.Item1.UserId, c.Value.Item2 };
			File.WriteAllText(file, Json.Encode(new object[] { lastId, Players, Friendships, lastPresentId, codes, SerialUses, VideoViews, RalbenorSignIns }));
		}

		public void Load(string file)
		{
			if (!File.Exists(file)) return;
			var saved = (List<object>)Json.Decode(File.ReadAllText(file));
			lastId = Convert.ToInt32(saved[0]);
			foreach (Dictionary<string, object> p in (List<object>)saved[1])
			{
				var player = new Player { Uuid = (string)p["Uuid"], Data = (Dictionary<string, object>)p["Data"], Banned = (bool)p["Banned"], LoginDay = DateTime.Parse((string)p["LoginDay"]) };
				foreach (Dictionary<string, object> present in (List<object>)p["Presents"]) player.Presents.Add(present);
				Players.Add(player);
			}
			foreach (Dictionary<string, object> row in (List<object>)saved[2]) Friendships.Add(row);
			if (saved.Count == 3) return;	// a file saved before the codes and counts were kept
			lastPresentId = Convert.ToInt32(saved[3]);
			foreach (var c in (Dictionary<string, object>)saved[4]) AuthCodes[c.Key] = Tuple.Create(PlayerByUserId(Convert.ToInt32(((List<object>)c.Value)[0])), Convert.ToInt32(((List<object>)c.Value)[1]));
			foreach (var u in (Dictionary<string, object>)saved[5]) SerialUses[u.Key] = ((List<object>)u.Value).ConvertAll(Convert.ToInt32);
			foreach (var v in (Dictionary<string, object>)saved[6]) VideoViews[v.Key] = Convert.ToInt32(v.Value);
			foreach (var r in (Dictionary<string, object>)saved[7]) RalbenorSignIns[r.Key] = (string)r.Value;
		}

		// A device's user signs in on the Ralbenor pages with an ID: the device may take the player who holds that ID
		// (TakeoverRalbenor, Login); the device's own player, if it holds none and nobody holds this one, gets it.
		public void SignIn(string uuid, string ralbenorId)
		{
			RalbenorSignIns[uuid] = ralbenorId;
			var player = PlayerByUuid(uuid);
			if (player != null && !player.Data.ContainsKey(Api.Key.RalbenorID) && PlayerByRalbenorId(ralbenorId) == null) player.Data[Api.Key.RalbenorID] = ralbenorId;
		}

		public Player PlayerByRalbenorId(string ralbenorId)
		{
			return Players.Find(p => p.Data.ContainsKey(Api.Key.RalbenorID) && p.Data[Api.Key.RalbenorID].ToString() == ralbenorId);
		}

		// A new player from the new_player data, with full HP. The device's earlier player, if any, is left behind.
		public Player Register(string uuid, string nickname)
		{
			var earlier = PlayerByUuid(uuid);
			if (earlier != null) earlier.Uuid = null;
			var player = new Player { Uuid = uuid, Data = (Dictionary<string, object>)Copy(Data["new_player"]) };
			lastId++;
			player.Data[Api.Key.UserID] = lastId;
			player.Data[Api.Key.PlayerID] = 10000000 + lastId;
			player.Data[Api.Key.Nickname] = nickname;
			player.Data[Api.Key.HP] = MaxHp;
			player.Data[Api.Key.LastHealTime] = Now;
			Players.Add(player);
			return player;
		}

		// puts a present in a player's box
		public void Give(Player to, int itemId, int num, string mes)
		{
			to.Presents.Add(new Dictionary<string, object> { { "id", ++lastPresentId }, { "item_id", itemId }, { "item_num", num }, { "mes", mes } });
		}

		// first row of a one-row master table, as the client's MasterData.GetInt reads it
		public int MasterInt(string table, string column)
		{
			var row = (Dictionary<string, object>)((List<object>)MasterData[table])[0];
			return Convert.ToInt32(row[column]);
		}

		public int MaxHp { get { return MasterInt("hp_setting", "max_hp"); } }

		// unix time in seconds, as the client's Util.CurrentTime
		public static int Now { get { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; } }

		// a deep copy of decoded JSON
		public static object Copy(object value)
		{
			return Json.Decode(Json.Encode(value));
		}
	}

	public class Player
	{
		public string Uuid;
		// the player's data as the client's UserData holds it (Api.Key -> value): coins, medals, HP, items, costumes, supporters, scores, ...
		public Dictionary<string, object> Data;
		// present box records: id, item_id, item_num, mes
		public readonly List<Dictionary<string, object>> Presents = new List<Dictionary<string, object>>();
		public bool Banned;
		public DateTime LoginDay;

		public int UserId { get { return Convert.ToInt32(Data[Api.Key.UserID]); } }
		public int Int(string key) { return Convert.ToInt32(Data[key]); }
	}
}
