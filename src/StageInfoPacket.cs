/*
 * Holds one seed value, sent and read back as a single 4-byte Int32.
 */
using System.IO;

public class StageInfoPacket : Packet
{
	public int seed { get; private set; }

	public StageInfoPacket ()
		:base(Packet.ID.STAGE_INFO)
	{
	}

	public StageInfoPacket(BinaryReader reader)
		: base(Packet.ID.STAGE_INFO)
	{
		this.Read(reader);
	}

	public StageInfoPacket(int seed)
		:base(Packet.ID.STAGE_INFO)
	{
		this.seed = seed;
	}

	public override void Read(BinaryReader reader)
	{
		this.seed = reader.ReadInt32();
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.seed);
	}
}
