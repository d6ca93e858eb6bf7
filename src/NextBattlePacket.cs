/*
 * Marker packet with no body: only the NEXT_BATTLE id matters, and Read and Write move no bytes.
 */
using System.IO;

public class NextBattlePacket : Packet
{
	public NextBattlePacket()
		:base(Packet.ID.NEXT_BATTLE)
	{
	}
	
	public override void Read(BinaryReader reader)
	{
	}
	
	public override void Write(BinaryWriter writer)
	{
	}
}
