/*
 * Settings dialog with five on/off toggles for BGM, SE, voice, run effects and other effects, plus
 * an all-off switch; each toggle is backed by a 0/1 int in GameData. Each click handler flips its
 * value, redraws the checkbox through SetCheckBox, persists the value with GamePlayerPrefs and,
 * for the audio toggles, updates AudioPlayer mute flags and playback. The all-off switch goes
 * through AllDataSet, which overwrites all five values, saves and redraws them, and disables or
 * re-enables their buttons. Awake loads the saved state into the checkboxes, fills the localized
 * labels, and hides the voice row while moving the effect rows up.
 */
using UnityEngine;


public class Configuration : DialogBase {

	/// <summary>
	/// Re-entry guard: every click handler sets it on entry and clears it on exit, and both close
	/// paths return early while it is set.
	/// </summary>
	bool isClickBtn = false;

	protected override void Awake ()
	{
		//設定データセット
		SetCheckBox("BGMCheck", GameData.soundSetting);
		SetCheckBox("SECheck", GameData.seSetting);
		SetCheckBox("VOICECheck", GameData.voiceSetting);
		SetCheckBox("RunEffectCheck", GameData.effectSetting);
		SetCheckBox("OtherEffectCheck", GameData.otherEffectSetting);
		SetCheckBox("AllOffSetting/AllCheck", GameData.allLowSpecSetting);
		// If all-off was saved as 1, the dialog reapplies it on open: all five settings go to 0,
		// their buttons are disabled and BGM is stopped.
		if(GameData.allLowSpecSetting == 1){AllDataSet(0);}

		UILabel BGMExplain = transform.FindChild("BG/SettingBtn/BGMExplain").GetComponent<UILabel>();
		UILabel SEExplain = transform.FindChild("BG/SettingBtn/SEExplain").GetComponent<UILabel>();
		UILabel VOICEExplain = transform.FindChild("BG/SettingBtn/VOICEExplain").GetComponent<UILabel>();
		UILabel RunEffectExplain = transform.FindChild("BG/SettingBtn/RunExplain").GetComponent<UILabel>();
		UILabel OtherEffectExplain = transform.FindChild("BG/SettingBtn/OtherExplain").GetComponent<UILabel>();
		UILabel AllOffExplain = transform.FindChild("BG/SettingBtn/AllOffSetting/Label").GetComponent<UILabel>();
		UILabel Message = transform.FindChild("BG/Message/Label").GetComponent<UILabel>();

		BGMExplain.text = L10n.Get("ゲーム中に流れる音楽の設定");
		SEExplain.text = L10n.Get("ボタン音などの設定");
		VOICEExplain.text = L10n.Get("声の設定");
		RunEffectExplain.text = L10n.Get("ラン中のエフェクトや、\nおとなの表示");
		OtherEffectExplain.text = L10n.Get("ポップアップアニメーションの設定");
		AllOffExplain.text = L10n.Get("すべてOFFにする");
		Message.text = 	L10n.Get("動きがおそかったり、アプリが落ちる時は「全てOFF」にしてね！");

		//ボイス設定を消す
		transform.FindChild("BG/SettingBtn/VOICECheck").gameObject.SetActive(false);
		transform.FindChild("BG/SettingBtn/VOICEExplain").gameObject.SetActive(false);
		// Only the layout changes here; Transform.Find still reaches the inactive VOICECheck, so
		// SetCheckBox and SetEnableBtn keep working on it.
		transform.FindChild("BG/SettingBtn/RunEffectCheck").gameObject.transform.localPosition = new Vector3(-241,34,0);
		transform.FindChild("BG/SettingBtn/OtherEffectCheck").gameObject.transform.localPosition = new Vector3(-244,-43,0);
		transform.FindChild("BG/SettingBtn/RunExplain").gameObject.transform.localPosition = new Vector3(-15,36,0);
		transform.FindChild("BG/SettingBtn/OtherExplain").gameObject.transform.localPosition = new Vector3(-15,-44,0);
	}

