/*
 * Builds atlas entry maps for a small set of asset bundle types and passes them to the base
 * CreateLoader. One adult type is caught by the if and handled in the else branch, and the switch
 * covers the rest. Any type matched by neither falls through to null at the end. Only the cosplay
 * icon entry and the jp1 and Loading_jp localized entries are listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialAtlasSettings : AtlasLoaderBase
{
	protected override AtlasLoaderBase.Loader LoaderFactory(AssetBundleVersion abv)
	{
		AssetBundleVersion.TYPE type_id = abv.type_id;
		if (type_id != AssetBundleVersion.TYPE.AdultHiroshiImage)
		{
			switch (type_id)
			{
			case AssetBundleVersion.TYPE.AdultMisaeImage:
			{
				Dictionary<string, string> dictionary4 = new Dictionary<string, string>();
				dictionary4.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 2000, abv.no), string.Format("adult_{0}_{1}_ico", 2000, abv.no));
				return base.CreateLoader(abv, dictionary4);
			}
			case AssetBundleVersion.TYPE.AdultActionKamenImage:
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 3000, abv.no), string.Format("adult_{0}_{1}_ico", 3000, abv.no));
				return base.CreateLoader(abv, dictionary);
			}
			case AssetBundleVersion.TYPE.L10nImage:
			{
				Dictionary<string, string> dictionary5 = new Dictionary<string, string>();
				dictionary5.Add("Atlas/L10n/Loading_jp", L10n.Get("Loading_jp"));
				return base.CreateLoader(abv, dictionary5);
			}
			case AssetBundleVersion.TYPE.L10nLang:
			{
				Dictionary<string, string> dictionary6 = new Dictionary<string, string>();
				dictionary6.Add("Atlas/L10n/jp1", L10n.Get("jp1"));
				return base.CreateLoader(abv, dictionary6);
			}
			case AssetBundleVersion.TYPE.CosplayImage:
			{
				Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
				dictionary2.Add(string.Format("Atlas/Cosplay/Cosplay_{0}_Ico", abv.no), string.Format("cosplay_{0}_ico", abv.no));
				return base.CreateLoader(abv, dictionary2);
			}
			case AssetBundleVersion.TYPE.SupporterImage:
				// Supporter images get an empty map, which still yields a loader.
				return base.CreateLoader(abv, new Dictionary<string, string>());
			}
		}
		else
		{
			// This is reached only for the type excluded by the if above. For abv.no 2 the entry
			// is AdultAtlas_1000_2_Ico -> adult_1000_2_ico.
			Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
			dictionary3.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 1000, abv.no), string.Format("adult_{0}_{1}_ico", 1000, abv.no));
			return base.CreateLoader(abv, dictionary3);
		}
		// This is reached for types the switch has no case for, such as L10nLang2 or L10nModal.
		return null;
	}
}
