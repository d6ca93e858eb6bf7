/*
 * Pairs a slot with a speed, both Int32. Write emits the slot and then the speed, 8 bytes in all,
 * and Read takes them back in that order.
 */
using System.IO;

public class SpeedChengePacket : Packet
{
	public int slot { get; private set; }
	public int speed { get; private set; }

	public SpeedChengePacket()
		:base(Packet.ID.SPEED_CHENGE)
	{
	}

	public SpeedChengePacket(BinaryReader reader)
		: base(Packet.ID.SPEED_CHENGE)
	{
		this.Read(reader);
	}

	public SpeedChengePacket(int slot, int speed)
		:base(Packet.ID.SPEED_CHENGE)
	{
		this.slot = slot;
		this.speed = speed;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		this.speed = reader.ReadInt32();
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.speed);
	}
}
