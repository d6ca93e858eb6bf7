/*
 * Serializes a lobby roster keyed by peer ID. Write sends the member count as a string, then for
 * each member the peer ID, the full display name and the slot byte. Read rebuilds each PeerInfo
 * from these, so the display name is parsed again by the PeerInfo constructor.
 */
using System.IO;
using System.Collections.Generic;

public class LobbyInfoPacket : Packet
{
	public Dictionary<string, PeerInfo> lobbyMember{ get; private set; }

	public LobbyInfoPacket ()
		:base(Packet.ID.LOBBY_INFO)
	{
		this.lobbyMember = new Dictionary<string, PeerInfo>();
	}
	
	public LobbyInfoPacket(BinaryReader reader, string peerID)
		: base(Packet.ID.LOBBY_INFO)
	{
		this.lobbyMember = new Dictionary<string, PeerInfo>();
		this.Read(reader, peerID);
	}

	public LobbyInfoPacket(BinaryReader reader)
		: base(Packet.ID.LOBBY_INFO)
	{
		this.lobbyMember = new Dictionary<string, PeerInfo>();
		this.Read(reader);
	}
	
	public LobbyInfoPacket(Dictionary<string, PeerInfo> lobbyMember)
		:base(Packet.ID.LOBBY_INFO)
	{
		this.lobbyMember = lobbyMember;
	}

	public void Read(BinaryReader reader, string senderPeerID)
	{
		int memberNum = int.Parse(reader.ReadString());
		for (int i = 0; i < memberNum; i++) {
			string peerID = reader.ReadString();
			string name = reader.ReadString();
			// A "Undefined." peer ID is replaced with the ID of the peer that sent the packet. The
			// one-argument Read passes "Undefined." itself, so in that case the ID stays
			// unchanged.
			if(peerID.Equals("Undefined.")) {
				peerID = senderPeerID;
			}
			PeerInfo peerInfo = new PeerInfo(peerID, name);
			peerInfo.slot = reader.ReadByte();
			// Dictionary.Add throws on a repeated peer ID, for example when two "Undefined."
			// entries both map to the same sender.
			this.lobbyMember.Add(peerID, peerInfo);
		}
	}

	public override void Read(BinaryReader reader)
	{
		this.Read(reader, "Undefined.");
	}

	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.lobbyMember.Count.ToString());
		foreach(string peerID in this.lobbyMember.Keys) {
			PeerInfo peer = this.lobbyMember[peerID];
			writer.Write(peer.peerID);
			writer.Write(peer.allDisplayName);
			writer.Write(peer.slot);
		}
	}
}
