/// <summary>
/// Works the same as the base sort dialog but keeps its choices under a separate set of SortBattle
/// GamePlayerPrefs keys, so choices made here do not overwrite the base dialog's stored ones. Only
/// the two storage hooks change. The base class calls them virtually, loading from Draw before the
/// category scan and saving from OnClickOk before the refresh callback.
/// </summary>
public class SortChangeBattle : SortChange
{
    /// <summary>
    /// Mirrors the base reader with the SortBattle keys: a missing key leaves the current value,
    /// and a malformed value makes the parse throw.
    /// </summary>
    protected override void SetDefaultSort()
    {
        switch (sortType)
        {
            case SortType.Supporter:
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleSupporterSkill))
                {
                    enableCategory = (EffectView.Category)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterSkill));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleSupporterTab))
                {
                    enableTab = (TabKind)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterTab));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleSupporterOnlyHas))
                {
                    uiToggle.value = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterOnlyHas));
                }
                break;
            default:
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleCosplaySkill))
                {
                    enableCategory = (EffectView.Category)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplaySkill));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleCosplayTab))
                {
                    enableTab = (TabKind)int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplayTab));
                }
                if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleCosplayOnlyHas))
                {
                    uiToggle.value = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplayOnlyHas));
                }
                break;
        }
    }

    /// <summary>
    /// Writes the same string formats the reader above parses, choosing the key set by sortType.
    /// </summary>
    protected override void SaveDefaultSort()
    {
        switch (sortType)
        {
            case SortType.Supporter:
                GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleSupporterSkill, ((int)enableCategory).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleSupporterTab, ((int)enableTab).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleSupporterOnlyHas, uiToggle.value ? "true" : "false");
                break;
            default:
                GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplaySkill, ((int)enableCategory).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplayTab, ((int)enableTab).ToString());
                GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplayOnlyHas, uiToggle.value ? "true" : "false");
                break;
        }
    }
}
