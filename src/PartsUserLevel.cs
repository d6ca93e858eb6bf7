/*
 * Shows the player's level as an atlas number and the experience progress toward the next level on
 * a slider. Refresh reads the level from user data, moves the number further left for shorter
 * levels, and sets the slider from need_exp in the user_rank master table. The child lookups
 * happen once, on the first Refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartsUserLevel : MonoBehaviour 
{
    private bool isInitialize = false;
    private GameObject objLevel = null;
    private AtlasNumber atlasNumber = null;
    private UISlider expSlider = null;

    private void Initialize()
    {
        if (isInitialize) { return; }

        objLevel = gameObject.transform.FindChild("LabelLevel").gameObject;
        atlasNumber = objLevel.GetComponent<AtlasNumber>();
        expSlider = GetComponent<UISlider>();

        isInitialize = true;
    }

    public void Refresh()
    {
        Initialize();

        int level = GameData.userData.GetInt(Api.Key.Level);

        // The number object stays hidden while its position and value change, and is shown again
        // afterwards.
        objLevel.SetActive(false);
        SetViewPosition(level);
        expSlider.value = ExpRate(level);
        atlasNumber.number = level;
        objLevel.SetActive(true);
    }

    private void SetViewPosition(int level)
    {
        // Levels with fewer digits sit further left: one digit at x -25, two digits at -12.5, and
        // three or more at 0.
        if (level < 10)
        {
            objLevel.transform.localPosition = new Vector3(-25f, 4f, 0f);
        }
        else if (level < 100)
        {
            objLevel.transform.localPosition = new Vector3(-12.5f, 4f, 0f);
        }
        else
        {
            objLevel.transform.localPosition = new Vector3(0f, 4f, 0f);
        }
    }

    private float ExpRate(int level)
    {
        float rate = 0;

        List<Dictionary<string, string>> userRankList = GameData.masterData.GetList("user_rank");
        Dictionary<string, string> rateNow = userRankList.Find(s => int.Parse(s["no"]) == level);
        Dictionary<string, string> rateNext = userRankList.Find(s => int.Parse(s["no"]) == level + 1);
        if (rateNow != null && rateNext != null)
        {
            // Progress is (exp minus this level's need_exp) divided by (next level's need_exp
            // minus this level's). For example, exp 150 between 100 and 300 gives 0.25.
            rate = (GameData.userData.GetInt(Api.Key.Exp) - StringExtensions.ToInt(rateNow["need_exp"]))
                / (float)(StringExtensions.ToInt(rateNext["need_exp"]) - StringExtensions.ToInt(rateNow["need_exp"]));
        }
        else
        {
            // If the table has no row for this level or the next one, as at the top level, the bar
            // shows full.
            rate = 1;
        }

        return rate;
    }
}
