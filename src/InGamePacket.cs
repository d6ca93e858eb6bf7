/*
 * Marker packet with no body, known only by its IN_GAME id.
 */
using System.IO;

public class InGamePacket : Packet
{
	public InGamePacket ()
		:base(Packet.ID.IN_GAME)
	{
	}
	
	public override void Read(BinaryReader reader)
	{
	}
	
	public override void Write(BinaryWriter writer)
	{
	}
}
