/*
 * Debug menu dialog that derived debug pages build on. Awake wires four page buttons and a close
 * button; each page button opens another debug dialog under the PanelMenu object and then closes
 * this one. Derived pages send server-side debug changes through the DebugUpdate coroutine. It
 * takes a dictionary with a pattern name and parameters, allows only one request at a time and
 * loads the Title scene on success. DebugRefreshParameter deletes a fixed set of locally stored
 * preference keys, and derived handlers call it before resets that end in a Title reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugBase : DialogBase
{
    /// <summary>
    /// Parent for the dialogs opened by the page buttons. It is found by name in Awake, so a scene
    /// without a PanelMenu object throws there when .gameObject is read on the null result.
    /// </summary>
    protected GameObject panelMain;

    GameObject page1;
    GameObject page2;
    GameObject page3;
    GameObject page4;
    /// <summary>
    /// Blocks a second DebugUpdate while one is running; it is cleared on the error path and when
    /// Title is not reloaded, because otherwise success goes on to load the Title scene.
    /// </summary>
    bool isExec;
    /// <summary>
    /// Shared parameter bag that derived handlers send as "params". Entries written by one handler
    /// stay in it, so later requests carry them too unless they are overwritten.
    /// </summary>
    protected Dictionary<string,object> dataParams = new Dictionary<string, object>();

    protected sealed override void Awake()
    {
        if (!Debug.isDebugBuild)
        {
            // デバッグページは開かせない
            UnityEngine.Object.Destroy(this.gameObject);
        }

        panelMain = GameObject.Find("PanelMenu").gameObject;

        // Each page object must exist under BG, because a null from FindChild makes .gameObject
        // throw and stops the rest of the wiring.
        this.page1 = this.transform.FindChild("BG/Page1").gameObject;
        this.page2 = this.transform.FindChild("BG/Page2").gameObject;
        this.page3 = this.transform.FindChild("BG/Page3").gameObject;
        this.page4 = this.transform.FindChild("BG/Page4").gameObject;
        UIEventListener.Get(this.page1).onClick = OnClickPage1;
        UIEventListener.Get(this.page2).onClick = OnClickPage2;
        UIEventListener.Get(this.page3).onClick = OnClickPage3;
        UIEventListener.Get(this.page4).onClick = OnClickPage4;

        GameObject goClose = this.transform.FindChild("BG/ButtonClose").gameObject;
        UIEventListener.Get( goClose ).onClick = this.Close;
    }

    /// <summary>
    /// Each page handler opens the target page first and then closes this dialog, passing the
    /// clicked object on to Close.
    /// </summary>
    public void OnClickPage1( GameObject go )
    {
        DialogController.Open( panelMain, "Debug/Debug", false );
        this.Close(go);
    }
    public void OnClickPage2( GameObject go )
    {
        DialogController.Open( panelMain, "Debug/Debug2", false );
        this.Close(go);
    }
    public void OnClickPage3( GameObject go )
    {
        DialogController.Open( panelMain, "Debug/Debug3", false );
        this.Close(go);
    }
    public void OnClickPage4( GameObject go )
    {
        DialogController.Open( panelMain, "Debug/Debug4", false );
        this.Close(go);
    }
    public void OnClickBattleResult( GameObject go )
    {
        SceneLoader.LoadLevel("BattleResult");
        this.Close(go);
    }
    /// <summary>
    /// Expects dataObject to hold "ptn" and "params", and the whole dictionary goes to the
    /// DebugUpdate API. A call made while another is running returns at once, so a second click is
    /// dropped, not queued.
    /// </summary>
    protected IEnumerator DebugUpdate( Dictionary<string,object> dataObject)
    {
        if(this.isExec)
        {
            yield break;
        }
        this.isExec = true;
        RequestController req = RequestController.Create(Api.RequestApi.DebugUpdate, dataObject ); 
        req.errorDialogParent = base.gameObject;
        // The automatic error dialog is turned off so that the error branch below can open one
        // itself, parented to this dialog.
        req.openErrorDialogApi = false;
        yield return StartCoroutine(req.SendRequest());
        
        if( req.error )
        {
            // サーバーエラー等
            req.OpenErrorDailog();
            this.isExec = false;
            yield break;}
        // Only the presence of this key matters and its value is ignored. A dictionary that
        // carries it keeps the current scene and frees isExec for another request.
        if(dataObject.ContainsKey("unLoadLevelTitle"))
        {
            this.isExec = false;
            yield break;
        }
        SceneLoader.LoadLevel("Title");
    }
    /// <summary>
    /// Collects GamePlayerPrefs properties used as key names and deletes each stored one.
    /// Preferences not in this list survive the call.
    /// </summary>
    protected void DebugRefreshParameter()
    {
        var datas = new List<string>();
        datas.Add(GamePlayerPrefs.RalbenorId);
        datas.Add(GamePlayerPrefs.PlayerId);
        datas.Add(GamePlayerPrefs.CheckAuthCode);
        datas.Add(GamePlayerPrefs.LastNoticeId);
        datas.Add(GamePlayerPrefs.LastNoticeExtraId);
        datas.Add(GamePlayerPrefs.MasterDataIv1);
        datas.Add(GamePlayerPrefs.MasterDataIv2);
        datas.Add(GamePlayerPrefs.MasterDataIv3);
        datas.Add(GamePlayerPrefs.AgeVerifyCulc);
        datas.Add(GamePlayerPrefs.CosplaySortRare);
        datas.Add(GamePlayerPrefs.CosplaySortSkill);
        datas.Add(GamePlayerPrefs.SupporterSortRare);
        datas.Add(GamePlayerPrefs.SupporterSortSkill);
        datas.Add(GamePlayerPrefs.SortCosplaySkill);
        datas.Add(GamePlayerPrefs.SortCosplayTab);
        datas.Add(GamePlayerPrefs.SortCosplayOnlyHas);
        datas.Add(GamePlayerPrefs.SortSupporterSkill);
        datas.Add(GamePlayerPrefs.SortSupporterTab);
        datas.Add(GamePlayerPrefs.SortSupporterOnlyHas);
        
        datas.Add(GamePlayerPrefs.BattleCosplaySortRare);
        datas.Add(GamePlayerPrefs.BattleSupporterSortRare);
        datas.Add(GamePlayerPrefs.SortBattleCosplaySkill);
        datas.Add(GamePlayerPrefs.SortBattleCosplayTab);
        datas.Add(GamePlayerPrefs.SortBattleCosplayOnlyHas);
        datas.Add(GamePlayerPrefs.SortBattleSupporterSkill);
        datas.Add(GamePlayerPrefs.SortBattleSupporterTab);
        datas.Add(GamePlayerPrefs.SortBattleSupporterOnlyHas);
        
        datas.Add(GamePlayerPrefs.SortAdultRare1000);
        datas.Add(GamePlayerPrefs.SortAdultRare2000);
        datas.Add(GamePlayerPrefs.SortAdultRare3000);
        datas.Add(GamePlayerPrefs.SortAdultOnlyHas1000);
        datas.Add(GamePlayerPrefs.SortAdultOnlyHas2000);
        datas.Add(GamePlayerPrefs.SortAdultOnlyHas3000);
        
        datas.Add(GamePlayerPrefs.AssetBundleDownloadType1);
        datas.Add(GamePlayerPrefs.AssetBundleDownloadType2);
        datas.Add(GamePlayerPrefs.AssetBundleDownloadTypeAudio);
        
        datas.Add(GamePlayerPrefs.LastAppVersion);
        datas.Add(GamePlayerPrefs.Language);

        datas.Add(GamePlayerPrefs.InquiryPermit);
        
        // 全データ削除
        foreach( var data in datas)
        {
            // The existence check skips keys that are already gone, so calling this twice in a row
            // is harmless.
            if(GamePlayerPrefs.KeyExists(data))
            {
                GamePlayerPrefs.Delete(data);
            }
        }
    }
}
