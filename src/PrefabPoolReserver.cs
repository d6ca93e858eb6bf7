using UnityEngine;


public class PrefabPoolReserver : MonoBehaviour {

	/** State machine. */
	private StateMachine<State> stateMachine;
	/** Prefabs. */
	public GameObject prefabs;
	/** Reserved size. */
	public int reservedSize;
	/** Reserved pool. */
	private PrefabPool pool;
	/** Wait count. */
	private int waitCount;


	/**
		The class State.
	*/
	private enum State {
		Construct,
		Allocate,
		Release,
		Destroy,
	}


	/** Called through the message, when the script instance is being loaded.*/
	private void Awake() {
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, null);
		stateMachine.Add(State.Allocate, null, AllocateUpdate, null);
		stateMachine.Add(State.Release, ReleaseEnter, ReleaseUpdate, null);
		stateMachine.Add(State.Destroy, null, DestroyUpdate, null);
		stateMachine.SetState(State.Construct);
	}

	/** Called every frame, if the MonoBehaviour is enabled.*/
	private void Update() {
		stateMachine.Update();
	}

	/** Enters the state. */
	private void ConstructEnter() {
		// Random delay of 0 to 3 frames staggers reservers so they do not all instantiate on the
		// same frame.
		waitCount = Random.Range(0, 4);
	}
	/** Constructing. */
	private void ConstructUpdate() {
		if((waitCount -= 1) > 0) {
			return;
		}
		pool = PoolContainer.GetPool(prefabs);
		pool.SetCapacity(reservedSize);
		stateMachine.SetState(State.Allocate);
	}

	/** Updates the allocation. */
	private void AllocateUpdate() {
		// Allocating all at once creates reservedSize active instances, since none is released in
		// between.
		for(int i = reservedSize; i > 0; i--) {
			GameObject allocateInstance = pool.AllocateInstance();
			allocateInstance.transform.position = Vector3.zero;
		}
		stateMachine.SetState(State.Release);
	}

	/** Enters the state. */
	private void ReleaseEnter() {
		// Instances stay active for 16 to 23 frames before release.
		waitCount = Random.Range(16, 24);
	}
	/** Updates the releasing. */
	private void ReleaseUpdate() {
		if((waitCount -= 1) > 0) {
			return;
		}
		pool.ReleaseInstanceAll();
		stateMachine.SetState(State.Destroy);
	}

	/** Updates the destruction. */ 
	private void DestroyUpdate() {
		// Removes only this component, leaving the pooled instances behind.
		Destroy(this);
	}
}
