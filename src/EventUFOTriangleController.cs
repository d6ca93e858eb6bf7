/*
 * Drives an enemy UFO that, once released, drifts 64 units left relative to the camera over
 * moveSeconds while hopping between random points on a circle of the given radius. Touching a live
 * player awards score and fire points. A state machine runs Construct once, then Wait, then
 * alternates Move and Pause until the drift time runs out or a hit switches it to Dead. Positions
 * are kept relative to the camera and converted back each frame, so the path follows scrolling.
 * Trigger callbacks reach HitOtherObject only through hitAction, which only MoveEnter assigns and
 * Construct, Wait and Dead clear.
 */
using System;
using UnityEngine;

public class EventUFOTriangleController : EventUFOBaseController {
    private enum State {
        Construct,
        Wait,
        Move,
        Pause,
        Dead,
        Stop
    }
    /// <summary>
    /// Defaults to 12 seconds. Move and Pause both compare pivotElapsedTime against it and
    /// deactivate the object once the ratio passes 1.
    /// </summary>
    public float moveSeconds = 8f * 1.5f; // 基準位置から、ライン移動を完遂するまでに掛かる秒数
    public float radius = 8f; // 基準位置からの半径
    /// <summary>
    /// Compared against motionElapsedTime in WaitUpdate, so 0 lets Move begin on the first Wait
    /// update.
    /// </summary>
    public float waitSeconds; // 放出されてから実際に稼動し始めるまで掛かる秒数

    private StateMachine<State> stateMachine;
    private Action<Collider2D> hitAction;

    /// <summary>
    /// Set when Construct exits, so a pooled reuse restarts at Wait and the run-settings score and
    /// fire point are applied only once per instance.
    /// </summary>
    private bool constructed;

    private float pivotElapsedTime; // 基準位置の経過時間
    private Vector3 pivotFrom = Vector3.zero; // 基準位置の開始位置
    private Vector3 pivotTo = Vector3.one; // 基準位置の終了位置
    private float motionElapsedTime; // 動きの経過時間
    private float motionSeconds; // 動きに掛かる秒数
    private float motionAngle; // 動きの角度（単位角度）
    private Vector3 motionFrom = Vector3.zero; // 動きの開始位置
    private Vector3 motionTo = Vector3.one; // 動きの終了位置

