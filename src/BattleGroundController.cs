using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the battle course from ground groups. Every player must run the same course, so the host
/// picks a seed and sends it (StageInfoPacket), and every device draws the groups, one after the
/// other, from a random sequence of that seed. Groups are added ahead of the leading runner (the
/// CreaterTrigger) and put back in the pool once the last runner (the ExiterTrigger) has passed
/// them.
/// </summary>
public class BattleGroundController : MonoBehaviour
{
	[Serializable]
	public class Group
	{
		public GameObject prefabs;
		public int weight;
	}

	/// <summary>
	/// The candidate groups of one mission type, weighted; BattleParameter sets the weights from
	/// master data.
	/// </summary>
	[Serializable]
	public class GroupSetting
	{
		public int missionTypeID;
		public Group[] groups = new Group[0];
	}

	// スタート地点のグループ
	public GameObject firstGroup;
	// ミッションごとのグループ
	public List<GroupSetting> settings = new List<GroupSetting>();
	// アイテムボックスのグループ（どのミッションでも混ざる）
	public GroupSetting itemBoxGroupSettings = new GroupSetting();
	// コースの基本速度
	public float velocityX = 13f;
	// 先頭のランナーからこの距離の先までグループを置く
	public float createDistance = 60f;

	public Transform playerTransform { get; set; }
	public int progressCount { get; private set; }
	public int progressCountMax { get; private set; }

	/// <summary>
	/// This player's speed level as the speed gauge shows it, 0 to 9.
	/// </summary>
	public int speedLevel {
		get { return Mathf.Clamp(playerTransform.GetComponent<BattlePlayerController>().speedLevel, 0, 9); }
	}

	private System.Random random = new System.Random();
	private List<Group> candidates = new List<Group>();
	private List<GameObject> currentGroups = new List<GameObject>();

	void Awake()
	{
		// 今のミッションのグループとアイテムボックスのグループから選ぶ
		int missionID = PlayersManager.instance.nowBtlMissionSetting.mission_type_id;
		BattleParameter.instance.missionID = missionID;
		GroupSetting setting = settings.Find(s => s.missionTypeID == missionID);
		if (setting != null) candidates.AddRange(setting.groups);
		candidates.AddRange(itemBoxGroupSettings.groups);
		progressCountMax = candidates.Count;
	}

	void Update()
	{
		if (currentGroups.Count == 0) {
			return;
		}

		Vector3 front = RefCache.Get<ObjectFollower>("CreaterTrigger").transform.position;
		while (Exit(currentGroups[currentGroups.Count - 1]).x < front.x + createDistance) {
			GameObject next = RandomGroup();
			if (next == null) break;
			AppendGroup(next);
		}

		Vector3 back = RefCache.Get<ObjectFollower>("ExiterTrigger").transform.position;
		while (currentGroups.Count > 1 && Exit(currentGroups[0]).x < back.x) {
			PoolContainer.ReleaseToPrefabPools(currentGroups[0]);
			currentGroups.RemoveAt(0);
		}
	}

	/// <summary>
	/// プリロードを1ステップ進めます。Puts one instance of each candidate group in the pool, one per
	/// call, and is true once all are there.
	/// </summary>
	public bool PreLoad()
	{
		if (progressCount >= progressCountMax) {
			return true;
		}
		GameObject instance = PoolContainer.GetPool(candidates[progressCount].prefabs).AllocateInstance();
		PoolContainer.ReleaseToPrefabPools(instance);
		progressCount++;
		return false;
	}

	public void ChangeSeed(int seed)
	{
		random = new System.Random(seed);
	}

	/// <summary>
	/// The host picks the seed here and sends it; a runner has already had it through ChangeSeed.
	/// </summary>
	public void SetFirstGroup()
	{
		SessionController session = RefCache.Get<SessionController>("SessionController");
		if (session.isServer) {
			int seed = UnityEngine.Random.Range(0, int.MaxValue);
			session.SendPacket(new StageInfoPacket(seed));
			ChangeSeed(seed);
		}
		AppendGroup(firstGroup);
	}

	private GameObject RandomGroup()
	{
		int total = 0;
		foreach (Group group in candidates) total += Mathf.Max(0, group.weight);
		if (total == 0) {
			return null;
		}
		int rnd = random.Next(total);
		foreach (Group group in candidates) {
			rnd -= Mathf.Max(0, group.weight);
			if (rnd < 0) return group.prefabs;
		}
		return null;
	}

	/// <summary>
	/// A group starts at the previous group's exit; the first keeps its pooled position.
	/// </summary>
	private void AppendGroup(GameObject prefabs)
	{
		GameObject instance = PoolContainer.GetPool(prefabs).AllocateInstance();
		if (currentGroups.Count > 0) {
			instance.transform.position = Exit(currentGroups[currentGroups.Count - 1]);
		}
		currentGroups.Add(instance);
	}

	private static Vector3 Exit(GameObject group)
	{
		return group.transform.Find("GroupData/Exiter").position;
	}
}
