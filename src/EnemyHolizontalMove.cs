/*
 * Moves the enemy horizontally through its Rigidbody2D, at a speed set relative to the ground's
 * scroll speed. On each enable, Init reads the ground velocity, then Wait zeroes the body's
 * velocity for delayTime seconds. Move then sets the x velocity once and leaves physics to keep
 * it, and StopMove zeroes x velocity. The machine is stepped through UpdateProxy, skipping frames
 * with non-positive deltaTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyHolizontalMove : MonoBehaviour 
{
	public float delayTime; 		// 待機場
	public float moveReferenceX;
	Vector2 defaultVelocity = new Vector2(0.0f, 0.0f);
	private float moveVelocityX;
	private float elapsedTime;

	private enum State {
		Init,
		Wait,
		Move,
		Stop,
	}
	private StateMachine<State> stateMachine;





	private void Awake () 
	{
		stateMachine = new StateMachine<State> ();

		stateMachine.Add(State.Init, null, InitUpdate);
		stateMachine.Add(State.Wait, WaitEnter, WaitUpdate);
		stateMachine.Add(State.Move, MoveEnter);
		stateMachine.Add(State.Stop, StopEnter);

		stateMachine.SetState(State.Wait);

		UpdateProxy.Add(UpdateImpl);
	}


	private void OnEnable () 
	{
		if (stateMachine == null ) {
			return;
		}
		stateMachine.SetState(State.Init);

		UpdateProxy.Add(UpdateImpl);
	}


	private void OnDisable () 
	{
		UpdateProxy.Remove(UpdateImpl);
	}


	private void UpdateImpl ()
	{
		if (Time.deltaTime <= 0.0f) {
			return;
		}
		
		stateMachine.Update();
	}

	public void StopMove () 
	{
		stateMachine.SetState (State.Stop);
	}

	/// <summary>
	/// Retried each frame until the GroundController is found.
	/// </summary>
	private void InitUpdate ()
	{
		// GroundController参照
		GroundController ground = RefCache.Get<GroundController> ("GroundController");
		if (ground == null) {
			return;
		}

		// 基準速度
		float groundScrollVelocity = ground.velocityX;
		// 絶対移動量 - (基準 - 現在速度)
		moveVelocityX = -(moveReferenceX - groundScrollVelocity);

		stateMachine.SetState (State.Wait);
	}


	private void WaitEnter ()
	{
		elapsedTime = 0.0f;
		GetComponent<Rigidbody2D> ().velocity = defaultVelocity;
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
		Vector2 v = GetComponent<Rigidbody2D> ().velocity;
		v.x = moveVelocityX;
		GetComponent<Rigidbody2D> ().velocity = v;
	}

	private void StopEnter ()
	{
		Vector2 v = GetComponent<Rigidbody2D> ().velocity;
		v.x = 0.0f;
		GetComponent<Rigidbody2D> ().velocity = v;
	}
}
