/*
 * Carries a slot plus a full PlayersManager.BattleStatus snapshot. Read builds a fresh status from
 * the stream and Write emits the same fields, so both lists must keep the same order and types.
 */
using System.IO;

public class BattleStatusPacket : Packet
{
	public PlayersManager.BattleStatus status { get; private set; }
	public int slot { get; private set; }

	public BattleStatusPacket ()
		:base(Packet.ID.BATTLE_STATUS)
	{
	}

	public BattleStatusPacket(BinaryReader reader)
		: base(Packet.ID.BATTLE_STATUS)
	{
		this.Read(reader);
	}

	public BattleStatusPacket(int slot, PlayersManager.BattleStatus battleStatus)
		:base(Packet.ID.BATTLE_STATUS)
	{
		this.slot = slot;
		this.status = battleStatus;
	}

	public override void Read(BinaryReader reader)
	{
		this.slot = reader.ReadInt32();
		// After the Int32 slot come six float durations, one bool and the Int32 barrierHP, 33
		// bytes in all counting the slot.
		PlayersManager.BattleStatus status = new PlayersManager.BattleStatus();
		status.deadDuration = reader.ReadSingle();
		status.dashDuration = reader.ReadSingle();
		status.InvincibleDuration = reader.ReadSingle();
		status.ladderDuration = reader.ReadSingle();
		status.unrivalDuration = reader.ReadSingle();
		status.glideDuration = reader.ReadSingle();
		status.tripleJump = reader.ReadBoolean();
		status.barrierHP = reader.ReadInt32();
		// The status property is set only after every field has been read, so a stream that ends
		// early throws before the property changes.
		this.status = status;
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.slot);
		writer.Write(this.status.deadDuration);
		writer.Write(this.status.dashDuration);
		writer.Write(this.status.InvincibleDuration);
		writer.Write(this.status.ladderDuration);
		writer.Write(this.status.unrivalDuration);
		writer.Write(this.status.glideDuration);
		writer.Write(this.status.tripleJump);
		writer.Write(this.status.barrierHP);
	}
}
