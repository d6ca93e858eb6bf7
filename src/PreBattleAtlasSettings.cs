/*
 * Maps each version type to a loader whose entries pair Atlas/ paths with names, using the same
 * switch-and-CreateLoader pattern. The cosplay and supporter cases include both full atlases and
 * icons built from abv.no. The L10n cases cover language, menu, modal, battle, mission and skill
 * paths, and the three adult types get loaders with empty maps. Unlisted types return null.
 */
using System.Collections.Generic;

public class PreBattleAtlasSettings : AtlasLoaderBase
{
	protected override Loader LoaderFactory( AssetBundleVersion abv )
	{
		switch ( abv.type_id )
		{
		case AssetBundleVersion.TYPE.L10nLang:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/jp1", L10n.Get( "jp1" ) },
			} );
		case AssetBundleVersion.TYPE.L10nMenu:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/MainMenuJp", L10n.Get( "MainMenuJp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nModal:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/ModalMenuJp3", L10n.Get( "ModalMenuJp3" ) },
			} );
		case AssetBundleVersion.TYPE.L10nBattleImage:
			// Values come from L10n.Get, called with the last segment of each key's path every
			// time this case is selected.
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Battle/Battle_jp", L10n.Get( "Battle_jp" ) },
				{ "Atlas/L10n/Battle/Session_jp", L10n.Get( "Session_jp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nMissionImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Mission/MissionJp", L10n.Get( "MissionJp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nSkillImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Skill/Icon_Skill", L10n.Get( "Icon_Skill" ) },
				{ "Atlas/L10n/Skill/skill_jp", L10n.Get( "skill_jp" ) },
			} );
		case AssetBundleVersion.TYPE.CosplayImage:
			// For abv.no 8, the keys are Cosplay_8, Cosplay_8_Gr and Cosplay_8_Ico, and the first
			// two share the value "cosplay_8".
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Cosplay/Cosplay_{0}", abv.no ), string.Format( "cosplay_{0}", abv.no ) },
				{ string.Format( "Atlas/Cosplay/Cosplay_{0}_Gr", abv.no ), string.Format( "cosplay_{0}", abv.no ) },
				{ string.Format( "Atlas/Cosplay/Cosplay_{0}_Ico", abv.no ), string.Format( "cosplay_{0}_ico", abv.no ) },
			} );
		case AssetBundleVersion.TYPE.SupporterImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Supporter/Supporter_{0}", abv.no ), string.Format( "supporter_{0}", abv.no ) },
				{ string.Format( "Atlas/Supporter/Supporter_{0}_Ico", abv.no ), string.Format( "supporter_{0}_ico", abv.no ) },
			} );
		// Each adult type still gets a loader with an empty map, unlike the null returned for
		// types with no case.
		case AssetBundleVersion.TYPE.AdultHiroshiImage:
			return CreateLoader( abv, new Dictionary<string, string>() );
		case AssetBundleVersion.TYPE.AdultMisaeImage:
			return CreateLoader( abv, new Dictionary<string, string>() );
		case AssetBundleVersion.TYPE.AdultActionKamenImage:
			return CreateLoader( abv, new Dictionary<string, string>() );
		}
		// Reached by types such as L10nLang2 or L10nImage, which have no case here.
		return null;
	}
}
