using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills the event mission clear screen's scroll grid in Awake from
/// GameData.userData.eventMissionData. Bingo and completion rows come first, then cleared missions
/// grouped under category headers, then an optional extra mission block. The two row builders
/// return how many mission rows they made, and that total sets the height of the grid's BoxCollider
/// after the grid is repositioned. Category headers, the extra label and the extra renderers are
/// not counted. Each builder sets the Badge and BadgeExtra objects, so the last builder that
/// reaches that point decides which badge shows. The trigger field lets only the first button press
/// act. The skip-voice flag and the delayed asset sweep work as on the daily clear screen.
/// </summary>
public class EventMissionClearController : MonoBehaviour
{
	/// <summary>
	/// This key is shared with EventMissionScoreController, which reads it to decide whether to
	/// hide the result banner and request it again. OnClickButton2 stores false here before pushing
	/// that dialog.
	/// </summary>
	private const string UsingAdKey = "EventMissionScoreController.usingGoogleAdMob.ToString";
	public UnityEngine.GameObject missionCategoryPrefab;
	public UnityEngine.GameObject missionListPrefab;
	public UnityEngine.GameObject missionList2Prefab;
	public UnityEngine.GameObject missionListExtraPrefab;
	public UnityEngine.GameObject missionListExtraSteppedPrefab;
	public UnityEngine.GameObject missionListExtraLabel;

	/// <summary>
	/// Set by the first press of either button and never cleared in this class, so every later
	/// press of either button is ignored.
	/// </summary>
	private bool trigger;
	private UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;
	private UnityEngine.Quaternion defaultRotation = UnityEngine.Quaternion.identity;
	/// <summary>
	/// This is the local transform given to every instantiated row, at 0.8 scale in x and y.
	/// </summary>
	private UnityEngine.Vector3 defaultScale = new UnityEngine.Vector3(0.8f, 0.8f, 1f);

	/// <summary>
	/// Read from RefCache on each access, so it reflects whatever is cached when button 2 is
	/// pressed.
	/// </summary>
	private bool isEventMissionScore
	{
		get
		{
			return RefCache.Get<object>("runEventMissionIsScore").ToBool();
		}
	}

	private bool isSkipVoice
	{
		get
		{
			return this.GetSkipVoice();
		}
		set
		{
			this.SetSkipVoice(value);
		}
	}

	private void Awake()
	{
		// Call order matters here. Each builder overwrites the badge state left by the earlier
		// ones, and InitializeSlideList runs last so Reposition and the collider see every row and
		// any changed cellHeight.
		this.InitializeHideBG();
		this.InitializeBadge();
		// Only mission rows are summed here; headers and extra renderers are not.
		int listCount = this.InitializeEventMissionBingo();
		listCount += this.InitializeEventMissionClear();
		this.InitializeExtraMission();
		this.InitializeSlideList(listCount);
		if (!this.isSkipVoice)
		{
			if (Time.frameCount % 2 == 0)
			{
				AudioUtil.PlaySingleVoice("say_mission_complete_a");
			}
			else
			{
				AudioUtil.PlaySingleVoice("say_mission_complete_b");
			}
			this.isSkipVoice = true;
		}
		base.StartCoroutine("ResourcesUnloadUnusedAssets");
	}

	private bool GetSkipVoice()
	{
		return RefCache.Contains("EventMissionClearController.skipVoice") && RefCache.Get<string>("EventMissionClearController.skipVoice").ToBool();
	}

	private void SetSkipVoice(bool value)
	{
		RefCache.Set("EventMissionClearController.skipVoice", value.ToString());
	}

	public void OnClickButton1()
	{
		if (this.trigger)
		{
			return;
		}
		this.trigger = true;
		RunDialogController.ShowDialog(base.gameObject);
	}

