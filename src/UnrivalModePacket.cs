/*
 * Pairs a slot with a float duration. Write emits the Int32 slot and then the float, 8 bytes in
 * all, and Read restores them in that order.
 */
using System.IO;

public class UnrivalModePacket : Packet
{
	public int slot { get; private set; }
	public float duration { get; private set; }

	public UnrivalModePacket ()
		:base(Packet.ID.UNRIVAL_MODE)
	{
	}
	
	public UnrivalModePacket(BinaryReader reader)
		: base(Packet.ID.UNRIVAL_MODE)
	{
		this.Read(reader);
	}
	
	public UnrivalModePacket(int slot, float duration)
		:base(Packet.ID.UNRIVAL_MODE)
	{
		this.slot = slot;
		this.duration = duration;
	}
	
	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		this.duration = reader.ReadSingle();
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.duration);
	}
}
