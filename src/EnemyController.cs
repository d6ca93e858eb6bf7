/*
 * Runs one enemy's life cycle and its reaction to touching the player. A state machine stepped
 * through UpdateProxy starts in Construct, which waits for shared references and run settings.
 * Refresh and Initialize then re-arm colliders and visuals, and Run is where the trigger handler
 * is installed; disabling forces Stop. The player, scene and camera references are static, so all
 * enemies share them, and any enemy's OnDestroy clears them. On contact the player is hurt,
 * bounces off a flying enemy, or defeats the enemy for score, growth points and a chance of a
 * pooled item drop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviourExtends
{
	/// <summary>
	/// Distance behind the camera along x beyond which RunUpdate deactivates the enemy.
	/// </summary>
	protected const float EnableRangeX = 24.0f;

	public enum ReflectType
	{
		Normal,
		Upper,
		Lower,
	}
	
	public RunSetting.Enemy enemyType;					//< 敵の種類
	public int addScore;								//< 敵を倒した時に増えるスコア加算値
	public int addFirePoint;							//< 敵を倒した時に増える成長ポイント加算値
	public ReflectType reflect;
	public float hoppingForce = 25.5f;					//< 敵を倒した時にプレイヤーが飛ぶ力の強さ
	/// <summary>
	/// Held as a percentage: DropItem divides it by 100 before the roll, so 25 gives a one-in-four
	/// chance per defeat.
	/// </summary>
	[Range(0.0f, 100.0f)]
	public float dropRate;								//< 敵を倒した時にアイテムをドロップする確率
	public Vector2 dropItemVelocity = new Vector2(10.0f, 8.0f);	//< ドロップアイテムの動く初速
	public GameObject[] dropItems;						//< ドロップするアイテム一覧
	public int[] dropRatio;								//< ドロップするアイテムの重み
	public string defaultAnimeName = string.Empty;		//< 初期アニメ名
	public string deadAnimeName = string.Empty;			//< 倒された時のアニメ名
	public GameObject stampEffectPrefabs;				//< 踏まれ時エフェクトのプレハブ
	public GameObject burstEffectPrefabs;				//< 爆発エフェクトのプレハブ
	public GameObject tackleEffectPrefabs;				//< ごっつんエフェクトのプレハブ
	public Vector3 stampEffectPosition;					//< 踏まれ時エフェクトの位置
	public Vector3 burstEffectPosition;					//< 爆発エフェクトの位置
	public Vector3 tackleEffectPosition;				//< ごっつんエフェクトの位置

	protected enum State
	{
		Construct,
		Refresh,
		Initialize,
		Run,
		Stop,
	}

	protected StateMachine<State> stateMachine;
	protected Action<Collider2D> hitAction;
	protected bool constructed;
	protected bool refreshed;

	/// <summary>
	/// A per-type value in the run parameters takes precedence over the inspector addScore.
	/// firePoint below follows the same rule for addFirePoint.
	/// </summary>
	protected int scorePoint
	{
		get
		{
			if (RunParameter.instance.addScore.ContainsKey (enemyType) == false) {
				return this.addScore;
			} else  {
				return RunParameter.instance.addScore [enemyType];
			}
		}
	}


	protected int firePoint
	{
		get
		{
			if (RunParameter.instance.addFirePoint.ContainsKey (enemyType) == false) {
				return this.addFirePoint;
			} else  {
				return RunParameter.instance.addFirePoint [enemyType];
			}
		}
	}
	/// <summary>
	/// ConstructUpdate always looks player up again, but fetches scene and runCamera only while
	/// they are null.
	/// </summary>
	protected static PlayerController player;
	protected static RunSceneController scene;
	protected static CameraController runCamera;
	/// <summary>
	/// Hides the base class's animator. GetAnimator caches the base one, or the Animator on the
	/// child named AnimationSprite when that is null.
	/// </summary>
	public Animator animator { get { return GetAnimator(); } }
	public SpriteRenderer sprite { get { return GetSpriteRenderer(); } }
	private Animator animator___;
	private SpriteRenderer sprite___;





	private void Awake()
	{
		stateMachine = new StateMachine<State>();
		
		stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, ConstructExit);
		stateMachine.Add(State.Refresh, RefreshEnter, RefreshUpdate);
		stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate);
		stateMachine.Add(State.Run, RunEnter, RunUpdate);
		stateMachine.Add(State.Stop);

		stateMachine.SetState(State.Construct);

		UpdateProxy.Add(UpdateImpl);
	}


	/// <summary>
	/// Enter and stay both forward to hitAction. Only RunEnter sets it; the other enter callbacks
	/// and a defeat reset it to null, so contacts at other times do nothing.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D other)
	{
		if (hitAction != null)
		{
			hitAction(other);
		}
	}


	private void OnTriggerStay2D(Collider2D other)
	{
		if (hitAction != null)
		{
			hitAction(other);
		}
	}


	/// <summary>
	/// Does nothing before Awake has built the machine. An enemy whose construction finished goes
	/// straight to Refresh, while one that never finished repeats Construct.
	/// </summary>
	private void OnEnable ()
	{
		if (stateMachine == null)
		{
			return;
		}

		stateMachine.SetState(constructed ? State.Refresh : State.Construct);

		UpdateProxy.Add(UpdateImpl);
		EnemyContainers.Add(this);
	}


	private void OnDisable()
	{
		if (stateMachine != null)
		{
			// Update is called at once because UpdateImpl is unregistered next, and nothing else
			// steps this machine while the enemy is disabled.
			stateMachine.SetState(State.Stop);
			stateMachine.Update();

			UpdateProxy.Remove(UpdateImpl);
			EnemyContainers.Remove(this);
		}
		gameObject.SetActive (false);
	}


	/// <summary>
	/// Clears the shared references for every enemy, so the next Construct or Refresh looks them up
	/// again.
	/// </summary>
	private void OnDestroy()
	{
		player = null;
		scene = null;
		runCamera = null;
	}


	private void UpdateImpl()
	{
		stateMachine.Update();
	}


	protected void ConstructEnter()
	{
		hitAction = null;
	}


	/// <summary>
	/// Polled each frame until everything is ready. The references and animator must exist and the
	/// scene must report initialized. Outside the tutorial, the run's effect parameters must also
	/// be loaded.
	/// </summary>
	protected void ConstructUpdate()
	{
		player = RefCache.Get<PlayerController>("PlayerController");
		scene = scene ?? RefCache.Get<RunSceneController>("RunSceneController");
		runCamera = runCamera ?? RefCache.Get<CameraController>("CameraController");

		if (player == null || scene == null || runCamera == null || animator == null)
		{
			return;
		}

		if (scene.initialized == false)
		{
			return;
		}

		if (!scene.tutorialFlag && RunParameter.instance.effectparams == null)
		{
			return;
		}

		stateMachine.SetState(State.Refresh);
	}


	/// <summary>
	/// Runs on any exit from Construct, including a forced Stop, so readiness is checked again
	/// here. constructed becomes true only when every check passes, and that requires effect
	/// parameters even in the tutorial.
	/// </summary>
	protected void ConstructExit()
	{
		if (player == null || scene == null || runCamera == null || animator == null)
		{
			return;
		}

		if (scene.initialized == false)
		{
			return;
		}

		if (RunParameter.instance.effectparams == null)
		{
			return;
		}
		if (!scene.tutorialFlag) {
			ApplyDropRateFromRunSettings ();
			ApplyDropRatioFromRunSettings ();
			ApplyDropRateFromSkillEffect ();
		}
		constructed = true;
	}


	protected void RefreshEnter()
	{
		hitAction = null;
	}


	/// <summary>
	/// The resurrection branch runs once per component, guarded by refreshed. After the scene
	/// reports a resurrection, the player is fetched again and the drop settings are reapplied. A
	/// failed lookup is retried on the next frame.
	/// </summary>
	protected void RefreshUpdate()
	{
		if (!refreshed && scene != null && scene.resurrected)
		{
			player = RefCache.Get<PlayerController>("PlayerController");
			refreshed = player != null;

			if (!refreshed)
			{
				return;
			}
			ApplyDropRateFromRunSettings ();
			ApplyDropRatioFromRunSettings ();
			ApplyDropRateFromSkillEffect ();
		}

		if (player == null || scene == null || runCamera == null || animator == null)
		{
			return;
		}

		stateMachine.SetState(State.Initialize);
	}


	protected void InitializeEnter()
	{
		hitAction = null;
	}


	/// <summary>
	/// Undoes a defeat: the colliders turned off in HitOtherObject are re-enabled, the default
	/// animation replays at normal speed, and the tint is reset.
	/// </summary>
	protected void InitializeUpdate()
	{
		foreach (var collider2D in collider2Ds)
		{
			collider2D.enabled = true;
		}
		animator.Play(defaultAnimeName);
		animator.speed = 1.0f;
		sprite.color = Color.white;

		stateMachine.SetState(State.Run);
	}


	protected void RunEnter()
	{
		hitAction = HitOtherObject;
	}


	protected void RunUpdate()
	{
		if (player == null || scene == null || runCamera == null || animator == null)
		{
			return;
		}

		var cameraPosition = runCamera.transform.position;
		// For example, with the camera at x 100, an enemy at x 75 is 25 behind, which exceeds 24.
		// It is deactivated, which also runs OnDisable.
		if (cameraPosition.x - transform.position.x > EnableRangeX)
		{
			gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Called on both trigger enter and stay, but it clears hitAction at the end, so each enemy
	/// is defeated at most once per Run.
	/// </summary>
	protected virtual void HitOtherObject(Collider2D other)
	{
		if (other.tag.Equals("Player") == false)
		{
			return;
		}

		if (player.IsDead())
		{
			return;
		}

		// A dashing player defeats the enemy without harm. A grounded player is hurt unless
		// invincible to this enemy type, and the enemy still dies unless that hit killed the
		// player.
		if (player.isDashMode)
		{
			AudioPlayer.PlaySE("Tackle");
		}
		else if (player.isGrounded)
		{
			if (!player.GetEnemyInvincible(enemyType)) {
				player.Damage ();
			}
			InstantiateTackleEffect();

			if (player.IsDead()) {
				return;
			}
			AudioPlayer.PlaySE("Tackle");
		}
		else
		{
			// Here the player is airborne, so feet starts true and a non-flying enemy is always
			// stomped. Only the three flying types consult reflect.
			bool feet = !player.isGrounded;

			// 飛行触覚フラグ(Trueの場合のみ上から踏めない)
			bool flying = false;

			// 空中から | 下から 下から判定
			if (enemyType == RunSetting.Enemy.FlyingEnemy || enemyType == RunSetting.Enemy.FlyingRedEnemy || enemyType == RunSetting.Enemy.FlyingYellowEnemy) {
				// FlyingEnemyの場合は上からでも触られるようにすると大変そうなので上から下りてきた場合にしか踏まれない場合にする.
				if(reflect == ReflectType.Normal) {
					// Normal allows a stomp only while the player is falling; Upper always allows
					// one and Lower never does.
					feet = player.isFalling;
				}
				if (reflect == ReflectType.Upper) {
					feet = true;
				}
				if (reflect == ReflectType.Lower) {
					feet = false;
				}

				// 飛行触覚フラグは、踏めない側にした場合
				flying = !feet;
			}

			// 飛行触覚フラグがTrueの場合は、ごっつん音を鳴らして触られないにする
			if (flying) {
				AudioPlayer.PlaySE ("HeadButt");

				Vector2 playerVelocity = player.GetComponent<Rigidbody2D> ().velocity;
				// The player is pushed down at a vertical speed of -8 while keeping horizontal
				// speed. The early return leaves the enemy alive and its handler armed, so
				// continued overlap repeats this.
				playerVelocity.y = -8.0f;

				player.GetComponent<Rigidbody2D> ().velocity = playerVelocity;
				return;
			// 踏まれた場合
			} else if (feet) {
				player.Hop(hoppingForce);
				InstantiateStampEffect();
			}
		}
		
		// From here on the enemy is defeated, so it awards score, growth points and a possible drop
		// in every branch that reaches this line.
		scene.AddScore(scorePoint, string.Format("{0}(Enemy)", ToString()), enemyType);
		scene.AddFirePoint(firePoint);
		DropItem();
		
		animator.Play(deadAnimeName);
		InstantiateBurstEffect();
		
		// With the colliders off, no further trigger events arrive until InitializeUpdate turns
		// them back on.
		foreach (var collider2D in collider2Ds)
		{
			collider2D.enabled = false;
		}

		hitAction = null;
	}


	/// <summary>
	/// Each effect helper takes an instance from the prefab's pool and places it at the enemy's
	/// position plus the matching offset. A missing prefab means no effect.
	/// </summary>
	protected void InstantiateTackleEffect()
	{
		if (tackleEffectPrefabs == null)
		{
			return;
		}
		var poolObject = PoolContainer.GetPool(tackleEffectPrefabs).AllocateInstance();
		poolObject.transform.position = transform.position + tackleEffectPosition;
	}


	protected void InstantiateStampEffect()
	{
		if (stampEffectPrefabs == null)
		{
			return;
		}
		var poolObject = PoolContainer.GetPool(stampEffectPrefabs).AllocateInstance();
		poolObject.transform.position = transform.position + stampEffectPosition;
	}


	protected void InstantiateBurstEffect()
	{
		if (burstEffectPrefabs == null)
		{
			return;
		}
		var poolObject = PoolContainer.GetPool(burstEffectPrefabs).AllocateInstance();
		poolObject.transform.position = transform.position + burstEffectPosition;
	}


	/// <summary>
	/// On a successful roll, the weights in dropRatio pick an index into the parallel dropItems
	/// array, and -1 means no item. The item is placed at the enemy and launched with
	/// dropItemVelocity.
	/// </summary>
	protected void DropItem()
	{
		if (Util.TrueOrFalse(dropRate / 100.0f))
		{
			var itemIndex = Util.RandomSelectIndex(dropRatio);
			if (itemIndex == -1)
			{
				return;
			}
			var dropItem = PoolContainer.GetPool(dropItems[itemIndex]).AllocateInstance();
			dropItem.transform.position = transform.position;
			dropItem.GetComponent<Rigidbody2D>().velocity = dropItemVelocity;
		}
	}


	/// <summary>
	/// Replaces dropRate with the run's per-type value divided by 100. Enemy types without an entry
	/// keep their current rate.
	/// </summary>
	protected void ApplyDropRateFromRunSettings()
	{
		if (!RunParameter.instance.dropRate.ContainsKey (enemyType)) {
			return;
		}
		dropRate = RunParameter.instance.dropRate [enemyType] / 100.0f;
	}


	/// <summary>
	/// Applies the drop ratio from the run settings.
	/// </summary>
	protected void ApplyDropRatioFromRunSettings()
	{
		if (!RunParameter.instance.itemWeight.ContainsKey (enemyType)) {
			return;
		}
		// Each drop kind writes a fixed slot, from Lv1 at index 0 to Grilled at index 11.
		// dropRatio must therefore be long enough for every slot written and ordered like
		// dropItems. Kinds without an entry keep their inspector weight.
		var weights = RunParameter.instance.itemWeight [enemyType];
		if (weights.ContainsKey (RunSetting.DropSweets.Lv1)) {
			dropRatio [0] = weights [RunSetting.DropSweets.Lv1];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.Lv2)) {
			dropRatio [1] = weights [RunSetting.DropSweets.Lv2];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.Lv3)) {
			dropRatio [2] = weights [RunSetting.DropSweets.Lv3];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.Lv4)) {
			dropRatio [3] = weights [RunSetting.DropSweets.Lv4];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.GemLv1)) {
			dropRatio [4] = weights [RunSetting.DropSweets.GemLv1];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.GemLv2)) {
			dropRatio [5] = weights [RunSetting.DropSweets.GemLv2];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.GemLv3)) {
			dropRatio [6] = weights [RunSetting.DropSweets.GemLv3];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.RedPant)) {
			dropRatio [7] = weights [RunSetting.DropSweets.RedPant];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.DropMedalLv1)) {
			dropRatio [8] = weights [RunSetting.DropSweets.DropMedalLv1];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.DropMedalLv2)) {
			dropRatio [9] = weights [RunSetting.DropSweets.DropMedalLv2];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.DropMedalLv3)) {
			dropRatio [10] = weights [RunSetting.DropSweets.DropMedalLv3];
		}
		if (weights.ContainsKey (RunSetting.DropSweets.Grilled)) {
			dropRatio [11] = weights [RunSetting.DropSweets.Grilled];
		}
	}


	/// <summary>
	/// Adds the skill bonus, divided by 100, to the current rate and caps it at 100. It must run
	/// after ApplyDropRateFromRunSettings, which overwrites dropRate outright.
	/// </summary>
	protected void ApplyDropRateFromSkillEffect()
	{
		if (!RunParameter.instance.skillEffect.ContainsKey(EffectBase.Type.RateUp_DropSweets))
		{
			return;
		}
		this.dropRate += RunParameter.instance.skillEffect[EffectBase.Type.RateUp_DropSweets] / 100.0f;
		if (this.dropRate > 100.0f) {
			this.dropRate = 100.0f;
		}
	}


	protected Animator GetAnimator()
	{
		if (animator___ == null) {
			animator___ = base.animator != null ? base.animator : transform.Find ("AnimationSprite").GetComponent<Animator> ();
		}
		return animator___;
	}


	/// <summary>
	/// Prefers a SpriteRenderer on this object and falls back to the one on the AnimationSprite
	/// child. The result is cached while Unity reports it as alive.
	/// </summary>
	protected SpriteRenderer GetSpriteRenderer ()
	{
		if (sprite___ == null) {
			sprite___ = GetComponent<SpriteRenderer> ();
			sprite___ = sprite___ != null ? sprite___ : transform.Find ("AnimationSprite").GetComponent<SpriteRenderer> ();
		}
		return sprite___;
	}
}
