using UnityEngine;
using System;
using System.Collections.Generic;


/* PrefabPool类.
避免GameObject的头次生成时的负荷，缓存会被再利用的游戏对象实例。
管理未使用实例的再利用与必要时的新实例生成。
因为是附属于特定的prefab，需要注意的情况有同一池中的各个游戏对象均有相同的类型及组配置。
不先删除不需要的实例会造成内存溢出。*/
public class PrefabPool {

	// prefab存储
	public GameObject source;
	// 实例存储
	private List<GameObject> store = new List<GameObject>();
	
    /** Set store capacity. */
	public void SetCapacity(int reservedSize) {
		if(store.Capacity < reservedSize) {
			// Rounded up to a power of two, e.g. 20 reserves 32.
			store.Capacity = Mathf.NextPowerOfTwo(reservedSize);
		}
	}

    /** Clear. */
	public void Clear() {
		store.Clear();
		store = null;
		source = null;
	}

    /** Allocates prefab instance. */
	public GameObject AllocateInstance() {
		// If new instance could not be allocate.
		return InstantiateFromStore() ?? InstantiateFromHeap();
	}

    /** Release Instance. */
	public void ReleaseInstance(GameObject allocateInstance) {
		PoolContainer.ReleaseToPrefabPools(allocateInstance);
	}

    /** Release all instances. */
	public void ReleaseInstanceAll() {
		for(int i = (store.Count - 1); i >= 0; i--) {
			PoolContainer.ReleaseToPrefabPools(store[i]);
		}
	}
	
    /** Destroy unused objects. */
	public void DestroyUnusedObjects() {
		for(int i = (store.Count - 1); i >= 0; i--) {
			if((store[i] != null) && !store[i].activeSelf) {
				UnityEngine.Object.Destroy(store[i]);
				store[i] = null;
			}
		}
		// Destroy is deferred, so slots are nulled first and then compacted in a single pass.
		store.RemoveAll(o => o == null);
	}


    /** Instantiates from store. */
	private GameObject InstantiateFromStore() {
		// Destroyed instances left in the store make activeSelf throw here, so
		// DestroyUnusedObjects must compact first.
		GameObject instance = store.Find(o => !o.activeSelf);
		if(instance == null) {
			return null;
		}
		instance.SetActive(true);
		return instance;
	}

    /** Instanatiates from heap. */
	private GameObject InstantiateFromHeap() {
		GameObject instance = UnityEngine.Object.Instantiate(source) as GameObject;
		if(instance == null) {
			return null;
		}
		store.Add(instance);
		instance.SetActive(true);
		return instance;
	}
}
