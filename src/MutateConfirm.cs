/*
 * Confirms a transform of the equipped cosplay card into the mutate card, paid with gold balls
 * from the coin total or with bags, and runs the server exchange. Draw must run first: it stores
 * the kind, fills the before and after images and the held amount, and wires the OK and close
 * buttons. OK starts one of two coroutines. Each queries the master server, then sends the
 * transform request. On success a coroutine sets isFinished, and the next Update fires the start
 * and close callbacks and closes the dialog through OnClickCancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Api;

public class MutateConfirm : DialogBase
{
    /**
     * Control
     */
    
    private bool isExec = false;
    /// <summary>
    /// Raised by a coroutine on success. Update clears it before acting, so the callbacks run once.
    /// </summary>
    private bool isFinished = false;
    /// <summary>
    /// Set just before Update closes the dialog, so OnClickCancel skips the cancel sound after a
    /// successful transform.
    /// </summary>
    private bool isClickOk = false;
    
    /// <summary>
    /// Every kind other than Bag takes the gold ball path, both in Draw and in OnClickOk.
    /// </summary>
    private ItemType.Kind mutateKind = ItemType.Kind.GoldBall;

    public OnClickMutateStart onClickMutateStart { get; set; }
    public OnClickMutateClose onClickMutateClose { get; set; }

    /**
     * Draw
     */

    public void Draw(int mutatePrice, ItemType.Kind mutateKind__)
    {
        mutateKind = mutateKind__;

        // <変身元>
        int equipCosplayId = GameData.userData.GetInt(Key.EquipCardID);
        int mutateCosplayId = GameData.userData.GetInt(Key.MutateCardID);

        // Both cards are matched by comparing the master card_id string with the user data ID
        // formatted as a string.
        CosplayBase equipCosplay =
            (CosplayBase)GameData.masterData.GetList("cosplay_base").
            Find(d => d["card_id"] == equipCosplayId.ToString());

        // <変身後>
        CosplayBase mutateCosplay =
            (CosplayBase)GameData.masterData.GetList("cosplay_base").
            Find(d => d["card_id"] == mutateCosplayId.ToString());

        // コスプレ画像セット
        GameObject cosAll = transform.FindChild("BG/cos").gameObject;
        
        AtlasChangeCosplay.Draw(cosAll.transform.FindChild("cos_before/CosplayImage").gameObject, equipCosplay, AtlasChangeCosplay.TYPE.Enable);
        AtlasChangeCosplay.Draw(cosAll.transform.FindChild("cos_after/CosplayImage").gameObject, mutateCosplay, AtlasChangeCosplay.TYPE.Enable);
        
        cosAll.transform.FindChild("cos_before/RareImage").GetComponent<UISprite>().spriteName = equipCosplay.imgRare;
        cosAll.transform.FindChild("cos_after/RareImage").GetComponent<UISprite>().spriteName = mutateCosplay.imgRare;

        cosAll.SetActive(true);

        // Display name for the gold ball path; the Bag case replaces it. The name goes into both
        // the held-amount title and the question.
        string mutateName = "きんのたま";

        UILabel LabelObj = transform.FindChild("BG/Label").GetComponent<UILabel>();
        UILabel LabelMutate = transform.FindChild("BG/LabelMutate").GetComponent<UILabel>();
        UILabel ViewNeed = transform.FindChild("BG/ViewNeedAmountBG").GetComponent<UILabel>();
        UILabel amountObj = transform.FindChild("BG/ViewAmountBG/Amount").GetComponent<UILabel>();
        GameObject amountObjBg = transform.FindChild("BG/ViewAmountBG").gameObject;
        UISprite iconObj = transform.FindChild("BG/ViewAmountBG/IconGball").GetComponent<UISprite>();
        UILabel explainObj = transform.FindChild("BG/ViewAmountBG/BagExplain").GetComponent<UILabel>();
        
        switch (mutateKind)
        {
            // Bag
            case ItemType.Kind.Bag:
                {
                    mutateName = "バッグ";
                    iconObj.spriteName = "bag_enable";
                    
                    int HP = GameData.userData.GetHP();
                    // Caps the shown bag count at 999, matching the note set below; 1500 bags
                    // display as "999".
                    if (HP > 999)
                    {
                        HP = 999;
                    }
                    amountObj.text = string.Format("{0:#,0}", HP);

                    //数値相殺調整
                    amountObjBg.transform.localPosition = new Vector3(125, -101, 0);
                    LabelObj.gameObject.transform.localPosition = new Vector3(-143, -102, 0);

                    explainObj.text = L10n.Get("※バッグを1000こ以上持っていても999と表示されます。");
                    break;
                }
            // GoldBall
            case ItemType.Kind.GoldBall:
            default:
                {
                    iconObj.spriteName = "gball_m";

                    int coinSum = GameData.userData.GetInt(Key.CoinSum);
                    // Caps the shown total, so 12,345,678 coins display as "9,999,999".
                    if (coinSum > 9999999)
                    {
                        coinSum = 9999999;
                    }
                    amountObj.text = string.Format("{0:#,0}", coinSum);

                    //数値相殺調整
                    amountObjBg.transform.localPosition = new Vector3(125, -113, 0);
                    LabelObj.gameObject.transform.localPosition = new Vector3(-143, -114, 0);

                    explainObj.text = string.Empty;
                    break;
                }
        }

        // The name is formatted in before the lookup, so the localization key is the whole phrase
        // for each kind.
        LabelObj.text = L10n.Get(string.Format("{0}所持数", mutateName));
        // [ffd800]…[-] are NGUI colour tags that tint the price and the verb; a price of 1200
        // renders as "1,200".
        LabelMutate.text = L10n.Format("{0}を [ffd800]{1:#,0}[-]こ 使って [ffd800]へんしん[-] しますか？", mutateName, mutatePrice);
        ViewNeed.text = L10n.Get("※一部のスキルはへんしんモードでは発動しません。");

        GameObject btnClose = transform.FindChild("BG/ButtonClose").gameObject;
        GameObject btnOk = transform.FindChild("BG/ButtonOk").gameObject;

        // Assigning onClick replaces any earlier handler, so calling Draw again does not stack
        // listeners.
        UIEventListener.Get(btnClose).onClick = OnClickCancel;
        UIEventListener.Get(btnOk).onClick = OnClickOk;
    }

    /**
     * Event
     */

    public void OnClickOk(GameObject go)
    {
        // Blocks repeat taps. The coroutine clears the flag on a transform error and on success;
        // it stays set when the master request fails and the Menu scene loads.
        if (isExec) { return; }
        isExec = true;

        AudioPlayer.PlaySingleSE("Select");
        switch (mutateKind)
        {
            // バッグ
            case ItemType.Kind.Bag:
                {
                    // The coroutines are started by method name, so renaming MutateExe or
                    // MutateExeKind breaks these calls without a compile error.
                    StartCoroutine("MutateExeKind");
                    break;
                }
            // 金ボール
            case ItemType.Kind.GoldBall:
            default: 
                {
                    StartCoroutine("MutateExe");
                    break;
                }
        }
    }

    public void OnClickCancel(GameObject go)
    {
        if (isExec) { return; }
        isExec = true;

        if (!isClickOk)
        {
            AudioPlayer.PlaySingleSE("Cancel");
        }
        Close(go);
    }

    /**
     * Developper
     */

    protected override void Update()
    {
        // Callbacks run in order: start, then close. After that the dialog closes.
        if (isFinished)
        {
            isFinished = false;

            if (onClickMutateStart != null) {
                onClickMutateStart();
            }

            if (onClickMutateClose != null) {
                onClickMutateClose();
            }

            isClickOk = true;
            // This close passes the isExec guard only because the coroutine cleared isExec before
            // raising isFinished.
            OnClickCancel(gameObject);
        }
    }

    // 変身
    IEnumerator MutateExe()
    {
        // The master request keeps the default error handling under this dialog. On failure the
        // Menu scene loads and no transform is attempted.
        RequestController req = RequestController.Create(RequestApi.MasterServer);
        req.errorDialogParent = gameObject;
        yield return StartCoroutine(req.SendRequest());
        if (req.error) {
            SceneLoader.LoadLevel("Menu");
            yield break;
        }
        
        Dictionary<string, string> dataSet = new Dictionary<string, string>();
        dataSet.Add("id", "1");

        // 指定のID変身カードで変身を試みる
        req = RequestController.Create(RequestApi.ConsumeCoinMutate, dataSet);
        req.errorDialogParent = gameObject;
        // Automatic error dialogs are off, so the error branch below opens the dialog itself and
        // also clears isExec, letting the player press OK again.
        req.openErrorDialogHttp = false;
        req.openErrorDialogApi = false;
        yield return StartCoroutine(req.SendRequest());

        if (req.error) {
            req.OpenErrorDailog();
            isExec = false;
            yield break;
        }
        
        Dictionary<string, object> apiResult = req.apiResult;

        // 最新の所持コイン情報を取得
        GameData.userData.Set(Key.CoinGive, apiResult["coin_give"]);
        GameData.userData.Set(Key.CoinPurchase, apiResult["coin_purchase"]);
        GameData.userData.Set(Key.CoinSum, apiResult["coin_sum"]);

        // バーゲン用:最新情報を取得
        BargainStatus.UpdateBargainStatusFromApiResult(apiResult);

        isExec = false;

        isFinished = true;
    }
    
    // バッグ変身
    IEnumerator MutateExeKind()
    {
        RequestController req = RequestController.Create(RequestApi.MasterServer);
        req.errorDialogParent = gameObject;
        yield return StartCoroutine(req.SendRequest());
        if (req.error) {
            SceneLoader.LoadLevel("Menu");
            yield break;
        }
        
        Dictionary<string, string> dataSet = new Dictionary<string, string>();
        // Sends the kind as its enum integer value.
        dataSet.Add("kind", ((int) mutateKind).ToString());

        // 指定のKind変身カードで変身を試みる
        req = RequestController.Create(RequestApi.MutateKind, dataSet);
        req.errorDialogParent = gameObject;
        req.openErrorDialogHttp = false;
        req.openErrorDialogApi = false;
        yield return StartCoroutine(req.SendRequest());

        if (req.error)
        {
            req.OpenErrorDailog();
            isExec = false;
            yield break;
        }

        // Unlike the coin path, no balances are copied here; only the bargain status is refreshed.
        Dictionary<string, object> apiResult = req.apiResult;

        // バーゲン用:最新情報を取得
        BargainStatus.UpdateBargainStatusFromApiResult(apiResult);

        isExec = false;

        isFinished = true;
    }
}
