/*
 * Shows the per-mission ranking dialog after each battle mission and decides what happens next.
 * Initialize hooks the session's battle-end callback, fills one BattleResultList row per ranked
 * player and plays the result jingle. Start hides the close button, and a coroutine switches back
 * to the battle BGM after three seconds. Update reveals the button after one second, except that
 * on the last mission only the server gets it there, and clients get it from OnBattleEnd.
 * PartResultEnd either reloads the Battle scene with the next mission index or, on the last
 * mission, hides the dialog and heads toward the BattleResult scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class BattlePartResult : DialogBase
{
	/// <summary>1セッションの最大プレイヤー数</summary>
	private const int PLAYER_MAX = 4;
	private SessionController session;
	
	/** 現在のミッション回数 */
	private int misCnt;
	
	/** ミッション回数表示用スプライト */
	public UISprite BattleNum1;
	
	/**
	 * プレイヤーのランキングリスト一覧
	 * startで一個ずつ生成してあげる
	 */
	public BattleResultList[] PlayersRanking;
	
	
	/// <summary>
	/// Sent as the rank_data and point_data fields of the request that TotalResult builds.
	/// </summary>
	private string userIDs = string.Empty;
	private string pointData = string.Empty;
	
	/** ボタン */
	private GameObject button;
	
	/** タッチ時間 */
	private float touchTime;
	
	/** スタンプ一覧 */
	private Dictionary<int, int> stamps;
	
	/** バトル終了パケットを受け取ったか */
	private bool battleEnd = false;
	
	/** ボタンを押したか */
	private bool pushButton = false;
	
	/// <summary>
	/// ダイアログ生成時に呼ばれる
	/// </summary>
	protected override void Awake() {
		// The check looks only at this dialog's own children, the same labels that are written,
		// named Label1 and Label2.
		Transform wifiLabel1 = this.transform.FindChild("Label1");
		if(wifiLabel1) {
			UILabel wifiLabel1_1_1 = this.transform.FindChild("Label1").GetComponent<UILabel>();
			UILabel wifiLabel1_2_1 = this.transform.FindChild("Label2").GetComponent<UILabel>();
			wifiLabel1_1_1.text = L10n.Get("BluetoothをONにしてから、\nもういちどおためしください。");
			wifiLabel1_2_1.text = L10n.Get("「設定」>「Bluetooth」の順にタップし、\nBluetoothをONにします。\n※ご使用の機器によって異なる場合があります。");
		}
		
		// The second pair of labels is handled the same way, so only the label pairs present in
		// the prefab are written.
		Transform wifiLabel2 = this.transform.FindChild("Label11");
		if(wifiLabel2) {
			UILabel wifiLabel2_1_1 = this.transform.FindChild("Label11").GetComponent<UILabel>();
			UILabel wifiLabel2_2_1 = this.transform.FindChild("Label12").GetComponent<UILabel>();
			wifiLabel2_1_1.text = L10n.Get("たいせん募集した人のせつぞくが\n切れてしまいました。");
			wifiLabel2_2_1.text = L10n.Get("メニューページへもどります");
		}
		
		
	}
	
	/// <summary>
	/// 結果が送られるまで表示用
	/// </summary>
	protected override void Start() {
		// The close button starts hidden; Update shows it only once touchTime passes one second.
		button = this.gameObject.transform.FindChild("ButtonClose").gameObject;
		UIEventListener.Get(button).onClick = this.PartResultEnd;
		button.SetActive(false);
		touchTime = 0.0f;
		
		// Started by name with a 3-second argument, so the one-shot jingle played in Initialize
		// runs that long before the battle BGM replaces it.
		StartCoroutine("PlayDelayedBattleBGM", 3f);
	}

	/// <summary>
	/// ここでセットや表示の初期化をしてみる
	/// </summary>
	public void Initialize() {
		// Registering OnBattleEnd lets a client's button appear when the battle-end packet
		// arrives; without a session the callback is never set.
		session = RefCache.Get<SessionController>("SessionController");
		if(session) {
			session.onBattleEnd = OnBattleEnd;
		}
		
		var playersManager	= PlayersManager.instance;
		
		var data = playersManager.btlMissionData;
		/** 現在のミッション回数 */
		misCnt = data.missionNowCount + 1;

		BattleNum1.spriteName = string.Format("result{0}_ttl_jp", misCnt);
		
		var i = 0;
		// Rows are filled in ranking order from index 0, so the sorted list must not hold more
		// entries than PlayersRanking has slots; rows past the last entry keep the active state
		// the prefab gave them.
		var sort = data.getBattleResultRankSort(misCnt);
		foreach(var j in sort) {
			PlayersRanking[i].gameObject.SetActive(true);
			PlayersRanking[i].SetParam(
				j.userNickName,
				j.stampCnt,
				j.userCosId,
				j.missionValue,
				playersManager.nowBtlMissionSetting.mission_type_id,
				j.slot,
				j.peerId,
				j.userRank + 1,
				playersManager.nowBtlMissionSetting.unit_type
			);
			i++;
			// Only the local player's row triggers the rank voice; userRank is zero-based, so the
			// top player hears battle_rank_1 after a 2-second delay.
			if (j.peerId.Equals(playersManager.myStatus.peerID)){
				AudioUtil.PlayDelayedVoice(string.Format("battle_rank_{0}", j.userRank + 1), 2f);
			}
		}
		
		AudioPlayer.PlayOneShotBGM("Jingle_BattlePartResult");
	}
	
	IEnumerator PlayDelayedBattleBGM(float delayed)
	{
		yield return new WaitForSeconds(delayed);
		AudioPlayer.StopBGM();
		AudioPlayer.PlayBGM("Battle");
	}
	
	/// <summary>
	/// もこっとしたレスポンスをしたいとき
	/// </summary>
	protected override void Update() {
		this.touchTime += Time.deltaTime;
		// The last-mission test matches PartResultEnd: with missionMaxCount 3, missionNowCount 2
		// gives 3 >= 3, so a client gets no button here and waits for OnBattleEnd.
		if(this.touchTime > 1.0f) {
			if(!button.activeSelf) {
				PlayersManager pm = PlayersManager.instance;
					
				// 最後のミッションならボタンを出さない
				if (pm.btlMissionData.missionNowCount+1 >= pm.btlMissionData.missionMaxCount){
					// サーバー側だけボタン出す
					if (session.isServer && !button.activeSelf && pushButton == false) {
						button.SetActive(true);
					}
				} else {
					if (pushButton == false) button.SetActive(true);
				}
			}
		}
		// ボタン押したら消す
		if(pushButton) { 
			// Once pushed, the button is forced hidden every frame, overriding both the timer
			// branch and OnBattleEnd.
			button.SetActive(false);
		}
	}
	
	/// <summary>
	/// こんなかんじで。
	/// </summary>
	/// <param name="displayText">Display text.</param>
	public void Display(string displayText) {
		var textLabel = this.gameObject.transform.FindChild("Text").GetComponent<UILabel>();
		textLabel.text = displayText;
	}	
	
	public void PartResultEnd (GameObject go) {
		AudioPlayer.PlaySE("Select");

		PlayersManager playersManager = PlayersManager.instance;
		
		// Set before anything else so Update and OnBattleEnd stop showing the button again while
		// the scene changes.
		pushButton = true;
		
		// ボタンが押されたら非表示
		if (playersManager.btlMissionData.missionNowCount + 1 >= playersManager.btlMissionData.missionMaxCount){
			DisableDialog();
			CalcResult();
			
			// A client moves to BattleResult only if the battle-end callback has already set
			// battleEnd.
			if (session.isServer == false) {
				if (battleEnd) {
					SceneLoader.LoadLevel("BattleResult");
				}
			}
		} else {
			DisableDialog();
		
			// もう一つ遊ぶ場合はプレイヤー初期化してなかよくなる
			playersManager.playerControllers.Clear();
			
			// ミッション回数増やして再度プレイ
			playersManager.btlMissionData.missionNowCount++;
			// The incremented missionNowCount is what Initialize reads in the next round, giving
			// the next misCnt and title; player controllers were cleared just before the reload.
			SceneLoader.LoadLevel("Battle");
		}
	}

	/// <summary>
	/// availableApi acts as a busy flag: the loop yields a frame at a time until no other request
	/// holds it, then this request holds it for its own duration.
	/// </summary>
	IEnumerator TotalResult() {		
		var dataSet = new Dictionary<string, string>();
		var manager = PlayersManager.instance;
		while(manager.availableApi) {
			yield return 0;
		}
		dataSet.Add("battle_id", manager.battleID.ToString());
		dataSet.Add("rank_data", this.userIDs);
		dataSet.Add("point_data", this.pointData);
		
		var req = RequestController.Create(Api.RequestApi.BattleFinalHistory, dataSet);
		manager.availableApi = true;
		yield return StartCoroutine(req.SendRequest());
		manager.availableApi = false;
		// 通信失敗したら、とりあえず作った「通信が切断されました」って表示させて、メニューに戻す。
		if (req.error) {
			// エラーなのでダイアログ出します (タイトルダイアログ)
			var connectError = Instantiate(Resources.Load("Prefabs/Dialog/Battle/Error/SessionDisconnect")) as GameObject;
			// On failure the disconnect dialog is parented under the UI Root object and the
			// coroutine ends without sending the end packet or changing scene.
			connectError.transform.parent = GameObject.Find("UI Root").gameObject.transform;
			connectError.transform.localScale = Vector3.one;
			connectError.SetActive(true);
			yield break;
		}
		// Only after a successful history post does this side send BattleEndPacket and load
		// BattleResult.
		session.SendPacket(new BattleEndPacket());
		SceneLoader.LoadLevel("BattleResult");
	}
	
	private void OnBattleEnd() {
		battleEnd = true;
		// The button is shown at once on battle end unless the player has already pressed it.
		if (pushButton == false) button.SetActive(true);
	}
	
	public void DisableDialog() {
		// The button is looked up again here, so this also works if called before Start has cached
		// it.
		button = this.gameObject.transform.FindChild("ButtonClose").gameObject;
		button.SetActive(false);
		GameObject chr = this.gameObject.transform.FindChild("chr").gameObject;
		chr.SetActive(false);
		GameObject bg = this.gameObject.transform.FindChild("ResultBG").gameObject;
		bg.SetActive(false);
		GameObject title = this.gameObject.transform.FindChild("ResultTitleBG").gameObject;
		title.SetActive(false);
		foreach(var j in PlayersRanking) {
			j.gameObject.SetActive(false);
		}
	}
	
	public void ResetDialog() {
		
	}
}
