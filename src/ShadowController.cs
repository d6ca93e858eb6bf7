/*
 * Drives up to four shadow copies of the player, held in shadowMenberList. They are visible while
 * the player is in neither dash nor gigantic mode and hidden while it is in either. StartShadow
 * runs on every enable: it lays the members out around the player and enters Run. Run and Wait
 * then alternate, and each pass plays the members' end or start animation once, waits appearTime
 * and hides or shows every member. FinishShadow enters Finish, which hides the members, returns
 * them to their pools if the player died and disables this component. The player reference is
 * static, so every instance shares it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowController : MonoBehaviourExtends
{
	public List<GameObject> shadowMenberList = new List<GameObject>();

	enum State
	{
		Construct,
		RunWait,
		Run,
		Wait,
		Finish,
	}
	
	StateMachine<State> stateMachine;
	/// <summary>
	/// Seconds that each state accumulates from Time.deltaTime between starting the animations and
	/// changing visibility; at 60 fps this is about 15 frames.
	/// </summary>
	float appearTime = 0.25f;

	void Awake()
	{
		this.stateMachine =	new StateMachine<State>();
		this.stateMachine.Add(State.Construct,	null,				this.ConstructUpdate,	null);
		this.stateMachine.Add(State.RunWait,	null,				null,					null);
		this.stateMachine.Add(State.Run,		this.RunEnter,		this.RunUpdate,			null);
		this.stateMachine.Add(State.Wait,		this.WaitEnter,		this.WaitUpdate,		null);
		this.stateMachine.Add(State.Finish,		this.FinishEnter,	this.FinishUpdate,		null);
		this.stateMachine.SetState(State.Construct);
	}

	void Update () 
	{
		this.stateMachine.Update();
	}

	/// <summary>
	/// Shared by all instances; OnDestroy on any one of them clears it for all.
	/// </summary>
	static PlayerController player;

	void OnEnable()
	{
		StartShadow();
	}

	void OnDestroy()
	{
		player = null;
	}

	void ConstructUpdate()
	{
		player = gameObject.GetComponent<PlayerController>();
		
		this.stateMachine.SetState(State.RunWait);

	}
	
	float deltaTime;
	bool animationFlg;

	void RunEnter()
	{
		this.deltaTime = 0f;
		animationFlg   = false;
	}

	void RunUpdate()
	{
		// Nothing happens while the list is empty or while the player is in neither dash nor
		// gigantic mode.
		if( shadowMenberList.Count == 0 ) return;
		if( ( player.isDashMode == false ) && ( player.isGiganticMode == false ) ) return;
		// animationFlg limits the end animation to once per entry into the state; each Enter
		// method resets it together with the timer.
		if( !animationFlg ) {
			for( int i=0; i<shadowMenberList.Count; i++ ) {
				shadowMenberList[ i ].GetComponent<ShadowRunController>().EndShadowAnimation();
			}
			animationFlg = true;
		}
		this.deltaTime += Time.deltaTime;
		if( deltaTime < appearTime )	return;

		for( int i=0; i<shadowMenberList.Count; i++ ) {
			if( shadowMenberList[ i ].activeSelf ) {
				shadowMenberList[ i ].SetActive( false );
			}
		}
		this.stateMachine.SetState(State.Wait);
	}

	void WaitEnter()
	{
		this.deltaTime = 0f;
		animationFlg   = false;
	}

	void WaitUpdate()
	{
		if( shadowMenberList.Count == 0 ) return;
		// The mirror of Run: it waits until both modes have ended, starts the appear animations,
		// and after appearTime shows every member and returns to Run.
		if( ( player.isDashMode == true ) || ( player.isGiganticMode == true ) ) return;
		if( !animationFlg ) {
			for( int i=0; i<shadowMenberList.Count; i++ ) {
				shadowMenberList[ i ].GetComponent<ShadowRunController>().StartShadowAnimation();
			}
			animationFlg = true;
		}
		this.deltaTime += Time.deltaTime;
		if( deltaTime < appearTime )	return;

		for( int i=0; i<shadowMenberList.Count; i++ ) {
			if( !shadowMenberList[ i ].activeSelf ) {
				shadowMenberList[ i ].SetActive( true );
			}
		}
		this.stateMachine.SetState(State.Run);
	}
	
	void FinishEnter()
	{
		this.deltaTime = 0f;
		animationFlg   = false;
	}
	
	void FinishUpdate()
	{
		if( shadowMenberList.Count == 0 ) return;
		// Here only members that are still shown get the end animation.
		if( !animationFlg ) {
			for( int i=0; i<shadowMenberList.Count; i++ ) {
				if( shadowMenberList[ i ].activeSelf ) {
					shadowMenberList[ i ].GetComponent<ShadowRunController>().EndShadowAnimation();
				}
			}
			animationFlg = true;
		}
		this.deltaTime += Time.deltaTime;
		if( deltaTime < appearTime )	return;
		
		for( int i=0; i<shadowMenberList.Count; i++ ) {
			if( shadowMenberList[ i ].activeSelf ) {
				shadowMenberList[ i ].SetActive( false );
			}
		}

		// Members go back to their pools only if the player is dead or killed; otherwise they stay
		// hidden in the list.
		if( player.IsDead() || player.IsKilled() ) {
			foreach( var shadow in shadowMenberList ) {
				PoolContainer.ReleaseToPrefabPools(shadow);
			}
		}

		// This disables the component itself, so Update stops; re-enabling it calls StartShadow
		// through OnEnable.
		gameObject.GetComponent<ShadowController>().enabled = false;
	}

	public void StartShadow()
	{
		player = gameObject.GetComponent<PlayerController>();
		for( int i=0; i<shadowMenberList.Count; i++ ) {
			shadowMenberList[ i ].SetActive( true );
			ShadowRunController shadowRunController = shadowMenberList[ i ].GetComponent<ShadowRunController>() ;
			// The index sets the layout: members 0 and 3 sit 4 units out with sortingOrder -4 and
			// a 5-frame lag, while 1 and 2 sit 2 units out with -3 and a 3-frame lag. Members
			// beyond index 3 are shown with their own defaults.
			switch( i ) {
			case 0:
				shadowMenberList[ i ].transform.Translate( -4f, 0f, 0f );
				shadowRunController.offsetPositionX = -4f;
				shadowRunController.sortingOrder     = -4;
				shadowRunController.frameOffset      = 5;
				break;
			case 1:
				shadowMenberList[ i ].transform.Translate( -2f, 0f, 0f );
				shadowRunController.offsetPositionX = -2f;
				shadowRunController.sortingOrder     = -3;
				shadowRunController.frameOffset      = 3;
				break;
			case 2:
				shadowMenberList[ i ].transform.Translate(  2f, 0f, 0f );
				shadowRunController.offsetPositionX = 2f;
				shadowRunController.sortingOrder     = -3;
				shadowRunController.frameOffset      = 3;
				break;
			case 3:
				shadowMenberList[ i ].transform.Translate(  4f, 0f, 0f );
				shadowRunController.offsetPositionX = 4f;
				shadowRunController.sortingOrder     = -4;
				shadowRunController.frameOffset      = 5;
				break;

			default:
				break;
			}
		}
		this.stateMachine.SetState(State.Run);
	}

	public void FinishShadow()
	{
		this.stateMachine.SetState(State.Finish);
	}

}
