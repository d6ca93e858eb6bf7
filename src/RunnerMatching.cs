/*
 * Lists nearby hosts for a run session in a grid and times out the search if none appear.
 * SetServerList adds one row per new host, or gives an already listed user its new peer ID, and
 * the first accepted host stops the 40-second search timer. RemoveHost drops rows and starts a
 * fresh search through Reload once none remain. Update drives one of two bouncing-sprite
 * animations that share animateTimer and animateCount: the searching one while the timer runs, and
 * the connecting one after StartSessionAnimate. On timeout it opens a disconnect dialog and
 * closes, and CloseWindow ends the session on SessionSceneController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RunnerMatching : DialogBase
{
	public UIGrid grid;
	public Transform JustaMoment;
	public GameObject Searching;
	public UIButton reloadBtn;

	private float animateTimer;
	private int animateCount;
	/// <summary>
	/// True only while searching with no host accepted yet; gates both the timeout count and the
	/// searching animation in Update.
	/// </summary>
	private bool sessionTimerEnabled;
	private float sessionTimer;
	private bool connectTimerEnabled;
	/// <summary>
	/// Set only on timeout, so CloseWindow plays the error sound instead of the close voice.
	/// </summary>
	private bool sessionDisCon;
	private List<PeerInfo> availableServerList = new List<PeerInfo>();
	private float sessionDuration = 40f;

	protected override void Start ()
	{
		sessionDisCon = false;
		animateTimer = 0f;

		sessionTimerEnabled = true;

		JustaMoment.gameObject.SetActive( false );
	}

	public void SetServerList ( PeerInfo server )
	{
		// A peer ID already listed is ignored, and the next check skips the player's own user ID.
		if ( availableServerList.Find( s => s.peerID.Equals( server.peerID ) ) != null )
			return;

		if ( server.userID.Equals( GameData.userData.GetString( Api.Key.UserID ) ) )
			return;

		if ( sessionTimerEnabled )
			sessionTimerEnabled = false;

		if ( Searching.activeSelf )
			Searching.SetActive( false );

		if ( !reloadBtn.isEnabled )
			reloadBtn.isEnabled = true;

		// Same user under a new peer ID keeps its existing row; only the stored peer ID changes.
		if ( availableServerList.Find( s => s.userID.Equals( server.userID ) ) != null )
		{
			ChangeHostPeer( server );
			return;
		}

		availableServerList.Add( server );

		GameObject userList = Instantiate( Resources.Load<GameObject>( "Prefabs/Dialog/Session/RunnerUserList" ) ) as GameObject;
		RunnerUserList hostPeer = userList.transform.GetComponent<RunnerUserList>();
		hostPeer.SetData( server.userID, server.peerID, server.cosplayID, server.level, server.displayName );
		userList.transform.parent = grid.transform;
		// Rows are named by load time, so lookups go by the RunnerUserList data rather than by
		// name.
		userList.name = string.Format( "Host{0}", Time.timeSinceLevelLoad );
		userList.transform.localScale = new Vector3( 1f, 1f, 1f );

		grid.Reposition();
	}

	public void Reload ()
	{

		AudioPlayer.PlaySE( "Select" );
		clearPanel();
		JustaMoment.gameObject.SetActive( false );

		// Reset so the new search gets the full sessionDuration before timing out.
		sessionTimer = 0f;
		sessionTimerEnabled = true;
		Searching.SetActive( true );
		reloadBtn.isEnabled = false;

		var sessionSceneController = GameObject.Find( "SessionSceneController" ).GetComponent<SessionSceneController>();
		sessionSceneController.ReloadHostList();
	}

	private void clearPanel ()
	{
		int count = grid.transform.childCount;

		// Destroy is deferred until the end of the frame, so childCount and GetChild indices stay
		// valid for the whole loop.
		for ( int i = 0; i < count; i++ )
			Destroy( grid.transform.GetChild( i ).gameObject );

		availableServerList.Clear();
	}

	public void RemoveHost ( string peerID )
	{

		foreach ( var server in availableServerList )
		{
			if ( server.peerID == peerID )
			{
				// The break right after is needed, since continuing a foreach over a list after
				// Remove throws.
				availableServerList.Remove( server );
				RunnerUserList[] users = grid.transform.GetComponentsInChildren<RunnerUserList>();

				foreach ( var user in users )
				{
					if ( user.peerID == peerID )
					{
						Destroy( user.gameObject );
						break;
					}
				}

				break;
			}
		}

		if ( availableServerList.Count > 0 )
			grid.Reposition();
		else if ( !connectTimerEnabled )
			Reload();
	}

	private void ChangeHostPeer ( PeerInfo server )
	{

		RunnerUserList[] users = grid.transform.GetComponentsInChildren<RunnerUserList>();

		foreach ( var user in users )
		{
			if ( user.userID.Equals( server.userID ) )
			{
				user.ChangePeerID( server.peerID );
				break;
			}
		}

		// The old entry for the user is removed and the new one appended, so that host moves to
		// the end of the list.
		availableServerList.Remove( availableServerList.Find( s => s.userID.Equals( server.userID ) ) );
		availableServerList.Add( server );
	}

	#region Animate
	private void ConnectAnimation ()
	{
		animateTimer += Time.deltaTime;

		if ( animateTimer < 0.2f )
			return;

		for ( int i = 0; i < JustaMoment.childCount; i++ )
		{
			Transform t = JustaMoment.GetChild( i );
			Vector3 scale = t.localPosition;

			// Every 0.2 s the child named Sprite_{n} is lifted to y 130 and the others above 100
			// drop back; animateCount runs 0 to 5 and wraps, e.g. 5 becomes 6 % 6 = 0. The
			// variable named scale holds a position.
			if ( t.name.Equals( string.Format( "Sprite_{0}", animateCount ) ) )
				scale.y = 130;
			else
			{
				if ( scale.y > 100 )
					scale.y = 100;
			}

			JustaMoment.GetChild( i ).localPosition = scale;
		}

		animateCount = ( ++animateCount ) % 6;
		animateTimer = 0f;
	}

	private void SessionAnimation ()
	{
		animateTimer += Time.deltaTime;

		if ( animateTimer < 0.2f )
			return;

		for ( int i = 0; i < Searching.transform.childCount; i++ )
		{
			Transform t = Searching.transform.GetChild( i );
			Vector3 scale = t.localPosition;

			if ( t.name.Equals( string.Format( "Sprite_{0}", animateCount ) ) )
				scale.y = 30;
			else
			{
				if ( scale.y > 0 )
					scale.y = 0;
			}

			Searching.transform.GetChild( i ).localPosition = scale;
		}

		animateCount = ( ++animateCount ) % 6;
		animateTimer = 0f;
	}
	#endregion

	public void StartSessionAnimate ()
	{
		clearPanel();
		JustaMoment.gameObject.SetActive( true );
		// Stops the search timeout and switches Update to the connecting animation.
		sessionTimerEnabled = false;
		connectTimerEnabled = true;
	}

	protected override void Update ()
	{
		if ( connectTimerEnabled )
			ConnectAnimation();

		if ( sessionTimerEnabled )
		{
			sessionTimer += Time.deltaTime;

			SessionAnimation();

			// Reached after more than 40 s of searching with no host, e.g. 40.01 > 40.
			if ( sessionDuration < sessionTimer )
			{
				GameObject modal = DialogController.Open( transform.parent.parent.gameObject,
				                                         "Battle/Error/SessionDisconnect", false );

				SessionDisConnect dialogScript = modal.transform.FindChild( childName ).GetComponent<SessionDisConnect>();
				sessionDisCon = true;
				dialogScript.ChangeMessage( L10n.Get( "リーダーがみつかりませんでした\nもう一度さがすか、リーダーになろう！\n\n※いっしょにあそぶ人が近くにいないと\nみんなでランはできません" ) );
				dialogScript.ChangeText2Flg( false );
				CloseWindow();
			}
		}
	}

	public override void Close ( GameObject go )
	{
		base.Close( go );
	}

	public override void CloseWindow ()
	{
		if ( sessionDisCon )
		{
			sessionDisCon = false;
			AudioPlayer.PlaySingleSE( "Error" );
		}
		else
			AudioUtil.PlaySingleVoice( "say_close" );

		// Cleared before telling the controller to disable its touch button and end the session.
		availableServerList.Clear();

		var sessionSceneController = GameObject.Find( "SessionSceneController" ).GetComponent<SessionSceneController>();
		sessionSceneController.switchTouchBtn( false );
		sessionSceneController.EndSession();

		base.CloseWindow();
	}
}
