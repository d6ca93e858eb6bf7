/*
 * Shows a blinking bonus label once weekday bonus data is present and a bonus is running. Start
 * sets the label text. Update waits for a positive bonus_id, checks once, then stops checking.
 */
using UnityEngine;

/// <summary>
/// 曜日ボーナスUI表示.
/// </summary>
public class WeekdayBonusLabel : MonoBehaviour {

	public WeekdayBonusLabel() {
	}

  #region PrivateVariables
  // 点滅表示対象ターゲット
  GameObject blinkTarget;
  // ボーナスチェックポイント
  bool checkBonus = false;
  #endregion

  #region UnityMethods
  /// <summary>
  /// Start.
  /// </summary>
  void Start () {
    blinkTarget = this.gameObject.transform.FindChild("blinkLabel").gameObject;
    UILabel blinkLabel = blinkTarget.GetComponent<UILabel>();
    blinkLabel.text = L10n.Get("スゲーナタイム");
  }

  /// <summary>
  /// Update.
  /// </summary>
  void Update() {

    // ボーナス抽選が完了 = レスポンス結果取得済み
    if (!checkBonus){
      // ボーナス状況判定一致
      if (GameData.weekdayBonus.bonus_id > 0) {
        // Reached only once bonus_id is positive. checkBonus is set whether or not a bonus is
        // running, so the label can appear at most once for each component.
        if (GameData.weekdayBonus.isBonus(1)) {
          // 点滅対象を表示
          blinkTarget.SetActive(true);
        }
        // 判定済みに設定
        checkBonus = true;
      }
    }
  }
  #endregion
}
