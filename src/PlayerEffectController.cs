/*
 * Shows and hides the player's visual effects. All the inspector-assigned effect transforms start
 * hidden in Start; Set* methods then switch them, and the isActive* properties read back each
 * object's activeSelf. Update spends one frame per prefab creating the first-jump, second-jump and
 * pre-rolling instances, hidden, then disables itself; the Generate* methods do nothing until
 * their instance exists, then place it relative to the player and show it. Fire, banana and the
 * shadow effects also set a LifeController's remaining life, and the magnet is switched through
 * its MagneticFieldController.
 */
using UnityEngine;

public class PlayerEffectController : MonoBehaviourExtends 
{
	[SerializeField] public GameObject firstJumpPrefabs;
	[SerializeField] public GameObject secondJumpPrefabs;
	[SerializeField] public GameObject preRollingPrefabs;
	[SerializeField] public Transform  particle;
	[SerializeField] public Transform  magnet;
	[SerializeField] public Transform  barrier;
	[SerializeField] public Transform  rocket;
	[SerializeField] public Transform  rolling;
	[SerializeField] public Transform  run;
	[SerializeField] public Transform  spin;
	[SerializeField] public Transform  fire;
	[SerializeField] public Transform  holdOn;
	[SerializeField] public Transform  unrival;
	[SerializeField] public Transform  banana;
	[SerializeField] public Transform  shadowAppear;
	[SerializeField] public Transform  shadowDisappear;

	public ParticleGenerator particleGenerator { get; private set; }
	public MagneticFieldController magneticField { get; private set; }
	
	public bool isActiveMagnet     { get { return magnet.gameObject.activeSelf; } }
	public bool isActiveBarrier    { get { return barrier.gameObject.activeSelf; } }
	public bool isActiveRocket     { get { return rocket.gameObject.activeSelf; } }
	public bool isActiveRolling    { get { return rolling.gameObject.activeSelf; } }
	public bool isActiveRun        { get { return run.gameObject.activeSelf; } }
	public bool isActiveSpin       { get { return spin.gameObject.activeSelf; } }
	public bool isActiveFire       { get { return fire.gameObject.activeSelf; } }
	public bool isActiveHoldOn     { get { return holdOn.gameObject.activeSelf; } }
	public bool isActiveUnrival    { get { return unrival.gameObject.activeSelf; } }
	
	GameObject firstJump;
	GameObject secondJump;
	GameObject preRolling;
	
	void Start()
	{
		// particleGenerator is only looked up when GameData.effectSetting is nonzero; otherwise it
		// stays null.
		if( GameData.effectSetting != 0 )
			particleGenerator = particle.GetComponent<ParticleGenerator>();
		
		magneticField = magnet.GetComponent<MagneticFieldController>();
		
		// Hiding everything here makes every isActive* property read false until a Set* call turns
		// that effect on.
		magnet.gameObject.SetActive(false);
		barrier.gameObject.SetActive(false);
		rocket.gameObject.SetActive(false);
		rolling.gameObject.SetActive(false);
		run.gameObject.SetActive(false);
		spin.gameObject.SetActive(false);
		fire.gameObject.SetActive(false);
		holdOn.gameObject.SetActive(false);
		unrival.gameObject.SetActive(false);
		banana.gameObject.SetActive(false);
		shadowAppear.gameObject.SetActive(false);
		shadowDisappear.gameObject.SetActive(false);
	}

	void Update()
	{
		// Each branch creates at most one instance and returns, so the three objects appear over
		// three successive frames; on the fourth, all exist and the component disables itself so
		// Update no longer runs.
		if( firstJump == null ) {
			firstJump = Instantiate(firstJumpPrefabs) as GameObject;
			if( firstJump != null ) {
				firstJump.SetActive( false );
			}
			return;
		}
		if( secondJump == null ) {
			secondJump = Instantiate(secondJumpPrefabs) as GameObject;
			if( secondJump != null ) {
				secondJump.SetActive( false );
			}
			return;
		}
		if( preRolling == null ) {
			preRolling = Instantiate(preRollingPrefabs) as GameObject;
			if( preRolling != null ) {
				preRolling.SetActive( false );
			}
			return;
		}
		enabled = false;
	}

