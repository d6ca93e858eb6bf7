/*
 * Runs the event's main screen. Awake caches the counters and reward nodes, and Start wires the
 * buttons. A caller first checks IsRefreshOK, then calls StartRefreshGalaxyData to lock input,
 * then passes fresh data to RefreshGalaxyData. While the event is open, RefreshStart shows the
 * tutorial on first view, then draws the period, the personal and total reward panels, and any
 * all-clear dialog. It then fills the log and unlocks input. isModalOpen pauses every refresh
 * coroutine and hides the point counters, and isButtonEnable gates all taps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UniLinq;

/**
 * UFOイベントメインダイアログ
 */
public class GalaxyPanelMain : MonoBehaviour
{
	private GalaxyData galaxyData;
	private GalaxyUfoOtherInfo ufoOtherInfo;
	private PartsUserStatusTop partsUserStatusTop;

	private bool isButtonEnable = true;

	private SpriteCountNumber spriteCounterAll;
	private SpriteCountNumber spriteCounterSelf;
	private bool isCheckEndCounter;
	/// <summary>
	/// Last drawn totals; they start at -1 so the first refresh draws, and a refresh with unchanged
	/// points skips redrawing.
	/// </summary>
	private long currentPtAll = -1;
	private long currentPtSelf = -1;

	private GameObject recordAllObject;
	private GameObject recordSelfObject;
	/// <summary>
	/// Set by PreOpenModal and cleared by PostCloseModal; the refresh coroutines wait while it is
	/// true.
	/// </summary>
	private bool isModalOpen;
	
	private StarterSet staterSet;
	private CoinAddition coinAddition;

	/**
	 * Awake
	 */
	void Awake ()
	{
		ufoOtherInfo = transform.FindChild("Left/UfoOtherInfo").GetComponent<GalaxyUfoOtherInfo>();
		recordAllObject = transform.FindChild("Left/All/Record").gameObject;
		recordSelfObject = transform.FindChild("Left/One/RecordPoint").gameObject;
		spriteCounterAll = transform.FindChild("Left/All/Record/RecordPoint").GetComponent<SpriteCountNumber>();
		spriteCounterSelf = recordSelfObject.GetComponent<SpriteCountNumber>();

		UISprite spriteAll = transform.FindChild("Left/All/ImgIcon1").GetComponent<UISprite>();
		UISprite spriteOne = transform.FindChild("Left/One/ImgIcon1").GetComponent<UISprite>();
		// Starts with no reward icon until a refresh assigns one.
		spriteAll.spriteName = "None";
		spriteOne.spriteName = "None";
	}

	/**
	 * Start
	 */
	void Start ()
	{
		// ダイアログ操作
		GameObject labelBack = transform.FindChild("BackButton").gameObject;
		GameObject btnTutorial = transform.FindChild("Right/ButtonDetail").gameObject;
		GameObject btnAll = transform.FindChild("Left/All").gameObject;
		GameObject btnOne = transform.FindChild("Left/One").gameObject;
		GameObject buttonJoin = transform.FindChild("Right/ButtonUfoStart/Start/Background").gameObject;
		UIEventListener.Get(labelBack).onClick = GoMenu;
		UIEventListener.Get(btnTutorial).onClick = OpenEventDetail;
		UIEventListener.Get(btnAll).onClick = OpenRewardsAll;
		UIEventListener.Get(btnOne).onClick = OpenRewardsSelf;

		UIEventListener.Get(buttonJoin).onClick = GoGame;

		partsUserStatusTop = transform.FindChild("PanelTop").GetComponent<PartsUserStatusTop>();
		partsUserStatusTop.parentObj = this.gameObject;
		// The status bar asks IsButtonClick before opening its own modals, so it shares this
		// screen's input gating.
		partsUserStatusTop.isModalOpen = IsButtonClick;
		partsUserStatusTop.RefreshAll();

		staterSet = StarterSet.GetInstance(this.gameObject);
		coinAddition = CoinAddition.GetInstance(this.gameObject);
	}

	/**
	 * リフレッシュ
	 */
	public void RefreshPanelMain ()
	{
		partsUserStatusTop.RefreshAll();
	}

	/**
	 * リフレッシュ呼び出しチェック
	 */
	public bool IsRefreshOK ()
	{
		// No refresh while a dialog is open, or while a refresh is still running (isButtonEnable
		// false).
		if (isModalOpen) {
			return false;
		}
		return isButtonEnable;
	}

	public void StartRefreshGalaxyData ()
	{
		isButtonEnable = false;
	}

