/*
 * Makes one shadow member replay the player's recorded movement and animation with a lag of
 * frameOffset frames. Construct fills animationNameCache from the object's name, then waits until
 * RefCache provides the PlayerController and an animator exists; leaving Construct applies
 * sortingOrder to the sprite. Run installs PhysicsUpdate, which runs each Update: it reads
 * positionLog and animationLogForShadow at the lagged slot, plays the matching animator state and
 * keeps x at a fixed offset from the player. The start and end animation methods forward to the
 * child PlayerEffectController's shadow effects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowRunController : MonoBehaviourExtends 
{
	public int sortingOrder;
	public GameObject appearEffectPrefabs;
	public GameObject disappearEffectPrefabs;
	public Vector3 appearEffectPosition;
	public Vector3 disappearEffectPosition;
	
	enum State
	{
		Construct,
		Run,
	}
	
	StateMachine<State> stateMachine;
	public int frameOffset = 5;
	public float offsetPositionX = 2f;
	/// <summary>
	/// Subtracted from the logged x and stepped toward 0 or 12 by 0.0625 per call.
	/// </summary>
	float delayX = 12f;
	PlayerEffectController effect;
	
	delegate void PhysicsAction();
	System.Action physicsAction;
	Dictionary<string, string> animationNameCache = new Dictionary<string, string>();

	void Awake()
	{
		this.stateMachine =	new StateMachine<State>();
		this.stateMachine.Add(State.Construct,	this.ConstructEnter,	this.ConstructUpdate,	this.ConstructExit);
		this.stateMachine.Add(State.Run,		this.RunEnter, 			this.RunUpdate, 		null);
		this.stateMachine.SetState(State.Construct);
		// Awake needs a child named "PlayerEffectController".
		effect = transform.Find("PlayerEffectController").GetComponent<PlayerEffectController>();
	}
	
	void Update () 
	{
		this.stateMachine.Update();
	}

	static PlayerController player;

	void OnDestroy()
	{
		player = null;
	}
	
	void ConstructEnter()
	{
		this.physicsAction = null;
		// Keys are the action tags found in the player's log. Values are state names prefixed with
		// this object's name minus "(Clone)", so "Shadow(Clone)" resolves "@run" to "Shadow@run".
		animationNameCache["@run"]        = string.Format("{0}@run",        gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@fever"]      = string.Format("{0}@fever",      gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@hurry"]      = string.Format("{0}@hurry",      gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@dash"]       = string.Format("{0}@dash",       gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@jump"]       = string.Format("{0}@jump",       gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@hop"]        = string.Format("{0}@hop",        gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@fall"]       = string.Format("{0}@fall",       gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@doubleJump"] = string.Format("{0}@doubleJump", gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@rolling"]    = string.Format("{0}@rolling",    gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@holdOn"]     = string.Format("{0}@holdOn",     gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@spin"]       = string.Format("{0}@spin",       gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@dead"]       = string.Format("{0}@dead",       gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@invincible"] = string.Format("{0}@invincible", gameObject.name.Replace("(Clone)", string.Empty));
		animationNameCache["@otherPlayer"]= string.Format("{0}@otherPlayer",gameObject.name.Replace("(Clone)", string.Empty));
	}
	
	void ConstructUpdate()
	{	
		player = RefCache.Get<PlayerController>( "PlayerController" );
		// player == false uses Unity's object truth test, which also catches destroyed objects;
		// until both references are present the machine retries every frame.
		if( player == false || animator == null ) return;
		
		this.stateMachine.SetState(State.Run);
	}

	void ConstructExit()
	{
		// Applied on leaving Construct, so a sortingOrder set beforehand, as StartShadow does,
		// reaches the sprite.
		gameObject.transform.Find("SpriteBase/Sprite").GetComponent<SpriteRenderer>().sortingOrder = this.sortingOrder;
		effect.SetBarrier( false );
	}
	
	void RunEnter()
	{
		this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		// Animator layer 3 is forced to full weight on every entry into Run.
		if( animator.GetLayerWeight(3) != 1f ) {
			animator.SetLayerWeight(3, 1f);
		}
		this.physicsAction = this.PhysicsUpdate;
		StartShadowAnimation();
	}

	void RunUpdate()
	{
		if( this.physicsAction != null ) this.physicsAction();
	}
	
	void PhysicsUpdate()
	{
		// While the game is paused, the shadow holds its place.
		if( Time.timeScale == 0f ) return;

		int logLength = player.positionLog.Length;
		// Steps back through the circular log, for example with length 60, logFrameCount 2 and
		// frameOffset 5: (2+60-5)%60 = 57.
		int offsetFrameCount = SubFrameCount(player.logFrameCount, this.frameOffset, logLength);
		var vector = player.positionLog[offsetFrameCount];
		vector.x -= this.delayX;
		this.transform.position = vector;

		// delayX snaps to 12 when both start times are nonzero; otherwise it rises by 0.0625 per
		// call up to 12 in dash or gigantic mode, or falls to 0 outside them. A full sweep takes
		// 192 calls.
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

		// An empty tag means no change, and death forces "@dead". The state restarts only when
		// layer 0 is not already in it; a tag missing from the cache throws KeyNotFoundException.
		var action = player.animationLogForShadow[offsetFrameCount];
		if( player.IsDead() ) {
			action = "@dead";
		}
		if( action != string.Empty ) {
			AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
			if( !animatorStateInfo.IsName( this.animationNameCache[action] ) ) {
				animator.Play( this.animationNameCache[action] );
			}
		}
		
		var position = this.transform.position;
		// x is replaced with the player's current x plus offsetPositionX, so the spacing stays
		// fixed and only y and z follow the lagged log.
		position.x = player.transform.position.x;
		position.x += this.offsetPositionX;
		this.gameObject.transform.position = position;
	}

	int SubFrameCount(int lhs, int rhs, int modulo)
	{
		// Adding modulo before subtracting keeps the index non-negative while rhs is no greater
		// than lhs + modulo.
		return (lhs + modulo - rhs) % modulo;
	}
	
	public void StartShadowAnimation()
	{
		effect.SetShadowAppear( true );
		effect.SetBarrier( false );
	}

	public void EndShadowAnimation()
	{
		effect.SetShadowDisappear( true );
	}

	public void AppearBurstEffect()
	{
		// Without a prefab, nothing happens; the pooled instance is positioned but not tracked
		// here.
		if( !appearEffectPrefabs ) return;
		var pool = PoolContainer.GetPool(appearEffectPrefabs);
		GameObject instance = pool.AllocateInstance();
		instance.transform.position = this.transform.position + appearEffectPosition;
	}

	public void DisappearBurstEffect()
	{
		if( !disappearEffectPrefabs ) return;
		var pool = PoolContainer.GetPool(disappearEffectPrefabs);
		GameObject instance = pool.AllocateInstance();
		instance.transform.position = this.transform.position + disappearEffectPosition;
	}
}
