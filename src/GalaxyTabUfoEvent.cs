/*
 * Drives the event tab. During the event it shows the live gauge and the log; after the event it
 * shows the aggregate or result period with a rewards button. RefreshGalaxy stores the data, wires
 * the click handlers once through Initialize, and lets Refresh pick a view. The gauge handlers
 * flip isUfoPtAll on every call, so clicks alternate between the shared and personal totals.
 * Because Refresh calls one of them, the first refresh shows the shared total. Every click passes
 * IsGalaxyButtonClick, and the detail, event and rewards buttons also consult the optional
 * IsClickEnable hook.
 */
using UnityEngine;
using System;

public class GalaxyTabUfoEvent : MonoBehaviour {

	/// <summary>
	/// Optional hook; when it is set and returns false, clicks that go through IsButtonClick are
	/// refused.
	/// </summary>
	public Func<bool, bool> IsClickEnable;

	public Action EventDisableFunc;

	private bool isInitialized = false;
	private bool isEventEnable = false;
	private bool isUfoPtAll = false;
	/// <summary>
	/// True while Refresh calls the gauge handlers itself, so the select sound is played only for
	/// real taps.
	/// </summary>
	private bool isNowRefresh = false;
	/// <summary>
	/// Cleared when the event button starts loading the scene; only Initialize sets it true.
	/// </summary>
	private bool isButtonEnable = false;

	private GalaxyData galaxyData;
	private GalaxyUfoGauge ufoGauge;
	private GalaxyUfoGaugeAfter ufoGaugeAfter;
	private GalaxyUfoOtherInfo ufoOtherInfo;

	public GalaxyTabUfoEvent() {
	}

	private void Initialize() {
		// Lookups and click wiring happen only on the first RefreshGalaxy.
		if(isInitialized) {
			return;
		}

		// Local
		ufoGauge = transform.FindChild("Event/UfoGauge").GetComponent<GalaxyUfoGauge>();
		ufoGaugeAfter = transform.FindChild("EventAfter/BG/UfoGauge").GetComponent<GalaxyUfoGaugeAfter>();
		ufoOtherInfo = transform.FindChild("Event/UfoOtherInfo").GetComponent<GalaxyUfoOtherInfo>();

		// Object
		GameObject myDetailButton = transform.FindChild("Event/ButtonDetail").gameObject;
		GameObject myPointButton = transform.FindChild("Event/UfoGauge").gameObject;
		GameObject allPointButton = transform.FindChild("EventAfter/BG/UfoGauge").gameObject;
		GameObject eventButton = transform.FindChild("Event/ButtonEventUfo").gameObject;

		// Click
		UIEventListener.Get(myDetailButton).onClick = OnClickDetail;
		UIEventListener.Get(myPointButton).onClick = OnClickUfoPt;
		UIEventListener.Get(allPointButton).onClick = OnClickUfoPtAfter;
		UIEventListener.Get(eventButton).onClick = OnClickEvent;

		// 初期化
		isButtonEnable = true;
		isInitialized = true;
	}

	public void RefreshGalaxy(GalaxyData data) {
		this.galaxyData = data;
		Initialize();

		Refresh();
	}

	private void Refresh() {
		// 今から更新するのでクリックは無視する
		isNowRefresh = true;

		// EventのGameObject
		GameObject eventView = transform.FindChild("Event").gameObject;
		GameObject eventViewAfter = transform.FindChild("EventAfter").gameObject;

		eventView.SetActive(false);
		eventViewAfter.SetActive(false);

		if(galaxyData.IsEventOpen()) {
			// UFOgoSSレイドボスイベント期間中
			// ===========================================
			eventView.SetActive(true);
			isEventEnable = true;

			// This call also flips isUfoPtAll, choosing which total appears first.
			OnClickUfoPt(gameObject);

			ufoOtherInfo.UpdateLog(galaxyData.eventLogs);
			// ===========================================
		} else {
			// UFOgoSSレイドボスイベント期間外
			// ===========================================
			EventAfter();
			eventViewAfter.SetActive(true);
			isEventEnable = false;

			OnClickUfoPtAfter(gameObject);
			// Notifies the owner that the event view is no longer active.
			if(EventDisableFunc != null) {
				EventDisableFunc();
			}
			// ===========================================
		}

		// クリック可能
		isNowRefresh = false;
	}

	private void EventAfter() {

		// イベント終了時のview
		UILabel ufoLabel1 = transform.FindChild("EventAfter/BG/Label1").GetComponent<UILabel>();
		UILabel ufoLabel2 = transform.FindChild("EventAfter/BG/Label2").GetComponent<UILabel>();

		if(galaxyData.IsAggregate()) {
			// 集計期間
			ufoLabel1.text = L10n.Get("集計期間");
			ufoLabel2.text = galaxyData.AggregatePeriod();
		} else {
			// 結果発表期間
			ufoLabel1.text = L10n.Get("結果発表期間");
			ufoLabel2.text = galaxyData.ResultPeriod();
		}

		GameObject res = transform.FindChild("EventAfter/BG/ButtonReward").gameObject;
		// Assigning onClick replaces the previous handler, so refreshing again does not stack
		// handlers.
		UIEventListener.Get(res).onClick = OpenRewardsAll;
	}

