/*
 * Turns one server response of the UFO event into typed fields: the schedule, points, reward
 * progress and flags. It also loads the total and personal reward tables from master data. The
 * four times bound three back-to-back, half-open phases (open, aggregate, result), each tested
 * against Util.DateTimeNow. Reward lookups match the stored reward numbers against the "no" column
 * of those tables. The tutorial flag is stored per event number in GamePlayerPrefs. The numbers
 * read here must be present and parse, or the constructor throws.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using System;

/*
 * UFOイベント（銀河覇者）状況データ
 */
public class GalaxyData
{
	// イベントNO
	public int eventNo { get; private set; }
	// イベント開始
	public DateTime startAt { get; private set; }
	// イベント終了
	public DateTime endAt { get; private set; }
	// 終了待ち終了
	public DateTime aggregateEndAt { get; private set; }
	// 結果表示終了
	public DateTime resultEndAt { get; private set; }
	// ラストスパート中か
	public bool isLastSpart { get; private set; }
	// 全体ポイント
	public long pointAll { get; private set; }
	// 個人ポイント
	public long pointSelf { get; private set; }
	// 全ての全体ごほうびを入手済み
	public bool achieveAllClear { get; private set; }
	// 現在獲得済みの全体ごほうびNO
	public int achieveNoAll { get; private set; }
	// 現在獲得済みの個人ごほうびNO
	public int achieveNoSelf { get; private set; }
	// 終了後の最終結果が出たか
	public bool eventLastResult { get; private set; }
	// 結果記録（告知用）
	public List<object> eventLogs { get; private set; }
	// イベントに参加する為の最低ポイント
	public int joinEventMinPoint { get; private set; }
	// プラスで付与されるポイント
	public int friendPlusPoint { get; private set; }
	// 現在の全体ごほうび状況
	public int achieveNoAllBest { get; private set; }
	/// <summary>
	/// Highest "no" in the personal master list, like the total counterpart above: the table's
	/// maximum, not the player's progress.
	/// </summary>
	public int achieveNoSelfBest { get; private set; }
	// リスト
	public List<Dictionary<string,string>> achievesAll { get; private set; }
	/// <summary>
	/// Personal reward rows from master data, searched by GetAchieveSelf.
	/// </summary>
	public List<Dictionary<string,string>> achievesSelf { get; private set; }

	// データ
	public GalaxyData (Dictionary<string,object> data__)
	{
		// The indexer throws KeyNotFoundException when a key is missing, so every key read this
		// way must be in the response.
		eventNo = data__["galaxy_event_no"].ToInt();
		// DateTime.Parse reads these strings with the current culture; startAt, endAt,
		// aggregateEndAt and resultEndAt are expected in that order for the phase checks to line
		// up.
		startAt = DateTime.Parse(data__["galaxy_start_at"].ToString());
		endAt = DateTime.Parse(data__["galaxy_end_at"].ToString());
		aggregateEndAt = DateTime.Parse(data__["galaxy_aggregate_end_at"].ToString());
		resultEndAt = DateTime.Parse(data__["galaxy_result_end_at"].ToString());
		// The predicate accepts only a value whose string form is exactly "1".
		isLastSpart = data__.IsMatch("galaxy_last_spart", v => v.ToString()=="1");
		// Direct cast: the value must already be a List<object>, or an InvalidCastException is
		// thrown.
		eventLogs = (List<object>)data__["galaxy_logs"];
		joinEventMinPoint = data__["galaxy_join_event_min_point"].ToInt();
		friendPlusPoint = data__["galaxy_friend_plus_point"].ToInt();

		// Parsed as long from the string form because totals can pass int range; ValidateData
		// clamps them afterwards.
		pointAll = long.Parse(data__["galaxy_point_all"].ToString());
		pointSelf = long.Parse(data__["galaxy_point_self"].ToString());
		achieveAllClear = data__.IsMatch("galaxy_achieve_all_clear", v => v.ToString()=="1");
		achieveNoAll = data__["galaxy_achieve_no_all"].ToInt();
		achieveNoSelf = data__["galaxy_achieve_no_self"].ToInt();
		eventLastResult = data__.IsMatch("galaxy_last_result", v => v.ToString()=="1");

		
		
		// 全てのごほうびリスト
		achievesAll = GameData.masterData.GetList("galaxy_achieve_all");
		// The largest reward number in the table; Max throws on an empty sequence, so the list
		// must hold at least one row.
		achieveNoAllBest = achievesAll.Select(m => m["no"].ToInt()).Max();
		// 全てのごほうびリスト
		achievesSelf = GameData.masterData.GetList("galaxy_achieve_self");
		achieveNoSelfBest = achievesSelf.Select(m => m["no"].ToInt()).Max();
		
		
		// 表示上限（12ケタ）を超えないよう、範囲チェックしておく
		ValidateData();
	}

