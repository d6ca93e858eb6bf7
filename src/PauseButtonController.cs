/*
 * Drives the run scene's pause flow as a four-state machine ticked from Update. Initialize polls
 * each frame until its references exist and the scene reports initialized, and then Playing
 * watches for the pause button. Pause freezes Time.timeScale and dims the screen, and CountDown
 * shows 3-2-1 before returning to Playing. Other components can jump states through
 * ForcePauseQuick, ForcePlayQuick and Play, and ReturnButton reads isCountDown to stay hidden
 * during the countdown.
 */
using UnityEngine;

/// <summary>
/// ポーズ及び再開ボタン
/// </summary>
public class PauseButtonController :MonoBehaviour
{
    RunSceneController scene;
    PlayerController player;
    FadeController fade;
    Camera uiCamera;
    TouchController touch;
    CountRenderer countRenderer;
    /// <summary>
    /// Realtime moment the countdown ends, measured with Time.realtimeSinceStartup because scaled
    /// time is frozen at zero during the countdown.
    /// </summary>
    float resumeTime;
    /// <summary>
    /// カウントダウン状態かどうか
    /// </summary>
    /// <value>The is count down.</value>
    public bool isCountDown { get; private set; }
    /// <summary>
    /// Hidden in Start and again whenever the Pause state is left.
    /// </summary>
    public GameObject intersBG;
    /// <summary>
    /// State machine.
    /// </summary>
    private enum State
    {
        Initialize,
        Playing,
        Pause,
        CountDown,
    }
    
    private StateMachine<State> stateMachine;

