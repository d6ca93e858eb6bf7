using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Static registry mapping each prefab to its pool; released instances are parked under this
/// object.
/// </summary>
public class PoolContainer : MonoBehaviour {

	/** Container. */
	public static GameObject self;


	/** Pools.*/
	private static Dictionary<GameObject, PrefabPool> pools;


	static PoolContainer() {
	}


	/** Called through the message, when the script instance is being loaded.*/
	private void Awake() {
		self = gameObject;
		// Replaced on every Awake, so pools never survive into a new scene.
		pools = new Dictionary<GameObject, PrefabPool>();
	}

	/** Called when the MonoBehaviour will be destroyed.*/
	private void OnDestroy() {
		if(pools != null) {
			foreach(var pair in pools) {
				pair.Value.Clear();
			}
			pools.Clear();
		}
		pools = null;
		self = null;
	}

	/** Returns prefab-pool based on the specified prefabs.*/
	public static PrefabPool GetPool(GameObject prefabs) {
		// Pools are created lazily on first request; calling before Awake throws because pools is
		// null.
		return !pools.ContainsKey(prefabs) ? CreatePool(prefabs) : pools[prefabs];
	}

	/** Release instance to prefab pool.*/
	public static void ReleaseToPrefabPools(GameObject allocateInstance) {
		if(allocateInstance == null) {
			return;
		}
		allocateInstance.transform.parent = self.transform;
		// Inactive means free: PrefabPool hands out the first inactive instance it finds.
		allocateInstance.SetActive(false);
	}

	/** Destroy objects that has not been activated.*/
	public static void DestroyUnusedObjects() {
		foreach(var pair in pools) {
			pair.Value.DestroyUnusedObjects();
		}
	}


	/** Creates new prefab-pool and add to queue.*/
	private static PrefabPool CreatePool(GameObject prefabs) {
		PrefabPool pool = new PrefabPool();
		pool.source = prefabs;
		pools[prefabs] = pool;
		return pools[prefabs];
	}
}
