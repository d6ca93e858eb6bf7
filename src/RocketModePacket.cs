using System.IO;

/// <summary>
/// Body is an Int32 slot then a float duration; Read and Write keep this order.
/// </summary>
public class RocketModePacket : Packet
{
	public int slot { get; private set; }
	public float duration { get; private set; }

	public RocketModePacket ()
		:base(Packet.ID.ROCKET_MODE)
	{
	}

	public RocketModePacket(BinaryReader reader)
		: base(Packet.ID.ROCKET_MODE)
	{
		this.Read(reader);
	}
	
	public RocketModePacket(int slot, float duration)
		:base(Packet.ID.ROCKET_MODE)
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