	/// <summary>
	/// Called last in the constructor, after both point totals are set.
	/// </summary>
	private void ValidateData()
	{
		// Twelve nines, the largest value the 12-digit display holds; for example, a total of
		// 1,234,567,890,123 is stored as 999,999,999,999. Only the upper bound is enforced.
		long max = 999999999999L;

		if (pointAll > max) pointAll = max;
		if (pointSelf > max) pointSelf = max;
	}

	//==========================================================
	// イベント情報
	//==========================================================

	public bool IsEventEnable()
	{
		// The three windows are half-open and meet end to end, so when the times are in order this
		// equals startAt <= now < resultEndAt.
		if (IsResultOpen()) {
			return true;
		}
		if (IsAggregate()) {
			return true;
		}
		if (IsEventOpen()) {
			return true;
		}
		return false;
	}

	public bool IsEventOpen()
	{
		DateTime nowDateTime = Util.DateTimeNow();
		// Half-open: at now == endAt this is false and IsAggregate is true, so a boundary instant
		// belongs to only one phase.
		return nowDateTime >= startAt && endAt > nowDateTime;
	}

	public bool IsAggregate()
	{
		DateTime nowDateTime = Util.DateTimeNow();
		return nowDateTime >= endAt && aggregateEndAt > nowDateTime;
	}

	public bool IsResultOpen()
	{
		DateTime nowDateTime = Util.DateTimeNow();
		return nowDateTime >= aggregateEndAt && resultEndAt > nowDateTime;
	}

	// 参加可能かチェック
	public bool IsJoinEvent ()
	{
		// Personal points must reach the minimum; at exactly joinEventMinPoint the player can
		// join.
		return pointSelf >= joinEventMinPoint;
	}

	// ---------- 期間表示

	public string EventPeriod()
	{
		// The ja-JP culture makes the ddd weekday abbreviation Japanese regardless of the device
		// culture.
		return string.Format("{0}\u0008〜{1}まで",
		                     startAt.ToString("M/d(ddd)H:mm", new System.Globalization.CultureInfo("ja-JP")),
							 endAt.ToString("M/d(ddd)H:mm", new System.Globalization.CultureInfo("ja-JP"))
							 );
	}

	public string AggregatePeriod()
	{
		return string.Format("{0}\u0008〜{1}まで",
		                     endAt.ToString("M/d(ddd)H:mm", new System.Globalization.CultureInfo("ja-JP")),
							 aggregateEndAt.ToString("M/d(ddd)H:mm", new System.Globalization.CultureInfo("ja-JP"))
							 );
	}

	public string ResultPeriod()
	{
		return string.Format("{0}\u0008〜{1}まで",
		                     aggregateEndAt.ToString("M/d(ddd)H:mm", new System.Globalization.CultureInfo("ja-JP")),
							 resultEndAt.ToString("M/d(ddd)H:mm", new System.Globalization.CultureInfo("ja-JP"))
							 );
	}