	/// <summary>
	/// When the event is not a score event, the press only sets trigger, which also blocks button 1
	/// from then on.
	/// </summary>
	public void OnClickButton2()
	{
		if (this.trigger)
		{
			return;
		}
		this.trigger = true;
		if (this.isEventMissionScore)
		{
			RefCache.Set(UsingAdKey, false.ToString());
			RunDialogController.Push("RunDialog/EventMissionScore");
			RunDialogController.ShowDialog(base.gameObject);
		}
	}

	private void InitializeHideBG()
	{
		RefCache.Get<GameObject>("runResultIntersBG").SetActive(false);
	}

	private void InitializeBadge()
	{
		// Both badges start hidden, so they stay hidden when every data source is null.
		base.transform.Find("Badge").gameObject.SetActive(false);
		base.transform.Find("BadgeExtra").gameObject.SetActive(false);
	}

	private int InitializeEventMissionBingo()
	{
		Dictionary<string, object> missionBingo = GameData.userData.eventMissionData.missionBingo;
		if (missionBingo == null)
		{
			return 0;
		}
		Dictionary<string, object> missionCategory = GameData.userData.eventMissionData.missionCategory;
		Transform parent = base.transform.Find("ScrollView/Grid");
		// Bingo rows are named from MissionList_101001 upward. The comp row always gets
		// MissionList_100001 and the extra label MissionList_100000.
		int listNumber = 101000;
		int count = 0;
		foreach (KeyValuePair<string, object> item in missionBingo)
		{
			// A key that is neither a known category nor "comp" is skipped and produces no row.
			if (!missionCategory.ContainsKey(item.Key) && !item.Key.Equals("comp"))
			{
				continue;
			}
			EventMissionDataCategory.BaseCategory dataCategory = null;
			EventMissionDataList.BaseData data = null;
			bool isBingo = false;
			bool isComp = false;
			string listName = string.Empty;
			if (missionCategory.ContainsKey(item.Key))
			{
				dataCategory = new EventMissionDataCategory.Bingo((Dictionary<string, object>)missionCategory[item.Key]);
				data = new EventMissionDataList.Bingo((Dictionary<string, object>)item.Value);
				isBingo = true;
				listName = string.Format("MissionList_{0}", ++listNumber);
			}
			else
			{
				dataCategory = new EventMissionDataCategory.Comp();
				data = new EventMissionDataList.Comp((Dictionary<string, object>)item.Value);
				isComp = true;
				listName = "MissionList_100001";
				// While the comp row is being built, a value of 1 is stored in additionalStore
				// under MissionExtraOpen whenever the extra mission is open.
				if (GameData.userData.eventMissionData.isExtraOpen)
				{
					GameData.userData.additionalStore[Api.Key.MissionExtraOpen] = 1;
				}
				// The extra label is created before the comp row, and only when extraCategory is
				// positive.
				if (GameData.userData.eventMissionData.extraCategory > 0)
				{
					EventMissionExtraLabel eventMissionExtraLabel = this.CreateRenderer<EventMissionExtraLabel>(this.missionListExtraLabel, "MissionList_100000", parent);
					Util.ChangeLayersRecursively(eventMissionExtraLabel.transform, "NGUIPanel");
					eventMissionExtraLabel.Draw(GameData.userData.eventMissionData.extraCategory);
				}
			}
			EventMissionList eventMissionList = this.CreateRenderer<EventMissionList>(this.missionListPrefab, listName, parent);
			Util.ChangeLayersRecursively(eventMissionList.transform, "NGUIPanel");
			eventMissionList.isGetIcon = true;
			eventMissionList.isViewCategoryChara = true;
			eventMissionList.isBingo = isBingo;
			eventMissionList.isComp = isComp;
			eventMissionList.Draw(data, dataCategory);
			count++;
		}
		// This runs even when the loop made no rows, so a non-null empty bingo dictionary still
		// shows Badge.
		base.transform.Find("Badge").gameObject.SetActive(true);
		base.transform.Find("BadgeExtra").gameObject.SetActive(false);
		return count;
	}

