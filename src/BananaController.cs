/*
 * Runs one pooled thrown obstacle. Each time it is enabled, it restores gravity. On the first
 * Update after the camera reference is cached, it launches with throwForce plus a random offset.
 * Its first contact with a "Ground" trigger pins it in place. After that, touching the local
 * player calls BananaDamage and deactivates it. The enter and stay handlers share the same steps,
 * so a player who is already overlapping when it lands is still hit on a later physics step. It
 * also turns itself off once it falls more than 100 units left of the camera.
 */
using UnityEngine;
using UniLinq;

/// <summary>
/// お邪魔バナァナの制御クラス
/// </summary>
//==================================================
public class BananaController : MonoBehaviour
{


    /// <summary>
    /// Set only once the camera is found and never cleared, so the camera lookup runs once per
    /// object even across pool reuse.
    /// </summary>
    private bool innerAwake = false;
    /// <summary>
    /// Cleared in OnEnable so that each reuse from the pool gets a fresh launch on its next Update.
    /// </summary>
    private bool initialized = false;
    private bool isGrounded = false;
    /// <summary>
    /// Read in Awake before anything changes it. OnEnable restores it because landing sets gravity
    /// to zero.
    /// </summary>
    private float defaultGravityScale;

    /// <summary>
    /// Used only as the reference point for the off-screen check in Update.
    /// </summary>
    private BattleCameraController runCamera;

    //! 射出開始方向
    public Vector2 throwForce = new Vector2(80.0f, 30.0f);

    //! X軸上の射出ブレ量
    public float throwForceBlur = 10.0f;


    void Awake()
    {
        // Awake runs once per object, so this keeps the prefab's gravity even after a landing has
        // zeroed it.
        this.defaultGravityScale = this.GetComponent<Rigidbody2D>().gravityScale;
    }

    void OnEnable()
    {
        this.isGrounded = false;
        // Undoes the zero gravity left by a previous landing, so the reused object falls again.
        this.GetComponent<Rigidbody2D>().gravityScale = this.defaultGravityScale;

        this.initialized = false;
    }

    void Update()
    {

        if (this.innerAwake == false)
        {
            this.InnerAwake();
        }

        if (this.initialized == false)
        {
            this.Initialized();
        }

        var position = this.transform.position;

        // Compares horizontal distance to the camera. For example, camera x 50 and object x -60
        // give -110, which is below -100, so the object is deactivated.
        if (position.x - this.runCamera.transform.position.x < -100.0f)
        {
            this.gameObject.SetActive(false);
        }

    }

    void InnerAwake()
    {
        // Retried every frame until RefCache returns the camera. The innerAwake flag stays false
        // until then.
        this.runCamera = RefCache.Get<BattleCameraController>("CameraController");

        if (!this.runCamera) return;

        this.innerAwake = true;
    }

    void Initialized()
    {
        // insideUnitCircle is a point within radius 1, so the offset is at most throwForceBlur
        // long. A sample of (0.3, -0.4) scaled by 10 gives (3, -4), so the default launch becomes
        // (83, 26).
        var blur = Random.insideUnitCircle * this.throwForceBlur;

        this.GetComponent<Rigidbody2D>().velocity = blur + this.throwForce;
        this.initialized = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Contacts are ignored until the camera is cached and the launch velocity is applied.
        if (this.innerAwake == false) return;

        if (this.initialized == false) return;


        // Only the first ground contact counts. It freezes the body by zeroing gravity and
        // velocity, and it returns so that the same contact is not also tested as a player.
        if (other.tag == "Ground" && this.isGrounded == false)
        {
            this.GetComponent<Rigidbody2D>().gravityScale = 0.0f;
            this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            this.isGrounded = true;
            return;
        }

        // While still in flight, the object passes through players without effect.
        if (this.isGrounded == false) return;


        // Any tag other than Ground or Player is ignored once landed.
        if (other.tag != "Player") return;

        var player = other.GetComponent<BattlePlayerController>();

        if (player.isMyPlayer == false)
        {
            //自分のプレイヤーでないならダメージ処理しない
            return;
        }

        // The damage call happens before deactivation, so each landed object hits the local player
        // at most once.
        player.BananaDamage();

        this.gameObject.SetActive(false);

    }

    /// <summary>
    /// Same sequence as OnTriggerEnter2D. Running it on stay lets a player standing on the landing
    /// spot be hit on the next physics step.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (this.innerAwake == false) return;

        if (this.initialized == false) return;


        if (other.tag == "Ground" && this.isGrounded == false)
        {
            this.GetComponent<Rigidbody2D>().gravityScale = 0.0f;
            this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            this.isGrounded = true;
            return;
        }

        if (this.isGrounded == false) return;


        if (other.tag != "Player") return;

        var player = other.GetComponent<BattlePlayerController>();

        if (player.isMyPlayer == false)
        {
            //自分のプレイヤーでないならダメージ処理しない
            return;
        }
        
        player.BananaDamage();

        this.gameObject.SetActive(false);

    }

}