	/// <summary>
	/// The magnet's GameObject is not toggled here; MagneticFieldController does the work, while
	/// isActiveMagnet still reads the magnet object's activeSelf.
	/// </summary>
	public void SetMagnet( bool flag )
	{
		if( flag ) {
			magneticField.ActiveField();
		}else{
			magneticField.InactiveField();
		}
	}
	
	public void SetBarrier( bool flag )
	{
		// Comparing first skips SetActive when the effect is already in the requested state, so
		// calling this every frame with the same flag changes nothing.
		if( flag != barrier.gameObject.activeSelf ) {
			barrier.gameObject.SetActive( flag );
		}
	}
	
	public void SetRocket( bool flag )
	{
		if( flag != rocket.gameObject.activeSelf ) {
			rocket.gameObject.SetActive( flag );
		}
	}
	
	public void SetRolling( bool flag )
	{
		if( flag != rolling.gameObject.activeSelf ) {
			rolling.gameObject.SetActive( flag );
		}
	}

	public void SetRun( bool flag )
	{
		if( flag != run.gameObject.activeSelf ) {
			run.gameObject.SetActive( flag );
		}
	}

	public void SetSpin( bool flag )
	{
		if( flag != spin.gameObject.activeSelf ) {
			spin.gameObject.SetActive( flag );
		}
	}

	public void SetFire( bool flag )
	{
		// Turning on gives the effect a remaining life of 1440*60 = 86400, clears "finished" and
		// replays "Effect@fire" from its start before activating it.
		if( flag ) {
			fire.GetComponent<LifeController>().SetRemainingLife( 1440f*60f );
			fire.GetComponent<Animator>().SetBool("finished", false );
			fire.GetComponent<Animator>().Play("Effect@fire");
			fire.gameObject.SetActive(true);
		}
		else if( fire.gameObject.activeSelf ) {
			fire.GetComponent<LifeController>().SetRemainingLife( 1f );
			fire.GetComponent<Animator>().SetBool("finished", true );
		}
	}

	public void SetUnrival( bool flag )
	{
		if( flag != unrival.gameObject.activeSelf ) {
			unrival.gameObject.SetActive( flag );
		}
	}

	public void SetHoldOn( bool flag )
	{
		if( flag != holdOn.gameObject.activeSelf ) {
			holdOn.gameObject.SetActive( flag );
		}
	}

	/// <summary>
	/// Only true has an effect: banana is shown, its animation restarts, and the unrival effect's
	/// remaining life is cut to 1.
	/// </summary>
	public void SetBanana( bool flag )
	{
		if( flag ) {
			banana.gameObject.SetActive(true);
			banana.GetComponent<Animator>().Play("Effect@");
			unrival.GetComponent<LifeController>().SetRemainingLife( 1f );
		}
	}

	public void SetShadowAppear( bool flag )
	{
		// A one-shot call: false is ignored, and true shows the effect with a remaining life of 1
		// for its LifeController to count down.
		if( flag ) {
			shadowAppear.gameObject.SetActive(true);
			shadowAppear.GetComponent<LifeController>().SetRemainingLife(1f);
		}
	}

	public void SetShadowDisappear( bool flag )
	{
		if( flag ) {
			shadowDisappear.gameObject.SetActive(true);
			shadowDisappear.GetComponent<LifeController>().SetRemainingLife(1f);
		}
	}

	public void GenerateFirstJump() {
		if( firstJump == null ) return;
		// The position is taken once per call, 0.75 below the player, so the effect stays where it
		// spawned and does not follow the player.
		Vector3 position = transform.position;
		position.y -= 0.75f;
		firstJump.transform.position = position;
		firstJump.SetActive( true );
	}

	public void GenerateSecondJump() {
		if( secondJump == null ) return;
		Vector3 position = transform.position;
		position.y -= 3.0f;
		secondJump.transform.position = position;

		// Unlike the first jump, an already visible effect is only moved, not reactivated.
		if( secondJump.activeSelf == false ) {
			secondJump.SetActive( true );
		}
	}

	public void GeneratePreRolling() {
		if( preRolling == null ) return;
		Vector3 position = transform.position;
		// Spawns 0.25 left of and 0.25 below the player.
		position.x -= 0.25f;
		position.y -= 0.25f;
		preRolling.transform.position = position;
		preRolling.SetActive( true );
	}
}
