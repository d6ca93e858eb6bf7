/*
 * Holds one asset bundle's version row (category, name, version, priority and checksum), built
 * either from a master-data record or from just a name, version and checksum. The two Is...
 * methods match a card or character id against the bundle name, but only for rows whose category
 * is the matching animation type.
 */
using System.Collections.Generic;

public class AssetBundleVersion : RecordBase<AssetBundleVersion>
{
	/// <summary>
	/// アセットのDLについてのTYPE
	/// </summary>
	public enum DL_TYPE
	{
		RunParts = 1,
		Atlas = 2,
	}

	/// <summary>
	/// AssetBundleのTYPE
	/// </summary>
	public enum TYPE
	{
		BG = 10,
		CosplayAnimation = 20,
		CosplayImage = 21,
		SupporterAnimation = 30,
		SupporterImage = 31,
		AdultHiroshiImage = 41,
		AdultMisaeImage = 42,
		AdultActionKamenImage = 43,
		L10nSprite = 50,
		L10nImage = 51,
		L10nBargainImage = 52,
		L10nBattleImage = 53,
		L10nEventMissionImage = 54,
		L10nGachaImage = 55,
		L10nItemImage = 56,
		L10nMissionImage = 57,
		L10nRankingImage = 58,
		L10nResultImage = 59,
		L10nSessionImage = 60,
		L10nSkillImage = 61,
		L10nYellImage = 62,
		L10nLang = 63,
		L10nLang2 = 64,
		L10nMenu = 65,
		L10nModal = 66,
	}

	public TYPE type_id { get; private set; }
	public int no { get; private set; }
	public int download_type { get; private set; }
	public string bundle_name { get; private set; }
	public int version { get; private set; }
	public int priority { get; private set; }
	public int checksum { get; private set; }

	public AssetBundleVersion(Dictionary<string, string> record)
	{
		this.type_id = (TYPE)int.Parse(record["type_id"]);
		this.no = int.Parse(record["no"]);
		this.download_type = int.Parse(record["download_type"]);
		this.bundle_name = record["bundle_name"];
		this.version = int.Parse(record["version"]);
		this.priority = int.Parse(record["priority"]);
		// The checksum comes from the checksum_android column, and no other checksum column is
		// read here.
		this.checksum = int.Parse(record["checksum_android"]);
	}

	/// <summary>
	/// Leaves type_id, no, download_type and priority at their default of 0. Type 0 is not a named
	/// TYPE, so both Is... checks return false for objects made this way.
	/// </summary>
	public AssetBundleVersion(string bundleName__, int version__, int checksum__)
	{
		this.bundle_name = bundleName__;
		this.version = version__;
		this.checksum = checksum__;
	}

	// コスプレアニメーションアセットの判定
	public bool IsCosplayAnimationFromCardId(int cardId)
	{
		if (type_id != TYPE.CosplayAnimation) {
			return false;
		}
		// Bundle names are lower case (MasterData.GetAssetBundleVersion), e.g. card 105 matches only
		// the bundle named player105.
		return string.Format("player{0}", cardId) == bundle_name;
	}

	// サポーターアニメーションアセットの判定
	public bool IsSupporterAnimationFromCharacterId(int characterId)
	{
		if (type_id != TYPE.SupporterAnimation) {
			return false;
		}
		// Exact ordinal comparison: character 7 matches only supporter7.
		return string.Format("supporter{0}", characterId) == bundle_name;
	}

	public static implicit operator AssetBundleVersion(Dictionary<string, string> record)
	{
		return new AssetBundleVersion(record);
	}

	/// <summary>
	/// An ordinary static method with three parameters, so it runs only when called by name, never
	/// as a conversion.
	/// </summary>
	public static AssetBundleVersion op_Implicit(string bundleName__, int version__, int checksum__)
	{
		return new AssetBundleVersion(bundleName__, version__, checksum__);
	}
}
