/*
 * Spawns a burst of pooled sweets above the camera view after StartSweetsMode is called.
 * StartSweetsMode sets how many sweets to spawn and which slice of the sweets array to draw from,
 * and spreads the spawns over duration. Update then creates one sweet per interval at a random x
 * between the camera and startPositionInterval ahead, at height 15. When the count runs out, it
 * calls EndSweetsMode.
 */
using System;
using UnityEngine;

public class SweetsFactory : MonoBehaviour
{
	public GameObject prefabs;
	public float startPositionInterval = 60;
	public Vector3 startPosition = Vector3.zero;
	public GameObject[] sweets;
	public float duration = 10;

	private BattleSweetsController battleSweets;
	private BoxSweetsController boxSweets;
	private bool innerAwake;
	private bool sweetsMode;
	private GameObject instance;
	private PrefabPool pool;
	private int factoryCount;
	private float factoryInterval = 0.5f;
	private float timer;
	private int minID;
	private int maxID;
	private BattleCameraController runCamera;

	// delegates method

	void Update()
	{
		if (!innerAwake) {
			InnerAwake();
			return;
		}

		if (!sweetsMode) {
			return;
		}

		this.timer += Time.deltaTime;
		if (timer < factoryInterval) {
			return;
		}

		// Because of the >= 0 check, count+1 sweets are made. With count 4 and duration 10, the
		// interval is 2.5, so sweets spawn at 2.5, 5, 7.5, 10 and 12.5 s, and the mode ends at 15
		// s.
		if (factoryCount >= 0) {
			SweetsCreate();
			--factoryCount;
			timer = 0;
		} else {
			EndSweetsMode();
		}
	}

	private void SweetsCreate()
	{
		// Integer Random.Range excludes maxID, so Candy picks indices 3 to 5; with min and max
		// both 0, it returns 0.
		var index = UnityEngine.Random.Range(this.minID, this.maxID);

		this.ChangeSweetsObject(this.sweets[index]);
		// prefabs keeps its previous value when the chosen entry is null, and stays null if none
		// was ever set.
		if (!this.prefabs) {
			return;
		}

		var cameraPosition = runCamera.transform.position;
		float xPosition = UnityEngine.Random.Range(cameraPosition.x, runCamera.transform.position.x + this.startPositionInterval);
		this.startPosition = new Vector3(xPosition, 15.0f);
		pool = PoolContainer.GetPool(this.prefabs);
		instance = pool.AllocateInstance();
		// Each instance is parented to the factory.
		instance.transform.parent = transform;
		instance.transform.position = this.startPosition;

		return;
	}

	public void ChangeSweetsObject(GameObject obj)
	{
		if (obj == null) {
			return;
		}

		prefabs = obj;
	}

	public void StartSweetsMode(int count, BattleItemRatio.ItemID itemID)
	{
		this.factoryCount = count;
		this.ChangeSweetsID(itemID);
		this.timer = 0;
		// A count of zero makes this float division infinite, so the timer never reaches the
		// interval: nothing spawns and the mode never ends by itself.
		this.factoryInterval = this.duration / count;
		this.sweetsMode = true;
	}

	private void ChangeSweetsID(BattleItemRatio.ItemID itemID)
	{
		this.minID = 0;
		this.maxID = 0;
		// An item ID not listed here leaves both bounds at 0, so only sweets[0] is used.
		switch (itemID) {
			case BattleItemRatio.ItemID.AllSweetsL:
			case BattleItemRatio.ItemID.AllSweetsS:
				this.minID = 0;
				this.maxID = 11;
				break;
			case BattleItemRatio.ItemID.ConfeitoL:
			case BattleItemRatio.ItemID.ConfeitoS:
				this.minID = 0;
				this.maxID = 3;
				break;
			case BattleItemRatio.ItemID.CandyL:
			case BattleItemRatio.ItemID.CandyS:
				this.minID = 3;
				this.maxID = 6;
				break;
			case BattleItemRatio.ItemID.CookieL:
			case BattleItemRatio.ItemID.CookieS:
				this.minID = 6;
				this.maxID = 7;
				break;
			case BattleItemRatio.ItemID.DonutL:
			case BattleItemRatio.ItemID.DonutS:
				this.minID = 7;
				this.maxID = 9;
				break;
			case BattleItemRatio.ItemID.CakeL:
			case BattleItemRatio.ItemID.CakeS:
				this.minID = 9;
				this.maxID = 11;
				break;
		}
	}

	public void EndSweetsMode()
	{
		this.sweetsMode = false;
	}

	private void InnerAwake()
	{
		this.runCamera = RefCache.Get<BattleCameraController>("CameraController");
		if (!this.runCamera) {
			return;
		}
		
		this.innerAwake = true;
	}
}
