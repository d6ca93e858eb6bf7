/*
 * Floats an item across the screen in a straight line from a randomized start to a randomized
 * goal, both relative to the camera, over dulation seconds, with a wobble added on top. Construct
 * waits for the camera and picks up any Ferromagnetism. Initialize picks the endpoints, and Run
 * moves the item until the time is up, then deactivates it. While the magnet is active, Run leaves
 * the position alone and does not advance the timer.
 */
using System;
using UnityEngine;

/// <summary>
/// 補給エリア移動
/// </summary>
public class HeartMoveController : MonoBehaviourExtends
{
    private enum State
    {
        Construct,
        Initialize,
        Run,
    }

    //--------

    private StateMachine<State> stateMachine;
    private bool constructed;
    private float elapsed;
    /// <summary>
    /// Random phase offset from 0 to 1, so items spawned together do not wobble in step.
    /// </summary>
    private float intervalBlur;

    private Ferromagnetism ferromagnetism;

    public float dulation = 4f;
    public Vector3 startPosition = new Vector3(+24f, +16f, 0f);
    public Vector3 goalPosition = new Vector3(-24f, -16f, 0f);

    public float startPositionBlur = 4f;
    public float goalPositionBlur = 4f;

    private Vector3 start = Vector3.zero;
    private Vector3 goal = Vector3.zero;

    /// <summary>
    /// Shared among all instances and cleared when any one is destroyed; RunUpdate looks it up again.
    /// </summary>
    private static CameraController runCamera;

    private void Awake()
    {
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, null, ConstructUpdate, null);
        stateMachine.Add(State.Initialize, null, InitializeUpdate, null);
        stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
        stateMachine.SetState(State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnEnable()
    {
        if (stateMachine == null)
        {
            return;
        }
        stateMachine.SetState(constructed ? State.Initialize : State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnDisable()
    {
        if (stateMachine != null)
        {
            UpdateProxy.Remove(UpdateImpl);
        }
    }

    private void OnDestroy()
    {
        runCamera = null;
    }

    private void UpdateImpl()
    {
        stateMachine.Update();
    }

    private void ConstructUpdate()
    {
        runCamera = runCamera ?? RefCache.Get<CameraController>("CameraController");
        if (!runCamera)
        {
            return;
        }
        ferromagnetism = GetComponent<Ferromagnetism>();
        // Construct END.
        constructed = true;
        stateMachine.SetState(State.Initialize);
    }

    private void InitializeUpdate()
    {
        Vector2 discStart = UnityEngine.Random.insideUnitCircle * startPositionBlur;
        // The x scatter is doubled, so the spread is an ellipse twice as wide as it is tall. With
        // blur 4, x varies by up to ±8 and y by up to ±4.
        start.x = startPosition.x + discStart.x * 2f;
        start.y = startPosition.y + discStart.y;
        Vector2 discGoal = UnityEngine.Random.insideUnitCircle * goalPositionBlur;
        goal.x = goalPosition.x + discGoal.x * 2f;
        goal.y = goalPosition.y + discGoal.y;
        stateMachine.SetState(State.Run);
    }

    private void RunEnter()
    {
        intervalBlur = UnityEngine.Random.Range(0f, 1f);
        elapsed = 0f;
    }

    private void RunUpdate()
    {
        if (Time.timeScale == 0f)
        {
            return;
        }
        if (ferromagnetism && ferromagnetism.activeMagnetic)
        {
            return;
        }
        runCamera = runCamera ?? RefCache.Get<CameraController>("CameraController");
        if (!runCamera)
        {
            return;
        }
        // Fraction of the trip completed. Example: 2 of 4 seconds puts the item halfway from start
        // to goal.
        float destant = elapsed / dulation;
        float separate = Time.time + intervalBlur;
        Vector3 position = Easing.Apply(start, goal, destant, Easing.Type.Linear) + runCamera.transform.position;
        // The eased PingPong spans 0..1, so after subtracting 0.5 the x wobble ranges over ±4
        // units and repeats every 2 seconds.
        position.x = position.x + (Easing.Interpolation(Mathf.PingPong(separate, 1), Easing.Type.InOutQuad) - 0.5f) * 8f;
        // The same cycle with a sine ease gives a smaller vertical wobble of ±0.5 units.
        position.y = position.y + (Easing.Interpolation(Mathf.PingPong(separate, 1), Easing.Type.InOutSine) - 0.5f) * 1f;
        position.z = 0f;
        transform.position = position;
        elapsed = elapsed + Time.deltaTime;
        if (elapsed >= dulation)
        {
            gameObject.SetActive(false);
        }
    }
}
