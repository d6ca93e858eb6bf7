/*
 * Wraps the server's player record in its own dictionary, read through typed getters that treat a
 * missing or null key as null, 0 or false. Lists may arrive as JSON strings or List<object>;
 * ListOf turns them into lists of dictionaries on first read and stores the result back, so later
 * callers share and edit that one list. Feature responses are copied into additionalStore key by
 * key, only for keys the response holds. HP is derived from the stored HP, the time since the last
 * heal and master data settings.
 */
using System;
using System.Collections.Generic;
using Conversion;

/// <summary>
/// ゲーム上でのプレイヤー情報
/// サーバの応答から作り、キー(Api.Key)ごとの値を持つ
/// additionalStoreにはフレンド・ランキング・ミッション・おうえんせきの情報と、端末側で使う値を持つ
/// </summary>
public class UserData
{
	// 体力の設定を持つマスターデータ
	private const string HpSetting = "hp_setting";

	private Dictionary<string, object> store;

	public Dictionary<string, object> additionalStore = new Dictionary<string, object>();

	public EventMissionData eventMissionData = new EventMissionData();

	public UserData(Dictionary<string, object> data)
	{
		// Copies only the top-level dictionary, so Set does not change the caller's dictionary;
		// nested lists and dictionaries are still shared with it.
		store = new Dictionary<string, object>(data);
	}

	// プレイヤーを表すキーがそろっているか
	public bool ValidationStore()
	{
		return GetString(Api.Key.UserID) != null && GetString(Api.Key.PlayerID) != null;
	}

	#region 値
	public bool HasKey(string key)
	{
		return store.ContainsKey(key);
	}

	public void Set(string key, object value)
	{
		store[key] = value;
	}

	// 無いキーはnull
	public string GetString(string key)
	{
		object value;
		return store.TryGetValue(key, out value) && value != null ? value.ToString() : null;
	}

	// 無いキーは0
	public int GetInt(string key)
	{
		string value = GetString(key);
		// A stored value that is not an integer string makes int.Parse throw rather than return 0.
		return value == null ? 0 : int.Parse(value);
	}

	public long GetLong(string key)
	{
		string value = GetString(key);
		return value == null ? 0 : long.Parse(value);
	}

	public bool GetBool(string key)
	{
		string value = GetString(key);
		// Only "1" or "true" in any letter case count as true; a missing key, null, "0" or any
		// other text is false.
		return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
	}
	#endregion

	#region 一覧（コスプレ・おとも・アイテム・分岐イベント）
	public List<Dictionary<string, object>> GetList(string key)
	{
		return ListOf(store, key);
	}

	// 主キーが一致する行を置き換え、無ければ追加する
	public void SetListValue(string key, Dictionary<string, object> value, params string[] primaryKeys)
	{
		SetValue(store, key, value, primaryKeys);
	}

	public Dictionary<string, object> GetListValue(string key, string primaryKey, string value)
	{
		// Expects the list to exist and each row to hold primaryKey; otherwise the lookup throws.
		return GetList(key).Find(d => d[primaryKey].ToString() == value);
	}

	// 所持しているおとものID
	public List<int> charaList {
		get { return GetList(Api.Key.Character).ConvertAll(d => d["id"].ToInt()); }
	}

	public bool isMutate()
	{
		return GetInt(Api.Key.Mutated) > 0;
	}
	#endregion

	#region 体力
	public int maxHp {
		get { return GameData.masterData.GetInt(HpSetting, "max_hp"); }
	}

	// 体力が1回復するまでの秒数
	private int healSecond {
		get { return GameData.masterData.GetInt(HpSetting, "heal_second"); }
	}

	// 最後に回復した時刻からの経過秒数
	private int healElapsed {
		get { return Util.CurrentTime() - GetInt(Api.Key.LastHealTime); }
	}

	// 上限までは最後に回復した時刻から時間で回復する
	public int GetHP()
	{
		int hp = GetInt(Api.Key.HP);
		// Example: hp 3, maxHp 5, healSecond 300, 700 seconds elapsed gives 3 + 700 / 300 = 5,
		// capped at 5. An HP already at or above the maximum is returned unchanged, not clipped.
		return hp >= maxHp ? hp : Math.Min(maxHp, hp + healElapsed / healSecond);
	}

