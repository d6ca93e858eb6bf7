/*
 * Builds a loader for each version type through LoaderFactory. Each case passes CreateLoader a map
 * from Atlas/ paths either to a formatted name containing abv.no or to an L10n.Get result. Adult
 * types receive only their _Ico pair, SupporterImage receives an empty map, and CosplayImage
 * receives plain, _Gr and _Ico entries. Any type_id outside the listed cases returns null.
 */
using System.Collections.Generic;

public class BattleResultAtlasSettings : AtlasLoaderBase
{
	protected override Loader LoaderFactory( AssetBundleVersion abv )
	{
		switch ( abv.type_id )
		{
		case AssetBundleVersion.TYPE.L10nLang:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/jp1", L10n.Get( "jp1" ) },
			} );
		case AssetBundleVersion.TYPE.L10nLang2:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/jp4", L10n.Get( "jp4" ) },
			} );
		case AssetBundleVersion.TYPE.L10nMenu:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/MainMenuJp", L10n.Get( "MainMenuJp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nBattleImage:
			// Three battle entries, each value looked up by the last segment of its key's path at
			// the moment this case runs.
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Battle/Battle_jp", L10n.Get( "Battle_jp" ) },
				{ "Atlas/L10n/Battle/Garapon_jp", L10n.Get( "Garapon_jp" ) },
				{ "Atlas/L10n/Battle/Session_jp", L10n.Get( "Session_jp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nResultImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Result/Result_jp", L10n.Get( "Result_jp" ) },
			} );
		case AssetBundleVersion.TYPE.L10nSkillImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Skill/Icon_Skill", L10n.Get( "Icon_Skill" ) },
				{ "Atlas/L10n/Skill/skill_jp", L10n.Get( "skill_jp" ) },
			} );
		case AssetBundleVersion.TYPE.CosplayImage:
			// Cosplay_{0} and Cosplay_{0}_Gr map to the same value, so for abv.no 4 two keys point
			// at "cosplay_4". Only the keys need to be unique.
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Cosplay/Cosplay_{0}", abv.no ), string.Format( "cosplay_{0}", abv.no ) },
				{ string.Format( "Atlas/Cosplay/Cosplay_{0}_Gr", abv.no ), string.Format( "cosplay_{0}", abv.no ) },
				{ string.Format( "Atlas/Cosplay/Cosplay_{0}_Ico", abv.no ), string.Format( "cosplay_{0}_ico", abv.no ) },
			} );
		case AssetBundleVersion.TYPE.SupporterImage:
			// Still returns a loader, with nothing in its map, rather than null.
			return CreateLoader( abv, new Dictionary<string, string>() );
		case AssetBundleVersion.TYPE.AdultHiroshiImage:
			// With abv.no 2, the pair is "Atlas/Adult/AdultAtlas_1000_2_Ico" to
			// "adult_1000_2_ico". The Misae and ActionKamen cases differ only in the fixed first
			// argument.
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 1000, abv.no ), string.Format( "adult_{0}_{1}_ico", 1000, abv.no ) },
			} );
		case AssetBundleVersion.TYPE.AdultMisaeImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 2000, abv.no ), string.Format( "adult_{0}_{1}_ico", 2000, abv.no ) },
			} );
		case AssetBundleVersion.TYPE.AdultActionKamenImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 3000, abv.no ), string.Format( "adult_{0}_{1}_ico", 3000, abv.no ) },
			} );
		}
		// Types with no case here, such as L10nModal or L10nImage, get null.
		return null;
	}
}
