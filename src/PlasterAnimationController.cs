/*
 * Shows a plaster sprite at 0.9 scale and fades it from opaque white to fully transparent over one
 * second, then deactivates its GameObject. Construct retries each update until a SpriteRenderer is
 * found. Later enables skip straight to Run, which restarts the fade.
 */
using UnityEngine;

public class PlasterAnimationController : MonoBehaviourExtends {
    // プレイヤーが減点アイテムにぶつかったとき、位置補正するためのプラスター
    // ※優先度は低いので、現状、最低限の実装（普通に過渡付きで色替えしているだけ）に近いものを実装する

    private enum State {
        Construct,
        Run,
        Stop
    }

    /// <summary>
    /// Both ends share the same RGB, so only alpha changes during the fade.
    /// </summary>
    private static Color startColor = Color.white;
    private static Color endColor = new Color(1f, 1f, 1f, 0f);
    private static Vector3 maxScale = new Vector3(0.9f, 0.9f, 1f);

    private StateMachine<State> stateMachine;

    private bool constructed;

    private SpriteRenderer spriteRenderer;

    private float elapsedTime;

    void Awake()
    {
        stateMachine = new StateMachine<State>();

        stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
        stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
        stateMachine.Add(State.Stop);

        stateMachine.SetState(State.Construct);

        UpdateProxy.Add(UpdateImpl);
    }

    void OnEnable()
    {
        if (stateMachine != null) {
            stateMachine.SetState(constructed ? State.Run : State.Construct);
            UpdateProxy.Add(UpdateImpl);
        }
    }
    void OnDisable()
    {
        if (stateMachine != null) {
            stateMachine.SetState(State.Stop);
            stateMachine.Update();
            UpdateProxy.Remove(UpdateImpl);
        }

        // OnDisable also fires when a parent is deactivated or the component is disabled; clearing
        // activeSelf keeps the plaster hidden if the parent is reactivated later.
        if (gameObject.activeSelf) {
            gameObject.SetActive(false);
        }
    }

    void UpdateImpl()
    {
        if (Time.timeScale > 0f) {
            stateMachine.Update();
        }
    }

    void ConstructUpdate()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Without a SpriteRenderer the state stays in Construct, and the lookup is tried again on
        // the next update.
        if (spriteRenderer != null) {
            stateMachine.SetState(State.Run);
        }
    }
    void ConstructExit()
    {
        constructed = true;
    }

    void RunEnter()
    {
        spriteRenderer.color = Color.white;
        transform.localScale = maxScale;
        elapsedTime = 0f;
    }
    void RunUpdate()
    {
        // Time is added before sampling, so even the first frame is slightly faded; at 0.5 seconds
        // alpha is 0.5.
        elapsedTime += Time.deltaTime;
        float time = Mathf.Clamp01(elapsedTime);
        if (time < 1f) {
            spriteRenderer.color = Color.Lerp(startColor, endColor, time);
        } else {
            stateMachine.SetState(State.Stop);
            gameObject.SetActive(false);
        }
    }
}
