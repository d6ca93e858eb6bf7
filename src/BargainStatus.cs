/*
 * Reads the bargain feature's state from master data and GameData.userData. The constructor takes
 * the first bargain_setting record and then looks up the silver and gold gacha masters.
 * IsBargainEnable gates most screens, and the point checks compare current points or the rest of
 * today's cap with gacha prices. The static UpdateBargainStatusFromApiResult copies API response
 * fields into user data. A static flag, shared by all instances, records whether a before-value of
 * the points has been captured since the last ResetBargainStatusInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class BargainStatus
{
	private BargainSetting bargainSetting;
	private GachaMaster gachaSilver;
	private GachaMaster gachaGold;
	/// <summary>
	/// Once true, later API results no longer overwrite BargainPointBefore and the gauge reads that
	/// stored value.
	/// </summary>
	private static bool isInitializePointBefore = false;
	
	public BargainStatus()
	{
		var list = GameData.masterData.GetList("bargain_setting");
		if (list.Count == 0)
		{
			// With no setting record the gacha masters stay null and IsBargainEnable returns
			// false.
			bargainSetting = null;
			return;
		}
		else
		{
			bargainSetting = (BargainSetting)list.First();
		}
		
		// Must follow the setting assignment, since FindGachaMaster calls IsBargainEnable, which
		// needs bargainSetting. If the feature is disabled at construction, both masters stay
		// null.
		gachaSilver = FindGachaMaster(GachaMaster.GetGachaTypeString(GachaMaster.GachaType.BargainSilver));
		gachaGold = FindGachaMaster(GachaMaster.GetGachaTypeString(GachaMaster.GachaType.BargainGold));
	}
	
	public BargainSetting GetBargainSetting()
	{
		return bargainSetting;
	}
	
	public bool IsBargainEnable()
	{
		if (!GameData.userData.additionalStore.ContainsKey(Api.Key.BargainOpenDialog))
		{
			return false;
		}
		if (bargainSetting == null)
		{
			return false;
		}
		if (!bargainSetting.isEnable())
		{
			return false;
		}
		
		var dailySwitchUnixTime = GameData.userData.GetInt(Api.Key.BargainDailySwitchUnixTime);
		var lastTime = Util.LastTime(dailySwitchUnixTime);
		// The value from Util.LastTime for the stored daily switch time must be at least 1.
		if ( lastTime < 1)
		{
			
			return false;
		}
		
		return true;
	}
	
	private GachaMaster FindGachaMaster(string gachaType)
	{
		if (!IsBargainEnable())
		{
			return null;
		}
		
		var gachaMasterList = GameData.masterData.GetList("gacha_master");
		// Matches on the gacha_type string. The first enabled match in list order wins, and null
		// comes back if none is enabled.
		var list = gachaMasterList.FindAll((d) => d["gacha_type"] == gachaType);
		foreach (GachaMaster gachaMaster in list)
		{
			if (gachaMaster.isEnable())
			{
				return gachaMaster;
			}
		}
		return null;
	}

	public GachaMaster GetGachaSilver()
	{
		return gachaSilver;
	}
	
	public GachaMaster GetGachaGold()
	{
		return gachaGold;
	}
	
	public int GetUserBargainPoint()
	{
		return GameData.userData.GetInt(Api.Key.BargainPoint);
	}
	
	public int GetUserBargainTotalPoint()
	{
		return GameData.userData.GetInt(Api.Key.BargainTotalPoint);
	}
	
	// ガチャが実行できるか
	public bool isUserGachaExec(GachaMaster gachaMaster)
	{
		// Throws on null; callers pass a draw that was found.
		if (GetUserBargainPoint() >= gachaMaster.price)
		{
			return true;
		}
		return false;
	}
	
	public bool isOpenGacha(GachaMaster gachaMaster)
	{
		// Counts points still obtainable today as well as held points. With a cap of 100, a total
		// of 70, 20 points held and a price of 50: 30 + 20 = 50, so it returns true.
		return (GetLastBargainPoint() + GetUserBargainPoint()) >= gachaMaster.price;
	}
	
	//値引ボタンを押下可能
	public bool isOpenStore()
	{
		if (!IsBargainEnable())
		{
			return false;
		}
		
		// Below the cap the button is always usable. At or over the cap, it needs enough held
		// points for an existing silver or gold gacha.
		if (!IsTotalPointDailyMax())	//上限値を超えていない
		{
			return true;
		}
		return (gachaSilver != null && isUserGachaExec(gachaSilver))
			|| (gachaGold != null && isUserGachaExec(gachaGold));
	}
	
	public bool IsTotalPointDailyMax()
	{
		// Dereferences bargainSetting, so a setting record is required. In isOpenStore, the
		// IsBargainEnable check above guarantees one.
		return GetUserBargainTotalPoint() >= bargainSetting.daily_max_total_point;
	}
	
	// みさえテンション処理ゲージ集計時は「BargainPointBefore」、ガチャ実行結果表示時（その他画面）は「BargainPoint」と
	// みさえテンション個数に差が出るのでそれに対応するために実装
	public int GetUserBargainPoint4TentionGage()
	{
		// Before any capture this returns the live point value; afterwards it returns the stored
		// before-value until ResetBargainStatusInfo.
		if (!isInitializePointBefore)
		{
			return GetUserBargainPoint();
		}
		else if (GameData.userData.additionalStore.ContainsKey(Api.Key.BargainPointBefore))
		{
			return GameData.userData.additionalStore[Api.Key.BargainPointBefore].ToInt();
		}
		else	// 下記コードはパスはしないが念のため
		{
			return 0;
		}
	}
	
	// 値引情報を初期化する
	public static void ResetBargainStatusInfo()
	{
		isInitializePointBefore = false;
	}
	
	// APIの取得レスポンスから値引情報を更新する
	public static void UpdateBargainStatusFromApiResult(Dictionary<string, object> apiResult)
	{
		if (apiResult.ContainsKey(Api.Key.BargainPoint))
		{
			// Stored both as a user value and in additionalStore.
			GameData.userData.Set(Api.Key.BargainPoint, apiResult[Api.Key.BargainPoint]);
			GameData.userData.additionalStore[Api.Key.BargainPoint] = apiResult[Api.Key.BargainPoint];
		}
		if (!isInitializePointBefore && apiResult.ContainsKey(Api.Key.BargainPointBefore))
		{
			GameData.userData.additionalStore[Api.Key.BargainPointBefore] = apiResult[Api.Key.BargainPointBefore];
			isInitializePointBefore = true;
		}
		if (apiResult.ContainsKey(Api.Key.BargainTotalPoint))
		{
			GameData.userData.Set(Api.Key.BargainTotalPoint, apiResult[Api.Key.BargainTotalPoint]);
		}
		if (apiResult.ContainsKey(Api.Key.BargainDailySwitchUnixTime))
		{
			GameData.userData.Set(Api.Key.BargainDailySwitchUnixTime, apiResult[Api.Key.BargainDailySwitchUnixTime]);
		}
		// Only the string "1" sets the flag, and nothing here removes it.
		if (apiResult.ContainsKey(Api.Key.BargainOpenDialog) &&
			apiResult[Api.Key.BargainOpenDialog].ToString() == "1")
		{
			GameData.userData.additionalStore[Api.Key.BargainOpenDialog] = 1;
		}
		if (apiResult.ContainsKey(Api.Key.BargainLimitOver) &&
			apiResult[Api.Key.BargainLimitOver].ToString() == "1")
		{
			GameData.userData.additionalStore[Api.Key.BargainLimitOver] = 1;
		}
		if (apiResult.ContainsKey("present_records"))
		{
			// Replaces the whole present list. The menu feed refreshes only when a MenuController
			// object exists in the scene.
			GameData.presentData = new PresentData((List<object>)apiResult["present_records"]);
			
			var controller = GameObject.Find("MenuController");
			if (controller != null)//(nullチェック）controller
			{
				MenuController menuCont = controller.GetComponent<MenuController>();
				menuCont.SetPresentFeed();
			}
		}
		if (apiResult.ContainsKey("bargain_master_data"))
		{
			var masterData = apiResult["bargain_master_data"] as Dictionary<string, object>;
			foreach (var pair in masterData)
			{
				GameData.masterData.UpdateMasterData(pair.Key, pair.Value);
			}
		}
		
		if (apiResult.ContainsKey("bargain_point_count"))
		{
			var result = new Dictionary<int, int>();
			var dic = apiResult["bargain_point_count"] as Dictionary<string, object>;
			if (dic != null)
			{
				foreach(var pair in dic)
				{
					// Keys and values must be integer text; anything else makes int.Parse throw a
					// FormatException.
					result[int.Parse(pair.Key)] = int.Parse(pair.Value.ToString());
				}
			}
			// Stored even when the value was not a dictionary, which leaves an empty map that
			// replaces the previous counts.
			GameData.userData.additionalStore["bargain_point_count"] = result;
		}
	}
	
	public Dictionary<int, int> GetListBargainPointCount()
	{
		if (!GameData.userData.additionalStore.ContainsKey("bargain_point_count"))
		{
			// Not stored, so each call returns a fresh empty map and every type reads as count 0.
			return new Dictionary<int, int>();
		}
		return (Dictionary<int, int>)GameData.userData.additionalStore["bargain_point_count"];
	}
	
	// 今日取得可能な残りポイントを取得する
	public int GetLastBargainPoint()
	{
		// Goes negative once the total passes the cap: a cap of 100 and a total of 120 gives -20.
		return bargainSetting.daily_max_total_point - GetUserBargainTotalPoint();
	}
	
	// 値引ポイントが取得ポイントを超えるかチェックする
	public bool IsOverCheckBargainPoint(int bargainPoint)
	{
		// With 10 points left today, 15 returns true and 10 returns false.
		return bargainPoint > GetLastBargainPoint();
	}
}
