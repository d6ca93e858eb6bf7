/*
 * Main debug page. Start fills three popup lists (cosplay cards from master data, mission ranks
 * from user data and API servers numbered 0 to 9), shows the nickname, player ID and user ID, and
 * wires every button. Most handlers put a pattern name and the shared dataParams into a dictionary
 * and start DebugUpdate, which sends it to the server and reloads Title. Popup selections are
 * turned back into IDs by searching the same source lists by their display text. The
 * initialization, notice and API handlers also clear or overwrite locally stored preferences.
 */
using System;
using System.Collections.Generic;
using static Api;
using UnityEngine;

public class DebugController : DebugBase
{
    public Dictionary<string,string> loginData = new Dictionary<string, string>();
    
    private Dictionary<string,string> dataSet;
    private List<Dictionary<string,string>> userRank;
    /// <summary>
    /// Master-data rows cached in Start. Each row needs "name1", used as the popup text, and
    /// "card_id", which OnClickButtonAddCosplay reads back.
    /// </summary>
    private List<Dictionary<string,string>> cosplayBase;
    private Dictionary<string,object> missionData;   // ミッションデータリスト
    
    private UIPopupList cosplayPopupList;
    private UIPopupList missionPopupList;
    private UIPopupList apiPopupList;
    
    protected override void Start () 
    {
        // コスプレデータキャッシング
        cosplayBase = GameData.masterData.GetList("cosplay_base");
        // ポップアップリスト設定
        this.cosplayPopupList = this.gameObject.transform.Find("Cosplay/Popup List").GetComponent<UIPopupList>();
        this.cosplayPopupList.items = new List<string>();
        foreach( Dictionary<string,string> cosplay in this.cosplayBase)
        {
            this.cosplayPopupList.items.Add(cosplay["name1"]);
        }
        // Selecting items[0] needs at least one cosplay row. An empty list throws
        // ArgumentOutOfRangeException here, and the rest of Start, including all button wiring,
        // never runs.
        this.cosplayPopupList.value = this.cosplayPopupList.items[0];

        // ミッションデータ取得
        this.missionData = GameData.userData.GetMissionList();
        // ポップアップリスト設定
        this.missionPopupList = this.gameObject.transform.Find("Mission/Popup List").GetComponent<UIPopupList>();
        this.missionPopupList.items = new List<string>();
        // This leading reset entry matches no mission label in OnClickButtonSetMissionRank, which
        // then falls back to rank "0".
        this.missionPopupList.items.Add("ランク0(初期化)");
        foreach( var missionDataRecord in this.missionData)
        {
            var mission = missionDataRecord.Value as Dictionary<string,object>;	// 行データ
            // Labels use the same format that OnClickButtonSetMissionRank rebuilds for matching,
            // so the two must change together.
            this.missionPopupList.items.Add(String.Format("ランク{0}",mission["mission_rank"].ToString()));
        }
        this.missionPopupList.value = this.missionPopupList.items[0];
        
        // APIポップアップリスト設定
        this.apiPopupList = this.transform.Find("Api/Popup List").GetComponent<UIPopupList>();
        
        // Keys are single digits because OnClickButtonSetApiUrl reads only the first character of
        // the chosen item.
        var apiList = new Dictionary<string, string>(){
            {"0","番[STG]"},
            {"1","番[STG 確認]"},
            {"2","番[D 確認]"},
            {"3","番[開発]"},
            {"4","番[開発 確認]"},
            {"5","番[グループ]"},
            {"6","番[FREE_1]"},
            {"7","番[FREE_2]"},
            {"8","番[FREE_3]"},
            {"9","番[FREE_4]"},
        };
        
        this.apiPopupList.items = new List<string>();
        foreach(var api in apiList)
        {
            // Each item is the key followed by its label, so key "3" gives an item that starts
            // with "3".
            this.apiPopupList.items.Add(String.Format("{0}{1}",api.Key,api.Value));
        }
        // The configured dev number is parsed as an index into the items; for example, "5"
        // preselects the sixth entry. A non-numeric value throws FormatException, and one outside
        // 0 to 9 throws ArgumentOutOfRangeException.
        this.apiPopupList.value = this.apiPopupList.items[int.Parse(Config.GetDevNo())];
        
        // ユーザー名表示
        var userName = this.gameObject.transform.FindChild("UserInfo/Grid/01").GetComponent<UILabel>();
        var userNameValue = this.gameObject.transform.FindChild("UserInfo/Grid/01/Value").GetComponent<UILabel>();
        var userPlayerName = this.gameObject.transform.FindChild("UserInfo/Grid/02").GetComponent<UILabel>();
        var userPlayerNameValue = this.gameObject.transform.FindChild("UserInfo/Grid/02/Value").GetComponent<UILabel>();
        var userUserId = this.gameObject.transform.FindChild("UserInfo/Grid/03").GetComponent<UILabel>();
        var userUserIdValue = this.gameObject.transform.FindChild("UserInfo/Grid/03/Value").GetComponent<UILabel>();

        // Each grid row gets a fixed caption, and its Value child shows the matching user field.
        userName.text = "nickname";
        userNameValue.text = GameData.userData.GetString(Key.Nickname);
        userPlayerName.text = "player_id";
        userPlayerNameValue.text = GameData.userData.GetString(Key.PlayerID);
        userUserId.text = "user_id";
        userUserIdValue.text = GameData.userData.GetString(Key.UserID);
        
        // レベル関連
        GameObject button1 = this.transform.FindChild("Level/Button1").gameObject;
        // Every button is looked up by a fixed path. A missing child makes .gameObject throw and
        // leaves the remaining buttons unwired.
        UIEventListener.Get(button1).onClick = this.OnClickButtonUpdateLevelPlus1;
        GameObject button2 = this.transform.FindChild("Level/Button2").gameObject;
        UIEventListener.Get(button2).onClick = this.OnClickButtonUpdateLevelNextEve;

        // ゲンキ関連
        GameObject button3 = this.transform.FindChild("HP/Button3").gameObject;
        UIEventListener.Get(button3).onClick = this.OnClickButtonRecoverHPFull;
        GameObject button4 = this.transform.FindChild("HP/Button4").gameObject;
        UIEventListener.Get(button4).onClick = this.OnClickButtonHPPlus1;

        // メダル関連
        GameObject button5 = this.transform.FindChild("Medal/Button5").gameObject;
        UIEventListener.Get(button5).onClick = this.OnClickButtonUpdateMedalPlus10000;
        GameObject button6 = this.transform.FindChild("Medal/Button6").gameObject;
        UIEventListener.Get(button6).onClick = this.OnClickButtonUpdateMedalPlus50000;
        
        // コイン関連
        GameObject button7 = this.transform.FindChild("Coin/Button7").gameObject;
        UIEventListener.Get(button7).onClick = this.OnClickButtonUpdateCoinPlus100;
        GameObject button8 = this.transform.FindChild("Coin/Button8").gameObject;
        UIEventListener.Get(button8).onClick = this.OnClickButtonUpdateCoinPlus500;
        
        // コスプレ関連
        GameObject button9 = this.transform.FindChild("Cosplay/Button9").gameObject;
        UIEventListener.Get(button9).onClick = this.OnClickButtonAddCosplay;
        
        // 初期化
        GameObject button10 = this.transform.FindChild("Init/Button10").gameObject;
        UIEventListener.Get(button10).onClick = this.OnClickButtonUpdateInitialization;
        
        // ログイン
        GameObject button11 = this.transform.FindChild("Login/Button11").gameObject;
        UIEventListener.Get(button11).onClick = this.OnClickButtonResetLoginBonus;
        GameObject button12 = this.transform.FindChild("Login/Button12").gameObject;
        UIEventListener.Get(button12).onClick = this.OnClickButtonResetTodayLogin;
        GameObject button13 = this.transform.FindChild("Login/Button13").gameObject;
        UIEventListener.Get(button13).onClick = this.OnClickButtonSetLoginYesterday;
        
        // notice
        GameObject button14 = this.transform.FindChild("Notice/Button14").gameObject;
        UIEventListener.Get(button14).onClick = this.OnClickButtonResetNotice;
        
        // mission
        GameObject button16 = this.transform.FindChild("Mission/Button16").gameObject;
        UIEventListener.Get(button16).onClick = this.OnClickButtonSetMissionRank;
        
        
        // API
        GameObject button17 = this.transform.FindChild("Api/Button17").gameObject;
        UIEventListener.Get(button17).onClick = this.OnClickButtonSetApiUrl;
    }
    
