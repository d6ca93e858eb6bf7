/*
 * Plays a bonus-point popup: the value is written into a child SpriteText, and the object slides
 * from beginPosition to endPosition, holds, fades out and deactivates itself. A state machine
 * first runs Construct, which waits for the child parts and a RefCache entry and then deactivates
 * the object. Each time bonusPoint is set, it runs Initialize, Move, Wait and Out in that order.
 * Every timed state pauses while Time.timeScale is zero.
 */
using UnityEngine;

/// <summary>
/// スピンボーナス描画
/// </summary>
public class SetBonusPoint : MonoBehaviourExtends
{
    public Vector3 beginPosition;
    public Vector3 endPosition;

    /// <summary>
    /// Seconds for the slide, the hold and the fade, in that order.
    /// </summary>
    public float moveDulation = 0.5f;
    public float waitDulation = 1.0f;
    public float outDulation = 0.5f;

    bool constructed;
    long bonusPoint__;
    Color beginColor;
    Color endColor;

    SpriteText spriteText;
    SpriteRenderer perfectRenderer;
    SpriteRenderer[] renderers;

    /// <summary>
    /// Before construction finishes the value is only stored; after it, setting restarts the popup
    /// from Initialize and reactivates the object.
    /// </summary>
    public long bonusPoint
    {
        set
        {
            bonusPoint__ = value;
            
            if (!constructed)
            {
                return;
            }
            stateMachine.SetState(State.Initialize);
            gameObject.SetActive(true);
        }
    }

    private enum State
    {
        Construct,
        Initialize,
        Move,
        Wait,
        Out,
    }

    private StateMachine<State> stateMachine = new StateMachine<State>();
    
    private float elapsed = 128.0f;
    
    void Awake()
    {
        stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
        stateMachine.Add(State.Initialize, null, InitializeUpdate, null);
        stateMachine.Add(State.Move, MoveEnter, MoveUpdate, null);
        stateMachine.Add(State.Wait, WaitEnter, WaitUpdate, null);
        stateMachine.Add(State.Out, OutEnter, OutUpdate, null);
        stateMachine.SetState(State.Construct);
    }

    void Update()
    {
        stateMachine.Update();
    }

    void ConstructUpdate()
    {
        if (spriteText == null)
        {
            spriteText = transform.Find("BonusPointNumber03").GetComponent<SpriteText>();
            if (spriteText == null)
            {
                return;
            }
        }
        
        if(renderers == null)
        {
            spriteText.text = "+1,2345";
        }
        
        if (perfectRenderer == null)
        {
            perfectRenderer = GetComponent<SpriteRenderer>();
            if (perfectRenderer == null)
            {
                return;
            }
        }
        
        // Construction also waits until RefCache holds a SetBonusPoint entry.
        if (!RefCache.Contains("SetBonusPoint"))
        {
            return;
        }
        
        stateMachine.SetState(State.Initialize);
    }

    void ConstructExit()
    {
        // Leaving Construct deactivates the object so it stays hidden until bonusPoint is set.
        constructed = true;
        gameObject.SetActive(false);
    }

    void InitializeUpdate()
    {
        // n0 groups thousands with the current culture's separator, e.g. 12345 becomes +12,345.
        spriteText.text = string.Format("+{0:n0}", bonusPoint__);
        transform.position = beginPosition;
        beginColor = Color.white;
        endColor = beginColor;
        endColor.a = 0;
        perfectRenderer.color = beginColor;

        // Renderers are read again on each run so the fade covers every child renderer present for
        // the new text.
        renderers = spriteText.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer r in renderers)
        {
            r.color = beginColor;
        }
        stateMachine.SetState(State.Move);
    }

    void MoveEnter()
    {
        elapsed = 0.0f;
    }

    void MoveUpdate()
    {
        if (Time.timeScale == 0.0f)
        {
            return;
        }
        // Position is set before elapsed advances, so the last Move frame stops short of
        // endPosition; WaitEnter snaps it there.
        transform.position = Vector3.Lerp(beginPosition, endPosition, elapsed / moveDulation);
        elapsed += Time.deltaTime;
        if (elapsed < moveDulation)
        {
            return;
        }
        stateMachine.SetState(State.Wait);
    }

    void WaitEnter()
    {
        transform.position = endPosition;
        // Carries overshoot into the next phase: with moveDulation 0.5 and elapsed 0.52, Wait
        // starts at 0.02; OutEnter does the same with waitDulation.
        elapsed -= moveDulation;
    }

    void WaitUpdate()
    {
        if (Time.timeScale == 0.0f)
        {
            return;
        }
        
        elapsed += Time.deltaTime;
        if (elapsed < waitDulation)
        {
            return;
        }
        
        stateMachine.SetState(State.Out);
    }

    void OutEnter()
    {
        elapsed -= waitDulation;
    }

    void OutUpdate()
    {
        if (Time.timeScale == 0.0f)
        {
            return;
        }
        
        // Colour runs from opaque white to transparent white over outDulation.
        var color = Color.Lerp(beginColor, endColor, elapsed / outDulation);
        perfectRenderer.color = color;
        foreach (var renderer in renderers)
        {
            renderer.color = color;
        }
        
        elapsed += Time.deltaTime;
        if (elapsed < outDulation)
        {
            return;
        }
        // The state machine stays in Out; the next bonusPoint assignment restarts it.
        gameObject.SetActive(false);
    }

}
