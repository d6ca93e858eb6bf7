using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle session over the phone's Bluetooth. A host advertises and takes runners into its
/// lobby, giving itself slot 1 and each runner the lowest free slot up to 4; a runner finds hosts,
/// asks one to join and gets the lobby from it. Every packet travels as one frame: the Packet.ID
/// byte, then the packet's own bytes. The host sends to every runner and a runner to the host, so
/// the scenes relay what the others must see. Frames that arrive go to the on… callbacks that the
/// scenes set; Update takes the device's events on the main thread.
/// </summary>
public class SessionController : MonoBehaviour
{
	// 1セッションの最大人数
	private const int MemberMax = 4;

	public bool isServer { get; private set; }
	public SessionStatus status { get; private set; }
	public PeerInfo myPeerInfo { get; private set; }
	public PeerInfo serverPeer { get; private set; }
	/// <summary>
	/// Keyed by peer ID. A host changes it in place; a runner takes each lobby packet's new table.
	/// </summary>
	public Dictionary<string, PeerInfo> lobbyMember { get; private set; } = new Dictionary<string, PeerInfo>();
	/// <summary>
	/// Set once the session is ended on purpose, so the disconnects that follow are not errors.
	/// </summary>
	public bool normalFinish { get; private set; }

	// セッションの状態
	public Action<SessionStatus> onStatusChanged;
	public Action onBTDialogResultOK;
	public Action onBTDialogResultNG;
	public Action<PeerInfo> onPeerAvailable;
	public Action<string> onPeerUnavailable;
	public Action<PeerInfo> onReceiveRequest;
	public Action<string> onDeniedRequest;
	public Action<PeerInfo> onPeerConnected;
	public Action<string> onPeerDisconnected;
	public Action onLobbyChanged;

	// ロビー、準備
	public Action<BinaryReader, string> onMemberStatus;
	public Action onInGame;
	public Action<Dictionary<int, BattleMissionSetting>> onMissionReceive;

	// バトル
	public Action<int> areaSetting;
	public Action<int> onLoadReady;
	public Action<int, float> onGameReady;
	public Action<int> onChangeSeed;
	public Action<int, PlayersManager.BattleStatus> onReceiveBattleStatus;
	public Action<int, bool> onReceiveBananaUse;
	public Action<int> onBananaDamage;
	public Action<int, Vector3> onJump;
	public Action<int, bool, float> onGlide;
	public Action<int, bool, float> onSpin;
	public Action<int, Vector3> onPosition;
	public Action<int, Vector3> onDead;
	public Action<int, long> onMissionCount;
	public Action<int, float> onUnrivalMode;
	public Action<int, float> onRocketMode;
	public Action<int, int> onSpeedChange;
	public Action<int, float> onLadder;
	public Action<int, int> onBarrier;
	public Action onPartEnd;
	public Action<int, long> onPartResult;
	public Action onNextBattle;
	public Action onBattleEnd;

	private BluetoothTransport transport;
	/// <summary>
	/// Frames whose callback is not set yet (the scene that takes them is still loading), kept in
	/// order until it is.
	/// </summary>
	private List<KeyValuePair<string, byte[]>> held = new List<KeyValuePair<string, byte[]>>();

	void Update()
	{
		while (held.Count > 0) {
			var frame = held[0];
			held.RemoveAt(0);
			if (!Receive(frame.Key, frame.Value)) {
				held.Insert(0, frame);
				break;
			}
		}
		BluetoothTransport.Event e;
		// A callback may end the session, which drops the transport.
		while (transport != null && transport.Poll(out e)) {
			switch (e.type) {
				case BluetoothTransport.EventType.Advertised:
					SetStatus(SessionStatus.InLobby);
					if (onBTDialogResultOK != null) onBTDialogResultOK();
					break;
				case BluetoothTransport.EventType.AdvertiseFailed:
					EndSession();
					if (onBTDialogResultNG != null) onBTDialogResultNG();
					break;
				case BluetoothTransport.EventType.PeerFound:
					if (onPeerAvailable != null) onPeerAvailable(new PeerInfo(e.peerID, e.name));
					break;
				case BluetoothTransport.EventType.PeerLost:
					if (onPeerUnavailable != null) onPeerUnavailable(e.peerID);
					break;
				case BluetoothTransport.EventType.ConnectRequest:
					if (onReceiveRequest != null) onReceiveRequest(new PeerInfo(e.peerID, e.name));
					break;
				case BluetoothTransport.EventType.Denied:
					if (onDeniedRequest != null) onDeniedRequest(e.peerID);
					break;
				case BluetoothTransport.EventType.Connected:
					OnConnected(new PeerInfo(e.peerID, e.name));
					break;
				case BluetoothTransport.EventType.Received:
					if (held.Count > 0 || !Receive(e.peerID, e.data)) {
						held.Add(new KeyValuePair<string, byte[]>(e.peerID, e.data));
					}
					break;
				case BluetoothTransport.EventType.Disconnected:
					OnDisconnected(e.peerID);
					break;
			}
		}
	}

