/*
 * Carries one area identifier. Write sends it as a single 4-byte Int32, and Read, which the reader
 * constructor also calls, takes it back in the same layout.
 */
using System.IO;

public class AreaInfoPacket : Packet
{
	public int areaID { get; private set; }

	public AreaInfoPacket ()
		:base(Packet.ID.AREA_INFO)
	{
	}

	public AreaInfoPacket(BinaryReader reader)
		: base(Packet.ID.AREA_INFO)
	{
		this.Read(reader);
	}

	public AreaInfoPacket(int areaID)
		:base(Packet.ID.AREA_INFO)
	{
		this.areaID = areaID;
	}

	public override void Read(BinaryReader reader)
	{
		this.areaID = reader.ReadInt32();
	}

	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.areaID);
	}
}
