/*
 * Builds the run result screen from values left in RefCache under "runResult..." keys: score
 * counters, hi-score, rank bonus, EXP and medal rows, event mission and weekday bonus badges.
 * Counters animate until EndOfCounter, or until CountExit forces them to finish; both set a
 * RefCache skip flag, so a later instance started while the flag is set jumps straight to the end
 * state. Buttons 1, 5 and 6 share one guard and hand control to RunDialogController, which
 * destroys this object. A new-record badge fades in, then starts its particle effect and a
 * spinning flash.
 */
using UnityEngine;
using System.Collections;

public class ResultController : MonoBehaviour
{
	/// <summary>
	/// Every Initialize call looks up a fixed child path, so renaming a child in the prefab breaks
	/// it with a null reference; CountExit needs the renderers assigned here.
	/// </summary>
	void Awake ()
	{
		InitializeTotalScore();
		InitializeHiScore();
		InitializeCurrentScore();
		InitializeRankBonus();
		InitializeExp();
		InitializeMedal();
		InitializeEventMission();
		InitializeWeekDayBonus();
		
		// The banner shown here is hidden and destroyed by OnClickButton1 before this screen
		// leaves.
		AdMob.RequestBanner (AdMob.AdType.ResultBanner);
	}
	
	void Start ()
	{
		AdMob.LoadInter (AdMob.AdType.AloneResultInter);
		
		// The flag lives in RefCache rather than on this instance, so it lasts as long as that
		// cache entry does.
		if (isSkipAnimation) {
			SkipAnimation ();
		}
	}
	
	public void OnClickButton1 ()
	{
		// trigger is never reset in this class, so once any of buttons 1, 5 or 6 has been clicked,
		// further clicks do nothing.
		if (trigger) {
			return;
		}
		trigger = true;
		
		AdMob.HideBanner (AdMob.AdType.ResultBanner);
		AdMob.DestroyBanner (AdMob.AdType.ResultBanner);
		
		// With nothing stacked or queued, ShowDialog destroys this object, runs the registered
		// last-dialog callback and clears the dialog state.
		RunDialogController.ShowDialog (gameObject);
	}

	public void OnClickButton5 ()
	{
		if (trigger) {
			return;
		}
		trigger = true;
		
		if (isActiveEventMission) {
			// This flag is handed to the EventMissionScore dialog through RefCache; Push puts that
			// dialog on top so it opens next.
			RefCache.Set ("EventMissionScoreController.usingGoogleAdMob.ToString", true.ToString ());
			RunDialogController.Push ("RunDialog/EventMissionScore");
			RunDialogController.ShowDialog (gameObject);
		}
	}

	public void OnClickButton6 ()
	{
		if (trigger) {
			return;
		}
		trigger = true;
		
		// ResultShareController reads these two keys and removes them in its OnDestroy.
		RefCache.Set ("ResultShareController.isScoreUpdate.ToString", isNewRecord.ToString ());
		RefCache.Set ("ResultShareController.UsedGoogleAdMob.ToString", true.ToString ());
		RunDialogController.Push ("RunDialog/ResultShare");
		RunDialogController.ShowDialog (gameObject);
	}
	
	public void EndOfCounter ()
	{	
		if (isNewRecord) {
			TweenAlpha tweenAlpha = transform.Find ("newrecord_badge").GetComponent<TweenAlpha> ();
			// The particle starts only after the badge fade-in finishes.
			tweenAlpha.SetOnFinished (ParticleAction);
			tweenAlpha.gameObject.SetActive (true);
			
			Rotation360 (transform.Find ("newrecord_badge/flash"));
		}
		
		transform.Find ("CountExiter").gameObject.SetActive (false);
		isSkipAnimation = true;
	}
	
	public void CountExit ()
	{	
		// The plus renderers exist only when their bonus was positive, which is why they are the
		// only ones null-checked.
		totalScoreRenderer.CountFinish ();
		currentScoreRenderer.CountFinish ();
		rankBonusRateRenderer.CountFinish ();
		rankBonusScoreRenderer.CountFinish ();
		expRenderer.CountFinish ();
		medalRenderer.CountFinish ();
		if (addExpRenderer != null) {
			addExpRenderer.CountFinish ();
		}
		if (addMedalRenderer != null) {
			addMedalRenderer.CountFinish ();
		}
		
		transform.Find ("CountExiter").gameObject.SetActive (false);
		isSkipAnimation = true;
		
		// Runs after the counters finish, so the unload is delayed by the coroutine's eight-frame
		// wait.
		StartCoroutine ("ResourcesUnloadUnusedAssets");
	}

