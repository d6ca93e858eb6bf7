/*
 * Pulses the object's y scale: after delayTime seconds of waiting, localScale.y oscillates between
 * minScaleY and a fixed maximum of 1 with OutCubic easing, while x and z are left as they were. A
 * Wait/Move state machine drives it and is stepped through UpdateProxy, skipping frames with
 * non-positive deltaTime. Every re-enable restarts the wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBoundScaleMotion : MonoBehaviour 
{
	public float delayTime; 		// 待機場
	public float moveSecondTime; 	// y軸のスケール変化に掛かる時間
	public float minScaleY; 		// y軸の最小スケール
	private float maxScaleY = 1.0f; 		// y軸の最大スケール
	private float elapsedTime;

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
	}


	private void MoveEnter ()
	{
		elapsedTime = 0.0f;
		period = moveSecondTime * 0.5f;
		start = Time.time - gap;
	}


	private void MoveUpdate ()
	{
		Vector3 scale = this.transform.localScale;
		// PingPong over period, divided by period, gives t rising from 0 to 1 and falling back,
		// once every moveSecondTime seconds. gap moves the phase forward.
		scale.y = Easing.Apply (minScaleY, maxScaleY, Mathf.PingPong (Time.time - start, period) / period, Easing.Type.OutCubic);
		this.transform.localScale = scale;
	}
}
