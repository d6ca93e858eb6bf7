/*
 * Cycles through a list of log entries, each drawn as a costume icon and a text, in a current row
 * and a preview row. UpdateLog replaces the list and raises isUpdateLog. The RefreshLog coroutine,
 * started in Start, shows one entry every 5 seconds and restarts from the first entry once the
 * flag is raised. It checks again every 3 seconds while the list is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 銀河イベントＵＦＯお手伝い状況表示クラス
/// </summary>
public class GalaxyUfoOtherInfo : MonoBehaviour {
	// 他人のログ格納済み
	bool isUpdateLog = false;
	// 現在表示しているログ
	List<Dictionary<string,object>> listLog = new List<Dictionary<string,object>>();
	// コスプレアイコン表示領域
	GameObject listView;
	// コスプレアイコン次回表示領域
	GameObject listNext;

	//----------------------------------------
	// 生成 / 消滅
	//----------------------------------------
	private void Start() {
		listView = this.transform.FindChild("ScrollView/ListView").gameObject;
		listNext = this.transform.FindChild("ScrollView/ListNext").gameObject;
		StartCoroutine("RefreshLog");
	}

	//----------------------------------------
	// ログ情報記録
	//----------------------------------------
	public void UpdateLog(List<object> listLog__) {
		// Each element must be a Dictionary<string,object> holding "card_id" and "body", or the
		// cast throws InvalidCastException.
		listLog = listLog__.ConvertAll(l => (Dictionary<string,object>)l);
		isUpdateLog = true;
	}

	//----------------------------------------
	// ログ表示
	//----------------------------------------
	private IEnumerator RefreshLog() {
		GameObject iconView = this.listView.transform.FindChild("CosplayIconSprite").gameObject;
		UILabel labelView = this.listView.transform.FindChild("BG/LabelTips").GetComponent<UILabel>();
		GameObject iconNext = this.listNext.transform.FindChild("CosplayIconSprite").gameObject;
		UILabel labelNext = this.listNext.transform.FindChild("BG/LabelTips").GetComponent<UILabel>();


		while(true) {
			// ログ状態フラグ更新
			this.isUpdateLog = false;

			// 表示する対称がある
			if (listLog.Count > 0) {
				int counter = 0;
				// The preview row shows the entry after the current one, wrapping to index 0, so 3
				// entries give the pairs 0/1, 1/2 and 2/0. A new log is picked up only after the
				// current 5 second wait ends.
				while(this.isUpdateLog == false) {
					// 現在ログの描画
					AtlasChangeCosplay.DrawCosplayId(iconView, listLog[counter]["card_id"].ToInt(), AtlasChangeCosplay.TYPE.Icon);
					labelView.text = listLog[counter]["body"].ToString();

					// カウンタを進める
					counter++;
					if (counter >= listLog.Count) {
						counter = 0;
					}

					// 次回予告ログを描画
					AtlasChangeCosplay.DrawCosplayId(iconNext, listLog[counter]["card_id"].ToInt(), AtlasChangeCosplay.TYPE.Icon);
					labelNext.text = listLog[counter]["body"].ToString();
					// 5秒待機
					yield return new WaitForSeconds(5.0f);
				}
			}

			// Updateまで待機
			yield return new WaitForSeconds(3.0f);
		}
	}
}
