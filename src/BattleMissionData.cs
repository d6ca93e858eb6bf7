using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The missions of one battle, one per round, and each finished round's result per player. Rounds
/// count from 0 while playing (missionNowCount); finished rounds are stored from 1.
/// </summary>
public class BattleMissionData
{
	/// <summary>
	/// One player's result in one round.
	/// </summary>
	public class PlayerData
	{
		public int slot;
		public int userRank;		// 0が1位
		public int stampCnt;		// このラウンドで獲得したスタンプ数
		public long missionValue;	// ミッションの達成数
		public string userNickName;
		public int userCosId;
		public string peerId;
		public string userId;
	}

	// 現在のラウンド（0から）
	public int missionNowCount;
	// ラウンド数
	public int missionMaxCount;
	// ミッションを受け取ったか
	public bool initialized;
	// ラウンドごとのミッション
	public Dictionary<int, BattleMissionSetting> btlMissionSetting = new Dictionary<int, BattleMissionSetting>();

	// 現在のラウンドの結果（スロットごと）
	private Dictionary<int, PlayerData> playerDatas = new Dictionary<int, PlayerData>();
	// 終わったラウンドの結果（1から）
	private Dictionary<int, Dictionary<int, PlayerData>> battleResults = new Dictionary<int, Dictionary<int, PlayerData>>();

	public BattleMissionSetting getNowMissionData()
	{
		return btlMissionSetting[missionNowCount];
	}

	public BattleMissionSetting getMisisonData(int index)
	{
		return btlMissionSetting[index];
	}

	public void setMissionSetting(int index, BattleMissionSetting setting)
	{
		btlMissionSetting[index] = setting;
	}

	/// <summary>
	/// A fresh table, so a round already stored by setBattleResult keeps its own.
	/// </summary>
	public void initPlayerDatas()
	{
		playerDatas = new Dictionary<int, PlayerData>();
	}

	public void initBattleResult()
	{
		battleResults.Clear();
		initPlayerDatas();
	}

	public void setPlayerData(int slot, int rank, int stamp, long count, string displayName, int cosplayID, string peerID, string userID)
	{
		playerDatas[slot] = new PlayerData {
			slot = slot, userRank = rank, stampCnt = stamp, missionValue = count,
			userNickName = displayName, userCosId = cosplayID, peerId = peerID, userId = userID,
		};
	}

	/// <summary>
	/// Stores the players set so far as the result of round (0-based) under round + 1.
	/// </summary>
	public void setBattleResult(int round)
	{
		battleResults[round + 1] = playerDatas;
	}

	public PlayerData getResultPlayerData(int round, int slot)
	{
		return battleResults[round][slot];
	}

	public IEnumerable<PlayerData> getBattleResultRankSort(int round)
	{
		return battleResults[round].Values.OrderBy(p => p.userRank);
	}
}
