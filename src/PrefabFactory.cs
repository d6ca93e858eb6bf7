using UnityEngine;


/// <summary>
/// Every intervalTime seconds of unpaused play, allocates a weighted-random pooled prefab at this
/// position.
/// </summary>
public class PrefabFactory : MonoBehaviour {

	/** Prefabs.*/
	public GameObject[] prefabs;
	/** Weights for prefabs.*/
	public int[] weights;
	/** Interval time.*/
	public float intervalTime = 8.0f;

	/** State machine. */
	private StateMachine<State> stateMachine;
	/** Has been constructed? */
	private bool constructed;
	/** Elapsed time. */
	private float elapsedTime;
	/** Player. */
	private PlayerController player;


	/**
		The class State.
	*/
	private enum State {
		Construct,
		Run,
	}


	/** Called through the message, when the script instance is being loaded.*/
	private void Awake() {
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, null, ConstructUpdate, null);
		stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
		stateMachine.SetState(State.Construct);
	}

	/** Called every frame, if the MonoBehaviour is enabled.*/
	private void Update() {
		stateMachine.Update();
	}

	/** Called when the object becomes enabled and active.*/
	private void OnEnable() {
		if(stateMachine == null) {
			return;
		}
		stateMachine.SetState(constructed ? State.Run : State.Construct);
	}

	/** Construct.*/
	private void ConstructUpdate() {
		player = player ?? RefCache.Get<PlayerController>("PlayerController");
		if(!player) {
			return;
		}
		// Items start only after the player has reached x 0 or beyond.
		if(player.transform.position.x < 0) {
			return;
		}
		constructed = true;
		stateMachine.SetState(State.Run);
	}

	/** Enter the state. */
	private void RunEnter() {
		elapsedTime = 0;
	}

	/** Update this GameObject. */
	private void RunUpdate() {
		// Skip while paused so the timer does not advance.
		if(Time.timeScale == 0.0f) {
			return;
		}
		if(player.IsDead()) {
			return;
		}
		elapsedTime += Time.deltaTime;
		if(elapsedTime < intervalTime) {
			return;
		}
		GameObject select = PoolContainer.GetPool(SelectRandomPrefabs()).AllocateInstance();
		select.transform.position = transform.position;
		// Subtracting keeps any overshoot, so spawn timing does not drift with frame length.
		elapsedTime -= intervalTime;
	}

	/** Select prefabs by random. */
	private GameObject SelectRandomPrefabs() { 
		int index = Util.RandomSelectIndex(weights);
		// A negative index from the random pick falls back to the first prefab; weights should
		// match prefabs in length.
		return prefabs[index >= 0 ? index : 0];
	}
}
