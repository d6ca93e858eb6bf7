using UnityEngine;

/// <summary>
/// The dialog shown when the session is lost or the player asks to leave it. In the lobby scene OK
/// only closes it, so the player can try again; anywhere else OK ends the battle and goes back to
/// the menu. The close button, shown by ChangeClose(true), keeps the battle going.
/// </summary>
public class SessionDisConnect : DialogBase
{
	protected override void Start()
	{
		// Also made bare, with no buttons, just to call EndBattle.
		Transform ok = transform.FindChild("ButtonOK");
		if (ok) UIEventListener.Get(ok.gameObject).onClick = OnClickOK;
		Transform close = transform.FindChild("ButtonClose");
		if (close) UIEventListener.Get(close.gameObject).onClick = Close;
	}

	public void ChangeMessage(string message)
	{
		transform.FindChild("Text").GetComponent<UILabel>().text = message;
	}

	/// <summary>
	/// The second line, that the battle ends and the menu comes back.
	/// </summary>
	public void ChangeText2Flg(bool flg)
	{
		transform.FindChild("Text2").gameObject.SetActive(flg);
	}

	public void ChangeTitleFlg(bool flg)
	{
		transform.FindChild("Title").gameObject.SetActive(flg);
	}

	public void ChangeClose(bool flg)
	{
		transform.FindChild("ButtonClose").gameObject.SetActive(flg);
	}

	public void OnClickOK(GameObject go)
	{
		AudioPlayer.PlaySE("Select");
		if (FindObjectOfType<SessionSceneController>() != null) {
			Close(go);
			return;
		}
		EndBattle();
	}

	/// <summary>
	/// セッションを終了してメニューへ戻る
	/// </summary>
	public void EndBattle()
	{
		GameObject sessionObject = GameObject.Find("SessionController");
		if (sessionObject) {
			sessionObject.GetComponent<SessionController>().EndSession();
			Destroy(sessionObject);
		}
		PlayersManager.instance.missionDataReset();
		SceneLoader.LoadLevel("Menu");
	}
}
