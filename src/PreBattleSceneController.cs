/*
 * Drives the lobby screen shown before a multiplayer run: it shows the four player slots and the
 * battle missions with up to three recommended costume icons each, and lets the local player swap
 * costume or companion before starting. Start seeds an empty BattleMissionData and hooks the
 * session callbacks. The server then fetches missions in a coroutine and broadcasts them, while
 * clients receive them through OnMissionReceive. Update builds the mission panel once settings
 * exist, and on the server shows the start button when enough status packets have arrived. Status
 * packets mark slots ready, and one from the slot-1 player loads the battle scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class PreBattleSceneController : MonoBehaviour
{
    public GameObject supporter;
    public GameObject cosplay;
    public GameObject startButton;
    public GameObject waitStartLabel;
    /// <summary>
    /// When true, PushChangeButton ignores taps.
    /// </summary>
    private bool startStandby  = false;
    /// <summary>
    /// Parent for the costume and companion dialogs; looked up by name in Start.
    /// </summary>
    private GameObject panelMain = null;
    private SessionController session = null;
    /// <summary>
    /// 0 shows the costume panel and 1 the companion panel; Update reads it every frame and
    /// PushChangeButton picks the dialog from it.
    /// </summary>
    private int selectType = 0;
    // 事前準備完了
    private bool initialized = false;
    /// <summary>
    /// スロット1～4のオブジェクト郡
    /// </summary>
    public GameObject[] challengePlayerYou;
    /// <summary>
    /// Off, On and Ok tags per slot, indexed by slot minus one; ChangeTag switches between them.
    /// </summary>
    public GameObject[] challengePlayerOff;
    public GameObject[] challengePlayerOn;
    public GameObject[] challengePlayerOk;
    /// <summary>
    /// ミッションの表記（1～3）
    /// </summary>
    public GameObject[] missionList;
    /// <summary>
    /// Filled in parallel by Update, one entry per mission, so index i matches missionList[i].
    /// </summary>
    private List<int> missionTypeId = new List<int>();
    private List<int> missionThreshold = new List<int>();
    /// <summary>
    /// Parent for the disconnect and leave-confirmation dialogs.
    /// </summary>
    public GameObject panel;
    /// <summary>
    /// Hidden once the start button is pressed, so the loadout can no longer be changed.
    /// </summary>
    public GameObject[] changeButton;
    /// <summary>
    /// Keeps DownloadSupporterLevel runs one at a time; a second run waits until the first clears
    /// it.
    /// </summary>
    private bool connecting   = false;
    /// <summary>
    /// Set once by PushStartButton; afterwards repeat starts and recommendation taps are ignored,
    /// and Update no longer re-shows the start button.
    /// </summary>
    private bool pushStart    = false;

    /// <summary>
    /// Holds the open disconnect dialog so a second peer loss does not open another one.
    /// </summary>
    SessionDisConnect disConnect;
    // 準備完了のメンバー数
    private int readyMember = 0;
    void Awake()
    {
        GameObject gameData = GameObject.Find("GameData");
        // Without a GameData object, the title scene is loaded.
        if(gameData == null)
            SceneLoader.LoadLevel("Title");

        // The child paths are fixed scene paths under UI Root; a missing child makes FindChild
        // return null and the call after it fails.
        GameObject uiroot = GameObject.Find("UI Root");
        UILabel otomoLabel = uiroot.transform.FindChild("Camera/Challenges/Recommend/Label").GetComponent<UILabel>();
        UILabel connectingLabel = uiroot.transform.FindChild("Camera/Challenges/Label").GetComponent<UILabel>();
        otomoLabel.text = L10n.Get("タップでコスプレするゾ");
        connectingLabel.text = L10n.Get("じゅんびがおわるまで\nまってね");

        // 3P/4Pのパーツを非表示
        uiroot.transform.FindChild("Camera/Challenges/3P").gameObject.SetActive(false);
        uiroot.transform.FindChild("Camera/Challenges/4P").gameObject.SetActive(false);
    }

    void Start()
    {
        panelMain = GameObject.Find("PanelMain");
        // Resets every slot to the Off tag before the local slot is marked as You.
        foreach(GameObject obj in challengePlayerYou)
            obj.SetActive(false);
        foreach(GameObject obj in challengePlayerOff)
            obj.SetActive(true);
        foreach(GameObject obj in challengePlayerOn)
            obj.SetActive(false);
        foreach(GameObject obj in challengePlayerOk)
            obj.SetActive(false);
        
        startButton.SetActive(false);
        waitStartLabel.SetActive(true);

        var playersManager = PlayersManager.instance;
        int myslot = playersManager.myStatus.slot;
        // Slots are 1-based, so slot 1 maps to index 0.
        challengePlayerYou[myslot - 1].SetActive(true);

        // ミッションを受け取る
        playersManager.btlMissionData = new BattleMissionData();
        playersManager.btlMissionData.missionMaxCount = 3;
        // バトル情報の初期化
        playersManager.btlMissionData.initBattleResult();

        GameObject control = GameObject.Find("SessionController");
        // Without a SessionController, no callbacks are wired and session stays null.
        if (control )
        {
            session = control.GetComponent<SessionController>();
            session.onMissionReceive = OnMissionReceive;
            session.onMemberStatus = OnMemberStatus;
            session.onPeerDisconnected = OnPeerDisconnected;

            // The server fetches and broadcasts missions. A client hides the waiting label, and
            // OnMissionReceive shows its start button later.
            if( session.isServer )
            {
                StartCoroutine("DecideMission");
                startButton.SetActive(false);
            }
            else
                waitStartLabel.SetActive(false);
        }

    }

    /// <summary>
    /// Marks a 1-based slot ready (On and Ok shown, Off hidden) or not ready (the reverse).
    /// </summary>
    void ChangeTag(int slot, bool active)
    {
        if( active )
        {
            challengePlayerOff[slot-1].SetActive(false);
            challengePlayerOn[slot-1].SetActive(true);
            challengePlayerOk[slot-1].SetActive(true);
        }
        else
        {
            challengePlayerOff[slot-1].SetActive(true);
            challengePlayerOn[slot-1].SetActive(false);
            challengePlayerOk[slot-1].SetActive(false);
        }
    }

    /// <summary>
    /// バックグラウンド遷移を検知する
    /// </summary>
    /// <param name="pauseStatus">トルーならバックグラウンド</param>
    void OnApplicationPause(bool pauseStatus)
    {
        // Returning to the foreground during a round keeps the session. Going to the background,
        // or resuming outside a round, ends it.
        if(!pauseStatus && session.status == SessionStatus.InRound)
            return;

        session.EndSession();
    }

    // フォーカス解除を検知する
    void OnApplicationFocus(bool focusStatus)
    {
    }

    // Update is called once per frame
    void Update()
    {
        PlayersManager playersManager = PlayersManager.instance;

        // Re-applied every frame, so the two panel buttons only need to change selectType.
        if(selectType == 0)
        {
            supporter.SetActive(false);
            cosplay.SetActive(true);
        }
        else
        {
            supporter.SetActive(true);
            cosplay.SetActive(false);
        }

        // Builds the mission panel once, only after the server's DecideMission or a client's
        // OnMissionReceive has filled at least one setting.
        if(!initialized)
        {
            if (playersManager.btlMissionData == null)
            {
                return;
            }
            if (playersManager.btlMissionData.btlMissionSetting.Count <= 0)
            {
                return;
            }
            var masterMissionSetting = GameData.masterData.GetList("battle_mission_setting");
            // The loop visits every mission entry; with three missions indexes 0 to 2 fill
            // missionList.
            for (int index = 0; index < playersManager.btlMissionData.btlMissionSetting.Count; index++)
            {
                var missionSetting = playersManager.btlMissionData.getMisisonData(index);
                missionTypeId.Add(missionSetting.mission_type_id);
                missionThreshold.Add(missionSetting.threshold);
                // Master rows are matched by id as a string. recommend_cosplay is a
                // comma-separated list of card ids, so "12,12,30" becomes {"12","30"} after
                // Distinct. A missing row gives an empty string, which Split turns into one empty
                // entry.
                var data = masterMissionSetting.Find(s => s["id"].Equals(missionSetting.id.ToString()));
                string recommend = data == null ? string.Empty : data["recommend_cosplay"];
                string[] ids = recommend.Split(',');
                ids = ids.Distinct().ToArray();
                // Types above 5000 get no label, sprite or icons, but their type and threshold
                // were already recorded, so indexes stay aligned.
                if (missionSetting.mission_type_id > 5000) continue;

                GameObject labelObj = missionList[index].transform.Find("text").gameObject;
                string format1;
                // {0} receives the threshold and {1} the unit from Util.MissionUnitForBattle.
                switch (missionTypeId[index])
                {
                    case 20:
                        format1 = L10n.Get("{0}{1}走ろう！");
                        break;
                    case 30:
                    case 40:
                    case 50:
                    case 60:
                    case 70:
                    case 80:
                    case 90:
                        format1 = L10n.Get("{0}{1}集めよう！");
                        break;
                    case 100:
                    case 110:
                    case 120:
                        format1 = L10n.Get("{0}{1}げきはしよう！");
                        break;
                    case 130:
                    case 140:
                        format1 = L10n.Get("{0}{1}しよう！");
                        break;
                    default:
                        format1 = L10n.Get("{0}{1}しよう！");
                        break;
                }
                labelObj.GetComponent<UILabel>().text = string.Format(format1, missionThreshold[index], Util.MissionUnitForBattle(missionTypeId[index]));
                GameObject spriteObj = missionList[index].transform.Find("missionSprite").gameObject;
                // The sprite name comes from the type id, so type 30 becomes "mission_30_jp".
                spriteObj.GetComponent<UISprite>().spriteName = string.Format("mission_{0}_jp", missionTypeId[index]);
                if (ids == null) { continue; }
                var recommendCosplayBases = new List<CosplayBase>();
                // With more than three ids, random Guid keys shuffle them and the first three are
                // kept, so the picks can differ each time the panel is built.
                if (ids.Length > 3)
                {
                    ids = ids.OrderBy(id_ => Guid.NewGuid()).ToArray();
                    ids = ids.Take(3 <= ids.Length ? 3 : ids.Length).ToArray();
                }
                var cosplayBases = GameData.masterData.GetList("cosplay_base");
                foreach (var recommendCosplayId in ids)
                {
                    // Ids with no cosplay_base row of that card_id are dropped.
                    var result = cosplayBases.Find(delegate (Dictionary<string, string> d)
                    {
                        return d["card_id"].ToString() == recommendCosplayId;
                    });

                    if (result != null)
                    {
                        recommendCosplayBases.Add((CosplayBase)result);
                    }
                }
                // Simplifies to (lhs.rare - rhs.rare) * 100000 + (lhs.card_id - rhs.card_id), so
                // rarity ascends and card_id ascends within a rarity while ids differ by less than
                // 100000. For example, (rare 2, id 50) sorts before (rare 3, id 10).
                recommendCosplayBases.Sort(delegate (CosplayBase lhs, CosplayBase rhs)
                    {
                        return (lhs.rare * 100000) - (rhs.rare * 100000) - (rhs.card_id - lhs.card_id);
                    });
                // All three slots Cos1 to Cos3 are processed; slots past the recommendation count
                // get a blank sprite.
                for (int index2 = 0; index2 < 3; index2++)
                {
                    GameObject itemObj = missionList[index].transform.Find(string.Format("Cos{0}", index2 + 1)).gameObject;
                    GameObject icon = missionList[index].transform.Find(string.Format("Cos{0}/Sprite", index2 + 1)).gameObject;
                    if (index2 >= recommendCosplayBases.Count)
                    {
                        icon.GetComponent<UISprite>().spriteName = string.Empty;
                    }
                    else
                    {
                        // Cards found in the user's card list are drawn at full colour; the rest
                        // are dimmed to half grey.
                        var result = GameData.userData.GetListValue(Api.Key.Card, "id", recommendCosplayBases[index2].card_id.ToString());
                        if (result != null) {
                            icon.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                        }
                        else
                        {
                            icon.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                        }
                        AtlasChangeCosplay.Draw(icon, recommendCosplayBases[index2], AtlasChangeCosplay.TYPE.Icon);
                        // The icon object is renamed to the card id, and RecommendChange parses it
                        // back from go.name. A slot that keeps a non-numeric name fails that
                        // parse, so its tap does nothing.
                        itemObj.name = recommendCosplayBases[index2].card_id.ToString();
                    }
                    UIEventListener.Get(itemObj).onClick = RecommendChange;
                }
            }
            initialized = true;
        }
        else
        {
            // The server shows start when readyMember equals the lobby size minus one. For
            // example, a lobby of 3 needs 2 status packets.
            if( session.isServer && readyMember == session.lobbyMember.Count - 1)
            {
                if (pushStart)
                {
                    return;
                }
                startButton.SetActive(true);
                waitStartLabel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Server-side mission setup. It requests missionMaxCount missions unless data is already
    /// initialized, then broadcasts them.
    /// </summary>
    IEnumerator DecideMission()
    {
        var manager = PlayersManager.instance;
        if (manager.btlMissionData == null || !manager.btlMissionData.initialized)
        {
            int requestApi = (int)Api.RequestApi.GetMission;
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("num", manager.btlMissionData.missionMaxCount.ToString());
            var request = RequestController.Create((Api.RequestApi)requestApi, param);
            // Waits for the request to finish before reading apiResult.
            yield return StartCoroutine(request.SendRequest());
            List<object> apiResult = (List<object>)request.apiResult["mission_setting"];
            int missionCount = 0;
            if (apiResult != null)
            {
                // Settings are stored under keys 0, 1, 2 in response order.
                foreach (var missionSetting in apiResult)
                {
                    var temp = (Dictionary<string, object>)missionSetting;
                    // デバッグビルドではテスト用のミッションIDに差し替える
                    if (Debug.isDebugBuild && manager.TestMissionID > 0)
                    {
                        temp["mission_type_id"] = manager.TestMissionID;
                    }
                    manager.btlMissionData.setMissionSetting(missionCount, (BattleMissionSetting)temp);
                    missionCount++;
                }
                // Only set when the response held a mission list. Otherwise the broadcast below
                // carries whatever settings exist.
                manager.btlMissionData.initialized = true;
            }
        }
        // 現在のミッションを出しておく
        manager.nowBtlMissionSetting = manager.btlMissionData.getNowMissionData();
        // 決まったミッションを送信
        session.SendPacket(new MissionInfoPacket(manager.btlMissionData.btlMissionSetting));
    }

    /// <summary>
    /// Reuses the disconnect dialog as a leave confirmation, with second text shown, the title
    /// hidden and a close control enabled.
    /// </summary>
    public void pushBackBtn()
    {
        AudioPlayer.PlaySE("Select");
        GameObject modal = DialogController.Open(this.panel, "Battle/Error/SessionDisconnect", false);
        var mod = modal.transform.FindChild(DialogBase.childName).GetComponent<SessionDisConnect>();
        mod.ChangeMessage(L10n.Get("せつぞくをかいじょして\nみんなでランをやめますか？"));
        mod.ChangeText2Flg(true);
        mod.ChangeTitleFlg(false);
        mod.ChangeClose(true);
    }

    /// <summary>
    /// Marks the local player ready and sends the local status. A second press is ignored.
    /// </summary>
    public void PushStartButton()
    {
        if(pushStart)
            return;
        
        pushStart = true;
        AudioUtil.PlaySingleVoice("friend_run_start");
        foreach(GameObject go in changeButton)
            go.SetActive(false);

        PlayersManager manager = PlayersManager.instance;
        ChangeTag(manager.myStatus.slot, true);

        SessionController session = this.session;
        Dictionary<string, StatusInfo> info = new Dictionary<string, StatusInfo>();
        info.Add( manager.myStatus.peerID, manager.playersStatus[ manager.myStatus.peerID ] );
        // Only the local entry is sent; other peers count it in OnMemberStatus.
        session.SendPacket( new MemberStatusPacket(info) );

        this.startButton.SetActive(false);
        this.waitStartLabel.SetActive(true);
        this.session.GameStartStatus();
        // The server loads Battle immediately. A client keeps waiting until OnMemberStatus sees a
        // status with slot 1.
        if( session.isServer )
        {
            SceneLoader.LoadLevel("Battle");
        }
        else
        {
            this.waitStartLabel.transform.GetComponent<UILabel>().text = L10n.Get("リーダーが準備するまで\nまってね");
        }
    }

    public void PushOtomoButton()
    {
        AudioUtil.PlaySingleVoice("say_otomo");
        selectType = 1;
    }

    public void PushCosplayButton()
    {
        AudioUtil.PlaySingleVoice("say_cosplay");
        selectType = 0;
    }
    /// <summary>
    /// Opens the companion or costume dialog according to selectType and attaches the matching
    /// pre-battle component to its child.
    /// </summary>
    public void PushChangeButton()
    {
        if(this.startStandby)
            return;
        if(this.selectType==1){
            AudioUtil.PlaySingleVoice("say_otomo");
            GameObject modal = DialogController.Open(this.panelMain, "Supporter/Otomo", false);
            modal.transform.FindChild(DialogBase.childName).gameObject.AddComponent<PreBtlOtomo>();
        }else{
            AudioUtil.PlaySingleVoice("say_select_cosplay");
            GameObject modal = DialogController.Open(this.panelMain, "Cosplay", false);
            modal.transform.FindChild(DialogBase.childName).gameObject.AddComponent<PreBtlCosplay>();
        }
    }

    /// <summary>
    /// Rebuilds the local StatusInfo from the equipped card id and level in user data, keeping the
    /// other fields. Slot is copied afterwards because the constructor does not take it. myStatus
    /// is then pointed at the new entry.
    /// </summary>
    public void ChengeCosplay()
    {
        var playersManager = PlayersManager.instance;
        StatusInfo info = playersManager.playersStatus[playersManager.myStatus.peerID];

        int cosplayId = GameData.userData.GetInt(Api.Key.EquipCardID);
        int cosplayLv = GameData.userData.GetInt(Api.Key.EquipCardLevel);
        playersManager.playersStatus[playersManager.myStatus.peerID] = new StatusInfo(info.peerID, cosplayId, cosplayLv, info.userID, info.supporter, info.hiPoint, info.rankClass);
        playersManager.playersStatus[playersManager.myStatus.peerID].slot = info.slot;
        playersManager.myStatus = playersManager.playersStatus[playersManager.myStatus.peerID];
    }

    public void ChengeSupporter()
    {
        var playersManager = PlayersManager.instance;
        StatusInfo info = playersManager.playersStatus[playersManager.myStatus.peerID];
        // An equipped character id below 1000 gets a locally built all-zero SupporterLevel with no
        // request; for example, id "0" takes this path. Higher ids are fetched by
        // DownloadSupporterLevel.
        if( int.Parse( GameData.userData.GetString(Api.Key.EquipCharacterID) ) < 1000 )
        {
            Dictionary<string, string> supporterData = new Dictionary<string, string>();
            supporterData.Add("character_id", "0");
            supporterData.Add("lv", "0");
            supporterData.Add("price", "0");
            supporterData.Add("effect1_param", "0");
            supporterData.Add("effect2_param", "0");
            supporterData.Add("effect3_param", "0");
            supporterData.Add("effect4_param", "0");
            supporterData.Add("effect5_param", "0");
            supporterData.Add("effect6_param", "0");
            SupporterLevel supporter = new SupporterLevel(supporterData);
            playersManager.playersStatus[playersManager.myStatus.peerID] = new StatusInfo(info.peerID, info.cosplayID, info.cosplayLV, info.userID, supporter, info.hiPoint, info.rankClass);
            playersManager.playersStatus[playersManager.myStatus.peerID].slot = info.slot;
            playersManager.myStatus = playersManager.playersStatus[playersManager.myStatus.peerID];
        }
        else
        {
            StartCoroutine("DownloadSupporterLevel");
        }
    }

    /// <summary>
    /// Handles a tap on a recommended costume icon, whose name holds the card id. The card is
    /// equipped only if the user owns it and it isn't already equipped. ChengeCosplay runs in any
    /// case once the name parses.
    /// </summary>
    public void RecommendChange(GameObject go)
    {
        if (pushStart)
        {
            return;
        }
        int changeId = 0;
        if (!int.TryParse(go.name, out changeId))
        {
            return;
        }
        
        int equipCardId = GameData.userData.GetInt(Api.Key.EquipCardID);
        int mutateCardId = GameData.userData.GetInt(Api.Key.MutateCardID);
        List<Dictionary<string, object>> datas = GameData.userData.GetList(Api.Key.Card);
        Dictionary<string, object> data = datas.Find(delegate (Dictionary<string, object> d)
        {
            return d["id"].ToString() == changeId.ToString();
        });
        Dictionary<string, object> equipCosplayCard = datas.Find(delegate (Dictionary<string, object> d)
        {
            return d["id"].ToString() == equipCardId.ToString();
        });
        if (data != null)
        {
            if (data["id"].ToString().Equals(GameData.userData.GetString(Api.Key.EquipCardID)))
            {
                // 変更不可
                return;
            }
            GameData.userData.Set(Api.Key.EquipCardID, data["id"]);
            GameData.userData.Set(Api.Key.EquipCardLevel, data["lv"]);
            // Swaps equip and mutate. For example, with equip 10 and mutate 20, tapping 20 leaves
            // equip 20 and mutate 10.
            if (changeId == mutateCardId)
            {
                GameData.userData.Set(Api.Key.MutateCardID, equipCosplayCard["id"]);
                GameData.userData.Set(Api.Key.MutateCardLevel, equipCosplayCard["lv"]);
            }
            AudioUtil.RandomPlayVoice(AudioUtil.Words.CosplayChange);
        }

        ChengeCosplay();
    }

    private void OnMemberStatus(System.IO.BinaryReader reader, string peerID)
    {
        // Every packet counts as one ready member, whatever it contains.
        ++readyMember;

        PlayersManager manager = PlayersManager.instance;
        MemberStatusPacket packet = new MemberStatusPacket(reader, peerID);
        foreach( var v in packet.memberStatus.Values )
        {
           // 受け取ったデータとユーザIDが一致するデータは自分情報
           if( v.userID.Equals(session.myPeerInfo.userID) )
           {
               v.ResetPeerID(session.myPeerInfo.peerID);
                continue;
           }

            // 持っているデータと一致するpeerIDなら保存
            if( manager.playersStatus.ContainsKey(v.peerID) )
            {
                string key = v.peerID;
                manager.playersStatus[key] = v;

                ChangeTag(manager.playersStatus[key].slot, true);

                // Once the slot-1 player is ready, every receiver loads the battle scene.
                if( v.slot == 1 )
                {
                    ChangeTag(1, true);
                    SceneLoader.LoadLevel("Battle");
                }
            }
        }

        // The server relays each packet so all clients see every member's status.
        if( session.isServer )
            session.SendPacket( new MemberStatusPacket(packet.memberStatus) );
    }

    /// <summary>
    /// Client path: replaces the settings and marks them initialized, which lets Update build the
    /// mission panel, then shows the start button.
    /// </summary>
    void OnMissionReceive(Dictionary<int, BattleMissionSetting> setting)
    {
        PlayersManager manager = PlayersManager.instance;
        manager.btlMissionData.btlMissionSetting = setting;
        manager.btlMissionData.initialized = true;
        // 現在のミッションを出しておく
        manager.nowBtlMissionSetting = manager.btlMissionData.getNowMissionData();

        startButton.SetActive(true);
        waitStartLabel.SetActive(false);
    }

    private void OnPeerDisconnected(string peerID)
    {
        // Only one disconnect dialog is opened, however many peers drop.
        if( disConnect != null )
            return;

        GameObject modal = DialogController.Open(panel, "Battle/Error/SessionDisconnect", false);
        // A high panel depth draws the dialog above the lobby panels.
        modal.GetComponent<UIPanel>().depth = 400;
        disConnect = modal.transform.FindChild(DialogBase.childName).GetComponent<SessionDisConnect>();
        disConnect.ChangeMessage(L10n.Get("あいてとのせつぞくが\n切れてしまいました。"));
        disConnect.ChangeText2Flg(false);
    }

    IEnumerator DownloadSupporterLevel()
    {
        // Yields once per frame while another download runs.
        while(connecting)
            yield return 0;
        
        connecting = true;
        var manager = PlayersManager.instance;
        // The status is read before the request, so the rebuilt entry keeps the fields from that
        // moment.
        StatusInfo info = manager.playersStatus[manager.myStatus.peerID];
        string id      = GameData.userData.GetString(Api.Key.EquipCharacterID);
        string lv      = GameData.userData.GetString(Api.Key.EquipCharacterLevel);
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("id", id);
        form.Add("level",  lv);

        var request = RequestController.Create(Api.RequestApi.GetSupporterLevel, form);
        request.errorDialogParent = RefCache.Get<GameObject>("UI Root");
        yield return StartCoroutine(request.SendRequest());

        var current = (Dictionary<string,object>)request.apiResult["current"];
        // The response's "current" object is converted to a string dictionary before building
        // SupporterLevel.
        var temp = new SupporterLevel(Util.ConvertDictionaryObjectToString(current));
        manager.playersStatus[manager.myStatus.peerID] = new StatusInfo(info.peerID, info.cosplayID, info.cosplayLV, info.userID, temp, info.hiPoint, info.rankClass);
        manager.playersStatus[manager.myStatus.peerID].slot = info.slot;
        manager.myStatus = manager.playersStatus[manager.myStatus.peerID];
        connecting = false;
    }
}
