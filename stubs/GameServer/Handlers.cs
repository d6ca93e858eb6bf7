// Stands in for the game's web API server: the request table. A request named X in Api.RequestApi
// is answered by the method X() of this partial class (one file per area), which reads the
// request's parameters and the state and returns the reply; "failed" is added as NONE when the
// method does not set it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GameServer
{
	public partial class Handlers
	{
		readonly ServerState state;
		Dictionary<string, object> param;   // the request's parameters
		Player player;                      // the player of the sending device, or null

		// start-up and login: answered before a player exists, and not refused for an old master data or a new day
		static readonly HashSet<string> startUp = new HashSet<string> {
			"Login", "GetMasterDataApart", "Language", "Register", "NgWord", "LocalizeTerms", "LocalizeDictionary", "LoadingAnnounce", "LoadingAnnounceList",
			"EnterAuthorizationCode", "TransferUser" };

		public Handlers(ServerState state)
		{
			this.state = state;
		}

		public Dictionary<string, object> Handle(string api, Dictionary<string, object> param)
		{
			MethodInfo method = Enum.IsDefined(typeof(Api.RequestApi), api) ? GetType().GetMethod(api, BindingFlags.Instance | BindingFlags.NonPublic) : null;
			if (method == null) throw new NotSupportedException("no handler for " + api);
			this.param = param;
			player = state.PlayerByUuid(Param("uuid"));
			var reply = Refusal(api) ?? (Dictionary<string, object>)method.Invoke(this, null);
			if (!reply.ContainsKey("failed")) reply["failed"] = (int)Api.FailedCode.NONE;
			return reply;
		}

		// the error replies the client handles, from the state only
		Dictionary<string, object> Refusal(string api)
		{
			if (state.Maintenance != null) return Reply("failed", (int)Api.FailedCode.ServerMaintenacne, "failed_mes", state.Maintenance);
			if (state.RequiredVersion != null && new System.Version(Param("version")) < new System.Version(state.RequiredVersion)) return Failed(Api.FailedCode.AppVersionUp);
			if (player != null && player.Banned) return Failed(Api.FailedCode.AccountBanned);
			if (startUp.Contains(api)) return null;
			if (player == null) return Failed(Api.FailedCode.UndefinedUuId);
			if (Param("master_version") != state.MasterVersion.ToString()) return Failed(Api.FailedCode.MasterVersionUp);
			if (player.LoginDay < state.Today) return Failed(Api.FailedCode.AppOverDate);
			return null;
		}

		string Param(string name)
		{
			object value;
			return param.TryGetValue(name, out value) && value != null ? value.ToString() : null;
		}

		int IntParam(string name)
		{
			return int.Parse(Param(name));
		}

		// a reply from key, value pairs
		static Dictionary<string, object> Reply(params object[] keyValues)
		{
			var reply = new Dictionary<string, object>();
			for (int i = 0; i < keyValues.Length; i += 2) reply[(string)keyValues[i]] = keyValues[i + 1];
			return reply;
		}

		static Dictionary<string, object> Failed(Api.FailedCode code)
		{
			return Reply("failed", (int)code);
		}

		// the served content of the data file
		object Content(string name)
		{
			return state.Data[name];
		}
	}
}
