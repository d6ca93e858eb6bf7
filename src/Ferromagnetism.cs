/*
 * Pulls a collectible toward the player once the player is in magnet mode or accepts this item's
 * type, and the item is within validDistance. Other movers read activeMagnetic to hand control of
 * the position over to this component. The state machine waits in Construct and Refresh until the
 * scene and player exist. Initialize clears the flag and the timer. Wait checks the distance each
 * frame, and Action eases the item from where it was onto the player's current position. Disabling
 * the component forces the Stop state, parks the object at the origin and deactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 磁石能力
/// </summary>
public class Ferromagnetism : MonoBehaviourExtends
{
    /// <summary>
    /// Each value is a distinct power of two, so types can be combined and tested as bit flags.
    /// </summary>
    public enum SweetsType
    {
        None     = 0,
        Confetties = 1 << 0,
        Candys = 1 << 1,
        Cookies = 1 << 2,
        Donuts = 1 << 3,
        Cakes = 1 << 4,
        Chocobi = 1 << 5,
        CottonCandy = 1 << 6,
        Macaron = 1 << 7,
        Curry = 1 << 8,
        Medal = 1 << 9,
    }

    private enum State
    {
        Construct,
        Refresh,
        Initialize,
        Wait,
        Action,
        Stop,
    }

    //--------

    public SweetsType sweetType;

    /// <summary>磁石有効化</summary>
    public bool activeMagnetic { get; private set; }

    private StateMachine<State> stateMachine;
    private bool constructed;
    private float elapsedTime;
    private bool refreshed;

    /// <summary>磁石有効範囲</summary>
    public float validDistance = 16f;
    /// <summary>磁石演算時間</summary>
    public float duration = 0.25f;

    /// <summary>
    /// Position at the moment Action begins. It is the fixed start of the ease, while the end
    /// follows the player.
    /// </summary>
    private Vector3 startPosition = Vector3.zero;

    private static RunSceneController scene { get { return RefCache.Get<RunSceneController>("RunSceneController"); } }
    private static PlayerController player { get { return RefCache.Get<PlayerController>("PlayerController"); } }

    private void Awake()
    {
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
        stateMachine.Add(State.Refresh, null, RefreshUpdate, null);
        stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate, null);
        stateMachine.Add(State.Wait, null, WaitUpdate, WaitExit);
        stateMachine.Add(State.Action, null, ActionUpdate, null);
        stateMachine.Add(State.Stop, null, null, null);
        stateMachine.SetState(State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnEnable()
    {
        if (stateMachine == null)
        {
            return;
        }
        // The first enable after Awake returns early above. Later enables go through Refresh,
        // which waits again for the scene and player.
        stateMachine.SetState(constructed ? State.Refresh : State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnDisable()
    {
        if (stateMachine != null)
        {
            // Forces the Stop state and runs one Update, so the change takes effect before this
            // component's update is unregistered.
            stateMachine.SetState(State.Stop);
            stateMachine.Update();
            UpdateProxy.Remove(UpdateImpl);
        }
        transform.position = Vector3.zero;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        UpdateProxy.Remove(UpdateImpl);
    }

    private void UpdateImpl()
    {
        stateMachine.Update();
    }

    private void ConstructUpdate()
    {
        if (!scene || !player)
        {
            return;
        }
        // Construct END.
        stateMachine.SetState(State.Refresh);
    }

    private void ConstructExit()
    {
        constructed = true;
    }

    private void RefreshUpdate()
    {
        // After a resurrection this spends one extra frame in Refresh before Initialize. refreshed
        // is never cleared in this class, so the delay happens at most once per instance.
        if (!refreshed && scene && scene.resurrected)
        {
            refreshed = player != null;
            return;
        }
        if (!scene || !player)
        {
            return;
        }
        // Refresh END.
        stateMachine.SetState(State.Initialize);
    }

    private void InitializeEnter()
    {
        activeMagnetic = false;
        elapsedTime = 0f;
    }

    private void InitializeUpdate()
    {
        stateMachine.SetState(State.Wait);
    }

    private void WaitUpdate()
    {
        if (!scene || !player)
        {
            return;
        }
        // Continues only if the player is in magnet mode or accepts this item's sweetType.
        if ((!player.isMagnetMode) && (!player.CheckSweetsMagnetType(sweetType)))
        {
            return;
        }
        float distance = Vector3.Distance(transform.position, player.transform.position);
        // A distance is never negative, so in effect this tests distance ≤ validDistance.
        if ((-validDistance <= distance) && (distance <= validDistance))
        {
            activeMagnetic = true;
            stateMachine.SetState(State.Action);
        }
    }

    private void WaitExit()
    {
        startPosition = transform.position;
    }

    private void ActionUpdate()
    {
        if (!scene || !player)
        {
            return;
        }
        if (Time.timeScale == 0f)
        {
            return;
        }
        if (player.IsDead())
        {
            stateMachine.SetState(State.Stop);
            return;
        }
        elapsedTime = elapsedTime + Time.deltaTime;
        // Clamped so the ease ends on the player. Example: with duration 0.25 and elapsedTime 0.1,
        // rate = 0.4. Once rate reaches 1, the item follows the player's position every frame.
        float rate = Mathf.Min(elapsedTime / duration, 1f);
        transform.position = Easing.Apply(startPosition, player.transform.position, rate, Easing.Type.InQuad);
    }
}
