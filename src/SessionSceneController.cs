/*
 * Runs the multiplayer matching screen. Start wires SessionController callbacks to this
 * controller's handlers; the player then hosts or joins a session, lobby members are tracked
 * through the host-matching and runner-matching dialogs, and the PreBattle scene is loaded when a
 * game starts. Both host and client identify themselves with a user_cosplay_level_name string and
 * build their own StatusInfo in DownloadSupporterLevel, which first waits for the battle coupon
 * request. Clients send their status to the host, which merges it into PlayersManager and
 * broadcasts the whole table back. The touchBtn flag blocks further button presses until something
 * calls switchTouchBtn(false).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class SessionSceneController : MonoBehaviour
{
	public GameObject loginPanel;
	public GameObject logBtn;

	/// <summary>
	/// Obtained in Start from the "SessionController" object, which is kept alive across scene
	/// loads.
	/// </summary>
	SessionController session;
	PlayersManager playersManager;
	/// <summary>
	/// Non-null only while a host-matching dialog is open; closing code sets it back to null so
	/// later handlers can tell whether a dialog exists.
	/// </summary>
	HostMatching hostDialog;
	RunnerMatching runnerDialog;
	public UIPopupList debugMission;
	public UIPopupList debugItem;
	public UIPopupList debugSpeed;
	public UILabel label;
	public UILabel cautionLabel;
	SessionDisConnect disConnect;
	public StarterSetController starterSet = new StarterSetController(); 
	/// <summary>
	/// Set after the first frame's starter set request, so Update starts that request only once.
	/// </summary>
	bool isStartersetCheck;
	/// <summary>
	/// Signal from GetBattleCoupon to DownloadSupporterLevel; it becomes true only when the coupon
	/// request returns without error.
	/// </summary>
	bool getBattleCoupon;
	bool touchBtn;

	/// <summary>
	/// Lobby snapshot from the previous OnLobbyChanged call, used to add only peers that were not
	/// present before.
	/// </summary>
	Dictionary<string, PeerInfo> beforeLobbyMember = new Dictionary<string, PeerInfo>();

	/// <summary>
	/// True from a host button press until one of the OnBTDialogResult callbacks. While it is true,
	/// OnApplicationPause does nothing.
	/// </summary>
	bool StartingServer = false;


	PartsUserStatusTop partsUserStatusTop;

	void Awake()
	{
		// GameData is expected to come from earlier scenes. When it is missing, the scene sends
		// the player back to Title.
		var obj = GameObject.Find ("GameData");
		if (obj == null) {
			SceneLoader.LoadLevel ("Title");
		}

		gameObject.AddComponent<SessionAtlasSettings> ();
	}

	void Start()
	{		
		session = GameObject.Find("SessionController").GetComponent<SessionController>();
		// Keeps the session object alive through the load of PreBattle, so the connection survives
		// the scene change.
		DontDestroyOnLoad(session.gameObject);

		playersManager = PlayersManager.instance;
		// Statuses from any earlier lobby are dropped before new ones arrive.
		playersManager.Clear();
		playersManager.session = session;

		session.onStatusChanged = OnStatusChanged;
		session.onPeerAvailable = AddAvailableServer;
		session.onReceiveRequest = OnReceiveRequest;
		session.onDeniedRequest = OnDeniedRequest;
		session.onPeerUnavailable = OnPeerUnavailable;
		session.onPeerDisconnected = OnPeerDisconnected;

		session.onMemberStatus = OnMemberStatus;
		session.onPeerConnected = AddLobbyPlayer;
		session.onLobbyChanged = OnLobbyChanged;

		// The host sends InGamePacket in pushStartBtn, and clients reach LoadGameMain through this
		// callback.
		session.onInGame = LoadGameMain;

		session.onReceiveBattleStatus = playersManager.OnReceiveBattleStatus;

		session.onBTDialogResultOK = OnBTDialogResultOK;
		session.onBTDialogResultNG = OnBTDialogResultNG;

		#region DebugController
		// The debug override pickers and the log button are shown only in development builds.
		// SetTest* read these pickers only in such builds.
		if (Debug.isDebugBuild) {
			debugMission.gameObject.SetActive(true);
			debugItem.gameObject.SetActive(true);
			debugSpeed.gameObject.SetActive(true);
			logBtn.SetActive(true);
		}

		string mStr = string.Empty;
		string cStr = string.Empty;

		mStr = L10n.Get ("みんなでランはAndroidどうしであそべるよ！\nあそぶときはかならず[ffff21]BluetoothをON[-]にしてね！");
		cStr = L10n.Get ("※みんなでランはAndroid 4.0以上のOSで最適に遊べます。ご了承ください。");

		label.text = mStr;
		cautionLabel.text = cStr;

		#endregion	

		partsUserStatusTop = loginPanel.transform.FindChild("PanelTop").GetComponent<PartsUserStatusTop>();
		partsUserStatusTop.parentObj = loginPanel;

		AudioPlayer.StopBGM();
		AudioPlayer.PlayBGM("Menu");

		UserInfoUpdate();
	}
		
	void Update()
	{
		// On the first frame only, the starter set state is requested from the server.
		if (!isStartersetCheck) {
			StartCoroutine ("StarterSetCheck");
			isStartersetCheck = true;
		}

		// While a starter set is active it is checked every frame so that it expires as soon as
		// limitTime passes.
		if (starterSet.isActive) {
			checkStarterSet ();
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// A host never gets past these two checks: it returns here unless status is BeforeSession,
		// and BeforeSession fails the InLobby test below. So only a client in the lobby reacts to
		// pause.
		if (session.status != SessionStatus.BeforeSession && session.isServer)
		{
			return;
		}

		if (session.status != SessionStatus.InLobby) {
			return;
		}

		// Pausing makes this client unavailable to the session. Resuming treats the session as
		// failed and shows the disconnect dialog.
		if (pauseStatus)
		{
			if(!StartingServer)
			{
				session.SwitchSessionAvailable(false);
			}
		}
		else if(!StartingServer)
		{
			SessionFailedMessage();
		}
	}


	bool isLoadGame = false;
	void LoadGameMain()
	{
		// onInGame may fire more than once; the flag makes sure PreBattle is loaded a single time.
		if (isLoadGame)
		{
			return;
		}
		isLoadGame = true;
		// Locks the buttons so no menu action can start while the scene change is in progress.
		switchTouchBtn (true);

		session.GameStartStatus();
		
		SetTestMissionID();
		SetTestItemId();
		SetTestSpeedId ();
		
		SceneLoader.LoadLevel("PreBattle");
	}

	public void UserInfoUpdate(){
		partsUserStatusTop.RefreshAll ();
	}

	// INPUT
	public void pushBackBtn()
	{
		if(touchBtn) {
			return;
		}

		switchTouchBtn (true);

		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Back);
		SceneLoader.LoadLevel("Menu");
	}

	public void pushPrizeListBtn(){
		if(touchBtn) {
			return;
		}

		switchTouchBtn (true);

		AudioPlayer.PlaySE("Select");
		GameObject obj = DialogController.Open(loginPanel,"Battle/Garapon/Garaponprize",false);
		GaraponPrizeList prizeList = obj.transform.FindChild(DialogBase.childName).GetComponent<GaraponPrizeList>();
		// Gives the prize list the unlock callback so it can re-enable the buttons when it closes.
		prizeList.SwitchTouchBtn = switchTouchBtn;
	}

	public void pushServerBtn()
	{
		if(touchBtn) {
			return;
		}

		switchTouchBtn (true);

		// StartingServer stays set until OnBTDialogResultOK or OnBTDialogResultNG clears it. The
		// host dialog opens only through OnBTDialogResultOK.
		StartingServer = true;
		// Cancels a pending client start so the device does not begin both roles.
		StopCoroutine("StartClientImpl");
		AudioUtil.PlayVoice("reader_btn");

		int cosplayID = GameData.userData.GetInt(Api.Key.EquipCardID);
		int level = GameData.userData.GetInt(Api.Key.Level);
		string name = GameData.userData.GetString(Api.Key.Nickname);
		string user_id = GameData.userData.GetString(Api.Key.UserID);
		// The session name joins four fields with '_'. For example, user "u1", cosplay 1002, level
		// 5 and nickname "Ann" give "u1_1002_5_Ann".
		if (session.StartSession(
			true,
			string.Format("{0}_{1}_{2}_{3}", user_id, cosplayID, level, name)
		)) {
		}
	}

	public void OpenHostMatching()
	{
		int cosplayID = GameData.userData.GetInt(Api.Key.EquipCardID);
		int level = GameData.userData.GetInt(Api.Key.Level);
		string name = GameData.userData.GetString(Api.Key.Nickname);

		GameObject obj = DialogController.Open(loginPanel, "Session/HostMatching", false);
		hostDialog = obj.transform.FindChild(DialogBase.childName).GetComponent<HostMatching>();
		hostDialog.asServer = true;
		// The host always occupies index 0 of the dialog; AddLobbyPlayer places other peers at
		// slot - 1.
		hostDialog.SetUser(0, cosplayID, level, name, session.myPeerInfo.peerID);

		// Restarted rather than stacked, so only one status download runs at a time.
		StopCoroutine("DownloadSupporterLevel");
		StartCoroutine("DownloadSupporterLevel");
	}

	public void pushClientBtn()
	{
		if(touchBtn) {
			return;
		}

		switchTouchBtn (true);

		AudioUtil.PlayVoice("runner_btn");
		StartClient();
	}

	public void SetServerIpAndStartClient(string ip)
	{
		StartClient();
	}

	void StartClient()
	{
		StopCoroutine("DownloadSupporterLevel");
		// Stopping first means a second press restarts the three-second wait instead of running
		// two starts.
		StopCoroutine("StartClientImpl");
		StartCoroutine("StartClientImpl");
	}

	IEnumerator StartClientImpl()
	{
		int cosplayID = GameData.userData.GetInt(Api.Key.EquipCardID);
		int level = GameData.userData.GetInt(Api.Key.Level);
		string name = GameData.userData.GetString(Api.Key.Nickname);
		string user_id = GameData.userData.GetString(Api.Key.UserID);
		GameObject dialog = DialogController.Open(loginPanel, "Session/RunnerMatching", false);
		runnerDialog = dialog.transform.FindChild(DialogBase.childName).GetComponent<RunnerMatching>();

		// The runner dialog is visible for three seconds before the client session starts.
		yield return new WaitForSeconds(3.0f);

		if(session.StartSession(false, string.Format("{0}_{1}_{2}_{3}", user_id, cosplayID, level, name)))
		{
			StartCoroutine("DownloadSupporterLevel");
		}
	}
	
	public void ReloadHostList()
	{
		// Host lists are reloaded only before a session or while standing by; in any other state
		// the call does nothing.
		if (session.status.Equals(SessionStatus.BeforeSession) ||
			session.status.Equals(SessionStatus.Standby))
		{
			// The current session is ended, and three seconds later ReloadHostListImpl starts a
			// fresh client session that searches again.
			EndSession();
			StopCoroutine("DownloadSupporterLevel");
			StopCoroutine("ReloadHostListImpl");
			StartCoroutine("ReloadHostListImpl");
		}
	}

	IEnumerator ReloadHostListImpl()
	{
		yield return new WaitForSeconds(3.0f);

		int cosplayID = GameData.userData.GetInt(Api.Key.EquipCardID);
		int level = GameData.userData.GetInt(Api.Key.Level);
		string name = GameData.userData.GetString(Api.Key.Nickname);
		string user_id = GameData.userData.GetString(Api.Key.UserID);
		
		if(session.StartSession(false, string.Format("{0}_{1}_{2}_{3}", user_id, cosplayID, level, name)))
		{
			StartCoroutine("DownloadSupporterLevel");
		}
	}

	public void switchTouchBtn( bool flg) {
		touchBtn = flg;
	}

	public void pushLogBtn()
	{
	}

	public void pushStartBtn()
	{
		// 人数チェック・ステータスチェック
		if (!session.isServer) return;

		// Release builds need at least two lobby members; development builds allow a solo start.
		if (!Debug.isDebugBuild && session.lobbyMember.Count < 2) return;

		// myStatus exists only after DownloadSupporterLevel has finished on this device.
		if (playersManager.myStatus == null) return;

		// Waits until every lobby member's status has arrived; otherwise PreBattle would start
		// with players missing.
		if (playersManager.playersStatus.Count < session.lobbyMember.Count)
		{
			return;
		}

		SetTestMissionID();
		SetTestItemId();
		SetTestSpeedId();

		// Clients receive this packet and load PreBattle through LoadGameMain.
		session.SendPacket(new InGamePacket());
		session.GameStartStatus();
		SceneLoader.LoadLevel("PreBattle");
	}


	void OnMemberStatus(BinaryReader reader, string peerID)
	{
		var packet = new MemberStatusPacket(reader, peerID);

		if (session.isServer)
		{
			foreach(string pid in packet.memberStatus.Keys)
			{
				var newStatus = packet.memberStatus[pid];
				// Peer IDs differ between devices, so entries are matched by userID and the host's
				// own entry is re-keyed to its local peer ID.
				if (newStatus.userID.Equals(session.myPeerInfo.userID))
				{
					newStatus.ResetPeerID(session.myPeerInfo.peerID);
				}
				playersManager.AddPlayerStatus(newStatus);
			}

			// After merging, the host broadcasts the full table so every client has the same view.
			session.SendPacket(new MemberStatusPacket(playersManager.playersStatus));
		}
		else
		{
			// A client takes the host's table as a whole and then re-keys its own entry under its
			// local peer ID.
			playersManager.playersStatus = packet.memberStatus;
			
			var myKeyPair =
				playersManager.playersStatus.Find(
					kv => kv.Value.userID.Equals(session.myPeerInfo.userID)
					);
			if (myKeyPair.Value != null)
			{
				playersManager.playersStatus.Remove(myKeyPair.Key);
				myKeyPair.Value.ResetPeerID(session.myPeerInfo.peerID);
				playersManager.AddPlayerStatus(myKeyPair.Value);
				// A slot of 0 is treated as not yet assigned, so the slot given by the host fills
				// it in only once.
				if(playersManager.myStatus.slot == 0) {
					playersManager.myStatus.slot = myKeyPair.Value.slot;
				}
			}
		}

		if (hostDialog != null) hostDialog.PlayerUpdate();
	}

	public void EndSession()
	{
		session.EndSession();
	}

	public void SessionFailedMessage()
	{
		Logout ("[Error] 切断されました1");
		// With no matching dialog open, the call only logs; teardown and the error dialog happen
		// only while a dialog is showing.
		if (runnerDialog == null && hostDialog == null) return;


		if (hostDialog != null) {
			Destroy(hostDialog.transform.parent.gameObject);
			switchTouchBtn (false);
			hostDialog = null;
		}

		if (runnerDialog != null)
		{
			Destroy(runnerDialog.transform.parent.gameObject);
			switchTouchBtn (false);
			runnerDialog = null;
		}	

		EndSession();

		AudioPlayer.PlaySingleSE("Error");
		Logout ("[Error] 切断されました2");
		GameObject session_sesconnect = DialogController.Open(loginPanel, "Battle/Error/SessionDisconnect", false);
		disConnect = session_sesconnect.transform.FindChild(DialogBase.childName).GetComponent<SessionDisConnect>();
		disConnect.ChangeMessage(L10n.Get("せつぞくにしっぱいしました\nもういちどおためしください。"));
		disConnect.ChangeText2Flg(false);
	}

	void SendStatus()
	{
		// Only this device's status is sent; the host merges it and rebroadcasts the complete
		// table.
		session.SendPacket(new MemberStatusPacket(new Dictionary<string, StatusInfo>{
			{ playersManager.myStatus.peerID, playersManager.myStatus }
		}));
	}

	void OnStatusChanged(SessionStatus status)
	{
		Logout (status);
	}

	void AddLobbyPlayer(PeerInfo peerInfo)
	{
		if (hostDialog == null) return;
		// Lobby slots here are counted from 1 and dialog indexes from 0. For example, a peer in
		// slot 2 fills index 1.
		hostDialog.SetUser(peerInfo.slot - 1, peerInfo.cosplayID, peerInfo.level, peerInfo.displayName, peerInfo.peerID);
	}

	void OnLobbyChanged()
	{
		// A lobby change means this client has joined, so the runner dialog with the host list is
		// replaced by the matching dialog.
		if (runnerDialog != null)
		{
			Destroy(runnerDialog.transform.parent.gameObject);
			runnerDialog = null;
		}
		if (hostDialog == null)
		{
			var dialog = DialogController.Open(loginPanel, "Session/HostMatching", false);
			hostDialog = dialog.transform.FindChild(DialogBase.childName).GetComponent<HostMatching>();
			hostDialog.asServer = false;

			// The status is sent only when the dialog is first opened, which happens once for each
			// joined lobby.
			SendStatus();
		}

		foreach (var lobbyPlayer in session.lobbyMember)
		{
			// Peers already in the snapshot are skipped so their dialog entries are not set again.
			if (!beforeLobbyMember.ContainsKey(lobbyPlayer.Key))
			{
				AddLobbyPlayer(lobbyPlayer.Value);
			}
		}
		beforeLobbyMember = session.lobbyMember;


	}

	void AddAvailableServer(PeerInfo server)
	{
		// Found hosts are listed only while standing by with the runner dialog open.
		if (session.status == SessionStatus.Standby)
		{
			if (runnerDialog != null)
			{
				runnerDialog.SetServerList(server);
			}
		}
	}

	public void OnHostButtonPress(string peerID)
	{
		// Joining is refused until this device's status has been built by DownloadSupporterLevel.
		if (this.playersManager.myStatus == null) return;

		session.RequetConnectTo(peerID);
		if (this.runnerDialog != null)
		{
			this.runnerDialog.StartSessionAnimate();
		}
	}

	void OnReceiveRequest (PeerInfo client)
	{
		// Requests are accepted only while this device is in the lobby; in any other state the
		// request gets no answer here.
		if (session.status == SessionStatus.InLobby)
		{
			session.AcceptConnectFrom(client.peerID);
		}
	}

	void OnPeerDisconnected(string peerID)
	{
		// Disconnects after a normal finish are expected and ignored.
		if(session.normalFinish) {
			return;
		}
		Logout (peerID);
		// When a peer other than the host drops and at least two members remain, only that peer's
		// slot and status are cleared. Any other disconnect ends the whole session below.
		if (!session.serverPeer.peerID.Equals(peerID) &&
			session.lobbyMember.Count >= 2)
		{
			if (hostDialog != null)
			{
				hostDialog.ResetUser(peerID);
				RemoveLobbyPlayer(peerID);
			}
			return;
		}

		if (hostDialog != null) {
			Destroy(hostDialog.transform.parent.gameObject);
			switchTouchBtn (false);
			hostDialog = null;
		}
		// Closes the runner detail panel if one is shown.
		Destroy(GameObject.Find("RunnerDetailPanel"));

		session.EndSession();

		RemoveLobbyPlayer(peerID);
		GameObject session_sesconnect = DialogController.Open(loginPanel, "Battle/Error/SessionDisconnect", false);
		disConnect = session_sesconnect.transform.FindChild(DialogBase.childName).GetComponent<SessionDisConnect>();
		disConnect.ChangeMessage(L10n.Get("あいてとのせつぞくが\n切れてしまいました。"));
		disConnect.ChangeText2Flg(false);

		// A client still standing by also drops the lost host from its list.
		if (!session.isServer && session.status == SessionStatus.Standby)
		{
			RemoveAvailableServer(peerID);
		}
	}

	void OnDeniedRequest(string peerID)
	{
		Logout (peerID);
		SessionFailedMessage();
	}

	void OnPeerUnavailable(string peerID)
	{
		Logout (peerID);
		if (runnerDialog != null)
		{
			Logout ("OnPeerUnavailable");
			runnerDialog.RemoveHost(peerID);
		}
		else
		{
			return;
		}
	}

	void OnBTDialogResultOK()
	{
		// Both outcomes end the host start; only the OK result opens the host-matching dialog.
		StartingServer = false;
		OpenHostMatching();
	}
	
	void OnBTDialogResultNG()
	{
		StartingServer = false;
		switchTouchBtn (false);
	}

	void RemoveLobbyPlayer(string peerID)
	{
		PlayersManager.instance.playersStatus.Remove(peerID);
	}

	void RemoveAvailableServer(string peerID)
	{
		if (runnerDialog != null)
		{
			runnerDialog.RemoveHost(peerID);
		}
	}

	void SetTestMissionID()
	{
		if(! Debug.isDebugBuild) {
			return;
		}

		// items[0] means no override. Every other entry must start with a number followed by '_';
		// for example, "12_Run" sets TestMissionID to 12.
		if( !debugMission.value.Equals(debugMission.items[0])) {
			int sepIdx = debugMission.value.IndexOf("_");	
			playersManager.TestMissionID = Int32.Parse( debugMission.value.Substring(0,sepIdx) );
		}
	}
	
	void SetTestItemId()
	{
		if(! Debug.isDebugBuild) {
			return;
		}

		// Same rule as the mission picker; the number before the first '_' becomes TestItemID.
		if( !debugItem.value.Equals(debugItem.items[0])) {
			int sepIdx = debugItem.value.IndexOf("_");
			playersManager.TestItemID = Int32.Parse( debugItem.value.Substring(0,sepIdx) );
		}
	}
	
	void SetTestSpeedId()
	{
		if(! Debug.isDebugBuild) {
			return;
		}

		// Same rule again; the number before the first '_' becomes TestSpeedID.
		if( !debugSpeed.value.Equals(debugSpeed.items[0])) {
			int sepIdx = debugSpeed.value.IndexOf("_");
			playersManager.TestSpeedID = Int32.Parse( debugSpeed.value.Substring(0,sepIdx) );
		}
	}

	IEnumerator DownloadSupporterLevel()
	{
		getBattleCoupon = false;
		StartCoroutine ("GetBattleCoupon");
		// Waits frame by frame until GetBattleCoupon sets the flag, which happens only after a
		// request without error.
		while (!getBattleCoupon) {
			yield return 0;
		}
		int cosplayID = GameData.userData.GetInt(Api.Key.EquipCardID);
		int cosplayLV = GameData.userData.GetInt(Api.Key.EquipCardLevel);
		long hiPoint = GameData.userData.GetLong(Api.Key.HiPoint);
		string rankClass = GameData.userData.additionalStore[Api.Key.UserLeague].ToString();
		string id = GameData.userData.GetString(Api.Key.EquipCharacterID);
		string lv = GameData.userData.GetString(Api.Key.EquipCharacterLevel);
		string userID = GameData.userData.GetString(Api.Key.UserID);

		var manager = PlayersManager.instance;

		// Character IDs below 1000 get a supporter with every field set to zero and no server
		// request. For example, "500" uses the zeroed supporter and "1003" asks the server.
		if( int.Parse(id) < 1000 ) {
			Dictionary<string,string> supporter = new Dictionary<string, string>() {
				{"character_id", "0"},{"lv", "0"},{"price", "0"},{"effect1_param", "0"},
				{"effect2_param", "0"},{"effect3_param", "0"},{"effect4_param", "0"},
				{"effect5_param", "0"},{"effect6_param", "0"},
			};

			var dummySupporter = new SupporterLevel(supporter);
			manager.myStatus = new StatusInfo(session.myPeerInfo.peerID, cosplayID, cosplayLV, userID, dummySupporter, hiPoint.ToString(), rankClass);
			manager.AddPlayerStatus(manager.myStatus);
			yield break;
		}

		yield return 0;

		var api = (int)Api.RequestApi.SupporterLevel;
		var param = new Dictionary<string, string>();
		param.Add("id", id);
		param.Add("level", lv);

		var request = RequestController.Create((Api.RequestApi)api, param);
		request.errorDialogParent = RefCache.Get<GameObject>("UI Root");

		// The server's "current" entry is converted to string values to build this device's
		// supporter level.
		yield return StartCoroutine(request.SendRequest());
		
		var current = (Dictionary<string, object>)request.apiResult["current"];
		var mySupporter = new SupporterLevel(Util.ConvertDictionaryObjectToString(current));
		manager.myStatus = new StatusInfo(session.myPeerInfo.peerID, cosplayID, cosplayLV, userID, mySupporter, hiPoint.ToString(), rankClass);
		// Adding myStatus to PlayersManager is what lets pushStartBtn and OnHostButtonPress go
		// ahead.
		manager.AddPlayerStatus(manager.myStatus);
	}

	#region スターターセット
	public void checkStarterSet() {
		// Once limitTime has passed, the starter set is reset and the flag in userData is cleared.
		if( starterSet.isActive && starterSet.limitTime < Util.CurrentTime() ) {
			// 経過時間が過ぎたら初期化
			starterSet.Initialize();
			GameData.userData.additionalStore["isStarterSet"] = false;
		}

		// スターターセット機能のチェック
		if( !starterSet.isActive ) {
			StartCoroutine("StarterSetCheck");
		}
	}
	
	IEnumerator StarterSetCheck() {
		yield return new WaitForSeconds(0.25f);

		var request = RequestController.Create(Api.RequestApi.GetPackageDeal);
		request.errorDialogParent = loginPanel;
		
		// エラーダイアログを開かない
		request.openErrorDialogApi = false;		
		
		yield return StartCoroutine(request.SendRequest());

		// A failed starter set request sends the player to the UserRegist scene.
		if (request.error) {
			SceneLoader.LoadLevel("UserRegist");
			yield break;
		}
		
		// 成功判定
		var apiResult = request.apiResult;
		
		if (apiResult.ContainsKey("package_deal")) {
			starterSet.Initialize((Dictionary<string, object>)apiResult["package_deal"]);
			GameData.userData.additionalStore["isStarterSet"] = starterSet.isActive;
		}
	}
	#endregion

	#region Battle Coupon
	IEnumerator GetBattleCoupon() {
		var request = RequestController.Create(Api.RequestApi.BattleCoupon);
		request.errorDialogParent = loginPanel;

		// エラーダイアログを開かない
		request.openErrorDialogApi = false;
		
		yield return StartCoroutine(request.SendRequest());
		
		if (request.error) {
			yield break;
		}
		
		// 成功判定
		var apiResult = request.apiResult;
		
		// A missing "battle_coupon" entry leaves the existing battleCoupon unchanged but still
		// counts as done.
		if (apiResult.ContainsKey("battle_coupon")) {
			var manager = PlayersManager.instance;
			manager.battleCoupon = (Dictionary<string, object>)apiResult["battle_coupon"];
		}
		
		getBattleCoupon = true;
	}
	#endregion

	/// <summary>
	/// Calls to these methods are removed at compile time unless SESSION_SCENE_CONTROLLER_LOGOUT is
	/// defined, and their arguments are then not evaluated.
	/// </summary>
	[System.Diagnostics.Conditional("SESSION_SCENE_CONTROLLER_LOGOUT")]
	static void Logout(object message)
	{
	}

	[System.Diagnostics.Conditional("SESSION_SCENE_CONTROLLER_LOGOUT")]
	static void Logout(object message, UnityEngine.Object context)
	{
	}

}

/// <summary>
/// One player's lobby record, keyed by peerID in PlayersManager. Only slot and peerID can change
/// after construction.
/// </summary>
public class StatusInfo
{
	/// <summary>
	/// The lobby position; MemberStatusPacket handling treats 0 as not yet assigned.
	/// </summary>
	public byte slot;

	public StatusInfo(string peerID, int cosplayID, int cosplayLV, string userID, SupporterLevel supporter, string hiPoint, string rankClass)
	{
		this.peerID = peerID;
		this.cosplayID = cosplayID;
		this.cosplayLV = cosplayLV;
		this.userID = userID;
		this.supporter = supporter;
		this.hiPoint = hiPoint;
		this.rankClass = rankClass;
	}

	public string peerID { get; private set; }
	public string userID { get; private set; }
	public int cosplayID { get; private set; }
	public int cosplayLV { get; private set; }
	public SupporterLevel supporter { get; private set; }
	public string hiPoint { get; private set; }
	public string rankClass { get; private set; }

	/// <summary>
	/// Used when a record arrives from another device, whose peer IDs differ from the local ones.
	/// </summary>
	public void ResetPeerID(string peerID)
	{
		this.peerID = peerID;
	}
}