	// 次に回復するまでの秒数
	public float nextHealTimeRemain {
		// With healSecond 300 and 700 seconds elapsed: 300 - 700 % 300 = 200 seconds until the
		// next point.
		get { return GetHP() >= maxHp ? 0 : healSecond - healElapsed % healSecond; }
	}
	#endregion

	#region フレンド
	public void SetFriendInfo(Dictionary<string, object> result)
	{
		Copy(result, Api.Key.Friend, Api.Key.Receive, Api.Key.Send, Api.Key.FriendMax);
	}

	public List<Dictionary<string, object>> GetFriendList(string key)
	{
		return ListOf(additionalStore, key);
	}

	public int GetFriendMax()
	{
		// Throws KeyNotFoundException until SetFriendInfo has copied in a response holding
		// FriendMax.
		return additionalStore[Api.Key.FriendMax].ToInt();
	}

	public Dictionary<string, object> GetFriend(string key, Dictionary<string, object> value, string primaryKey)
	{
		return GetFriendList(key).Find(d => IsSame(d, value, primaryKey));
	}

	public void SetFriendListValue(string key, Dictionary<string, object> value, string primaryKey)
	{
		SetValue(additionalStore, key, value, primaryKey);
	}

	public void RemoveFriendListValue(string key, Dictionary<string, object> value, string primaryKey)
	{
		// GetFriendList hands back the stored list itself, so RemoveAll edits additionalStore
		// directly; a list that was never stored makes this throw.
		GetFriendList(key).RemoveAll(d => IsSame(d, value, primaryKey));
	}
	#endregion

	#region ランキング
	public void SetRankingInfo(Dictionary<string, object> result)
	{
		Copy(result, Api.Key.Ranking, Api.Key.RankingResult, Api.Key.RankingStatus);
	}

	// 締め切ったランキングの結果(RankingResult)は順位の一覧(ranking)とごほうび(prize)を持つ
	public List<Dictionary<string, object>> GetRankingList(string key)
	{
		var result = additionalStore.ContainsKey(key) ? additionalStore[key] as Dictionary<string, object> : null;
		// A closed result is a dictionary holding its own ranking list, while the open ranking is
		// the list itself, so one getter reads either form.
		return result != null ? ListOf(result, Api.Key.Ranking) : ListOf(additionalStore, key);
	}

	/// <summary>
	/// 新しいランキングを記憶し、順位が上がった時は自分の前後の記録を返す（上がっていなければ空）
	/// rankingBefore:自分の前の記録 rankingAfter:自分の新しい記録
	/// rankingAfterNext:追い越した相手の新しい記録 rankingOtherBefore:その相手の前の記録
	/// </summary>
	public Dictionary<string, Dictionary<string, object>> RankingBeforeAfter(Dictionary<string, object> response)
	{
		// The old list must be read before the response overwrites it; with no earlier ranking an
		// empty list makes the lookup below find nothing.
		var before = GetRankingList(Api.Key.Ranking) ?? new List<Dictionary<string, object>>();
		additionalStore[Api.Key.Ranking] = response[Api.Key.Ranking];
		var after = GetRankingList(Api.Key.Ranking);

		var detail = new Dictionary<string, Dictionary<string, object>>();
		var empty = new Dictionary<string, object>();
		// All four keys start on one shared empty dictionary, so callers always find every key.
		detail["rankingBefore"] = detail["rankingAfter"] = detail["rankingAfterNext"] = detail["rankingOtherBefore"] = empty;
		var me = after.Find(d => d[Api.Key.PlayerID].ToString() == GetString(Api.Key.PlayerID));
		if (me == null) {
			return detail;
		}
		var meBefore = before.Find(d => d[Api.Key.PlayerID].ToString() == GetString(Api.Key.PlayerID));
		if (meBefore == null) {
			// A player new to the ranking gets a copy of the new row with rank 0, which the check
			// below treats as a rise.
			meBefore = new Dictionary<string, object>(me);
			meBefore[Api.Key.Rank] = 0;
		}
		int rank = me[Api.Key.Rank].ToInt();
		int rankBefore = meBefore[Api.Key.Rank].ToInt();
		// A smaller number is a better rank: before 5 and now 3 passes on, while before 3 and now
		// 3 returns the empty detail.
		if (rankBefore > 0 && rankBefore <= rank) {
			return detail;
		}
		// The row right behind the new rank, e.g. rank 4 when the player is now 3rd; empty when
		// the player is last.
		var next = after.Find(d => d[Api.Key.Rank].ToInt() == rank + 1) ?? empty;
		detail["rankingBefore"] = meBefore;
		detail["rankingAfter"] = me;
		detail["rankingAfterNext"] = next;
		detail["rankingOtherBefore"] = next.Count == 0 ? empty
			: before.Find(d => IsSame(d, next, Api.Key.PlayerID)) ?? next;
		return detail;
	}
	#endregion

