/*
 * Sways an object back and forth between two rotations on a repeating cycle of intervalTime in
 * each direction. The rotation is updated only while a renderer reports the object visible, and
 * only on one frame in four.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// トッピング演出
/// </summary>
public class GrilledAnimation : MonoBehaviourExtends
{
    private enum State
    {
        Construct,
        Run,
    }

    //--------

    private StateMachine<State> stateMachine;
    private bool constructed;

    public Vector3 defaultRotate = new Vector3(0f, 0f, +10f);
    public Vector3 animeRotate = new Vector3(0f, 0f, -10f);
    public float intervalTime = 0.5f;

    /// <summary>
    /// Starts true, so the sway runs before the first visibility callback arrives.
    /// </summary>
    private bool visibled = true;

    /// <summary>
    /// Caches 1 / intervalTime so that RunUpdate can scale PingPong into 0..1 by multiplying. It is
    /// computed once at construction, so later changes to intervalTime do not update it.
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
        if (stateMachine != null)
        {
            UpdateProxy.Remove(UpdateImpl);
        }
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
        // (frameCount & 3) == 1 is true on one frame in four, for example frames 1, 5 and 9.
        if ((!visibled) || ((Time.frameCount & 3) != 1))
        {
            return;
        }
        // Example: with intervalTime 0.5 and Time.time 0.7, PingPong gives 0.3 and the blend is
        // 0.6, so the z angle is 10 + (-10 - 10) * 0.6 = -2.
        transform.localEulerAngles = Vector3.Lerp(defaultRotate, animeRotate, Mathf.PingPong(Time.time, intervalTime) * reciprocal);
    }
}