	public void OnClickBgmCheck() {
		if(isClickBtn) { return; }
    isClickBtn = true;

		//切り替え
		GameData.soundSetting = (GameData.soundSetting == 0) ? 1 : 0;
		SetCheckBox("BGMCheck", GameData.soundSetting);
		GamePlayerPrefs.Save("soundCheck", GameData.soundSetting.ToString());

    //停止、再生したいデータ
    AudioPlayer.muteBGM   = (GameData.soundSetting == 0);
    AudioPlayer.muteSE    = (GameData.seSetting == 0);
    AudioPlayer.muteVOICE = (GameData.voiceSetting == 0);
    //設定がONならメニューの音楽を再生
    if(GameData.soundSetting == 1){
      AudioPlayer.PlaySE("Select");
      AudioPlayer.PlayBGM("Menu");
    //OFFならBGM止める
    }else{
      AudioPlayer.StopBGM();
    }

    isClickBtn = false;
	}

	public void OnClickSeCheck() {
		if(isClickBtn) { return; }
    isClickBtn = true;

		//切り替え
		GameData.seSetting = (GameData.seSetting == 0) ? 1 : 0;
		SetCheckBox("SECheck", GameData.seSetting);
		GamePlayerPrefs.Save("seCheck", GameData.seSetting.ToString());

    AudioPlayer.muteBGM   = (GameData.soundSetting == 0);
    AudioPlayer.muteSE    = (GameData.seSetting == 0);
    AudioPlayer.muteVOICE = (GameData.voiceSetting == 0);
    if(GameData.seSetting == 1){
      AudioPlayer.PlaySE("Select");
    }

    isClickBtn = false;
	}

  //ボイス
	public void OnClickVoiceCheck() {
		if(isClickBtn) { return; }
    isClickBtn = true;

		//切り替え
		GameData.voiceSetting = (GameData.voiceSetting == 0) ? 1 : 0;
		SetCheckBox("VOICECheck", GameData.voiceSetting);
		GamePlayerPrefs.Save("voiceCheck", GameData.voiceSetting.ToString());

    AudioPlayer.muteBGM   = (GameData.soundSetting == 0);
    AudioPlayer.muteSE    = (GameData.seSetting == 0);
    AudioPlayer.muteVOICE = (GameData.voiceSetting == 0);
    if(GameData.voiceSetting == 1){
      AudioPlayer.PlaySE("Select");
    }

    isClickBtn = false;
	}

	public void OnClickEffectCheck() {
		if(isClickBtn) { return; }
    isClickBtn = true;

		//切り替え
		GameData.effectSetting = (GameData.effectSetting == 0) ? 1 : 0;
		// The effect toggles change no AudioPlayer state; they only store the value in GameData
		// and GamePlayerPrefs.
		SetCheckBox("RunEffectCheck", GameData.effectSetting);
		GamePlayerPrefs.Save("effectCheck", GameData.effectSetting.ToString());

    if(GameData.effectSetting == 1){
      AudioPlayer.PlaySE("Select");
    }

    isClickBtn = false;
	}

	public void OnClickOtherEffectCheck() {
		if(isClickBtn) { return; }
    isClickBtn = true;

		//切り替え
		GameData.otherEffectSetting = (GameData.otherEffectSetting == 0) ? 1 : 0;
		SetCheckBox("OtherEffectCheck", GameData.otherEffectSetting);
		GamePlayerPrefs.Save("otherEffectCheck", GameData.otherEffectSetting.ToString());

    if(GameData.otherEffectSetting == 1){
      AudioPlayer.PlaySE("Select");
    }

    isClickBtn = false;
	}

	public void OnClickAllSetCheck(){
		if(isClickBtn) { return; }
    isClickBtn = true;

		//切り替え
		GameData.allLowSpecSetting= (GameData.allLowSpecSetting == 0) ? 1 : 0;
		GamePlayerPrefs.Save("allLowSpecCheck", GameData.allLowSpecSetting.ToString());
		SetCheckBox("AllOffSetting/AllCheck", GameData.allLowSpecSetting);
		if(GameData.allLowSpecSetting == 1){
      // The Select sound plays before AllDataSet sets muteSE.
      AudioPlayer.PlaySE("Select");
			AllDataSet(0);
		}else{
			AllDataSet(1);
		}

    isClickBtn = false;
	}

