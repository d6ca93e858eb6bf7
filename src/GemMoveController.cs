/*
 * Launches a gem upward and forward at a random angle and speed scaled from the ground's velocity,
 * then makes it collectable after displayTime. Construct waits for the ground and player
 * references. Initialize sets the Rigidbody2D velocity once, and physics moves the gem from there.
 * Run enables the collider, and the attached Ferromagnetism if present, after the delay, and
 * deactivates the gem once it falls below y = -24.
 */
using System;
using UnityEngine;

/// <summary>
/// 補給エリアへ出向かうジェム
/// </summary>
public class GemMoveController : MonoBehaviour
{
    private enum State
    {
        Construct,
        Initialize,
        Run,
    }

    //--------

    private StateMachine<State> stateMachine;
    private bool constructed;
    private float elapsed;

    public float minAngle = 30f;        //初速低角1
    public float maxAngle = 60f;        //初速高角1
    public float minVelocityRate = 1.5f;   //初速低率1
    public float maxVelocityRate = 2f;     //初速高率1

    public Collider2D hitCollider;      //吸い込みCo2D
    public float displayTime = 0.5f;

    //プレイヤー吸い込みのイベントトリガー
    private Ferromagnetism magnet;

    /// <summary>
    /// Static, so shared by all gems, and nulled when any gem is destroyed. ConstructUpdate fetches
    /// the ground reference only when it is null, but fetches the player every time.
    /// </summary>
    private static GroundController groundController;
    private static PlayerController player;

    private void Awake()
    {
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
        stateMachine.Add(State.Initialize, null, InitializeUpdate, null);
        stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
        stateMachine.SetState(State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnEnable()
    {
        // 吸い込みを真っ先に切る
        hitCollider.enabled = false;

        if (stateMachine == null)
        {
            return;
        }
        stateMachine.SetState(constructed ? State.Initialize : State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnDisable()
    {
        if (stateMachine != null)
        {
            UpdateProxy.Remove(UpdateImpl);
        }
    }

    private void OnDestroy()
    {
        groundController = null;
        player = null;
    }

    private void UpdateImpl()
    {
        stateMachine.Update();
    }

    private void ConstructUpdate()
    {
        groundController = groundController ?? RefCache.Get<GroundController>("GroundController");
        player = RefCache.Get<PlayerController>("PlayerController");
        if ((!groundController) || (!player))
        {
            return;
        }
        stateMachine.SetState(State.Initialize);
    }

    private void ConstructExit()
    {
        constructed = true;
    }

    //スイート排出初期化
    private void InitializeUpdate()
    {
        magnet = GetComponent<Ferromagnetism>();
        if (magnet != null)
        {
            magnet.enabled = false;
        }
        // Example: a ground velocityX of 10 and a random rate of 2 give a launch speed of 20.
        float velocityX = groundController.velocityX * UnityEngine.Random.Range(minVelocityRate, maxVelocityRate);
        // Converts degrees to radians. For example, 30° gives about 0.524.
        float angle = UnityEngine.Random.Range(minAngle, maxAngle) * 2f * Mathf.PI / 360f;
        // Splits the speed into components. Example: speed 20 at 30° gives about (17.3, 10).
        GetComponent<Rigidbody2D>().velocity = new Vector2(velocityX * Mathf.Cos(angle), velocityX * Mathf.Sin(angle));
        
        stateMachine.SetState(State.Run);
    }

    //スイート排出中の更新
    private void RunEnter()
    {
        elapsed = 0;
        // In dash mode the magnet is enabled immediately instead of waiting for displayTime.
        if (player.isDashMode && (magnet != null))
        {
            magnet.enabled = true;
        }
    }

    private void RunUpdate()
    {
        if (Time.timeScale == 0f)
        {
            return;
        }
        elapsed = elapsed + Time.deltaTime;
        // displayTime後にスイートを吸い込み開始させる
        if ((elapsed > displayTime) && (!hitCollider.enabled))
        {
            hitCollider.enabled = true;
            if (magnet != null)
            {
                magnet.enabled = true;
            }
        }

        if (transform.position.y < -24) //カメラより外に行った場合、非アクティブ
        {
            gameObject.SetActive(false);
        }
    }
}
