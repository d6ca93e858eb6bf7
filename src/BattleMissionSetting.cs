using System.Collections.Generic;

/// <summary>
/// One round's mission of a battle, as GetMission returns it and MissionInfoPacket carries it.
/// Every value is read through ToString, so numbers and strings both parse.
/// </summary>
public class BattleMissionSetting : RecordBase<BattleMissionSetting>
{
	public BattleMissionSetting(Dictionary<string, object> record)
	{
		id = int.Parse(record["id"].ToString());
		mission_type_id = int.Parse(record["mission_type_id"].ToString());
		threshold = int.Parse(record["threshold"].ToString());
		unit_type = (Util.MissionUnitType)int.Parse(record["unit_type"].ToString());
	}

	//プロパティ
	public int id {get; private set;}//ミッションID
	public int mission_type_id {get; private set;}//ミッションの種類（RunSceneController.MissionType）
	public int threshold {get; private set;}//達成に必要な数
	public Util.MissionUnitType unit_type {get; private set;}//単位の種類

	/// <summary>
	/// キャスト
	/// </summary>
	public static implicit operator BattleMissionSetting(Dictionary<string, object> record)
	{
		return new BattleMissionSetting(record);
	}
}
