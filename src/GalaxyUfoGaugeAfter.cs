/*
 * Shows points after the event ends, either the shared total or the player's own, on a single
 * label. Initialize looks up the child objects once, and each Show method toggles the matching
 * icon before writing the text.
 */
using UnityEngine;

/// <summary>
/// 銀河イベントトップ ＵＦＯゲージ (終了後集計中表示)
/// </summary>
public class GalaxyUfoGaugeAfter : MonoBehaviour {

	// 初期化済みフラグ
	bool isInitialized = false;

	// 全体アイコン
	GameObject iConAll;
	// セルフアイコン
	GameObject iConSelf;
	// 現在ポイント
	UILabel labelPt;
	// 全体ポイント
	UILabel labelPtAll;
	// セルフポイント
	UILabel labelPtSelf;
	
	//----------------------------------------
	// 初期化
	//----------------------------------------
	private void Initialize() {
		if(isInitialized == true) {
			return;
		}
		iConAll = transform.FindChild("BG/IconAll").gameObject;
		iConSelf = transform.FindChild("BG/IconOne").gameObject;
		labelPt = this.transform.FindChild("BG/Label").GetComponent<UILabel>();

		isInitialized = true;
	}

	//----------------------------------------
	// 全体ポイント表示
	//----------------------------------------
	public void ShowAll(bool isResult, long nowPt) {
		Initialize();

		iConSelf.SetActive(false);
		iConAll.SetActive(true);

		// For the shared view, isResult false shows a tallying message instead of the number. The
		// player's own view always shows the number, with thousands separators such as 12,345pt.
		if(isResult == true) {
			labelPt.text = string.Format("[ffd800]{0:#,0}pt[-]", nowPt);
		} else {
			labelPt.text = L10n.Get("集計中！結果をお楽しみに！");
		}
	}

	//----------------------------------------
	// セルフポイント表示
	//----------------------------------------
	public void ShowSelf(long nowPt) {
		Initialize();

		iConAll.SetActive(false);
		iConSelf.SetActive(true);

		labelPt.text = string.Format("[ffd800]{0:#,0}pt[-]", nowPt);
	}
}
