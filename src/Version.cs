/*
 * Describes a version entry for the master data or an asset bundle category. Each entry has a type
 * string, a version number and an update counter. The static lookups map a VersionType to its type
 * string, search the master "version" table for that row and fall back to version 1 and counter 1
 * when no row matches.
 */
using UnityEngine;
using System.Collections.Generic;

//バージョン管理用
public class Version : RecordBase<Version> {
	/// <summary>
	/// マスターデータ取得
	/// </summary>
	/// <param name="record"></param>
	public Version (Dictionary<string, string> record)
	{
		type = record["type"];
		version = int.Parse(record["version"]);
		counter = int.Parse(record["counter"]);
	}

	/// <summary>
	/// Builds the fallback entry; every VersionType member has a string in VersionTypeStr, so only
	/// an undefined enum value throws here.
	/// </summary>
	public Version(VersionType vt) {
		type = VersionTypeStr[vt];
		version = 1;
		counter = 1;
	}

	public enum VersionType {
		Master = 1,
		AssetBundleBg = 2,
		AssetBundleCosplay = 3,
		AssetBundleSupporter = 4,
		AssetBundleAtlasCosplay = 5,
		AssetBundleAtlasSupporter = 6,
		AssetBundleAtlasAdult = 7,
	};

	/// <summary>
	/// These strings must match the type column of the version table for the lookups to find a row.
	/// </summary>
	private static readonly Dictionary<VersionType, string> VersionTypeStr = new Dictionary<VersionType, string>() {
		{VersionType.Master, "master"},
		{VersionType.AssetBundleBg, "bg"},
		{VersionType.AssetBundleCosplay, "cosplay"},
		{VersionType.AssetBundleSupporter, "supporter"},
		{VersionType.AssetBundleAtlasCosplay, "atlas_cosplay"},
		{VersionType.AssetBundleAtlasSupporter, "atlas_supporter"},
		{VersionType.AssetBundleAtlasAdult, "atlas_adult"}
	};

	// バージョン種類
	public string type { get; private set; }
	// バージョンNo(Int型)
	public int version { get; private set; }
	// 更新回数
	public int counter { get; private set; }

	/// <summary>
	/// バージョンの取得(マスターにない場合は初期値を返す)
	/// </summary>
	public static int GetVersion(VersionType vt) {
		string typeString = VersionTypeStr[vt];
		// Find returns the first matching row, or null. A missing version table gives a null list,
		// and calling Find on it throws.
		var data = GameData.masterData.GetList("version").Find(d => d["type"].Equals(typeString));

		if (data != null)
		{
			return int.Parse(data["version"]);
		}
		// With no row, this returns the fallback version 1.
		return new Version(vt).version;
	}
	

	/// <summary>
	/// リリースバージョンの取得(マスターにない場合は初期値を返す)
	/// </summary>
	public static Version GetMaster(VersionType vt) {
		string typeString = VersionTypeStr[vt];
		var data = GameData.masterData.GetList("version").Find(d => d["type"].Equals(typeString));

		if( data != null ) 
		{
			// The matching row converts to a Version through the implicit operator.
			return data;
		}
		return new Version(vt);
	}

	/// <summary>
	/// キャスト
	/// </summary>
	/// <returns>クラス</returns>
	/// <param name="record">データ</param>
	public static implicit operator Version(Dictionary<string, string> record)
	{
		return new Version (record);
	}

}
