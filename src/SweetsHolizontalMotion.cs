/*
 * Moves an object back and forth horizontally after a delay, between its x at the end of the wait
 * and a point moveDistance to the left. A two-state machine run through UpdateProxy counts
 * delayTime seconds of game time in Wait, records both ends when leaving it, and in Move sets x
 * each frame from a linear ping-pong. Each enable restarts it from Wait.
 */
using System;
using UnityEngine;

public class SweetsHolizontalMotion : MonoBehaviour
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
	private float defaultPositionX;
	private float endPositionX;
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
		// With zero delta time (game paused) the machine is not stepped, so neither the delay nor
		// the motion advances.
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
		this.defaultPositionX= base.transform.position.x;
		this.endPositionX    = base.transform.position.x - moveDistance;
	}

	private void MoveEnter()
	{
		this.elapsedTime       = 0f;
		// period is half of moveSecondTime, so one trip out and back takes moveSecondTime seconds.
		this.period            = moveSecondTime * 0.5f;
		// gap shifts the phase: gap 0.5 with a period of 1 starts halfway along the path.
		this.start             = Time.time - gap;
	}

	private void MoveUpdate()
	{
		// While magnetism is active the position is left to it; the ping-pong follows Time.time,
		// so motion resumes at the current phase, not where it stopped.
		if (this.ferromagnetism.activeMagnetic)
		{
			return;
		}
		Vector3 position = base.transform.position;
		position.x = Easing.Apply(this.defaultPositionX, this.endPositionX, Mathf.PingPong(Time.time - this.start, this.period) / this.period, Easing.Type.Linear);
		base.transform.position = position;
	}
}
