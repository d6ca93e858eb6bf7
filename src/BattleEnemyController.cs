/*
 * Resolves player contacts with a respawning enemy. InnerAwake caches the scene and Animator, and
 * it applies revival time and drop settings from BattleParameter, keyed by an enemy type read from
 * the object's text name. Initialize resets state on each enable. OnTriggerEnter2D decides, from
 * the player's dash, grounded and falling state, whether the player is damaged, bounced down or
 * bounced up. Every path except a player death or a headbutt ends with the enemy defeated:
 * renderer hidden and dead animation played. Update then revives it after waitingRevivalTime.
 * hittedSlot limits each player slot to one resolution per life.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

//==================================================
/// <summary>
/// 敵の制御クラス
/// </summary>
//==================================================
public class BattleEnemyController : MonoBehaviour
{
	/// <summary>
	/// Used only for FlyingEnemy types. Upper and Lower force the player to count as above or
	/// below, and Normal uses the player's falling state.
	/// </summary>
	public ReflectType reflect;

	public enum ReflectType : int { Normal = 0, Upper, Lower };

	//! ドロップアイテム
	[SerializeField] [Range(0f,100f)] public float dropRate;
	/// <summary>
	/// Parallel to dropRatio. The weight at index i selects dropItems[i].
	/// </summary>
	[SerializeField] public GameObject[] dropItems;

	//! ドロップ比率からランダム出現
	public int[] dropRatio;

	//! 敵撃破時に射出するオブジェクト
    [SerializeField] public GameObject stampEffectPrefabs;
    [SerializeField] public GameObject burstEffectPrefabs;
	
    [SerializeField] public GameObject tackleEffectPrefabs;

    /// <summary>
    /// These offsets are added to the enemy position when each effect is spawned.
    /// </summary>
    [SerializeField] public Vector3 stampEffectPosition;
    [SerializeField] public Vector3 burstEffectPosition;
    [SerializeField] public Vector3 tackleEffectPosition;

	//! Player着地で跳ねる遠さ
	public float hoppingForce = 25.5f;

	//! ドロップアイテムの射出速度
	public Vector2 dropItemVelocity = new Vector2(10, 8);

	//! デフォルトアニメーション名
	public string defaultAnimeName = string.Empty;

	//! 死亡アニメーション名
	public string deadAnimeName = string.Empty;

    private Animator anime;

	private bool innerAwaked = false;
	private bool initialized = false;

    private BattleSetting.Enemy enemyType;

	//! ゲームシーン力
	private BattleSceneController scene;

	//! 敵復活タイマー
	private float timer = 0;

	//! プレイヤーにより撃破されたらtrue
	public bool dead = false;

	/// <summary>
	/// Grows only while dead. Contacts are accepted only while it is at most overTime, so for 0.2 s
	/// after a defeat another slot can still trigger.
	/// </summary>
	public float hitTimer = 0;

	//! プレイヤーに1度当たった事を判定する
	private List<int> hittedSlot = new List<int>();


	//! 突き落とし時に獲得できるポイントの増加量
	public int addScore = 1;

	//! ゲージ増加量
	public int addFirePoint = 1;

	//! 敵復活待機時間
	private float waitingRevivalTime = 8.0f;

	//! 敵無敵時間
	private float overTime = 0.2f;


   
	/// <summary>
	/// The renderer is re-shown because a defeat hides it. Clearing initialized makes the next
	/// Update reset the rest of the state.
	/// </summary>
	void OnEnable()
	{
		this.initialized = false;
		this.gameObject.SetActive (true);
		GetComponent<Renderer>().enabled = true;
	}

	//! アクティブ終了
	void OnDisable()
	{
		// Runs when a parent is deactivated while this object is still active itself. This also
		// turns the object off, so it stays off when the parent comes back.
		if(gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		// Each Update returns after a setup step, so setup and initialization take at least two
		// frames before revival timing starts.
		if(!this.innerAwaked)
		{
			InnerAwake();
			return;
		}

		if(!initialized)
		{
			this.Initialize();
			return;
		}

		if(this.dead)
		{
			// Both timers run only while dead and are reset to 0 on defeat and on revival.
			this.hitTimer += Time.deltaTime;
			this.timer += Time.deltaTime;

			// With the default of 8, revival happens on the first frame after more than 8 s have
			// passed since the defeat.
			if(this.timer > this.waitingRevivalTime)
			{
				this.dead = false;
				this.hitTimer = 0;

				// Clearing the slots lets every player resolve a contact with the revived enemy
				// again.
				this.hittedSlot.Clear();

				this.gameObject.GetComponent<Renderer>().enabled = true;
				this.GetComponent<BoxCollider2D>().enabled = true;
				this.anime.Play(this.defaultAnimeName);
			}
		}



	}

	// PlayerのTackleチェック顔面向け
	void OnTriggerEnter2D(Collider2D other)
	{
		if(!this.initialized)
		{
			return;
		}

		// Once more than overTime has passed after a defeat, contacts are ignored until revival.
		if(hitTimer > overTime)
		{
			return;
		}

		if(other.tag != "Player") { return;}

		var player = other.GetComponent<BattlePlayerController>();

		// The slot is recorded before the outcome is known. Paths that leave the enemy alive
		// remove it again, so that player can retry.
		if(this.hittedSlot.Contains( player.slot ))
		{
			return;
		}
		this.hittedSlot.Add(player.slot);


		
		// A player who is already dead gets no effect and stays eligible.
		if(player.IsDead())
		{
			this.hittedSlot.Remove(player.slot);
			return ;
		}

		if(!player.isDashMode)
		{
			// A grounded player with almost no vertical speed is walking into the enemy. The
			// player is damaged, and if they survive, control still falls through to the enemy's
			// defeat below.
			if(player.isGrounded && Mathf.Abs(player.GetComponent<Rigidbody2D>().velocity.y) < 0.300f)
			{
				player.Damage();

				if( player.IsDead() )
				{
					this.hittedSlot.Remove(player.slot);
					return ;
				}

				if( this.tackleEffectPrefabs )
				{
					var pool = PoolContainer.GetPool(this.tackleEffectPrefabs);
					var _obj = pool.AllocateInstance();
					_obj.transform.position = new Vector3(this.transform.position.x + this.tackleEffectPosition.x, this.transform.position.y + this.tackleEffectPosition.y, this.transform.position.z + this.tackleEffectPosition.z);
				}

				if( player.isMyPlayer == true && scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) AudioPlayer.PlaySE("Tackle");
			}
			else
			{
				// By default, any player not grounded counts as landing on the enemy from above.
				var playerFlying = !player.isGrounded;
				var enemyFlying = false;
				
				// For flying enemies, reflect decides the side. enemyFlying is then the opposite
				// of playerFlying.
				if( GetEnemyType() == BattleSetting.Enemy.FlyingEnemy )
				{
					if(reflect == ReflectType.Normal)
					{
						playerFlying = player.isFalling;
					}

					if(reflect == ReflectType.Upper) playerFlying = true;
					if(reflect == ReflectType.Lower) playerFlying = false;			

					enemyFlying = !playerFlying;
					
					
				}
				else if( GetEnemyType() != BattleSetting.Enemy.TallEnemy && GetEnemyType() != BattleSetting.Enemy.NormalEnemy )
				{
					// 上のエネミーはダメージ
					player.Damage();

					// This applies to types other than Flying, Tall and Normal: an airborne
					// contact damages the player first. If the player dies, the slot is released
					// and the enemy survives. Otherwise the defeat proceeds.
					if(player.IsDead())
					{
						this.hittedSlot.Remove(player.slot);
						return ;


					}
				}

				// The player is hit from below a flying enemy. The player is pushed down, for
				// example from velocity (5, 3) to (5, -8), and the enemy is left alive with the
				// slot released.
				if(enemyFlying)
				{
					if( player.isMyPlayer == true && scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) AudioPlayer.PlaySE("HeadButt");

					var velocity = other.gameObject.GetComponent<Rigidbody2D>().velocity;
					velocity.y = -8;
					other.gameObject.GetComponent<Rigidbody2D>().velocity = velocity;
					this.hittedSlot.Remove(player.slot);
					return ;
				}
				else if(playerFlying)
				{
					// プレイヤーの跳ね返り
					player.Hop(this.hoppingForce);

					// The stamp effect follows the bounce only when the player counts as above the
					// enemy.
					if(this.stampEffectPrefabs)
					{
						var pool = PoolContainer.GetPool(this.stampEffectPrefabs);
						var _obj = pool.AllocateInstance();
						_obj.transform.position = new Vector3(this.transform.position.x + this.stampEffectPosition.x, this.transform.position.y + this.stampEffectPosition.y, this.transform.position.z + this.stampEffectPosition.z);
					}
				}
			}
		}
		else
		{
			// A dashing player always defeats the enemy. Only the sound depends on whether this is
			// the local player.
			if( player.isMyPlayer == true && scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) AudioPlayer.PlaySE("Tackle");
		}


		// Fire points, the count and the drop go only to the local player. Contacts from other
		// players still defeat the enemy on this client.
		if(player.isMyPlayer)
		{
			this.scene.AddFirePoint( this.addFirePoint );
			
			// The counter key is built from ToString, which includes the object's name, the same
			// text GetEnemyType searches.
			this.scene.CountUpObject( this.ToString() + "(Enemy)" );

			this.DropItem();
		}

		// アニメーション
		anime.Play(this.deadAnimeName);

		if(this.burstEffectPrefabs)
		{
			var pool = PoolContainer.GetPool(this.burstEffectPrefabs);
			var _obj = pool.AllocateInstance();
			_obj.transform.position = new Vector3(this.transform.position.x + this.burstEffectPosition.x, this.transform.position.y + this.burstEffectPosition.y, this.transform.position.z + this.burstEffectPosition.z);
		}

		// 撃破状態へ
		this.gameObject.GetComponent<Renderer>().enabled = false;
		// The collider stays enabled while dead. hittedSlot and hitTimer are what block further
		// contacts.
		this.dead = true;
		this.timer = 0;
	}



	void InnerAwake()
	{
		
		// Setup is retried every frame until both the scene and the Animator are found.
		scene = scene ?? RefCache.Get<BattleSceneController>("BattleSceneController");
		if(!scene)
		{
			return;
		}

		this.anime = (!this.anime)? GetComponent<Animator>(): this.anime;
		if(!this.anime)
		{
			return;
		}
		
		var parameter = BattleParameter.instance;



		// A value of zero or less keeps the default of 8 s.
		if( parameter.enemyRevivalTime > 0f)
		{
			this.waitingRevivalTime = parameter.enemyRevivalTime;
		}

		// The type must be known before the drop settings, which are keyed by it. The skill bonus
		// is applied last, so it adds to the run-setting rate.
		this.enemyType = this.GetEnemyType();
		this.ApplyDropRateFromRunSettings();
		this.ApplyDropRatioFromRunSettings();
		this.ApplyDropRateFromSkillEffect();

		this.innerAwaked = true;
	}
	
	void Initialize()
	{
		this.dead = false;
		this.hitTimer = 0;
		this.hittedSlot.Clear();
		
		// The Animator is fetched again here, then the default animation restarts on each enable.
		this.anime = this.GetComponent<Animator>();
		this.anime.Play(defaultAnimeName);

		this.GetComponent<BoxCollider2D>().enabled = true;
		this.GetComponent<SpriteRenderer>().color = Color.white;
		
		this.initialized = true;
	}

	//! ドロップアイテム
	void DropItem()
	{
		// For example, a dropRate of 12.5 gives 1250, so rolls 0 to 1249 drop an item, a 12.5%
		// chance.
		var dropCount = Mathf.FloorToInt(this.dropRate * 100);

		var dice = Random.Range( 0, 10000 );
		
		if(dice >= dropCount) return;

		// Weighted pick. With ratios [5, 3, 2], the total is 10. An index of 7 fails 7 < 5,
		// becomes 2, then 2 < 3 selects item 1. If every weight is zero, the index is 0, no test
		// passes and nothing drops.
		var total = this.dropRatio.Sum ();
		var index = Random.Range(0, total);
		var length = this.dropRatio.Length;

		for( var i = 0; i < length; i++)
		{
			if(index < this.dropRatio[i])
			{
				var pool = PoolContainer.GetPool( this.dropItems[i] );
				var _obj = pool.AllocateInstance();
				_obj.transform.position = this.transform.position;
				_obj.GetComponent<Rigidbody2D>().velocity = this.dropItemVelocity;
				return;
			}

			index -= this.dropRatio[i];
		}
		
	}

	private BattleSetting.Enemy GetEnemyType()
	{
		// The first matching substring wins, so a name containing both "Black" and "Tall" is
		// BlackCloud. A name matching none also falls back to BlackCloud.
		if(this.ToString().IndexOf("Black") != -1)
		{
			return BattleSetting.Enemy.BlackCloud;
		}
		else if(this.ToString().IndexOf("Flying") != -1)
		{
			return BattleSetting.Enemy.FlyingEnemy;
		}
		else if(this.ToString().IndexOf("Meteo") != -1)
		{
			return BattleSetting.Enemy.Meteo;
		}
		else if(this.ToString().IndexOf("Needle") != -1)
		{
			return BattleSetting.Enemy.Needle;
		}
		else if(this.ToString().IndexOf("Normal") != -1)
		{
			return BattleSetting.Enemy.NormalEnemy;
		}
		else if(this.ToString().IndexOf("Tall") != -1)
		{
			return BattleSetting.Enemy.TallEnemy;
		}
		else if(this.ToString().IndexOf("Banana") != -1)
		{
			return BattleSetting.Enemy.Banana;
		}

		return BattleSetting.Enemy.BlackCloud;
	}

	private void ApplyDropRateFromRunSettings()
	{
		var setting = BattleParameter.instance;

		if( setting.dropRate.ContainsKey( this.enemyType ) )
		{
			// Replaces the inspector value with the setting as is, on the same 0 to 100 scale that
			// DropItem expects.
			this.dropRate = setting.dropRate[this.enemyType];
		}

	}

	private void ApplyDropRatioFromRunSettings()
	{
		var setting = BattleParameter.instance;

		if( ! setting.itemWeight.ContainsKey( this.enemyType ) ) return;

		// Only the weights present are overwritten. Lv1 to Lv4 write indexes 0 to 3, so dropRatio
		// needs at least four entries when any of them is set.
		var sets = setting.itemWeight[this.enemyType];
		
		if( sets.ContainsKey( BattleSetting.DropSweets.Lv1 ) )
			this.dropRatio[0] = sets[BattleSetting.DropSweets.Lv1];

		if( sets.ContainsKey( BattleSetting.DropSweets.Lv2 ) )
			this.dropRatio[1] = sets[BattleSetting.DropSweets.Lv2];

		if( sets.ContainsKey( BattleSetting.DropSweets.Lv3 ) )
			this.dropRatio[2] = sets[BattleSetting.DropSweets.Lv3];

		if( sets.ContainsKey( BattleSetting.DropSweets.Lv4 ) )
			this.dropRatio[3] = sets[BattleSetting.DropSweets.Lv4];

	}

	private void ApplyDropRateFromSkillEffect()
	{
		var setting = BattleParameter.instance;

		// Only one bonus is added, and RateUp_DropSweets takes precedence when both are present.
		if( setting.skillEffect.ContainsKey( EffectBase.Type.RateUp_DropSweets ) )
		{
			this.dropRate += setting.skillEffect[EffectBase.Type.RateUp_DropSweets];
		}
		else if( setting.skillEffect.ContainsKey( EffectBase.Type.Incidence_Chocobi ) )
		{
			this.dropRate += setting.skillEffect[EffectBase.Type.Incidence_Chocobi];
		}
		else
		{
			return;
		}

		// The cap is applied only after a bonus. A run-setting rate alone is used uncapped.
		if(this.dropRate > 100) this.dropRate = 100f;
	}

}
