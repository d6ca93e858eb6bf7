/*
 * Fills a progress gauge with either the shared or the player's own point progress toward the next
 * reward. Both public Show methods first call Initialize, which looks up child objects only once
 * behind isInitialized, and then toggle the matching icon. PointResult sets the slider fraction
 * and the remaining-points label, or shows a completion message when there is no next goal.
 */
using UnityEngine;

/// <summary>
/// 銀河イベントトップ ＵＦＯゲージ
/// </summary>
public class GalaxyUfoGauge : MonoBehaviour {

	// 初期化済みフラグ
	bool isInitialized = false;

	// 全体アイコン
	GameObject iConAll;
	// セルフアイコン
	GameObject iConSelf;
	// スライダー
	UISlider slider;
	// 現在ポイント
	UILabel labelPt;
	
	//----------------------------------------
	// 初期化
	//----------------------------------------
	private void Initialize() {
		if(isInitialized == true) {
			return;
		}
		iConAll = transform.FindChild("BG/IconAll").gameObject;
		iConSelf = transform.FindChild("BG/IconOne").gameObject;
		slider = this.transform.FindChild("BG/Event/Slider").GetComponent<UISlider>();
		labelPt = this.transform.FindChild("BG/Event/Label").GetComponent<UILabel>();
		slider.value = 0.0f;

		isInitialized = true;
	}

	//----------------------------------------
	// 全体ゲージ表示
	//----------------------------------------
	public void ShowAll(long nowPt, long nextStartPt, long nextEndPt, bool isLastSpart) {
		Initialize();

		iConSelf.SetActive(false);
		iConAll.SetActive(true);

		// In the last spurt the slider is hidden and only a message is shown. The other ShowAll
		// branches do not reactivate the slider; only ShowSelf turns it back on.
		if(isLastSpart == true) {
			slider.gameObject.SetActive(false);
			labelPt.text = L10n.Get("終了まであと少し！みんなでUFOをたいじしよう！");
		} else {
			if(nowPt == 0L) {
				// ポイントが０なら集計中
				slider.value = 0.0f;
				labelPt.text = L10n.Get("--- 集計中 ---");
			} else {
				// 集計結果が存在しているので、データを埋める
				PointResult(nowPt, nextStartPt, nextEndPt);
			}
		}
	}

	//----------------------------------------
	// 自分ゲージ表示
	//----------------------------------------
	public void ShowSelf(long nowPt, long nextStartPt, long nextEndPt) {
		Initialize();

		iConAll.SetActive(false);
		iConSelf.SetActive(true);
		slider.gameObject.SetActive(true);

		PointResult(nowPt, nextStartPt, nextEndPt);
	}

	//----------------------------------------
	// スライダー & ポイント表記
	//----------------------------------------
	private void PointResult(long nowPt, long nextStartPt, long nextEndPt) {

		// 終了ポイント情報があるならゲージ表示
		if(nextEndPt > 0) {
			//ゲージの表示(始点のポイントが0未満になる場合は0にする)
			long startPt = (long)Mathf.Max(0.0f, nowPt - nextStartPt);
			// maxPt is the number of points still needed to reach nextEndPt.
			long maxPt = nextEndPt - nowPt;

			// This is the fraction through the current band. With start 1000, end 2000 and now
			// 1450, integer division gives 450*100/1000 = 45, so the slider reads 0.45. A point
			// total at or below the band start keeps the slider at 0.
			if(startPt == 0) {
				slider.value = 0.0f;
			} else {
				// UISlider.valueでは2桁までをあつかうので、floatで小数点を取り出してから計算する
				slider.value = Mathf.Floor((float)(startPt * 100 / (nextEndPt - nextStartPt))) / 100f;
			}

			labelPt.text = L10n.Format("次のごほうびまで [ffd800]{0:#,0}pt[-]", maxPt);

		} else {
			// 終了ポイントがない（nextEndPt = -1）場合は全Stageクリアなので、終点ポイントを埋める
			slider.value = 1.0f;
			labelPt.text = L10n.Get("スペシャルごほうびゲットおめでとう！");
		}
	}
}
