/*
 * Builds weighted ground-group candidates from a loaded GroupSettings asset and keeps a ring of
 * maxGroups live group instances chained end to end. Awake turns the First, Main, Fire, FromFire
 * and Extra sheets into Setting objects; PreLoad, called repeatedly until it returns 1, draws each
 * setting's groups, loads their prefabs and warms the object pools. SetFirstGroup,
 * SetResurrectionGroup and the fire-mode switches then seed the ring, and each ExitedGroundPart
 * call appends a randomly drawn prefab at the previous group's exiter. Level changes swap the
 * active Setting, the base velocity and the next thresholds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundController : MonoBehaviour
{
	/// <summary>
	/// One candidate group: path is a Resources path, weight is its draw weight, and required
	/// groups are drawn before optional ones; prefabs stays null until GroupSelectionCoroutine
	/// loads it.
	/// </summary>
	public class Group
	{
		public Group(string path, int weight, bool required)
		{
			prefabs = null;

			this.path = path;
			this.weight = weight;
			this.required = required;
		}

		public GameObject prefabs { get; set; }

		public string path { get; private set; }

		public int weight { get; set; }

		public bool required { get; private set; }
	}

	/// <summary>
	/// One level's rules: the need values are the thresholds for advancing into this level,
	/// requiredCount is how many groups to keep, and groups is the candidate list, replaced by the
	/// selected subset during preload.
	/// </summary>
	public class Setting
	{
		public int needScore;
		public int needSweetsCount;
		public float needMileage;
		public float baseVelocityX;
		public int requiredCount;
		public List<Group> groups;
	}

	private Setting currentSettings;

	private delegate bool Predicate(Group group);

	public int maxGroups;

	/// <summary>
	/// XLSがを入れてあるパスを管理します。
	/// </summary>
	public string xlsDirectory = "SettingsXLS/Game";

	/// <summary>
	/// グループ設定名について、チュートリアル側のファイル名を生成する際に先頭に付けられた文字列を管理します。
	/// </summary>
	public string filePrefix = string.Empty;

	/// <summary>
	/// Ring of live instances by slot; currentIndex is the slot treated as current, appendIndex the
	/// next slot to fill, and recentlyGroupIndex the last drawn index into currentSettings.groups,
	/// or -1 when there is none.
	/// </summary>
	private GameObject[] currentGroups;
	private int currentIndex;
	private int appendIndex;
	private bool isFireMode;
	/// <summary>
	/// frontend is the preload enumerator stepped by PreLoad; backend is the stage enumerator that
	/// PreLoadCoroutine is draining.
	/// </summary>
	private IEnumerator<float> frontend;
	private IEnumerator<float> backend;
	private int recentlyGroupIndex = -1;

	/// <summary>
	/// velocityX の情報を取得します。
	/// </summary>
	/// <value>
	/// The velocity x.
	/// </value>
	public float velocityX { get; private set; }

	/// <summary>
	/// nextScore の情報を取得します。
	/// </summary>
	/// <value>
	/// The next score.
	/// </value>
	public int nextScore { get; private set; }

	/// <summary>
	/// nextSweetsCount の情報を取得します。
	/// </summary>
	/// <value>
	/// The next count of the sweets.
	/// </value>
	public int nextSweetsCount { get; private set; }

	/// <summary>
	/// nextMileage の情報を取得します。
	/// </summary>
	/// <value>
	/// The next mileage.
	/// </value>
	public float nextMileage { get; private set; }

	/// <summary>
	///  levelの情報を取得します。
	/// </summary>
	/// <value>
	/// The level.
	/// </value>
	public int level { get; private set; }

	/// <summary>
	///  進捗数を管理します。
	/// </summary>
	public int progressCount { get; set; }

	/// <summary>
	///  進捗数の最大値を管理します。
	/// </summary>
	public int progressCountMax { get; set; }

	/// <summary>
	/// プレイヤーのTransformコンポーネントを管理します。
	/// </summary>
	public Transform playerTransform { get; set; }

	/// <summary>
	/// 最初に配置するグループの配置設定を管理します。
	/// </summary>
	public Setting firstGroupSettings { get; set; }

	/// <summary>
	/// メイン用グループの配置設定を格納したリストを管理します。
	/// </summary>
	public Setting[] mainGroupSettings { get; set; }

	/// <summary>
	/// 熱射状態用グループの配置設定を格納したリストを管理します。
	/// </summary>
	public Setting[] fireGroupSettings { get; set; }

	/// <summary>
	///  熱射状態から戻す際に使用する1度きりのグループの配置設定を管理します。
	/// </summary>
	public Setting fromFireGroupSettings { get; set; }

	/// <summary>
	/// 最後に使用するグループの配置設定を管理します。
	/// </summary>
	public Setting extraGroupSettings { get; set; }

	private void Awake()
	{
		// With the defaults this loads SettingsXLS/Game/GroupSettings; a filePrefix of Tutorial
		// gives SettingsXLS/Game/TutorialGroupSettings, and the Create methods also check that
		// prefix to add tutorial groups.
		string settingsPath = string.Format("{0}/{1}GroupSettings", xlsDirectory, filePrefix);
		GroupSettings settings = Resources.Load<GroupSettings>(settingsPath);

		// 最初に配置されるグループの配置設定を生成します。
		firstGroupSettings = CreateFirstGroupSettings(settings);

		// メイン用グループの配置設定を生成します。
		mainGroupSettings = CreateMainGroupSettings(settings);

		// 熱射状態用グループの配置設定を生成します。
		fireGroupSettings = CreateFireGroupSettings(settings);

		// 熱射状態から戻す際に使用する、1度きりのグループの配置設定を生成します。
		fromFireGroupSettings = CreateFromFireGroupSettings(settings);

		// 最後に使用するグループの配置設定を生成します。
		extraGroupSettings = CreateExtraGroupSettings(settings);
	}

	private void Start()
	{
		// Slots start empty; AddNewGroup places a group at once only while every slot is null.
		currentGroups = new GameObject[maxGroups];
	}

	private void OnDisable()
	{
		playerTransform = null;

		currentSettings = null;
		currentGroups = null;

		firstGroupSettings = null;
		mainGroupSettings = null;
		fireGroupSettings = null;
		fromFireGroupSettings = null;
		extraGroupSettings = null;
	}

	/// <summary>
	/// プリロードを1ステップ進めます。
	/// </summary>
	/// <returns>Progress.</returns>
	public float PreLoad()
	{
		// Each call advances the preload by one step and returns its progress; once it ends the
		// enumerator is dropped, so a later call starts the whole preload again.
		frontend = frontend ?? PreLoadCoroutine();

		while (frontend.MoveNext())
		{
			return frontend.Current;
		}

		frontend.Dispose();
		frontend = null;

		return 1;
	}

	public void ExitedGroundPart()
	{
		AddNewGroup(RandomGroup());
	}

	public bool IsLevelUp(long score, int sweetsCount, float mileage)
	{
		// At the last main level there is no higher setting, so level-up is refused; otherwise
		// score and sweets together, or mileage alone, are enough.
		if (level >= mainGroupSettings.Length - 1)
		{
			return false;
		}

		return (score >= nextScore && sweetsCount >= nextSweetsCount) ||
			mileage >= nextMileage;
	}

	public void LevelUp()
	{
		ChangeLevel(level + 1);
	}

	public float GetBaseVelocityX()
	{
		return mainGroupSettings[level].baseVelocityX;
	}

	public void StartFireMode()
	{
		// Stopping by name works because AddNewGroup starts AddNewGroupImpl by name; it cancels a
		// pending delayed append before the ring is emptied.
		StopCoroutine("AddNewGroupImpl");

		isFireMode = true;

		// The current group's position is kept so the rebuilt first group keeps its y and z while
		// x is set 9 units behind the player.
		Vector3 position = currentGroups[currentIndex].transform.position;

		for (int i = maxGroups - 1; i >= 0; i--)
		{
			RemoveGroup(i);
		}

		currentIndex = 0;
		appendIndex = 0;

		// With isFireMode already true, ChangeLevel picks the fire setting for the same level.
		ChangeLevel(level);

		// This first AddNewGroup finds every slot empty and fills slot 0 at once, so it can be
		// moved right after; the second goes through AddNewGroupImpl and attaches to slot 0's
		// exiter after the delay.
		AddNewGroup(RandomGroup());

		position.x = playerTransform.position.x - 9f;
		currentGroups[currentIndex].transform.position = position;

		AddNewGroup(RandomGroup());
	}

	public void EndFireMode()
	{
		StopCoroutine("AddNewGroupImpl");

		isFireMode = false;

		Vector3 position = currentGroups[currentIndex].transform.position;

		for (int i = maxGroups - 1; i >= 0; i--)
		{
			RemoveGroup(i);
		}

		currentIndex = 0;
		appendIndex = 0;
		recentlyGroupIndex = -1;

		// One group is drawn from the FromFire setting before ChangeLevel restores the main
		// setting for the groups that follow.
		currentSettings = fromFireGroupSettings;

		AddNewGroup(RandomGroup());

		position.x = playerTransform.position.x - 9f;
		currentGroups[currentIndex].transform.position = position;

		ChangeLevel(level);

		AddNewGroup(RandomGroup());
	}

	/// <summary>
	/// Expects an empty ring and leaves the first group where the pool placed it; that group comes
	/// from the First setting, and level 0 supplies the ones after it.
	/// </summary>
	public void SetFirstGroup()
	{
		recentlyGroupIndex = -1;

		currentSettings = firstGroupSettings;

		AddNewGroup(RandomGroup());

		ChangeLevel(0);

		AddNewGroup(RandomGroup());
	}

	public void ClearGroups()
	{
		StopCoroutine("AddNewGroupImpl");

		for (int i = maxGroups - 1; i >= 0; i--)
		{
			// Empty slots are skipped.
			RemoveGroup(i);
		}

		// Resetting both indexes makes the next AddNewGroup fill slot 0 directly.
		currentIndex = 0;
		appendIndex = 0;
	}

	public void RefreshReference()
	{
		PlayerController playerController = RefCache.Get<PlayerController>("PlayerController");
		playerTransform = playerController.transform;
	}

	/// <summary>
	/// 最後に配置するグループの配置設定を追加します。
	/// </summary>
	public void ExtraLoad()
	{
		// Index 5 of the main settings is overwritten, so level 5 then uses the Extra setting;
		// mainGroupSettings needs at least six entries here.
		mainGroupSettings[5] = extraGroupSettings;
	}

	/// <summary>
	/// 熱射状態から戻す際に使用するグループを配置します。
	/// </summary>
	public void SetResurrectionGroup()
	{
		recentlyGroupIndex = -1;

		currentSettings = fromFireGroupSettings;

		AddNewGroup(RandomGroup());

		Vector3 position = currentGroups[currentIndex].transform.position;
		position.x = playerTransform.position.x - 9f;
		currentGroups[currentIndex].transform.position = position;

		ChangeLevel(level);

		AddNewGroup(RandomGroup());
	}

	/// <summary>
	/// 指定したメイン用グループの配置設定について、グループ名に指定した重みを適用します。
	/// </summary>
	/// <param name="lv">レベル.</param>
	/// <param name="groupIndex">グループIndex.</param>
	/// <param name="weight">重み付け.</param>
	public void SetGroupWeight(int lv, int groupIndex, int weight)
	{
		// lv is 1-based, so level 1 maps to index 0; any lv of 100 or more targets the extra
		// setting instead.
		Setting settings = lv >= 100 ? extraGroupSettings : mainGroupSettings[lv - 1];
		SetGroupWeightImpl(settings, groupIndex, weight);
	}

	/// <summary>
	/// 指定した熱射状態用のグループの配置設定について、グループ名に指定した重みを適用します。
	/// </summary>
	/// <param name="lv">レベル.</param>
	/// <param name="groupIndex">グループIndex.</param>
	/// <param name="weight">重み付け.</param>
	public void SetFireGroupWeight(int lv, int groupIndex, int weight)
	{
		Setting settings = fireGroupSettings[lv - 1];
		SetGroupWeightImpl(settings, groupIndex, weight);
	}

	/// <summary>
	/// 指定した配置設定の指定したグループに、指定した重みを適用します。
	/// </summary>
	/// <param name="settings">配置設定.</param>
	/// <param name="groupIndex">グループIndex.</param>
	/// <param name="weight">重み付け.</param>
	private void SetGroupWeightImpl(Setting settings, int groupIndex, int weight)
	{
		// The master-data row with this index supplies the prefab name; an index with no row
		// changes nothing.
		RunGroupIndex info = (RunGroupIndex)GameData.masterData.GetList("run_group_index")
			.Find(d => ((RunGroupIndex)d).index == groupIndex);

		if (info == null)
		{
			return;
		}

		string path = string.Format("Prefabs/Groups/Game/{0}", info.name);
		Group target = settings.groups.Find(g => g.path == path);

		// An existing group just takes the new weight, zero included; a missing one is added as
		// optional only when the weight is positive.
		if (target != null)
		{
			target.weight = weight;
		}
		else if (weight > 0)
		{
			settings.groups.Add(
					new Group(
						path: path,
						weight: weight,
						required: false));
		}
	}

	/// <summary>
	/// XLSデータを元に最初のグループの配置設定を生成して返します。
	/// </summary>
	/// <returns>生成した配置設定を返します。</returns>
	/// <param name="xls">XLS.</param>
	private Setting CreateFirstGroupSettings(GroupSettings xls)
	{
		// Only the first row of the First sheet is used; its candidate list is filled in code, not
		// from the sheet.
		List<GroupSettings.Param> settings = xls.sheets.Find(s => s.name.Equals("First")).list;

		Setting target = CreateSettings(settings[0]);

		if (filePrefix.Equals("Tutorial"))
		{
			target.groups.Add(
				new Group(
					path: "Prefabs/Groups/Tutorial/TutorialGroup",
					weight: 10,
					required: false));
		}
		else
		{
			target.groups.Add(
				new Group(
					path: "Prefabs/Groups/Game/Group00005",
					weight: 10,
					required: false));
			target.groups.Add(
				new Group(
					path: "Prefabs/Groups/Game/Group00006",
					weight: 10,
					required: false));
			target.groups.Add(
				new Group(
					path: "Prefabs/Groups/Game/Group00007",
					weight: 10,
					required: false));
			target.groups.Add(
				new Group(
					path: "Prefabs/Groups/Game/Group00008",
					weight: 10,
					required: false));
			target.groups.Add(
				new Group(
					path: "Prefabs/Groups/Game/Group00010",
					weight: 10,
					required: false));
		}

		return target;
	}

	/// <summary>
	/// XLSデータを元にメイン用グループの配置設定を生成して返します。
	/// </summary>
	/// <returns>生成したメイン用グループの配置設定を格納したリストを返します。</returns>
	/// <param name="xls">XLS.</param>
	private Setting[] CreateMainGroupSettings(GroupSettings xls)
	{
		List<GroupSettings.Param> settings = xls.sheets.Find(s => s.name.Equals("Main")).list;

		// One Setting per Main row, so the row count fixes the number of levels seen by IsLevelUp
		// and ChangeLevel.
		Setting[] target = new Setting[settings.Count];

		if (filePrefix.Equals("Tutorial"))
		{
			for (int i = 0; i < settings.Count; i++)
			{
				target[i] = CreateSettings(settings[i]);

				target[i].groups.Add(
				new Group(
					path: "Prefabs/Groups/Tutorial/TutorialGroup",
					weight: 10,
					required: false));
			}
		}
		else
		{
			for (int i = 0; i < settings.Count; i++)
			{
				target[i] = CreateSettings(settings[i]);
			}
		}

		return target;
	}

	/// <summary>
	/// XLSデータを元に熱射状態用グループの配置設定を生成して返します。
	/// </summary>
	/// <returns>生成した熱射状態用グループの配置設定を格納したリストを返します。</returns>
	/// <param name="xls">XLS.</param>
	private Setting[] CreateFireGroupSettings(GroupSettings xls)
	{
		List<GroupSettings.Param> settings = xls.sheets.Find(s => s.name.Equals("Fire")).list;

		Setting[] target = new Setting[settings.Count];

		if (filePrefix.Equals("Tutorial"))
		{
			for (int i = 0; i < settings.Count; i++)
			{
				target[i] = CreateSettings(settings[i]);

				target[i].groups.Add(
				new Group(
					path: "Prefabs/Groups/Tutorial/TutorialFeverGroup",
					weight: 10,
					required: false));
			}
		}
		else
		{
			for (int i = 0; i < settings.Count; i++)
			{
				target[i] = CreateSettings(settings[i]);
			}
		}
		return target;
	}

	/// <summary>
	/// XLSデータを元に熱射状態から戻す際に使用する、1度きりのグループの配置設定を生成して返します。
	/// </summary>
	/// <returns>生成した配置設定を返します。</returns>
	/// <param name="xls">XLS.</param>
	private Setting CreateFromFireGroupSettings(GroupSettings xls)
	{
		List<GroupSettings.Param> settings = xls.sheets.Find(s => s.name.Equals("FromFire")).list;

		Setting target = CreateSettings(settings[0]);

		target.groups.Add(
			new Group(
				path: "Prefabs/Groups/Game/Group00009",
				weight: 10,
				required: false));

		return target;
	}

	/// <summary>
	/// XLSデータを元にグループの配置設定を生成して返します。
	/// </summary>
	/// <returns>生成した配置設定を返します。</returns>
	/// <param name="xls">XLS.</param>
	private Setting CreateExtraGroupSettings(GroupSettings xls)
	{
		List<GroupSettings.Param> settings = xls.sheets.Find(s => s.name.Equals("Main")).list;

		// The extra setting copies row 5 of the Main sheet and then takes requiredCount from the
		// first Extra row; outside the tutorial its candidate list starts empty.
		Setting target = CreateSettings(settings[5]);

		List<GroupSettings.Param> requiredCountSettings = xls.sheets.Find(s => s.name.Equals("Extra")).list;

		target.requiredCount = requiredCountSettings[0].requiredCount;

		if (filePrefix.Equals("Tutorial"))
		{
			target.groups.Add(
				new Group(
					path: "Prefabs/Groups/Game/Group00009",
					weight: 10,
					required: false));
		}
		return target;
	}

	/// <summary>
	/// XLS データから 一つ分の配置設定を生成して返します。
	/// </summary>
	/// <returns>生成した配置設定を返します。</returns>
	/// <param name="settings">XLSデータ.</param>
	private Setting CreateSettings(GroupSettings.Param settings)
	{
		Setting target = new Setting();
		target.needScore = settings.needScore;
		target.needSweetsCount = settings.needSweetsCount;
		target.needMileage = settings.needMileage;
		target.baseVelocityX = settings.baseVelocityX;
		target.requiredCount = settings.requiredCount;
		// groups always starts empty; the Create methods and SetGroupWeightImpl add the
		// candidates.
		target.groups = new List<Group>();
		return target;
	}

	/// <summary>
	/// リストの重みを指定した条件で作成して返します。
	/// </summary>
	/// <returns>作成したリストを返します。</returns>
	/// <param name="groups">グループ.</param>
	/// <param name="predicate">条件.</param>
	private List<int> SelectWeight(List<Group> groups, Predicate predicate)
	{
		List<int> target = new List<int>();

		foreach (Group group in groups)
		{
			// A zero is kept instead of dropping the group so weight indexes stay aligned with
			// group indexes.
			target.Add(predicate(group) ? group.weight : 0);
		}

		return target;
	}

	/// <summary>
	/// リストの重みを作成して返します。
	/// </summary>
	/// <returns>作成したリストを返します。</returns>
	/// <param name="groups">グループ.</param>
	private List<int> SelectWeight(List<Group> groups)
	{
		return SelectWeight(groups, g => true);
	}

	/// <summary>
	/// 使用するグループの必要個数を満たすまで抽選します。
	/// </summary>
	/// <returns>Progress.</returns>
	/// <param name="settings">配置設定.</param>
	private IEnumerator<float> GroupSelectionCoroutine(Setting settings)
	{
		// Draws up to requiredCount groups without replacement, required ones first, loading each
		// chosen prefab and yielding the fraction chosen so far.
		int requiredCount = settings.requiredCount;
		List<Group> groups = settings.groups;
		List<int> weights = SelectWeight(groups, g => g.required);
		List<Group> selections = new List<Group>();

		for (int i = 0; i < requiredCount; i++)
		{
			int index = Util.RandomSelectIndex(weights);

			// A negative index ends the draw, as when no required group has weight left.
			if (index < 0) { break; }

			// Zeroing the weight keeps a group from being drawn twice.
			weights[index] = 0;

			Group group = groups[index];
			group.prefabs = Resources.Load<GameObject>(group.path);
			selections.Add(group);

			yield return (float)selections.Count / requiredCount;
		}

		yield return (float)selections.Count / requiredCount;

		weights = SelectWeight(groups, g => !g.required);

		// Starting from the count already chosen fills only the remaining places with optional
		// groups; with requiredCount 5 and 2 required groups drawn, 3 optional ones are drawn.
		for (int i = selections.Count; i < requiredCount; i++)
		{
			int index = Util.RandomSelectIndex(weights);

			if (index < 0) { break; }

			weights[index] = 0;

			Group group = groups[index];
			group.prefabs = Resources.Load<GameObject>(group.path);
			selections.Add(group);

			yield return (float)selections.Count / requiredCount;
		}

		yield return (float)selections.Count / requiredCount;

		// The candidate list is replaced by the selection, so RandomGroup later draws from these
		// loaded groups.
		settings.groups = selections;
	}

	/// <summary>
	/// 使用するグループをプールに予約するコルーチンです。
	/// </summary>
	/// <returns>Progress.</returns>
	/// <param name="groups">グループ.</param>
	private IEnumerator<float> GroupReserveCoroutine(List<Group> groups)
	{
		// Allocates groups four at a time at separate heights and releases each batch to the pools
		// on the next pass, so each group in the list goes through one allocate and release.
		int parallelCount = 4;
		GameObject[] instances = new GameObject[parallelCount];
		Queue<Group> queue = new Queue<Group>(groups);

		int reservedCount = 0;
		int groupsCount = groups.Count;

		do
		{
			for (int i = 0; i < parallelCount; i++)
			{
				if (instances[i] != null)
				{
					instances[i].transform.position = Vector3.zero;
					PoolContainer.ReleaseToPrefabPools(instances[i]);
					// reservedCount grows only on release, so with 6 groups the passes are
					// allocate 4, then release 4 and allocate 2, then release 2, ending at 6.
					reservedCount++;
				}

				if (queue.Count > 0)
				{
					Group group = queue.Dequeue();
					instances[i] = PoolContainer.GetPool(group.prefabs).AllocateInstance();

					Vector3 position = Vector3.zero;
					position.y = i * 32;

					instances[i].transform.position = position;
				}
				else
				{
					instances[i] = null;
				}

				yield return (float)reservedCount / groupsCount;
			}
		}
		while (reservedCount < groupsCount);

		yield return 1;
	}

	/// <summary>
	/// インスタンスを事前に用意しておくプリロードをコルーチンで実装します。
	/// </summary>
	/// <returns>インスタンスを返します。</returns>
	private IEnumerator<float> PreLoadCoroutine()
	{
		// Progress counts finished stages, 15 selection stages (first, six main, six fire,
		// from-fire, extra) followed by matching reserve stages, each scaled by 1/31 with the
		// running stage's own fraction added.
		int progress = 0;

		backend = GroupSelectionCoroutine(firstGroupSettings);
		while (backend.MoveNext())
		{
			yield return (progress + backend.Current) / 31f;
		}
		backend.Dispose();
		progress++;
		yield return progress / 31f;

		// Levels are fixed at 0 to 5, so mainGroupSettings and fireGroupSettings need at least six
		// entries.
		for (int lv = 0; lv < 6; lv++)
		{
			backend = GroupSelectionCoroutine(mainGroupSettings[lv]);
			while (backend.MoveNext())
			{
				yield return (progress + backend.Current) / 31f;
			}
			backend.Dispose();
			progress++;
			yield return progress / 31f;
		}

		for (int lv = 0; lv < 6; lv++)
		{
			backend = GroupSelectionCoroutine(fireGroupSettings[lv]);
			while (backend.MoveNext())
			{
				yield return (progress + backend.Current) / 31f;
			}
			backend.Dispose();
			progress++;
			yield return progress / 31f;
		}

		backend = GroupSelectionCoroutine(fromFireGroupSettings);
		while (backend.MoveNext())
		{
			yield return (progress + backend.Current) / 31f;
		}
		backend.Dispose();
		progress++;
		yield return progress / 31f;

		backend = GroupSelectionCoroutine(extraGroupSettings);
		while (backend.MoveNext())
		{
			yield return (progress + backend.Current) / 31f;
		}
		backend.Dispose();
		progress++;
		yield return progress / 31f;

		backend = GroupReserveCoroutine(firstGroupSettings.groups);
		while (backend.MoveNext())
		{
			yield return (progress + backend.Current) / 31f;
		}
		backend.Dispose();
		progress++;
		yield return progress / 31f;

		for (int lv = 0; lv < 6; lv++)
		{
			backend = GroupReserveCoroutine(mainGroupSettings[lv].groups);
			while (backend.MoveNext())
			{
				yield return (progress + backend.Current) / 31f;
			}
			backend.Dispose();
			progress++;
			yield return progress / 31f;
		}

		for (int lv = 0; lv < 6; lv++)
		{
			backend = GroupReserveCoroutine(fireGroupSettings[lv].groups);
			while (backend.MoveNext())
			{
				yield return (progress + backend.Current) / 31f;
			}
			backend.Dispose();
			progress++;
			yield return progress / 31f;
		}

		backend = GroupReserveCoroutine(fromFireGroupSettings.groups);
		while (backend.MoveNext())
		{
			yield return (progress + backend.Current) / 31f;
		}
		backend.Dispose();
		progress++;
		yield return progress / 31f;

		backend = GroupReserveCoroutine(extraGroupSettings.groups);
		while (backend.MoveNext())
		{
			yield return (progress + backend.Current) / 31f;
		}
		backend.Dispose();
		backend = null;
		// The last value stays below 1, so PreLoad returns 1 only on the call after the enumerator
		// ends.
		yield return 0.9999f;
	}

	private void ChangeLevel(int level)
	{
		this.level = level;

		// The recent index points into the previous setting's list, so it is reset whenever the
		// setting changes.
		recentlyGroupIndex = -1;

		currentSettings = !isFireMode ? mainGroupSettings[level] : fireGroupSettings[level];
		velocityX = currentSettings.baseVelocityX;

		// Thresholds come from the next level's row; at the last level they are set to maximum
		// values so they stay out of reach.
		if (level + 1 < mainGroupSettings.Length)
		{
			nextScore = mainGroupSettings[level + 1].needScore;
			nextSweetsCount = mainGroupSettings[level + 1].needSweetsCount;
			nextMileage = mainGroupSettings[level + 1].needMileage;
		}
		else
		{
			nextScore = int.MaxValue;
			nextSweetsCount = int.MaxValue;
			nextMileage = float.MaxValue;
		}
	}

	private GameObject RandomGroup()
	{
		List<int> weighting = SelectWeight(currentSettings.groups);

		// With more than one candidate the previous pick gets zero weight so the same group cannot
		// come twice in a row; weights 10, 10, 10 after picking index 1 become 10, 0, 10.
		bool singleCandidate = weighting.Count > 1;
		if (singleCandidate && recentlyGroupIndex >= 0)
		{
			weighting[recentlyGroupIndex] = 0;
		}

		int rnd = Util.RandomSelectIndex(weighting);
		if (rnd < 0)
		{
			// With no weight left on any candidate the result is null.
			return null;
		}

		if (singleCandidate)
		{
			recentlyGroupIndex = rnd;
		}

		return currentSettings.groups[rnd].prefabs;
	}

	private void AddNewGroup(GameObject nextGroup)
	{
		// With an empty ring the group is placed at once, which the fire and resurrection code
		// rely on to reposition it; otherwise the slot is recycled through a delayed coroutine.
		if (Array.TrueForAll(currentGroups, g => g == null))
		{
			AppendGroup(nextGroup, appendIndex);
			currentIndex = appendIndex;
			// Increment then wrap: with maxGroups 3, appendIndex 2 becomes 0.
			appendIndex = ++appendIndex % maxGroups;
		}
		else
		{
			StartCoroutine("AddNewGroupImpl", nextGroup);
		}
	}

	private IEnumerator AddNewGroupImpl(GameObject nextGroup)
	{
		int index = appendIndex;
		// The target slot is cleared first, and currentIndex moves to the slot after the one being
		// refilled.
		RemoveGroup(index);

		currentIndex = (index + 1) % maxGroups;

		// The eighth-second wait separates removing the old group from placing the new one; a
		// StopCoroutine by name during the wait cancels the append.
		yield return new WaitForSeconds(1f / 8);

		AppendGroup(nextGroup, index);

		appendIndex = ++appendIndex % maxGroups;

		yield break;
	}

	private int GetPreviousGroupIndex(int index)
	{
		// Steps back around the ring, so slot 0's predecessor is maxGroups - 1.
		return index != 0 ? index - 1 : maxGroups - 1;
	}

	private void AppendGroup(GameObject nextGroup, int index)
	{
		GameObject instance = PoolContainer.GetPool(nextGroup).AllocateInstance();

		int previousIndex = GetPreviousGroupIndex(index);
		// A new group starts at the previous group's exiter, which chains groups end to end; with
		// no previous group it keeps the position the pool gave it.
		if (currentGroups[previousIndex] != null)
		{
			GroundPartController controller = currentGroups[previousIndex].GetComponent<GroundPartController>();
			instance.transform.position = controller.exiter.transform.position;
		}

		currentGroups[index] = instance;
	}

	private void RemoveGroup(int index)
	{
		if (currentGroups[index] == null)
		{
			return;
		}

		// The instance is only deactivated and its slot cleared.
		currentGroups[index].SetActive(false);
		currentGroups[index] = null;
	}
}
