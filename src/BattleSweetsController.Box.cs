/*
 * Moves a sweet in a straight line from its spawn point toward a randomized offset while it spins,
 * and lets a player catch it for fire points. InnerAwake finds the scene, camera and exit marker,
 * and reads add_fire_point from master data. Initialize reruns on each enable: it records the
 * start point and blurs the goal within goalPositionBlur. Update moves the sweet each frame and
 * deactivates it when it falls behind the exit marker, drops below y -32, or finishes its
 * duration. A catch plays effects, and for the local player also sound and score, then deactivates
 * the sweet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoxSweetsController : MonoBehaviour
{
	public SweetsBase.SweetsType sweetsType;
	public SEType seType;
	public int addFirePoint = 1;
	public float duration = 1.0f;

	public float goalPositionBlur = 10;
	public Vector3 goalPosition = new Vector3(-30.0f, -20.0f);

	public Sprite[] effects;

	[Range(0, 100)]
	public float additionalEffectsRate = 0;
	public Sprite[] additionalEffects;

	private float elapsed;

	private bool initialized;
	private bool innerAwake;
	private bool hitTrigger;

	private BattleSceneController scene;
	private ObjectFollower exiterTrigger;
	private BattleCameraController runCamera;

	private Vector3 startPosition = Vector3.zero;
	/// <summary>
	/// Keeps the inspector goal so that each Initialize blurs from the same base instead of
	/// stacking offsets.
	/// </summary>
	private Vector3 baseGoalPosition = Vector3.zero;

	// delegates method

	void OnEnable()
	{
		this.initialized = false;
		gameObject.SetActive(true);
	}

	void OnDisable()
	{
		// 非アクティブになるときに座標のみセット
		transform.position = Vector3.zero;

		if (gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
    }

    void Update()
    {
		if (!this.innerAwake) {
			this.InnerAwake();
			return;
		} else if (!this.initialized) {
			this.Initialize();
			return;
		}

		// While the game is paused (timeScale zero), both movement and elapsed are frozen.
		if (Time.timeScale == 0f) {
			return;
		}

		Vector3 exiter = this.exiterTrigger.transform.position;
		// A sweet left of the exit marker's x is deactivated.
		if (exiter.x > transform.position.x) {
			this.gameObject.SetActive(false);
			return;
		}

		if (transform.position.y < -32f) {
			this.gameObject.SetActive(false);
		}

		// With elapsed 0.5 and duration 1.0, factor is 0.5: the sweet sits at the start plus half
		// of goalPosition, rotated 540 degrees. Deactivation here does not return, so this frame
		// still moves the sweet.
		var factor = this.elapsed / this.duration;
		if (factor > 1.0f) {
			this.gameObject.SetActive(false);
		}

		var mPosition = Easing.Apply(Vector3.zero, this.goalPosition, factor, Easing.Type.Linear) + this.startPosition;
		mPosition.z = 0;
		transform.position = mPosition;
		// Three full turns (1080 degrees) over the whole flight.
		var angle = Easing.Apply(0.0f, 360.0f * 3, factor, Easing.Type.Linear);
		transform.rotation = Quaternion.Euler(0, 0, angle);
		this.elapsed += Time.deltaTime;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// hitTrigger stops Enter and Stay from both catching the sweet during the same contact.
		if (this.hitTrigger) {
			return;
		}

		if (!this.initialized) {
			return;
		}

		if (other.tag == "Player") {
			hitTrigger = true;
			var player = other.GetComponent<BattlePlayerController>();

			this.CatchByPlayer(player);
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (this.hitTrigger) {
			return;
		}

		if (!this.initialized) {
			return;
		}

		if (other.tag == "Player") {
			hitTrigger = true;
			var player = other.GetComponent<BattlePlayerController>();
			this.CatchByPlayer(player);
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

		exiterTrigger = exiterTrigger ?? RefCache.Get<ObjectFollower>("ExiterTrigger");
		if (!exiterTrigger) {
			return;
		}

		this.innerAwake = true;
		this.baseGoalPosition = this.goalPosition;

		// masterDataから得点演出などの情報のみ取得する
		var sweetsBase = (SweetsBase)GameData.masterData.GetList("sweets_base").Find((Dictionary<string, string> d) => int.Parse(d["id"]) == (int)sweetsType);
		// If master data has no row for this sweetsType, the inspector addFirePoint is kept;
		// innerAwake is already set, so the lookup is not retried.
		if (sweetsBase == null) {
			return;
		}
		addFirePoint = sweetsBase.add_fire_point;
	}

	private void Initialize()
	{
		this.hitTrigger = false;
		this.elapsed = 0;

		this.startPosition = transform.position;
		// The offset lies within a radius of goalPositionBlur; an offset of (3, -5) turns the base
		// (-30, -20) into the goal (-27, -25).
		var range = UnityEngine.Random.insideUnitCircle * this.goalPositionBlur;
		this.goalPosition = new Vector3(range.x, range.y) + this.baseGoalPosition;

		this.initialized = true;
	}

	private void CatchByPlayer(BattlePlayerController player)
	{
		// タッチしたものが死んでいた場合
		if (player.IsDead()) {
			// For a dead player, hitTrigger is cleared again so that another player still in
			// contact can catch the sweet through OnTriggerStay2D.
			this.hitTrigger = false;
			return;
		}

		if (GameData.effectSetting != 0) {
			var generator = player.effect.particleGenerator;
			// Effects are generated in reverse array order.
			for (int i = this.effects.Length - 1; i >= 0; --i) {
				generator.Generate(this.effects[i]);
			}

			// additionalEffectsRate is a percentage: 2.5 becomes 250 out of 10000, a 2.5% chance.
			int rate = Mathf.FloorToInt(this.additionalEffectsRate * 100.0f);
			if (UnityEngine.Random.Range(0, 10000) < rate) {
				generator.Generate(this.additionalEffects[UnityEngine.Random.Range(0, this.additionalEffects.Length)]);					
			}
		}

		if (player.isMyPlayer) {
			if (scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
				switch (seType) {
					case SEType.S:
						AudioPlayer.PlaySingleSE("SweetsS");
						break;
					case SEType.M:
						AudioPlayer.PlaySingleSE("SweetsM");
						break;
					case SEType.L:
						AudioPlayer.PlaySingleSE("SweetsL");
						break;
					case SEType.LL:
						AudioPlayer.PlaySingleSE("SweetsLL");
						break;
				}
			}
			// Only the local player scores and is counted; other players only cause the effects
			// and the removal.
			this.scene.AddFirePoint(this.addFirePoint);
			this.scene.CountUpObject(this.ToString());
		}
		this.gameObject.SetActive(false);
		this.hitTrigger = false;
	}
}
