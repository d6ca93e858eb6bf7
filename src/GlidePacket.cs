/*
 * Carries a slot, an enable flag and a glide time. The layout is an Int32 slot, a one-byte bool
 * and then a float, 9 bytes in all, and Read and Write must keep this order or the later fields
 * shift.
 */
using System.IO;

public class GlidePacket : Packet
{
	public int slot { get; private set; }
	public bool enable { get; private set; }
	public float glideTime { get; private set; }

	public GlidePacket ()
		:base(Packet.ID.GLIDE)
	{
	}
	
	public GlidePacket(BinaryReader reader)
		: base(Packet.ID.GLIDE)
	{
		this.Read(reader);
	}
	
	public GlidePacket(int slot, bool enable, float glideTime)
		:base(Packet.ID.GLIDE)
	{
		this.slot = slot;
		this.enable = enable;
		this.glideTime = glideTime;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		this.enable = reader.ReadBoolean();
		this.glideTime = reader.ReadSingle();
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.enable);
		writer.Write(this.glideTime);
	}
}
