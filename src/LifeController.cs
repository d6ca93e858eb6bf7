/*
 * Deactivates or destroys its object once a set number of seconds has passed since it was enabled,
 * checking each frame through UpdateProxy.
 */
using UnityEngine;

public class LifeController : MonoBehaviour
{
    public float life = 1.0f;
    public bool isDestroy = false;

    private float deadTime;

    private void OnEnable()
    {
      // The deadline restarts on every enable, so a pooled object gets its full life again.
      deadTime = Time.time + life;

      UpdateProxy.Add(UpdateImpl);
    }

    private void OnDisable()
    {
      UpdateProxy.Remove(UpdateImpl);
    }

    private void UpdateImpl()
    {
      if (Time.time < deadTime) {
        return;
      }

      if (isDestroy) {
        Destroy(gameObject);
      }
      else {
        gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Replaces the deadline, counting from now: passing 2 ends the object 2 seconds later.
    /// </summary>
    public void SetRemainingLife(float time)
    {
      deadTime = Time.time + time;
    }
}
