/*
 * Holds one index value, written and read back as a single 4-byte Int32 through Write, Read or the
 * reader constructor.
 */
using System.IO;

public class LoadReadyPacket : Packet
{
	public int index { get; private set; }

	public LoadReadyPacket ()
		:base(Packet.ID.LOAD_READY)
	{
	}

	public LoadReadyPacket(BinaryReader reader)
		: base(Packet.ID.LOAD_READY)
	{
		this.Read(reader);
	}

	public LoadReadyPacket(int index)
		:base(Packet.ID.LOAD_READY)
	{
		this.index = index;
	}

	public override void Read(BinaryReader reader)
	{
		this.index = reader.ReadInt32();
	}

	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.index);
	}
}
