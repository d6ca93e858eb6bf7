/*
 * Subclasses write position and completed; FeintUFOController calls Awake after creating one,
 * calls Update each frame and reads both.
 */
using UnityEngine;

public abstract class UFOMoveTypeBase {
    public Vector3 position { get; protected set; }
    public bool completed { get; protected set; }

    public virtual void Awake()
    {
    }
    public virtual void Update()
    {
    }
}
