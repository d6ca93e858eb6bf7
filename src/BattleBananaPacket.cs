/*
 * Carries a slot to use and a large flag. Write puts the Int32 slot first and then the bool as one
 * byte, 5 bytes in all, and Read restores them in that order.
 */
using System.IO;

public class BattleBananaPacket : Packet
{
	public int use_slot { get; private set; }
	public bool large { get; private set; }

	public BattleBananaPacket ()
		:base(Packet.ID.BANANA)
	{
	}

	public BattleBananaPacket(BinaryReader reader)
		: base(Packet.ID.BANANA)
	{
		this.Read(reader);
	}

	public BattleBananaPacket(int use_slot, bool large)
		:base(Packet.ID.BANANA)
	{
		this.use_slot = use_slot;
		this.large = large;
	}

	public override void Read(BinaryReader reader)
	{
		this.use_slot = reader.ReadInt32();
		this.large = reader.ReadBoolean();
	}

	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.use_slot);
		writer.Write(this.large);
	}
}
