using System.Collections.Generic;
using System.Linq;

public partial class BattlePartResult
{
	/// <summary>
	/// After the last round: adds up each player's stamps over all rounds, ranks the players by the
	/// sum (equal sums share a rank, 0 is first) into PlayersManager.battleResult, and keeps the
	/// user IDs and sums in rank order for BattleFinalHistory, which only the host sends.
	/// </summary>
	private void CalcResult()
	{
		var manager = PlayersManager.instance;
		var data = manager.btlMissionData;

		// 全ラウンドのスタンプを合計
		stamps = new Dictionary<int, int>();
		var players = new Dictionary<int, BattleMissionData.PlayerData>();
		for (int round = 1; round <= data.missionMaxCount; round++) {
			foreach (var p in data.getBattleResultRankSort(round)) {
				if (manager.disConnectedSlot.Contains(p.slot)) continue;
				stamps[p.slot] = (stamps.ContainsKey(p.slot) ? stamps[p.slot] : 0) + p.stampCnt;
				players[p.slot] = p;
			}
		}

		// 合計の多い順に順位をつける
		manager.battleResult = new Dictionary<int, PlayersManager.BattleResult>();
		var sorted = stamps.OrderByDescending(s => s.Value).ToList();
		for (int i = 0; i < sorted.Count; i++) {
			var p = players[sorted[i].Key];
			PlayersManager.BattleResult result = new PlayersManager.BattleResult();
			result.rank = (i > 0 && sorted[i].Value == sorted[i - 1].Value) ? manager.battleResult[sorted[i - 1].Key].rank : i;
			result.slot = p.slot;
			result.cosplayID = p.userCosId;
			result.name = p.userNickName;
			result.stampNum = sorted[i].Value;
			result.myself = p.peerId.Equals(manager.myStatus.peerID);
			manager.battleResult.Add(p.slot, result);
		}

		userIDs = string.Join(",", sorted.Select(s => players[s.Key].userId).ToArray());
		pointData = string.Join(",", sorted.Select(s => s.Value.ToString()).ToArray());

		if (session.isServer) {
			StartCoroutine("TotalResult");
		}
	}
}
