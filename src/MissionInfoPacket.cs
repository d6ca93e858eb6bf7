/*
 * Sends a set of battle mission settings. Write emits the count as a string and then four strings
 * per mission (id, mission type id, threshold and unit type). Read rebuilds each
 * BattleMissionSetting from a dictionary of those strings.
 */
using System.IO;
using System.Collections.Generic;

public class MissionInfoPacket : Packet
{
	public Dictionary<int, BattleMissionSetting> missionSettings { get; private set; }

	public MissionInfoPacket ()
		:base(Packet.ID.MISSION_INFO)
	{
		this.missionSettings = new Dictionary<int, BattleMissionSetting>();
	}


	public MissionInfoPacket(BinaryReader reader)
		: base(Packet.ID.MISSION_INFO)
	{
		this.missionSettings = new Dictionary<int, BattleMissionSetting>();
		this.Read(reader);
	}
	
	public MissionInfoPacket(Dictionary<int, BattleMissionSetting> settings)
		:base(Packet.ID.MISSION_INFO)
	{
		this.missionSettings = settings;
	}

	public override void Read(BinaryReader reader)
	{
		int missionNum = int.Parse(reader.ReadString());
		for (int i = 0; i < missionNum; i++) {
			Dictionary<string, System.Object> dic = new Dictionary<string, System.Object>();
			dic.Add("id", reader.ReadString());
			dic.Add("mission_type_id", reader.ReadString());
			dic.Add("threshold", reader.ReadString());
			dic.Add("unit_type", reader.ReadString());
			BattleMissionSetting mission = new BattleMissionSetting(dic);
			// Received missions are keyed by their position in the stream, not by the sender's
			// keys. For example, sender keys 5 and 9 arrive as keys 0 and 1.
			this.missionSettings.Add(i, mission);
		}
	}
	
	public override void Write(BinaryWriter writer)
	{
		writer.Write(this.missionSettings.Count.ToString());
		foreach(int mission_id in this.missionSettings.Keys) {
			writer.Write(this.missionSettings[mission_id].id.ToString());
			writer.Write(this.missionSettings[mission_id].mission_type_id.ToString());
			writer.Write(this.missionSettings[mission_id].threshold.ToString());
			// unit_type is cast to int before ToString, so its numeric value is sent as text.
			writer.Write(((int)this.missionSettings[mission_id].unit_type).ToString());
		}
	}
}