	void OnDestroy()
	{
		if (transport != null) transport.Close();
	}

	/// <summary>
	/// Starts hosting (the Bluetooth dialog answers through onBTDialogResultOK or NG) or looking for
	/// hosts. name is the advertised "userID_cosplayID_level_nickname".
	/// </summary>
	public bool StartSession(bool server, string name)
	{
		EndSession();
		normalFinish = false;
		isServer = server;
		transport = new BluetoothTransport();
		myPeerInfo = new PeerInfo(transport.address, name);
		if (server) {
			myPeerInfo.slot = 1;
			serverPeer = myPeerInfo;
			lobbyMember.Add(myPeerInfo.peerID, myPeerInfo);
			transport.Advertise(name);
		} else {
			SetStatus(SessionStatus.Standby);
			transport.Discover(name);
		}
		return true;
	}

	public void EndSession()
	{
		normalFinish = true;
		if (transport != null) {
			transport.Close();
			transport = null;
		}
		lobbyMember.Clear();
		held.Clear();
		SetStatus(SessionStatus.BeforeSession);
	}

	/// <summary>
	/// While false a host is not found by runners, and a runner stops looking.
	/// </summary>
	public void SwitchSessionAvailable(bool available)
	{
		if (transport != null) transport.SetAvailable(available);
	}

	public void RequetConnectTo(string peerID)
	{
		SetStatus(SessionStatus.WaitConnect);
		transport.Connect(peerID);
	}

	/// <summary>
	/// A full lobby turns the runner away.
	/// </summary>
	public void AcceptConnectFrom(string peerID)
	{
		if (lobbyMember.Count < MemberMax) {
			transport.Accept(peerID);
		} else {
			transport.Deny(peerID);
		}
	}

	/// <summary>
	/// Leaving the lobby for PreBattle, the host stops being found; leaving PreBattle for the battle,
	/// the round is on.
	/// </summary>
	public void GameStartStatus()
	{
		if (status == SessionStatus.InLobby) {
			SwitchSessionAvailable(false);
			SetStatus(SessionStatus.GamePrepare);
		} else {
			SetStatus(SessionStatus.InRound);
		}
	}

	public Dictionary<string, PeerInfo> getLobbyMember()
	{
		return lobbyMember;
	}

	public void SendPacket(Packet packet)
	{
		if (transport != null) transport.Send(Frame(packet));
	}

	/// <summary>
	/// The Packet.ID byte, then the packet's own bytes.
	/// </summary>
	public static byte[] Frame(Packet packet)
	{
		var stream = new MemoryStream();
		using (var writer = new BinaryWriter(stream)) {
			writer.Write((byte)packet.id);
			packet.Write(writer);
		}
		return stream.ToArray();
	}

