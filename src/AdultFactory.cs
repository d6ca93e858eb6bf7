/*
 * Builds adult character instances from a prefab, either at once from Resources or later from an
 * asset bundle that master data names for the ID. Both public entry points pass CreateAdultForRun
 * as the creator delegate, so every path ends in the same setup: instantiation, sprite sorting,
 * renaming and attaching AdultRunController. The async path gives the result to the caller's
 * Completed callback instead of returning it.
 */
using UnityEngine;

/// <summary>
/// スーパわわを生成するためのFactory
/// </summary>
public class AdultFactory : MonoBehaviour
{
	private delegate GameObject AdultCreater(GameObject prefabs, string adultName);

	public delegate void Completed(GameObject instance);

	/// <summary>
	/// 生成
	/// </summary>
	/// <param name="adultID">生成したいサポーターのID</param>
	public GameObject Create(int adultID)
	{
		return CreateAdultSync(adultID, new AdultCreater(CreateAdultForRun));
	}

	/// <summary>
	/// 非同期的に生成
	/// </summary>
	/// <param name="adultID">生成したいサポーターのID</param>
	/// <param name="completed">生成後に行う処理</param>
	public void CreateAsync(int adultID, Completed completed, AssetLoader.Failed failed)
	{
		CreateAdultAsync(adultID, new AdultCreater(CreateAdultForRun), completed, failed);
	}

	private GameObject CreateAdultSync(int adultID, AdultCreater creater)
	{
		string name = "Adult" + adultID;
		// The path is built from the ID, so ID 5 loads "Prefabs/Adults/Adult5" and the instance is
		// named "Adult5".
		GameObject prefabs = Resources.Load<GameObject>(string.Format("Prefabs/Adults/{0}", name));
		return creater(prefabs, name);
	}

	private void CreateAdultAsync(int adultID, AdultCreater creater, Completed completed, AssetLoader.Failed failed)
	{
		string adultName = "Adult" + adultID;
		AssetBundleVersion adultAbv = GameData.masterData.GetAssetBundleVersion(adultName);
		AssetLoader.Succeed onSucceed = delegate (AssetBundle bundle, bool fromCache)
		{
			// On this path the prefab is the bundle's main asset and the instance is named after
			// the master-data bundle_name, not the "Adult" + ID string.
			completed(creater(bundle.GetMainAsset<GameObject>(), adultAbv.bundle_name));
		};
		Util.AssetBundleLoadAsync(adultAbv, onSucceed, failed);
	}

	private GameObject CreateAdultForRun(GameObject prefabs, string adultName)
	{
		// A missing prefab gives null instead of an instance; on the async path that null is what
		// completed receives.
		if (prefabs == null)
		{
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate(prefabs);

		SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		spriteRenderer.sortingLayerName = "Default";
		spriteRenderer.sortingOrder = 3;
		gameObject.name = adultName;
		Transform rocketEffect = gameObject.transform.Find("RocketEffect");
		SpriteRenderer rocketSpriteRenderer = rocketEffect.GetComponent<SpriteRenderer>();
		rocketSpriteRenderer.sortingLayerName = "Default";
		// The rocket child draws one step above the body (4 against 3) on the same layer, so it
		// appears in front.
		rocketSpriteRenderer.sortingOrder = 4;
		gameObject.AddComponent<AdultRunController>();
		return gameObject;
	}
}
