/*
 * Carries one slot number. Write emits it as a single 4-byte Int32, and Read, which the reader
 * constructor calls, consumes exactly those 4 bytes.
 */
using System.IO;

public class BananaDamagePacket : Packet
{
	public int slot { get; private set; }

	public BananaDamagePacket ()
		:base(Packet.ID.BANANA_DAMAGE)
	{
	}

	public BananaDamagePacket(BinaryReader reader)
		: base(Packet.ID.BANANA_DAMAGE)
	{
		this.Read(reader);
	}

	public BananaDamagePacket(int slot)
		:base(Packet.ID.BANANA_DAMAGE)
	{
		this.slot = slot;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
	}

	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
	}
}