	private int InitializeEventMissionClear()
	{
		Dictionary<string, object> missionCleared = GameData.userData.eventMissionData.missionCleared;
		if (missionCleared == null)
		{
			return 0;
		}
		Dictionary<string, object> missionCategory = GameData.userData.eventMissionData.missionCategory;
		Transform parent = base.transform.Find("ScrollView/Grid");
		// Headers and their rows share one counter. For example, header 110001 is followed by its
		// rows 110002 and 110003, and the next header is 110004.
		int listNumber = 110000;
		int count = 0;
		foreach (KeyValuePair<string, object> categoryItem in missionCleared)
		{
			// A category missing from missionCategory is dropped together with all its missions.
			if (missionCategory.ContainsKey(categoryItem.Key))
			{
				EventMissionDataCategory.Status data = new EventMissionDataCategory.Status((Dictionary<string, object>)missionCategory[categoryItem.Key]);
				EventMissionCategoryList eventMissionCategoryList = this.CreateRenderer<EventMissionCategoryList>(this.missionCategoryPrefab, string.Format("MissionList_{0}", ++listNumber), parent);
				Util.ChangeLayersRecursively(eventMissionCategoryList.transform, "NGUIPanel");
				eventMissionCategoryList.Draw(data);
				Dictionary<string, object> dictionary = (Dictionary<string, object>)categoryItem.Value;
				foreach (KeyValuePair<string, object> missionItem in dictionary)
				{
					EventMissionDataList.Cleared clearedData = new EventMissionDataList.Cleared((Dictionary<string, object>)missionItem.Value);
					EventMissionList2 eventMissionList = this.CreateRenderer<EventMissionList2>(this.missionList2Prefab, string.Format("MissionList_{0}", ++listNumber), parent);
					Util.ChangeLayersRecursively(eventMissionList.transform, "NGUIPanel");
					eventMissionList.transform.Find("EventMissionCategory2").gameObject.SetActive(false);
					eventMissionList.isGetIcon = true;
					// The mission's dictionary key, parsed as an int, becomes the row's
					// bingoIndex.
					eventMissionList.bingoIndex = missionItem.Key.ToInt();
					eventMissionList.Draw(clearedData, data);
					count++;
				}
			}
		}
		base.transform.Find("Badge").gameObject.SetActive(true);
		base.transform.Find("BadgeExtra").gameObject.SetActive(false);
		return count;
	}

