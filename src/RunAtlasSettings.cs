/*
 * Chooses, for each asset bundle version given to the LoaderFactory override, which atlas entries
 * to load, and passes them to the base CreateLoader. A switch on type_id decides the entries.
 * Cosplay and adult types build keys and names from the bundle number abv.no. Localized types pair
 * a fixed Atlas/L10n path with whatever L10n.Get returns for a fixed key. Supporter images get an
 * empty map, and unlisted types get null. The two ID fields decide whether a cosplay bundle loads
 * one entry or two.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RunAtlasSettings : AtlasLoaderBase
{
	/// <summary>
	/// This is compared as a string with abv.no.ToString(), so the text must match exactly: "1"
	/// matches bundle number 1, but "01" would not.
	/// </summary>
	public string equipCardAtlasID = "1";

	/// <summary>
	/// This is checked the same way as equipCardAtlasID, and a match on either field gives the
	/// two-entry cosplay map.
	/// </summary>
	public string mutateCardAtlasID = "1";

	/// <summary>
	/// Each case builds a fresh map from a path-style key to a name. Keys within a case are
	/// distinct, so no Add call meets a duplicate key.
	/// </summary>
	protected override AtlasLoaderBase.Loader LoaderFactory(AssetBundleVersion abv)
	{
		switch (abv.type_id)
		{
		case AssetBundleVersion.TYPE.CosplayImage:
			// With both IDs at "1" and abv.no 1, the map holds Cosplay_1 -> cosplay_1 and
			// Cosplay_1_Ico -> cosplay_1_ico. With abv.no 4, only the icon entry below is built.
			if (this.equipCardAtlasID.Equals(abv.no.ToString()) || this.mutateCardAtlasID.Equals(abv.no.ToString()))
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add(string.Format("Atlas/Cosplay/Cosplay_{0}", abv.no), string.Format("cosplay_{0}", abv.no));
				dictionary.Add(string.Format("Atlas/Cosplay/Cosplay_{0}_Ico", abv.no), string.Format("cosplay_{0}_ico", abv.no));
				return base.CreateLoader(abv, dictionary);
			}
			{
				// This is reached only when neither ID matched, so only the icon atlas for this
				// number is listed.
				Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
				dictionary2.Add(string.Format("Atlas/Cosplay/Cosplay_{0}_Ico", abv.no), string.Format("cosplay_{0}_ico", abv.no));
				return base.CreateLoader(abv, dictionary2);
			}
		case AssetBundleVersion.TYPE.SupporterImage:
			// An empty map still produces a loader, unlike the default case, which produces none.
			return base.CreateLoader(abv, new Dictionary<string, string>());
		case AssetBundleVersion.TYPE.L10nImage:
			{
				Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
				// The name is whatever L10n.Get returns for the key, so it follows the
				// localization table rather than abv.no.
				dictionary3.Add("Atlas/L10n/Loading_jp", L10n.Get("Loading_jp"));
				return base.CreateLoader(abv, dictionary3);
			}
		case AssetBundleVersion.TYPE.L10nLang:
			{
				Dictionary<string, string> dictionary4 = new Dictionary<string, string>();
				dictionary4.Add("Atlas/L10n/jp1", L10n.Get("jp1"));
				return base.CreateLoader(abv, dictionary4);
			}
		case AssetBundleVersion.TYPE.L10nLang2:
			{
				Dictionary<string, string> dictionary5 = new Dictionary<string, string>();
				dictionary5.Add("Atlas/L10n/jp2", L10n.Get("jp2"));
				// L10nLang2 lists three entries here, jp2 through jp4.
				dictionary5.Add("Atlas/L10n/jp3", L10n.Get("jp3"));
				dictionary5.Add("Atlas/L10n/jp4", L10n.Get("jp4"));
				return base.CreateLoader(abv, dictionary5);
			}
		case AssetBundleVersion.TYPE.L10nModal:
			{
				Dictionary<string, string> dictionary6 = new Dictionary<string, string>();
				dictionary6.Add("Atlas/L10n/ModalMenuJp", L10n.Get("ModalMenuJp"));
				dictionary6.Add("Atlas/L10n/ModalMenuJp2", L10n.Get("ModalMenuJp2"));
				dictionary6.Add("Atlas/L10n/ModalMenuJp3", L10n.Get("ModalMenuJp3"));
				return base.CreateLoader(abv, dictionary6);
			}
		case AssetBundleVersion.TYPE.L10nMissionImage:
			{
				Dictionary<string, string> dictionary7 = new Dictionary<string, string>();
				dictionary7.Add("Atlas/L10n/Mission/MissionJp", L10n.Get("MissionJp"));
				return base.CreateLoader(abv, dictionary7);
			}
		case AssetBundleVersion.TYPE.L10nRankingImage:
			{
				Dictionary<string, string> dictionary8 = new Dictionary<string, string>();
				dictionary8.Add("Atlas/L10n/Ranking/RankingClass", L10n.Get("RankingClass"));
				return base.CreateLoader(abv, dictionary8);
			}
		case AssetBundleVersion.TYPE.L10nResultImage:
			{
				Dictionary<string, string> dictionary9 = new Dictionary<string, string>();
				dictionary9.Add("Atlas/L10n/Result/Result_jp", L10n.Get("Result_jp"));
				return base.CreateLoader(abv, dictionary9);
			}
		case AssetBundleVersion.TYPE.L10nSkillImage:
			{
				Dictionary<string, string> dictionary10 = new Dictionary<string, string>();
				dictionary10.Add("Atlas/L10n/Skill/Icon_Skill", L10n.Get("Icon_Skill"));
				dictionary10.Add("Atlas/L10n/Skill/skill_jp", L10n.Get("skill_jp"));
				return base.CreateLoader(abv, dictionary10);
			}
		case AssetBundleVersion.TYPE.AdultHiroshiImage:
			{
				Dictionary<string, string> dictionary11 = new Dictionary<string, string>();
				// The fixed 1000 here, and 2000 and 3000 in the next cases, goes into both key and
				// name. For abv.no 7 this gives AdultAtlas_1000_7_Ico -> adult_1000_7_ico.
				dictionary11.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 1000, abv.no), string.Format("adult_{0}_{1}_ico", 1000, abv.no));
				return base.CreateLoader(abv, dictionary11);
			}
		case AssetBundleVersion.TYPE.AdultMisaeImage:
			{
				Dictionary<string, string> dictionary12 = new Dictionary<string, string>();
				dictionary12.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 2000, abv.no), string.Format("adult_{0}_{1}_ico", 2000, abv.no));
				return base.CreateLoader(abv, dictionary12);
			}
		case AssetBundleVersion.TYPE.AdultActionKamenImage:
			{
				Dictionary<string, string> dictionary13 = new Dictionary<string, string>();
				dictionary13.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 3000, abv.no), string.Format("adult_{0}_{1}_ico", 3000, abv.no));
				return base.CreateLoader(abv, dictionary13);
			}
		default:
			// Types with no case here get null instead of a loader.
			return null;
		}
	}
}
