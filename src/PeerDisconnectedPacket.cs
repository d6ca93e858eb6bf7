/*
 * Names a departed peer by ID and name. Both travel as length-prefixed strings, peerID first. If
 * either is still null, as the parameterless constructor leaves them, BinaryWriter.Write throws
 * ArgumentNullException.
 */
using System.IO;

public class PeerDisconnectedPacket : Packet
{
	public string peerID { get; private set; }
	public string name { get; private set; }

	public PeerDisconnectedPacket ()
		:base(Packet.ID.PEER_DISCONNECTED)
	{
	}
	
	public PeerDisconnectedPacket(BinaryReader reader)
		: base(Packet.ID.PEER_DISCONNECTED)
	{
		this.Read(reader);
	}
	public PeerDisconnectedPacket(string peerID, string name)
		:base(Packet.ID.PEER_DISCONNECTED)
	{
		this.peerID = peerID;
		this.name = name;
	}
	
	public override void Read(BinaryReader reader)
	{
		this.peerID = reader.ReadString();
		this.name = reader.ReadString();
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.peerID);
		writer.Write(this.name);
	}
}