	//==========================================================
	// 全体ごほうび
	//==========================================================
	public GalaxyAchieveAll GetAchieveAll(int achieveNo)
	{
		// Compares the "no" column as text with achieveNo.ToString(), and returns null when no row
		// has that number.
		Dictionary<string,string> row = achievesAll.Find(m => m["no"]==achieveNo.ToString());
		return (row != null) ? (GalaxyAchieveAll)row : null;
	}
	public GalaxyAchieveAll GetAchieveAllNow()
	{
		return GetAchieveAll(achieveNoAll);
	}
	public GalaxyAchieveAll GetAchieveAllNext()
	{
		// Null once achieveNoAll is the table's highest number; the panel reads that as every
		// total reward earned.
		return GetAchieveAll(achieveNoAll+1);
	}
	public GalaxyAchieveAll GetAchieveAllBest()
	{
		return GetAchieveAll(achieveNoAllBest);
	}
	
	
	//==========================================================
	// 個人ごほうび
	//==========================================================
	public GalaxyAchieveSelf GetAchieveSelf(int achieveNo)
	{
		Dictionary<string,string> row = achievesSelf.Find(m => m["no"]==achieveNo.ToString());
		return (row != null) ? (GalaxyAchieveSelf)row : null;
	}
	public GalaxyAchieveSelf GetAchieveSelfNow()
	{
		return GetAchieveSelf(achieveNoSelf);
	}
	public GalaxyAchieveSelf GetAchieveSelfNext()
	{
		return GetAchieveSelf(achieveNoSelf+1);
	}
	public GalaxyAchieveSelf GetAchieveSelfBest()
	{
		return GetAchieveSelf(achieveNoSelfBest);
	}

	// おすすめコスプレの判定
	public bool IsNeedRecommendCosplay ()
	{
		bool hasCosplay = false;
		bool setCosplay = false;
		List<Dictionary<string,string>> galaxyRecommend = GameData.masterData.GetList("galaxy_recommend");
		int setCosplayId = GameData.userData.GetInt(Api.Key.EquipCardID);
		List<Dictionary<string,object>> cardList = GameData.userData.GetList(Api.Key.Card);

		if (galaxyRecommend == null) {
			return false;
		}
		// Breaks as soon as the equipped card is a recommended one, which yields false. Otherwise
		// it keeps looking for an owned recommended card, so the result is true only when one is
		// owned and none is equipped.
		foreach (GalaxyRecommend recommend in galaxyRecommend) {
			if (setCosplayId == recommend.mainId) {
				setCosplay = true;
				break;
			}
			Dictionary<string,object> recommendCard = cardList.Find(d => d["id"].ToString()==recommend.mainId.ToString());
			if (recommendCard != null) {
				hasCosplay = true;
			}
		}
		if (setCosplay) {
			return false;
		}
		if (!hasCosplay) {
			return false;
		}
		return true;
	}

	public static GalaxySpecialtime TargetSpecialTime ()
	{
		List<Dictionary<string,string>> specialTimeList = GameData.masterData.GetList("galaxy_specialtime");
		if (specialTimeList != null) {
			// Picks the entry with the earliest startAtUnixTime; First throws if the list is
			// empty, so null comes back only when the list itself is null.
			return specialTimeList.ConvertAll ((Dictionary<string,string> m) => {
				return (GalaxySpecialtime)m;
			}).OrderBy(st => st.startAtUnixTime).First();
		}
		return null;
	}

	/**
	 * チュートリアル表示
	 */
	private string ViewTutorialKey()
	{
		// Includes the event number, so a new event shows the tutorial again.
		return string.Format("{0}_{1}", GamePlayerPrefs.GalaxyTutorial, eventNo );
	}
	public bool IsViewTutorial ()
	{
		return GamePlayerPrefs.KeyExists(ViewTutorialKey());
	}
	public void ViewTutorial ()
	{
		if (IsViewTutorial()) {
			return;
		}
		GamePlayerPrefs.Save(ViewTutorialKey(), "1");
	}


	/**
	 * リロード前の再計算
	 */
	public void PreRefresh()
	{
		// Only the total and the all-clear flag are reset; personal points and reward numbers keep
		// their values.
		pointAll = 0L;
		achieveAllClear = false;
	}
}
