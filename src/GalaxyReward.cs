/*
 * Shows the galaxy event's reward dialog with two tabs: rewards for everyone's combined points
 * (all) and for the player's own points (self). Initialize must be called with the galaxy data
 * before ShowAll or ShowSelf. These pick the starting tab through ClickRewards, which refreshes
 * the best-reward panel, the points panel and the reward list for that tab. Each tab's list is
 * built once by a coroutine adding one row per frame, then reused on later switches.
 * isButtonEnable blocks tab switches and the detail popup while a list is being built or the
 * cosplay detail modal is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GalaxyReward : DialogBase {
	GalaxyData galaxyData;
	/// <summary>
	/// True while the all tab is shown, false for self. The three Set*View methods read it to
	/// choose which half to show.
	/// </summary>
	bool isRewardsAll;
	/// <summary>
	/// Set once the all list is built, so switching back later only toggles visibility.
	/// </summary>
	bool isInitializeRewardsAll;
	bool isInitializeRewardsSelf;
	

	bool isInitialize;
	/// <summary>
	/// Cosplay card ID of the current tab's best reward, or 0 when that reward is not a kind 5
	/// item. OnClickCosplayDetail does nothing on 0.
	/// </summary>
	int bestRewardCosplayId;

	/// <summary>
	/// Cleared when a tab switch or detail popup starts. It is set again when the list coroutine
	/// finishes or the modal closes, so clicks in between are ignored.
	/// </summary>
	bool isButtonEnable;
	GameObject prefabListReward;
	
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		prefabListReward = Resources.Load<GameObject>("Prefabs/Dialog/EventUfo/UfoRewardList2");

		UILabel note1 = transform.FindChild("note1").GetComponent<UILabel>();
		note1.text = L10n.Get("「みんなのUFOpt」ごほうびはイベント終了後じゅしん箱に届きます。");
 
	}

	// ------------------------------
	// MonoBehaviour
	// ------------------------------
	/// <summary>
	/// 開始処理
	/// </summary>
	protected override void Start()
	{
		// イベントハンドラ
		GameObject buttonOk = transform.FindChild("Button").gameObject;
		GameObject buttonRewardsAll = transform.FindChild("Box/All").gameObject;
		GameObject buttonRewardsSelf = transform.FindChild("Box/One").gameObject;
		GameObject bestReward = transform.FindChild("BestReward").gameObject;
		UIEventListener.Get(buttonOk).onClick = this.Close;
		UIEventListener.Get(buttonRewardsAll).onClick = OnClickRewardsAll;
		UIEventListener.Get(buttonRewardsSelf).onClick = OnClickRewardsSelf;
		UIEventListener.Get(bestReward).onClick = OnClickCosplayDetail;
	}

	//引継ぎ
	public void Initialize(GalaxyData galaxyData__)
	{
		// Until this runs, isInitialize stays false and ShowAll and ShowSelf return without doing
		// anything.
		this.galaxyData = galaxyData__;
		isButtonEnable = true;
		isInitialize = true;
	}

	public void ShowAll()
	{
		if (!this.isInitialize)
		{
			return;
		}

		// Forced to the opposite tab so that ClickRewards' early return for an unchanged tab
		// cannot skip the refresh. For example, calling ShowAll while the all tab is already
		// showing still redraws the panels.
		this.isRewardsAll = false;

		//表示準備
		ClickRewards(true);
	}
	public void ShowSelf()
	{
		if (!this.isInitialize)
		{
			return;
		}

		this.isRewardsAll = true;

		//表示準備
		ClickRewards(false);
	}
	

	/// <summary>
	/// ベストアワードの切り替え
	/// </summary>
	void SetBestRewardView()
	{
		// Reset first, so a tab whose best reward is not a cosplay leaves the detail button inert.
		bestRewardCosplayId = 0;
		GameObject bgAll = transform.FindChild("BestReward/BgAll").gameObject;
		GameObject bgOne = transform.FindChild("BestReward/BgOne").gameObject;
 
		GameObject rewardGet = transform.FindChild("BestReward/RewardGet").gameObject;

		UILabel labelGetted = transform.FindChild("BestReward/Label").GetComponent<UILabel>();
	
		GameObject rewardImg = transform.FindChild("BestReward/RewardImg").gameObject;
		GameObject rewardNum = transform.FindChild("BestReward/RewardNum").gameObject;
		GameObject rareImg = transform.FindChild("BestReward/Rare").gameObject;
		if (this.isRewardsAll)
		{
			var achieveAll = galaxyData.GetAchieveAllBest();

			var rewards = achieveAll.Rewards();

			labelGetted.text = string.Format("合計[ffd800]{0:#,0}pt[-]で\nゲット！", achieveAll.thresholdPoint);
			foreach (GalaxyAchieveRewardsAll rewardsAll in rewards)
			{
				// Only the reward whose no equals bestRewardNo is shown, and the loop stops at the
				// first match.
				if (rewardsAll.no == GalaxyAchieveRewardsAll.bestRewardNo){
					RewardView view = new RewardView(rewardsAll.itemId, rewardsAll.kind, rewardsAll.itemNum);
					view.SetImage(rewardImg, RewardView.ImageType.Enable);
					view.SetRewardNum(rewardNum);
					// The rarity icon appears only for kind 5 rewards, the same kind whose item ID
					// is converted into a cosplay ID for the detail popup.
					rareImg.SetActive(rewardsAll.kind == 5);

					if (rewardsAll.kind == 5)
					{
						bestRewardCosplayId = ItemType.convertItemIdFromKind(rewardsAll.itemId, rewardsAll.kind);
					}
					break;
				}
			}

			// The got marker shows once the reached all-achievement number is at least the best
			// achievement's number.
			rewardGet.SetActive(galaxyData.achieveNoAll >= achieveAll.no);
			bgOne.SetActive(false);
			bgAll.SetActive(true);
		}
		else
		{
			var achieveSelf = galaxyData.GetAchieveSelfBest();
			
			var rewards = achieveSelf.Rewards();

			labelGetted.text = string.Format("合計[ffd800]{0:#,0}pt[-]で\nゲット！", achieveSelf.thresholdPoint);
			foreach (GalaxyAchieveRewardsSelf rewardsSelf in rewards)
			{
				if (rewardsSelf.no == GalaxyAchieveRewardsSelf.bestRewardNo){
					RewardView view = new RewardView(rewardsSelf.itemId, rewardsSelf.kind, rewardsSelf.itemNum);
					view.SetImage(rewardImg, RewardView.ImageType.Enable);
					view.SetRewardNum(rewardNum);
					rareImg.SetActive(rewardsSelf.kind == 5);

					if (rewardsSelf.kind == 5)
					{
						bestRewardCosplayId = ItemType.convertItemIdFromKind(rewardsSelf.itemId, rewardsSelf.kind);
					}
					break;
				}
			}

			// Same rule as the all tab, using the player's own achievement number.
			rewardGet.SetActive(galaxyData.achieveNoSelf >= achieveSelf.no);
			bgAll.SetActive(false);
			bgOne.SetActive(true);
		}
	}
	
	//みんなの、あなたの集計結果
	void SetPointsView()
	{
		GameObject all = transform.FindChild("Points/All").gameObject;
		GameObject one = transform.FindChild("Points/One").gameObject;
		if (this.isRewardsAll)
		{
			UILabel points = all.transform.FindChild("pt").GetComponent<UILabel>();
			UILabel explain = all.transform.FindChild("Explain").GetComponent<UILabel>();
			points.gameObject.SetActive(false);
			explain.gameObject.SetActive(true);
			// For the all tab, the total is shown at once when results are open. Otherwise the
			// first true check decides: aggregating, then last spurt, then a positive running
			// total. A zero total falls back to the aggregating message. Example: results not
			// open, not aggregating, no last spurt and pointAll 1200 shows 1,200pt.
			if (galaxyData.IsResultOpen())
			{
				explain.gameObject.SetActive(false);
				points.gameObject.SetActive(true);
				points.text = string.Format("{0:#,0}pt", galaxyData.pointAll);

			}
			else
			if (galaxyData.IsAggregate())
			{
				explain.text = L10n.Get("集計中！\n結果をお楽しみに！"); 
			}
			else
			if (galaxyData.isLastSpart)
			{
				explain.text = L10n.Get("終了まであと少し！\nみんなでUFOをたいじしよう！"); 
			}
			else
			if (galaxyData.pointAll > 0)
			{
				explain.gameObject.SetActive(false);
				points.gameObject.SetActive(true);
				points.text = string.Format("{0:#,0}pt", galaxyData.pointAll);
			}
			else
			{
                explain.text = L10n.Get("集計中！");
			}
			one.SetActive(false);
			all.SetActive(true);
		}
		else
		{
			// Own points are shown as a number in every case, with thousands separators.
			UILabel points = one.transform.FindChild("pt").GetComponent<UILabel>();
			points.text = string.Format("{0:#,0}pt", galaxyData.pointSelf);
			all.SetActive(false);
			one.SetActive(true);
		}
	}

	//報酬の切り替え
	void SetRewardView()
	{
		GameObject rewardsAll = transform.FindChild("ScrollView/All").gameObject;
		GameObject rewardsSelf = transform.FindChild("ScrollView/One").gameObject;
		GameObject bgOnAll = transform.FindChild("Box/All/BgOn").gameObject;
		GameObject bgOffAll = transform.FindChild("Box/All/BgOff").gameObject;
		GameObject bgOnSelf = transform.FindChild("Box/One/BgOn").gameObject;
		GameObject bgOffSelf = transform.FindChild("Box/One/BgOff").gameObject;
		
		if (this.isRewardsAll)
		{
			bgOffAll.SetActive(false);
			bgOnAll.SetActive(true);
			bgOnSelf.SetActive(false);
			bgOffSelf.SetActive(true);
			rewardsSelf.SetActive(false);
			rewardsAll.SetActive(true);

			// Started by name. The coroutine sets isButtonEnable back to true when it ends, which
			// allows the next switch.
			StartCoroutine("ListRewardsAll");
		}
		else
		{
			bgOnAll.SetActive(false);
			bgOffAll.SetActive(true);
			bgOffSelf.SetActive(false);
			bgOnSelf.SetActive(true);
			rewardsAll.SetActive(false);
			rewardsSelf.SetActive(true);
			StartCoroutine("ListRewardsSelf");
		}
	}

	/// <summary>
	/// 並び順：すべてで
	/// </summary>
	IEnumerator ListRewardsAll()
	{
		// The list is built only on the first visit to this tab. Later visits skip straight to
		// re-enabling the buttons.
		if (!this.isInitializeRewardsAll)
		{
			UIScrollView scrollView = transform.FindChild("ScrollView").GetComponent<UIScrollView>();
			UIGrid grid = transform.FindChild("ScrollView/All").GetComponent<UIGrid>();
			scrollView.gameObject.SetActive(false);
			yield return null;
			grid.gameObject.SetActive(false);
			yield return null;

			Vector3 pos = new Vector3(0f, 0f, 0f);
			Vector3 sca = new Vector3(1f, 1f, 1f);
			Quaternion qi = Quaternion.identity;
			// Every achievement in the master list is listed here, reached or not, and the reached
			// flag tells them apart.
			List<Dictionary<string, string>> achieves = GameData.masterData.GetList("galaxy_achieve_all");
			foreach (GalaxyAchieveAll achieve in achieves)
			{
				var viewList = Instantiate(prefabListReward) as GameObject;
				viewList.transform.parent = grid.gameObject.transform;
				viewList.transform.localPosition = pos;
				viewList.transform.localRotation = qi;
				viewList.transform.localScale = sca;
				// Same naming as the other lists: 10000 minus the number, so higher numbers sort
				// first alphabetically.
				viewList.name = string.Format("List{0}", (10000 - achieve.no).ToString());

				GalaxyRewardList2 rewardList = viewList.GetComponent<GalaxyRewardList2>();
				
				rewardList.Show(achieve, (galaxyData.achieveNoAll >= achieve.no), galaxyData.achieveNoAllBest, false);

				yield return null;
			}

			grid.repositionNow = true;
			grid.gameObject.SetActive(true);
			yield return null;
			scrollView.ResetPosition();
			scrollView.gameObject.SetActive(true);
			this.isInitializeRewardsAll = true;
		}
		
		this.isButtonEnable = true;
	}

	/// <summary>
	/// 並び順：あなたの
	/// </summary>
	IEnumerator ListRewardsSelf()
	{
		if (!this.isInitializeRewardsSelf)
		{
			UIScrollView scrollView = transform.FindChild("ScrollView").GetComponent<UIScrollView>();
			UIGrid grid = transform.FindChild("ScrollView/One").GetComponent<UIGrid>();
			scrollView.gameObject.SetActive(false);
			yield return null;
			grid.gameObject.SetActive(false);
			yield return null;

			Vector3 pos = new Vector3(0f, 0f, 0f);
			Vector3 sca = new Vector3(1f, 1f, 1f);
			Quaternion qi = Quaternion.identity;
			// The self list reads galaxy_achieve_self and compares against the player's own
			// achievement numbers.
			List<Dictionary<string, string>> achieves = GameData.masterData.GetList("galaxy_achieve_self");
			foreach (GalaxyAchieveSelf achieve in achieves)
			{
				var viewList = Instantiate(prefabListReward) as GameObject;
				viewList.transform.parent = grid.gameObject.transform;
				viewList.transform.localPosition = pos;
				viewList.transform.localRotation = qi;
				viewList.transform.localScale = sca;
				viewList.name = string.Format("List{0}", (10000 - achieve.no).ToString());

				GalaxyRewardList2 rewardList = viewList.GetComponent<GalaxyRewardList2>();

				rewardList.Show(achieve, (galaxyData.achieveNoSelf >= achieve.no), galaxyData.achieveNoSelfBest);

				yield return null;
			}

			grid.repositionNow = true;
			grid.gameObject.SetActive(true);
			yield return null;
			scrollView.ResetPosition();
			scrollView.gameObject.SetActive(true);
			this.isInitializeRewardsSelf = true;
		}
		this.isButtonEnable = true;
	}

	// ------------------------------
	// Controller
	// ------------------------------
	/// <summary>
	/// みんなののptクリック
	/// </summary>
	void ClickRewards(bool rewardsAll)
	{
		// Requests for the tab already shown are ignored, as are clicks while a list is being
		// built or the modal is open.
		if(this.isRewardsAll == rewardsAll){
			return;
		}
		if (!isButtonEnable)
		{
			return;
		}

		// Cleared before the views update. The list coroutine started by SetRewardView turns it
		// back on.
		isButtonEnable = false;

		AudioPlayer.PlaySingleSE("Select");

		// Must be updated before the three calls below, since each one reads it.
		this.isRewardsAll = rewardsAll;

		SetBestRewardView();
		SetPointsView();
		SetRewardView();
	}
	public void OnClickRewardsAll(GameObject go)
	{
		ClickRewards(true);
	}
	/// <summary>
	/// あなたののptクリック
	/// </summary>
	public void OnClickRewardsSelf(GameObject go)
	{
		ClickRewards(false);
	}

	public void OnClickCosplayDetail(GameObject go)
	{
		if (bestRewardCosplayId == 0)
		{
			return;
		}

		if (!isButtonEnable)
		{
			return;
		}

		isButtonEnable = false;

		// Both reward lists are hidden while the detail modal is open. PostCloseModal restores
		// them, and the modal calls it on close.
		PreOpenModal();
		GameObject modal = DialogController.Open(gameObject, "CosplayDetail", false);
		GameObject wrap = modal.transform.FindChild(DialogBase.childName).gameObject;
		CosplayDetail cosplayDetail = wrap.GetComponent<CosplayDetail>();
		cosplayDetail.clickCloseCosplayDetail = PostCloseModal;
			cosplayDetail.SetCosplayID(bestRewardCosplayId, CosplayBoxEffect.Tab.Alone, true);
	}

	void PreOpenModal()
	{
		GameObject rewardsAll = transform.FindChild("ScrollView/All").gameObject;
		GameObject rewardsSelf = transform.FindChild("ScrollView/One").gameObject;

		rewardsAll.SetActive(false);
		rewardsSelf.SetActive(false);
	}
	void PostCloseModal()
	{
		GameObject rewardsAll = transform.FindChild("ScrollView/All").gameObject;
		GameObject rewardsSelf = transform.FindChild("ScrollView/One").gameObject;
		// Only the list for the current tab is shown again, then clicks are allowed again.
		rewardsAll.SetActive(isRewardsAll);
		rewardsSelf.SetActive(!isRewardsAll);

		isButtonEnable = true;
	}
	/// <summary>
	/// 閉じる
	/// </summary>
	public override void Close(GameObject go)
	{
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}

}
