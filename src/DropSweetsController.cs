/*
 * Sends a sweet from its spawn point up to a fixed point near the camera, holds it there, then
 * drops it toward a target, with every position kept relative to the camera. Awake builds the
 * state machine and registers UpdateImpl with UpdateProxy. Each frame then flows Construct →
 * Initialize → Rise → Wait → Fall. The attached Ferromagnetism and hitCollider are switched on
 * only from Wait onward. While the magnet is active, Fall stops moving the sweet so that
 * Ferromagnetism alone places it. At the end of Fall, or when the camera is gone, the object
 * deactivates itself, and OnDisable resets it for reuse.
 */
using System;
using UnityEngine;

/// <summary>
/// おかし出発演出
/// </summary>
public class DropSweetsController : MonoBehaviourExtends
{
    private enum State
    {
        Construct,
        Refresh,
        Initialize,
        Rise,
        Wait,
        Fall,
    }

    //--------

    public Ferromagnetism ferromagnetism;
    public Collider2D hitCollider;

    private StateMachine<State> stateMachine;
    private bool constructed;
    private float elapsed;

    /// <summary>
    /// The three phase lengths are in seconds of scaled time. Rise, Wait and Fall each run their
    /// own timer out on elapsed.
    /// </summary>
    private float riseDuration = 1f;
    private float waitDuration = 0.5f;
    private float fallDuration = 1.5f;

    private Vector3 start = Vector3.zero;
    /// <summary>
    /// Offset from the camera where the rise ends and the fall begins. Both Rise and Fall
    /// interpolate through it.
    /// </summary>
    private Vector3 turning = new Vector3(+24f, +8f, 0f);
    private Vector3 goal = new Vector3(-24f, 0f, 0f);

    /// <summary>
    /// Cached across all instances and cleared when any instance is destroyed. InitializeUpdate
    /// looks it up again when it is null.
    /// </summary>
    private static SupporterRunController supporter;
    private static CameraController runCamera { get { return RefCache.Get<CameraController>("CameraController"); } }

    private void Awake()
    {
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
        stateMachine.Add(State.Initialize, null, InitializeUpdate, null);
        stateMachine.Add(State.Rise, null, RiseUpdate, RiseExit);
        stateMachine.Add(State.Wait, WaitEnter, WaitUpdate, WaitExit);
        stateMachine.Add(State.Fall, null, FallUpdate, null);
        stateMachine.SetState(State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnEnable()
    {
        if (stateMachine == null)
        {
            return;
        }
        // The first enable after Awake returns early above, because Awake already set Construct.
        // Later re-enables skip the camera wait once it has succeeded.
        stateMachine.SetState(constructed ? State.Initialize : State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnDisable()
    {
        if (stateMachine != null)
        {
            UpdateProxy.Remove(UpdateImpl);
        }
        // Resets the object for reuse: it is moved back to the origin, and the magnet and collider
        // stay off until the next Wait.
        transform.position = Vector3.zero;
        ferromagnetism.enabled = false;
        hitCollider.enabled = false;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        supporter = null;
    }

    private void UpdateImpl()
    {
        stateMachine.Update();
    }

    private void ConstructUpdate()
    {
        if (!runCamera)
        {
            return;
        }
        // Construct END.
        stateMachine.SetState(State.Initialize);
    }

    private void ConstructExit()
    {
        constructed = true;
    }

    private void InitializeUpdate()
    {
        if (!runCamera)
        {
            gameObject.SetActive(false);
            return;
        }
        ferromagnetism.enabled = false;
        hitCollider.enabled = false;
        supporter = supporter ?? RefCache.Get<SupporterRunController>("SupporterRunController");
        // Stores the start as an offset from the camera, so the path follows the scrolling view
        // rather than world space.
        start = transform.position - runCamera.transform.position;
        start.z = 0f;
        if (supporter)
        {
            goal = supporter.transform.position - runCamera.transform.position;
            // Pushes the goal a quarter further along the line from the turning point, past the
            // supporter. Example: a supporter offset of (-20,0) gives (-20,0) + ((-20,0) - (24,8))
            // * 0.25 = (-31,-2).
            goal = goal + (goal - turning) * 0.25f;
        }
        else
        {
            // With no supporter, the goal keeps its x of -24 and gets a random height within ±4.
            goal.y = UnityEngine.Random.Range(-4f, 4f);
        }
        elapsed = 0f;
        
        stateMachine.SetState(State.Rise);
    }

    private void RiseUpdate()
    {
        if (!runCamera)
        {
            gameObject.SetActive(false);
            return;
        }
        if (Time.timeScale == 0f)
        {
            return;
        }
        Vector3 position = transform.position;
        float rate = elapsed / riseDuration;
        // Rate runs from 0 toward 1 over riseDuration. It is computed before elapsed advances, so
        // the last Rise frame stays just short of turning, and WaitEnter snaps the sweet onto it.
        position = Vector3.Lerp(start, turning, rate) + runCamera.transform.position;
        position.z = 0f;
        transform.position = position;
        // 360 * 3 * rate gives three full counter-clockwise turns over the rise.
        transform.rotation = Quaternion.Euler(0f, 0f, (360f * 3f) * rate);
        elapsed = elapsed + Time.deltaTime;
        if (elapsed >= riseDuration)
        {
            stateMachine.SetState(State.Wait);
        }
    }

    private void RiseExit()
    {
        // Carries this frame's overshoot past riseDuration into Wait's timer instead of dropping
        // it.
        elapsed = elapsed - riseDuration;
    }

    private void WaitEnter()
    {
        if (!runCamera)
        {
            gameObject.SetActive(false);
            return;
        }
        // Lets the player attract or collect the sweet only once it has reached the turning point.
        ferromagnetism.enabled = true;
        hitCollider.enabled = true;
        Vector3 position = turning + runCamera.transform.position;
        position.z = 0f;
        transform.position = position;
        transform.rotation = Quaternion.identity;
    }

    private void WaitUpdate()
    {
        if (!runCamera)
        {
            gameObject.SetActive(false);
            return;
        }
        if (Time.timeScale == 0f)
        {
            return;
        }
        Vector3 position = turning + runCamera.transform.position;
        position.z = 0f;
        transform.position = position;
        elapsed = elapsed + Time.deltaTime;
        if (elapsed >= waitDuration)
        {
            stateMachine.SetState(State.Fall);
        }
    }

    private void WaitExit()
    {
        // Carries the overshoot into Fall, the same way RiseExit does.
        elapsed = elapsed - waitDuration;
    }

    private void FallUpdate()
    {
        if (!runCamera)
        {
            gameObject.SetActive(false);
            return;
        }
        if (Time.timeScale == 0f)
        {
            return;
        }
        // While the magnet pulls the sweet, this method neither moves it nor advances elapsed, so
        // the fall resumes from the same rate if the pull ends.
        if (ferromagnetism.activeMagnetic)
        {
            return;
        }
        float rate = elapsed / fallDuration;
        Vector3 position = Vector3.zero;
        position = Vector3.Lerp(turning, goal, rate) + runCamera.transform.position;
        position.z = 0f;
        transform.position = position;
        // The negative angle spins the sweet three turns clockwise, the opposite of the rise.
        transform.rotation = Quaternion.Euler(0f, 0f, -(360f * 3f) * rate);
        elapsed = elapsed + Time.deltaTime;
        if (elapsed >= fallDuration)
        {
            gameObject.SetActive(false);
        }
    }
}
