/*
 * Runs a dialog that lists cosplay cards by rarity tab or a recommended tab, filtered by run mode,
 * skill category and ownership, with a preview of the equipped card. Awake builds the master
 * lists, the per-card skill category sets and the tab counts, and restores saved sort settings.
 * Start creates the preview and the scroll view, then starts the ViewCosplayList coroutine. That
 * coroutine creates each tab's boxes once, filters them and lays out the grid. While it runs,
 * isRefresh is true, which blocks clicks and the arrow updates in Update. The detail dialog and
 * the sort dialog report back through delegates that refresh the preview or rebuild the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Sort settings persist in GamePlayerPrefs and are read back into the protected fields, so
/// subclasses can change where they are stored by overriding the virtual Set/Save methods.
/// </summary>
public class Cosplay : DialogBase
{
    /// <summary>
    /// 0 shows the equipped card in the preview and 1 shows the mutate card; OnClickMutate toggles
    /// it.
    /// </summary>
    private int changeCosplay = 0;
    private GameObject cosplayPrefab;
    private GameObject cosplayPrefabRecommend;
    private UISprite uiSpriteCosplayBg;
    private GameObject bgCosplay;
    private GameObject bgMutate;
    private Vector3 cosplayPrefabPosition = new Vector3(0, 22, 0);
    /// <summary>
    /// Every master card in master order; the rarity tabs are filtered from it.
    /// </summary>
    private List<CosplayBase> listCosplayBase    = new List<CosplayBase>();
    /// <summary>
    /// Enabled recommended cards that also exist in the master list, in recommend-table order.
    /// </summary>
    private List<CosplayBase> listCosplayRecommend = new List<CosplayBase>();
    private GameObject uiScrollObject;
    private GameObject arrowPanel;
    private UIScrollView uiScrollView;
    private UISprite uiSpriteArrowLeft;
    private UISprite uiSpriteArrowRight;
    /// <summary>
    /// Number of boxes shown after filtering in the last ViewCosplayList pass; it drives the arrow
    /// panel and the right-arrow limit in Update.
    /// </summary>
    private int enableCosplayCount;
    /// <summary>
    /// Key is "{card_id}_battle" or "{card_id}_alone"; the value's keys are the skill category ids
    /// that card has in that mode, and the values are only ever 1.
    /// </summary>
    private Dictionary<string, Dictionary<int, int>> dictCosplaySkillAll = new Dictionary<string, Dictionary<int, int>>();
    private Dictionary<int, GameObject> sortRareList;
    private Dictionary<int, GameObject> sortRareListOn                   = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> sortRareListOff                  = new Dictionary<int, GameObject>();
    private UILabel sortLabel1;
    private UILabel sortLabel3;
    private UILabel sortLabel4;
    private UISprite sortSkillSprite;
    private GameObject noneCosplay;
    /// <summary>
    /// Starts true so clicks and Update do nothing until the first list build finishes.
    /// </summary>
    private bool isRefresh = true;
    /// <summary>
    /// Grid parent per tab key: the rarity values plus sortIndexRecommend.
    /// </summary>
    private Dictionary<int, GameObject> dictGrid   = new Dictionary<int, GameObject>();
    private GameObject SelectedCosplayObj;
    private float nowPos;
    protected int sortSkillCategory;
    protected int sortSkillKind;
    protected bool sortIsHas;
    /// <summary>
    /// Either a rarity value or sortIndexRecommend; it selects both the tab highlight and the grid
    /// that is filled.
    /// </summary>
    protected int selectedRare = 1;
    /// <summary>
    /// Tab key for the recommended list, stored in the same dictionaries as the rarity values.
    /// </summary>
    private int sortIndexRecommend = 11;
    /// <summary>
    /// Grows in Awake into a key listing every enabled recommended card id, so a new set of
    /// recommendations gives a new prefs key.
    /// </summary>
    private string selectedRecommendKey = "recommed_";
    /// <summary>
    /// Records which tab keys already have their boxes created, so switching back to a tab only
    /// re-filters.
    /// </summary>
    private Dictionary<int, bool> dictCosplayBoxAll = new Dictionary<int, bool>();
    protected override void Awake()
    {
        cosplayPrefab = Resources.Load<GameObject>("Prefabs/Dialog/Cosplay/CosplayBox");
        cosplayPrefabRecommend = Resources.Load<GameObject>("Prefabs/Dialog/EventUfo/CosplayRecommend");

        // マスターデータ作成
        List<Dictionary<string, string>> listCosplay = GameData.masterData.GetList("cosplay_base");
        List<Dictionary<string, string>> listCosplayEffect = GameData.masterData.GetList("cosplay_effect");
        List<Dictionary<string, string>> listEffectMaster = GameData.masterData.GetList("effect_base");

        // レア度ごとのコスプレ数
        Dictionary<int, int> cosplayCnt = new Dictionary<int, int>();
        // Each row is converted to a CosplayBase by the foreach cast, and its rarity is counted so
        // empty tabs can be hidden later.
        foreach (CosplayBase cosplay in listCosplay)
        {
            listCosplayBase.Add(cosplay);
            if (!cosplayCnt.ContainsKey(cosplay.rare))
            {
                cosplayCnt[cosplay.rare] = 0;
            }
            cosplayCnt[cosplay.rare]++;
        }

        // おすすめコスプレ一覧
        List<Dictionary<string, string>> cosplayRecommend = GameData.masterData.GetList("cosplay_recommend");
        if (cosplayRecommend != null)
        {
            // Rows that are disabled, or whose card id has no master card, are skipped.
            foreach (CosplayRecommend cosplayRec in cosplayRecommend)
            {
                if (!cosplayRec.IsEnable())
                {
                    continue;
                }
                CosplayBase dat = listCosplayBase.Find(d => d.card_id == cosplayRec.cardId);
                if (dat == null)
                {
                    continue;
                }
                listCosplayRecommend.Add(dat);
                // Example: with enabled ids 12 and 34 the key becomes "recommed__12" and then
                // "recommed__12_34", because the format adds an underscore to a prefix that
                // already ends in one.
                selectedRecommendKey = string.Format("{0}_{1}", selectedRecommendKey, cosplayRec.cardId);
            }
        }
        // Always set, even to 0, so SetSortButtonRare creates on/off backgrounds for the recommend
        // tab.
        cosplayCnt[sortIndexRecommend] = listCosplayRecommend.Count;

        Dictionary<int, List<int>> dictEffectCategoryByEffectId = new Dictionary<int, List<int>>();
        List<EffectView> viewList = new List<EffectView>();
        List<int> listTmp = null;
        int battleOffset = EffectView.GetBattleCategoryIdOver();
        string dictIndexKey = string.Empty;
        Dictionary<int, int> dictTarget = new Dictionary<int, int>();
        // Maps each effect id to the category ids of its views, folding battle categories onto the
        // plain range.
        foreach (EffectBase mEffect in listEffectMaster)
        {
            listTmp = new List<int>();
            viewList = mEffect.GetListEffectView();
            foreach (EffectView view in viewList)
            {
                // Ids above the battle offset are shifted down by it; for example, if the offset
                // were 100, category 103 would become 3 and 3 would stay 3.
                int catId = view.category_id <= battleOffset ? view.category_id : view.category_id - battleOffset;
                listTmp.Add(catId);
            }
            dictEffectCategoryByEffectId[(int)mEffect.effect_id] = listTmp;
        }

        // Merges the categories of all effects for one card and mode into a single set, so a card
        // with several effects matches any of their categories.
        foreach (CosplayEffect cosEffect in listCosplayEffect)
        {
            // Effect id 0 is skipped, so a card whose rows all have effect 0 gets no key and is
            // hidden by ViewCosplayList in that mode.
            if (cosEffect.effect_id == 0)
            {
                continue;
            }
            if (cosEffect.isBattleEffect())
            {
                dictIndexKey = string.Format("{0}_battle", cosEffect.card_id);
            }
            else
            {
                dictIndexKey = string.Format("{0}_alone", cosEffect.card_id);
            }

            if (dictCosplaySkillAll.ContainsKey(dictIndexKey))
            {
                dictTarget = dictCosplaySkillAll[dictIndexKey];
            }
            else
            {
                dictTarget = new Dictionary<int, int>();
            }

            foreach (int catId in dictEffectCategoryByEffectId[cosEffect.effect_id])
            {
                dictTarget[catId] = 1;
            }

            // データを記録
            dictCosplaySkillAll[dictIndexKey] = dictTarget;
        }

        GameObject amount = transform.FindChild("BG/Amount").GetComponent<UILabel>().gameObject;
        GameObject detail = transform.FindChild("BG/Amount/Detail").GetComponent<UILabel>().gameObject;
        amount.GetComponent<UILabel>().text = L10n.Get("所持コスプレ");
        // Shows the number of card entries in user data over the number of master cards.
        detail.GetComponent<UILabel>().text = string.Format("{0}/{1}", GameData.userData.GetList(Api.Key.Card).Count, listCosplayBase.Count);
        SetMutateMode();

        // Must come before the recommend check below, or the saved tab would overwrite the forced
        // recommend tab.
        SetSortDefault();

        // The first time a given recommendation set is seen, the dialog opens on the recommend tab
        // and remembers that it did; later opens use the saved tab.
        if (!GamePlayerPrefs.KeyExists(selectedRecommendKey))
        {
            selectedRare = sortIndexRecommend;
            GamePlayerPrefs.Save(selectedRecommendKey, "1");
        }

        SetButtonCommon();
        // Runs last so it can check the chosen tab against the counts and fall back if that tab is
        // empty.
        SetSortButtonRare(cosplayCnt);
    }

    /// <summary>
    /// Loads the saved tab, skill category, run mode and owned-only flag, writing defaults for any
    /// missing key. If any parse throws, all four prefs are rewritten to defaults.
    /// </summary>
    protected virtual void SetSortDefault()
    {
        try
        {
            if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.CosplaySortRare))
            {
                selectedRare = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.CosplaySortRare));
            }
            if (!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortCosplaySkill))
            {
                GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplaySkill, 0.ToString());
            }
            sortSkillCategory = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplaySkill));

            if (!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortCosplayTab))
            {
                GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplayTab, 0.ToString());
            }
            sortSkillKind = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplayTab));

            if (!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortCosplayOnlyHas))
            {
                GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplayOnlyHas, "false");
            }
            sortIsHas = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplayOnlyHas));
        }
        catch
        {
            GamePlayerPrefs.Save(GamePlayerPrefs.CosplaySortRare, "1");
            GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplaySkill, 0.ToString());
            GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplayTab, 0.ToString());
            GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplayOnlyHas, "false");
        }
    }

    protected virtual void SetButtonCommon()
    {
        GameObject close = gameObject.transform.FindChild("BG/ButtonClose").gameObject;
        UIEventListener.Get(close).onClick = Close;

        GameObject gacha = gameObject.transform.FindChild("BG/CosplayBG/ButtonGacha").gameObject;
        UIEventListener.Get(gacha).onClick = Gacha;
        gacha.SetActive(true);
    }

    /// <summary>
    /// Binds the tab buttons and shows only tabs that have cards. Rarity SP has a grid but no
    /// button here, so it is never offered as a tab by this method.
    /// </summary>
    private void SetSortButtonRare(Dictionary<int, int> cosplayCnt)
    {
        sortRareList = new Dictionary<int, GameObject>();
        sortRareList[(int)CosplayBase.Rare.N]   = transform.FindChild("BG/Sort/SortRareN").gameObject;
        sortRareList[(int)CosplayBase.Rare.R]   = transform.FindChild("BG/Sort/SortRareR").gameObject;
        sortRareList[(int)CosplayBase.Rare.SR]  = transform.FindChild("BG/Sort/SortRareSR").gameObject;
        sortRareList[(int)CosplayBase.Rare.SSR] = transform.FindChild("BG/Sort/SortRareSSR").gameObject;
        sortRareList[sortIndexRecommend]            = transform.FindChild("BG/Sort/SortRecommend").gameObject;
        foreach (KeyValuePair<int, int> cnt in cosplayCnt)
        {
            if (sortRareList.ContainsKey(cnt.Key))
            {
                // Only tabs that appear in cosplayCnt get on/off backgrounds, and SetSortRare
                // iterates only those.
                sortRareListOn[cnt.Key]  = sortRareList[cnt.Key].transform.FindChild("Background").gameObject;
                sortRareListOff[cnt.Key] = sortRareList[cnt.Key].transform.FindChild("BackgroundOff").gameObject;
            }
        }

        // 読み込んだソート状態に、該当するコスプレが存在しない場合
        if (!cosplayCnt.ContainsKey(selectedRare) || cosplayCnt[selectedRare] == 0)
        {
            selectedRare = 1;
        }

        SetSortRare();

        foreach (KeyValuePair<int, GameObject> rare in sortRareList)
        {
            if (cosplayCnt.ContainsKey(rare.Key) && cosplayCnt[rare.Key] > 0)
            {
                rare.Value.SetActive(true);
            }
            else
            {
                rare.Value.SetActive(false);
            }
        }
        UIEventListener.Get(sortRareList[(int)CosplayBase.Rare.N]).onClick   = OnClickSortRare1;
        UIEventListener.Get(sortRareList[(int)CosplayBase.Rare.R]).onClick   = OnClickSortRare2;
        UIEventListener.Get(sortRareList[(int)CosplayBase.Rare.SR]).onClick  = OnClickSortRare3;
        UIEventListener.Get(sortRareList[(int)CosplayBase.Rare.SSR]).onClick = OnClickSortRare4;
        UIEventListener.Get(sortRareList[sortIndexRecommend]).onClick            = OnClickSortRecommend;
    }
    /// <summary>
    /// Caches the sort labels; it must run before SetScrollView, whose SetSortSkillLabel call
    /// writes to them.
    /// </summary>
    private void SetSortButtonSkill()
    {
        GameObject sortSkill = transform.FindChild("BG/Sort/SortChange").gameObject;
        sortSkill.SetActive(true);
        UIEventListener.Get(sortSkill).onClick = OnClickSortChange;

        sortLabel1  = transform.FindChild("BG/Sort/Box/Label1").GetComponent<UILabel>();
        sortLabel3  = transform.FindChild("BG/Sort/Box/Label3").GetComponent<UILabel>();
        sortLabel4  = transform.FindChild("BG/Sort/Box/Label4").GetComponent<UILabel>();
    }

    private void SetScrollView()
    {
        uiScrollObject = transform.FindChild("BG/ScrollView").gameObject;
        uiScrollView = uiScrollObject.GetComponent<UIScrollView>();
        arrowPanel = transform.FindChild("BG/ArrowPanel").gameObject;
        noneCosplay = transform.FindChild("BG/NoneCosplay").gameObject;
        GameObject left = transform.FindChild("BG/ArrowPanel/ArrowLeft").gameObject;
        GameObject right = transform.FindChild("BG/ArrowPanel/ArrowRight").gameObject;
        uiSpriteArrowLeft = left.GetComponent<UISprite>();
        uiSpriteArrowRight = right.GetComponent<UISprite>();
        // Arrows start invisible; Update sets their alpha once isRefresh is cleared.
        uiSpriteArrowLeft.alpha = 0f;
        uiSpriteArrowRight.alpha = 0f;

        dictGrid[(int)CosplayBase.Rare.N] = transform.FindChild("BG/ScrollView/GridN").gameObject;
        dictGrid[(int)CosplayBase.Rare.R] = transform.FindChild("BG/ScrollView/GridR").gameObject;
        dictGrid[(int)CosplayBase.Rare.SR] = transform.FindChild("BG/ScrollView/GridSR").gameObject;
        dictGrid[(int)CosplayBase.Rare.SSR] = transform.FindChild("BG/ScrollView/GridSSR").gameObject;
        dictGrid[(int)CosplayBase.Rare.SP] = transform.FindChild("BG/ScrollView/GridSP").gameObject;
        dictGrid[sortIndexRecommend] = transform.FindChild("BG/ScrollView/GridRecommend").gameObject;

        SetSortSkillLabel();
    }

    protected virtual bool IsMutate()
    {
        return GameData.userData.isMutate();
    }
    /// <summary>
    /// The mutate toggle button is bound only when mutate is available; the preview background
    /// always starts in normal cosplay mode.
    /// </summary>
    private void SetMutateMode()
    {
        if (IsMutate())
        {
            GameObject change = gameObject.transform.FindChild("BG/CosplayBG/ButtonChange").gameObject;
            UIEventListener.Get(change).onClick    = OnClickMutate;
            change.SetActive(true);
        }
        
        bgCosplay = transform.FindChild("BG/CosplayBG/BGCosplay").gameObject;
        bgMutate = transform.FindChild("BG/CosplayBG/BGMutate").gameObject;
        bgCosplay.SetActive(true);
        bgMutate.SetActive(false);
    }

    protected override void Start()
    {
        // The preview reuses the list box prefab, placed at a fixed offset under CosplayBG.
        GameObject parentCosplayIns = gameObject.transform.FindChild("BG/CosplayBG").gameObject;
        GameObject cosplayInsObj = (GameObject)Instantiate(cosplayPrefab);
        cosplayInsObj.transform.parent = parentCosplayIns.transform;
        cosplayInsObj.transform.localPosition = cosplayPrefabPosition;
        cosplayInsObj.transform.localRotation = Quaternion.identity;
        cosplayInsObj.transform.localScale = new Vector3(1f, 1f, 1f);
        SelectedCosplayObj = cosplayInsObj;
        SetSelectedCosplay(GameData.userData.GetInt(Api.Key.EquipCardID));

        SetSortButtonSkill();
        SetScrollView();

        StartCoroutine("ViewCosplayList");
    }

    /// <summary>
    /// Looks up the master row for the card id and redraws the preview; an unknown id returns
    /// without change, so the previous card stays shown.
    /// </summary>
    private void SetSelectedCosplay(int cosplayId__)
    {
        var cardRow = GameData.masterData.GetList("cosplay_base").Find(d => StringExtensions.ToInt(d["card_id"]) == cosplayId__);
        if (cardRow == null)
        {
            return;
        }
        CosplayBase cardRecord = (CosplayBase)cardRow;
        // セットしてから生成まで手順を分ける
        ICosplayBox cb = SelectedCosplayObj.GetComponent<ICosplayBox>();
        cb.SetCosplayBase(cardRecord);
        cb.Draw();
    }

    protected override void Update()
    {
        if (isRefresh)
        {
            return;
        }
        // Horizontal clip offset of the scroll panel, used to decide which arrows to show.
        nowPos = uiScrollView.panel.clipOffset.x;

        // 矢印
        if (nowPos <= 3f)
        {
            uiSpriteArrowLeft.alpha = 0f;
        }
        else
        {
            uiSpriteArrowLeft.alpha = 1f;
        }
        // Limit is 205 × (count / 2 − 3) using integer division: 14 boxes give 205 × 4 = 820, 13
        // give 205 × 3 = 615, and 6 or fewer give 0 or less, so the right arrow stays hidden.
        if (nowPos >= 205 * (enableCosplayCount / 2 - 3))
        {
            uiSpriteArrowRight.alpha = 0f;
        }
        else
        {
            uiSpriteArrowRight.alpha = 1f;
        }
    }

    /// <summary>
    /// Re-applies the tab highlight, rereads the skill sort prefs into the labels and rebuilds the
    /// list.
    /// </summary>
    private void Refresh()
    {
        SetSortRare();
        SetSortSkillLabel();
        StartCoroutine("ViewCosplayList");
    }

    /// <summary>
    /// Shows the "on" background for the selected tab and the "off" one for every other tab that
    /// has backgrounds.
    /// </summary>
    private void SetSortRare()
    {
        foreach (KeyValuePair<int, GameObject> rare in sortRareListOff)
        {
            if (rare.Key == selectedRare)
            {
                sortRareListOn[rare.Key].SetActive(true);
                rare.Value.SetActive(false);
            }
            else
            {
                sortRareListOn[rare.Key].SetActive(false);
                rare.Value.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Calls base.Close directly, so the close voice in this class's Close is not played after the
    /// gacha voice.
    /// </summary>
    public void Gacha(GameObject go)
    {
        if (isRefresh)
        {
            return;
        }
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.GachaCall);
        GameObject panelMenu = GameObject.Find("PanelMenu");
        DialogController.Open(panelMenu, "Gacha/Gacha", false);
        base.Close(go);
    }

    public override void Close(GameObject go)
    {
        if (isRefresh)
        {
            return;
        }
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
        base.Close(go);
    }
    /// <summary>
    /// Hides the scroll view while the detail dialog is open; OnClickCloseCosplayDetail shows it
    /// again.
    /// </summary>
    public void OnClickSelectCosplay(GameObject go)
    {
        if (isRefresh)
        {
            return;
        }
        ViewScroll(false);
        OpenCosplayDetail(go.GetComponent<ICosplayBox>().GetCosplayId());
    }

    protected virtual void OpenCosplayDetail(int cosplayId)
    {
        GameObject dParent = DialogController.Open(gameObject, "CosplayDetail", false);
        CosplayDetail dPrefab = dParent.transform.FindChild(childName).GetComponent<CosplayDetail>();
        // クロージャを用いて高階関数で値を渡すと、チラつくので、deligeate方式。
        dPrefab.clickCloseCosplayDetail = OnClickCloseCosplayDetail;
        dPrefab.SetCosplayID(cosplayId, CosplayBoxEffect.Tab.Alone, false);
    }
    /// <summary>
    /// Rereads the equipped or mutate card id from user data for the preview, then refreshes the
    /// box backgrounds in the current grid.
    /// </summary>
    public void OnClickCloseCosplayDetail()
    {
        ViewScroll(true);
        ChengeSelectCosplay();
    }

    public void OnClickViewScroll()
    {
        ViewScroll(true);
    }

    public void OnClickSortChange(GameObject go)
    {
        if (isRefresh)
        {
            return;
        }
        ViewScroll(false);
        OpenSortChange();
    }

    /// <summary>
    /// Adds the SortChange component at runtime before drawing it. Closing only shows the scroll
    /// again, while the refresh delegate rebuilds the list from the newly saved prefs.
    /// </summary>
    protected virtual void OpenSortChange()
    {
        GameObject dParent = DialogController.Open(gameObject, "SortChange", false);
        dParent.transform.FindChild(childName).gameObject.AddComponent<SortChange>();
        SortChange dPrefab = dParent.transform.FindChild(childName).GetComponent<SortChange>();
        dPrefab.delegateClickClose   = OnClickViewScroll;
        dPrefab.delegateClickRefresh = OnClickSortClose;
        dPrefab.Draw(SortChange.SortType.Cosplay);
    }

    public void OnClickSortClose()
    {
        Refresh();
    }

    protected virtual void SetSortSkillParameter()
    {
        sortSkillCategory = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplaySkill));
        sortSkillKind     = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplayTab));
        sortIsHas         = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplayOnlyHas));
    }

    private void SetSortSkillLabel()
    {
        SetSortSkillParameter();

        // Kind 1 means the battle mode, matching the "battle" key suffix used in ViewCosplayList;
        // any other value means alone.
        sortLabel1.text  = (sortSkillKind != 1) ? L10n.Get("ひとりでラン") : L10n.Get("みんなでラン");
        sortLabel3.text = EffectView.GetCategoryName((EffectView.Category)sortSkillCategory);
        sortLabel4.text = (!sortIsHas) ? L10n.Get("全コスプレ表示") : L10n.Get("所持コスプレのみ表示");
    }
    public void OnClickSortRare1(GameObject go)
    {
        SortRare((int)CosplayBase.Rare.N);
    }
    public void OnClickSortRare2(GameObject go)
    {
        SortRare((int)CosplayBase.Rare.R);
    }
    public void OnClickSortRare3(GameObject go)
    {
        SortRare((int)CosplayBase.Rare.SR);
    }
    public void OnClickSortRare4(GameObject go)
    {
        SortRare((int)CosplayBase.Rare.SSR);
    }
    public void OnClickSortRare9(GameObject go)
    {
        SortRare((int)CosplayBase.Rare.SP);
    }
    public void OnClickSortRecommend(GameObject go)
    {
        SortRare(sortIndexRecommend);
    }
    /// <summary>
    /// Ignored while a rebuild is running or when the tab is already selected. It plays the voice
    /// for that rarity (none for the recommend tab), saves the tab and rebuilds.
    /// </summary>
    private void SortRare(int rare)
    {
        if (isRefresh || selectedRare == rare) {
            return;
        }
        selectedRare = rare;
        switch (rare)
        {
            case (int)CosplayBase.Rare.SP:
                AudioUtil.PlaySingleVoice(AudioUtil.Words.Special);
                break;
            case (int)CosplayBase.Rare.SSR:
                AudioUtil.PlaySingleVoice(AudioUtil.Words.SSRare);
                break;
            case (int)CosplayBase.Rare.SR:
                AudioUtil.PlaySingleVoice(AudioUtil.Words.SRare);
                break;
            case (int)CosplayBase.Rare.R:
                AudioUtil.PlaySingleVoice(AudioUtil.Words.Rare);
                break;
            case (int)CosplayBase.Rare.N:
                AudioUtil.PlaySingleVoice(AudioUtil.Words.Normal);
                break;
        }

        SaveSortRare();
        Refresh();
    }
    protected virtual void SaveSortRare()
    {
        GamePlayerPrefs.Save(GamePlayerPrefs.CosplaySortRare, selectedRare.ToString());
    }

    public void OnClickMutate(GameObject go)
    {
        if (!IsMutate())
        {
            return;
        }
        if (isRefresh)
        {
            return;
        }
        // Flips between 0 and 1.
        changeCosplay = this.changeCosplay == 1 ? 0 : 1;
        ChengeSelectCosplay();
    }

    // 上で装備した方のコスプレを、変えた方のcosplayを更新する
    private void ChengeSelectCosplay()
    {
        // Also checks IsMutate, so a stored 1 shows the equipped card once mutate is no longer
        // available.
        if (changeCosplay == 1 && IsMutate())
        {
            bgCosplay.SetActive(false);
            bgMutate.SetActive(true);
            SetSelectedCosplay(GameData.userData.GetInt(Api.Key.MutateCardID));
        }
        else
        {
            bgMutate.SetActive(false);
            bgCosplay.SetActive(true);
            SetSelectedCosplay(GameData.userData.GetInt(Api.Key.EquipCardID));
        }

        // Only the visible tab's boxes get their backgrounds redrawn; other tabs pick this up when
        // ViewCosplayList calls SetBackground on them again.
        GameObject parentObj = dictGrid[selectedRare];
        foreach (Transform child in parentObj.transform)
        {
            ICosplayBox cosplayBox = child.GetComponent<ICosplayBox>();
            if (cosplayBox != null)
            {
                cosplayBox.SetBackground();
            }
        }
    }
    /// <summary>
    /// Yields across several frames; isRefresh stays true until the end, so clicks, tab changes and
    /// Update are ignored during a rebuild.
    /// </summary>
    private IEnumerator ViewCosplayList()
    {
        isRefresh = true;
        noneCosplay.SetActive(false);
        enableCosplayCount = 0;
        ViewScroll(false);
        ViewScrollAlpha(false);

        // Waits one frame after hiding the scroll view before changing the grids.
        yield return null;

        foreach (KeyValuePair<int, GameObject> gridObj in dictGrid)
        {
            gridObj.Value.SetActive(false);
        }

        GameObject parentObj = dictGrid[selectedRare];

        // Boxes for a tab are created only on its first visit and then kept, so later visits only
        // toggle which boxes are active.
        if (!dictCosplayBoxAll.ContainsKey(selectedRare))
        {
            Vector3 insPos = new Vector3(0, 0, 0);
            Vector3 sca = new Vector3(1, 1, 1);
            Quaternion qi = Quaternion.identity;

            List<CosplayBase> listTmp;
            GameObject prefabTmp;
            if (selectedRare == sortIndexRecommend)
            {
                listTmp      = listCosplayRecommend;
                prefabTmp    = cosplayPrefabRecommend;
            }
            else
            {
                listTmp   = listCosplayBase.FindAll(d => d.rare == selectedRare);
                prefabTmp = cosplayPrefab;
            }
            foreach (CosplayBase record in listTmp)
            {
                GameObject viewCosplay = (GameObject)Instantiate(prefabTmp);
                viewCosplay.transform.parent = parentObj.transform;
                viewCosplay.transform.localPosition = insPos;
                viewCosplay.transform.localRotation = qi;
                viewCosplay.transform.localScale = sca;
                viewCosplay.name = string.Format("Cosplay{0}", record.card_id);

                ICosplayBox cb = viewCosplay.GetComponent<ICosplayBox>();
                cb.SetCosplayBase(record);
                cb.Draw();
                UIEventListener.Get(viewCosplay).onClick = OnClickSelectCosplay;
            }
            dictCosplayBoxAll[selectedRare] = true;
            yield return null;
        }

        string dictIndexKey = string.Empty;
        // Every box is first deactivated and then shown only if it passes all filters, in order:
        // ownership, having any effect in the chosen mode, then the category.
        foreach (Transform child in parentObj.transform)
        {
            GameObject obj = child.gameObject;
            obj.SetActive(false);

            ICosplayBox cosplayBox = obj.GetComponent<ICosplayBox>();
            // 所持コスプレのみ表示
            if (sortIsHas && !cosplayBox.IsHasSortView())
            {
                continue;
            }

            // Builds the same "{card_id}_battle" or "{card_id}_alone" key used in Awake.
            dictIndexKey = string.Format("{0}_", cosplayBox.GetCosplayId());
            if (sortSkillKind == 1)
            {
                dictIndexKey = string.Format("{0}battle", dictIndexKey);
            }
            else
            {
                dictIndexKey = string.Format("{0}alone", dictIndexKey);
            }
            if (!dictCosplaySkillAll.ContainsKey(dictIndexKey))
            {
                continue;
            }
            // カテゴリ指定
            if (sortSkillCategory > 0 && !dictCosplaySkillAll[dictIndexKey].ContainsKey(sortSkillCategory))
            {
                continue;
            }
            cosplayBox.SetBackground();
            obj.SetActive(true);
            enableCosplayCount++;
            // Waits a frame after every second shown box to spread the work across frames.
            if (enableCosplayCount % 2 == 0)
            {
                yield return null;
            }
        }

        yield return null;
        if (enableCosplayCount == 0)
        {
            noneCosplay.SetActive(true);
        }
        else
        {
            ViewScroll(true);
            // ポジション合わせ
            parentObj.GetComponent<UIGrid>().repositionNow = true;

            parentObj.SetActive(true);

            yield return null;
            ViewScrollResetPosition();

            yield return null;
            ViewScrollAlpha(true);
        }
        isRefresh = false;
        yield return null;
    }
    /// <summary>
    /// More than 6 shown boxes are needed before the arrow panel is enabled.
    /// </summary>
    private bool IsArrowPanal()
    {
        return enableCosplayCount > 6;
    }
    private void ViewScroll(bool isView__)
    {
        uiScrollObject.SetActive(isView__);
        // Hiding always disables the arrow panel; showing enables it only when IsArrowPanal is
        // true.
        arrowPanel.SetActive(isView__ == false ? isView__ : isView__ && IsArrowPanal());
    }
    private void ViewScrollResetPosition()
    {
        uiScrollView.ResetPosition();
    }
    /// <summary>
    /// Fades the scroll and arrow panels by alpha without deactivating them. Showing does not
    /// restore arrow alpha, which Update sets once isRefresh is false.
    /// </summary>
    private void ViewScrollAlpha(bool isView__)
    {
        if (isView__ == false)
        {
            uiSpriteArrowLeft.alpha = 0f;
            uiSpriteArrowRight.alpha = 0f;
        }

        uiScrollObject.GetComponent<UIPanel>().alpha = isView__ == false ? 0f : 1f;
        arrowPanel.GetComponent<UIPanel>().alpha = isView__ == false ? 0f : 1f;
    }
}
