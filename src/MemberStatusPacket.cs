/*
 * Serializes each member's status, keyed by peer ID, mostly as text. Write emits a count string
 * and then a fixed run of fields for each member, and Read parses them back into StatusInfo
 * objects. No tags mark where a field starts, so the order in Read and Write must match exactly.
 */
using System.IO;
using System.Collections.Generic;

public class MemberStatusPacket : Packet
{
	public Dictionary<string, StatusInfo> memberStatus { get; private set; }

	public MemberStatusPacket ()
		:base(Packet.ID.MEMBER_STATUS)
	{
		this.memberStatus = new Dictionary<string, StatusInfo>();
	}
	
	public MemberStatusPacket(BinaryReader reader, string peerID)
		: base(Packet.ID.MEMBER_STATUS)
	{
		this.memberStatus = new Dictionary<string, StatusInfo>();
		this.Read(reader, peerID);
	}
	public MemberStatusPacket(BinaryReader reader)
		: base(Packet.ID.MEMBER_STATUS)
	{
		this.memberStatus = new Dictionary<string, StatusInfo>();
		this.Read(reader);
	}

	public MemberStatusPacket(Dictionary<string, StatusInfo> memberStatus)
		:base(Packet.ID.MEMBER_STATUS)
	{
		this.memberStatus = memberStatus;
	}

	public void Read(BinaryReader reader, string senderPeerID)
	{
		// The count and the numeric fields arrive as length-prefixed strings, so each int.Parse
		// throws FormatException on text that is not a number.
		int memberNum = int.Parse(reader.ReadString());
		for (int i = 0; i < memberNum; i++) {
			string peerID = reader.ReadString();
			int cosplayID = int.Parse(reader.ReadString());
			int cosplayLV = int.Parse(reader.ReadString());
			string userID = reader.ReadString();
			// The slot is the only raw byte in each record. It sits after userID and before the
			// nine supporter strings, matching the order Write uses.
			byte slot = reader.ReadByte();

			// The nine supporter strings go into a dictionary keyed by field name, which is passed
			// to the SupporterLevel constructor.
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add("character_id", reader.ReadString());
			dic.Add("lv", reader.ReadString());
			dic.Add("price", reader.ReadString());
			dic.Add("effect1_param", reader.ReadString());
			dic.Add("effect2_param", reader.ReadString());
			dic.Add("effect3_param", reader.ReadString());
			dic.Add("effect4_param", reader.ReadString());
			dic.Add("effect5_param", reader.ReadString());
			dic.Add("effect6_param", reader.ReadString());
			SupporterLevel supporter = new SupporterLevel(dic);

			string hiPoint = reader.ReadString();
			string rankClass = reader.ReadString();
			// "Undefined." stands for the sender, so it is swapped for senderPeerID. The
			// one-argument Read passes "Undefined." itself, so there the ID is kept.
			if(peerID.Equals("Undefined.")) {
				peerID = senderPeerID;
			}
			StatusInfo status = new StatusInfo(peerID, cosplayID, cosplayLV, userID, supporter, hiPoint, rankClass);
			status.slot = slot;
			// Dictionary.Add throws if a peer ID appears twice in the stream.
			this.memberStatus.Add(peerID, status);
		}
	}
	
	public override void Read(BinaryReader reader)
	{
		this.Read(reader, "Undefined.");
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.memberStatus.Count.ToString());
		foreach(string peerID in this.memberStatus.Keys) {
			StatusInfo status = this.memberStatus[peerID];
			writer.Write(status.peerID);
			writer.Write(status.cosplayID.ToString());
			writer.Write(status.cosplayLV.ToString());
			writer.Write(status.userID);
			writer.Write(status.slot);
			writer.Write(status.supporter.character_id.ToString());
			writer.Write(status.supporter.lv.ToString());
			writer.Write(status.supporter.price.ToString());
			writer.Write(status.supporter.effect1_param.ToString());
			writer.Write(status.supporter.effect2_param.ToString());
			writer.Write(status.supporter.effect3_param.ToString());
			writer.Write(status.supporter.effect4_param.ToString());
			writer.Write(status.supporter.effect5_param.ToString());
			writer.Write(status.supporter.effect6_param.ToString());
			writer.Write(status.hiPoint);
			writer.Write(status.rankClass);
		}
	}
}
