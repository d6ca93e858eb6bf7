/*
 * Builds the ranking panel. Reload starts ViewListAll, which on the first view checks for
 * maintenance (no ranking data) and otherwise runs ViewListRanking. The first build clears the
 * grid, creates one row per ranking record, finds the player's own record to choose the league
 * header and deadline, and wires the detail clicks. Later reloads only redraw the existing rows
 * until Reset forces a rebuild. isMakingList makes a reload that overlaps a running build exit
 * early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankingInfo : MonoBehaviour
{
    public GameObject prefabRanking;

    private GameObject panelMain;
    private UIScrollView scrollView;
    private UIGrid gridList;

    private bool isDialogOpen = false;

    private bool isInitialized;
    private bool isInitializeView;
    /// <summary>
    /// This is true while ViewListRanking runs, and a Reload that overlaps it returns early.
    /// </summary>
    private bool isMakingList = false;
    /// <summary>
    /// This is set only by MainteMode when there is no ranking data; once set, later reloads skip
    /// building the list.
    /// </summary>
    private bool isMainte = false;

    private void Initialize()
    {
        if (isInitialized) { return; }

        panelMain = GameObject.Find("PanelMenu");

        scrollView = gameObject.transform.FindChild("RankingList").GetComponent<UIScrollView>();
        gridList = gameObject.transform.FindChild("RankingList/Grid").GetComponent<UIGrid>();

        isInitialized = true;
    }

    public void Reset()
    {
        // The next Reload then checks maintenance again and rebuilds the rows instead of redrawing
        // them.
        isInitializeView = false;
    }

    IEnumerator ViewListRanking()
    {
        int gridCnt = gridList.transform.childCount;
        GameObject viewFriend;
        if (!isInitializeView)
        {
            if (gridCnt > 0)
            {
                for (int count = 0; count < gridCnt; count++)
                {
                    // Destroy takes effect at the end of the frame, so the child indices stay
                    // valid throughout this loop.
                    Destroy(gridList.transform.GetChild(count).gameObject);
                }
            }
            List<Dictionary<string, object>> listRanking = GameData.userData.GetRankingList(Api.Key.Ranking);
            List<Dictionary<string, string>> listCosplayBase = GameData.masterData.GetList("cosplay_base");

            Vector3 pos = new Vector3(0, 0, 0);
            Vector3 sca = new Vector3(1, 1, 1);
            Quaternion qi = Quaternion.identity;
            int viewSort = 0;
            string leagueId = "1";
            DateTime endAt = new DateTime();
            bool setDataTime = false;

            foreach (var record in listRanking)
            {
                viewSort++;
                FriendDetail friendRecord = (FriendDetail)Util.ConvertDictionaryObjectToString(record);

                //-- インスタンス作成
                viewFriend = Instantiate(prefabRanking) as GameObject;
                viewFriend.transform.parent = gridList.transform;
                viewFriend.transform.localPosition = pos;
                viewFriend.transform.localRotation = qi;
                viewFriend.transform.localScale = sca;
                // viewSort starts at 1, so the names run 1001_Friend, 1002_Friend and so on, and
                // for ranks up to 8999 their text order matches rank order.
                viewFriend.name = string.Format("{0}_Friend", viewSort + 1000);

                //情報を描画
                RankingList friendList = viewFriend.transform.GetComponent<RankingList>();
                // This picks the cosplay_base row whose card_id equals the record's equip_card_id.
                CosplayBase cb = (CosplayBase)listCosplayBase.Find(s => s["card_id"] == friendRecord.equip_card_id.ToString());
                friendList.Initialize(friendRecord, cb, true);
                friendList.Draw();

                string playerId = record["player_id"].ToString();
                // Only the player's own record sets the league id and, when it has both start_at
                // and end_at, the deadline. Without that record the header uses league 1 and shows
                // no deadline.
                if (playerId == GameData.userData.GetString(Api.Key.PlayerID))
                {
                    leagueId = record["league"].ToString();
                    if (record.ContainsKey("start_at") && record.ContainsKey("end_at"))
                    {
                        endAt = DateTime.Parse(record["end_at"].ToString());
                        setDataTime = true;
                    }
                }

                // Only other players' rows get a click handler that opens their profile.
                if (playerId != GameData.userData.GetString(Api.Key.PlayerID))
                {
                    UIEventListener.Get(viewFriend).onClick = OnClickFriendDetail;
                }

                // Yielding after each row builds the list one row per frame.
                yield return null;
            }

            // リーグヘッダ
            GameObject leagueBadge = transform.FindChild("Class").gameObject;
            GameObject leagueName = transform.FindChild("Name").gameObject;
            GameObject leagueDetail = transform.FindChild("ButtonDetail").gameObject;
            GameObject interval = transform.FindChild("Interval").gameObject;

            List<Dictionary<string, string>> listLeagueBase = GameData.masterData.GetList("league_base");
            // The header sprite and name are set only when league_base has a row with this id.
            LeagueBase league = (LeagueBase)listLeagueBase.Find(d => d["id"].ToString() == leagueId);
            if (league != null)
            {
                leagueBadge.GetComponent<UISprite>().spriteName = league.IcoName;
                leagueName.GetComponent<UILabel>().text = league.name;
            }

            // 締め切りの文言
            if (setDataTime)
            {
                string lastText = string.Empty;
                string lastDateTime = Util.LastDayTimeText(endAt);
                // An empty text from LastDayTimeText is shown as the tallying-in-progress message.
                if (lastDateTime.Length > 0)
                {
                    lastText = L10n.Format("ランキング締切 あと{0}", lastDateTime);
                }
                else
                {
                    lastText = L10n.Get("ランキング締切 集計中");
                }
                interval.GetComponent<UILabel>().text = lastText;
                interval.SetActive(true);
            }

            leagueBadge.SetActive(true);
            leagueName.SetActive(true);
            leagueDetail.SetActive(true);

            UIEventListener.Get(leagueDetail).onClick = Detail;
        }
        else if (gridCnt > 0)
        {
            for (int count = 0; count < gridCnt; count++)
            {
                // Reuse path: existing rows only redraw their own data, with no new ranking data
                // read.
                viewFriend = gridList.transform.GetChild(count).gameObject;
                viewFriend.GetComponent<RankingList>().Draw();
            }
        }

        yield break;
    }

    public void Detail(GameObject go)
    {
        if (isDialogOpen) { return; }
        isDialogOpen = true;
        AudioUtil.PlaySingleVoice("say_detail");
        DialogController.Open(panelMain, "Ranking/RankingReward", true);
        isDialogOpen = false;
    }
    private void MainteMode()
    {
        // Both maintenance objects start hidden. They are shown only when the ranking list is null
        // or empty and no weekday bonus is active, and in either empty case isMainte is set.
        GameObject instanceMaintenance = transform.FindChild("Maintenance").gameObject;
        GameObject MaintenanceMessage = transform.FindChild("MaintenanceMessage").gameObject;
        instanceMaintenance.SetActive(false);
        MaintenanceMessage.SetActive(false);
        List<Dictionary<string, object>> listRanking = GameData.userData.GetRankingList(Api.Key.Ranking);
        if (listRanking == null || listRanking.Count == 0)
        {
            WeekdayBonusInfo weekdayBonusInfo = transform.FindChild("WeekdayBonus").GetComponent<WeekdayBonusInfo>();
            if (!weekdayBonusInfo.isBonus())
            {
                instanceMaintenance.SetActive(true);
                MaintenanceMessage.SetActive(true);
            }
            isMainte = true;
        }
    }
    IEnumerator ViewListAll()
    {
        gridList.gameObject.SetActive(false);
        if (!isInitializeView)
        {
            //-- メンテ中モード
            MainteMode();
        }
        if (isMakingList)
        {
            // An overlapping call ends here after hiding the grid; the running build shows the
            // grid again when it finishes.
            yield break;
        }
        if (!isMainte)
        {
            isMakingList = true;
            // The whole list build finishes before the grid is shown, the scroll position is reset
            // and the grid repositions.
            yield return StartCoroutine(ViewListRanking());
            isMakingList = false;
        }

        isInitializeView = true;
        gridList.gameObject.SetActive(true);
        scrollView.ResetPosition();
        gridList.repositionNow = true;
    }

    public void Reload()
    {
        Initialize();
        // Starting the coroutine by name also allows it to be stopped by name.
        StartCoroutine("ViewListAll");
    }

    public void OnClickFriendDetail(GameObject go)
    {
        RankingList rankingList = go.transform.GetComponent<RankingList>();
        int playerId = rankingList.GetPlayerId();
        // A row that returns player id 0 opens nothing.
        if (playerId == 0) { return; }
        GameObject dialog = DialogController.Open(panelMain, "FriendList/FriendInfoDetail", false);
        // The FriendInfoDetail component sits on the dialog's child named DialogBase.childName,
        // and its player id is set before Search is called.
        FriendInfoDetail dialogBase = dialog.transform.FindChild(DialogBase.childName).GetComponent<FriendInfoDetail>();
        dialogBase.playerId = playerId;
        dialogBase.Search();
    }

}
