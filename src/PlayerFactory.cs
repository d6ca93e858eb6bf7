/*
 * Builds player GameObjects from a per-ID prefab in three forms: a running player with a
 * PlayerController, shared physics material and continuous collision; a menu player without its
 * Rigidbody2D; and a battle player with an overhead tag and a BattlePlayerController. Each public
 * entry point pairs one loader with one of the three private builders, passed as a PlayerCreater
 * delegate. Synchronous loads read Resources. Asynchronous loads fetch an asset bundle described
 * by master data and pass the built player to the Completed callback.
 */
using UnityEngine;


public class PlayerFactory : MonoBehaviour {

	/** Player effect prefabs. */
	public GameObject playerEffectPrefabs;
	/** Player physics material. */
	public PhysicsMaterial2D playerMaterial;


	/** Player creater.*/
	private delegate GameObject PlayerCreater(GameObject prefabs, string cosplayName);
	/** Created player.*/
	public delegate void Completed(GameObject instance);

	/** Base url for asset bundle.*/
	private string baseURL {
		get { return Config.Get("Url", "AssetBundle"); }
	}


	/** Create player.*/
	public GameObject Create(int cosplayID) {
		return CreatePlayerSync(cosplayID, CreatePlayerForRun);
	}
	/** Create player for title menu.*/
	public GameObject CreateMenu(int cosplayID) {
		return CreatePlayerSync(cosplayID, CreatePlayerForMenu);
	}
	/** Create player for battle.*/
	public GameObject CreateBattle(int cosplayID) {
		return CreatePlayerSync(cosplayID, CreatePlayerForBattle);
	}


	/** Create player asynchronously.*/
	public void CreateAsync(int cosplayID, Completed completed, AssetLoader.Failed failed) {
		CreatePlayerAsync(cosplayID, CreatePlayerForRun, completed, failed);
	}
	/** Create player asynchronously for title menu.*/
	public void CreateMenuAsync(int cosplayID, Completed completed, AssetLoader.Failed failed) {
		CreatePlayerAsync(cosplayID, CreatePlayerForMenu, completed, failed);
	}
	/** Create player asynchronously for battle.*/
	public void CreateBattleAsync(int cosplayID, Completed completed, AssetLoader.Failed failed) {
		CreatePlayerAsync(cosplayID, CreatePlayerForBattle, completed, failed);
	}


	/** Create player synchronously.*/
	private GameObject CreatePlayerSync(int cosplayID, PlayerCreater creater) {
		// For example, cosplayID 1003 loads "Prefabs/Players/Player1003"; if that returns null,
		// the Player1000 prefab is used, but the name given to the builder stays "Player1003".
		string cosplayName = string.Format("Player{0}", cosplayID);
		GameObject prefabs = Resources.Load<GameObject>(string.Format("Prefabs/Players/{0}", cosplayName));
		prefabs = prefabs ?? Resources.Load<GameObject>("Prefabs/Players/Player1000");
		return creater(prefabs, cosplayName);
	}


	/** Create player asynchronously.*/
	private void CreatePlayerAsync(int cosplayID, PlayerCreater creater, Completed completed, AssetLoader.Failed failed) {
		/* Load default prefabs resource. */
		if(cosplayID == 1000) {
			// ID 1000 never touches asset bundles: it is built from Resources, and completed runs
			// before this method returns.
			completed(CreatePlayerSync(cosplayID, creater));
			return;
		}
		/* Get parameters from the master data. */
		AssetBundleVersion abv = GameData.masterData.GetAssetBundleVersion(string.Format("Player{0}", cosplayID));
		/* Load asynchronously. */
		AssetLoader.Succeed succeed = delegate(AssetBundle bundle, bool fromCache) {
			// Here the name comes from the bundle name with "player" replaced by "Player", not
			// from cosplayID, and completed runs before the version is saved.
			completed(creater(bundle.GetMainAsset<GameObject>(), abv.bundle_name.Replace("player", "Player")));
			// The downloaded version is recorded only when the bundle did not come from the cache.
			if(fromCache == false) {
				GamePlayerPrefs.SaveDictValue(
					GamePlayerPrefs.AssetBundleDownloadType1,
					abv.bundle_name,
					abv.version.ToString()
				);
			}
		};
		// failed goes straight to the loader; succeed keeps abv, creater and completed until the
		// load finishes.
		Util.AssetBundleLoadAsync(abv, succeed, failed);
	}


	/** Create player synchronously.*/
	private GameObject CreatePlayerForRun(GameObject prefabs, string cosplayName) {
		GameObject player = Instantiate(prefabs) as GameObject;
		player.name = cosplayName;
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		// Find expects a SpriteBase/Sprite child holding a SpriteRenderer; without one, the next
		// line throws.
		Transform sprite = player.transform.Find("SpriteBase/Sprite");
		sprite.GetComponent<SpriteRenderer>().sortingLayerName = "Player";
		GameObject playerEffect = Instantiate(playerEffectPrefabs) as GameObject;
		playerEffect.name = "PlayerEffectController";
		// Parenting first and then setting the world position puts the effect at the player's
		// origin.
		playerEffect.transform.parent = player.transform;
		playerEffect.transform.position = player.transform.position;
		player.AddComponent<PlayerController>();
		Collider2D[] cols = player.GetComponents<Collider2D>();
		foreach(Collider2D col in cols) {
			// Every collider gets the same PhysicsMaterial2D asset through sharedMaterial.
			col.sharedMaterial = playerMaterial;
		}
		Rigidbody2D rigidbody = player.GetComponent<Rigidbody2D>();
		// Continuous detection keeps a fast player from passing through thin colliders between
		// physics steps.
		rigidbody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		return player;
	}
	/** Create player for title menu.*/
	private GameObject CreatePlayerForMenu(GameObject prefabs, string cosplayName) {
		GameObject player = Instantiate(prefabs) as GameObject;
		// Destroy is deferred, so the Rigidbody2D is still attached when this method returns and
		// is removed later in the frame.
		Destroy(player.GetComponent<Rigidbody2D>());
		// The menu player is always named "Player", whatever the cosplay ID.
		player.name = "Player";
		Transform sprite = player.transform.Find("SpriteBase/Sprite");
		sprite.GetComponent<SpriteRenderer>().sortingLayerName = "Player";
		return player;
	}
	/** Create player for battle.*/
	private GameObject CreatePlayerForBattle(GameObject prefabs, string cosplayName) {
		GameObject player = Instantiate(prefabs) as GameObject;
		player.name = cosplayName;
		GameObject playerEffect = Instantiate(playerEffectPrefabs) as GameObject;
		playerEffect.name = "PlayerEffectController";
		playerEffect.transform.parent = player.transform;
		playerEffect.transform.position = player.transform.position;
		GameObject playerTag = Instantiate(Resources.Load<GameObject>("Prefabs/Battle/PlayerTag")) as GameObject;
		playerTag.name = "PlayerTag";
		playerTag.transform.parent = player.transform;
		// The tag sits 3.8 units above the player's origin in local space, so it follows the
		// player.
		playerTag.transform.localPosition = new Vector3(0, 3.8f, 0);
		player.AddComponent<BattlePlayerController>();
		Collider2D[] cols = player.GetComponents<Collider2D>();
		foreach(Collider2D col in cols) {
			col.sharedMaterial = playerMaterial;
		}
		Transform sprite = player.transform.Find("SpriteBase/Sprite");
		sprite.GetComponent<SpriteRenderer>().sortingLayerName = "Player";
		Rigidbody2D rigidbody = player.GetComponent<Rigidbody2D>();
		rigidbody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		return player;
	}
}
