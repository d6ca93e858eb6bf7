/*
 * Slides the object left and back: after delayTime seconds of waiting, x oscillates linearly
 * between the x it had when the wait ended and that x minus moveDistance. y and z are left alone.
 * A Wait/Move state machine stepped through UpdateProxy drives it, skipping frames with
 * non-positive deltaTime, and every re-enable restarts the wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyHolizontalMotion : MonoBehaviour 
{
	public float delayTime; 		// 待機場
	public float moveSecondTime; 	// x軸の移動に掛かる時間
	public float moveDistance; 	// x軸の移動距離
	private float elapsedTime;

	private float defaultPositionX;
	private float endPositionX;

	public float gap;
	private float period;
	private float start;

	private enum State {
		Wait,
		Move,
	}
	private StateMachine<State> stateMachine;





	private void Awake () 
	{
		stateMachine = new StateMachine<State> ();

		stateMachine.Add(State.Wait, WaitEnter, WaitUpdate, WaitExit);
		stateMachine.Add(State.Move, MoveEnter, MoveUpdate);

		stateMachine.SetState(State.Wait);

		UpdateProxy.Add(UpdateImpl);
	}


	private void OnEnable () 
	{
		if (stateMachine == null ) {
			return;
		}
		stateMachine.SetState(State.Wait);

		UpdateProxy.Add(UpdateImpl);
	}


	private void OnDisable () 
	{
		if (stateMachine != null ) {
			UpdateProxy.Remove(UpdateImpl);
		}
	}


	private void UpdateImpl ()
	{
		if (Time.deltaTime <= 0.0f) {
			return;
		}
		
		stateMachine.Update();
	}


	private void WaitEnter ()
	{
		elapsedTime = 0.0f;
	}


	private void WaitUpdate ()
	{
		elapsedTime += Time.deltaTime;
		if (elapsedTime < delayTime) {
			return;
		}

		stateMachine.SetState (State.Move);
	}


	private void WaitExit ()
	{
		defaultPositionX = this.transform.position.x;
		endPositionX = this.transform.position.x - moveDistance;
	}


	private void MoveEnter ()
	{
		elapsedTime = 0.0f;
		// Each one-way slide takes half of moveSecondTime, and subtracting gap starts the motion
		// gap seconds into its cycle. For example, moveSecondTime 4 and gap 1 give period 2, and
		// the motion starts halfway along the first leftward slide.
		period = moveSecondTime * 0.5f;
		start = Time.time - gap;
	}


	private void MoveUpdate ()
	{
		Vector3 position = this.transform.position;
		position.x = Easing.Apply (defaultPositionX, endPositionX, Mathf.PingPong (Time.time - start, period) / period, Easing.Type.Linear);
		this.transform.position = position;
	}
}