	/// <summary>
	/// Reads one frame from peerID and hands its packet to the matching callback; false, with
	/// nothing done, while that callback is not set.
	/// </summary>
	public bool Receive(string peerID, byte[] frame)
	{
		using (var reader = new BinaryReader(new MemoryStream(frame))) {
			switch ((Packet.ID)reader.ReadByte()) {
				case Packet.ID.LOBBY_INFO:
					lobbyMember = new LobbyInfoPacket(reader, peerID).lobbyMember;
					if (status < SessionStatus.InLobby) SetStatus(SessionStatus.InLobby);
					if (onLobbyChanged != null) onLobbyChanged();
					break;
				case Packet.ID.MEMBER_STATUS:
					if (onMemberStatus == null) return false;
					onMemberStatus(reader, peerID);
					break;
				case Packet.ID.IN_GAME:
					if (onInGame == null) return false;
					onInGame();
					break;
				case Packet.ID.MISSION_INFO:
					if (onMissionReceive == null) return false;
					onMissionReceive(new MissionInfoPacket(reader).missionSettings);
					break;
				case Packet.ID.AREA_INFO:
					if (areaSetting == null) return false;
					areaSetting(new AreaInfoPacket(reader).areaID);
					break;
				case Packet.ID.LOAD_READY:
					if (onLoadReady == null) return false;
					onLoadReady(new LoadReadyPacket(reader).index);
					break;
				case Packet.ID.PEER_DISCONNECTED:
					OnDisconnected(new PeerDisconnectedPacket(reader).peerID);
					break;
				case Packet.ID.GAME_READY: {
					if (onGameReady == null) return false;
					var p = new GameReadyPacket(reader);
					onGameReady(p.slot, p.time);
					break;
				}
				case Packet.ID.PART_END:
					if (onPartEnd == null) return false;
					onPartEnd();
					break;
				case Packet.ID.BATTLE_STATUS: {
					if (onReceiveBattleStatus == null) return false;
					var p = new BattleStatusPacket(reader);
					onReceiveBattleStatus(p.slot, p.status);
					break;
				}
				case Packet.ID.STAGE_INFO:
					if (onChangeSeed == null) return false;
					onChangeSeed(new StageInfoPacket(reader).seed);
					break;
				case Packet.ID.BANANA: {
					if (onReceiveBananaUse == null) return false;
					var p = new BattleBananaPacket(reader);
					onReceiveBananaUse(p.use_slot, p.large);
					break;
				}
				case Packet.ID.BANANA_DAMAGE:
					if (onBananaDamage == null) return false;
					onBananaDamage(new BananaDamagePacket(reader).slot);
					break;
				case Packet.ID.JUMP: {
					if (onJump == null) return false;
					var p = new JumpPacket(reader);
					onJump(p.slot, p.position);
					break;
				}
				case Packet.ID.GLIDE: {
					if (onGlide == null) return false;
					var p = new GlidePacket(reader);
					onGlide(p.slot, p.enable, p.glideTime);
					break;
				}
				case Packet.ID.SPIN: {
					if (onSpin == null) return false;
					var p = new SpinPacket(reader);
					onSpin(p.slot, p.enable, p.time);
					break;
				}
				case Packet.ID.POSITION: {
					if (onPosition == null) return false;
					var p = new BattlePositionPacket(reader);
					onPosition(p.slot, p.position);
					break;
				}
				case Packet.ID.DEAD: {
					if (onDead == null) return false;
					var p = new DeadPacket(reader);
					onDead(p.slot, p.position);
					break;
				}
				case Packet.ID.MISSION_COUNT: {
					if (onMissionCount == null) return false;
					var p = new MissionCountPacket(reader);
					onMissionCount(p.slot, p.count);
					break;
				}
				case Packet.ID.UNRIVAL_MODE: {
					if (onUnrivalMode == null) return false;
					var p = new UnrivalModePacket(reader);
					onUnrivalMode(p.slot, p.duration);
					break;
				}
				case Packet.ID.ROCKET_MODE: {
					if (onRocketMode == null) return false;
					var p = new RocketModePacket(reader);
					onRocketMode(p.slot, p.duration);
					break;
				}
				case Packet.ID.SPEED_CHENGE: {
					if (onSpeedChange == null) return false;
					var p = new SpeedChengePacket(reader);
					onSpeedChange(p.slot, p.speed);
					break;
				}
				case Packet.ID.LADDER: {
					if (onLadder == null) return false;
					var p = new LadderPacket(reader);
					onLadder(p.slot, p.duration);
					break;
				}
				case Packet.ID.BARRIER: {
					if (onBarrier == null) return false;
					var p = new BarrierPacket(reader);
					onBarrier(p.slot, p.barrier);
					break;
				}
				case Packet.ID.PART_RESULT: {
					if (onPartResult == null) return false;
					var p = new PartResultPacket(reader);
					onPartResult(p.slot, p.count);
					break;
				}
				case Packet.ID.NEXT_BATTLE:
					if (onNextBattle == null) return false;
					onNextBattle();
					break;
				case Packet.ID.END_BATTLE:
					if (onBattleEnd == null) return false;
					onBattleEnd();
					break;
			}
		}
		return true;
	}

	/// <summary>
	/// A host puts the runner in the lowest free slot and sends everyone the lobby; a runner keeps
	/// the host it joined.
	/// </summary>
	void OnConnected(PeerInfo peer)
	{
		if (isServer) {
			byte slot = 2;
			while (lobbyMember.Values.Any(p => p.slot == slot)) slot++;
			peer.slot = slot;
			lobbyMember[peer.peerID] = peer;
			SendPacket(new LobbyInfoPacket(lobbyMember));
		} else {
			peer.slot = 1;
			serverPeer = peer;
		}
		if (onPeerConnected != null) onPeerConnected(peer);
	}

	/// <summary>
	/// The peer leaves the lobby before the callback runs; a host tells the other runners.
	/// </summary>
	void OnDisconnected(string peerID)
	{
		PeerInfo peer;
		if (lobbyMember.TryGetValue(peerID, out peer)) {
			lobbyMember.Remove(peerID);
			if (isServer) SendPacket(new PeerDisconnectedPacket(peerID, peer.allDisplayName));
		}
		if (onPeerDisconnected != null) onPeerDisconnected(peerID);
	}

	void SetStatus(SessionStatus status)
	{
		this.status = status;
		if (onStatusChanged != null) onStatusChanged(status);
	}
}
