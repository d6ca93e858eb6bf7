/*
 * Marker packet with no body: only its END_BATTLE id matters, and Read and Write move no bytes.
 */
using System.IO;

public class BattleEndPacket : Packet
{
	public BattleEndPacket()
		:base(Packet.ID.END_BATTLE)
	{
	}
	
	public override void Read(BinaryReader reader)
	{
	}
	
	public override void Write(BinaryWriter writer)
	{
	}
}