	SpriteCountNumber totalScoreRenderer;

	void InitializeTotalScore ()
	{
		totalScoreRenderer = transform.Find ("RecordPoint").GetComponent<SpriteCountNumber> ();
		totalScoreRenderer.number = RefCache.Get<object> ("runResultResultRecord").ToLong ();
	}
	
	SpriteNumber hiScoreRenderer;

	void InitializeHiScore ()
	{
		hiScoreRenderer = transform.Find ("MaxRecordPoint").GetComponent<SpriteNumber> ();
		hiScoreRenderer.number = RefCache.Get<object> ("runResultMaxRecord").ToLong ();
	}

	SpriteCountNumber currentScoreRenderer;

	void InitializeCurrentScore ()
	{
		currentScoreRenderer = transform.Find ("list1/ScorePoint").GetComponent<SpriteCountNumber> ();
		currentScoreRenderer.number = RefCache.Get<object> ("runResultScore").ToLong ();
	}

	SpriteCountNumber rankBonusRateRenderer;
	SpriteCountNumber rankBonusScoreRenderer;

	void InitializeRankBonus ()
	{
		rankBonusRateRenderer = transform.Find ("list2/RankBonusRate").GetComponent<SpriteCountNumber> ();
		rankBonusRateRenderer.number = RefCache.Get<object> ("runResultRankBonusRate").ToInt ();
		rankBonusScoreRenderer = transform.Find ("list2/RankBonusPoint").GetComponent<SpriteCountNumber> ();
		rankBonusScoreRenderer.number = RefCache.Get<object> ("runResultRankBonus").ToLong ();	
	}

	SpriteCountNumber expRenderer;
	SpriteCountNumber addExpRenderer;

	void InitializeExp ()
	{	
		expRenderer = transform.Find ("list3/ExpAmount").GetComponent<SpriteCountNumber> ();
		expRenderer.number = RefCache.Get<object> ("runResultExp").ToInt ();
		
		int plusExp = RefCache.Get<object> ("runResultPlusExp").ToInt ();
		// A positive bonus fills the plus label; otherwise the base amount moves to x = 161 and
		// the empty plus label is hidden.
		if (plusExp > 0) {
			// EXPブーストの加算EXPがある場合は獲得EXPをシフト
			addExpRenderer = transform.Find ("list3/PlusExpAmount").GetComponent<SpriteCountNumber> ();
			addExpRenderer.number = plusExp;
		} else {
			Transform tr = expRenderer.transform;
			Vector3 pos = tr.localPosition;
			pos.x = 161;
			tr.localPosition = pos;
			transform.Find ("list3/PlusExpAmount").gameObject.SetActive (false);
		}
	}

	SpriteCountNumber medalRenderer;
	SpriteCountNumber addMedalRenderer;

	void InitializeMedal ()
	{	
		medalRenderer = transform.Find ("list4/MedalAmount").GetComponent<SpriteCountNumber> ();
		medalRenderer.number = RefCache.Get<object> ("runResultMedal").ToInt ();
		
		int plusMedal = RefCache.Get<object> ("runResultPlusMedal").ToInt ();
		if (plusMedal > 0) {
			// EXPブーストの加算Medalがある場合は獲得Medalをシフト
			addMedalRenderer = transform.Find ("list4/PlusMedalAmount").GetComponent<SpriteCountNumber> ();
			addMedalRenderer.number = plusMedal;
		} else {
			Transform tr = medalRenderer.transform;
			Vector3 pos = tr.localPosition;
			pos.x = 161;
			tr.localPosition = pos;
			transform.Find ("list4/PlusMedalAmount").gameObject.SetActive (false);
		}
	}

	void InitializeEventMission ()
	{
		// Without an active event mission, the score panel stays hidden and the two blocks sit
		// symmetrically at x = ±150.
		if (isActiveEventMission) {
			// イベント進行中はイベント達成上の表示
			transform.Find ("EventMissionScore").gameObject.SetActive (true);
		} else {
			// イベント非進行中はBOXと経験値表示位置を調整
			transform.Find ("next_l").localPosition = new Vector3 (150, -106, 0);
			transform.Find ("Empiricalvalue").localPosition = new Vector3 (-150, -106, 0);
		}
	}

