/*
 * Carries a slot and a jump position: the Int32 slot, then x and y as floats, 12 bytes in all.
 */
using System.IO;
using UnityEngine;

public class JumpPacket : Packet
{
	public int slot { get; private set; }
	public Vector3 position { get; private set; }

	public JumpPacket()
		:base(Packet.ID.JUMP)
	{
	}

	public JumpPacket(BinaryReader reader)
		: base(Packet.ID.JUMP)
	{
		this.Read(reader);
	}

	public JumpPacket(int slot, Vector3 position)
		:base(Packet.ID.JUMP)
	{
		this.slot = slot;
		this.position = position;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		// Z is not sent, so the rebuilt position always has z equal to 0.
		this.position = new Vector3(x, y, 0.0f);
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.position.x);
		writer.Write(this.position.y);
	}
}
