/// <summary>
/// Holds a fixed list of 27 resource paths for localized sprite atlases, all under Atlas/L10n and
/// given without file extensions. The list is a single static array, so it needs no instance.
/// </summary>
public class UIAtlasPathList
{
    /// <summary>
    /// The top-level atlases come first, followed by the atlases grouped by subfolder.
    /// </summary>
    public static string[] pathList = new string[] {
        "Atlas/L10n/Loading_jp",
        "Atlas/L10n/MainMenuJp",
        "Atlas/L10n/MainMenuJp2",
        "Atlas/L10n/ModalMenuJp",
        "Atlas/L10n/ModalMenuJp2",
        "Atlas/L10n/ModalMenuJp3",
        "Atlas/L10n/UserRegistJp",
        "Atlas/L10n/jp1",
        "Atlas/L10n/jp2",
        "Atlas/L10n/jp3",
        "Atlas/L10n/jp4",
        "Atlas/L10n/Bargain/BargainDoor",
        "Atlas/L10n/Battle/Animations",
        "Atlas/L10n/Battle/Battle_jp",
        "Atlas/L10n/Battle/Garapon_jp",
        "Atlas/L10n/Battle/Session_jp",
        "Atlas/L10n/EventMission/Event_Mission_Tutorial",
        "Atlas/L10n/EventUfo/Ufo_help_jp",
        "Atlas/L10n/EventUfo/Ufo_jp",
        "Atlas/L10n/Gacha/GachaAnimation_jp",
        "Atlas/L10n/Mission/MissionJp",
        "Atlas/L10n/Ranking/RankingClass",
        "Atlas/L10n/Result/Result_jp",
        "Atlas/L10n/Session/BattleTutorial",
        "Atlas/L10n/Skill/Icon_Skill",
        "Atlas/L10n/Skill/skill_jp",
        "Atlas/L10n/Yell/Yell_help_jp"
    };
}
