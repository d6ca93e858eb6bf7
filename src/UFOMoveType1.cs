/*
 * Moves a decoy UFO across x from -32 to 32 in ten seconds at a random height between 2 and 4. It
 * bobs on a one-second sine wave and sets completed once the time is up.
 */
using UnityEngine;

// UFO用
public class UFOMoveType1 : UFOMoveTypeBase {
    private enum State {
        Run,
        Stop
    }
    private const float AMPLITUDE = 0.5f; // 振幅
    private const float PLAY_TIME = 10f; // PLAY_TIMEで画面左端から右端へ移動

    private StateMachine<State> stateMachine;

    private float elapsedTime; // 実行開始からの経過時間

    private Vector3 from = new Vector3(-32f, 3f, 10f);
    private Vector3 to = new Vector3(32f, 3f, 10f);

    public override void Awake()
    {
        stateMachine = new StateMachine<State>();

        stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
        stateMachine.Add(State.Stop);

        stateMachine.SetState(State.Run);
    }

    public override void Update()
    {
        if (Time.timeScale > 0f) {
            stateMachine.Update();
        }
    }

    void RunEnter()
    {
        completed = false;

        elapsedTime = 0f;

        // One random height is shared by both ends, so the pass stays level apart from the bob.
        from.y = to.y = UnityEngine.Random.Range(2f, 4f);
        position = from;
    }
    void RunUpdate()
    {
        Vector3 instantPosition = position;
        instantPosition.x = Easing.Apply(from.x, to.x, Mathf.Clamp01(elapsedTime / PLAY_TIME), Easing.Type.Linear);
        // Repeat wraps time into one-second cycles. At 2.25 seconds the phase is 90 degrees,
        // giving from.y + 0.5, while the linear x is -32 + 64 × 0.225 = -17.6.
        instantPosition.y = from.y + Mathf.Sin(360f * Mathf.Repeat(elapsedTime, 1f) * Mathf.Deg2Rad) * AMPLITUDE;
        position = instantPosition;

        elapsedTime += Time.deltaTime;

        completed = elapsedTime >= PLAY_TIME;
        if (completed) {
            stateMachine.SetState(State.Stop);
        }
    }
}
