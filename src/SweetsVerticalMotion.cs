/*
 * Moves an object up and down after a delay, between its y at the end of the wait and a point
 * moveDistance above it. A two-state machine run through UpdateProxy counts delayTime seconds of
 * game time in Wait, records both ends when leaving Wait, and in Move sets y each frame from a
 * linear ping-pong. Each enable restarts it from Wait.
 */
using System;
using UnityEngine;

public class SweetsVerticalMotion : MonoBehaviour
{
    public float delayTime;
    public float moveSecondTime;
    public float moveDistance;
    private enum State
    {
        Wait,
        Move
    }

    private Ferromagnetism ferromagnetism;
    private float elapsedTime;
    private float defaultPositionY;
    private float endPositionY;
    public float gap;

    private float period;
    private float start;
    private StateMachine<State> stateMachine;

    private void Awake()
    {
        this.stateMachine      = new StateMachine<State>();
        stateMachine.Add(State.Wait, WaitEnter, WaitUpdate, WaitExit);
        stateMachine.Add(State.Move, MoveEnter, MoveUpdate);
        stateMachine.SetState(State.Wait);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnEnable()
    {
        if (this.stateMachine == null)
        {
            return;
        }
        this.stateMachine.SetState(State.Wait);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnDisable()
    {
        if (this.stateMachine != null)
        {
            UpdateProxy.Remove(UpdateImpl);
        }
    }

    private void UpdateImpl()
    {
        // With zero delta time (game paused) neither the delay nor the motion advances.
        if (Time.deltaTime > 0f)
        {
            this.stateMachine.Update();
        }
    }

    private void WaitEnter()
    {
        this.elapsedTime = 0f;
        this.ferromagnetism = (this.ferromagnetism ?? base.GetComponent<Ferromagnetism>());
    }

    private void WaitUpdate()
    {
        this.elapsedTime += Time.deltaTime;
        if (this.elapsedTime < delayTime)
        {
            return;
        }
        this.stateMachine.SetState(State.Move);
    }

    private void WaitExit()
    {
        this.defaultPositionY= base.transform.position.y;
        // A positive moveDistance moves upward; a negative one moves downward.
        this.endPositionY    = base.transform.position.y + moveDistance;
    }

    private void MoveEnter()
    {
        this.elapsedTime       = 0f;
        // Half of moveSecondTime, so one trip up and back takes moveSecondTime seconds.
        this.period            = moveSecondTime * 0.5f;
        // gap moves the phase ahead, so sweets with different gaps move out of step.
        this.start             = Time.time - gap;
    }

    private void MoveUpdate()
    {
        // While magnetism is active y is left to it; the ping-pong follows Time.time, so motion
        // picks up at the current phase.
        if (this.ferromagnetism.activeMagnetic)
        {
            return;
        }
        Vector3 position = base.transform.position;
        // With moveSecondTime 2 the period is 1; at 1.5 s since start, PingPong gives 0.5, so y is
        // halfway between the ends and heading back.
        position.y = Easing.Apply(this.defaultPositionY, this.endPositionY, Mathf.PingPong(Time.time - this.start, this.period) / this.period, Easing.Type.Linear);
        base.transform.position = position;
    }
}
