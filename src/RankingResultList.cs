/*
 * Lists every record of the finished ranking period as rows in a scrolling grid and shows the
 * league class the player was in. Draw creates one row per record and remembers the player's
 * league from their own record. It then repositions the grid and wires the close button.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingResultList : DialogBase
{
  public Dictionary<string,object> renkingResult;
  public GameObject prefabRanking;

  protected override void Awake()
  {
    UILabel interval = transform.FindChild("BG/Interval").GetComponent<UILabel>();
    interval.text = L10n.Get("期間");
  }

  public void Draw()
  {
    renkingResult = GameData.userData.additionalStore[Api.Key.RankingResult] as Dictionary<string,object>;
    var cosplayeList = GameData.masterData.GetList("cosplay_base");
    var rankingList = GameData.userData.GetRankingList(Api.Key.RankingResult);
    var grid           = transform.FindChild("BG/ScrollView/Grid").GetComponent<UIGrid>();
    var prafabPosition = new Vector3(0,0,0);
    var prefabScale    = new Vector3(1,1,1);
    var roation        = Quaternion.identity;
    var rank = 0;
    // League 1 is used when the player has no record in the list; if several records match, the
    // last one wins.
    string leagueId = "1";
    foreach(var record in rankingList){
      rank++;
      var friendRecord = (FriendDetail)Util.ConvertDictionaryObjectToString(record);
      var rankingPrefab = Instantiate(prefabRanking) as GameObject;
      rankingPrefab.transform.parent        = grid.transform;
      rankingPrefab.transform.localPosition = prafabPosition;
      rankingPrefab.transform.localRotation = roation;
      rankingPrefab.transform.localScale    = prefabScale;
      // The 1000 offset keeps names the same length so name order follows rank, e.g. 1012_Friend
      // for rank 12.
      rankingPrefab.name                    = string.Format("{0}_Friend",(rank+1000));
      var playerId     = record["player_id"].ToString();
      var rankingView  = rankingPrefab.transform.GetComponent<RankingList>();
      var cosplayBase = (CosplayBase) cosplayeList.Find( (s) => { return s["card_id"] == friendRecord.equip_card_id.ToString(); } );
      rankingView.Initialize(friendRecord, cosplayBase, false);
      rankingView.Draw();
      if(playerId == GameData.userData.GetString(Api.Key.PlayerID)){
        leagueId = record["league"].ToString();
      }
    }
    // Set after all rows exist, so the grid lays out the complete list.
    grid.repositionNow = true;
    var classSpriteObj  = transform.FindChild("BG/Class").gameObject;
    var classNameObj  = transform.FindChild("BG/Name").gameObject;
    var league 	= GameData.masterData.GetList("league_base");
    var leauge = (LeagueBase) league.Find( (d) => { return d["id"].ToString() == leagueId; } );
    // An unknown league id leaves the class sprite and name unchanged, but both objects are still
    // shown.
    if(leauge != null){
      classSpriteObj.GetComponent<UISprite>().spriteName = leauge.IcoName;
      classNameObj.GetComponent<UILabel>().text = leauge.name;
    }
    classSpriteObj.SetActive(true);
    classNameObj.SetActive(true);
    DisplayBase();
  }

  private void DisplayBase()
  {
    var go = transform.Find("ButtonClose").gameObject;
    UIEventListener.Get(go).onClick = OnClickButtonOK;
  }

  public void OnClickButtonOK(GameObject go)
  {
    Close(go);
  }

}