	private bool IsButtonClick() {
		if(!IsGalaxyButtonClick()) {
			return false;
		}

		// next(スケジュールボタンなど)
		if(IsClickEnable != null && !IsClickEnable(true)) {
			return false;
		}
		return true;
	}

	public bool IsGalaxyButtonClick() {
		if(!isInitialized) {
			// 初期化中のクリック
			return false;
		}
		if(!isButtonEnable) {
			// バトル画面に遷移するボタンが押された後
			return false;
		}

		return true;
	}

	private bool IsEventOpen() {
		// Checks again at click time: if the period has ended since the last refresh, the
		// after-event view is drawn and the click is rejected.
		if(!galaxyData.IsEventOpen()) {
			// イベント期間外になった、レスポンスが無いので更新する
			Refresh();
			return false;
		}

		return true;
	}

	/* クリック */
	public void OnClickDetail(GameObject go) {
		if(!IsButtonClick()) {
			return;
		}

		if(!IsEventOpen()) {
			return;
		}

		GameObject parent = GameObject.Find("PanelMenu");
		DialogController.Open(parent, "EventUfo/UfoTutorial", true);
		AudioUtil.PlaySingleVoice(AudioUtil.Words.SayDetail);
 
		// チュートリアルを見た情報を更新する
		galaxyData.ViewTutorial();
	}

	public void OnClickUfoPt(GameObject go) {
		if(!IsGalaxyButtonClick()) {
			return;
		}

		if(!IsEventOpen()) {
			return;
		}

		if(!isEventEnable) {
			// こちらのイベント終了分岐にくるのはおかしい
			return;
		}

		if(!isNowRefresh) {
			AudioPlayer.PlaySingleSE("Select");
		}

		if(isUfoPtAll) {
			// みんなのできごと
			GalaxyAchieveSelf nextSelf = galaxyData.GetAchieveSelfNext();
			GalaxyAchieveSelf nowSelf = galaxyData.GetAchieveSelfNow();
			// A missing current or next achievement is passed as a threshold of 0.
			ufoGauge.ShowSelf(galaxyData.pointSelf, (nowSelf == null ? 0 : nowSelf.thresholdPoint), (nextSelf == null ? 0 : nextSelf.thresholdPoint));

			isUfoPtAll = false;
		} else {
			// あなたのできごと
			GalaxyAchieveAll nextAll = galaxyData.GetAchieveAllNext();
			GalaxyAchieveAll nowAll = galaxyData.GetAchieveAllNow();
			ufoGauge.ShowAll(galaxyData.pointAll, (nowAll == null ? 0 : nowAll.thresholdPoint), (nextAll == null ? 0 : nextAll.thresholdPoint), galaxyData.isLastSpart);

			isUfoPtAll = true;
		}
	}

	public void OnClickUfoPtAfter(GameObject go) {
		if(!IsGalaxyButtonClick()) {
			return;
		}

		if(isEventEnable) {
			// こちらの開始分岐にくるのはおかしい
			return;
		}

		if(!isNowRefresh) {
			AudioPlayer.PlaySingleSE("Select");
		}

		if(isUfoPtAll) {
			// みんなのできごと
			ufoGaugeAfter.ShowSelf(galaxyData.pointSelf);

			isUfoPtAll = false;
		} else {
			// あなたのできごと
			ufoGaugeAfter.ShowAll(galaxyData.IsResultOpen(), galaxyData.pointAll);

			isUfoPtAll = true;
		}
	}

	public void OnClickEvent(GameObject go) {
		if(!IsButtonClick()) {
			return;
		}

		if(!IsEventOpen()) {
			return;
		}

		// 二回押せないように
		isButtonEnable = false;

		AudioUtil.PlayVoice(AudioUtil.Words.SayUfo);

		SceneLoader.LoadLevel("EventUfo");
	}

	// みんなのできごとclick(報酬一覧)
	public void OpenRewardsAll(GameObject go) {
		if(!IsButtonClick()) {
			return;
		}

		AudioUtil.PlaySingleVoice(AudioUtil.Words.SayGohoubi);
		GameObject parent = GameObject.Find("PanelMenu");
		
		GameObject obj = DialogController.Open(parent, "EventUfo/UfoReward", true);
		// The dialog's GalaxyReward sits on the child named DialogBase.childName, not on the
		// returned root.
		GalaxyReward reward = obj.transform.FindChild(DialogBase.childName).GetComponent<GalaxyReward>();

		reward.Initialize(galaxyData);
		reward.ShowAll();
	}
}
