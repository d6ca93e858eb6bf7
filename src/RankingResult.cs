/*
 * Shows the result of a finished ranking period: up to three prize items, the player's own ranking
 * row, and share buttons for LINE, Twitter and Facebook. Draw reads the result from
 * userData.additionalStore and the ranking list, keeps the player's rank and league name in
 * fields, and then calls DisplayBase to wire the buttons whose share messages use those fields.
 * The buttons are wired only once Draw has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingResult : DialogBase
{
  public Dictionary<string,object> renkingResult;
  public GameObject prefabRanking;

  /// <summary>
  /// Set by Draw only when the player's record is found; the share handlers pass both into the
  /// message.
  /// </summary>
  private string leagueName;
  private string rankStr;

  protected override void Awake()
  {
    UILabel interval = transform.FindChild("Reward/Text").GetComponent<UILabel>();
    interval.text = L10n.Get("ごほうびをゲットしたゾ！");
  }

  public void Draw()
  {
    renkingResult = GameData.userData.additionalStore[Api.Key.RankingResult] as Dictionary<string,object>;
    var hasReward = false;
    if(renkingResult.ContainsKey("prize")){
      var prize = Util.ConvertListObjectToDictionary(renkingResult["prize"] as List<object>);
      if(prize.Count > 0){
        // At most three rewards are shown; the grid moves 100 units left per extra reward, e.g. 3
        // rewards put it at x = -200 and 1 reward at 0.
        var count          = (prize.Count <= 3) ? prize.Count : 3;
        var rewardObj      = transform.FindChild("Reward").gameObject;
        var grid           = transform.FindChild("Reward/Grid").GetComponent<UIGrid>();
        var rewardPosition = grid.gameObject.transform.localPosition;
        rewardPosition.x = (count - 1) * -100;
        grid.gameObject.transform.localPosition = rewardPosition;
        var num = 1;
        foreach(var info in prize){
          var target = grid.transform.FindChild( string.Format("Reward{0}",num) ).gameObject;
          var itemBase = new RewardView( ObjectExtensions.ToInt(info["item_id"]), ObjectExtensions.ToInt(info["kind"]), ObjectExtensions.ToInt(info["item_num"]) );
          itemBase.SetImageToItemSize( target, RewardView.ImageType.Enable, "l" );
          target.transform.FindChild("list/LabelAmount").GetComponent<UILabel>().text = string.Format("{0:#,0}", ObjectExtensions.ToInt(info["item_num"]));
          target.SetActive(true);
          // Fills Reward1 to Reward3 in order and stops after the third.
          if( ++num > 3 ) break;
        }
        grid.repositionNow = true;
        rewardObj.SetActive(true);
        hasReward = true;
      }
    }
    var cosplayeList = GameData.masterData.GetList("cosplay_base");
    var rankingList = GameData.userData.GetRankingList(Api.Key.RankingResult);
    // With rewards shown, the player's row is placed 125 units higher.
    var prafabPosition = hasReward ? new Vector3(0,125,0) : new Vector3(0,0,0);
    var prefabScale    = new Vector3(1,1,1);
    var roation        = Quaternion.identity;
    var rank = 0;
    foreach(var record in rankingList){
      rank++;
      // Only the player's own record gets a row, but rank still counts every record before it.
      if(record["player_id"].ToString() != GameData.userData.GetString(Api.Key.PlayerID)) continue;
      
      var friendRecord = (FriendDetail)Util.ConvertDictionaryObjectToString(record);
      var rankingPrefab = Instantiate(prefabRanking) as GameObject;
      rankingPrefab.transform.parent        = transform.FindChild("BG/Inner").transform;
      rankingPrefab.transform.localPosition = prafabPosition;
      rankingPrefab.transform.localRotation = roation;
      rankingPrefab.transform.localScale    = prefabScale;
      // Adding 1000 gives names of equal length for ranks below 9000, so name order matches rank
      // order, e.g. rank 7 becomes 1007_Friend.
      rankingPrefab.name                    = string.Format("{0}_Friend", rank + 1000);
      var rankingView = rankingPrefab.transform.GetComponent<RankingList>();
      var equipCosplayRank = int.Parse( record["rank"].ToString() );

      // A rank of 0 in the record falls back to the position in the list, e.g. the third record
      // gives 3.
      if( equipCosplayRank == 0 )
      {
        equipCosplayRank = rank;
      }
      var cosplayBase = (CosplayBase) cosplayeList.Find( (s) => { return s["card_id"] == friendRecord.equip_card_id.ToString(); } );
      rankingView.Initialize(friendRecord, cosplayBase, false);
     

      rankingView.Draw();
      var league 	= GameData.masterData.GetList("league_base");

      var ownerLeauge = (LeagueBase) league.Find( (d) => { return d["id"].ToString() == record["league"].ToString(); } );
      this.leagueName = ownerLeauge.name;
      this.rankStr = equipCosplayRank.ToString();
      // Stops after the player's row, so at most one row is created.
      break;
    }
    DisplayBase();
  }

  private void DisplayBase() {
    var go = transform.Find("next_l").gameObject;
    var fb = transform.Find("Share/share_fb").gameObject;
    var line = transform.Find("Share/share_li").gameObject;
    var tw = transform.Find("Share/share_tw").gameObject;
    
    UIEventListener.Get(go).onClick = OnClickButtonOK;
    // Button2, Button3 and Button4 are the LINE, Twitter and Facebook shares.
    UIEventListener.Get(line).onClick = OnClickButton2;
    UIEventListener.Get(tw).onClick = OnClickButton3;
    UIEventListener.Get(fb).onClick = OnClickButton4;

  }

  public void OnClickButtonOK(GameObject go)
  {
    Close(go);
  }
  public void OnClickButton2(GameObject go)
  {
    SnsPlugin.LineStart(SNSMessage.GetRankingResultSNSMessage(SNSMessage.SNSType.Line, rankStr, leagueName));
  }
  public void OnClickButton3(GameObject go)
  {
    SnsPlugin.TwitterStart(SNSMessage.GetRankingResultSNSMessage(SNSMessage.SNSType.Twitter, rankStr, leagueName));
  }
  public void OnClickButton4(GameObject go)
  {
    SnsPlugin.FacebookStart(SNSMessage.GetRankingResultSNSMessage(SNSMessage.SNSType.Facebook, rankStr, leagueName));
  }

}
