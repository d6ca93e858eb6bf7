/*
 * Marker packet with no body, known only by its PART_END id.
 */
using System.IO;

public class PartEndPacket : Packet
{
	public PartEndPacket()
		:base(Packet.ID.PART_END)
	{
	}
	
	public override void Read(BinaryReader reader)
	{
	}
	
	public override void Write(BinaryWriter writer)
	{
	}
}
