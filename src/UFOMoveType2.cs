/*
 * Carries a decoy UFO from x -32 to 32 over ten seconds at a random height between 2 and 4 while
 * adding a hopping offset. Each Run eases the offset toward a new point on a circle of radius 1.5
 * over 0.25 seconds, then Pause holds it for 0.5 seconds before the next hop. The base drift keeps
 * moving in both states, and completed is set from whichever of the two is active once the ten
 * seconds are exceeded.
 */
using UnityEngine;

// UFO用
public class UFOMoveType2 : UFOMoveTypeBase {
    private enum State {
        Initialize,
        Run,
        Pause,
        Stop
    }
    private const float RUN_TIME = 0.25f;
    /// <summary>
    /// Each hop cycle is 0.25 + 0.5 = 0.75 seconds, so a full ten-second pass holds about 13 hops.
    /// </summary>
    private const float PAUSE_TIME = 2f * RUN_TIME;
    private const float RADIUS = 1.5f;
    private const float PLAY_TIME = 10f; // PLAY_TIMEで画面左端から右端へ移動

    private StateMachine<State> stateMachine;

    private float pivotElapsedTime;
    private Vector3 pivotFrom = new Vector3(-32f, 3f, 10f);
    private Vector3 pivotTo = new Vector3(32f, 3f, 10f);

    private float motionElapsedTime;
    private float motionAngle;
    private Vector3 motionFrom = Vector3.zero;
    private Vector3 motionTo = Vector3.zero;

    public override void Awake()
    {
        stateMachine = new StateMachine<State>();

        stateMachine.Add(State.Initialize, InitializeEnter, null, null);
        stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
        stateMachine.Add(State.Pause, PauseEnter, PauseUpdate, null);
        stateMachine.Add(State.Stop);

        stateMachine.SetState(State.Initialize);
    }

    public override void Update()
    {
        if (Time.timeScale > 0f) {
            stateMachine.Update();
        }
    }

    void InitializeEnter()
    {
        completed = false;

        pivotElapsedTime = 0f;

        pivotFrom.y = pivotTo.y = UnityEngine.Random.Range(2f, 4f);
        motionFrom = pivotFrom;
        motionTo = pivotFrom;
        motionAngle = UnityEngine.Random.Range(0f, 360f);

        // Initialize has no update handler; its enter handler sets up the path and hands over to
        // Run.
        stateMachine.SetState(State.Run);
    }
    void RunEnter()
    {
        // Each hop turns 105 to 135 degrees further, so successive targets sit roughly a third of
        // a circle apart and outline a rough triangle.
        motionAngle += UnityEngine.Random.Range(105f, 135f);

        motionElapsedTime = 0f;
        motionFrom = motionTo;
        // Rotating Vector3.right about z gives a point in the XY plane; for example, angle 180
        // yields (-1.5, 0, 0).
        motionTo = Quaternion.AngleAxis(motionAngle, Vector3.forward) * Vector3.right * RADIUS;
    }
    void RunUpdate()
    {
        float totalTimeRatio = pivotElapsedTime / PLAY_TIME;
        Vector3 totalMotion = Easing.Apply(pivotFrom, pivotTo, Mathf.Clamp01(totalTimeRatio), Easing.Type.Linear);

        float singleTimeRatio = motionElapsedTime / RUN_TIME;
        Vector3 singleMotion = Easing.Apply(motionFrom, motionTo, Mathf.Clamp01(singleTimeRatio), Easing.Type.InOutCirc);

        position = totalMotion + singleMotion;
        // Both ratios are tested before the times advance, so each switch happens on the frame
        // after a ratio exceeds 1. The pivot clock carries over between Run and Pause.
        if (singleTimeRatio > 1f) {
            stateMachine.SetState(State.Pause);
        }
        if (totalTimeRatio > 1f) {
            completed = true;
            stateMachine.SetState(State.Stop);
        }

        motionElapsedTime += Time.deltaTime;
        pivotElapsedTime += Time.deltaTime;
    }

    void PauseEnter()
    {
        motionElapsedTime = 0f;
    }
    void PauseUpdate()
    {
        // The offset holds at the last hop's end point while the base position keeps drifting.
        Vector3 staticMotion = motionTo;
        float singleTimeRatio = motionElapsedTime / PAUSE_TIME;

        float totalTimeRatio = pivotElapsedTime / PLAY_TIME;
        Vector3 totalMotion = Easing.Apply(pivotFrom, pivotTo, Mathf.Clamp01(totalTimeRatio), Easing.Type.Linear);

        position = totalMotion + staticMotion;
        if (singleTimeRatio > 1f) {
            stateMachine.SetState(State.Run);
        }
        if (totalTimeRatio > 1f) {
            completed = true;
            stateMachine.SetState(State.Stop);
        }

        motionElapsedTime += Time.deltaTime;
        pivotElapsedTime += Time.deltaTime;
    }
}
