/*
 * Base class for gacha dialogs that fetch gacha data from the server and merge it into the local
 * user and master data. ApplyGachaData is a coroutine. It sends applyGachaDataSet as request
 * parameters, copies the returned counts and master rows into GameData, resets the parameters to
 * "0" and sets isApplyGachaData. Subclasses poll that flag to learn that the data is ready.
 * RefreshGachaMaster fills the parameters from the current master list before starting the
 * coroutine. LastGachaCount uses the stored counts to cap how many draws a multi-draw may make.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GachaDataApply : DialogBase
{
    protected GachaDataApply() {
        // Every parameter starts at "0", and ApplyGachaData resets them to these values after each
        // successful request.
        this.applyGachaDataSet = new Dictionary<string, string>() {
            {"gacha_last_count_medal", "0"},
            {"gacha_last_count_coin", "0"},
            {"box_gacha_id_medal", "0"},
            {"box_gacha_id_coin", "0"}
        };
    }

    protected enum GachaCountType
    {
   	    One, Many
    }
    
    /// <summary>
    /// False while a request runs or after one fails; true once its results have been applied.
    /// </summary>
    protected bool isApplyGachaData;
    protected Dictionary<string, string> applyGachaDataSet;

    protected IEnumerator ApplyGachaData()
    {
        // Cleared before sending, so a poller cannot treat the previous result as fresh.
        this.isApplyGachaData = false;

        RequestController req = RequestController.Create(Api.RequestApi.GachaData, applyGachaDataSet);
		req.errorDialogParent = gameObject;

        yield return StartCoroutine(req.SendRequest());

        if (req.error)
        {
            // On a failed request the flag stays false and the game loads the Title scene.
            SceneLoader.LoadLevel("Title");
            yield break;
        }

		if (req.apiResult.ContainsKey(Api.Key.GachaLastCountMedal))
		{
			GameData.userData.additionalStore[Api.Key.GachaLastCountMedal]
				= req.apiResult[Api.Key.GachaLastCountMedal];
		}

		if (req.apiResult.ContainsKey(Api.Key.GachaLastCountCoin))
		{
			GameData.userData.additionalStore[Api.Key.GachaLastCountCoin]
				= req.apiResult[Api.Key.GachaLastCountCoin];
		}

		if (req.apiResult.ContainsKey(Api.Key.GachaMasterData))
		{
			var listUpdateMaster
				= req.apiResult[Api.Key.GachaMasterData] as Dictionary<string, object>;

			// Each key/value pair of the returned master block is passed to UpdateMasterData.
			foreach(var pair in listUpdateMaster)
			{
				GameData.masterData.UpdateMasterData(pair.Key, pair.Value);
			}
		}

        // Reset so that a later call without new settings sends the default "0" values.
        applyGachaDataSet["gacha_last_count_medal"] = "0";
        applyGachaDataSet["gacha_last_count_coin"] = "0";
        applyGachaDataSet["box_gacha_id_medal"] = "0";
        applyGachaDataSet["box_gacha_id_coin"] = "0";

        this.isApplyGachaData = true;

        yield break;
    }

    protected int LastGachaCount(GachaMaster gachaMaster, GachaCountType gachaCountType) {
        
        if (gachaCountType == GachaCountType.One) {
            return 1;
        }

        int tmp = 0;
        int spending = 0;
        switch (gachaMaster.GetEnumGachaType()) {
            case GachaMaster.GachaType.Medal:
                // Caps the count first by settlement_num and the stored remaining count, then by
                // how many draws the balance pays for. Example: settlement_num 10, stored count 7,
                // 100 medals at price 30 gives tmp 7 and spending 3 (integer division), so the
                // result is 3.
                tmp = Mathf.Min(gachaMaster.settlement_num, GameData.userData.additionalStore[Api.Key.GachaLastCountMedal].ToInt());
                spending = Mathf.FloorToInt(GameData.userData.GetInt(Api.Key.Medal) / gachaMaster.price);
                return Mathf.Min(tmp, spending);

            case GachaMaster.GachaType.Coin:
                tmp = Mathf.Min(gachaMaster.settlement_num, GameData.userData.additionalStore[Api.Key.GachaLastCountCoin].ToInt());
                spending = Mathf.FloorToInt(GameData.userData.GetInt(Api.Key.CoinSum) / gachaMaster.price);
                return Mathf.Min(tmp, spending);

            // Types other than Medal and Coin allow a single draw.
            default:
                return 1;
        }
    }

    protected bool CheckGachaTimeOver(GachaMaster gachaMaster, GameObject parent) {

        // Returns true while the gacha is enabled. Otherwise it opens the time-over dialog, hands
        // it RefreshGachaMaster as its refresh callback and returns false.
        if (gachaMaster.isEnable()) {
            return true;
        }

        GameObject gachaTimeOver = DialogController.Open(parent, "Gacha/GachaTimeOver", false);
        GachaTimeOver gachaTimeOverScript
            = gachaTimeOver.transform.FindChild(DialogBase.childName).GetComponent<GachaTimeOver>();
        gachaTimeOverScript.gachaRefresh
            = new GachaRefresh(RefreshGachaMaster);
        gachaTimeOverScript.Draw();

        return false;
    }
    
    protected void RefreshGachaMaster() {
        this.isApplyGachaData = false;

        // Requests both remaining counts by sending "1" instead of "0".
        applyGachaDataSet["gacha_last_count_medal"] = "1";
        applyGachaDataSet["gacha_last_count_coin"] = "1";

        List<Dictionary<string, string>> gachaMasterList = GameData.masterData.GetList("gacha_master");
        // When several rows share a type, the last one in the list sets that type's box id.
        foreach (GachaMaster item in gachaMasterList) {
            switch (item.GetEnumGachaType()) {
                case GachaMaster.GachaType.Coin:
                    applyGachaDataSet["box_gacha_id_coin"] = item.id.ToString();
                    break;
                case GachaMaster.GachaType.Medal:
                    applyGachaDataSet["box_gacha_id_medal"] = item.id.ToString();
                    break;
            }
        }

        StartCoroutine("ApplyGachaData");
    }
}
