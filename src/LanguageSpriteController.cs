/*
 * Swaps a sprite for its localised version. Start records the current sprite's name and looks up
 * the bundle version for the localised bundle name, then loads that bundle asynchronously. On
 * success, the bundle's sprites are cached under the bundle name, and the sprite with the same
 * name replaces the current one.
 */
using System;
using UnityEngine;

public class LanguageSpriteController : MonoBehaviour {
	public string textureName = "GameUIAtlasJP";

	private SpriteRenderer spriteRenderer;
	private string spriteName = string.Empty;

	private string baseURL { get { return Config.Get("Url", "AssetBundle"); } }
	private string bundleName { get { return L10n.Get(textureName); } }

	void Start() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer == null) {
			return;
		}
		// The name is kept so the matching sprite can be picked out of the localised set.
		spriteName = spriteRenderer.sprite.name;
		
		var assetBundleVersion = GameData.masterData.GetAssetBundleVersion(bundleName);
		Util.AssetBundleLoadAsync(assetBundleVersion, OnSucceed, OnFailed);
	}
	
	void OnSucceed(AssetBundle bundle, bool fromCache) {
		var sprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);
		
		// The first loaded set stays in the cache; later loads do not overwrite it.
		if (!RefCache.Contains(bundleName)) {
			RefCache.Set(bundleName, sprites);
		}
		
		// If no sprite matches the name, Find returns null and the renderer is left with no
		// sprite.
		spriteRenderer.sprite = Array.Find(sprites, s => spriteName.Equals(s.name));
	}

	/// <summary>
	/// On failure the original sprite stays in place.
	/// </summary>
	void OnFailed(string errorMessage) {
	}
}
