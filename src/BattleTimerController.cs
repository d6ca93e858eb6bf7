/*
 * Runs a 900-second battle clock that stays hidden until the last minute. A state machine first
 * retries until it finds the child display objects. It then waits in Initialize until
 * BattleStartController reports that its start animation has ended, and counts elapsed time in
 * Run. Below 61 seconds remaining, Shortly shows the display, plays a voice line and updates
 * minutes and seconds. At zero, TimeUp opens a timeout dialog, clears the start-animation flag and
 * returns to Initialize, so the clock restarts from zero after the next start animation.
 */
using UnityEngine;

public class BattleTimerController : MonoBehaviour {

	enum State {
		Construct,
		Initialize,
		Run,
		Shortly,
		TimeUp,
	}
	private const float TimeLimit = 900.0f;
	private GameObject colonSprite;
	private GameObject iconSprite;
	private SpriteText minuteSprite;
	private SpriteText secondSprite;
	private StateMachine<State> stateMachine;

	// Use this for initialization
	void Awake () {
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, null, ConstructUpdate, null);
		stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate, null);
		stateMachine.Add(State.Run, null, RunUpdate, null);
		stateMachine.Add(State.Shortly, ShortlyEnter, ShortlyUpdate, null);
		stateMachine.Add (State.TimeUp, TimeUpEnter, null, null);
		stateMachine.SetState(State.Construct);
	}
	
	// Update is called once per frame
	void Update () {
		stateMachine.Update();
	}

	void ConstructUpdate()
	{
		// The ?? operator keeps references found on earlier retry frames, so each frame only looks
		// up what is still missing.
		colonSprite = colonSprite ?? transform.Find("Colon").gameObject;
		iconSprite = iconSprite ?? transform.Find("icon").gameObject;
		minuteSprite = minuteSprite ?? transform.Find("MiniteTimer").GetComponent<SpriteText>();
		secondSprite = secondSprite ?? transform.Find("SecondTimer").GetComponent<SpriteText>();

		if(!colonSprite) {
			return;
		}
		if(!iconSprite) {
			return;
		}
		if(!minuteSprite) {
			return;
		}
		if(!secondSprite) {
			return;
		}

		stateMachine.SetState(State.Initialize);
	}

	void InitializeEnter()
	{
		colonSprite.SetActive(false);
		iconSprite.SetActive(false);
		minuteSprite.gameObject.SetActive(false);
		secondSprite.gameObject.SetActive(false);
	}

	BattleStartController battleStart;
	void InitializeUpdate()
	{
		battleStart = RefCache.Get<BattleStartController>("BattleStartController");
		if(!battleStart || !battleStart.getEndStartAnim()) {
			return;
		}
		battleStart.destroy();
		elapsedTime = 0.0f;
		stateMachine.SetState(State.Run);
	}

	private float elapsedTime;
	void RunUpdate()
	{
		// If the start-animation flag turns false mid-run, the state goes back to Initialize,
		// which hides the display and resets elapsedTime on the next start.
		if(!battleStart.getEndStartAnim()) {
			stateMachine.SetState(State.Initialize);
			return;
		}

		elapsedTime += Time.deltaTime;
		// A threshold of 61 makes the display appear while a full minute still shows; for example,
		// 60.9 seconds remaining reads 01:00.
		if(TimeLimit - elapsedTime < 61.0f) {
			stateMachine.SetState(State.Shortly);
		}
	}

	void ShortlyEnter()
	{
		colonSprite.SetActive(true);
		iconSprite.SetActive(true);
		minuteSprite.gameObject.SetActive(true);
		secondSprite.gameObject.SetActive(true);
		
		if(Util.TrueOrFalse(0.5f)) {
			AudioUtil.PlayVoice("time_limit_a");
		} else {
			AudioUtil.PlayVoice("time_limit_b");
		}
	}

	void ShortlyUpdate()
	{
		if(!battleStart.getEndStartAnim()) {
			stateMachine.SetState(State.Initialize);
			return;
		}

		elapsedTime += Time.deltaTime;
		float remain = TimeLimit - elapsedTime;
		if (remain > 0.0f)
		{
			// Example: 75.4 seconds remaining floors to 75, shown as 01 and 15.
			int sec = Mathf.FloorToInt(remain);
			minuteSprite.text = Mathf.FloorToInt(sec/60.0f).ToString("D2");
			secondSprite.text = (sec%60).ToString("D2");
		} else {
			stateMachine.SetState(State.TimeUp);
		}
	}

	void TimeUpEnter()
	{
		GameObject panel = Instantiate(Resources.Load<GameObject>("Prefabs/Dialog/Battle/Error/TimeOut"));
		panel.SetActive(true);
		AudioUtil.PlaySingleVoice("time_out");

		// Clearing the flag makes InitializeUpdate wait for a new start animation before the clock
		// runs again.
		battleStart.setEndStartAnim(false);
		stateMachine.SetState(State.Initialize);
	}
}
