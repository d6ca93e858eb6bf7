using System;
using UnityEngine;


public class PrefabPoolReserverList : MonoBehaviour {

	/** Reserving pairs. */
	public ReservePair[] reserveList;


	[Serializable]
	public class ReservePair {
		public GameObject prefabs;
		public int reservedSize;
	}


	/** Called through the message, when the script instance is being loaded.*/
	private void Awake() {
		// Adds one reserver per pair; each then works through its own staggered warm-up.
		foreach(ReservePair pair in reserveList) {
			PrefabPoolReserver reserver = gameObject.AddComponent<PrefabPoolReserver>();
			reserver.prefabs = pair.prefabs;
			reserver.reservedSize = pair.reservedSize;
		}
		Destroy(this);
	}
}
