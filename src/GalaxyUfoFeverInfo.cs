/*
 * Shows the countdown for a special event period, switching between a normal label and a fever
 * label and icon. It observes a CountDownTimer through the source property, whose setter detaches
 * from any previous timer before attaching to the new one. Start creates the timer, and OnDestroy
 * detaches it by assigning null. SetCountDown reads the target special time, refreshes the timer
 * to its next timestamp and chooses which label and icon are visible. OnNotify rewrites both
 * labels while time remains and calls SetCountDown again once the value reaches zero.
 */
using UnityEngine;
using System;

/// <summary>
/// 銀河イベント ＵＦＯフィーバー表示クラス
/// </summary>
public class GalaxyUfoFeverInfo : MonoBehaviour, IObserver {
	// UFOアイコン
	private UISprite spriteIcon;
	// ＵＦＯ通常時ラベル
	private UILabel labelNormal;
	// ＵＦＯフィーバー時ラベル
	private UILabel labelFever;
	// カウントダウンクラス格納用
	private CountDownTimer source__;

	//----------------------------------------
	// カウントダウン通知
	//----------------------------------------
	void IObserver.OnNotify() {
		// Both labels get the countdown text on every tick. Only the active one is visible, so
		// switching between them needs no extra text update.
		if(source.currentValue > 0) {
			// カウントダウンテキストを更新
			labelFever.text = L10n.Format("[ffd800]レインボーUFO出現率UP中！あと{0}[-]", Util.LastTimestampTextFromLastTime2((int)source.currentValue));
			labelNormal.text = L10n.Format("レインボーUFO出現率UPまで[ffd800]{0}[-]", Util.LastTimestampTextFromLastTime2((int)source.currentValue));
		} else {
			// スペシャル期間終了を考慮してカウントダウンテキストを更新
			SetCountDown();
		}
	}

	//----------------------------------------
	// カウントダウンクラス
	//----------------------------------------
	public CountDownTimer source {
		private get {
			return this.source__;
		}
		set {
			if (this.source__ != null)
			{
				this.source__.RemoveObserver(this);
				this.source__ = null;
			}

			if (value != null)
			{
				value.AddObserver(this);
				this.source__ = value;
			}
		}
	}

	//----------------------------------------
	// 生成 / 消滅
	//----------------------------------------
	private void Awake() {
		spriteIcon = this.transform.FindChild("BG/IconUfo").GetComponent<UISprite>();
		labelNormal = this.transform.FindChild("BG/Label").GetComponent<UILabel>();
		labelFever = this.transform.FindChild("BG/LabelFever").GetComponent<UILabel>();
	}

	private void Start() {
		// カウントダウンクラス生成
		this.source = new CountDownTimer();
		// カウントダウンテキスト更新
		SetCountDown();
	}

	//----------------------------------------
	// カウントダウン
	//----------------------------------------
	private void SetCountDown() {
		// UIを初期化
		labelNormal.text = string.Empty;
		// Text is cleared first, so when no special time is found the normal label is shown empty.
		labelFever.text = string.Empty;

		// ＵＦＯレインボー出現期間の終了時刻を取得
		GalaxySpecialtime sp = GalaxyData.TargetSpecialTime();
		if(sp != null) {
			// 取得したら、現在からの時間に変換
			this.source.Refresh(sp.NextTimeStamp());

			// レインボー出現期間中か
			if(sp.IsEnable() == true) {
				// During the active period the fever icon and label are shown and the method
				// returns early. Otherwise, including when sp is null, it falls through to the
				// normal display below.
				spriteIcon.spriteName = "result_ufoptTtl3Ico";
				labelNormal.gameObject.SetActive(false);
				labelFever.gameObject.SetActive(true);

				// 終了する処理に進む
				return;
			}
		}
		spriteIcon.spriteName = "result_ufoptTtl2Ico";
		labelFever.gameObject.SetActive(false);
		labelNormal.gameObject.SetActive(true);
	}

	private void OnDestroy() {
		this.source = null;
	}
}
