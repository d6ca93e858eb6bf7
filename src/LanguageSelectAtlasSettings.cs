/*
 * Selects a small set of atlas entries for a loader according to version type. Cosplay and adult
 * types get icon-only pairs, L10nLang and L10nLang2 each get one fixed L10n path, and
 * SupporterImage gets an empty map. All other types fall through to null.
 */
using System.Collections.Generic;

public class LanguageSelectAtlasSettings : AtlasLoaderBase
{
	protected override Loader LoaderFactory( AssetBundleVersion abv )
	{
		switch ( abv.type_id )
		{
		case AssetBundleVersion.TYPE.CosplayImage:
			// Only the _Ico pair is listed. For abv.no 6, that is "Atlas/Cosplay/Cosplay_6_Ico" to
			// "cosplay_6_ico".
			return CreateLoader( abv, new Dictionary<string, string> {
				{ string.Format( "Atlas/Cosplay/Cosplay_{0}_Ico", abv.no ), string.Format( "cosplay_{0}_ico", abv.no ) },
			} );
		case AssetBundleVersion.TYPE.SupporterImage:
			// An empty map still produces a loader, which differs from the null returned for
			// unlisted types.
			return CreateLoader( abv, new Dictionary<string, string>() );
		case AssetBundleVersion.TYPE.AdultHiroshiImage:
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
		case AssetBundleVersion.TYPE.L10nLang:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/jp1", L10n.Get( "jp1" ) },
			} );
		case AssetBundleVersion.TYPE.L10nLang2:
			return CreateLoader( abv, new Dictionary<string, string> {
				{ "Atlas/L10n/jp4", L10n.Get( "jp4" ) },
			} );
		}
		// Types such as L10nMenu or L10nImage have no case here and yield null.
		return null;
	}
}
