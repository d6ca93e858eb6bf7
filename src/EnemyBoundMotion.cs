/*
 * Drives a vertical bounce: after delayTime seconds of waiting, the object's y oscillates between
 * the y it had when the wait ended and that y plus moveDistanceY, with OutCubic easing on each
 * swing. A Wait/Move state machine drives it and is stepped through UpdateProxy. Frames with zero
 * or negative deltaTime are skipped, and every re-enable restarts the wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBoundMotion : MonoBehaviour 
{
	public float delayTime; 		// 待機場
	public float moveSecondTime; 	// y軸の移動に掛かる時間
	public float moveDistanceY; 	// y軸の移動距離
	private float elapsedTime;

	private float defaultPositionY;
	private float returnPositionY;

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
		defaultPositionY = this.transform.position.y;
		returnPositionY = this.transform.position.y + moveDistanceY;
	}


	private void MoveEnter ()
	{
		elapsedTime = 0.0f;
		// One swing takes half of moveSecondTime, so a full out-and-back cycle lasts
		// moveSecondTime. For example, moveSecondTime 2 gives period 1. A gap of 0.5 then starts
		// the first swing at t = 0.5 instead of 0.
		period = moveSecondTime * 0.5f;
		start = Time.time - gap;
	}


	private void MoveUpdate ()
	{
		Vector3 position = this.transform.position;
		position.y = Easing.Apply (defaultPositionY, returnPositionY, Mathf.PingPong (Time.time - start, period) / period, Easing.Type.OutCubic);
		this.transform.position = position;
	}
}
