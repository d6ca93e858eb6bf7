/*
 * Loads a bundle's first-listed asset as T.
 */
using UnityEngine;

//--------------------------------------------------------------------------
// AssetBundle 拡張
//--------------------------------------------------------------------------
public static class AssetBundleExtensions
{
	/// <summary>
	/// バンドルの主アセット（最初に登録されたアセット）を読み込む
	/// </summary>
	public static T GetMainAsset<T>(this AssetBundle self) where T : Object
	{
		// An empty bundle throws at [0], and a first asset that is not a T gives null.
		return self.LoadAsset<T>(self.GetAllAssetNames()[0]);
	}
}