    /// レベル + 1
    public void OnClickButtonUpdateLevelPlus1( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","update_level_plus_1");
        dataObject.Add("params",this.dataParams);
        
        // The string overload of StartCoroutine passes dataObject as DebugUpdate's single argument
        // and allows the coroutine to be stopped by name.
        StartCoroutine("DebugUpdate",dataObject);
    }

    // レベル 次のイベントまで + 1
    public void OnClickButtonUpdateLevelNextEve( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","update_level_next_eve");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // HP回復
    public void OnClickButtonRecoverHPFull( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","recover_hp_full");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // HP + 1
    public void OnClickButtonHPPlus1( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","hp_plus_1");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }

    // メダル + 10000
    public void OnClickButtonUpdateMedalPlus10000( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        // This writes into the shared dataParams, so the "medal" value stays and is sent with
        // later requests until it is overwritten.
        this.dataParams["medal"] = 10000;
        dataObject.Add("ptn","add_medal_plus_10000");
        dataObject.Add("params",this.dataParams);

        StartCoroutine("DebugUpdate",dataObject);
    }

    // メダル + 50000
    public void OnClickButtonUpdateMedalPlus50000( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        this.dataParams["medal"] = 50000;
        dataObject.Add("ptn","add_medal_plus_50000");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    // コイン + 100
    public void OnClickButtonUpdateCoinPlus100( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        // "coin" behaves the same way. After a 10000-medal click, this request carries both medal
        // 10000 and coin 100.
        this.dataParams["coin"] = 100;
        dataObject.Add("ptn","add_coin_give_plus_100");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    // コイン + 500
    public void OnClickButtonUpdateCoinPlus500( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        this.dataParams["coin"] = 500;
        dataObject.Add("ptn","add_coin_give_plus_500");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // コスプレ追加
    public void OnClickButtonAddCosplay( GameObject go )
    {
        // If no row matches, cardId stays empty and that empty string is still sent as card_id.
        var cardId = string.Empty;
        foreach( Dictionary<string,string> cosplay in this.cosplayBase)
        {
            // Rows are matched by display name, so when names are duplicated the first row's
            // card_id wins.
            if ( cosplay["name1"] == this.cosplayPopupList.value)
            {
                cardId = cosplay["card_id"];
                break;
            }
        }
        
        this.dataParams["card_id"] = cardId;
        
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","add_cosplay");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // リセット ログイン  
    public void OnClickButtonResetLoginBonus( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","reset_login_bonus");
        dataObject.Add("params",this.dataParams);

        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // 今日のログインボーナスを取り消す
    public void OnClickButtonResetTodayLogin( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","reset_today_login");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // ログローインを昨日にする
    public void OnClickButtonSetLoginYesterday( GameObject go )
    {
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","set_login_yesterday");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // 初期化
    public void OnClickButtonUpdateInitialization( GameObject go )
    {
        // Local keys are removed before the request. The language key is checked first, while the
        // others are deleted without a check.
        PlayerPrefs.DeleteKey("BattleTutorialFist");
        // LocalStorage
        GamePlayerPrefs.Delete("ralbenorId");
        GamePlayerPrefs.Delete("DebugApiUrl");
        GamePlayerPrefs.Delete("AgeVerifyCulc");
        if(GamePlayerPrefs.KeyExists(GamePlayerPrefs.Language))
        {
            GamePlayerPrefs.Delete(GamePlayerPrefs.Language);
        }
        // API -----
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","update_initialization");
        dataObject.Add("params",this.dataParams);
        
        // StartCoroutine runs DebugUpdate synchronously up to its first yield. The request is
        // therefore created and its send started before DebugRefreshParameter clears the keys
        // below. The Title reload comes later, when the request finishes.
        StartCoroutine("DebugUpdate",dataObject);
        
        DebugRefreshParameter();
    }
    
    // notice リセット
    public void OnClickButtonResetNotice( GameObject go )
    {
        // noticeidをリセット
        GamePlayerPrefs.Save(GamePlayerPrefs.LastNoticeId, "0");
        // Both IDs are set to "0" instead of being deleted, and the title scene is then loaded
        // directly with no server call.
        GamePlayerPrefs.Save(GamePlayerPrefs.LastNoticeExtraId,"0");
        
        SceneLoader.LoadLevel("title");
        
    }
    
    
    /// ミッションランク更新
    public void OnClickButtonSetMissionRank( GameObject go )
    {
        var missionRank = string.Empty;
        // Rebuilds each mission's label and compares it with the selection; the first match
        // supplies the rank.
        foreach( var missionDataRecord in this.missionData)
        {
            var mission = missionDataRecord.Value as Dictionary<string,object>;	// 行データ
            var missionValue = String.Format("ランク{0}",mission["mission_rank"].ToString());
            if( missionValue == this.missionPopupList.value)
            {
                missionRank = mission["mission_rank"].ToString();
                break;
            }
        }
        // No match, which is always the case for the reset entry, sends rank "0".
        if( missionRank == string.Empty )
        {
            missionRank = "0";
        }
        
        this.dataParams["mission_rank"] = missionRank;
        
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","set_mission_rank");
        dataObject.Add("params",this.dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
    
    // API URL設定
    public void OnClickButtonSetApiUrl( GameObject go )
    {
        // The first character is the digit key, so an item starting with "7" passes "7" to
        // Config.ApiUrlSet.
        var apiUrlKey = this.apiPopupList.value.Substring(0,1);
        Config.ApiUrlSet(apiUrlKey);
        
        // Stored preferences are cleared before the reload, so Title starts against the newly
        // chosen server with none of the listed keys left.
        DebugRefreshParameter();
        SceneLoader.LoadLevel("Title");
    }
    
    public void OnClickButton15()//デバッグ用セッション開始
    {
        // HP of zero or below opens the shortage dialog instead of starting a session.
        if(GameData.userData.GetHP()<=0)
        {
            DialogController.Open(panelMain, "Bag/BagShortage", false);
        }
        else
        {
            SceneLoader.LoadLevel("Session");
        }
    }
    
    public void OnClickButton18()
    {
    }
    
    //リーグアップデート
    public void OnClickButtonLeageUpdate()
    {
        // This local dictionary shadows the shared field, so the request sends only "league" and
        // none of the values left by other buttons.
        var dataParams = new Dictionary<string,object>();
        dataParams["league"] = "3";
        Dictionary<string,object> dataObject = new Dictionary<string, object>();
        dataObject.Add("ptn","update_league");
        dataObject.Add("params",dataParams);
        
        StartCoroutine("DebugUpdate",dataObject);
    }
}
