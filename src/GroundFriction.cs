/*
 * Slows the rigidbody's horizontal speed once, at the first contact with a "Ground"-tagged object,
 * using the friction of the collider's shared physics material. hitAction acts as an arm switch.
 * It is set to HitOtherObject on entering Wait and cleared after one hit, so friction is applied
 * once per landing. Leaving contact with the ground arms it again for the next landing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地面の摩擦による減速
/// </summary>
public class GroundFriction : MonoBehaviourExtends
{
    private enum State
    {
        Construct,
        Initialize,
        Wait,
    }

    //--------

    public Rigidbody2D rigidbody2d;

    private StateMachine<State> stateMachine;
    /// <summary>
    /// Null means no friction check. HitOtherObject means the next ground contact applies friction.
    /// </summary>
    private Action<Collision2D> hitAction;

    private bool constructed;

    private float friction;     //摩擦

    private void Awake()
    {
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, ConstructExit);
        stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate, null);
        stateMachine.Add(State.Wait, WaitEnter, null, null);
        stateMachine.SetState(State.Construct);
        UpdateProxy.Add(UpdateImpl);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (hitAction != null)
        {
            hitAction(other);
        }
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        if (hitAction != null)
        {
            hitAction(other);
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (!other.gameObject.tag.Equals("Ground"))
        {
            return;
        }
        // 壁際から落ちているから再度判定を開始しよう
        hitAction = HitOtherObject;
    }

    private void OnEnable()
    {
        if (stateMachine != null)
        {
            stateMachine.SetState(constructed ? State.Initialize : State.Construct);
            UpdateProxy.Add(UpdateImpl);
        }
    }

    private void OnDisable()
    {
        if (stateMachine != null)
        {
            UpdateProxy.Remove(UpdateImpl);
        }
    }

    private void UpdateImpl()
    {
        stateMachine.Update();
    }

    private void ConstructEnter()
    {
        hitAction = null;
    }

    private void ConstructUpdate()
    {
        Collider2D collider = GetComponent<Collider2D>();
        if ((!rigidbody2d) || (!collider))
        {
            return;
        }
        PhysicsMaterial2D material = collider.sharedMaterial;
        // Without a shared material, Construct retries every frame and friction is never set.
        if (!material)
        {
            return;
        }
        friction = material.friction;
        stateMachine.SetState(State.Initialize);
    }

    private void ConstructExit()
    {
        constructed = true;
    }

    private void InitializeEnter()
    {
        // Disarms the check between the re-enable and Wait, so a contact left over from before is
        // not counted.
        hitAction = null;
    }

    private void InitializeUpdate()
    {
        stateMachine.SetState(State.Wait);
    }

    private void WaitEnter()
    {
        hitAction = HitOtherObject;
    }

    private void HitOtherObject(Collision2D other)
    {
        if (!other.gameObject.tag.Equals("Ground"))
        {
            return;
        }
        // 地面に触れたので摩擦チェック打ち切り
        hitAction = null;
        ApplyFriction();
    }

    private void ApplyFriction()
    {
        Vector2 velocity = rigidbody2d.velocity;
        // Removes the friction fraction of horizontal speed. Example: with friction 0.4 and vx 10,
        // vx becomes 6. The vertical speed is untouched.
        velocity.x *= (1f - friction);
        rigidbody2d.velocity = velocity;
    }
}
