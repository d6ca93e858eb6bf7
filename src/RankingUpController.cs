/*
 * Animates a ranking update from the before, after and neighbour records under one RefCache key.
 * The before row is drawn with the after row's score and equipment, so only the position changes
 * when the panels swap. Awake fills the three RankingList panels and builds the share text, which
 * also sets the league name and rank used by the share buttons. When the before panel's position
 * tween ends, the after panel replaces it, the third panel is redrawn with the next-after record,
 * and a star burst scales in and hides itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RankingUpController : MonoBehaviour
{
    Dictionary<string, Dictionary<string, object>> rankingData;
    Transform rankingBefore;
    Transform rankingAfter;
    Transform rankingAfterNext;
    string leagueName;
    string rankString;

    void Awake()
    {
        UILabel label = transform.FindChild("BG/Label").GetComponent<UILabel>();
        // Placeholder text; InitializeShare replaces it with the rank message later in Awake.
        label.text = L10n.Get("ランキングがこうしんされたゾ！");

        rankingData = RefCache.Get<Dictionary<string, Dictionary<string, object>>>("runRankingRankingDetail");

        InitializeRanking(rankingData);
        InitializeShare(rankingData);
        StartCoroutine("ResourcesUnloadUnusedAssets");
    }

    public void OnClickButton1()
    {
        RunDialogController.ShowDialog(gameObject);
    }

    public void OnClickButton2(GameObject dummy)
    {
        SnsPlugin.LineStart(SNSMessage.GetRankingUpSNSMessage(SNSMessage.SNSType.Line, rankString, leagueName));
    }

    public void OnClickButton3(GameObject dummy)
    {
        SnsPlugin.TwitterStart(SNSMessage.GetRankingUpSNSMessage(SNSMessage.SNSType.Twitter, rankString, leagueName));
    }

    public void OnClickButton4(GameObject dummy)
    {
        SnsPlugin.FacebookStart(SNSMessage.GetRankingUpSNSMessage(SNSMessage.SNSType.Facebook, rankString, leagueName));
    }

    private void InitializeRanking(Dictionary<string, Dictionary<string, object>> data)
    {
        var bef = data["rankingBefore"];
        var after = data["rankingAfter"];
        var otherBef = data["rankingOtherBefore"];

        // Copies the new score and equipment into the before record, so the before and after rows
        // differ only in rank.
        bef["hi_point"] = after["hi_point"];
        bef["equip_card_id"] = after["equip_card_id"];
        bef["equip_card_lv"] = after["equip_card_lv"];
        bef["equip_character_id"] = after["equip_character_id"];
        bef["equip_character_lv"] = after["equip_character_lv"];

        rankingBefore = transform.Find("RankingPanel/RankingBefore");
        RankingList listBefore = rankingBefore.Find("RankingList").GetComponent<RankingList>();
        InitializeRankingDetails(listBefore, bef);

        rankingAfter = transform.Find("RankingPanel/RankingAfter");
        RankingList listAfter = rankingAfter.Find("RankingList").GetComponent<RankingList>();
        InitializeRankingDetails(listAfter, after);

        rankingAfterNext = transform.Find("RankingPanel/RankingAfterNext");
        RankingList listTodayLower = rankingAfterNext.Find("RankingList").GetComponent<RankingList>();
        // The third panel first shows rankingOtherBefore; BeginStarAnimation redraws it with
        // rankingAfterNext.
        InitializeRankingDetails(listTodayLower, otherBef);

        TweenPosition tween = rankingBefore.GetComponent<TweenPosition>();
        // The panel swap waits for the before panel's slide to finish.
        tween.SetOnFinished(BeginStarAnimation);
    }

    private void InitializeRankingDetails(RankingList rankingRenderer, Dictionary<string, object> record)
    {
        // The record is converted to string values before the cast, and the equipped card is
        // matched by comparing card_id with the equip_card_id text.
        var friend = (FriendDetail)Util.ConvertDictionaryObjectToString(record);
        var cardBase = GameData.masterData.GetList("cosplay_base");
        var equipCard = (CosplayBase)cardBase.Find(s => s["card_id"] == friend.equip_card_id.ToString());
        rankingRenderer.Initialize(friend, equipCard, false);
        rankingRenderer.Draw();
    }

    private void InitializeShare(Dictionary<string, Dictionary<string, object>> data)
    {
        var before = data["rankingBefore"];
        var after = data["rankingAfter"];

        // リーグ取得
        var leagues = GameData.masterData.GetList("league_base");
        var leagueBase = (LeagueBase)leagues.Find(d => d["id"].ToString().Equals(after["league"].ToString()));
        // The league is matched by comparing ids as strings; leagueName and rankString feed the
        // three share handlers.
        leagueName = leagueBase.name;

        // 順位取得
        rankString = after["rank"].ToString();

        // シェアメッセージ
        string share = String.Empty;
        // A previous rank above 0 gives the two-rank message, so moving from 12 to 5 mentions both
        // ranks; otherwise only the new rank appears.
        if (before["rank"].ToInt() > 0)
        {
            share = L10n.Format("ランキングが{0}位から{1}位にあがったゾ！", before["rank"], after["rank"]);
        }
        else
        {
            share = L10n.Format("ランキングが{0}位にあがったゾ！", after["rank"]);
        }

        transform.Find("BG/Label").GetComponent<UILabel>().text = share;

        GameObject share_Fb = transform.Find("Share/share_fb").gameObject;
        GameObject share_Li = transform.Find("Share/share_li").gameObject;
        GameObject share_Tw = transform.Find("Share/share_tw").gameObject;

        // LINE, Twitter and Facebook map to buttons 2, 3 and 4 respectively.
        UIEventListener.Get(share_Li).onClick = OnClickButton2;
        UIEventListener.Get(share_Tw).onClick = OnClickButton3;
        UIEventListener.Get(share_Fb).onClick = OnClickButton4;

    }

    private void BeginStarAnimation()
    {
        // Hides the before panel and shows the after panel in the same frame, so the row appears
        // to change in place.
        rankingBefore.gameObject.SetActive(false);
        rankingAfter.gameObject.SetActive(true);
        InitializeRankingDetails(rankingAfterNext.Find("RankingList").GetComponent<RankingList>(), rankingData["rankingAfterNext"]);
        Transform starPack = transform.Find("StarPack");
        TweenScale tween = starPack.GetComponent<TweenScale>();
        // The callback is set before the star pack is activated, so it is in place when the scale
        // tween plays.
        tween.SetOnFinished(EndStarAnimation);
        starPack.gameObject.SetActive(true);
    }

    private void EndStarAnimation()
    {
        transform.Find("StarPack").gameObject.SetActive(false);
    }

    IEnumerator ResourcesUnloadUnusedAssets()
    {
        // Waits eight frames, then ends without sweeping if a sweep is already running.
        for (int i = 0; i < 8; i++) yield return null;
        while (AssetSweeper.isRunning) yield break;
        AssetSweeper.UnloadUnusedAssets();
    }
}
