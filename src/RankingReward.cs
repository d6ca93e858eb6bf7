/*
 * Shows the rewards of the player's current league, one row per rank. Start wires the close and
 * class buttons and calls Draw, which finds the player's league from the current ranking and
 * groups that league's league_reward entries by rank. Draw then instantiates one RewardsList row
 * per rank. The class button swaps this dialog for RankingClass under PanelMenu.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingReward : DialogBase
{
  public GameObject prefabRankingReward;

  protected override void Start()
  {

    GameObject close = transform.FindChild("BG/ButtonClose").gameObject;
    UIEventListener.Get(close).onClick = Close;

    GameObject classButton = transform.FindChild("BG/ButtonClass").gameObject;
    UIEventListener.Get(classButton).onClick = this.onClickClass;

    Draw();
  }

  private void Draw()
  {
    // my point
    var ranking = GameData.userData.GetRankingList(Api.Key.Ranking);
    // Null if the player is not in the current ranking, and nothing is drawn then.
    var ownerRanking = ranking.Find( (d) => { return d["player_id"].ToString() == GameData.userData.GetString(Api.Key.PlayerID); } );
    // A player missing from the current ranking gets a dialog with no class and no reward rows.
    if( ownerRanking == null ) return;
    
    // my league
    var leagues = GameData.masterData.GetList("league_base");
    var ownerLeauge = (LeagueBase) leagues.Find( (d) => { return d["id"].ToString() == ownerRanking["league"].ToString(); } );

    GameObject classObj = transform.FindChild("BG/Class").gameObject;
    classObj.GetComponent<UISprite>().spriteName = ownerLeauge.IcoName;
    classObj.SetActive(true);
    transform.FindChild("BG/Class").GetComponent<UISprite>().spriteName = ownerLeauge.IcoName;
    transform.FindChild("BG/Name").GetComponent<UILabel>().text = ownerLeauge.name;

    // rewards by rank
    var rankingRewards = GameData.masterData.GetList("league_reward");
    GameObject contents     = transform.FindChild("BG/ScrollView/Grid").gameObject;

    var prafabPosition = new Vector3(0,0,0);
    var prefabScale    = new Vector3(1,1,1);
    var roation        = Quaternion.identity;

    var rewardsList = new Dictionary<int,List<LeagueReward>>();
    foreach( LeagueReward reward in rankingRewards )
    {
      // Keeps only entries of the player's league and groups them by rank, e.g. entries with ranks
      // 3, 1, 1 give rank 1 with two rewards and rank 3 with one.
      if( reward.id != ownerLeauge.id )continue;
      if( !rewardsList.ContainsKey( reward.rank ) ) rewardsList[ reward.rank ] = new List<LeagueReward>();
      rewardsList[ reward.rank ].Add(reward);
    }

    // The sorted copy makes the rows get created in ascending rank order.
    var sortedRankList = new SortedDictionary<int, List<LeagueReward>>( rewardsList );

    foreach( KeyValuePair<int,List<LeagueReward>> pair in sortedRankList )
    {
      GameObject rankingRewardPrefab = Instantiate(prefabRankingReward) as GameObject;
      rankingRewardPrefab.transform.parent        = contents.transform;
      rankingRewardPrefab.transform.localPosition = prafabPosition;
      rankingRewardPrefab.transform.localRotation = roation;
      rankingRewardPrefab.transform.localScale    = prefabScale;
      // Offsetting by 1000 keeps names the same length so they order like the ranks, e.g.
      // 1003_Reward.
      rankingRewardPrefab.name                    = string.Format("{0}_Reward", pair.Key + 1000);
      var _rewardsList = rankingRewardPrefab.transform.GetComponent<RewardsList>();
      _rewardsList.rankingNumber = pair.Key;
      _rewardsList.leagueRewards = pair.Value;
      _rewardsList.Draw();
    }

    contents.GetComponent<UIGrid>().repositionNow = true;

  }

  public void onClickClass( GameObject go )
  {
    AudioUtil.PlaySingleVoice("say_class");
    GameObject mainPanel = GameObject.Find("PanelMenu").gameObject;
    DialogController.Open(mainPanel, "Ranking/RankingClass", false);
    // Goes through the overridden Close, so the close voice plays after the class voice.
    Close( go );
  }

  public override void Close( GameObject go )
  {
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
    base.Close( go );
  }
}
