/*
 * Runs a sort-and-filter dialog for a cosplay or supporter list, where the player picks one skill
 * category, a tab (Alone or Battle) and an owned-only toggle, and the choices are stored in
 * GamePlayerPrefs when OK is pressed. Awake caches the tab and category buttons and wires their
 * clicks. Draw must then be called with the SortType: it loads saved choices, scans master data to
 * learn which categories occur on each tab, and paints the buttons. The two category sets,
 * enableTab and enableCategory are shared state. A tab change re-runs both the enable pass and the
 * sprite pass against them, while a category change re-runs only the sprite pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortChange : DialogBase
{
    /// <summary>
    /// Optional callbacks: delegateClickClose fires only from Close, and delegateClickRefresh fires
    /// only after OK has saved the choices.
    /// </summary>
    public DelegateClickClose delegateClickClose;
    public DelegateClickRefresh delegateClickRefresh;

    public enum SortType
    {
        Cosplay,
        Supporter
    }

    /// <summary>
    /// Set by Draw; it selects the master table, the label text and the pref keys, and any value
    /// other than Supporter takes the Cosplay path.
    /// </summary>
    protected SortType sortType;

    public enum TabKind
    {
        Alone,
        Battle
    }

    /// <summary>
    /// Current selections; enableTab starts as Alone unless a saved tab is found.
    /// </summary>
    protected TabKind enableTab;
    protected EffectView.Category enableCategory;
    protected Dictionary<EffectView.Category, UIButton> dictBtnSortSkill;
    protected Dictionary<TabKind, UIButton> dictBtnSortTab;
    protected UIToggle uiToggle;
    /// <summary>
    /// Number of categories other than All; once a side's set reaches this size, the scan stops
    /// adding to that side.
    /// </summary>
    private int categoryCountAll;

    /// <summary>
    /// Categories that occur in at least one Alone effect, and on the next line in at least one
    /// battle effect. Only the keys matter, since every stored value is true, and a missing key
    /// means that category's button is disabled and gray on that tab.
    /// </summary>
    private Dictionary<EffectView.Category, bool> categoryAlone = new Dictionary<EffectView.Category, bool>();
    private Dictionary<EffectView.Category, bool> categoryBattle = new Dictionary<EffectView.Category, bool>();

    protected override void Awake()
    {
        dictBtnSortTab = new Dictionary<TabKind, UIButton>();
        // Each child path must exist under this object, or the lookup chain throws.
        dictBtnSortTab[TabKind.Alone] = transform.FindChild("BG/Box/Alone").GetComponent<UIButton>();
        dictBtnSortTab[TabKind.Battle] = transform.FindChild("BG/Box/Battle").GetComponent<UIButton>();
        UIEventListener.Get(dictBtnSortTab[TabKind.Alone].transform.gameObject).onClick = OnClickSortTabAlone;
        UIEventListener.Get(dictBtnSortTab[TabKind.Battle].transform.gameObject).onClick = OnClickSortTabBattle;

        // Matches the six non-All categories registered below.
        categoryCountAll = 6;
        dictBtnSortSkill = new Dictionary<EffectView.Category, UIButton>();
        dictBtnSortSkill[EffectView.Category.All] = transform.FindChild("BG/Btnsortskill/All").GetComponent<UIButton>();
        dictBtnSortSkill[EffectView.Category.Score] = transform.FindChild("BG/Btnsortskill/Score").GetComponent<UIButton>();
        dictBtnSortSkill[EffectView.Category.Time] = transform.FindChild("BG/Btnsortskill/Time").GetComponent<UIButton>();
        dictBtnSortSkill[EffectView.Category.Guard] = transform.FindChild("BG/Btnsortskill/Defense").GetComponent<UIButton>();
        dictBtnSortSkill[EffectView.Category.Item] = transform.FindChild("BG/Btnsortskill/Item").GetComponent<UIButton>();
        dictBtnSortSkill[EffectView.Category.Probability] = transform.FindChild("BG/Btnsortskill/Probability").GetComponent<UIButton>();
        dictBtnSortSkill[EffectView.Category.Special] = transform.FindChild("BG/Btnsortskill/Special").GetComponent<UIButton>();

        UIEventListener.Get(dictBtnSortSkill[EffectView.Category.All].transform.gameObject).onClick = OnClickSortSkillAll;
        UIEventListener.Get(dictBtnSortSkill[EffectView.Category.Score].transform.gameObject).onClick = OnClickSortSkillScore;
        UIEventListener.Get(dictBtnSortSkill[EffectView.Category.Time].transform.gameObject).onClick = OnClickSortSkillTime;
        UIEventListener.Get(dictBtnSortSkill[EffectView.Category.Guard].transform.gameObject).onClick = OnClickSortSkillGuard;
        UIEventListener.Get(dictBtnSortSkill[EffectView.Category.Item].transform.gameObject).onClick = OnClickSortSkillItem;
        UIEventListener.Get(dictBtnSortSkill[EffectView.Category.Probability].transform.gameObject).onClick = OnClickSortSkillProbability;
        UIEventListener.Get(dictBtnSortSkill[EffectView.Category.Special].transform.gameObject).onClick = OnClickSortSkillSpecial;

        // The toggle's click only plays a sound; its value is read later when saving.
        GameObject toggle = transform.FindChild("BG/Box2/Toggle").gameObject;
        UIEventListener.Get(toggle).onClick = toggleSelectSE;
        uiToggle = toggle.GetComponent<UIToggle>();
    }

    public void toggleSelectSE(GameObject go)
    {
        AudioPlayer.PlaySingleSE("Select");
    }

    /// <summary>
    /// Fills categoryAlone and categoryBattle in two passes: first it maps every effect_base row to
    /// the categories of its views, then it walks the supporter_effect or cosplay_effect rows and
    /// marks the categories of each distinct nonzero effect id on the matching side. Every such id
    /// must be an effect_base key, or the able lookup throws.
    /// </summary>
    private void SetEnableCategoryInfo()
    {
        var effectBase = GameData.masterData.GetList("effect_base");

        Dictionary<int, List<EffectView.Category>> able = new Dictionary<int, List<EffectView.Category>>();
        List<EffectView> viewList = new List<EffectView>();
        List<EffectView.Category> category = new List<EffectView.Category>();

        var battleCategoryIdOver = EffectView.GetBattleCategoryIdOver();

        foreach (EffectBase data in effectBase)
        {
            category = new List<EffectView.Category>();
            viewList = data.GetListEffectView();
            foreach (EffectView view in viewList)
            {
                // Ids above the battle offset are shifted down by it so that they fold onto the
                // same categories; with an offset of 100, for example, an id of 130 becomes 30 and
                // an id of 30 stays 30.
                var viewCategoryId = view.category_id <= battleCategoryIdOver ? view.category_id : view.category_id - battleCategoryIdOver;

                category.Add((EffectView.Category)viewCategoryId);
            }
            // A later row with the same effect_id replaces the earlier list.
            able[(int)data.effect_id] = category;
        }

        var dataList = new List<Dictionary<string, string>>();
        var afterIds = new Dictionary<int, int>();
        var battleAfterIds = new Dictionary<int, int>();
        var effectIds = new List<int>();

        switch (sortType)
        {
            case SortType.Supporter:
                dataList = GameData.masterData.GetList("supporter_effect");
                foreach (SupporterEffect data in dataList)
                {
                    // Supporter rows carry separate battle and alone id lists, and each side is
                    // skipped once its set is full.
                    if (categoryBattle.Count != categoryCountAll)
                    {
                        effectIds = data.BattleEffectIdList();
                        foreach (int effectId in effectIds)
                        {
                            // Id 0 is skipped, and the afterIds maps make sure each id's
                            // categories are added only once per side.
                            if (effectId == 0)
                            {
                                continue;
                            }
                            if (battleAfterIds.ContainsKey(effectId))
                            {
                                continue;
                            }
                            foreach (EffectView.Category category_ in able[effectId])
                            {
                                categoryBattle[category_] = true;
                            }
                            battleAfterIds[effectId] = 1;
                        }
                    }
                    if (categoryAlone.Count != categoryCountAll)
                    {
                        effectIds = data.EffectIdList();
                        foreach (int effectId in effectIds)
                        {
                            if (effectId == 0)
                            {
                                continue;
                            }
                            if (afterIds.ContainsKey(effectId))
                            {
                                continue;
                            }
                            foreach (EffectView.Category category_ in able[effectId])
                            {
                                categoryAlone[category_] = true;
                            }
                            afterIds[effectId] = 1;
                        }
                    }
                }
                break;
            default:
                dataList = GameData.masterData.GetList("cosplay_effect");

                foreach (CosplayEffect data in dataList)
                {
                    if (data.effect_id == 0)
                    {
                        continue;
                    }
                    // Each cosplay row has one effect, sent to the battle set or the alone set by
                    // isBattleEffect.
                    if (data.isBattleEffect())
                    {
                        if (categoryBattle.Count == categoryCountAll)
                        {
                            continue;
                        }
                        if (battleAfterIds.ContainsKey(data.effect_id))
                        {
                            continue;
                        }
                        foreach (EffectView.Category category_ in able[data.effect_id])
                        {
                            categoryBattle[category_] = true;
                        }
                        battleAfterIds[data.effect_id] = 1;
                    }
                    else
                    {
                        if (categoryAlone.Count == categoryCountAll)
                        {
                            continue;
                        }
                        if (afterIds.ContainsKey(data.effect_id))
                        {
                            continue;
                        }
                        foreach (EffectView.Category category_ in able[data.effect_id])
                        {
                            categoryAlone[category_] = true;
                        }
                        afterIds[data.effect_id] = 1;
                    }
                }
                break;
        }
        // All is forced on for both tabs, so it is never grayed and can serve as the fallback
        // selection.
        categoryAlone[EffectView.Category.All] = true;
        categoryBattle[EffectView.Category.All] = true;
    }

    /// <summary>
    /// Enables each non-All button only when its category is in the set for enableTab. If the
    /// current selection is unavailable, it falls back to All through setSortSkill, which repaints
    /// the buttons. The All button is never touched here, so it stays clickable.
    /// </summary>
    private void SetEnableCategory()
    {
        foreach (var data in dictBtnSortSkill)
        {
            var category = data.Key;
            if (category == EffectView.Category.All)
            {
                continue;
            }

            bool is_enable = false;
            if (enableTab == TabKind.Battle)
            {
                if (categoryBattle.ContainsKey(category))
                {
                    is_enable = true;
                }
                else if (enableCategory == category)
                {
                    setSortSkill(EffectView.Category.All);
                }
            }
            else if (categoryAlone.ContainsKey(category))
            {
                is_enable = true;
            }
            else if (enableCategory == category)
            {
                setSortSkill(EffectView.Category.All);
            }
            // Turning off the BoxCollider as well as the UIButton keeps clicks from reaching a
            // disabled button.
            data.Value.transform.GetComponent<BoxCollider>().enabled = is_enable;
            data.Value.enabled = is_enable;
        }
    }

    /// <summary>
    /// Order matters: saved choices are loaded before the sets are built and the buttons painted.
    /// The tab pass calls SetEnableCategory again, so a saved category that is unavailable on the
    /// saved tab falls back to All. The close and OK handlers are attached here, not in Awake.
    /// </summary>
    public void Draw(SortType sortType_)
    {
        sortType = sortType_;

        SetDefaultSort();

        SetEnableCategoryInfo();

        SetEnableCategory();

        SetLabel();

        ChangeBtnSotrtTab();
        ChangeBtnSotrtSkill();

        UIEventListener.Get(transform.FindChild("BG/ButtonClose").gameObject).onClick += Close;
        UIEventListener.Get(transform.FindChild("BG/ButtonOk").gameObject).onClick += OnClickOk;
    }

    /// <summary>
    /// The key for label1 depends on sortType, while label2 is the same for both types.
    /// </summary>
    private void SetLabel()
    {
        UILabel label1 = transform.FindChild("BG/Box2/Label1").GetComponent<UILabel>();
        UILabel label2 = transform.FindChild("BG/Box2/Label2").GetComponent<UILabel>();
        switch (sortType)
        {
            case SortType.Supporter:
                label1.text = L10n.Get("所持おとものみ表示する");
                break;
            default:
                label1.text = L10n.Get("所持コスプレのみ表示する");
                break;
        }

        label2.text = L10n.Get("※NEWコスプレ • おともは常に表示されます。");
    }

    /// <summary>
    /// Restores the choices from GamePlayerPrefs, and a missing key leaves the current value.
    /// Values are parsed from the int and "true"/"false" strings that SaveDefaultSort writes, so a
    /// malformed stored value makes the parse throw. It needs uiToggle, which Awake sets.
    /// </summary>
    protected virtual void SetDefaultSort()
    {
        switch (sortType)
        {
            case SortType.Supporter:
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortSupporterSkill))
                {
                    enableCategory = (EffectView.Category)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterSkill));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortSupporterTab))
                {
                    enableTab = (TabKind)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterTab));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortSupporterOnlyHas))
                {
                    uiToggle.value = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterOnlyHas));
                }
                break;
            default:
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortCosplaySkill))
                {
                    enableCategory = (EffectView.Category)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplaySkill));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortCosplayTab))
                {
                    enableTab = (TabKind)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplayTab));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortCosplayOnlyHas))
                {
                    uiToggle.value = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortCosplayOnlyHas));
                }
                break;
        }
    }

    /// <summary>
    /// Picks one sprite per category button: sort_skill_N for the selected one, sort_skill_N_gray
    /// for one missing from the current tab's set, and sort_skill_N_off otherwise. N is the
    /// category's int value divided by 10, so a value of 30 gives sort_skill_3. All four state
    /// sprites get the same name, so hovering and pressing do not change the look.
    /// </summary>
    private void ChangeBtnSotrtSkill()
    {
        foreach (var data in dictBtnSortSkill)
        {
            var category = data.Key;
            var number = (int)category / 10;
            var lowSpriteName = $"sort_skill_{number}_off";
            if (data.Key == enableCategory)
            {
                lowSpriteName = $"sort_skill_{number}";
            }
            else
            {
                if (enableTab == TabKind.Battle)
                {
                    if (!categoryBattle.ContainsKey(category))
                    {
                        lowSpriteName = $"sort_skill_{number}_gray";
                    }
                }
                else if (!categoryAlone.ContainsKey(category))
                {
                    lowSpriteName = $"sort_skill_{number}_gray";
                }
            }

            data.Value.transform.FindChild("Background").GetComponent<UISprite>().spriteName = lowSpriteName;
            data.Value.hoverSprite = lowSpriteName;
            data.Value.pressedSprite = lowSpriteName;
            data.Value.disabledSprite = lowSpriteName;
            data.Value.normalSprite = lowSpriteName;
        }
    }

    /// <summary>
    /// Returns early when nothing changes; otherwise it only repaints, because which buttons are
    /// enabled depends on the tab, not on the selection.
    /// </summary>
    private void setSortSkill(EffectView.Category setCategory)
    {
        if (enableCategory == setCategory)
        {
            return;
        }
        enableCategory = setCategory;
        ChangeBtnSotrtSkill();
    }

    /// <summary>
    /// Click handlers wired in Awake; each one selects a single category.
    /// </summary>
    public void OnClickSortSkillAll(GameObject go)
    {
        setSortSkill(EffectView.Category.All);
    }
    public void OnClickSortSkillScore(GameObject go)
    {
        setSortSkill(EffectView.Category.Score);
    }
    public void OnClickSortSkillTime(GameObject go)
    {
        setSortSkill(EffectView.Category.Time);
    }
    public void OnClickSortSkillGuard(GameObject go)
    {
        setSortSkill(EffectView.Category.Guard);
    }
    public void OnClickSortSkillItem(GameObject go)
    {
        setSortSkill(EffectView.Category.Item);
    }
    public void OnClickSortSkillProbability(GameObject go)
    {
        setSortSkill(EffectView.Category.Probability);
    }
    public void OnClickSortSkillSpecial(GameObject go)
    {
        setSortSkill(EffectView.Category.Special);
    }

    /// <summary>
    /// Runs SetEnableCategory first, so a selection that is unavailable on the new tab drops to All
    /// before anything is painted. It then paints the two tab buttons, with the active one using
    /// the on sprite, and finally repaints the category buttons against the new tab's gray set.
    /// </summary>
    private void ChangeBtnSotrtTab()
    {
        SetEnableCategory();

        string spriteName;
        string lowSpriteName;
        foreach (var data in dictBtnSortTab)
        {
            var tab = data.Key;
            switch (tab)
            {
                case TabKind.Battle:
                    spriteName = "tab_sortbattle_jp";
                    lowSpriteName = "tab_sortbattle_off_jp";
                    break;
                default:
                    spriteName = "tab_sortalone1_jp";
                    lowSpriteName = "tab_sortalone_off_jp";
                    break;
            }

            spriteName = data.Key == enableTab ? spriteName : lowSpriteName;
            data.Value.transform.FindChild("Background").GetComponent<UISprite>().spriteName = spriteName;
            data.Value.hoverSprite = spriteName;
            data.Value.pressedSprite = spriteName;
            data.Value.disabledSprite = spriteName;
            data.Value.normalSprite = spriteName;
        }
        ChangeBtnSotrtSkill();
    }

    /// <summary>
    /// Does nothing when the tab is unchanged; otherwise it records the tab and runs the full tab
    /// pass.
    /// </summary>
    private void setSortTab(TabKind tabKind)
    {
        if (enableTab == tabKind)
        {
            return;
        }
        enableTab = tabKind;
        ChangeBtnSotrtTab();
    }

    public void OnClickSortTabAlone(GameObject go)
    {
        setSortTab(TabKind.Alone);
    }
    public void OnClickSortTabBattle(GameObject go)
    {
        setSortTab(TabKind.Battle);
    }

    /// <summary>
    /// Writes the three choices in the formats SetDefaultSort parses: enum ints as decimal strings
    /// and the toggle as "true" or "false".
    /// </summary>
    protected virtual void SaveDefaultSort()
    {
        switch (sortType)
        {
            case SortType.Supporter:
                GamePlayerPrefs.Save(GamePlayerPrefs.SortSupporterSkill, ((int)enableCategory).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortSupporterTab, ((int)enableTab).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortSupporterOnlyHas, uiToggle.value ? "true" : "false");
                break;
            default:
                GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplaySkill, ((int)enableCategory).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplayTab, ((int)enableTab).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortCosplayOnlyHas, uiToggle.value ? "true" : "false");
                break;
        }
    }

    /// <summary>
    /// Saves the choices before the refresh callback runs. It then calls base.Close directly,
    /// skipping this class's Close, so neither delegateClickClose nor the close voice fires on OK.
    /// </summary>
    public void OnClickOk(GameObject go)
    {
        SaveDefaultSort();
        if (delegateClickRefresh != null)
        {
            delegateClickRefresh();
        }
        base.Close(go);
    }

    /// <summary>
    /// Reached from the close button: it notifies delegateClickClose, plays a close voice, then
    /// closes the dialog through the base class.
    /// </summary>
    public override void Close(GameObject go)
    {
        if (delegateClickClose != null)
        {
            delegateClickClose();
        }
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
        base.Close(go);
    }
}
