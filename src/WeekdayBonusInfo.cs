/*
 * Fills in and shows the weekday bonus notice from GameData.weekdayBonus. isBonus asks that data
 * whether a bonus is running. Only if it is does Draw fill in the sprites, the rate, the next
 * ranking start and the bonus end time, and activate the panel.
 */
using UnityEngine;
using System;

/// <summary>
/// 曜日ボーナス情報.
/// </summary>
public class WeekdayBonusInfo : MonoBehaviour {

  public enum WeekDayId : int {
    Exp   = 1,  // 経験値UP
    Medal = 2,  // メダルUP
    Other = 3,  // その他
  }

	public WeekdayBonusInfo() {
	}

	#region Private Methods
	/// <summary>
	/// 曜日ボーナスイベント告知の描画 - 曜日情報.
	/// </summary>
	private void Draw() {
    // ID取得
    UISprite uiSprite = this.gameObject.transform.GetComponent<UISprite>();
    // The main sprite name is built from bonus_id, e.g. id 2 gives weekday_bonus_2.
    uiSprite.spriteName = String.Format("weekday_bonus_{0}", GameData.weekdayBonus.bonus_id);

    UISprite uiSpriteUpImg = this.gameObject.transform.FindChild("UpImg").GetComponent<UISprite>();
    UISprite uiSpriteTimeTextImg = this.gameObject.transform.FindChild("TimeTextImg").GetComponent<UISprite>();
    UISprite uiSpriteIntervalBG = this.gameObject.transform.FindChild("IntervalBG").GetComponent<UISprite>();

    // Only the experience bonus uses the experience sprites. Medal, other and any unknown id all
    // share the medal set.
    if (GameData.weekdayBonus.bonus_id == (int)WeekDayId.Exp) {
      // 経験値
      uiSpriteUpImg.spriteName = "weekday_expUP";
      uiSpriteTimeTextImg.spriteName = "weekday_sugeena";
      uiSpriteIntervalBG.spriteName = "mod_42";
    } else {
      // メダル&その他
      uiSpriteUpImg.spriteName = "weekday_medalUP";
      uiSpriteTimeTextImg.spriteName = "weekday_sugoidesu";
      uiSpriteIntervalBG.spriteName = "mod_43";
    }

    // 倍率
    GameObject rateObj = this.gameObject.transform.FindChild("RateUpBG/Rate").gameObject;
    UILabel rateLabel = rateObj.GetComponent<UILabel>();
    rateLabel.text = L10n.Format("{0}倍", new object[]{GameData.weekdayBonus.rate.ToString()});

    // 次回開始時刻
    UILabel startUillabel = this.gameObject.transform.FindChild("Title2").GetComponent<UILabel>();
    // Dates are formatted with localized patterns, so L10n decides the wording and the order of
    // month, day and time.
    startUillabel.text = GameData.weekdayBonus.next_ranking_start_at.ToString( L10n.Get("次回ランキングはM月d日H:mmスタート！"));

    // 終了時刻
    UILabel endUillabel = this.gameObject.transform.FindChild("IntervalBG/Interval").GetComponent<UILabel>();
    endUillabel.text = GameData.weekdayBonus.bonus_end_at.ToString(L10n.Get("M月d日 H:mmまで"));

    this.gameObject.SetActive(true);
	}
	#endregion

	#region Public Methods
  /// <summary>
  /// ボーナス中かどうか
  /// </summary>
  /// <returns>true:ボーナス中</returns>
  public bool isBonus(){
     // When the check fails, nothing is drawn and the panel keeps its current active state.
     if (GameData.weekdayBonus.isBonus(0))
    {
      Draw();
      return true;
    }
    return false;
   }
	#endregion
}
