/*
 * Pulses an object's scale between defaultScale and animeScale on a repeating cycle of
 * intervalTime in each direction. It updates only while visible, and only on one frame in four.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// トッピング演出
/// </summary>
public class HeartAnimation : MonoBehaviourExtends
{
    private enum State
    {
        Construct,
        Run,
    }

    //--------

    private StateMachine<State> stateMachine;
    private bool constructed;

    public Vector3 defaultScale = new Vector3(1.125f, 1.125f, 1f);
    public Vector3 animeScale = new Vector3(0.875f, 0.875f, 1f);
    public float intervalTime = 0.5f;

    private bool visibled = true;

    /// <summary>
    /// Holds 1 / intervalTime, so that PingPong(Time.time, intervalTime) times this value spans
    /// 0..1. It is set once at construction.
    /// </summary>
    private float reciprocal = 2f;

    private void Awake()
    {
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, null, ConstructUpdate, null);
        stateMachine.Add(State.Run, null, RunUpdate, null);
        stateMachine.SetState(State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnEnable()
    {
        if (stateMachine == null)
        {
            return;
        }
        stateMachine.SetState(constructed ? State.Run : State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnDisable()
    {
        // Unlike the other methods, this removes the update without a null check on the state
        // machine.
        UpdateProxy.Remove(UpdateImpl);
    }

    void OnBecameVisible()
    {
        visibled = true;
    }

    void OnBecameInvisible()
    {
        visibled = false;
    }

    private void UpdateImpl()
    {
        stateMachine.Update();
    }

    private void ConstructUpdate()
    {
        reciprocal = 1f / intervalTime;
        // Construct END.
        constructed = true;
        stateMachine.SetState(State.Run);
    }

    private void RunUpdate()
    {
        if ((!visibled) || ((Time.frameCount & 3) != 1))
        {
            return;
        }
        // Example: with intervalTime 0.5 and Time.time 0.2, the blend is 0.4, giving a scale of
        // 1.125 + (0.875 - 1.125) * 0.4 = 1.025 on x and y.
        transform.localScale = Vector3.Lerp(defaultScale, animeScale, Mathf.PingPong(Time.time, intervalTime) * reciprocal);
    }
}