	/**
	 * リフレッシュ呼び出し
	 */
	public void RefreshGalaxyData(GalaxyData galaxyData__)
	{
		// Data that arrives during a modal is dropped, and the buttons are not re-enabled here.
		if (isModalOpen) {
			return;
		}
		galaxyData = galaxyData__;
		if (galaxyData != null) {
			if (galaxyData.IsEventOpen()) {
				StartCoroutine("RefreshStart"); // 自動リフレッシュ
			} else {
				// Outside the open phase this screen is left for the menu.
				SceneLoader.LoadLevel("Menu");
			}
		} else {
			// No data means no refresh, so input is unlocked again.
			isButtonEnable = true;
		}
	}

	/**
	 * リフレッシュコール
	 */
	private IEnumerator RefreshStart ()
	{
		if (!galaxyData.IsViewTutorial()) {
			// チュートリアル（初回のみ自動表示）
			isCheckEndCounter = false;
			isButtonEnable = true;
			OpenEventDetail(this.gameObject);
			yield return null;
			isButtonEnable = false;
			yield return null;
		}
		// Waits until the tutorial dialog (or any other modal) is closed.
		while (isModalOpen) {
			yield return null;
		}
		// 表示目標更新
		UILabel label = transform.FindChild("Left/Label").GetComponent<UILabel>();
		label.text = L10n.Format("※あなたのUFOptが{0:#,0}pt以上でもらえるごほうびです！", galaxyData.joinEventMinPoint);
		// 更新開始
		isCheckEndCounter = true;
		// Period and personal panel run without being awaited. The total panel, with its purchase
		// checks, and the all-clear dialog finish before the log is filled and input returns.
		StartCoroutine("RefreshGalaxyEvents"); // 開催期間
		StartCoroutine("RefreshRewardsSelf");
		yield return StartCoroutine("RefreshRewardsAll");
		yield return StartCoroutine("ShowGalaxyAllCleared");
		yield return null;
		ufoOtherInfo.UpdateLog(galaxyData.eventLogs); // 全ユーザーの活動状況
		yield return null;
		isButtonEnable = true;
		yield break;
	}
	
	/**
	 * 開催期間の設定
	 */
	 private IEnumerator RefreshGalaxyEvents ()
	{
		if (galaxyData == null) {
			yield break;
		}
		while (isModalOpen) {
			yield return null;
		}
		
		// 開催期間
		UILabel labelTime = transform.FindChild("Right/Time/Label").GetComponent<UILabel>();
		labelTime.text = galaxyData.EventPeriod();
		yield break;
	 }
	 
