/*
 * Abstract base for every message. Each subclass fixes its byte ID through this constructor and
 * supplies Read and Write for its body.
 */
using System.IO;

public abstract class Packet
{
	/// <summary>
	/// Members without a value continue from the one before, so MEMBER_STATUS is 11 and BARRIER is
	/// 44.
	/// </summary>
	public enum ID : byte {
		LOBBY_INFO = 10,
		MEMBER_STATUS,
		IN_GAME,
		MISSION_INFO,
		AREA_INFO,
		LOAD_READY,
		PEER_DISCONNECTED,
		GAME_READY = 20,
		GAME_RESULT = 23,
		ROUND_START,
		PART_END,
		BATTLE_STATUS = 30,
		STAGE_INFO,
		BANANA,
		BANANA_DAMAGE,
		JUMP,
		GLIDE,
		SPIN,
		POSITION,
		DEAD,
		MISSION_COUNT,
		UNRIVAL_MODE,
		ROCKET_MODE,
		SPEED_CHENGE,
		LADDER,
		BARRIER,
		PART_RESULT = 50,
		NEXT_BATTLE,
		END_BATTLE,
	}

    public readonly ID id;
	
	public abstract void Read (BinaryReader reader);
	public abstract void Write (BinaryWriter writer);

	public Packet (ID id)
	{
		this.id = id;
	}
}