	void InitializeWeekDayBonus ()
	{
		// Continues only when isBonus reports true for the None id; bonus ids other than Exp and
		// Medal then show nothing.
		if (!GameData.weekdayBonus.isBonus ((int)WeekdayBonus.BonusIdType.None)) {
			return;
		}

		switch ((WeekdayBonus.BonusIdType)GameData.weekdayBonus.bonus_id) {

		// 经验值
		case WeekdayBonus.BonusIdType.Exp:
			UILabel expBonusLabel = transform.Find ("list3/WeekdayBonus/Rate").GetComponent<UILabel> ();
			// For example, a rate of 2 formats as "2倍" in the EXP row's badge.
			expBonusLabel.text = L10n.Format ("{0}倍", GameData.weekdayBonus.rate);

			transform.Find ("list3/WeekdayBonus").gameObject.SetActive (true);
			break;

		// 王冠
		case WeekdayBonus.BonusIdType.Medal:
			UILabel medalBonusLabel = transform.Find ("list4/WeekdayBonus/Rate").GetComponent<UILabel> ();
			medalBonusLabel.text = L10n.Format ("{0}倍", GameData.weekdayBonus.rate);

			transform.Find ("list4/WeekdayBonus").gameObject.SetActive (true);
			break;
		}
	}

	bool isActiveEventMission {
		get {
			return RefCache.Get<string> ("runEventMissionIsScore").ToBool ();
		}
	}

	bool isNewRecord {
		get {
			return RefCache.Get<string> ("runResultIsScoreUpdate").ToBool ();
		}
	}

	bool isSkipAnimation {
		get {
			// Checking Contains first means a missing key reads as false instead of being passed
			// to Get.
			return RefCache.Contains ("ResultController.skipAnimation") && RefCache.Get<string> ("ResultController.skipAnimation").ToBool ();
		}
		set {
			RefCache.Set ("ResultController.skipAnimation", value.ToString ());
		}
	}	
	
	void ParticleAction ()
	{
		GameObject particle = transform.Find ("newrecord_badge/particleLight").gameObject;
		// Putting the particle on the NGUIPanel sorting layer with order 2 decides where it draws
		// relative to other renderers on that layer.
		particle.GetComponent<Renderer> ().sortingLayerName = "NGUIPanel";
		particle.GetComponent<Renderer> ().sortingOrder = 2;
		particle.SetActive (true);
	}

	const float RotateDuration = 6;
	/// <summary>
	/// 360 / 6 gives 60 degrees per second, one full turn every six seconds.
	/// </summary>
	const float DegreePerSec = 360f / RotateDuration;

	void Rotation360 (Transform target)
	{
		// The previous rotation is stopped first, so at most one loop drives the flash.
		StopCoroutine ("Rotation360Impl");
		StartCoroutine ("Rotation360Impl", target);
	}

	IEnumerator Rotation360Impl (Transform target)
	{
		while (true) {
			// The angle comes from real time since startup, not from an accumulated delta; at 3
			// seconds it is 180°, so it ignores timeScale and does not start from zero.
			float degree = DegreePerSec * Time.realtimeSinceStartup;
			target.localRotation = Quaternion.Euler (0, 0, degree);
			
			yield return null;
		}
	}
	
	bool trigger;
	
	void SkipAnimation ()
	{
		StartCoroutine ("SkipAnimationImpl");
	}
	
	IEnumerator SkipAnimationImpl ()
	{
		// Waits one frame before forcing the end state.
		yield return null;
		
		CountExit ();
		// A tweenFactor of 1 puts each badge tween at its final state, without playing it.
		transform.Find ("newrecord_badge").GetComponent<TweenScale> ().tweenFactor = 1;
		transform.Find ("newrecord_badge/flash").GetComponent<TweenAlpha> ().tweenFactor = 1;
		transform.Find ("newrecord_badge/flash").GetComponent<TweenScale> ().tweenFactor = 1;
        }
	
	IEnumerator ResourcesUnloadUnusedAssets ()
	{
		// Eight frames pass before the sweep; it is skipped if a sweep is already running.
		for (int i = 0; i < 8; ++i) {
			yield return null;
		}
		
		if (AssetSweeper.isRunning) {
			yield break;
		}
        
		AssetSweeper.UnloadUnusedAssets ();
	}
}