	 /**
	  * みんなで獲得するごほうびの現在表示
	  */
	 private IEnumerator RefreshRewardsAll ()
	 {
		 if (galaxyData == null) {
			 yield break;
		 }
		 while (isModalOpen) {
			 yield return null;
		 }
		 long setPt = galaxyData.pointAll;
		// An unchanged total ends here, which also skips the starter-set and coin checks below.
		if (currentPtAll == setPt) {
			yield break;
		}
		GameObject rewardImg = transform.FindChild("Left/All/ImgIcon1").gameObject;
		GameObject nextReward = transform.FindChild("Left/All/NextReward").gameObject;
		GameObject recordPoint = transform.FindChild("Left/All/Record/RecordPoint").gameObject;
		GameObject recordPointLast = transform.FindChild("Left/All/Record/RecordPointLastSpart").gameObject;
		GameObject allRewardClear = transform.FindChild("Left/All/LabelImg").gameObject;

		GalaxyAchieveAll achieve = galaxyData.GetAchieveAllNext();
		if (achieve != null) {
			GameObject rewardName = transform.FindChild("Left/All/ImgIcon1/Label1").gameObject;
			GameObject rewardNum = transform.FindChild("Left/All/ImgIcon1/Label2").gameObject;
			GameObject rewardNextTitle = transform.FindChild("Left/All/NextReward/Label").gameObject;
			GameObject rewardNextBody = transform.FindChild("Left/All/NextReward/LabelPt").gameObject;
			GameObject rewardLast = transform.FindChild("Left/All/NextReward/LabelSpart").gameObject;
			
			// Default state for a pending next reward: the last-spurt counter and a placeholder
			// text, replaced by the branches below.
			allRewardClear.SetActive(false);
			recordPoint.SetActive(false);
			recordPointLast.SetActive(true);
			nextReward.SetActive(true);
			rewardNextTitle.gameObject.SetActive(false);
			rewardNextBody.gameObject.SetActive(false);
			rewardLast.SetActive(true);
			rewardLast.GetComponent<UILabel>().text = L10n.Get("--- 集計中 ---");
			
			// During the last spurt the reward icon is hidden and only a message is shown; the
			// animated counter stays off.
			if (galaxyData.isLastSpart) {
			 	rewardImg.SetActive(false);
				rewardLast.GetComponent<UILabel>().text = L10n.Get("終了まであと少し！みんなでUFOをたいじしよう！");
			} else if (setPt > 0) {
				recordPoint.SetActive(true);
				recordPointLast.SetActive(false);
				// With points above zero the counter animates to the total. The reward icon and
				// the remaining points, as achieve.LastPoint returns them for this total, appear
				// only once the count ends.
				spriteCounterAll.number = setPt;
				spriteCounterAll.endOfCounter = () => {
					// 達成するごほうび
					List<Dictionary<string,string>> rewards = achieve.Rewards();
					SetAchieveRewardsView(rewards, rewardImg, rewardName, rewardNum);
					// 次のターゲット
					rewardNextTitle.GetComponent<UILabel>().text = L10n.Get("次のごほうびまで");
					rewardNextBody.GetComponent<UILabel>().text = string.Format("{0:#,0}pt",achieve.LastPoint(setPt));
					rewardNextTitle.SetActive(true);
					rewardNextBody.SetActive(true);
					rewardLast.SetActive(false);
				};
				spriteCounterAll.Reload();
			} else {
				// With zero or fewer points there is no count-up, so the next reward is shown at
				// once under the placeholder text.
				rewardLast.GetComponent<UILabel>().text = L10n.Get("--- 集計中 ---");
				// 達成するごほうび
				List<Dictionary<string,string>> rewards = achieve.Rewards();
				SetAchieveRewardsView(rewards, rewardImg, rewardName, rewardNum);
			}
		} else {
			// No next reward means every total reward is earned: the total counter and the
			// all-clear label are shown.
			rewardImg.SetActive(false);
			nextReward.SetActive(false);
			recordPoint.SetActive(true);
			recordPointLast.SetActive(false);
			allRewardClear.SetActive(true);
			spriteCounterAll.number = setPt;
			spriteCounterAll.Reload();
		}
		currentPtAll = setPt;
		// 全体ごほうびを叩くと表示されたスターター購入 / コイン追加購入の表示状態をチェック
		staterSet.CheckStatus();
		yield return null;
		while (staterSet.isRequest) {
			yield return null;
		}
		yield return null;
		coinAddition.CheckStatus();
		yield return null;
		while (coinAddition.isRequest) {
			yield return null;
		}
    }

	/**
	 * 全体ごほうびの表示サブ
	 */
	private void SetAchieveRewardsView (List<Dictionary<string,string>> rewards, GameObject rewardImg,GameObject rewardName,GameObject rewardNum)
	{
		// 達成するごほうび
		if (rewards != null) {
			// Only the first reward is shown; for example, with three rewards in the list only the
			// first appears.
			foreach (GalaxyAchieveRewardsAll reward in rewards) {
				// 報酬表示
				RewardView rewardView = new RewardView(reward.itemId, reward.kind, reward.itemNum);
				// 画像表示
				rewardView.SetImage(rewardImg, RewardView.ImageType.Icon);
				// 報酬名
				rewardView.SetRewardName(rewardName);
				// 報酬数
				rewardView.SetRewardNum(rewardNum);
				break;
			}
			// Runs even for an empty list, showing the slots with whatever they held before; a
			// null list leaves them untouched.
			rewardImg.SetActive(true);
			rewardName.SetActive(true);
			rewardNum.SetActive(true);
		}
	}

