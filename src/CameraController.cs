/*
 * Moves the camera with a four-state machine. Construct resolves one missing reference per frame
 * (the player from RefCache, the background by object name, the fade from child "Board") and then
 * records the background's offset from the camera. Wait holds the camera until the player dashes
 * or passes the follow point. Run copies the player's horizontal velocity into the Rigidbody2D,
 * and Dead lets that velocity decay. After Construct, every state keeps the background at the
 * recorded offset.
 */
using UnityEngine;

public class CameraController : MonoBehaviourExtends
{
	private enum State
	{
        Construct,
		Wait,
		Run,
        Dead,
	}

	StateMachine<State> stateMachine;

	public Transform background { get; private set; }
    public FadeController fade { get; private set; }

    public float playerRelativePositionX;

	Vector3 backgroundRelativePosition;
	float velocityX = 0;

    PlayerController player;

	void Awake () {
		stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
		stateMachine.Add(State.Wait, WaitEnter, WaitUpdate);
		stateMachine.Add(State.Run, null, RunUpdate);
        stateMachine.Add(State.Dead, null, DeadUpdate);
        stateMachine.SetState(State.Construct);

        // Registering under "CameraController" lets other code such as DelayActivation find this
        // camera. The entry is removed in OnDestroy.
        RefCache.Set("CameraController", this);
    }

	void Update () {
		stateMachine.Update();
	}
	
	void OnDestroy () {
        RefCache.Remove("CameraController");
	}

    #region Construct
    void ConstructUpdate()
    {
        // Each early return means at most one reference is resolved per frame, so Construct lasts
        // at least four frames.
        if (player == null)
        {
            player = RefCache.Get<PlayerController>("PlayerController");
            return;
        }
        if (background == null)
        {
            background = GameObject.Find("BackgroundSprite").transform;
            return;
        }
        if (fade == null)
        {
            fade = transform.Find("Board").GetComponent<FadeController>();
            return;
        }

        // The offset is captured once; every later state adds it back to the camera position.
        backgroundRelativePosition = background.transform.position - transform.position;
        stateMachine.SetState(State.Wait);
    }

    void ConstructExit()
    { }
    #endregion

    #region Wait
    void WaitEnter()
	{
		velocityX = 0;
	}

	void WaitUpdate()
	{
		background.position = transform.position + backgroundRelativePosition;

        // There is no return after the switch, so the rest of this method still runs in this
        // frame.
        if (player.IsDead() == false && player.isDashMode == true)
        {
            stateMachine.SetState(State.Run);
        }
        
        // A positive distance means the player has not reached camera x plus
        // playerRelativePositionX. With the camera at 0 and an offset of 2, a player at 1.5 gives
        // 0.5 and the camera keeps waiting. A player at 2.5 gives -0.5, so the camera snaps to 0.5
        // and starts running.
        var distance = transform.position.x + playerRelativePositionX - player.transform.position.x;
        if (distance > 0)
        {
            return;
        }

        Vector3 pos = transform.position;
        pos.x = player.transform.position.x - playerRelativePositionX;
        transform.position = pos;

        stateMachine.SetState(State.Run);
    }
    #endregion

    #region Run
    void RunUpdate()
	{
		background.position = transform.position + backgroundRelativePosition;

        if (player.IsDead() == true)
        {
            stateMachine.SetState(State.Dead);
            return;
        }

        // The velocity is written only when it differs, and y is forced to 0 so the camera moves
        // only horizontally.
        velocityX = player.velocityX;
		if (GetComponent<Rigidbody2D>().velocity.x != velocityX)
        {
			Vector2 velocity = GetComponent<Rigidbody2D>().velocity;
			velocity.x = velocityX;
			velocity.y = 0;
			GetComponent<Rigidbody2D>().velocity = velocity;
		}
	}
    #endregion

    #region Dead
    void DeadUpdate()
	{
		background.position = transform.position + backgroundRelativePosition;

        // The speed is scaled by 0.98 each frame, so it depends on frame rate. After 60 frames
        // about 0.30 of the starting speed is left.
        velocityX *= 0.98f;
        if (GetComponent<Rigidbody2D>().velocity.x != velocityX)
        {
            Vector2 velocity = GetComponent<Rigidbody2D>().velocity;
            velocity.x = velocityX;
            velocity.y = 0;
            GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }
    #endregion

    /// <summary>
    /// The three delay checks differ only in their thresholds of 0.075, 0.125 and 3. All return
    /// false while the camera is stopped or the player is in dash mode, and a positive delayX means
    /// the player is behind the follow point.
    /// </summary>
    public bool IsPlayerDelayedLittle()
    {
        if (velocityX == 0)
        {
            return false;
        }
        if (player.isDashMode)
        {
            return false;
        }

        var delayX = transform.position.x + playerRelativePositionX - player.transform.position.x;
        return delayX > 0.075f;
    }

    public bool IsPlayerDelayed()
    {
        if (velocityX == 0)
        {
            return false;
        }
        if (player.isDashMode)
        {
            return false;
        }

        var delayX = transform.position.x + playerRelativePositionX - player.transform.position.x;
        return delayX > 0.125f;
    }

    public bool IsPlayerDelayedVery()
    {
        if (velocityX == 0)
        {
            return false;
        }
        if (player.isDashMode)
        {
            return false;
        }

        var delayX = transform.position.x + playerRelativePositionX - player.transform.position.x;
        return delayX > 3f;
    }

    public void StartFireMode()
    {
    }

    public void EndFireMode()
    {
    }

    /// <summary>
    /// Fetches the player again and jumps straight to Run, skipping Construct and Wait.
    /// </summary>
    public void RefreshReference()
    {
        player = RefCache.Get<PlayerController>("PlayerController");
        stateMachine.SetState(State.Run);
    }
}
