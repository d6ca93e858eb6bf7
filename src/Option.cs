/*
 * Runs the options dialog: Awake wires the language and data-migration buttons and fills in the
 * current language sprite, the push checkbox and the app version. Log and Buy open their dialogs
 * under PanelMenu and close this one, while the other buttons open child dialogs with this dialog
 * as parent. The isRequest flag is shared by the push toggle, its coroutine and both close paths,
 * so the dialog stays open while a push-status request is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Option : DialogBase {
  /// <summary>
  /// Set when a push-status request starts and cleared by UpdatePushStatus; while set, push
  /// toggling and closing are ignored.
  /// </summary>
  bool isRequest;
  string buttonPathFormat;

  protected override void Awake()
  {
    // Every child path below is built from this group name, so it must be set before initCheck,
    // ToggleCheck or any lookup runs.
    buttonPathFormat = "ButtonL10n";
    GameObject langButton = transform.FindChild(string.Format("{0}/langButton", buttonPathFormat)).gameObject;
    GameObject migraButton = transform.FindChild(string.Format("{0}/migraButton", buttonPathFormat)).gameObject;

    UIEventListener.Get( langButton ).onClick	= OnClickLangSelect;
    UIEventListener.Get( migraButton ).onClick	= OnClickDataMigration;

    UISprite sp = langButton.transform.FindChild("BtnSpriteJp").GetComponent<UISprite>();
    // The saved language is stored as the enum's integer value; only Es gets the esp_jp sprite,
    // and any other value falls back to eng_jp.
    switch ((LanguageSelectBase.Lang)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.Language))) {
      case LanguageSelectBase.Lang.Es:
        sp.spriteName = "esp_jp";
        break;
      default:
        sp.spriteName = "eng_jp";
        break;
    }

    GameObject L10nGroup = transform.FindChild(buttonPathFormat).gameObject;
    L10nGroup.SetActive(true);

    // Draws the saved push setting without saving it again; 1 shows check_on, any other value
    // check_off.
    initCheck("pushCheck", GameData.pushSetting);

    UILabel versionNumber = transform.Find(string.Format("{0}/Version/versionNumber", buttonPathFormat)).GetComponent<UILabel>();
    UILabel versionText = transform.Find(string.Format("{0}/Version/caption", buttonPathFormat)).GetComponent<UILabel>();
    versionNumber.text = GameData.appVersion;
    versionText.text = L10n.Get("現在のバージョン：");
  }

  public void OnClickLogButton()
  {
    AudioPlayer.PlaySingleSE("Select");
    GameObject mainPanel = GameObject.Find("PanelMenu");
    DialogController.Open(mainPanel, "Option/Log", false);
    base.Close(gameObject);
  }

  public void OnClickBuyButton()
  {
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.BuyInformation );

    GameObject mainPanel = GameObject.Find("PanelMenu");
    DialogController.Open(mainPanel, "Option/Buy", false);
    base.Close(gameObject);
  }

  public void OnClickPushCheck()
  {
    if(isRequest) return;
    // Flips GameData.pushSetting and the saved pref before the request, so the server receives the
    // new value.
    ToggleCheck("pushCheck", ref GameData.pushSetting);
    // The sound plays only when the setting was just turned on.
    if( GameData.pushSetting == 1 ) this.SEPlay("Select");

    isRequest = true;
    StartCoroutine("UpdatePushStatus");
  }

  IEnumerator UpdatePushStatus()
  {
    // The request body carries the toggled value, e.g. push_ok=1 after switching notifications on.
    var dataSet = new Dictionary<string, string>(){{"push_ok", GameData.pushSetting.ToString()}};
    var req = RequestController.Create(Api.RequestApi.PushStatus, dataSet);
    req.errorDialogParent = gameObject;
    // Waits for the whole request before checking req.error; an error opens its dialog attached to
    // this one.
    yield return StartCoroutine( req.SendRequest() );
    if(req.error){
      req.OpenErrorDailog();
      yield break;
    }
    isRequest = false;
    yield return null;
  }

  public void OnClickConfigurationButton()
  {
    AudioPlayer.PlaySE("Select");
    DialogController.Open(gameObject, "Option/Configuration", false);
  }

  public void OnClickHelpButton()
  {
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Help );
    DialogController.Open(gameObject, "Option/Help", false);
  }

  public void OnClickTutorialButton()
  {
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Tutorial );
    // When battles are enabled the player picks a tutorial in SelectTutorial; otherwise the
    // tutorial scene loads straight away.
    if( GameData.battle_enable )
    {
      DialogController.Open(gameObject, "Option/SelectTutorial", false);
    }
    else
    {
      SceneLoader.LoadLevel("Tutorial");
    }
  }

  public void OnClickRalbenorButton()
  {
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Ralbenor );
    // A null Ralbenor ID sends the player to the registration tab instead of the Ralbenor dialog.
    if(GameData.userData.GetString(Api.Key.RalbenorID) == null){
      DialogController.Open(gameObject, "Option/RalbenorRegistTab", false);
    }else{
      DialogController.Open(gameObject, "Option/Ralbenor", false);
    }
  }

  public void OnClickInfoButton()
  {
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Notice );
    DialogController.Open(gameObject, "Option/Info", false);
  }

  public void OnClickClose()
  {
    if(isRequest) return;
    AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
    base.Close(gameObject);
  }

	public override void Close( GameObject go ){
		// Guards closes that reach this dialog through the virtual Close, not only through the
		// close button.
		if(isRequest) return;
		base.Close( go );
	}

	public void OnClickLangSelect( GameObject go ){
		DialogController.Open( gameObject, "Option/LanguageSelect", false );
	}

	public void OnClickDataMigration( GameObject go ){
		DialogController.Open( gameObject, "Option/DataMigration/DataMigrationTop", false );
	}

  /// <summary>
  /// Flips currentSetting between 1 and 0 and saves it under ObjectName as "1" or "0"; any value
  /// other than 1 counts as off and becomes 1. The UISprite and the UIButton normal sprite are both
  /// changed so the two stay in step.
  /// </summary>
  void ToggleCheck(string ObjectName, ref int currentSetting)
  {
    string objPath = string.Format("{0}/{1}/Button", buttonPathFormat, ObjectName);
    UISprite disableButton = transform.Find(objPath).GetComponent<UISprite>();
    UIButton enableButton = transform.Find(objPath).GetComponent<UIButton>();

    if( currentSetting == 1 )
    {
      disableButton.spriteName = "check_off";
      enableButton.normalSprite = "check_off";
      GamePlayerPrefs.Save( ObjectName, "0" );
      currentSetting = 0;
    }
    else
    {
      disableButton.spriteName = "check_on";
      enableButton.normalSprite = "check_on";
      GamePlayerPrefs.Save( ObjectName, "1" );
      currentSetting = 1;
    }
  }
  /// <summary>
  /// Same lookup as ToggleCheck, but it only draws the given value and saves nothing.
  /// </summary>
  void initCheck(string ObjectName, int currentSetting)
  {
    string objPath = string.Format("{0}/{1}/Button", buttonPathFormat, ObjectName);
    UISprite disableButton = transform.Find(objPath).GetComponent<UISprite>();
    UIButton enableButton = transform.Find(objPath).GetComponent<UIButton>();
    if( currentSetting == 1 )
    {
      disableButton.spriteName = "check_on";
      enableButton.normalSprite = "check_on";
    }
    else
    {
      disableButton.spriteName = "check_off";
      enableButton.normalSprite = "check_off";
    }
  }
}
