/*
 * Dialog that issues a transfer code. Start requests a code from the server, stores it in
 * GameData.checkAuthCode and GamePlayerPrefs, and shows it with its remaining lifetime; OK closes
 * the dialog.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class DataMigrationOutput : DialogBase {

	protected override void Awake ()
	{
		UILabel label1 = transform.FindChild("BG/inner/Label1").GetComponent<UILabel>();
		UILabel label2 = transform.FindChild("BG/inner/Label2").GetComponent<UILabel>();
		label1.text = L10n.Get("あなたのひきつぎコード");
		label2.text = L10n.Get("※ひきつぎコードは、必ずメモやスクショをとってね！\n※他の人にはぜったいに教えないでね！\n※期限をすぎると使えなくなってしまうので、注意してね！");

		//ボタン
		GameObject BtnOk = transform.FindChild("BG/BtnOK").gameObject;
		UIEventListener.Get(BtnOk).onClick = Close;
	}

	protected override void	Start ()
	{
    StartCoroutine("SetAuthorizationCode");
	}

  private IEnumerator SetAuthorizationCode () {
    RequestController req = RequestController.Create (Api.RequestApi.GetAuthorizationCode);
    yield return StartCoroutine (req.SendRequest ());

    if (req.error) {
      req.OpenErrorDailog ();
      yield break;
    }

    var info = req.apiResult;

    UILabel code = transform.FindChild("BG/inner/Code/LabelCode").GetComponent<UILabel>();
    // The code is saved before it is displayed. life_time goes through int.Parse, which throws on
    // a non-integer value and leaves the time label unfilled.
    GameData.checkAuthCode = info ["auth_code"].ToString();
    GamePlayerPrefs.Save (GamePlayerPrefs.CheckAuthCode, GameData.checkAuthCode);
    code.text = GameData.checkAuthCode;

    UILabel labelTime = transform.FindChild("BG/inner/Time/Label").GetComponent<UILabel>();
    labelTime.text = L10n.Format("あと {0} 有効",Util.LastTimestampText(int.Parse(info["life_time"].ToString())));
  }
}
