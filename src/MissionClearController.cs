/*
 * Builds the mission-clear screen from the current mission record in RefCache. Awake fills the
 * score, the mission sheet, the reward, the next-mission note and the reward note, in that order.
 * It then plays one of two completion voices, unless a flag kept in RefCache says the voice has
 * already played. A few frames later it asks AssetSweeper to unload unused assets. The result
 * total, the next-mission entry and its date are read from separate RefCache keys rather than from
 * the mission record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionClearController : MonoBehaviour
{
    /// <summary>
    /// Backed by a string in RefCache rather than a field, so the flag outlives this component;
    /// once set to true, later instances skip the voice for as long as the cache holds it.
    /// </summary>
    private bool isSkipVoice
    {
        get { return GetSkipVoice(); }
        set { SetSkipVoice(value); }
    }

    public List<UIAtlas> mSheet = new List<UIAtlas>();
    public List<UIAtlas> mChar = new List<UIAtlas>();

    private void Awake()
    {
        var data = RefCache.Get<Dictionary<string, object>>("runMissionCurrentMission");

        InitializeResult(data);
        InitializeSheet(data);
        InitializeReward(data);
        InitializeNextMissionDate();
        InitializeNote();

        if (!isSkipVoice)
        {
            // Frame parity is a cheap way to alternate between the two voices; an even frame picks
            // variant a and an odd frame picks variant b.
            if (Time.frameCount % 2 == 0)
            {
                AudioUtil.PlaySingleVoice("say_mission_complete_a");
            }
            else
            {
                AudioUtil.PlaySingleVoice("say_mission_complete_b");
            }
            isSkipVoice = true;
        }

        // Started by name, so renaming ResourcesUnloadUnusedAssets would stop the unload without a
        // compile error.
        StartCoroutine("ResourcesUnloadUnusedAssets");
    }

    public void OnClickButton1()
    {
        RunDialogController.ShowDialog(gameObject);
    }

    private bool GetSkipVoice()
    {
        // A missing key counts as false, so the first clear in a session plays the voice.
        return RefCache.Contains("MissionClearController.skipVoice") && RefCache.Get<string>("MissionClearController.skipVoice").ToBool();
    }

    private void SetSkipVoice(bool value)
    {
        RefCache.Set("MissionClearController.skipVoice", value.ToString());
    }

    private void InitializeResult(Dictionary<string, object> data)
    {
        // The total arrives as a generic object and is converted with ToLong before it is split
        // into digits.
        long total = RefCache.Get<object>("runMissionResult").ToLong();

        // Mission type 20 shows the total as a number with one decimal digit, using the integer
        // part and the last digit; other types show the whole total in recordPoint1.
        if (data["mission_type_id"].ToInt() == 20)
        {
            transform.Find("recordPoint1").gameObject.SetActive(false);
            // Worked example: a total of 123 gives 12 here and 3 for the decimal digit, which
            // displays as 12.3.
            int count = Mathf.FloorToInt(total / 10f);
            SpriteNumber spriteNumber2Num = transform.Find("recordPoint2").GetComponent<SpriteNumber>();
            spriteNumber2Num.number = count;

            long point = total % 10;
            SpriteNumber spriteNumberPoint = transform.Find("recordPoint2Decimal").GetComponent<SpriteNumber>();
            spriteNumberPoint.number = point;

            transform.Find("sheet/missionDetail").GetComponent<UILabel>().text = data["mission_message"].ToString();
        }
        else
        {
            transform.Find("recordPoint2").gameObject.SetActive(false);
            transform.Find("recordPoint2Decimal").gameObject.SetActive(false);
            transform.Find("recordPoint2DecimalPoint").gameObject.SetActive(false);
            SpriteNumber spriteNumberNum = transform.Find("recordPoint1").GetComponent<SpriteNumber>();
            spriteNumberNum.number = total;
            transform.Find("sheet/missionDetail").GetComponent<UILabel>().text = data["mission_message"].ToString();
        }
    }

    private void InitializeSheet(Dictionary<string, object> data)
    {
        transform.Find("unit").GetComponent<UISprite>().spriteName = string.Format("unit_{0}_jp", string.Format("{0:D2}", data["unit_type"].ToInt()));
        UISprite sprite = transform.Find("sheet").GetComponent<UISprite>();
        // Five mission ranks share each sheet atlas: ranks 1 to 5 use mSheet[0] and rank 6 uses
        // mSheet[1]; mSheet needs enough entries for the highest rank.
        sprite.atlas = mSheet[(data["mission_rank"].ToInt() - 1) / 5];
        sprite.spriteName = string.Format("mission_sheet_{0}", data["mission_rank"].ToString());
        transform.Find("sheet/missionRival").GetComponent<UILabel>().text = L10n.Format("{0}人目 {1}", data["mission_rank"].ToString(), data["character_name"].ToString());
        transform.Find("sheet/missionType").GetComponent<UISprite>().spriteName = string.Format("mission_{0}_jp", data["mission_type_id"].ToString());
        UISprite spriteChar = transform.Find("sheet/rivalImg").GetComponent<UISprite>();
        // The character id is divided by 100, then grouped in tens: id 1205 gives 12, then (12 -
        // 1) / 10 = 1, so it uses mChar[1].
        spriteChar.atlas = mChar[(data["mission_character_id"].ToInt() / 100 - 1) / 10];
        spriteChar.spriteName = string.Format("mission_chr{0}_02", data["mission_character_id"]);
    }

    private void InitializeReward(Dictionary<string, object> data)
    {
        int itemId = data["item_id"].ToInt();
        int kind = data["kind"].ToInt();
        int num = data["item_num"].ToInt();

        GameObject rewardImg = transform.Find("sheet/rewardImg").gameObject;
        GameObject rewardNum = transform.Find("sheet/rewardNum").gameObject;

        RewardView rewardView = new RewardView(itemId, kind, num);
        rewardView.SetImage(rewardImg, RewardView.ImageType.Icon);
        rewardView.SetMissionRewardNum(rewardNum.GetComponent<UILabel>());
    }

    private void InitializeNextMissionDate()
    {
        // When a next mission is already cached, note2 is left as the prefab set it and no date is
        // read.
        if (RefCache.Get<Dictionary<string, object>>("runMissionNextMission") != null)
        {
            return;
        }
        var nextMissionDate = DateTime.Parse(RefCache.Get<object>("runMissionNextDate").ToString());
        // The localized string is used as a custom DateTime format, so its M/d and H:mm tokens are
        // filled from the parsed date.
        transform.Find("note2").GetComponent<UILabel>().text = nextMissionDate.ToString(L10n.Get("次のミッションはM/d H:mmにはじまるゾ！"));
    }

    private void InitializeNote()
    {
        transform.Find("note1").GetComponent<UILabel>().text = L10n.Get("ごほうびはじゅしん箱で受け取れるゾ！");
    }

    IEnumerator ResourcesUnloadUnusedAssets()
    {
        // Waits eight frames so the new screen is in place before unused assets are swept, and
        // skips the sweep when one is already running.
        for (int i = 0; i < 8; i++) yield return null;
        if (AssetSweeper.isRunning) yield break;
        AssetSweeper.UnloadUnusedAssets();
    }
}