	#region ミッション
	public void SetMissionInfo(Dictionary<string, object> response)
	{
		Copy(response, Api.Key.MissionList, Api.Key.UserMission, Api.Key.CurrentMission, Api.Key.MissionStartDate, Api.Key.MissionEndDate);
	}

	public void SetDailyMissionInfo(Dictionary<string, object> response)
	{
		SetMissionInfo(response);
	}

	public void SetEventMissionInfo(Dictionary<string, object> response)
	{
		eventMissionData = new EventMissionData(response);
	}

	// ミッション一覧（無ければnull）
	public Dictionary<string, object> GetMissionList()
	{
		object missionList;
		additionalStore.TryGetValue(Api.Key.MissionList, out missionList);
		return missionList as Dictionary<string, object>;
	}

	// クリア済みのミッションのランク
	public int GetCurrentMission()
	{
		// Throws until SetMissionInfo has stored a UserMission record.
		return ((Dictionary<string, object>)additionalStore[Api.Key.UserMission])["mission_rank"].ToInt();
	}

	public Dictionary<string, object> GetMission(int rank)
	{
		// Needs a stored mission list; when no record has the rank, null is returned.
		foreach (var mission in GetMissionList().Values) {
			var record = (Dictionary<string, object>)mission;
			if (record["mission_rank"].ToInt() == rank) {
				return record;
			}
		}
		return null;
	}
	#endregion

	#region おうえんせき
	public void SetYellSeatInfo(Dictionary<string, object> result)
	{
		Copy(result, Api.Key.YellSeat, Api.Key.YellSeatReleaseInfo, Api.Key.YellSeatOpenDialog, Api.Key.AdultEnable);
		// Only a response that carried yell seat data triggers UserAdultData.SetApiData.
		if (result.ContainsKey(Api.Key.YellSeat)) {
			UserAdultData.SetApiData();
		}
	}
	#endregion

	// 応答にあるキーだけadditionalStoreに写す
	private void Copy(Dictionary<string, object> result, params string[] keys)
	{
		foreach (string key in keys) {
			// A key missing from the response keeps its earlier value, so a partial response
			// clears nothing.
			if (result.ContainsKey(key)) {
				additionalStore[key] = result[key];
			}
		}
	}

	// 一覧を辞書のリストとして返す（JSON文字列やList<object>で入っていれば置き換える）、無ければnull
	private static List<Dictionary<string, object>> ListOf(Dictionary<string, object> dict, string key)
	{
		object value;
		if (!dict.TryGetValue(key, out value)) {
			return null;
		}
		if (value is string) {
			value = Json.Decode((string)value);
		}
		if (value is List<object>) {
			// Storing the converted list back means the conversion runs once and every later
			// caller gets the same list object.
			dict[key] = value = Util.ConvertListObjectToDictionary((List<object>)value);
		}
		// Any other stored type makes this cast throw InvalidCastException.
		return (List<Dictionary<string, object>>)value;
	}

	private static void SetValue(Dictionary<string, object> dict, string key, Dictionary<string, object> value, params string[] primaryKeys)
	{
		var list = ListOf(dict, key);
		if (list == null) {
			dict[key] = list = new List<Dictionary<string, object>>();
		}
		// A row matches only when every primary key agrees, e.g. with keys "id" and "lv" both must
		// be equal.
		int index = list.FindIndex(d => IsSame(d, value, primaryKeys));
		if (index < 0) {
			list.Add(value);
		} else {
			list[index] = value;
		}
	}

	private static bool IsSame(Dictionary<string, object> a, Dictionary<string, object> b, params string[] primaryKeys)
	{
		// Both rows must hold each primary key or the indexer throws; values compare by ToString,
		// so 5 and "5" match. With no keys at all every row counts as the same.
		return Array.TrueForAll(primaryKeys, key => a[key].ToString() == b[key].ToString());
	}
}
