/*
 * Announces the player's league at the start of a ranking period. Draw shows a promotion or stay
 * banner by comparing the two league ids, then shows the new league's icon and name.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingStart : DialogBase
{
  public int oldLeagueId = 1;
  public int newLeagueId = 1;

  protected override void Awake()
  {
    UILabel interval = transform.FindChild("BG/Interval").GetComponent<UILabel>();
    interval.text = L10n.Get("期間");
  }

  public void Draw()
  {
    // Only a strictly higher new id counts as a promotion; equal ids, as with both defaults of 1,
    // show ResultStay.
    if(newLeagueId > oldLeagueId){
      transform.FindChild("ResultNew").gameObject.SetActive(true);
    }else{
      transform.FindChild("ResultStay").gameObject.SetActive(true);
    }
    GameObject classObj = transform.FindChild("ClassBG/Class").gameObject;
    GameObject nameObj = transform.FindChild("ClassBG/Name").gameObject;
    var league 	= GameData.masterData.GetList("league_base");
    var leauge = (LeagueBase) league.Find( (d) => { return d["id"].ToString() == newLeagueId.ToString(); } );
    if(leauge != null){
      classObj.GetComponent<UISprite>().spriteName = leauge.IcoName;
      nameObj.GetComponent<UILabel>().text = leauge.name;
    }
    classObj.SetActive(true);
    nameObj.SetActive(true);
    DisplayBase();
  }

  private void DisplayBase()
  {
    var go = transform.Find("ButtonOK").gameObject;
    UIEventListener.Get(go).onClick = OnClickButtonOK;
  }

  public virtual void OnClickButtonOK(GameObject go)
  {
    // Drops the stored ranking result and status from additionalStore before the dialog closes.
    GameData.userData.additionalStore.Remove(Api.Key.RankingResult);
    GameData.userData.additionalStore.Remove(Api.Key.RankingStatus);
    Close(go);
  }

}
