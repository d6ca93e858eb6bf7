/*
 * Pairs an Int32 slot with a 64-bit count. Write emits the slot and then the count, 12 bytes in
 * all, and Read restores them in that order.
 */
using System.IO;

public class PartResultPacket : Packet
{
	public int slot { get; private set; }
	public long count { get; private set; }
	
	public PartResultPacket ()
		:base(Packet.ID.PART_RESULT)
	{
	}
	
	public PartResultPacket(BinaryReader reader)
		: base(Packet.ID.PART_RESULT)
	{
		this.Read(reader);
	}
	
	public PartResultPacket(int slot, long count)
		:base(Packet.ID.PART_RESULT)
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