    void Awake()
    {
        stateMachine = new StateMachine<State>();

        // Handlers are given per state in enter, update, exit order. Stop registers none, so while
        // in it Update has nothing to run.
        stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
        stateMachine.Add(State.Wait, WaitEnter, WaitUpdate, null);
        stateMachine.Add(State.Move, MoveEnter, MoveUpdate, null);
        stateMachine.Add(State.Pause, PauseEnter, PauseUpdate, null);
        stateMachine.Add(State.Dead, DeadEnter, DeadUpdate, null);
        stateMachine.Add(State.Stop);

        stateMachine.SetState(State.Construct);

        UpdateProxy.Add(UpdateImpl);
    }
    /// <summary>
    /// Enter and Stay both forward to hitAction, so a player already overlapping when Move begins
    /// is still caught on a later physics step.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (hitAction != null) {
            hitAction(other);
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (hitAction != null) {
            hitAction(other);
        }
    }

    void OnEnable()
    {
        if (stateMachine != null) {
            // A pooled instance that already ran Construct resumes at Wait, which re-reads its
            // position and picks a fresh starting angle.
            stateMachine.SetState(constructed ? State.Wait : State.Construct);
            UpdateProxy.Add(UpdateImpl);

            EnemyContainers.Add(this);
        }
        if (animeController != null) {
            animeController.Active();
        }
    }
    void OnDisable()
    {
        if (stateMachine != null) {
            // Forcing Stop and running one Update lets the state machine leave the current state
            // before UpdateImpl is unregistered.
            stateMachine.SetState(State.Stop);
            stateMachine.Update();
            UpdateProxy.Remove(UpdateImpl);

            EnemyContainers.Remove(this);
        }
        if (animeController != null) {
            animeController.Inactive();
        }
    }

    protected override void UpdateImpl()
    {
        // A zero timeScale freezes every state, including the Wait countdown and the Dead fall.
        if (Time.timeScale > 0f) {
            stateMachine.Update();
        }
    }

    void ConstructUpdate()
    {
        hitAction = null;
        stateMachine.SetState(State.Wait);
    }
    void ConstructExit()
    {
        // Runs only once per instance because constructed keeps later enables out of Construct.
        ApplyAddScoreFromRunSettings();
        ApplyAddFirePointFromRunSettings();

        constructed = true;
    }

    void WaitEnter()
    {
        hitAction = null;

        pivotElapsedTime = 0f;
        // Stored relative to the camera so the drift is measured against the view;
        // ToAbsolutePosition adds the camera back each frame.
        pivotFrom = ToRelativePositionFromCamera(transform.position);
        pivotTo = pivotFrom;
        // Over the default 12 seconds this is about 5.3 units per second leftward relative to the
        // camera.
        pivotTo.x -= 8f * 8f; // x -= 64

        motionElapsedTime = 0f;
        // Zero offsets make the first Move start from the pivot itself, since MoveEnter copies
        // motionTo into motionFrom.
        motionFrom = Vector3.zero;
        motionTo = Vector3.zero;
        motionAngle = UnityEngine.Random.Range(0f, 360f);
        // With radius 8: 0.5/8 + 8/32 = 0.0625 + 0.25 = 0.3125 seconds per hop, and Pause holds
        // for twice that, 0.625 seconds.
        motionSeconds = (0.5f / 8f) + (radius / 32f);

        if (transform.parent != null) {
            // DetachChildren unparents every child of the parent, this one included, so the UFO
            // stops inheriting the parent's movement.
            transform.parent.DetachChildren();
        }
    }
    void WaitUpdate()
    {
        // motionElapsedTime doubles as the wait timer here; MoveEnter resets it before it is used
        // to time hops.
        if (motionElapsedTime >= waitSeconds) {
            stateMachine.SetState(State.Move);
        } else {
            motionElapsedTime += Time.deltaTime;
        }
    }

    void MoveEnter()
    {
        hitAction = HitOtherObject;

        // Turning 105 to 135 degrees further each hop keeps consecutive targets roughly a third of
        // a circle apart, so three hops trace a rough triangle around the pivot.
        motionAngle += UnityEngine.Random.Range(105f, 135f);

        motionElapsedTime = 0f;
        motionFrom = motionTo;
        // Rotating Vector3.right about z puts the target on the circle in the XY plane; for
        // example, angle 90 with radius 8 gives (0, 8, 0).
        motionTo = Quaternion.AngleAxis(motionAngle, Vector3.forward) * Vector3.right * radius;
    }
    void MoveUpdate()
    {
        float totalTimeRatio = pivotElapsedTime / moveSeconds;
        Vector3 totalMotion = Easing.Apply(pivotFrom, pivotTo, Mathf.Clamp01(totalTimeRatio), Easing.Type.Linear);

        float singleTimeRatio = motionElapsedTime / motionSeconds;
        // InOutCirc eases each hop in and out, while the pivot drift stays linear.
        Vector3 singleMotion = Easing.Apply(motionFrom, motionTo, Mathf.Clamp01(singleTimeRatio), Easing.Type.InOutCirc);

        // The pivot drift and the hop offset are summed in camera space and then converted back to
        // world space.
        transform.position = ToAbsolutePosition(totalMotion + singleMotion);
        // Ratios are tested before the times advance, so each switch happens on the frame after
        // the unclamped ratio passes 1. If both pass on the same frame, Stop is set last.
        if (singleTimeRatio > 1f) {
            stateMachine.SetState(State.Pause);
        }
        if (totalTimeRatio > 1f) {
            stateMachine.SetState(State.Stop);
            // Deactivating runs OnDisable, which unregisters the update and removes this enemy
            // from EnemyContainers.
            gameObject.SetActive(false);
        }

        motionElapsedTime += Time.deltaTime;
        pivotElapsedTime += Time.deltaTime;
    }

    void PauseEnter()
    {
        motionElapsedTime = 0f;
    }
    void PauseUpdate()
    {
        // The hop offset holds at its end point while the pivot keeps drifting.
        Vector3 staticMotion = motionTo;
        // Pause lasts twice motionSeconds. hitAction stays set from Move, so the player can still
        // be hit here.
        float singleTimeRatio = motionElapsedTime / (motionSeconds * 2f);

        float totalTimeRatio = pivotElapsedTime / moveSeconds;
        Vector3 totalMotion = Easing.Apply(pivotFrom, pivotTo, Mathf.Clamp01(totalTimeRatio), Easing.Type.Linear);

        transform.position = ToAbsolutePosition(totalMotion + staticMotion);
        if (singleTimeRatio > 1f) {
            stateMachine.SetState(State.Move);
        }
        if (totalTimeRatio > 1f) {
            stateMachine.SetState(State.Stop);
            gameObject.SetActive(false);
        }

        motionElapsedTime += Time.deltaTime;
        pivotElapsedTime += Time.deltaTime;
    }

    void DeadEnter()
    {
        hitAction = null;

        motionElapsedTime = 0f;
        // Taken in world space, unlike the camera-relative Move path, so the fall does not follow
        // the camera.
        motionFrom = transform.position;
        motionTo = motionFrom;
        // Falls 32 units right and 32 down over one second; x is linear and y uses InQuad, so the
        // drop speeds up.
        motionTo.x += 4f * 8;
        motionTo.y -= 4f * 8;

        if (animeController != null) {
            animeController.StartDead();
        }
    }
    void DeadUpdate()
    {
        // Keyed on Time.frameCount, so how dense the smog trail is depends on the frame rate.
        if (Time.frameCount % 3 == 0) {
            EmitSmog();
        }

        Vector3 position = transform.position;
        // motionElapsedTime serves directly as the ratio because the fall lasts exactly one
        // second.
        position.x = Easing.Apply(motionFrom.x, motionTo.x, Mathf.Clamp01(motionElapsedTime), Easing.Type.Linear);
        position.y = Easing.Apply(motionFrom.y, motionTo.y, Mathf.Clamp01(motionElapsedTime), Easing.Type.InQuad);
        transform.position = position;

        motionElapsedTime += Time.deltaTime;
        if (motionElapsedTime > 1f) {
            stateMachine.SetState(State.Stop);
            gameObject.SetActive(false);
        }
    }

    // 何かに接触した際の処理
    void HitOtherObject(Collider2D other)
    {
        // Only a Player-tagged collider with a PlayerController that is not dead counts; anything
        // else returns without effect.
        if (!other.tag.Equals("Player")) {
            return;
        }

        PlayerController player = other.GetComponent<PlayerController>();
        if (player == null) {
            return;
        }
        if (player.IsDead()) {
            return;
        }

        // プレイヤーのエフェクトを発生させる
        ApplyEffectDefeat(player);

        // 臨時UFO出現イベント
        if (RefCache.Contains("UFOEvent")) {
            // Passes this UFO's type as an int to the event registered under UFOEvent.
            RefCache.Get<IEvent>("UFOEvent").Execution((int)ufoType);
        }

        // スコアを加算する
        if (RefCache.Contains("RunSceneController")) {
            RunSceneController scene = RefCache.Get<RunSceneController>("RunSceneController");
            // The score label is this object's ToString() followed by "(Enemy)".
            scene.AddScore(score, string.Format("{0}(Enemy)", ToString()), enemyType);
            scene.AddFirePoint(firePoint);
        }


        // 自分が消滅する
        stateMachine.SetState(State.Dead);
        // Cleared here as well, whenever DeadEnter happens to run, so a second trigger callback
        // cannot score again.
        hitAction = null;
    }

    Vector3 ToRelativePositionFromCamera(Vector3 position)
    {
        if (cameraTransform == null) {
            // Without a camera, positions pass through unchanged and the whole path stays in world
            // space.
            return position;
        }
        return position - cameraTransform.position;
    }
    Vector3 ToAbsolutePosition(Vector3 position)
    {
        if (cameraTransform == null) {
            return position;
        }
        return position + cameraTransform.position;
    }
}
