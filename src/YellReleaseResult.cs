/*
 * Shows the seat-added result. Awake refreshes the menu's user info and adults when a
 * MenuController object exists, sets localized text and clears the YellSeatOpenDialog flag. Start
 * plays a voice line.
 */
using UnityEngine;

public class YellReleaseResult : DialogBase
{
	protected override void Awake()
	{
		GameObject buttonOK = transform.FindChild("button").gameObject;
		UIEventListener.Get(buttonOK).onClick = Close;

		// おうえんせき解放から戻った時にメニュー更新
		GameObject menuObj = GameObject.Find("MenuController");
		if (menuObj != null)
		{
			MenuController menu = menuObj.GetComponent<MenuController>();
			menu.UserInfoUpdate();
			menu.SetAdult(true);
		}
		UILabel text = transform.FindChild("text1/label1").GetComponent<UILabel>();
		UILabel helpText = transform.FindChild("text1/label2").GetComponent<UILabel>();
		text.text = L10n.Get("おうえんせき がふえました！");
		helpText.text = L10n.Get("おうえん してくれるおとなを呼ぼう！");
		// The flag is cleared as soon as the dialog is created, before the player presses OK.
		GameData.userData.additionalStore[Api.Key.YellSeatOpenDialog] = 0;
	}

	protected override void Start() {
		AudioUtil.PlaySingleVoice("say_wahaha");
	}


	public override void Close(GameObject go) {
		AudioPlayer.PlaySingleSE("Select");
		base.Close(go);
	}
}