	/// <summary>
	/// Writes currentSetting into all five settings, then saves and redraws them. Button state
	/// follows GameData.allLowSpecSetting, not the argument, so that flag must already be set: at 1
	/// the buttons are disabled and BGM stopped, otherwise they are enabled and the menu track
	/// played.
	/// </summary>
	private void AllDataSet(int currentSetting){
		AllGameDataSet(currentSetting);
		AllBtnSet();

		AudioPlayer.muteBGM   = (GameData.soundSetting == 0);
		AudioPlayer.muteSE    = (GameData.seSetting == 0);
		AudioPlayer.muteVOICE = (GameData.voiceSetting == 0);

		if(GameData.allLowSpecSetting == 1){
      SetEnableBtn("BGMCheck", false);
      SetEnableBtn("SECheck", false);
      SetEnableBtn("VOICECheck", false);
      SetEnableBtn("RunEffectCheck", false);
      SetEnableBtn("OtherEffectCheck", false);
      AudioPlayer.StopBGM();
    } else {
      SetEnableBtn("BGMCheck", true);
      SetEnableBtn("SECheck", true);
      SetEnableBtn("VOICECheck", true);
      SetEnableBtn("RunEffectCheck", true);
      SetEnableBtn("OtherEffectCheck", true);
      AudioPlayer.PlayBGM("Menu");
    }
	}

	private void AllGameDataSet(int setting){
		GameData.soundSetting = setting;
		GameData.seSetting = setting;
		GameData.voiceSetting = setting;
		GameData.effectSetting = setting;
		GameData.otherEffectSetting = setting;
	}

	/// <summary>
	/// Saves each setting under the same key its single toggle uses, so both paths read back the
	/// same way.
	/// </summary>
	private void AllBtnSet(){
		GamePlayerPrefs.Save("soundCheck", GameData.soundSetting.ToString());
		GamePlayerPrefs.Save("seCheck", GameData.seSetting.ToString());
		GamePlayerPrefs.Save("voiceCheck", GameData.voiceSetting.ToString());
		GamePlayerPrefs.Save("effectCheck", GameData.effectSetting.ToString());
		GamePlayerPrefs.Save("otherEffectCheck", GameData.otherEffectSetting.ToString());

		SetCheckBox("BGMCheck", GameData.soundSetting);
		SetCheckBox("SECheck", GameData.seSetting);
		SetCheckBox("VOICECheck", GameData.voiceSetting);
		SetCheckBox("RunEffectCheck", GameData.effectSetting);
		SetCheckBox("OtherEffectCheck", GameData.otherEffectSetting);
	}

	void SetEnableBtn(string ObjectName,bool isEnable){
		UIButton Btn = transform.Find(string.Format("BG/SettingBtn/{0}/Button",ObjectName)).GetComponent<UIButton>();
		Btn.isEnabled = isEnable;

	}




	/// <summary>
	/// The voice clip plays only when no handler is running; Close repeats the same guard.
	/// </summary>
	public void OnClickClose() {
    if(isClickBtn) { return; }

    AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
    Close(this.gameObject);
	}

	public override void Close(GameObject go) {
		if (isClickBtn) { return; }

		base.Close(go);
	}

  /// <summary>
  /// 1 shows check_on and any other value shows check_off. The sprite and the button's normalSprite
  /// are both set so that the button's idle state shows the same image.
  /// </summary>
  private void SetCheckBox(string ObjectName,int currentSetting){
    UISprite ChechBox = transform.Find(string.Format("BG/SettingBtn/{0}/Button",ObjectName)).GetComponent<UISprite>();
    UIButton Btn = transform.Find(string.Format("BG/SettingBtn/{0}/Button",ObjectName)).GetComponent<UIButton>();

    if(currentSetting == 1) {
      ChechBox.spriteName = "check_on";
			Btn.normalSprite = "check_on";
    } else {
      ChechBox.spriteName = "check_off";
			Btn.normalSprite = "check_off";
    }
  }
}
