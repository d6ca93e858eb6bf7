/*
 * Swings the object's z rotation between defaultAngleZ and returnAngleZ after an optional delay,
 * taking one second per direction. A Wait/Move/Stop machine is stepped through UpdateProxy,
 * skipping frames with non-positive deltaTime. Wait and Move reset all Euler angles to zero on
 * entry. StopMove freezes the current angle because Stop has no callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyRotatePingPongZ : MonoBehaviour 
{
	public float delayTime; 		// 待機場
	public float moveSecondTime;
	public float defaultAngleZ = -10.0f;
	public float returnAngleZ = 10.0f;
	public float moveDistanceZ;
	Vector3 defaultAngles = new Vector3(0.0f, 0.0f, 0.0f);
	private float elapsedTime;

	public float gap;
	private float period;
	private float start;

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

		stateMachine.SetState(State.Move);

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
		elapsedTime = 0.0f;
		this.transform.eulerAngles = defaultAngles;
	}


	private void MoveUpdate ()
	{
		
		// 回転量
		this.elapsedTime += Time.deltaTime;
		Vector3 eulerAngles = this.transform.eulerAngles;
		// PingPong with length 1 makes t climb from 0 to 1 and fall back every two seconds. For
		// example, an elapsed time of 1.25 gives 0.75, heading back toward defaultAngleZ.
		eulerAngles.z = Easing.Apply (defaultAngleZ, returnAngleZ, Mathf.PingPong (this.elapsedTime, 1f), Easing.Type.Linear);
		this.transform.eulerAngles = eulerAngles;
	}
}