	/**
     * 自分で獲得するごほうびの現在表示
     */
    private IEnumerator RefreshRewardsSelf ()
	{
		if (galaxyData == null) {
			yield break;
		}
		while (isModalOpen) {
			yield return null;
		}
		long setPt = galaxyData.pointSelf;
		if (currentPtSelf == setPt) {
			yield break;
		}
		GameObject rewardImg = transform.FindChild("Left/One/ImgIcon1").gameObject;
		GameObject rewardName = transform.FindChild("Left/One/ImgIcon1/Label1").gameObject;
		GameObject rewardNum = transform.FindChild("Left/One/ImgIcon1/Label2").gameObject;
		GameObject nextReward = transform.FindChild("Left/One/NextReward").gameObject;
		UILabel rewardNextTitle = transform.FindChild("Left/One/NextReward/Label").GetComponent<UILabel>();
		UILabel rewardNextBody = transform.FindChild("Left/One/NextReward/LabelPt").GetComponent<UILabel>();

		// The personal counter reloads without an end callback, so the next-reward text is set
		// right away instead of after the count.
		spriteCounterSelf.number = setPt;
		spriteCounterSelf.Reload();
		GalaxyAchieveSelf achieve = galaxyData.GetAchieveSelfNext();
		if (achieve != null) {
			// 次に獲得するごほうび
			rewardNextTitle.text = L10n.Get("次のごほうびまで");
			rewardNextBody.text = string.Format("{0:#,0}pt",achieve.LastPoint(setPt));
			// 達成するごほうび
			List<Dictionary<string,string>> rewards = achieve.Rewards();
			if (rewards != null) {
				// 報酬表示（1個しか付与しない方針）
				foreach (GalaxyAchieveRewardsSelf reward in rewards) {
					// 報酬表示
					RewardView rewardView = new RewardView(reward.itemId, reward.kind, reward.itemNum);
					// 画像表示
					rewardView.SetImage(rewardImg, RewardView.ImageType.Icon);
					// 報酬名
					rewardView.SetRewardName(rewardName);
					// 報酬数
					rewardView.SetRewardNum(rewardNum);
					break;
				}
			}
		} else {
			// No next personal reward: the icon and next-reward box give way to the completed
			// label.
			GameObject labelImg = transform.FindChild("Left/One/LabelImg").gameObject;
			rewardImg.SetActive(false);
			nextReward.SetActive(false);
			labelImg.SetActive(true);
		}
		currentPtSelf = setPt;
		yield break;
	}
	
    /**
     * ボタン操作が可能かチェック
     */
	private bool IsButtonClick ()
	{
		if (!isButtonEnable) {
			return false;
		}
		if (isModalOpen) {
			return false;
		}
		if (staterSet.isRequest) {
			return false;
		}
		if (coinAddition.isRequest) {
			return false;
		}
		if (galaxyData.IsEventOpen()) {
			// 表示更新中なら強制終了してからモーダルを開く
			if (isCheckEndCounter) {
				// If either counter is still running, this tap only finishes both counts and is
				// consumed; a second tap proceeds.
				if (!spriteCounterAll.isEndOfCounter || !spriteCounterSelf.isEndOfCounter) {
					spriteCounterAll.CountFinish();
					spriteCounterSelf.CountFinish();
					return false;
				}
			}
			// Every accepted tap starts a watcher that clears the modal state once no dialog is
			// open, alongside the dialog's own close callback.
			StartCoroutine("OpenModalChecker");
			return true;
		} else {
			// リザルト表示できるのはロビーだけ
			SceneLoader.LoadLevel("Menu");
		}
		return false;
    }

	/**
	 * 目標達成でモーダルを開く
	 */
	IEnumerator OpenModalChecker()
	{
		yield return null;
		PreOpenModal();
		yield return null;
		// PreOpenModal runs a frame after the tap, once the dialog has had a frame to open, and
		// PostCloseModal runs once DialogController reports none open.
		while (DialogController.isOpened()) {
			yield return null;
		}
		PostCloseModal();
		yield return null;
	}

