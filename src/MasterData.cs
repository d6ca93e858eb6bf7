/*
 * Holds master tables decoded from JSON, keyed by table name, and serves their rows as
 * string-to-string dictionaries. Raw tables come in through MakeDictionary or UpdateMasterData as
 * plain objects. GetList converts a table's rows to string dictionaries on first request and
 * caches the result, and the typed getters parse one column of the first row. UpdateMasterData
 * drops the cached conversion so the next GetList rebuilds it. Both paths pass table names through
 * ConvertTableNameFromOs, so an alias and its target share one key.
 */
using UnityEngine;
using Conversion;
using System.Collections.Generic;
using System;
using System.Linq;

public class MasterData {
	private int masterVersion;

	/// <summary>
	/// Raw tables as decoded. GetList expects each value to be a List&lt;object&gt; whose items are
	/// Dictionary&lt;string, object&gt; rows.
	/// </summary>
	private Dictionary <string, object> masterData = new Dictionary<string, object>();
	/// <summary>
	/// String-converted rows per table, filled lazily by GetList. An entry must be removed whenever
	/// the matching raw table is replaced, or GetList keeps returning the old rows.
	/// </summary>
	private Dictionary <string, List <Dictionary <string, string> > > masterDataCache = new Dictionary<string, List <Dictionary<string, string>>>();
	/// <summary>
	/// Rows of the asset_bundle_version table keyed by bundle_name, built on the first
	/// GetAssetBundleVersion call.
	/// </summary>
	private Dictionary <string, AssetBundleVersion> dictAssetBundleVersion = new Dictionary<string, AssetBundleVersion>();

	public MasterData() {
	}	

	/// <summary>
	/// init
	/// </summary>
	public void init() 
	{
	}

	/// <summary>
	/// 全てstringだと思って扱えるようにするメソッドなど
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="tableName">Table name.</param>
	/// <param name="columnName">Column name.</param>
	public string GetString(string tableName, string columnName) {
		List<Dictionary <string, string> > table = GetList(tableName);
		// Only the first row is read. A missing table gives a null list and throws here, and a
		// missing column throws KeyNotFoundException. The typed getters below behave the same way,
		// and their Parse calls throw on malformed text.
		return table[0][columnName];
	}
	public bool GetBool(string tableName, string columnName) {
		List<Dictionary <string, string> > table = GetList(tableName);
		return bool.Parse(table[0][columnName]);
	}
	public int GetInt(string tableName, string columnName) {
		List<Dictionary <string, string> > table = GetList(tableName);
		return int.Parse(table[0][columnName]);
	}
	public long GetLong(string tableName, string columnName) {
		List<Dictionary <string, string> > table = GetList(tableName);
		return long.Parse(table[0][columnName]);
	}
	public float GetFloat(string tableName, string columnName) {
		List<Dictionary <string, string> > table = GetList(tableName);
		return float.Parse(table[0][columnName]);
	}
	public double GetDouble(string tableName, string columnName) {
		List<Dictionary <string, string> > table = GetList(tableName);
		return double.Parse(table[0][columnName]);
	}
	
	public List<Dictionary <string, string> > GetList(string tableName__) {
		var tableName = ConvertTableNameFromOs(tableName__);

		if (!masterDataCache.ContainsKey(tableName))
		{
			// An absent table, or a value that is not a List<object>, returns null without
			// caching, so a later call tries again.
			if (!masterData.ContainsKey(tableName)) { return null; }
			var list = masterData[tableName] as List<object>;
			
			if (list == null) { return null; }
			// Each row is cast to Dictionary<string, object>, so an item of any other type throws
			// InvalidCastException here.
			masterDataCache[tableName] = list.ConvertAll(o => Util.ConvertDictionaryObjectToString((Dictionary<string, object>)o));
		}
		
		return masterDataCache[tableName];
	}
	
	// サーバからの変更されたマスタデータをLocalに保存する
	public void storeMasterData(int index, string newMasterData) {
		var jsonData = (Dictionary<string, object>)Conversion.Json.Decode(newMasterData);
		switch(index) {
			case 1:
			// Index 1 and every unlisted index save data1 under the first key. The file name below
			// still uses the given index, so index 5 writes master_data5.json.
			default:
				GamePlayerPrefs.Save(GamePlayerPrefs.MasterDataIv1, jsonData["data1"].ToString());
				break;
			case 2:
				GamePlayerPrefs.Save(GamePlayerPrefs.MasterDataIv2, jsonData["data1"].ToString());
				break;
			case 3:
				GamePlayerPrefs.Save(GamePlayerPrefs.MasterDataIv3, jsonData["data1"].ToString());
				break;
		}
		FileController.WriteTmp("master_data"+index+".json", jsonData["data2"].ToString());
	}	
	
	public void ResetMasterData() {
		masterData = new Dictionary<string, object>();
	}
	
	// MasterDataを複合化して返す
	private Dictionary<string, object> DecriptMasterData(string iv, string cryptString) {
		if (iv == null || cryptString == null) { return null; }
	
		string decryptText = CryptAES.DecryptRJ256(Config.Get("AES", "Key"), iv, cryptString);
		return (Dictionary<string, object>)Conversion.Json.Decode(decryptText);
	}

	public void MakeDictionary(Dictionary<string, object> newMasterData) {
		// Concat keeps the entries from both dictionaries, so a table name present in both makes
		// ToDictionary throw ArgumentException. Replacing an existing table goes through
		// UpdateMasterData instead.
		masterData = masterData.Concat(newMasterData).ToDictionary(d => d.Key, d => d.Value);
	}

	public void SetMasterVersion(int version) {
		masterVersion = version;
	}
	public int GetMasterVersion() {
		return masterVersion;
	}

	public void UpdateMasterData(string tableName__, System.Object newMaster) {
		var tableName = ConvertTableNameFromOs(tableName__);
		if (masterDataCache.ContainsKey(tableName))
		{
			// Dropping the cached rows forces GetList to convert the new table on its next call.
			masterDataCache.Remove(tableName);
		}
		this.masterData[tableName] = newMaster;
	}
	
	public AssetBundleVersion GetAssetBundleVersion(string bundleName)
	{
		// The lookup key is lowercased, so a bundle whose stored bundle_name contains capitals is
		// never found.
		bundleName = bundleName.ToLower();
		// The map is filled only while it is empty. If the table has no rows, it is rebuilt on
		// every call. A missing table makes GetList return null, and the foreach then throws.
		if (dictAssetBundleVersion.Count == 0)
		{
			List<Dictionary<string, string>> list = GetList("asset_bundle_version");
			foreach (AssetBundleVersion ver in list)
			{
				dictAssetBundleVersion[ver.bundle_name] = ver;
			}
		}

		if (dictAssetBundleVersion.ContainsKey(bundleName))
		{
			return dictAssetBundleVersion[bundleName];
		}
		return null;
	}
	
	private string ConvertTableNameFromOs(string tableName)
	{
		switch (tableName)
		{
			case "payment_coin":
			case "payment_coin_android":
				// Both spellings resolve to the android table, so reads and updates of either name
				// hit the same entry.
				return "payment_coin_android";
			default:
				return tableName;
		}
	}
}
