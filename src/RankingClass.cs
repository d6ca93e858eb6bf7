/*
 * Shows the player's current ranking class and the next one, with the score needed to reach it.
 * Start localises the labels, wires the close and reward buttons, then calls Draw, which finds the
 * player's row in the current ranking and walks the league master list to pick both classes. The
 * reward button swaps this dialog for RankingReward under PanelMenu.
 */
using UnityEngine;

public class RankingClass : DialogBase
{
  protected override void Start()
  {
    GameObject close = transform.FindChild("BG/ButtonClose").gameObject;
    UIEventListener.Get(close).onClick = Close;

    GameObject rewardButton = transform.FindChild("BG/ButtonReward").gameObject;
    UIEventListener.Get(rewardButton).onClick = this.onClickReward;
    
    UILabel useText = transform.FindChild("BG/ScrollView/Condition/Label").GetComponent<UILabel>();
    UILabel scoreText = transform.FindChild("BG/ScrollView/Condition/ScoreTitle").GetComponent<UILabel>();
    UILabel beforeText = transform.FindChild("BG/ScrollView/ClassBGBefore/Title").GetComponent<UILabel>();
    UILabel afterText = transform.FindChild("BG/ScrollView/ClassBGAfter/Title").GetComponent<UILabel>();

    useText.text = L10n.Get(Message.KEY_578_CLASS_UP_TERM);
    scoreText.text = L10n.Get(Message.KEY_559_SCORE);
    beforeText.text = L10n.Get(Message.KEY_579_YOUR_CLASS);
    afterText.text = L10n.Get(Message.KEY_568_NEXT_CLASS);

    Draw();
  }

  private void Draw()
  {
    // my point
    var ranking = GameData.userData.GetRankingList(Api.Key.Ranking);
    // Finds the player's own row in the current ranking. Find returns null when the player is
    // absent, and nothing is drawn then.
    var myRow = ranking.Find((d) => {return d["player_id"].ToString() == GameData.userData.GetString(Api.Key.PlayerID);});
    if( myRow == null ) return;
    var myLeagueId = myRow["league"];
    

    LeagueBase beforeLeague = null;
    LeagueBase afterLeague = null;
    bool beforeCheck = false;
      var leagues = GameData.masterData.GetList("league_base");
      // Walks league_base in list order: the player's league becomes beforeLeague, and the entry
      // right after it becomes afterLeague only if it is enabled. The loop stops on that next
      // entry either way, so a disabled or absent next league leaves afterLeague null. Example:
      // leagues 1, 2, 3 with the player in 2 give before 2 and after 3 when 3 is enabled.
      foreach( LeagueBase league in leagues )
      {
        if( league.id.ToString() == myLeagueId.ToString() )
        {
          beforeLeague = league;
          beforeCheck = true;
        }
        else if( beforeCheck )
        {
          if( league.IsEnable() ) afterLeague = league;
          break;
        }
      }

    GameObject BeforeBG       = transform.FindChild("BG/ScrollView/ClassBGBefore").gameObject;
    GameObject AfterBG        = transform.FindChild("BG/ScrollView/ClassBGAfter").gameObject;
    GameObject AfterNone      = transform.FindChild("BG/ScrollView/ClassComingSoon").gameObject;
    GameObject ScoreTile      = transform.FindChild("BG/ScrollView/Condition/ScoreTitle").gameObject;
    UILabel scoreText = transform.FindChild("BG/ScrollView/Condition/Score").GetComponent<UILabel>();
    
    BeforeBG.transform.FindChild( "Class" ).GetComponent<UISprite>().spriteName = beforeLeague.IcoName;
    BeforeBG.transform.FindChild( "Name" ).GetComponent<UILabel>().text = beforeLeague.name;
    BeforeBG.SetActive(true);

    if( afterLeague != null ) {
      AfterBG.transform.FindChild( "Class" ).GetComponent<UISprite>().spriteName = afterLeague.IcoName;
      AfterBG.transform.FindChild( "Name" ).GetComponent<UILabel>().text = afterLeague.name;
      AfterBG.SetActive(true);
      
      // #,0 adds thousands separators, so a hi_point of 12000 shows as 12,000 followed by the
      // localised suffix.
      scoreText.text = L10n.Format("{0:#,0}てん以上", afterLeague.hi_point);
    }else{
      // At the top class, or when the next league is disabled, the coming-soon panel replaces the
      // next-class block and its score title.
      AfterNone.SetActive(true);
      ScoreTile.SetActive(false);
      scoreText.text = L10n.Get("現在のさいこうクラスだゾ！");
    }
  }

  public void onClickReward( GameObject go )
  {
    AudioUtil.PlaySingleVoice("say_gohoubi");
    GameObject mainPanel = GameObject.Find("PanelMenu").gameObject;
    DialogController.Open(mainPanel, "Ranking/RankingReward", false);
    base.Close( go );
  }

  public override void Close( GameObject go )
  {
    // onClickReward calls base.Close directly, so this close voice plays only for closes that go
    // through this override.
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
    base.Close( go );
  }
}
