/*
 * Drives the mutate modal, which offers to continue using gold balls or, when configured, bags.
 * Each price and callback comes from RefCache: the gold price falls back to 5, and the bag price
 * comes from a kinds dictionary, where 0 means bags aren't offered. Awake must read the bag price
 * first, because the layout, the bag labels and the bag button all depend on it. Each confirm
 * button re-reads the player's balance. If it can't cover the price, a shortage or shop dialog
 * opens and calls Refresh when it closes. Otherwise MutateConfirm opens with the start callback
 * and a close handler that destroys this modal.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MutateModeController : MonoBehaviour
{
    public const string MutateModeModalName = "mutateModeModalName";
    /// <summary>
    /// Name given to the confirm dialog opened from this modal, so it can be found by name.
    /// </summary>
    public const string MutateNeedModalName = "mutateNeedModalName";

    /// <summary>
    /// Zero means no bag option: the bag button and labels stay hidden, and the bag handlers return
    /// at once.
    /// </summary>
    int mutatePriceBag = 0;

    /// <summary>
    /// Looked up on every access, so a callback stored in RefCache after Awake is still picked up.
    /// </summary>
    private OnClickMutateCancel onClickMutateCancel
    {
        get
        {
            return RefCache.Contains("MutateModeController.onClickMutateCancel") ? RefCache.Get<OnClickMutateCancel>("MutateModeController.onClickMutateCancel")
                                                                                                                            : null;
        }
    }

    private OnClickMutateStart onClickMutateStart
    {
        get
        {
            return RefCache.Contains("MutateModeController.onClickMutateStart") ? RefCache.Get<OnClickMutateStart>("MutateModeController.onClickMutateStart")
                                                                                                                         : null;
        }
    }

    private int mutatePrice
    {
        get
        {
            // The price is stored as a string under this key; with no entry the gold price is 5.
            return RefCache.Contains("MutateModeController.price.ToString") ? RefCache.Get<string>("MutateModeController.price.ToString").ToInt()
                                                                                                : 5;
        }
    }

    void Awake()
    {
        //ItemTypeを初期化
        IntializeMutateKind();

        IntializeLayout();
        InitializeLabel();
        InitializeHiScore();
        InitializeCurrentScore();
        InitializeCoin();
        InitializeBag();
        InitializeButton();

        // Renamed so other code can find this modal by name.
        gameObject.name = MutateModeModalName;

        StartCoroutine("ResourcesUnloadUnusedAssets");
    }

    public void OnClickCoinPlus(GameObject dummy)
    {
        GameObject modal = DialogController.Open(gameObject, "Gold/GoldShop", false);
        // The shop opens on the NGUIPanel layer so it renders with this modal; when it closes,
        // Refresh shows the new coin count.
        Util.ChangeLayersRecursively(modal.transform, "NGUIPanel");

        GoldShop goldShop = modal.transform.Find(DialogBase.childName).GetComponent<GoldShop>();
        goldShop.isMutated = true;
        goldShop.isButtonView = false;
        goldShop.clickCloseEvent = Refresh;
    }

    public void OnClickConfirm(GameObject dummy)
    {
        // Refreshes the label first, so the shown count matches the balance being compared.
        InitializeCoin();
        // Worked example: price 5 and 4 coins open GoldShortage; 5 or more coins go on to the
        // confirm dialog.
        if (mutatePrice > GameData.userData.GetInt(Api.Key.CoinSum))
        {
            GameObject modal = DialogController.Open(gameObject, "Gold/GoldShortage", false);
            Util.ChangeLayersRecursively(modal.transform, "NGUIPanel");
            GoldShortage goldShortage = modal.transform.Find(DialogBase.childName).GetComponent<GoldShortage>();

            goldShortage.isMutated = true;
            goldShortage.defaultButtonView = true;
            goldShortage.isButtonView = false;
            goldShortage.clickCloseEvent = Refresh;
        }
        else
        {
            OpenConfirmDialog(mutatePrice, ItemType.Kind.GoldBall);
        }
    }

    public void OnClickConfirmBag(GameObject dummy)
    {
        // Guards against a click when no bag price is configured, even though the button is hidden
        // in that case.
        if (mutatePriceBag == 0) return;
        InitializeBag();
        // GetHP is the bag count here; with a price of 3 and 2 bags, MutateBagShortage opens and
        // calls Refresh when it closes.
        if (mutatePriceBag > GameData.userData.GetHP())
        {
            GameObject modal = DialogController.Open(gameObject, "Mutate/MutateBagShortage", false);
            Util.ChangeLayersRecursively(modal.transform, "NGUIPanel");
            MutateBagShortage mutateBagShortage = modal.transform.Find(DialogBase.childName).GetComponent<MutateBagShortage>();

            mutateBagShortage.clickCloseEvent = Refresh;
        }
        else
        {
            OpenConfirmDialog(mutatePriceBag, ItemType.Kind.Bag);
        }
    }

    private void OpenConfirmDialog(int price__, ItemType.Kind mutateKind__)
    {
        GameObject modal = DialogController.Open(gameObject, "Mutate/MutateConfirm", false);
        modal.name = MutateNeedModalName;
        Util.ChangeLayersRecursively(modal.transform, "NGUIPanel");
        MutateConfirm mutateConfirm = modal.transform.Find(DialogBase.childName).GetComponent<MutateConfirm>();

        // Passes whatever start callback RefCache holds right now, which may be null.
        mutateConfirm.onClickMutateStart = onClickMutateStart;
        // Closing the confirm dialog also destroys this modal.
        mutateConfirm.onClickMutateClose = OnClickClose;
        mutateConfirm.Draw(price__, mutateKind__);
    }


    public void OnClickClose()
    {
        Destroy(gameObject);
    }

    public void OnClickCancel(GameObject dummy)
    {

        if (onClickMutateCancel != null)
        {
            // The cancel callback runs before the modal is destroyed.
            onClickMutateCancel();
        }
        Destroy(gameObject);
    }

    //引数で余裕変更を可能にしておく為、普通の変数は使用しない
    private void IntializeMutateKind()
    {
        if (RefCache.Contains("MutateModeController.resurrectionKinds"))
        {
            Dictionary<string, object> resKind = RefCache.Get<Dictionary<string, object>>("MutateModeController.resurrectionKinds");
            // An empty dictionary leaves mutatePriceBag at 0, so bags are not offered.
            if (resKind.Count == 0)
            {
                return;
            }
            // Keys are the numeric value of ItemType.Kind.Bag written as a string.
            string bag = ((int)ItemType.Kind.Bag).ToString();
            if (resKind.ContainsKey(bag))
            {
                //bag
                mutatePriceBag = Int32.Parse(resKind[bag].ToString());
            }
        }
    }

    private void IntializeLayout()
    {
        GameObject buttonCancel = transform.FindChild("BG/Inner/ButtonCancel").gameObject;
        GameObject buttonGB = transform.FindChild("BG/Inner/ButtonMutateGold").gameObject;
        GameObject amountGb = transform.FindChild("BG/Inner/GballAmount").gameObject;
        GameObject amountLabelGb = transform.FindChild("BG/Inner/GballAmountLabel").gameObject;

        GameObject buttonBag = transform.FindChild("BG/Inner/ButtonMutateBag").gameObject;
        GameObject amountLabelBag = transform.FindChild("BG/Inner/BagAmountLabel").gameObject;
        GameObject amountBag = transform.FindChild("BG/Inner/BagAmount/Label").gameObject;

        bool isBag = false;
        //bagがあるばあいとないばあい
        if (mutatePriceBag > 0)
        {
            isBag = true;
            // Three buttons in a row, from left to right: cancel, bag, gold. The gold amount rows
            // move up 20 units to leave room for the bag amount row.
            buttonCancel.transform.localPosition = new Vector3(-280f, -170f, 0f);
            buttonBag.transform.localPosition = new Vector3(-35f, -170f, 0f);
            buttonGB.transform.localPosition = new Vector3(250f, -170f, 0f);
            amountGb.transform.localPosition = new Vector3(156f, -30f, 0f);
            amountLabelGb.transform.localPosition = new Vector3(-260f, -25f, 0f);
        }
        else
        {
            // Only two buttons, cancel and gold, spaced evenly about the centre.
            buttonCancel.transform.localPosition = new Vector3(-170f, -170f, 0f);
            buttonGB.transform.localPosition = new Vector3(170f, -170f, 0f);
            amountGb.transform.localPosition = new Vector3(156f, -50f, 0f);
            amountLabelGb.transform.localPosition = new Vector3(-260f, -45f, 0f);
        }

        buttonCancel.SetActive(true);
        buttonGB.SetActive(true);

        // The bag button and both bag amount objects follow whether a bag price exists.
        buttonBag.SetActive(isBag);
        amountLabelBag.SetActive(isBag);
        amountBag.SetActive(isBag);
    }

    private void InitializeLabel()
    {
        UILabel labelCoin = transform.FindChild("BG/Inner/GballAmountLabel").GetComponent<UILabel>();
        UILabel labelBag = transform.FindChild("BG/Inner/BagAmountLabel").GetComponent<UILabel>();
        UILabel labelTrans = transform.FindChild("BG/Inner/TransText1").GetComponent<UILabel>();

        labelCoin.text = L10n.Get("きんのたま所持数");
        labelBag.text = L10n.Get("バッグ所持数");
        labelTrans.text = L10n.Get("さいこうきろくを超えるチャンス！");
    }

    private void InitializeHiScore()
    {
        AtlasNumber spriteNumHigh = transform.Find("BG/Inner/ScoreHigh/ScoreLabel").GetComponent<AtlasNumber>();
        spriteNumHigh.number = RefCache.Get<string>("MutateModeController.highScore.ToString").ToLong();
        spriteNumHigh.gameObject.SetActive(true);
    }

    private void InitializeCurrentScore()
    {
        AtlasNumber spriteNumCurrent = transform.Find("BG/Inner/ScoreNow/ScoreLabel").GetComponent<AtlasNumber>();
        spriteNumCurrent.number = RefCache.Get<string>("MutateModeController.currentScore.ToString").ToLong();
        spriteNumCurrent.gameObject.SetActive(true);
    }

    private void InitializeCoin()
    {
        UILabel labelGB = transform.Find("BG/Inner/GballAmount/Label").GetComponent<UILabel>();
        int holdCoin = GameData.userData.GetInt(Api.Key.CoinSum);
        // The shown count is capped at 9,999,999; the check in OnClickConfirm still uses the real
        // balance.
        if (holdCoin > 9999999)
        {
            holdCoin = 9999999;
        }
        // The #,0 format adds group separators for the current culture, so 1234567 is shown as
        // 1,234,567.
        labelGB.text = string.Format("{0:#,0}", holdCoin);
        UILabel mutateCost = transform.Find("BG/Inner/ButtonMutateGold/Background/Amount/Label").GetComponent<UILabel>();
        mutateCost.text = string.Format("{0:#,0}", mutatePrice);
    }
    private void InitializeBag()
    {
        // With no bag price the bag labels stay hidden, so they are not filled.
        if (mutatePriceBag == 0) return;
        UILabel labelBag = transform.Find("BG/Inner/BagAmount/Label").GetComponent<UILabel>();
        int holdHP = GameData.userData.GetHP();
        // The bag count is shown as at most 999, with no group separator.
        if (holdHP > 999)
        {
            holdHP = 999;
        }
        labelBag.text = holdHP.ToString();
        UILabel mutateCost = transform.Find("BG/Inner/ButtonMutateBag/Background/Amount/Label").GetComponent<UILabel>();
        mutateCost.text = string.Format("{0:#,0}", mutatePriceBag);
    }

    private void InitializeButton()
    {
        GameObject buttonPlus = transform.FindChild("BG/Inner/GballAmount/ButtonPlus").gameObject;
        GameObject buttonCancel = transform.FindChild("BG/Inner/ButtonCancel").gameObject;
        GameObject buttonMutateGb = transform.FindChild("BG/Inner/ButtonMutateGold").gameObject;
        GameObject buttonMutateBag = transform.FindChild("BG/Inner/ButtonMutateBag").gameObject;

        // Assigning onClick replaces any handler already on each button, so calling this twice
        // does not add duplicates.
        UIEventListener.Get(buttonPlus).onClick = OnClickCoinPlus;
        UIEventListener.Get(buttonCancel).onClick = OnClickCancel;
        UIEventListener.Get(buttonMutateGb).onClick = OnClickConfirm;
        UIEventListener.Get(buttonMutateBag).onClick = OnClickConfirmBag;
    }

    /// <summary>
    /// Close callback for the shop and shortage dialogs; it updates the balances, which may have
    /// changed while the dialog was open.
    /// </summary>
    private void Refresh()
    {
        InitializeCoin();
        InitializeBag();
    }

    IEnumerator ResourcesUnloadUnusedAssets()
    {
        // Waits eight frames and skips the sweep if one is already running; the coroutine is
        // started by name in Awake.
        for (int i = 0; i < 8; i++) yield return null;
        if (AssetSweeper.isRunning) yield break;
        AssetSweeper.UnloadUnusedAssets();
    }
}
