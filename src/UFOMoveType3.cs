/*
 * Moves a decoy UFO across x from -32 to 32 in three timed phases at a random height between 2 and
 * 4. It decelerates to the midpoint over 4 seconds, holds there for 4 seconds, then accelerates to
 * the right edge over 2 seconds. completed is only set at the end of the last phase, ten seconds
 * in.
 */
using UnityEngine;

// UFO用
public class UFOMoveType3 : UFOMoveTypeBase {
    private enum State {
        PrimaryRun,
        Pause,
        SeconduryRun,
        Stop
    }
    private const float PRIMARY_RUN_TIME = 4f;
    private const float PAUSE_TIME = 4f;
    private const float SECONDURY_RUN_TIME = 2f;

    private StateMachine<State> stateMachine;

    private float elapsedTime;

    private Vector3 from = new Vector3(-32f, 3f, 10f);
    private Vector3 to = new Vector3(32f, 3f, 10f);
    private Vector3 mid = Vector3.zero;

    public override void Awake()
    {
        stateMachine = new StateMachine<State>();

        stateMachine.Add(State.PrimaryRun, PrimaryRunEnter, PrimaryRunUpdate, null);
        stateMachine.Add(State.Pause, PauseEnter, PauseUpdate, null);
        stateMachine.Add(State.SeconduryRun, SeconduryRunEnter, SeconduryRunUpdate, null);
        stateMachine.Add(State.Stop);

        stateMachine.SetState(State.PrimaryRun);
    }

    public override void Update()
    {
        if (Time.timeScale > 0f) {
            stateMachine.Update();
        }
    }

    void PrimaryRunEnter()
    {
        completed = false;

        elapsedTime = 0f;

        from.y = to.y = UnityEngine.Random.Range(2f, 4f);
        // mid is the halfway point, x = 0 with the default ends, at the same height and depth as
        // the path.
        mid.x = (from.x + to.x) / 2f;
        mid.y = (from.y + to.y) / 2f;
        mid.z = from.z;
    }
    void PrimaryRunUpdate()
    {
        // OutSine slows the approach so the UFO eases to a stop at mid.
        position = Easing.Apply(from, mid, Mathf.Clamp01(elapsedTime / PRIMARY_RUN_TIME), Easing.Type.OutSine);

        elapsedTime += Time.deltaTime;

        if (elapsedTime >= PRIMARY_RUN_TIME) {
            stateMachine.SetState(State.Pause);
        }
    }

    void PauseEnter()
    {
        elapsedTime = 0f;

        // Snaps to mid because the last PrimaryRun sample was taken before the final time step and
        // can fall short of it.
        position = mid;
    }
    void PauseUpdate()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime >= PAUSE_TIME) {
            stateMachine.SetState(State.SeconduryRun);
        }
    }

    void SeconduryRunEnter()
    {
        elapsedTime = 0f;
    }
    void SeconduryRunUpdate()
    {
        // InCubic starts slowly and accelerates toward the right edge.
        position = Easing.Apply(mid, to, Mathf.Clamp01(elapsedTime / SECONDURY_RUN_TIME), Easing.Type.InCubic);

        elapsedTime += Time.deltaTime;

        // As in PrimaryRun, the last sample precedes the final time step, so the position can stop
        // just short of to when completed becomes true.
        completed = elapsedTime >= SECONDURY_RUN_TIME;
        if (completed) {
            stateMachine.SetState(State.Stop);
        }
    }
}
