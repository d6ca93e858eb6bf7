/*
 * Spins the object continuously about z, one full turn every rotateTime seconds. Before spinning
 * it waits delayTime seconds with its angles reset to zero. A Wait/Move/Stop machine is stepped
 * through UpdateProxy, skipping frames with non-positive deltaTime. StopMove holds the current
 * angle, and each enable starts the wait again.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyRotateZ : MonoBehaviour 
{
	public float delayTime; 		// 待機場
	public float rotateTime; 	// 回転一週に掛かる時間（秒）
	Vector3 defaultAngles = new Vector3(0.0f, 0.0f, 0.0f);
	private float elapsedTime;
	private float moveElapsedTime;

	private enum State {
		Wait,
		Move,
		Stop,
	}
	private StateMachine<State> stateMachine;


	private void Awake () 
	{
		stateMachine = new StateMachine<State> ();

		stateMachine.Add(State.Wait, WaitEnter, WaitUpdate);
		stateMachine.Add(State.Move, MoveEnter, MoveUpdate);
		stateMachine.Add(State.Stop);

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

	public void StopMove () 
	{
		stateMachine.SetState (State.Stop);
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
		this.transform.eulerAngles = defaultAngles;
	}


	private void WaitUpdate ()
	{
		elapsedTime += Time.deltaTime;
		if (elapsedTime < delayTime) {
			return;
		}

		stateMachine.SetState (State.Move);
	}


	private void MoveEnter ()
	{
		// This timer is separate from Wait's, so each spin begins near 0 degrees.
		moveElapsedTime = 0.0f;
	}


	private void MoveUpdate ()
	{
		Vector3 eulerAngles = this.transform.eulerAngles;
		moveElapsedTime += Time.deltaTime;

		// Wrapping keeps the angle within one turn. For example, with rotateTime 2, an accumulated
		// 2.5 becomes 0.5, giving z = 360 × 0.25 = 90 degrees.
		if (moveElapsedTime > rotateTime) {
			moveElapsedTime = moveElapsedTime - rotateTime;
		}
		eulerAngles.z = 360.0f * (moveElapsedTime / rotateTime);
		this.transform.eulerAngles = eulerAngles;
	}
}
