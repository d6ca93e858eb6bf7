/*
 * Record dialog that shows the player's stats from GameData.userData as SpriteNumber widgets, the
 * player id with a copy button, and buttons that switch to the Option or Buy dialog. Start looks
 * up each widget, assigns its number and activates it. The battle row is filled only when battles
 * are enabled and is hidden otherwise.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Log : DialogBase {

  private SpriteNumber spriteNumber1;
  private SpriteNumber spriteNumber2;
  private SpriteNumber spriteNumber4;
  private SpriteNumber spriteNumber5;
  private SpriteNumber spriteNumber6;
  private SpriteNumber spriteNumber7;

  protected override void Start(){
    spriteNumber1 = transform.Find("List/List1/MileageInteger").GetComponent<SpriteNumber>();
    spriteNumber2 = transform.Find("List/List1/MileageDecimal").GetComponent<SpriteNumber>();
    spriteNumber4 = transform.Find("List/List3/PlayCount").GetComponent<SpriteNumber>();
    spriteNumber5 = transform.Find("List/List4/MedalAmount").GetComponent<SpriteNumber>();
    spriteNumber6 = transform.Find("Record/RecordPoint").GetComponent<SpriteNumber>();
    spriteNumber7 = transform.Find("List/List5/BattleCount").GetComponent<SpriteNumber>();

    // HiDistance is split into quotient and remainder by 10, shown either side of
    // MileageDecimalPoint: 1234 shows as 123.4.
    spriteNumber1.number = GameData.userData.GetInt(Api.Key.HiDistance)/10;
    spriteNumber2.number = GameData.userData.GetInt(Api.Key.HiDistance)%10;

    spriteNumber4.number = GameData.userData.GetInt(Api.Key.TotalPlay);
    spriteNumber5.number = GameData.userData.GetInt(Api.Key.HiMedal);
    // HiPoint is read as a long; the other stats are read as ints.
    spriteNumber6.number = GameData.userData.GetLong(Api.Key.HiPoint);

    // When battles are off, List5 is hidden. spriteNumber7 is still activated below, but it stays
    // invisible inside the inactive row.
    if(GameData.battle_enable){
      spriteNumber7.number = GameData.userData.GetInt(Api.Key.TotalBattle);
    }else{
      transform.FindChild("List/List5").gameObject.SetActive(false);
    }


    spriteNumber1.gameObject.SetActive(true);
    spriteNumber2.gameObject.SetActive(true);
    transform.Find("List/List1/MileageDecimalPoint").gameObject.SetActive(true);
    spriteNumber4.gameObject.SetActive(true);
    spriteNumber5.gameObject.SetActive(true);
    spriteNumber6.gameObject.SetActive(true);
    spriteNumber7.gameObject.SetActive(true);


    //プレイヤーID
    UILabel label1 = gameObject.transform.FindChild("List/List6/LabelCode").GetComponent<UILabel>();
    label1.text = GameData.userData.GetString(Api.Key.PlayerID);

    UILabel label2 = gameObject.transform.FindChild("List/List6/LabelText").GetComponent<UILabel>();
    label2.text = L10n.Get("あなたのプレイヤーID");

    //保存ボタン
    GameObject buttonCopy = gameObject.transform.FindChild("ButtonCopy").gameObject;
    UIEventListener.Get (buttonCopy).onClick = SendCodeToClipBoard;
  }

  public void SendCodeToClipBoard(GameObject go) {

	AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Copy);

    // The id is read again from userData rather than from the label.
    string playerId = GameData.userData.GetString(Api.Key.PlayerID);

    ClipBoard.SendClipBoard(playerId);

  }


  public void OnClickOptionButton() {

		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Option);
    // PanelMenu is found by name in the scene. The next dialog opens there before this one closes,
    // so Option or Buy replaces the record dialog.
    var panelMenu = GameObject.Find("PanelMenu");
    DialogController.Open (panelMenu, "Option/Option" , false);
    Close (this.gameObject);
  }

	public void OnClickBuyButton() {
	AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.BuyInformation);
		var panelMenu = GameObject.Find("PanelMenu");
		DialogController.Open (panelMenu, "Option/Buy" , false);
		Close (this.gameObject);
	}

	/// <summary>
	/// Only forwards to DialogBase.Close.
	/// </summary>
	public override void Close(GameObject go) {
		base.Close(go);
	}

	public void OnClickClose() {
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		Close(this.gameObject);
	}
}
