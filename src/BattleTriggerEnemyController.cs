/*
 * Runs a respawning enemy that any player contact defeats unless the player dies from it.
 * InnerAwake caches the scene and Animator, and it applies revival time and drop settings from
 * BattleParameter, keyed by a type read from the object's name. Initialize resets state and
 * enables every Collider2D on each enable. OnTriggerEnter2D spawns the tackle effect, damages
 * non-dashing players, gives local-player rewards, rolls a drop, plays the defeat animation and
 * hides the renderer. Update revives the enemy after waitingRevivalTime. hittedSlot and hitTimer
 * limit repeat contacts as in the ordinary enemy.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

//==================================================
/// <summary>
/// トリガーの敵の制御クラス
/// </summary>
//==================================================
public class BattleTriggerEnemyController : MonoBehaviour
{
    //! 敵撃破時に射出するオブジェクト
    [SerializeField] public GameObject burstEffectPrefabs;
    [SerializeField] public GameObject tackleEffectPrefabs;

    [SerializeField] public Vector3 burstEffectPosition;
    [SerializeField] public Vector3 tackleEffectPosition;

    /// <summary>
    /// Cached in InnerAwake and used for the default and defeat animations.
    /// </summary>
    private Animator anime;

	/// <summary>
	/// Fetched once and reused. Every collider on the object is re-enabled on initialize and on
	/// revival.
	/// </summary>
	private Collider2D[] colliders;

	private bool innerAwaked = false;
	private bool initialized = false;

    private BattleSetting.Enemy enemyType;
    
    /// <summary>
    /// Reassigned on every contact, so it only ever holds the most recent player.
    /// </summary>
    private BattlePlayerController player;

    //! ゲームシーン力
    private BattleSceneController scene;

    //! 敵復活タイマー
    private float timer = 0;

    //! プレイヤーにより撃破されたらtrue
    private bool dead = false;

    /// <summary>
    /// Advances only while dead. Contacts are accepted only while it is at most overTime, so for
    /// 0.2 s after a defeat another slot can still trigger.
    /// </summary>
    private float hitTimer = 0;

    //! プレイヤーに1度当たった事を判定する
    private List<int> hittedSlot = new List<int>();

    //! Player着地で跳ねる遠さ
    public float hoppingForce = 25.5f;

    //! ゲージ増加量
    public int addFirePoint = 0;

    //! ドロップアイテム
    [SerializeField] [Range(0f, 100f)] public float dropRate;

    [SerializeField] public GameObject[] dropItems;

    //! ドロップ比率からランダム出現
    public int[] dropRatio;

    //! ドロップアイテムの射出速度
    public Vector2 dropItemVelocity = new Vector2(10, 8);

    //! デフォルトアニメーション名
    public string defaultAnimeName = string.Empty;

    //! 死亡アニメーション名
    public string deadAnimeName = string.Empty;

    //! 敵復活待機時間
    private float waitingRevivalTime = 8.0f;

    //! 敵無敵時間
    private float overTime = 0.2f;


    /// <summary>
    /// The renderer is re-shown because a defeat hides it. Clearing initialized makes the next
    /// Update reset state.
    /// </summary>
    void OnEnable()
    {
        this.GetComponent<Renderer>().enabled = true;

        this.initialized = false;
    }

    //! アクティブ終了
    void OnDisable()
    {
        // Runs when a parent deactivates this object while it is still active itself. This also
        // turns it off, so it stays off when the parent returns.
        if ( this.gameObject.activeSelf )
        {
            this.gameObject.SetActive( false );
        }
    }

    void Update()
    {
        if ( this.innerAwaked == false )
        {
            this.InnerAwake();
            return;
        }

        if ( this.initialized == false )
        {
            this.Initialize();
            return;
        }

        // Both timers run only while dead and restart from 0 at each defeat.
        if ( this.dead )
        {
            this.hitTimer += Time.deltaTime;
            this.timer += Time.deltaTime;

            if ( this.timer > waitingRevivalTime )
            {
                this.dead = false;
                this.hitTimer = 0;

                this.hittedSlot.Clear();

                // The colliders are looked up lazily, in case Initialize has not yet cached them.
                this.colliders = this.colliders ?? this.GetComponents<Collider2D>();

                foreach ( var collider in this.colliders )
                {
                    collider.enabled = true;
                }

                this.anime.Play( this.defaultAnimeName );

                this.GetComponent<Renderer>().enabled = true;

            }
        }



    }

    void OnTriggerEnter2D( Collider2D other )
    {
        if ( this.initialized == false )
        {
            return;
        }

        // Once more than overTime has passed after a defeat, contacts are ignored until revival.
        if ( this.hitTimer > overTime )
        {
            return;
        }

        if ( other.tag != "Player" )
        {
            return;
        }

        this.player = other.GetComponent<BattlePlayerController>();

        // A slot resolves at most once per life. It is removed only if the player dies.
        if ( this.hittedSlot.Contains( this.player.slot ) )
        {
            return;
        }
        this.hittedSlot.Add( this.player.slot );

        // The tackle effect spawns before the outcome is known, so it also appears when the player
        // dies.
        if ( this.tackleEffectPrefabs )
        {
            var pool = PoolContainer.GetPool( this.tackleEffectPrefabs );
            var _obj = pool.AllocateInstance();
            _obj.transform.position = this.transform.position + this.tackleEffectPosition;
        }

        // A dashing player takes no damage but still defeats the enemy.
        if ( this.player.isDashMode == false )
        {
            this.player.Damage();
        }

       
        // If the player has died, the slot is released and the enemy stays alive.
        if ( this.player.IsDead() )
        {
            this.hittedSlot.Remove( this.player.slot );
            return;
        }

        // The counter and fire points go only to the local player, and the sound plays only in
        // GamePlay mode.
        if ( this.player.isMyPlayer )
        {
            this.scene.CountUpObject( this.ToString() + "(Enemy)" );

            //ゲージ増加量
            this.scene.AddFirePoint( this.addFirePoint );

            if ( this.scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay )
                AudioPlayer.PlaySE( "Tackle" );

        }

        // The drop roll runs for every player's contact, unlike the ordinary enemy, which rolls
        // only for the local player.
        DropItem();

        // アニメーション
        this.anime.Play( this.deadAnimeName );

        if ( this.burstEffectPrefabs )
        {
            var pool = PoolContainer.GetPool( this.burstEffectPrefabs );
            var _obj = pool.AllocateInstance();
            _obj.transform.position = this.transform.position + this.burstEffectPosition;
        }

        // 撃破状態へ
        this.GetComponent<Renderer>().enabled = false;
        // The colliders stay enabled while dead. hittedSlot and hitTimer block further contacts.
        this.dead = true;
        this.timer = 0;
    }



    void InnerAwake()
    {

        // Setup is retried every frame until both the scene and the Animator are found.
        this.scene = this.scene ?? RefCache.Get<BattleSceneController>("BattleSceneController");
        if ( this.scene == false ) return;

        this.anime = ( !this.anime ) ? this.GetComponent<Animator>() : this.anime;
        if ( !this.anime ) return;

        var parameter = BattleParameter.instance;



        // A value of zero or less keeps the default of 8 s.
        if ( parameter.enemyRevivalTime > 0f )
        {
            this.waitingRevivalTime = parameter.enemyRevivalTime;
        }

        // The type is resolved first because both drop settings are keyed by it.
        this.enemyType = this.GetEnemyType();
        this.ApplyDropRateFromRunSettings();
        this.ApplyDropRatioFromRunSettings();

        this.innerAwaked = true;
    }

    void Initialize()
    {
        this.dead = false;
        this.hitTimer = 0;
        this.hittedSlot.Clear();

        this.anime.Play( defaultAnimeName );
        // The Animator speed is reset to 1 along with the default animation.
        this.anime.speed = 1;
        
        this.colliders = this.colliders ?? this.GetComponents<Collider2D>();

        foreach ( var collider in this.colliders )
        {
            collider.enabled = true;
        }

        this.GetComponent<SpriteRenderer>().color = Color.white;

        this.initialized = true;

    }

    //! ドロップアイテム
    void DropItem()
    {
        // Weighted pick. With ratios [6, 4] and index 7, the test 7 < 6 fails, the index becomes
        // 1, and 1 < 4 selects dropItems[1].
        var total = this.dropRatio.Sum();
        var dropCount = Mathf.FloorToInt(this.dropRate * 100);

        var dice = Random.Range(0, 10000);

        // For example, a dropRate of 0.3 gives a cutoff of 30 against a roll from 0 to 9999, a
        // 0.3% chance.
        if ( dice >= dropCount ) return;

        var index = Random.Range( 0, total );
        var length = this.dropRatio.Length;

        for ( var i = 0; i < length; i++ )
        {
            if ( index < this.dropRatio[i] )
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
        // The first matching substring wins, and a name matching none falls back to BlackCloud.
        if ( this.ToString().IndexOf( "Black" ) != -1 )
        {
            return BattleSetting.Enemy.BlackCloud;
        }
        else if ( this.ToString().IndexOf( "Flying" ) != -1 )
        {
            return BattleSetting.Enemy.FlyingEnemy;
        }
        else if ( this.ToString().IndexOf( "Meteo" ) != -1 )
        {
            return BattleSetting.Enemy.Meteo;
        }
        else if ( this.ToString().IndexOf( "Needle" ) != -1 )
        {
            return BattleSetting.Enemy.Needle;
        }
        else if ( this.ToString().IndexOf( "Normal" ) != -1 )
        {
            return BattleSetting.Enemy.NormalEnemy;
        }
        else if ( this.ToString().IndexOf( "Tall" ) != -1 )
        {
            return BattleSetting.Enemy.TallEnemy;
        }
        else if ( this.ToString().IndexOf( "Banana" ) != -1 )
        {
            return BattleSetting.Enemy.Banana;
        }

        return BattleSetting.Enemy.BlackCloud;
    }

    private void ApplyDropRateFromRunSettings()
    {
        var setting = BattleParameter.instance;

        if ( setting.dropRate.ContainsKey( this.enemyType ) )
        {
            // The setting is divided by 100 before DropItem multiplies by 100 again. A setting of
            // 30 becomes 0.3, a cutoff of 30 out of 10000.
            this.dropRate = setting.dropRate[this.enemyType] / 100f;
        }
    }

    private void ApplyDropRatioFromRunSettings()
    {
        var setting = BattleParameter.instance;

        // Only the weights present are overwritten. The inspector values remain for the rest.
        if ( !setting.itemWeight.ContainsKey( this.enemyType ) ) return;

        var sets = setting.itemWeight[this.enemyType];

        if ( sets.ContainsKey( BattleSetting.DropSweets.Lv1 ) )
            this.dropRatio[0] = sets[BattleSetting.DropSweets.Lv1];

        if ( sets.ContainsKey( BattleSetting.DropSweets.Lv2 ) )
            this.dropRatio[1] = sets[BattleSetting.DropSweets.Lv2];

        if ( sets.ContainsKey( BattleSetting.DropSweets.Lv3 ) )
            this.dropRatio[2] = sets[BattleSetting.DropSweets.Lv3];

        if ( sets.ContainsKey( BattleSetting.DropSweets.Lv4 ) )
            this.dropRatio[3] = sets[BattleSetting.DropSweets.Lv4];

        // Gem weights go to indexes 4 to 6, so when any are set, dropRatio and dropItems need at
        // least seven entries.
        if ( sets.ContainsKey( BattleSetting.DropSweets.GemLv1 ) )
            this.dropRatio[4] = sets[BattleSetting.DropSweets.GemLv1];

        if ( sets.ContainsKey( BattleSetting.DropSweets.GemLv2 ) )
            this.dropRatio[5] = sets[BattleSetting.DropSweets.GemLv2];

        if ( sets.ContainsKey( BattleSetting.DropSweets.GemLv3 ) )
            this.dropRatio[6] = sets[BattleSetting.DropSweets.GemLv3];

    }
}
