/*
 * A single pooled particle that moves linearly from its start to its goal over life seconds, fades
 * during the second half and then deactivates. Callers set the position and life before
 * SetVelocity, because SetVelocity records the current position as the start and scales the travel
 * by life. Initialize then restarts the particle.
 */
using UnityEngine;

public class ParticleController : MonoBehaviourExtends
{
  public float life = 0.5f;
  public float velocityX = -16f;
  public Color beginColor = new Color(1f, 1f, 1f, 1f);
  public Color endColor = new Color(1f, 1f, 1f, 0f);
  public float rotate = 0f;
  public float angle = 0f;

  SpriteRenderer spriteRenderer__;

  /// <summary>
  /// Looked up lazily, so setters work even before Start.
  /// </summary>
  SpriteRenderer spriteRenderer
  {
    get
    {
      if (spriteRenderer__ == null)
      {
        spriteRenderer__ = GetComponent<SpriteRenderer>();
      }
      return spriteRenderer__;
    }
  }

  Vector3 startPosition = Vector3.zero;
  Vector3 goalPosition = Vector3.zero;
  float age = 0f;

  void Start()
  {
    SetRotateZ(rotate);
    SetVelocity(velocityX, angle);
  }

  private void OnEnable()
  {
    UpdateProxy.Add(UpdateImpl);
  }

  private void OnDisable()
  {
    UpdateProxy.Remove(UpdateImpl);
  }

  void UpdateImpl()
  {
    // Once age passes life, the particle deactivates, which returns it to the pool.
    if (life < age)
    {
      gameObject.SetActive(false);
      return;
    }

    var t = age / life;
    if (t > 0.5f)
    {
      // The fade covers only the second half: at t 0.75 the colour is halfway from beginColor to
      // endColor.
      spriteRenderer.color = Color.Lerp(beginColor, endColor, (t - 0.5f) * 2.0f);
    }
    transform.position = Vector3.Lerp(startPosition, goalPosition, t);

    age += Time.deltaTime;
  }

  public void SetSprite(Sprite sprite)
  {
    spriteRenderer.sprite = sprite;
  }

  public void SetPosition(Vector3 basePosition, float relativeX, float relativeY)
  {
    var position = basePosition;
    position.x += relativeX;
    position.y += relativeY;
    transform.position = position;
  }

  public void SetScale(float scaleSize)
  {
    var scale = transform.localScale;
    scale.x = scaleSize;
    scale.y = scaleSize;
    transform.localScale = scale;
  }

  public void SetRotateZ(float z)
  {
    rotate = z;
    // Rotate adds to the current rotation rather than setting it.
    spriteRenderer.transform.Rotate(0f, 0f, z);
  }

  public void SetVelocity(float v, float z)
  {
    velocityX = v;
    angle = z;
    var veloc = new Vector3(v, 0, 0);
    // The velocity is rotated by the angle: v 8 at 90 degrees gives (0,8), and with life 0.5 the
    // goal lies 4 units above the start.
    veloc = Quaternion.Euler(0, 0, z) * veloc;

    startPosition = transform.position;
    goalPosition = new Vector3(startPosition.x + veloc.x * life,
                               startPosition.y + veloc.y * life,
                               startPosition.z);
  }

  public void Initialize()
  {
    // Resetting age and colour lets a reused particle play from the start again.
    age = 0f;
    spriteRenderer.color = beginColor;
    gameObject.SetActive(true);
  }
}
