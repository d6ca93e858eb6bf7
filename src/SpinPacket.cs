/*
 * Carries a slot, an enable flag and a time: an Int32, a one-byte bool and then a float, 9 bytes
 * in all, read back in the same order Write uses.
 */
using System.IO;

public class SpinPacket : Packet
{
	public int slot { get; private set; }
	public bool enable { get; private set; }
	public float time { get; private set; }
	
	public SpinPacket ()
		:base(Packet.ID.SPIN)
	{
	}

	public SpinPacket(BinaryReader reader)
		: base(Packet.ID.SPIN)
	{
		this.Read(reader);
	}
	
	public SpinPacket(int slot, bool enable, float time)
		:base(Packet.ID.SPIN)
	{
		this.slot = slot;
		this.enable = enable;
		this.time = time;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		this.enable = reader.ReadBoolean();
		this.time = reader.ReadSingle();
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.enable);
		writer.Write(this.time);
	}
}
