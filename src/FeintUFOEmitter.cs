/*
 * Spawns decorative UFOs on a timer. After the scene finishes initializing, it waits delayTime,
 * emits one pooled UFO, then repeatedly pauses for a random interval and emits again. The state
 * machine only advances while time is running and the scene is not in fire mode, so either
 * condition freezes every countdown. Each emission draws a move type and a sprite from the
 * settings asset, using the special sprite table while the UFO event reports isRareUp.
 */
using System;
using UnityEngine;

public class FeintUFOEmitter : MonoBehaviour {
    // ゲーム進行中に見え見えの敵を発生させる
    private enum State {
        Initialize,
        Wait,
        Emit,
        Pause,
        Stop
    }

    public FeintUFOSettings settings;

    public GameObject ufoObject;

    private StateMachine<State> stateMachine;

    private float elapsedTime;
    private float pauseTime;

    /// <summary>
    /// Filled by the scene property on the first successful lookup and reused afterwards.
    /// </summary>
    private RunSceneController scene__;

    // ゲーム状態を反映した特殊出現時間かどうかを返す。
    private bool isSpecialTime {
        get {
            if (RefCache.Contains("UFOEvent")) {
                return RefCache.Get<UFOEvent>("UFOEvent").isRareUp;
            }
            return false;
        }
    }

    private RunSceneController scene {
        get {
            if (scene__ == null && RefCache.Contains("RunSceneController")) {
                scene__ = RefCache.Get<RunSceneController>("RunSceneController");
            }
            return scene__;
        }
    }

    void Awake()
    {
        stateMachine = new StateMachine<State>();

        stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate, null);
        stateMachine.Add(State.Wait, WaitEnter, WaitUpdate, null);
        stateMachine.Add(State.Emit, EmitEnter, null, null);
        stateMachine.Add(State.Pause, PauseEnter, PauseUpdate, null);
        stateMachine.Add(State.Stop);

        stateMachine.SetState(State.Initialize);

        UpdateProxy.Add(UpdateImpl);
    }

    void OnEnable()
    {
        if (stateMachine != null) {
            // Re-enabling restarts at Initialize, so delayTime is waited again before the next
            // UFO.
            stateMachine.SetState(State.Initialize);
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
    }

    void UpdateImpl()
    {
        // ゲーム中でシーンが進行状態で…
        if (Time.timeScale > 0f && scene && !scene.isFireMode) {
            stateMachine.Update();
        }
    }

    void InitializeEnter()
    {
    }
    void InitializeUpdate()
    {
        // ゲームの初期化が完了するのを待つ
        if (scene && scene.initialized) {
            stateMachine.SetState(State.Wait);
        }
    }

    void WaitEnter()
    {
        elapsedTime = 0f;
    }
    void WaitUpdate()
    {
        // Time is only added while below the limit and the switch comes on a later update, so
        // emission lands one frame after the threshold is reached.
        if (elapsedTime < settings.delayTime) {
            elapsedTime += Time.deltaTime;
        } else {
            stateMachine.SetState(State.Emit);
        }
    }

    /// <summary>
    /// Emit registers no update handler; its enter handler spawns exactly one UFO and hands over to
    /// Pause.
    /// </summary>
    void EmitEnter()
    {
        FeintUFOController.MoveType moveType = settings.SelectMoveType();
        Sprite ufoSprite = isSpecialTime ? settings.SelectSpriteSpecial() : settings.SelectSpriteNormal();
        // ufoObject must carry a FeintUFOController, because the GetComponent result is used
        // without a null check.
        GameObject allocatedObject = PoolContainer.GetPool(ufoObject).AllocateInstance();
        FeintUFOController ufoController = allocatedObject.GetComponent<FeintUFOController>();
        ufoController.BeginMove(moveType, ufoSprite);

        stateMachine.SetState(State.Pause);
    }

    void PauseEnter()
    {
        // The interval is spread evenly around intervalBaseTime; for example, base 5 with
        // amplitude 2 gives a pause between 4 and 6 seconds.
        float min = settings.intervalBaseTime - (settings.amplitudeTime / 2f);
        float max = settings.intervalBaseTime + (settings.amplitudeTime / 2f);

        pauseTime = UnityEngine.Random.Range(min, max);
        elapsedTime = 0f;
    }
    void PauseUpdate()
    {
        if (elapsedTime < pauseTime) {
            elapsedTime += Time.deltaTime;
        } else {
            stateMachine.SetState(State.Emit);
        }
    }
}
