using UnityEngine;


/// <summary>
/// Waits until the camera is within EnableRangeX of this spawner, places one pooled instance as a
/// child, then disables itself once left behind.
/// </summary>
public class ObjectSpawner : MonoBehaviourExtends {

	/// <summary>
	/// Horizontal distance in world units used both to trigger spawning ahead of the camera and to
	/// disable the spawner once the camera is this far past it.
	/// </summary>
	private const float EnableRangeX = 24f;

	/** Prefabs. */
	public GameObject prefabs;

	/** State machine. */
	private StateMachine<State> stateMachine;
	/** Instance. */
	private GameObject instance;
	/** Has been constructed? */
	private bool constructed;
	/** Wait for one frame? */
	private bool waitOneFrame;
	/** X-position for spawning. */
	private float spawnPositionX;


	/**
		The class State.
	*/
	private enum State {
		Construct,
		Initialize,
		Ready,
		Spawn,
		Wait,
		Stop,
	}

	static ObjectSpawner() {
	}


	/** Camera transform.*/
	private static Transform cameraTransform;


	/** Called through the message, when the script instance is being loaded.*/
	private void Awake() {
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
		stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate, null);
		stateMachine.Add(State.Ready, ReadyEnter, ReadyUpdate, null);
		stateMachine.Add(State.Spawn, null, SpawnUpdate, null);
		stateMachine.Add(State.Wait, null, WaitUpdate, null);
		stateMachine.Add(State.Stop, null, null, null);
		stateMachine.SetState(State.Construct);
		UpdateProxy.Add(UpdateImpl);
	}

	/** Called when the object becomes enabled and active.*/
	private void OnEnable() {
		if(stateMachine != null) {
			// The first Awake-time enable is skipped because the state is already Construct; later
			// enables skip Construct once it has finished.
			stateMachine.SetState(constructed ? State.Initialize : State.Construct);
			UpdateProxy.Add(UpdateImpl);
		}
	}

	/** Called when the object becomes disabled or inactive.*/
	private void OnDisable() {
		StopCoroutine("WaitUpdateImpl");
		// Only hide the instance while it is still our child; if it was reparented elsewhere it no
		// longer belongs to this spawner.
		if(instance && (instance.transform.parent == transform)) {
			instance.SetActive(false);
		}
		instance = null;
		if(stateMachine != null) {
			stateMachine.SetState(State.Stop);
			// Runs the pending transition now, since UpdateImpl is removed from the proxy on the
			// next line and would never apply it.
			stateMachine.Update();
			UpdateProxy.Remove(UpdateImpl);
		}
	}

	/** Called when the MonoBehaviour will be destroyed.*/
	private void OnDestroy() {
		// The cached camera is static, so it is cleared to force a fresh lookup in the next scene.
		cameraTransform = null;
	}


	/** Update at once.*/
	private void UpdateImpl() {
		stateMachine.Update();
	}

	/** Construct.*/
	private void ConstructUpdate() {
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if(spriteRenderer) {
			// Destroying the editor marker sprite takes effect at end of frame, so construction
			// retries next update.
			Destroy(spriteRenderer);
			return;
		}

		/* Set a reference to the class. */
		if(cameraTransform == null) {
			CameraController cameraController = RefCache.Get<CameraController>("CameraController");
			if(!cameraController) {
				// The camera may not be registered yet; stay in Construct and retry each frame.
				return;
			}
			cameraTransform = cameraController.transform;
		}
		stateMachine.SetState(State.Initialize);
	}

	/** Exit the construction. */
	private void ConstructExit() {
		constructed = true;
	}

	/** Initialize. */
	private void InitializeEnter() {
		waitOneFrame = false;
	}
	/// <summary>
	/// Ready is entered on the second update, giving one full frame after enable before positions
	/// are read.
	/// </summary>
	private void InitializeUpdate() {
		if(waitOneFrame) {
			stateMachine.SetState(State.Ready);
		}
		waitOneFrame = true;
	}

	/** Enter the state. */
	private void ReadyEnter() {
		// Spawn once the camera x reaches this position, e.g. spawner at 100 spawns when the
		// camera reaches 76.
		spawnPositionX = transform.position.x - EnableRangeX;
	}

	/** Updateing the state. */
	private void ReadyUpdate() {
		if(cameraTransform == null) {
			return;
		}
		if((spawnPositionX - cameraTransform.position.x) > 0) {
			return;
		}
		stateMachine.SetState(State.Spawn);
	}

	/** Spawns the instance. */
	private void SpawnUpdate() {
		instance = PoolContainer.GetPool(prefabs).AllocateInstance();
		Transform instanceTransform = instance.transform;
		instanceTransform.position = transform.position;
		instanceTransform.parent = transform;
		stateMachine.SetState(State.Wait);
	}

	private void WaitUpdate() {
		if((cameraTransform == null) || IsFarFromCamera()) {
			gameObject.SetActive(false);
		}
	}

	/** Far from the camera? */
	private bool IsFarFromCamera() { 
		Vector3 cameraPosition = cameraTransform.position;
		// True once the camera is more than 24 units to the right of the spawner; disabling
		// triggers OnDisable, which hides the instance.
		return (cameraPosition.x - transform.position.x) > EnableRangeX;
	}
}