    /**
     * メニューに戻る
     */
    public void GoMenu (GameObject go)
	{
		if (!IsButtonClick()) {
			return;
		}
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Back);
		SceneLoader.LoadLevel("Menu");
    }

	/**
     * 全体ごほうび一覧を開く
     */
	public void OpenRewardsAll (GameObject go)
	{
		if (!IsButtonClick()) {
			return;
		}
		AudioUtil.PlaySingleVoice(AudioUtil.Words.SayGohoubi);
		PreOpenModal();
		GameObject dialog = DialogController.Open(this.gameObject, "EventUfo/UfoReward", true);
		GalaxyReward script = dialog.transform.FindChild(DialogBase.childName).GetComponent<GalaxyReward>();
		// Total and personal lists share one dialog prefab; only ShowAll or ShowSelf differs.
		script.closeDialog = PostCloseModal;
		script.Initialize(galaxyData);
		script.ShowAll();
    }

    /**
     * 個人ごほうび一覧を開く
     */
    public void OpenRewardsSelf (GameObject go)
	{
		if (!IsButtonClick()) {
			return;
		}
		AudioUtil.PlaySingleVoice(AudioUtil.Words.SayGohoubi);
		PreOpenModal();
		GameObject dialog = DialogController.Open(this.gameObject, "EventUfo/UfoReward", true);
		GalaxyReward script = dialog.transform.FindChild(DialogBase.childName).GetComponent<GalaxyReward>();
		script.closeDialog = PostCloseModal;
		script.Initialize(galaxyData);
		script.ShowSelf();
    }

	/**
     * イベント詳細
     */
	public void OpenEventDetail (GameObject go)
	{
		if (!IsButtonClick()) {
			return;
		}
		AudioUtil.PlaySingleVoice(AudioUtil.Words.SayDetail);
		PreOpenModal();
		GameObject dialog = DialogController.Open(this.gameObject, "EventUfo/UfoTutorial", true);
		GalaxyTutorial script = dialog.transform.FindChild(DialogBase.childName).GetComponent<GalaxyTutorial>();
		script.closeDialog = PostCloseModal;
		// Marks the tutorial as seen, so RefreshStart does not open it again for this event.
		galaxyData.ViewTutorial();
    }


	/**
	 * 全体報酬取得済み表示
	 */
	IEnumerator ShowGalaxyAllCleared()
	{
		if (galaxyData == null) {
			yield break;
		}
		while (isModalOpen) {
			yield return null;
		}
		if (galaxyData.achieveAllClear) {
			PreOpenModal();
			GameObject dialog = DialogController.Open(this.gameObject, "EventUfo/ResultUfoPointAll", false);
			GalaxyRewardAllClear script = dialog.transform.FindChild(DialogBase.childName).GetComponent<GalaxyRewardAllClear>();
			script.closeDialog = PostCloseModal;
			script.Show(galaxyData);
			// 別のモーダルを開いてから処理を続行
			while (!script.isDialogFinished) {
				yield return null;
			}
		}
	}

	private void PreOpenModal ()
	{
		isModalOpen = true;
		// Counters are hidden while a modal is up and shown again by PostCloseModal.
		recordAllObject.SetActive(false);
		recordSelfObject.SetActive(false);
	}
	private void PostCloseModal ()
	{
		recordAllObject.SetActive(true);
		recordSelfObject.SetActive(true);
		isModalOpen = false;
	}
	private bool HPLast ()
	{
		// At least 1 HP is needed to start a game; 0 shows the shortage dialog.
		return GameData.userData.GetHP() > 0;
	}
	public void GoGame (GameObject go)
	{
		if (!IsStart()) {
			return;
		}
		// When a recommended card is owned but not equipped, the recommendation dialog is shown
		// and gets ToStart as its way into the game.
		if (galaxyData.IsNeedRecommendCosplay()) {
			// おすすめ表示
			PreOpenModal();
			GameObject recommendModal = DialogController.Open(this.gameObject, "EventUfo/UfoRecommend", false);
			GalaxyRecommendView recommendScript = recommendModal.transform.FindChild(DialogBase.childName).GetComponent<GalaxyRecommendView>();
			recommendScript.moveToGame = ToStart;
			recommendScript.closeFunc = PostCloseModal;
			// 決定とおまかせにゲーム開始を追加
			return;
		}
		ToStart();
	}
	private bool IsStart ()
	{
		// フラグチェック
		if (!IsButtonClick()) {
			return false;
		}
		// HPチェック
		if (!HPLast()) {
			AudioPlayer.PlaySE("Error");
			DialogController.Open(this.gameObject, "Bag/BagShortage", false);
			return false;
		}
		return true;
	}
	private void ToStart ()
	{
		// Locked before the coroutine starts, so a second tap in the same frame fails
		// IsButtonClick.
		isButtonEnable = false;
		StartCoroutine("MoveToGame");
	}
	private IEnumerator MoveToGame ()
	{
		isButtonEnable = false;
		// The server check must succeed; any error returns to the title scene instead of the game.
		RequestController req = RequestController.Create(Api.RequestApi.CheckOverDate);
		req.errorDialogParent = this.gameObject;
		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			SceneLoader.LoadLevel("Title");
			yield break;
		}
		// 開始ボイス
		AudioUtil.RandomPlayVoice(AudioUtil.Words.AloneRunStart);

		// ゲーム画面に遷移
		GameObject loadingObj = transform.parent.FindChild ("LoadingView").gameObject;
		if (loadingObj != null) {
			loadingObj.SetActive (true);
			// One frame lets the loading view show before the background and this panel are hidden
			// and the game scene loads.
			yield return null;
			transform.parent.FindChild ("BG").gameObject.SetActive (false);
			gameObject.SetActive (false);
		}
		SceneLoader.LoadLevel("Game");
		yield break;
	}
}
