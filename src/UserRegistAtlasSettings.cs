/*
 * Maps each supported asset bundle type to atlas entries and hands them to the base CreateLoader,
 * or returns null. Control runs through an if that catches one adult type, then a switch with two
 * cases and a default chain of single-type comparisons. A type that matches none of these breaks
 * out and reaches the final null. The localized image entry here is UserRegistJp, and L10nLang2
 * loads only jp4.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserRegistAtlasSettings : AtlasLoaderBase
{
	protected override AtlasLoaderBase.Loader LoaderFactory(AssetBundleVersion abv)
	{
		AssetBundleVersion.TYPE type_id = abv.type_id;
		if (type_id != AssetBundleVersion.TYPE.AdultMisaeImage)
		{
			switch (type_id)
			{
			case AssetBundleVersion.TYPE.AdultHiroshiImage:
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 1000, abv.no), string.Format("adult_{0}_{1}_ico", 1000, abv.no));
				return base.CreateLoader(abv, dictionary);
			}
			case AssetBundleVersion.TYPE.SupporterImage:
				return base.CreateLoader(abv, new Dictionary<string, string>());
			default:
				// The default branch tests the remaining types one at a time. Their order does not
				// matter, since each test compares against a single distinct value.
				if (type_id == AssetBundleVersion.TYPE.AdultActionKamenImage)
				{
					Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
					dictionary2.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 3000, abv.no), string.Format("adult_{0}_{1}_ico", 3000, abv.no));
					return base.CreateLoader(abv, dictionary2);
				}
				if (type_id == AssetBundleVersion.TYPE.CosplayImage)
				{
					Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
					dictionary3.Add(string.Format("Atlas/Cosplay/Cosplay_{0}_Ico", abv.no), string.Format("cosplay_{0}_ico", abv.no));
					return base.CreateLoader(abv, dictionary3);
				}
				if (type_id == AssetBundleVersion.TYPE.L10nImage)
				{
					Dictionary<string, string> dictionary4 = new Dictionary<string, string>();
					dictionary4.Add("Atlas/L10n/UserRegistJp", L10n.Get("UserRegistJp"));
					return base.CreateLoader(abv, dictionary4);
				}
				// The test is inverted: L10nLang goes to the else branch and loads jp1, while any
				// other type reaching here is checked only against L10nLang2.
				if (type_id != AssetBundleVersion.TYPE.L10nLang)
				{
					if (type_id == AssetBundleVersion.TYPE.L10nLang2)
					{
						Dictionary<string, string> dictionary5 = new Dictionary<string, string>();
						dictionary5.Add("Atlas/L10n/jp4", L10n.Get("jp4"));
						return base.CreateLoader(abv, dictionary5);
					}
				}
				else
				{
					Dictionary<string, string> dictionary6 = new Dictionary<string, string>();
					dictionary6.Add("Atlas/L10n/jp1", L10n.Get("jp1"));
					return base.CreateLoader(abv, dictionary6);
				}
				// Types unmatched so far leave the switch here and get null below.
				break;
			}
		}
		else
		{
			// This is reached only for the type excluded by the first if. For abv.no 4 the entry
			// is AdultAtlas_2000_4_Ico -> adult_2000_4_ico.
			Dictionary<string, string> dictionary7 = new Dictionary<string, string>();
			dictionary7.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 2000, abv.no), string.Format("adult_{0}_{1}_ico", 2000, abv.no));
			return base.CreateLoader(abv, dictionary7);
		}
		return null;
	}
}
