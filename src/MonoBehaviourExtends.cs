/*
 * Gives derived behaviours cached access to their Collider2D components and Animator, looking each
 * up on first use.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviourの拡張
/// </summary>
public class MonoBehaviourExtends : MonoBehaviour
{
    #region ComponentGetter

    /// <summary>
    /// Collider2Dキャッシュ用
    /// </summary>
    private Collider2D[] collider2Ds__;

    public Collider2D[] collider2Ds
    {
        get
        {
            // The array is filled once, so colliders added later are not in it.
            if (collider2Ds__ == null)
            {
                collider2Ds__ = GetComponents<Collider2D>();
            }
            return collider2Ds__;
        }
    }

    /// <summary>
    /// Animatorキャッシュ用
    /// </summary>
    private Animator animator__;

    public Animator animator
    {
        get
        {
            // Unity's == treats an absent Animator as null, so a missing one is looked up again on
            // every access.
            if (animator__ == null)
            {
                animator__ = GetComponent<Animator>();
            }
            return animator__;
        }
    }
    #endregion
}
