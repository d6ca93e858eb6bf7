/*
 * Chooses which atlas path pairs a loader receives for each version type, using the same
 * AtlasLoaderBase override and CreateLoader pattern keyed on Atlas/ paths. The one field,
 * equipCardAtlasID, is read on every CosplayImage call to decide between the full cosplay atlas
 * plus its icon, or the icon alone. The field therefore needs its value before LoaderFactory runs
 * for that version. The three adult types still get a loader, but with an empty map.
 */
using System;
using System.Collections.Generic;

public class BattleAtlasSettings : AtlasLoaderBase
{
	/// <summary>
	/// Compared as text with abv.no.ToString() using ordinal string equality. "1" matches no 1, but
	/// "01" or " 1" does not. A null value here would throw when a CosplayImage version is handled.
	/// </summary>
	public string equipCardAtlasID = "1";

	protected override Loader LoaderFactory( AssetBundleVersion abv )
	{
		switch ( abv.type_id )
		{
		// An empty dictionary still produces a loader from CreateLoader, unlike an unlisted type,
		// which returns null.
		case AssetBundleVersion.TYPE.AdultHiroshiImage:
			return CreateLoader( abv, new Dictionary<string, string>() );
		case AssetBundleVersion.TYPE.AdultMisaeImage:
			return CreateLoader( abv, new Dictionary<string, string>() );
		case AssetBundleVersion.TYPE.AdultActionKamenImage:
			return CreateLoader( abv, new Dictionary<string, string>() );
		case AssetBundleVersion.TYPE.L10nImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Loading_jp", L10n.Get( "Loading_jp" ) },
				{ "Atlas/L10n/UserRegistJp", L10n.Get( "UserRegistJp" ) },
			} );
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
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/Battle/Animations", L10n.Get( "Animations" ) },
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
			// Example: with equipCardAtlasID "1", abv.no 1 gets both Cosplay_1 and Cosplay_1_Ico,
			// while abv.no 2 gets only Cosplay_2_Ico.
			if ( equipCardAtlasID.Equals( abv.no.ToString() ) == true )
			{
				return CreateLoader( abv, new Dictionary<string, string> {
					{ string.Format( "Atlas/Cosplay/Cosplay_{0}", abv.no ), string.Format( "cosplay_{0}", abv.no ) },
					{ string.Format( "Atlas/Cosplay/Cosplay_{0}_Ico", abv.no ), string.Format( "cosplay_{0}_ico", abv.no ) },
				} );
			}
			else
			{
				return CreateLoader( abv, new Dictionary<string, string> {
					{ string.Format( "Atlas/Cosplay/Cosplay_{0}_Ico", abv.no ), string.Format( "cosplay_{0}_ico", abv.no ) },
				} );
			}
		case AssetBundleVersion.TYPE.SupporterImage:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Supporter/Supporter_{0}_Ico", abv.no ), string.Format( "supporter_{0}_ico", abv.no ) },
			} );
		}
		// Types with no case here, such as L10nLang2 or L10nYellImage, get null.
		return null;
	}
}
