/*
 * Pairs an Int32 slot with a 64-bit count. Write emits the slot first, 12 bytes in all, and Read
 * takes them back in that order.
 */
using System.IO;

public class MissionCountPacket : Packet
{
	public int slot { get; private set; }
	public long count { get; private set; }

	public MissionCountPacket ()
		:base(Packet.ID.MISSION_COUNT)
	{
	}

	public MissionCountPacket(BinaryReader reader)
		: base(Packet.ID.MISSION_COUNT)
	{
		this.Read(reader);
	}

	public MissionCountPacket(int slot, long count)
		:base(Packet.ID.MISSION_COUNT)
	{
		this.slot = slot;
		this.count = count;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		this.count = reader.ReadInt64();
	}

	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.count);
	}
}
