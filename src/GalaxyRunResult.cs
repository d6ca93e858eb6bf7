/*
 * Shows the result of a run: total score, UFO counts per level, and UFO, friend and special point
 * totals, all read from RefCache. Awake fills the labels, sets the four SpriteCountNumber
 * counters, and after eight frames asks AssetSweeper to unload unused assets unless it is already
 * running. Tapping the background finishes all four counters at once. The close button first
 * finishes them if the score counter has not reported completion; only a later press sets
 * "GalaxyRunResultView" and moves on. If that key already exists at Start, the counters are
 * finished after one frame, skipping the count-up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GalaxyRunResult : MonoBehaviour {
	private bool trigger = false;
	/// <summary>
	/// Set by the score counter's endOfCounter callback or by the first close press; the other
	/// three counters are not watched.
	/// </summary>
	private bool isCountfinish = false;
	private SpriteCountNumber score;
	private SpriteCountNumber ufoPoint;
	private SpriteCountNumber friendPointTotal;
	private SpriteCountNumber specialPointTotal;

	public GalaxyRunResult() {
	}

	private bool isCleared {
		get{ return RefCache.Get<object>("GalaxyClearedAchieveNo").ToInt() > 0; }
	}

	private void Awake() {
		UILabel explain = transform.FindChild("BG/Explain").GetComponent<UILabel>();
		explain.text = L10n.Format("※1回のひとりでランでゲットできるUFOptは最大{0}ptまでです。", string.Format("{0:#,0}", RefCache.Get<object>("GalaxyUfoPtCap").ToInt()));

		score = transform.FindChild("RecordPoint").GetComponent<SpriteCountNumber>();
		ufoPoint = transform.FindChild("list2/ScorePoint").GetComponent<SpriteCountNumber>();
		friendPointTotal = transform.FindChild("list3/ScorePoint").GetComponent<SpriteCountNumber>();
		specialPointTotal = transform.FindChild("list4/ScorePoint").GetComponent<SpriteCountNumber>();

		// Completion is tracked through the score counter alone.
		score.endOfCounter = CounterFinish;

		InitializeScore();
		InitializeUfoCount();
		InitializeScoreDetail();

		StartCoroutine("ResourcesUnloadUnusedAssets");
	}

	private void Start() {
		GameObject nextInput = transform.FindChild("BG").gameObject;
		GameObject btnClose = transform.FindChild("BtnClose").gameObject;
		
		UIEventListener.Get(nextInput).onClick = OnClickCounterFinish;
		UIEventListener.Get(btnClose).onClick = OnClickClose;

		if(RefCache.Contains("GalaxyRunResultView")) {
			StartCoroutine("CounterSkip");
		}
	}

	private void CounterFinish() {
		isCountfinish = true;
	}

	private void InitializeScore() {
		score.number = RefCache.Get<object>("GalaxyTotalPt").ToLong();
	}

	private void InitializeUfoCount() {
		UILabel lv1 = transform.FindChild("Ufo1/NumBg/Num").GetComponent<UILabel>();
		UILabel lv2 = transform.FindChild("Ufo2/NumBg/Num").GetComponent<UILabel>();
		UILabel lv3 = transform.FindChild("Ufo3/NumBg/Num").GetComponent<UILabel>();
		UILabel lv4 = transform.FindChild("Ufo4/NumBg/Num").GetComponent<UILabel>();

		lv1.text = string.Format("{0:#,0}体", RefCache.Get<object>("GalaxyLv1Count").ToString());
		lv2.text = string.Format("{0:#,0}体", RefCache.Get<object>("GalaxyLv2Count").ToString());
		lv3.text = string.Format("{0:#,0}体", RefCache.Get<object>("GalaxyLv3Count").ToString());
		lv4.text = string.Format("{0:#,0}体", RefCache.Get<object>("GalaxyLv4Count").ToString());
	}

	private void InitializeScoreDetail() {
		UILabel labelUfoCount = transform.FindChild("list1/plus").GetComponent<UILabel>();
		UILabel labelFriend = transform.FindChild("list3/plus").GetComponent<UILabel>();
		UILabel labelSpecial = transform.FindChild("list4/plus").GetComponent<UILabel>();

		// Sum of the four level counts: for example, 3 + 2 + 1 + 0 gives "6体".
		long ufoCount = RefCache.Get<object>("GalaxyLv1Count").ToLong() + RefCache.Get<object>("GalaxyLv2Count").ToLong() + RefCache.Get<object>("GalaxyLv3Count").ToLong() + RefCache.Get<object>("GalaxyLv4Count").ToLong();
		long friend = RefCache.Get<object>("GalaxyFriendPtPlus").ToLong();
		long special = RefCache.Get<object>("GalaxySpecialPtPlus").ToLong();

		labelUfoCount.text = L10n.Format("{0:#,0}体", ufoCount);
		// Zero or negative bonuses leave the label empty, while 150 gives "+150pt".
		labelFriend.text = friend <= 0 ? string.Empty : string.Format("+{0}pt", friend);
		labelSpecial.text = special <= 0 ? string.Empty : string.Format("+{0}pt", special);

		ufoPoint.number = RefCache.Get<object>("GalaxyUfoPt").ToLong();
		friendPointTotal.number = RefCache.Get<object>("GalaxyFriendPt").ToLong();
		specialPointTotal.number = RefCache.Get<object>("GalaxySpecialPt").ToLong();
	}

	/* Click */
	public void OnClickClose(GameObject go) {
		if(trigger) {
			return;
		}

		// The first press while counting only completes the counters. The dialog closes on the
		// next press.
		if(!isCountfinish) {
			// カウントが終わっていない。終わらせる。
			isCountfinish = true;
			OnClickCounterFinish(gameObject);
			return;
		}
		trigger = true;

		// Marks the result as seen, so Start skips the count-up the next time this view opens.
		RefCache.Set("GalaxyRunResultView", "1");
		RunDialogController.ShowDialog(gameObject);
	}

	private IEnumerator ResourcesUnloadUnusedAssets() {
		// Waits eight frames before unloading, and gives up if a sweep is already in progress.
		for(int i = 0;i < 8;i++) {
			yield return null;
		}
		if(AssetSweeper.isRunning) {
			// メモリ解放中だったので中止する
			yield break;
		}
		AssetSweeper.UnloadUnusedAssets();
		yield break;
	}

	private IEnumerator CounterSkip() {
		// Finishes the counters one frame after Start.
		yield return null;

		OnClickCounterFinish(gameObject);
		yield break;
	}

	public void OnClickCounterFinish(GameObject go) {
		score.CountFinish();
		ufoPoint.CountFinish();
		friendPointTotal.CountFinish();
		specialPointTotal.CountFinish();
	}
}
