/*
 * FloatRange and IntRange draw random values between stored bounds. ParticleGenerator builds a
 * pool of maxAmount particle instances under a new container object. Generate queues sprites in a
 * ring buffer, and each update takes at most one queued sprite and configures a free pooled
 * particle with it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FloatRange
{
  public float min;
  public float max;

  public FloatRange(float min, float max)
  {
    this.min = min;
    this.max = max;
  }

  public float GetRandom()
  {
    // The float overload can return max itself.
    return Random.Range(min, max);
  }
}

[System.Serializable]
public class IntRange
{
  public int min;
  public int max;

  public IntRange(int min, int max)
  {
    this.min = min;
    this.max = max;
  }
  public int GetRandom()
  {
    // The int overload excludes max: (-45,45) yields values from -45 to 44.
    return Random.Range(min, max);
  }
}

[System.Serializable]
public class ParticleGenerator : MonoBehaviourExtends
{
  public GameObject particlePrefabs;
  public FloatRange relativeY = new FloatRange(-1f, 1f);
  public FloatRange scaling = new FloatRange(1f, 1.25f);
  public IntRange rotateZ = new IntRange(-45, 45);
  public FloatRange velocity = new FloatRange(6f, 10f);
  public FloatRange angle = new FloatRange(-12.5f, 45f);
  public FloatRange life = new FloatRange(0.5f, 0.5f);
  public int maxAmount = 32;

  StateMachine<State> stateMachine;

  enum State
  {
    Construct,
    Generate,
  }

  /// <summary>
  /// A null slot is empty. Head is the next slot to read and tail the next slot to write.
  /// </summary>
  Sprite[] spriteRingBuffer = new Sprite[1024];

  GameObject[] instanceBuffer;

  int headIndex = 0;
  int tailIndex = 0;

  GameObject particleBuffers;

  private void Awake()
  {
    stateMachine = new StateMachine<State>();

    stateMachine.Add(State.Construct, null,
          new System.Action(ConstructUpdate), null);

    stateMachine.Add(State.Generate, null,
          new System.Action(GenerateUpdate), null);

    stateMachine.SetState(State.Construct);

    UpdateProxy.Add(UpdateImpl);
  }

  private void OnEnable()
  {
    if (stateMachine != null) {
      UpdateProxy.Add(UpdateImpl);
    }
  }

  private void OnDisable()
  {
    if (stateMachine != null) {
      UpdateProxy.Remove(UpdateImpl);
    }
  }

  private void UpdateImpl()
  {
    stateMachine.Update();
  }

  private void ConstructUpdate()
  {
    // Construction is spread over three updates: the first creates the container, the second
    // allocates the array and the third fills it.
    if (particleBuffers == null) {
      particleBuffers = new GameObject("ParticleBuffers");
      return;
    }

    if (instanceBuffer == null) {
      instanceBuffer = new GameObject[maxAmount];
      return;
    }

    for (int i = maxAmount - 1; 0 <= i; i--) {
      instanceBuffer[i] = Instantiate(particlePrefabs) as GameObject;
      instanceBuffer[i].transform.position = transform.position;
      instanceBuffer[i].transform.parent = particleBuffers.transform;
      // Instances wait inactive at the generator's position until GenerateImpl picks them.
      instanceBuffer[i].SetActive(false);
    }

    stateMachine.SetState(State.Generate);
  }

  private void GenerateUpdate()
  {
		if (Time.timeScale == 0.0f) {
			return;
		}

    // An empty head slot means nothing is queued.
    if (spriteRingBuffer[headIndex] == null) {
      return;
    }

    GenerateImpl(spriteRingBuffer[headIndex]);
    spriteRingBuffer[headIndex] = null;
    // Wraps after slot 1023 back to 0.
    headIndex = ++headIndex % spriteRingBuffer.Length;
  }

  void GenerateImpl(Sprite sprite)
  {
    // Takes the first inactive instance. If all maxAmount instances are busy, the sprite is
    // dropped, since its slot is cleared anyway.
    var instance = System.Array.Find(instanceBuffer, (o) => !o.activeSelf);
    if (!instance) {
      return;
    }
    var controller = instance.GetComponent<ParticleController>();

    controller.life = life.GetRandom();
    controller.SetPosition(transform.position, 0f, relativeY.GetRandom());
    controller.SetScale(scaling.GetRandom());
    controller.SetSprite(sprite);
    controller.SetRotateZ(rotateZ.GetRandom());
    // Runs after SetPosition and after life is set, because it uses both.
    controller.SetVelocity(velocity.GetRandom(), angle.GetRandom());
    controller.Initialize();
  }

  public void Generate(Sprite sprite)
  {
    // An occupied tail slot means 1024 sprites are waiting, so the new sprite is discarded.
    if (spriteRingBuffer[tailIndex] != null) {
      return;
    }

    spriteRingBuffer[tailIndex] = sprite;
    tailIndex = ++tailIndex % spriteRingBuffer.Length;
  }
}
