/*
 * Pairs a slot with a float time. Write emits the Int32 slot and then the float, 8 bytes in all,
 * and Read takes them back in that order.
 */
using System.IO;

public class GameReadyPacket : Packet
{
	public int slot { get; private set; }
	public float time { get; private set; }

	public GameReadyPacket ()
		:base(Packet.ID.GAME_READY)
	{
	}

	public GameReadyPacket(BinaryReader reader)
		: base(Packet.ID.GAME_READY)
	{
		this.Read(reader);
	}

	public GameReadyPacket(int slot, float time)
		:base(Packet.ID.GAME_READY)
	{
		this.slot = slot;
		this.time = time;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		this.time = reader.ReadSingle();
	}

	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.time);
	}
}
