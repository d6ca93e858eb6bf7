/*
 * Works as a trigger zone: when the local player enters it, it shows a warning guide and, after
 * appearTime seconds, places a pooled meteor prefab ahead of the camera. OnTriggerEnter2D arms the
 * sequence by setting hit, spawnTime and an optional random height. Until spawnTime, Update keeps
 * the guide pinned guidePositionX units right of the camera. Then Spawn positions the instance and
 * the guide is hidden. The same instance is reused on later triggers until ReleaseInstance drops
 * it. ClearGuide hides the guide and cancels a pending spawn.
 */
using System;
using UnityEngine;

public class BattleMeteoSensorController : MonoBehaviour
{
	public string targetTag = "Player";

	public GameObject prefabs;
	public float appearTime = 1.5f;
	public float spawnY;
	public float guidePositionX = 17.5f;
	public Transform guide;

	private GameObject instance;
	private float spawnTime;
	private bool spawned;
	private bool hit;
	private float randomY;

	private bool innerAwaked;
	private bool initialized;
	private BattleSceneController scene;
	private BattleCameraController runCamera;

	// delegates method

	void OnEnable()
	{
		// Forces Initialize on the next Update, which resets hit and spawned and hides both the
		// guide and this object's own renderer.
		this.initialized = false;
	}

	void OnDisable()
	{
		
	}

	void Update()
	{
		if (!this.innerAwaked) {
			this.InnerAwake();
			return;
		} else if (!this.initialized) {
			this.Initialize();
			return;
		}


		// Nothing happens until the local player has triggered the sensor; after Spawn, spawned
		// stays true, so Update idles until the next trigger.
		if (!this.hit) {
			return;
		}

		if (!spawned) {
			if (Time.time >= this.spawnTime) {
				this.Spawn();
				guide.gameObject.SetActive(false);
			} else {
				var position = guide.transform.position;
				position.x = runCamera.transform.position.x + guidePositionX;
				// randomY is only assigned when spawnY is zero, so this sum uses one offset or the
				// other and matches the height Spawn will use.
				position.y = transform.position.y + spawnY + randomY;
				guide.transform.position = position;
			}
			return;
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (!this.initialized) {
			return;
		}

		if (!scene.initialized) {
			return;
		}

		if (other.tag != targetTag) {
			return;
		}

		var controller = other.gameObject.GetComponent<BattlePlayerController>();
		if (!controller || !controller.isMyPlayer) {
			return;
		}
		
		if (scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioPlayer.PlaySE("Alert");
		}

		// Entering at Time.time 10.0 with appearTime 1.5 spawns at 11.5; re-entering before then
		// pushes the spawn back.
		this.spawnTime = Time.time + appearTime;
		this.spawned = false;
		this.hit = true;
		guide.gameObject.SetActive(true);
		if (this.spawnY == 0f) {
			// A random height in [2, 12), shared by the guide and the meteor that follows.
			randomY = UnityEngine.Random.Range(2f,12f);
		}
	}

	private void InnerAwake()
	{
		scene = scene ?? RefCache.Get<BattleSceneController>("BattleSceneController");
		if (!scene) {
			return;
		}

		runCamera = runCamera ?? RefCache.Get<BattleCameraController>("CameraController");
		if (!runCamera) {
			return;
		}

		this.innerAwaked = true;
	}

	private void Initialize()
	{
		hit = false;
		spawned = false;
		instance = null;

		GetComponent<Renderer>().enabled = false;
		guide.gameObject.SetActive(false);
		this.initialized = true;
	}

	private void Spawn()
	{
		var startPosition = runCamera.transform.position;
		// The meteor starts 21 units right of the camera, at the sensor's own y and z; its y is
		// overwritten below.
		startPosition.x += 21.0f;
		startPosition.y = transform.position.y;
		startPosition.z = transform.position.z;

		if (!this.instance) {
			PrefabPool pool = PoolContainer.GetPool(this.prefabs);
			this.instance = pool.AllocateInstance();
			this.instance.transform.parent = this.transform;
		}
		if (!this.instance.activeSelf) {
			this.instance.SetActive(true);
		}
		this.instance.transform.position = startPosition;  
		// The instance is parented to this sensor, so its local y is measured from the sensor's
		// position.
		var position = this.instance.transform.localPosition;
		if (this.spawnY == 0f) {
			position.y = this.randomY;
		} else {
			position.y = this.spawnY;
		}
		this.instance.transform.localPosition = position;
		spawned = true;
	}

	public void ReleaseInstance()
	{
		if (!this.instance) {
			return;
		}
		if (this.instance.activeSelf) {
			this.instance.SetActive(false);
		}
		this.instance = null;
	}

	public void ClearGuide()
	{
		if (this.guide.gameObject.activeSelf) {
			this.guide.gameObject.SetActive(false);
			// Setting spawned cancels a pending Spawn, because Update only spawns while spawned is
			// false.
			this.spawned = true;
		}
	}
}