    void Start ()
    {
        intersBG.SetActive(false);
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Initialize, null, InitializeUpdate, null);
        stateMachine.Add(State.Playing, PlayingEnter, PlayingUpdate, null);
        stateMachine.Add(State.Pause, PauseEnter, null, PauseExit);
        stateMachine.Add(State.CountDown, CountDownEnter, CountDownUpdate, CountDownExit);
        stateMachine.SetState(State.Initialize);
    }

    void Update()
    {
        stateMachine.Update();
    }

    void InitializeUpdate()
    {
        scene = scene ?? RefCache.Get<RunSceneController>("RunSceneController");
        touch = touch ?? RefCache.Get<TouchController>("TouchController");
        // Each reference is retried every frame until found; player is fetched again on every pass
        // rather than kept.
        player = RefCache.Get<PlayerController>("PlayerController");
        if (!scene || !touch || !player)
        {
            return;
        }
        
        // uiCamera comes from the parent, fade and countRenderer from the parent's Board and
        // CountRenderer children; any missing one keeps the machine in Initialize.
        uiCamera = (!uiCamera) ? transform.parent.GetComponent<Camera>() : uiCamera;
        if (!uiCamera)
        {
            return;
        }
        fade = (!fade) ? transform.parent.Find("Board").GetComponent<FadeController>() : fade;
        if (!fade)
        {
            return;
        }
        countRenderer = (!countRenderer) ? transform.parent.Find("CountRenderer").GetComponent<CountRenderer>() : countRenderer;
        if (!countRenderer)
        {
            return;
        }
        countRenderer.Inactive();
        
        // Stay in Initialize until the scene is ready, since every later Enter method uses fade,
        // player and countRenderer.
        if (!scene.initialized)
        {
            return;
        }
        stateMachine.SetState(State.Playing);   //スタートはプレイ状態
    }

    void PlayingEnter()
    {
        isCountDown = false;
        // Undo any dimming and restore normal time when play resumes.
        fade.ForceFadeOutQuick();
        Time.timeScale = 1.0f;
        resumeTime = 0.0f;
        countRenderer.Inactive();
    }

    void PlayingUpdate()
    {
        // Once the player is dead the button is ignored and time is kept running.
        if (player.IsDead())
        {
            Time.timeScale = 1.0f;
            return;
        }
        if (IsPressButton())
        {
            AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.RunPause);
            stateMachine.SetState(State.Pause);
        }
    }

    void PauseEnter()
    {
        isCountDown = false;
        // A pause requested after death is turned back into Playing.
        if (player.IsDead())
        {
            stateMachine.SetState(State.Playing);
            return;
        }
        
        fade.ForceFadeInQuick();
        // Freezing timeScale stops scaled-time updates, so the countdown below has to use real
        // time.
        Time.timeScale = 0.0f;
        resumeTime = 0.0f;
        countRenderer.Inactive();
        // Banner only outside the tutorial; PauseExit checks the same flag so the banner is hidden
        // on the same condition.
        if(scene.tutorialFlag == false){
            AdMob.RequestBanner(AdMob.AdType.PauseBanner);
        }
    }

    void PauseExit()
    {
        if(scene.tutorialFlag == false){
            AdMob.HideBanner(AdMob.AdType.PauseBanner);
        }
        intersBG.SetActive(false);
    }
    void CountDownEnter()
    {
        isCountDown = false;
        if (player.IsDead())
        {
            stateMachine.SetState(State.Playing);
            return;
        }
        
        fade.ForceFadeOutQuick();
        // Time stays frozen through the countdown and only resumes in PlayingEnter.
        Time.timeScale = 0.0f;
        // With 3.125 s remaining, "3" shows while more than 2 s remain (the first 1.125 s), "2"
        // for the next second and "1" for the last second.
        resumeTime = Time.realtimeSinceStartup + 3.125f;
        // -1 matches none of 3, 2 or 1, so the first update always sets the digit and plays its
        // voice.
        countRenderer.count = -1;
        isCountDown = true;
    }

    void CountDownUpdate()
    {
        float countDownTime = resumeTime - Time.realtimeSinceStartup;
        if (countDownTime <= 0)
        {
            stateMachine.SetState(State.Playing);
            return;
        }
        else
        {
            if (countDownTime > 2.0f)
            {
                // Each voice plays once per digit because it only fires when the shown count
                // changes.
                if (countRenderer.count != 3)
                {
                    countRenderer.count = 3;
                    AudioUtil.PlaySingleVoice("say_three");
                }
            }
            else if (countDownTime > 1.0f)
            {
                if (countRenderer.count != 2)
                {
                    countRenderer.count = 2;
                    AudioUtil.PlaySingleVoice("say_two");
                }
            }
            else
            {
                if (countRenderer.count != 1)
                {
                    countRenderer.count = 1;
                    AudioUtil.PlaySingleVoice("say_one");
                }
            }
            countRenderer.Active();
        }
        
        // The pause button can interrupt the countdown, going back to Pause with time still
        // frozen.
        if (IsPressButton())
        {
            AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.RunPause);
            stateMachine.SetState(State.Pause);
        }
    }

    void CountDownExit()
    {
        // Runs on either exit, to Playing or back to Pause.
        touch.ClearInput();
    }
    
    /// <summary>
    /// True only for a touch that is on the UI, not at its begin phase, and whose last hit tag is
    /// PauseButton.
    /// </summary>
    bool IsPressButton()
    {
        if (touch.isBegin)
        {
            return false;
        }
        if (!touch.isTouchUI)
        {
            return false;
        }
        return (touch.recentryHitTag == "PauseButton");
    }

    /// <summary>
    /// These public transitions assume Initialize has finished, since their Enter methods use fade,
    /// player and countRenderer; ForcePauseQuick plays no button voice and ForcePlayQuick resumes
    /// without a countdown.
    /// </summary>
    public void ForcePauseQuick()
    {
        stateMachine.SetState(State.Pause);
    }

    public void ForcePlayQuick()
    {
        stateMachine.SetState(State.Playing);
    }

    /// <summary>
    /// Resumes from pause through the 3-2-1 countdown rather than at once.
    /// </summary>
    public void Play()
    {
        stateMachine.SetState(State.CountDown);
    }

    public void RefreshReference()
    {
        // Re-fetch player, since the Enter methods and PlayingUpdate test IsDead on this
        // reference.
        player = RefCache.Get<PlayerController>("PlayerController");
    }

}
