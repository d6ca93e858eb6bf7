/*
 * Holds battle state shared across the process by the battle UI and the network code. This covers
 * per-peer status and controllers, per-slot durations and mission counts, and the active mission
 * and result data. A lazily created singleton exposes it. AddPlayerStatus needs session to be set
 * and the peer to be in its lobby. AddPlayerControllers is what creates a slot's entries in
 * battleStatus and missionCounts. Clear wipes most fields between battles, while ResetBattleStatus
 * and missionDataReset each reset a narrower part.
 */
using System.Collections.Generic;
using System;
using UniLinq;

public class PlayersManager
{
    /// <summary>
    /// Per-slot timers and flags that peers exchange through BattleStatusPacket; the fire gauge
    /// counts down over unrivalDuration.
    /// </summary>
    public struct BattleStatus
    {
        public float deadDuration;
        public float dashDuration;
        public float ladderDuration;
        public float InvincibleDuration;
        public float unrivalDuration;
        public float glideDuration;
        public bool tripleJump;
        public int barrierHP;
    };

    public struct BattleResult
    {
        public int rank;
        public int slot;
        public int cosplayID;
        public string name;
        public int stampNum;
        public bool myself;
    };


    public SessionController session = null;
    public BattleSceneController scene = null;

    /// <summary>
    /// playersStatus and playerControllers are keyed by peer ID, while battleStatus and
    /// missionCounts are keyed by slot.
    /// </summary>
    public Dictionary<string, StatusInfo> playersStatus = new Dictionary<string, StatusInfo>();
    public Dictionary<string, BattlePlayerController> playerControllers = new Dictionary<string, BattlePlayerController>();
    public Dictionary<int, BattleStatus> battleStatus = new Dictionary<int, BattleStatus>();

    public Dictionary<int, long> missionCounts = new Dictionary<int, long>();

    public List<int> disConnectedSlot = new List<int>();
    public int battleID = 0;
    public bool availableApi = false;
    public Dictionary<string, object> battleCoupon;
    public BattleParameter myParameter = null;

    public StatusInfo myStatus = null;
    public BattleMissionData btlMissionData = null;

    public BattleMissionSetting nowBtlMissionSetting = null;

    public bool nowBattleFlg = false;


    public Dictionary<int, BattleResult> battleResult = null;

    public int TestMissionID = 0;
    public int TestItemID = 0;
    public int TestSpeedID = 0;
    public int nextPlayerCount = 0;
    
    public float playTime = 0;
    public Dictionary<int, int> distanceRank = new Dictionary<int, int>();

    #region Singleton
    static volatile PlayersManager instance__;
    static object syncRoot__ = new Object();

    public static PlayersManager instance
    {
        get
        {
            // Double-checked locking: once the instance exists, the volatile read lets callers
            // skip the lock, and the lock ensures only one instance is built when threads race.
            if (instance__ != null) return instance__;
            lock (syncRoot__)
            {
                return instance__ ?? (instance__ = new PlayersManager());
            }
        }
    }

    private PlayersManager()
    {

    }
    #endregion


    public void AddPlayerStatus(StatusInfo info)
    {
        // Peer IDs already stored, and peers missing from the session's lobby, are ignored;
        // otherwise the slot is copied from the lobby entry before the info is stored.
        if(playersStatus.ContainsKey (info.peerID))
        {
            return;
        }

        if(!session.lobbyMember.ContainsKey(info.peerID))
        {
            return;
        }

        PeerInfo peer = session.lobbyMember[info.peerID];
        info.slot = peer.slot;
        playersStatus.Add(info.peerID, info);
    }

    public void AddPlayerControllers(string peerID, BattlePlayerController player)
    {
        if (playerControllers.ContainsKey(peerID))
        {
            return;
        }

        BattleStatus status = new BattleStatus();
        status.dashDuration = 0.0f;
        status.deadDuration = 0.0f;
        status.InvincibleDuration = 0.0f;
        status.ladderDuration = 0.0f;
        status.unrivalDuration = 0.0f;
        status.glideDuration = 0.0f;
        status.barrierHP = 0;

        // Indexer assignment overwrites any status already held for this slot, and the slot's
        // mission count starts at zero.
        battleStatus[player.slot] = status;
        missionCounts[player.slot] = 0;

        playerControllers.Add(peerID, player);
  }

    public void SendBattleStatus(int slot)
    {
        if (!battleStatus.ContainsKey(slot))
        {
            return;
        }

        session.SendPacket(new BattleStatusPacket(slot, battleStatus[slot]));
    }

    public void OnReceiveBattleStatus(int slot, BattleStatus status)
    {
        battleStatus[slot] = status;
        // When this peer is the server, it re-sends each status it receives so the other peers get
        // it; otherwise the status is only stored.
        if (session.isServer)
        {
            SendBattleStatus(slot);
        }
    }

    public void Clear()
    {
        playersStatus.Clear();
        playerControllers.Clear();
        battleStatus.Clear();
        missionCounts.Clear();
        distanceRank.Clear();
        disConnectedSlot.Clear();
        battleID = 0;
        myParameter = null;
        myStatus = null;
        btlMissionData = null;
        nowBtlMissionSetting = null;
        nowBattleFlg = false;
        battleResult = null;
        TestMissionID = 0;    
        TestItemID = 0;
        nextPlayerCount = 0;
        playTime = 0;

    }
    //リトライ用（ステータス継承、マネージャーは初期化したくない）
    public void ResetBattleStatus()
    {
        // Each status is written back unchanged and only the mission counts go to zero, so
        // per-slot durations carry over into the retry.
        foreach (var slot in playerControllers.Keys)
        {
            var player = playerControllers[slot];
            var status = battleStatus[player.slot];

            battleStatus[player.slot] = status;
            missionCounts[player.slot] = 0;
        }
    }

    public void missionDataReset()
    {

        // Clears only the mission and timing fields; the player dictionaries and statuses stay.
        btlMissionData = null;
        nowBtlMissionSetting = null;
		battleID = 0;
        playTime = 0;
        nowBattleFlg = false;

    }
}
