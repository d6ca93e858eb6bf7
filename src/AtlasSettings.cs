/*
 * Maps each asset bundle version to a loader according to its type_id, pairing atlas resource
 * paths under Atlas/ with a second string for each path. LoaderFactory overrides AtlasLoaderBase
 * and receives one AssetBundleVersion per call. It builds a new Dictionary for that call and
 * passes the dictionary and the version to CreateLoader. Adult, cosplay and supporter entries put
 * abv.no into both strings, while L10n entries use fixed paths and get their second string from
 * L10n.Get. Types with no case get null instead of a loader.
 */
using System.Collections.Generic;

public class AtlasSettings : AtlasLoaderBase
{

	/// <summary>
	/// Keys must be distinct within each initializer, because a collection initializer calls
	/// Dictionary.Add, which throws ArgumentException on a repeated key. Values may repeat.
	/// </summary>
	protected override Loader LoaderFactory( AssetBundleVersion abv )
	{
		switch ( abv.type_id )
		{
		// The three adult cases differ only in their fixed first format argument. With 1000 and
		// abv.no 7, the pair is "Atlas/Adult/AdultAtlas_1000_7_Ico" to "adult_1000_7_ico", and the
		// _Ico_Gr key maps to "adult_1000_7_ico_gr".
		case AssetBundleVersion.TYPE.AdultHiroshiImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 1000, abv.no ), string.Format( "adult_{0}_{1}_ico", 1000, abv.no ) },
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico_Gr", 1000, abv.no ), string.Format( "adult_{0}_{1}_ico_gr", 1000, abv.no ) },
			} );
		case AssetBundleVersion.TYPE.AdultMisaeImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 2000, abv.no ), string.Format( "adult_{0}_{1}_ico", 2000, abv.no ) },
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico_Gr", 2000, abv.no ), string.Format( "adult_{0}_{1}_ico_gr", 2000, abv.no ) },
			} );
		case AssetBundleVersion.TYPE.AdultActionKamenImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 3000, abv.no ), string.Format( "adult_{0}_{1}_ico", 3000, abv.no ) },
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico_Gr", 3000, abv.no ), string.Format( "adult_{0}_{1}_ico_gr", 3000, abv.no ) },
			} );
		// L10n.Get is called with the last segment of each key's path, and the lookups run only
		// when this case is taken, once per factory call.
		case AssetBundleVersion.TYPE.L10nImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Loading_jp", L10n.Get( "Loading_jp" ) },
				{ "Atlas/L10n/UserRegistJp", L10n.Get( "UserRegistJp" ) }
			} );
		case AssetBundleVersion.TYPE.L10nLang:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/jp1", L10n.Get( "jp1" ) },
			} );
		case AssetBundleVersion.TYPE.L10nLang2:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/jp2", L10n.Get( "jp2" ) },
				{ "Atlas/L10n/jp3", L10n.Get( "jp3" ) },
				{ "Atlas/L10n/jp4", L10n.Get( "jp4" ) },
			} );
		case AssetBundleVersion.TYPE.L10nMenu:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/MainMenuJp", L10n.Get( "MainMenuJp" ) },
				{ "Atlas/L10n/MainMenuJp2", L10n.Get( "MainMenuJp2" ) },
			} );
		case AssetBundleVersion.TYPE.L10nModal:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/ModalMenuJp", L10n.Get( "ModalMenuJp" ) },
				{ "Atlas/L10n/ModalMenuJp2", L10n.Get( "ModalMenuJp2" ) },
				{ "Atlas/L10n/ModalMenuJp3", L10n.Get( "ModalMenuJp3" ) },
			} );
		case AssetBundleVersion.TYPE.L10nBattleImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Battle/Battle_jp", L10n.Get( "Battle_jp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nEventMissionImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/EventMission/Event_Mission_Tutorial", L10n.Get( "Event_Mission_Tutorial" ) },
			} );
		case AssetBundleVersion.TYPE.L10nMissionImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Mission/MissionJp", L10n.Get( "MissionJp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nRankingImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Ranking/RankingClass", L10n.Get( "RankingClass" ) },
			} );
		case AssetBundleVersion.TYPE.L10nSessionImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Session/BattleTutorial", L10n.Get( "BattleTutorial" ) },
			} );
		case AssetBundleVersion.TYPE.L10nSkillImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Skill/Icon_Skill", L10n.Get( "Icon_Skill" ) },
				{ "Atlas/L10n/Skill/skill_jp", L10n.Get( "skill_jp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nYellImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Yell/Yell_help_jp", L10n.Get( "Yell_help_jp" ) },
			} );
		// The plain key and the _Gr key share the value "cosplay_{0}". For abv.no 3, both map to
		// "cosplay_3", while the _Ico key maps to "cosplay_3_ico".
		case AssetBundleVersion.TYPE.CosplayImage:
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
		}
		// Any type_id with no case reaches this line, so the caller gets null rather than a loader
		// with an empty map.
		return null;
	}
}
