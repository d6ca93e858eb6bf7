using UnityEngine;

/// <summary>
/// The lobby dialog, shown by the host and by every runner that has joined: one row per slot (1P
/// to 4P) with costume, level and name, marked ready once that member's status has arrived. Only
/// the host's dialog has the start button. Closing it leaves the session.
/// </summary>
public class HostMatching : DialogBase
{
	private const int PLAYER_MAX = 4;

	public bool asServer;

	/// <summary>
	/// The peer shown in each row; null for an empty row.
	/// </summary>
	private string[] peerIDs = new string[PLAYER_MAX];

	protected override void Start()
	{
		GameObject startButton = transform.FindChild("ButtonStart").gameObject;
		startButton.SetActive(asServer);
		UIEventListener.Get(startButton).onClick = OnClickStart;
		UIEventListener.Get(transform.FindChild("ButtonClose").gameObject).onClick = Close;
		PlayerUpdate();
	}

	public void SetUser(int index, int cosplayID, int level, string name, string peerID)
	{
		peerIDs[index] = peerID;
		Transform user = UserRow(index);
		AtlasChangeCosplay.DrawCosplayId(user.FindChild("Icon").gameObject, cosplayID, AtlasChangeCosplay.TYPE.Icon);
		user.FindChild("Level").GetComponent<AtlasNumber>().number = level;
		user.FindChild("Name").GetComponent<UILabel>().text = name;
		user.gameObject.SetActive(true);
		PlayerUpdate();
	}

	public void ResetUser(string peerID)
	{
		int index = System.Array.IndexOf(peerIDs, peerID);
		if (index < 0) return;
		peerIDs[index] = null;
		UserRow(index).gameObject.SetActive(false);
	}

	/// <summary>
	/// Marks each member whose status has arrived as ready.
	/// </summary>
	public void PlayerUpdate()
	{
		var playersStatus = PlayersManager.instance.playersStatus;
		for (int i = 0; i < PLAYER_MAX; i++) {
			bool ready = peerIDs[i] != null && playersStatus.ContainsKey(peerIDs[i]);
			UserRow(i).FindChild("Ready").gameObject.SetActive(ready);
		}
	}

	private Transform UserRow(int index)
	{
		return transform.FindChild(string.Format("User{0}", index + 1));
	}

	private void OnClickStart(GameObject go)
	{
		AudioPlayer.PlaySE("Select");
		SessionScene().pushStartBtn();
	}

	public override void Close(GameObject go)
	{
		AudioUtil.PlaySingleVoice("say_close");
		SessionSceneController scene = SessionScene();
		scene.switchTouchBtn(false);
		scene.EndSession();
		base.Close(go);
	}

	private SessionSceneController SessionScene()
	{
		return GameObject.Find("SessionSceneController").GetComponent<SessionSceneController>();
	}
}
