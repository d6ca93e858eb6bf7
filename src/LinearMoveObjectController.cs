/*
 * Moves an object in a straight line across the view, from a randomized start to a randomized goal
 * over dulation seconds, while turning it, and then deactivates it. A state machine runs
 * Construct, which waits for the camera, then Initialize, which picks the endpoints, then Run.
 * After construction, each enable restarts at Initialize, so every activation gets new endpoints.
 */
using UnityEngine;

public class LinearMoveObjectController : MonoBehaviour
{
  public float startRotationZ = 0f;
  public float goalRotationZ = 0f;

  public Vector3 startPosition = new Vector3(24f, 16f, 0);
  public Vector3 goalPosition =  new Vector3(-24f, -16f, 0);
  public float startPositionBlur = 0;
  public float goalPositionBlur = 4f;
  public float dulation = 1f;

  enum State
  {
    Construct,
    Initialize,
    Run,
  }
  StateMachine<State> stateMachine;

  Vector3 start = Vector3.zero;
  Vector3 goal  = Vector3.zero;

  bool constructed;

  float elapsed;

  Ferromagnetism ferromagnetism;

  private void Awake()
  {
    stateMachine = new StateMachine<State>();

    stateMachine.Add(State.Construct, null,
          new System.Action(ConstructUpdate), null);

    stateMachine.Add(State.Initialize, null,
          new System.Action(InitializeUpdate), null);

    stateMachine.Add(State.Run, new System.Action(RunEnter),
          new System.Action(RunUpdate), null);

    stateMachine.SetState(State.Construct);
  }

  private void Update()
  {
    stateMachine.Update();
  }

  private void OnEnable()
  {
    if (stateMachine == null) {
      return;
    }
    stateMachine.SetState(constructed ?
          State.Initialize : State.Construct);
  }

  /// <summary>
  /// Static, so all instances share one camera reference.
  /// </summary>
  static CameraController runCamera;

  private void OnDestroy()
  {
    // Destroying any instance clears the shared reference, and the next update looks the camera up
    // again.
    runCamera = null;
  }

  void ConstructUpdate()
  {
    runCamera = runCamera ?? RefCache.Get<CameraController>("CameraController");
    // Stays in Construct and retries every frame until the camera is found.
    if (!runCamera)
      return;

    ferromagnetism = GetComponent<Ferromagnetism>();

    constructed = true;

    stateMachine.SetState(State.Initialize);
  }

  void InitializeUpdate()
  {
    var startBlur = Random.insideUnitCircle * startPositionBlur;
    // The x blur is doubled: a blur of 1 gives an x offset of up to ±2 and a y offset of up to ±1.
    start.x = startPosition.x + startBlur.x * 2;
    start.y = startPosition.y + startBlur.y;

    var goalBlur = Random.insideUnitCircle * goalPositionBlur;
    goal.x = goalPosition.x + goalBlur.x * 2;
    goal.y = goalPosition.y + goalBlur.y;

    stateMachine.SetState(State.Run);
  }

  void RunEnter()
  {
    elapsed = 0;
  }

  void RunUpdate()
  {
		if (Time.timeScale == 0.0f) {
			return;
		}

    // While the object is magnetized, elapsed does not advance, so afterwards the object returns
    // to the path point where it stopped.
    if (ferromagnetism && ferromagnetism.activeMagnetic) {
      return;
    }

    // t is taken before elapsed grows, so the first Run frame puts the object exactly at the
    // start.
    var t = elapsed / dulation;

    runCamera = runCamera ?? RefCache.Get<CameraController>("CameraController");
    if (!runCamera)
      return;

    var position = Easing.Apply(start, goal, t, Easing.Type.Linear);
    // Endpoints are relative to the camera: a start of (24,16) with the camera at (100,0) places
    // the object at (124,16).
    position += runCamera.transform.position;
    position.z = 0;
    transform.position = position;

    var rotationZ = Easing.Apply(startRotationZ, goalRotationZ, t, Easing.Type.Linear);
    transform.rotation = Quaternion.Euler(0, 0, rotationZ);

    elapsed += Time.deltaTime;
    // After deactivation, the next enable goes back to Initialize.
    if (elapsed >= dulation) {
      gameObject.SetActive(false);
    }
  }
}
