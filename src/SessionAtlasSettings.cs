/*
 * Chooses atlas entries for each asset bundle type in the LoaderFactory override and hands each
 * set to the base CreateLoader, returning null for types it does not list. Localized types map
 * fixed Atlas/L10n paths to L10n.Get results. Cosplay and adult types build one icon entry from
 * abv.no, and supporter images use an empty map. Unlike the run settings, cosplay bundles here
 * always get only the icon entry, and L10nLang2 and L10nModal load one entry each.
 */
using System.Collections.Generic;
using UnityEngine;

public class SessionAtlasSettings : AtlasLoaderBase
{
	protected override AtlasLoaderBase.Loader LoaderFactory(AssetBundleVersion abv)
	{
		switch (abv.type_id)
		{
		case AssetBundleVersion.TYPE.L10nBattleImage:
			{
				// Three battle entries go into one loader; their keys differ, so none of the Add
				// calls collide.
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("Atlas/L10n/Battle/Battle_jp", L10n.Get("Battle_jp"));
				dictionary.Add("Atlas/L10n/Battle/Garapon_jp", L10n.Get("Garapon_jp"));
				dictionary.Add("Atlas/L10n/Battle/Session_jp", L10n.Get("Session_jp"));
				return base.CreateLoader(abv, dictionary);
			}
		case AssetBundleVersion.TYPE.L10nRankingImage:
			{
				Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
				dictionary2.Add("Atlas/L10n/Ranking/RankingClass", L10n.Get("RankingClass"));
				return base.CreateLoader(abv, dictionary2);
			}
		case AssetBundleVersion.TYPE.L10nSessionImage:
			{
				Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
				dictionary3.Add("Atlas/L10n/Session/BattleTutorial", L10n.Get("BattleTutorial"));
				return base.CreateLoader(abv, dictionary3);
			}
		case AssetBundleVersion.TYPE.L10nSkillImage:
			{
				Dictionary<string, string> dictionary4 = new Dictionary<string, string>();
				dictionary4.Add("Atlas/L10n/Skill/Icon_Skill", L10n.Get("Icon_Skill"));
				dictionary4.Add("Atlas/L10n/Skill/skill_jp", L10n.Get("skill_jp"));
				return base.CreateLoader(abv, dictionary4);
			}
		case AssetBundleVersion.TYPE.L10nLang:
			{
				Dictionary<string, string> dictionary5 = new Dictionary<string, string>();
				dictionary5.Add("Atlas/L10n/jp1", L10n.Get("jp1"));
				return base.CreateLoader(abv, dictionary5);
			}
		case AssetBundleVersion.TYPE.L10nLang2:
			{
				Dictionary<string, string> dictionary6 = new Dictionary<string, string>();
				dictionary6.Add("Atlas/L10n/jp2", L10n.Get("jp2"));
				// Only jp2 is listed here, where the run settings list jp2 through jp4.
				return base.CreateLoader(abv, dictionary6);
			}
		case AssetBundleVersion.TYPE.L10nMenu:
			{
				Dictionary<string, string> dictionary7 = new Dictionary<string, string>();
				dictionary7.Add("Atlas/L10n/MainMenuJp", L10n.Get("MainMenuJp"));
				return base.CreateLoader(abv, dictionary7);
			}
		case AssetBundleVersion.TYPE.L10nModal:
			{
				Dictionary<string, string> dictionary8 = new Dictionary<string, string>();
				dictionary8.Add("Atlas/L10n/ModalMenuJp", L10n.Get("ModalMenuJp"));
				return base.CreateLoader(abv, dictionary8);
			}
		case AssetBundleVersion.TYPE.CosplayImage:
			{
				Dictionary<string, string> dictionary9 = new Dictionary<string, string>();
				// For abv.no 3 this gives Atlas/Cosplay/Cosplay_3_Ico -> cosplay_3_ico. No ID
				// fields are checked, so the non-icon cosplay atlas is never listed.
				dictionary9.Add(string.Format("Atlas/Cosplay/Cosplay_{0}_Ico", abv.no), string.Format("cosplay_{0}_ico", abv.no));
				return base.CreateLoader(abv, dictionary9);
			}
		case AssetBundleVersion.TYPE.SupporterImage:
			// An empty map still yields a loader, unlike the default case.
			return base.CreateLoader(abv, new Dictionary<string, string>());
		case AssetBundleVersion.TYPE.AdultHiroshiImage:
			{
				Dictionary<string, string> dictionary10 = new Dictionary<string, string>();
				// 1000, 2000 and 3000 are fixed per adult type and appear in both key and name.
				// For example, abv.no 5 in the next case gives AdultAtlas_2000_5_Ico ->
				// adult_2000_5_ico.
				dictionary10.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 1000, abv.no), string.Format("adult_{0}_{1}_ico", 1000, abv.no));
				return base.CreateLoader(abv, dictionary10);
			}
		case AssetBundleVersion.TYPE.AdultMisaeImage:
			{
				Dictionary<string, string> dictionary11 = new Dictionary<string, string>();
				dictionary11.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 2000, abv.no), string.Format("adult_{0}_{1}_ico", 2000, abv.no));
				return base.CreateLoader(abv, dictionary11);
			}
		case AssetBundleVersion.TYPE.AdultActionKamenImage:
			{
				Dictionary<string, string> dictionary12 = new Dictionary<string, string>();
				dictionary12.Add(string.Format("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", 3000, abv.no), string.Format("adult_{0}_{1}_ico", 3000, abv.no));
				return base.CreateLoader(abv, dictionary12);
			}
		default:
			// Any other type, including L10nImage and L10nMissionImage, gets no loader.
			return null;
		}
	}
}
