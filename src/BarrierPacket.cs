/*
 * Pairs a slot with a barrier value, both Int32. Write emits the slot and then the barrier, 8
 * bytes in all, and Read must take them back in that same order.
 */
using System.IO;

public class BarrierPacket : Packet
{
	public int slot { get; private set; }
	public int barrier { get; private set; }

	public BarrierPacket ()
		:base(Packet.ID.BARRIER)
	{
	}

	public BarrierPacket(BinaryReader reader)
		: base(Packet.ID.BARRIER)
	{
		this.Read(reader);
	}

	public BarrierPacket(int slot, int barrier)
		:base(Packet.ID.BARRIER)
	{
		this.slot = slot;
		this.barrier = barrier;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		this.barrier = reader.ReadInt32();
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.barrier);
	}
}