	private void InitializeExtraMission()
	{
		Dictionary<string, object> missionExtra = GameData.userData.eventMissionData.missionExtra;
		if (missionExtra == null)
		{
			return;
		}
		// Null or empty extra data, or an extra mission that is not cleared, leaves the grid,
		// scroll view and badges as they are.
		if (missionExtra.Count == 0)
		{
			return;
		}
		EventMissionDataList.Extra data = new EventMissionDataList.Extra(missionExtra);
		if (!data.IsCleared())
		{
			return;
		}
		Transform parent = base.transform.Find("ScrollView/Grid");
		EventMissionListExtra eventMissionListExtra = this.CreateRenderer<EventMissionListExtra>(this.missionListExtraPrefab, "ExtraRenderer01", parent);
		eventMissionListExtra.Draw(data, missionExtra["category_id"].ToInt(), missionExtra["extra_count"].ToInt());
		// The stepped reward block is built only when IsMatch reports the "stepped_reward_clear"
		// value as the string "1".
		if (missionExtra.IsMatch("stepped_reward_clear", (object v) => v.ToString().Equals("1")))
		{
			GameObject steppedObject = UnityEngine.Object.Instantiate<GameObject>(this.missionListExtraSteppedPrefab);
			Transform steppedTransform = steppedObject.transform;
			steppedTransform.name = "ExtraRenderer10";
			steppedTransform.parent = parent;
			steppedTransform.localPosition = this.defaultPosition;
			steppedTransform.localRotation = this.defaultRotation;
			steppedTransform.localScale = this.defaultScale;
			GameObject rewardImage = steppedTransform.Find("Reward/RewardImg").gameObject;
			UILabel rewardNum = steppedTransform.Find("Reward/RewardNum").GetComponent<UILabel>();
			RewardView rewardView = new RewardView(missionExtra["stepped_item_id"].ToInt(), missionExtra["stepped_kind"].ToInt(), missionExtra["stepped_item_num"].ToInt());
			rewardView.SetImage(rewardImage, RewardView.ImageType.Icon);
			rewardView.SetRewardNum(rewardNum);
			UILabel clearedLabel = steppedTransform.Find("LabelCleared").GetComponent<UILabel>();
			// The bracketed hex codes are NGUI colour tags: the count is shown in the inner colour
			// inside the outer colour, and each [-] closes one tag.
			clearedLabel.text = L10n.Format("[573317][D71E1E]{0}[-]こクリア達成！[-]", new object[]{ missionExtra["stepped_cleared_count"] });
			Transform scrollView = base.transform.Find("ScrollView");
			Vector3 localPosition = scrollView.localPosition;
			UIGrid grid = parent.GetComponent<UIGrid>();
			// The cell height is changed before InitializeSlideList runs, so both Reposition and
			// the collider height use 135.
			grid.cellHeight = 135f;
			localPosition.y -= 20f;
			scrollView.localPosition = localPosition;
			base.transform.Find("Badge").gameObject.SetActive(true);
			base.transform.Find("BadgeExtra").gameObject.SetActive(false);
		}
		else
		{
			Transform scrollView = base.transform.Find("ScrollView");
			Vector3 localPosition = scrollView.localPosition;
			// Without a stepped reward, the scroll view drops 160 instead of 20, and BadgeExtra
			// replaces Badge.
			localPosition.y -= 160f;
			scrollView.localPosition = localPosition;
			base.transform.Find("Badge").gameObject.SetActive(false);
			base.transform.Find("BadgeExtra").gameObject.SetActive(true);
		}
	}

	private void InitializeSlideList(int listCount)
	{
		UIGrid grid = base.transform.Find("ScrollView/Grid").GetComponent<UIGrid>();
		grid.Reposition();
		UIScrollView scrollView = base.transform.Find("ScrollView").GetComponent<UIScrollView>();
		scrollView.ResetPosition();
		UIPanel panel = base.transform.Find("ScrollView").GetComponent<UIPanel>();
		panel.alpha = 1f;
		// The collider height is cellHeight times the counted rows. For example, 135 × 4 rows
		// gives 540.
		grid.GetComponent<BoxCollider>().size = new UnityEngine.Vector3(grid.cellWidth, grid.cellHeight * (float)listCount, 1f);
	}

	/// <summary>
	/// Instantiates the prefab, names it, parents it under the given transform with the default
	/// position, rotation and scale, and returns the component T found on its root object.
	/// </summary>
	private T CreateRenderer<T>(GameObject prefab, string name, Transform parent) where T : MonoBehaviour
	{
		GameObject rendererObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
		rendererObject.name = name;
		Transform rendererTransform = rendererObject.transform;
		rendererTransform.parent = parent;
		rendererTransform.localPosition = this.defaultPosition;
		rendererTransform.localRotation = this.defaultRotation;
		rendererTransform.localScale = this.defaultScale;
		return rendererTransform.GetComponent<T>();
	}

	private IEnumerator ResourcesUnloadUnusedAssets()
	{
		// The sweep waits eight frames after Awake and is skipped when another sweep is already
		// running.
		for (int i = 0; i < 8; i++)
		{
			yield return null;
		}
		if (AssetSweeper.isRunning)
		{
			yield break;
		}
		AssetSweeper.UnloadUnusedAssets();
	}
}
