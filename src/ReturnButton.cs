/*
 * Shows a return-to-menu button only while the game is paused, meaning timeScale is zero and no
 * countdown is running. On a press it hides the pause banner and loads the "menu" scene. It finds
 * the scene, touch and PauseButtonController references lazily from Update before doing anything
 * else.
 */
using UnityEngine;

/// <summary>
/// はじめにもどるボタン
/// </summary>
public class ReturnButton :MonoBehaviour {

    /// <summary>
    /// Latches the press so the scene load runs once; reset whenever the button is hidden.
    /// </summary>
    public bool	trigger;

    RunSceneController scene;
    TouchController	touch;
    PauseButtonController pause;
    bool innerAwaked;

    void Update ()
    {
        if (!innerAwaked)
        {
            InnerAwake();
            return;
        }
        
        // Any running time or an active countdown hides the button.
        if (Time.timeScale > 0.0f || pause.isCountDown)
        {
            GetComponent<Renderer>().enabled = false;
            trigger = false;
            return;
        }
        
        GetComponent<Renderer>().enabled = true;
        if (IsPressButton() && !trigger)
        {
            trigger = true;
            AdMob.HideBanner(AdMob.AdType.PauseBanner);
            SceneLoader.LoadLevel("menu");
            // Disabling stops Update, so no further press is handled while the scene loads.
            enabled = false;
        }
    }

    public void ForceHide()
    {
        GetComponent<Renderer>().enabled = false;
        trigger = false;
    }

    void InnerAwake()
    {
        scene = scene ?? RefCache.Get<RunSceneController>("RunSceneController");
        touch = touch ?? RefCache.Get<TouchController>("TouchController");
        if (!scene || !touch)
        {
            return;
        }
        
        pause = pause ?? GameObject.Find("PauseButton").GetComponent<PauseButtonController>();
        if (!pause)
        {
            return;
        }
        
        GetComponent<Renderer>().enabled = false;
        
        if (scene.tutorialFlag)
        {
            // In the tutorial the whole object is deactivated, which also stops Update.
            gameObject.SetActive(false);
        }
        
        
        // innerAwaked stays false until the scene is initialized, so Update keeps retrying.
        if (!scene.initialized)
        {
            return;
        }

        innerAwaked = true;
    }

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
        return (touch.recentryHitTag == "ReturnButton");
    }
}
