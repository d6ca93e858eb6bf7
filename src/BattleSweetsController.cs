/*
 * Controls a placed sweet that players collect. On a catch it hides its renderer, and after
 * waitingRevivalTime seconds it shows again. Each player slot that catches it goes into
 * hittedSlot, so the same player cannot collect it twice before it revives. hitTimer only grows
 * while the sweet is hidden, and catches are accepted only while it is at most overTime, so
 * players touching within that window of the first catch also collect. Revival clears both the
 * slots and hitTimer. The object deactivates behind the exit marker or below y -32.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleSweetsController : MonoBehaviour
{
	public SweetsBase.SweetsType sweetsType;
	public SEType seType;

	public int addFirePoint = 1;

	public Sprite[] effects;

	[Range(0, 100)]
	public float additionalEffectsRate = 0;
	public Sprite[] additionalEffects;

	// ステージごとに一定時間再起動が必要
	private bool initialized;
	private bool innerAwake;
	private bool isDropSweets;

	private BattleSceneController scene;
	private ObjectFollower exiterTrigger;

	/// <summary>
	/// Counts time spent hidden since the last catch; CatchByPlayer resets it.
	/// </summary>
	private float timer = 0.0f;
	private float waitingRevivalTime = 8.0f;

	/// <summary>
	/// Stays 0 while the sweet is visible, so a catch is always allowed then; after a catch it
	/// gives the other players a 0.2 s window.
	/// </summary>
	public float hitTimer = 0;
	public float overTime = 0.2f;

	// 今当たっているプレイヤー
	private List<int> hittedSlot = new List<int>();

	/// <summary>
	/// The renderer's enabled state doubles as the sweet's available state.
	/// </summary>
	private bool rendererFlag {
		get {
			return gameObject.GetComponent<Renderer>().enabled;
		}
	}

	// delegates method

	void OnEnable()
	{
		this.initialized = false;
		// Enabling always shows the sweet again.
		if (!this.rendererFlag) {
			gameObject.GetComponent<Renderer>().enabled = true;
		}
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

		if (Time.timeScale == 0f) {
			return;
		}
		
		Vector3 exiter = this.exiterTrigger.transform.position;
		if (exiter.x > transform.position.x) {
			this.gameObject.SetActive(false);
			return;
		}

		// 取得されてしまっている場合
		if (!this.rendererFlag) {
			this.hitTimer += Time.deltaTime;
			this.timer += Time.deltaTime;
			// With the default 8 s, a sweet caught at t=20 shows again on the first frame after
			// t=28.
			if (this.timer > this.waitingRevivalTime) {
				this.hitTimer = 0;
				this.hittedSlot.Clear();
				this.gameObject.GetComponent<Renderer>().enabled = true;
			}
		}

		if (transform.position.y < -32f) {
			this.gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (this.hitTimer > this.overTime) {
			return;
		}

		if (!this.initialized) {
			return;
		}

		if (other.tag == "Player") {

			var player = other.GetComponent<BattlePlayerController>();
			// Each slot collects at most once per visible cycle.
			if (this.hittedSlot.Contains(player.slot)) {
				return;
			}

			this.hittedSlot.Add(player.slot);
			this.CatchByPlayer(player);
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (this.hitTimer > this.overTime) {
			return;
		}

		if (!this.initialized) {
			return;
		}

		if (other.tag == "Player") {
			
			var player = other.GetComponent<BattlePlayerController>();
			if (this.hittedSlot.Contains(player.slot)) {
				return;
			}

			this.hittedSlot.Add(player.slot);
			this.CatchByPlayer(player);
		}
	}

	private void InnerAwake()
	{
		this.scene = this.scene ?? RefCache.Get<BattleSceneController>("BattleSceneController");
		if (!this.scene) {
			return;
		}

		this.exiterTrigger = this.exiterTrigger ?? RefCache.Get<ObjectFollower>("ExiterTrigger");
		if (!this.exiterTrigger) {
			return;
		}

		var parameter = BattleParameter.instance;
		// A non-positive parameter keeps the 8 s default.
		if (parameter.sweetsRevivalTime > 0) {
			this.waitingRevivalTime = parameter.sweetsRevivalTime;
		}

		// ドロップスイーツに伴うコード
		this.isDropSweets = false;
		this.isDropSweets = this.isDropSweets || this.sweetsType == SweetsBase.SweetsType.DropSweetsLv1;
		this.isDropSweets = this.isDropSweets || this.sweetsType == SweetsBase.SweetsType.DropSweetsLv2;
		this.isDropSweets = this.isDropSweets || this.sweetsType == SweetsBase.SweetsType.DropSweetsLv3;
		this.isDropSweets = this.isDropSweets || this.sweetsType == SweetsBase.SweetsType.DropSweetsLv4;

		// Set before the master data lookup, so a missing row is not retried and the inspector
		// addFirePoint is kept.
		this.innerAwake = true;

		// masterDataから得点演出などの情報のみ取得する
		var sweetsBase = (SweetsBase)GameData.masterData.GetList("sweets_base").Find((Dictionary<string, string> d) => int.Parse(d["id"]) == (int)sweetsType );
		if (sweetsBase == null) {
			return;
		}
		addFirePoint = sweetsBase.add_fire_point;
	}

	private void Initialize()
	{
		this.hitTimer = 0;
		this.hittedSlot.Clear();
		this.initialized = true;
	}

	private void CatchByPlayer(BattlePlayerController player)
	{
		// タッチしたものが死んでいた場合
		if (player.IsDead()) {
			// The slot of a dead player is removed, so that player can still collect the sweet
			// later.
			this.hittedSlot.Remove(player.slot);
			return;
		}

		if (GameData.effectSetting != 0) {
			var generator = player.effect.particleGenerator;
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

			this.scene.AddFirePoint(this.addFirePoint);
			this.scene.CountUpObject(this.ToString());
		}
		// Hides the sweet and restarts the revival countdown; the object itself stays active.
		gameObject.GetComponent<Renderer>().enabled = false;
		this.timer = 0.0f;
	}
}
