/*
 * Moves a supporter along the player's recorded path, frameOffset (default 12) frames behind and
 * 1.625 above it. It goes Construct then Run as the shadows do, but PhysicsUpdate runs from
 * FixedUpdate and delayX really shifts x. Leaving Construct, StartFireMode, EndFireMode and
 * RefreshReference all reset delayX and re-place it through InitializePosition.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupporterRunController : MonoBehaviourExtends 
{
	enum State
	{
		Construct,
		Run,
	}
	
	StateMachine<State> stateMachine;
	public int frameOffset = 12;
	float delayX = 12f;
	
	System.Action physicsAction;
	Dictionary<string, string> animationNameCache = new Dictionary<string, string>();

	void Awake()
	{
		this.stateMachine =	new StateMachine<State>();
		this.stateMachine.Add(State.Construct,	this.ConstructEnter,	this.ConstructUpdate,	this.ConstructExit);
		this.stateMachine.Add(State.Run,		this.RunEnter, 			null, 					null);
		this.stateMachine.SetState(State.Construct);
	}
	
	void Update () 
	{
		this.stateMachine.Update();
	}
	
	void FixedUpdate()
	{
		if( this.physicsAction != null ) this.physicsAction();
	}
	
	static PlayerController player;

	void OnDestroy()
	{
		player = null;
	}
	
	void ConstructEnter()
	{
		this.physicsAction = null;
		// Names use the raw gameObject.name, and only five tags are cached; any other tag in
		// animationLog throws in PhysicsUpdate.
		animationNameCache["@run"]        = string.Format("{0}@run",        gameObject.name);
		animationNameCache["@jump"]       = string.Format("{0}@jump",       gameObject.name);
		animationNameCache["@fall"]       = string.Format("{0}@fall",       gameObject.name);
		animationNameCache["@doubleJump"] = string.Format("{0}@doubleJump", gameObject.name);
		animationNameCache["@rolling"]    = string.Format("{0}@rolling",    gameObject.name);
	}
	
	void ConstructUpdate()
	{	
		player = RefCache.Get<PlayerController>( "PlayerController" );
		if( player == false || animator == null ) return;
		
		this.stateMachine.SetState(State.Run);
	}

	void ConstructExit()
	{
		InitializePosition();
	}
	
	void RunEnter()
	{
		this.physicsAction = this.PhysicsUpdate;
	}

	void PhysicsUpdate()
	{
		if( Time.timeScale == 0f ) return;

		int logLength = player.positionLog.Length;
		int offsetFrameCount = SubFrameCount(player.logFrameCount, this.frameOffset, logLength);
		var vector = player.positionLog[offsetFrameCount];
		vector.x -= this.delayX;

		if( player.isGiganticMode ) {
			// The expression reduces to groundCheckLog y + defaultDiffPos + 1.625, so in gigantic
			// mode the height ignores the logged player height.
			vector.y = 1.625f + (player.positionLog[offsetFrameCount].y - ( player.positionLog[offsetFrameCount].y - ( player.groundCheckLog[ offsetFrameCount ].y + player.defaultDiffPos )));
		} else {
			vector.y += 1.625f;
		}
		this.transform.position = vector;

		// Starting 12 units behind, the supporter closes to 0 over 192 fixed steps outside dash
		// and gigantic mode and drops back while either is on.
		if( ( player.GetStartDashTime() != 0f ) && ( player.GetStartGigantTime() != 0f ) ) {
			delayX = 12f;
		} else if( player.isDashMode ) {
			delayX += 5.0f/80.0f;
			if( delayX > 12f ) {
				delayX = 12f;
			}
		}
		else if( player.isGiganticMode ){
			delayX += 5.0f/80.0f;
			if( delayX > 12f ) {
				delayX = 12f;
			}
		}
		else{
			delayX -= 5.0f/80.0f;
			if( delayX < 0f ) {
				delayX = 0f;
			}
		}
		string action = player.animationLog[offsetFrameCount];
		if( player.IsDead() ) {
			// A dead player makes the supporter play rolling.
			action = "@rolling";
		}
		AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		if( !animatorStateInfo.IsName( this.animationNameCache[action] ) ) {
			animator.Play( this.animationNameCache[action] );
		}
	}

	int SubFrameCount(int lhs, int rhs, int modulo)
	{
		return (lhs + modulo - rhs) % modulo;
	}

	void InitializePosition()
	{
		// Needs player to be set; it places the supporter 12 behind and 1.625 above the lagged log
		// entry, without the gigantic-mode height rule.
		delayX = 12f;
		
		int logLength = player.positionLog.Length;
		int offsetFrameCount = SubFrameCount(player.logFrameCount, this.frameOffset, logLength);
		var vector = player.positionLog[offsetFrameCount];
		vector.x -= delayX;
		vector.y += 1.625f;
		this.transform.position = vector;
	}

	public void StartFireMode()
	{
		InitializePosition();
	}

	public void EndFireMode()
	{
		InitializePosition();
	}

	public void RefreshReference()
	{
		player = RefCache.Get<PlayerController>( "PlayerController" );
		InitializePosition();
	}
}
