/*
 * Builds supporter GameObjects in two set-ups: a run version for the game screen and a menu
 * version for display. Synchronous creation loads the prefab from Resources. Asynchronous creation
 * loads it from an asset bundle, except for ID 1000, which also comes from Resources. Both paths
 * hand the prefab to one of the two creator methods, which instantiate it and shape it for its
 * use.
 */
using UnityEngine;

public class SupporterFactory : MonoBehaviour
{
	public PhysicsMaterial2D supporterMaterial;

	private string baseURL { get { return Config.Get("Url", "AssetBundle"); } }

	public delegate void Completed(GameObject instance);
	private delegate GameObject SupporterCreater(GameObject prefabs, string supporterName);

	public GameObject Create(int supporterID)            { return CreateSupporterSync(supporterID, CreateSupporterForRun); }
	public GameObject CreateMenu(int supporterID)        { return CreateSupporterSync(supporterID, CreateSupporterForMenu); }
	public void CreateAsync(int supporterID, Completed completed, AssetLoader.Failed failed)     { CreateSupporterAsync(supporterID, CreateSupporterForRun, completed, failed); }
	public void CreateMenuAsync(int supporterID, Completed completed, AssetLoader.Failed failed) { CreateSupporterAsync(supporterID, CreateSupporterForMenu, completed, failed); }

	private GameObject CreateSupporterSync(int supporterID, SupporterCreater creater)
	{
		// Example: supporterID 1001 gives "Supporter1001", loaded from
		// Prefabs/Supporters/Supporter1001.
		string supporterName = "Supporter" + supporterID;
		GameObject prefabs = Resources.Load<GameObject>("Prefabs/Supporters/" + supporterName);
		return creater(prefabs, supporterName);
	}

	private void CreateSupporterAsync(int supporterID, SupporterCreater creater, Completed completed, AssetLoader.Failed failed)
	{
		// 現状、初期アイテムのみ
		if (supporterID == 1000)
		{
			// Completed is called at once, inside this call, and receives null if the Resources
			// prefab is missing.
			completed(CreateSupporterSync(supporterID, creater));
			return;
		}

		AssetBundleVersion abv = GameData.masterData.GetAssetBundleVersion("Supporter" + supporterID);

		AssetLoader.Succeed succeed = delegate(AssetBundle bundle, bool fromCache)
		{
			GameObject prefabs = bundle.GetMainAsset<GameObject>();
			// The instance name comes from the bundle name, with lowercase "supporter" turned into
			// "Supporter".
			GameObject instance = creater(prefabs, abv.bundle_name.Replace("supporter", "Supporter"));
			completed(instance);
			// Only a fresh download records the bundle's version in player prefs; a cache hit
			// leaves the stored value as it is.
			if (!fromCache)
			{
				GamePlayerPrefs.SaveDictValue(GamePlayerPrefs.AssetBundleDownloadType1, abv.bundle_name, abv.version.ToString());
			}
		};

		Util.AssetBundleLoadAsync(abv, succeed, failed);
	}

	// ゲーム画面への出現サポーター生成
	private GameObject CreateSupporterForRun(GameObject prefabs, string supporterName)
	{
		// A missing prefab yields null rather than an exception, and callers receive that null.
		if (prefabs == null)
		{
			return null;
		}

		GameObject instance = Instantiate(prefabs) as GameObject;
		instance.AddComponent<SupporterRunController>();

		Collider2D[] cs = instance.GetComponents<Collider2D>();
		for (int i = 0; i < cs.Length; ++i)
		{
			// Every 2D collider on the instance gets the inspector-assigned material.
			cs[i].sharedMaterial = supporterMaterial;
		}

		SpriteRenderer renderer = instance.GetComponent<SpriteRenderer>();
		renderer.sortingLayerName = "BG";
		renderer.sortingOrder = 9;

		instance.name = supporterName;
		instance.tag = "Supporter";
		instance.layer = LayerMask.NameToLayer("Supporter");
		return instance;
	}

	// メニュー画面への表示用サポーター生成
	private GameObject CreateSupporterForMenu(GameObject prefabs, string supporterName)
	{
		if (prefabs == null)
		{
			return null;
		}

		GameObject instance = Instantiate(prefabs) as GameObject;
		AssetLoader.Unload(supporterName); // To avoid to destroy the original prefab, this operation has to after Instantiate()

		// Destroy takes effect at the end of the frame, so the Rigidbody2D still exists right
		// after this call; removing it keeps the menu copy out of physics.
		Destroy(instance.GetComponent<Rigidbody2D>());
		SpriteRenderer renderer = instance.GetComponent<SpriteRenderer>();
		renderer.sortingLayerName = "BG";
		renderer.sortingOrder = 9;
		instance.name = "Supporter";
		return instance;
	}
}
