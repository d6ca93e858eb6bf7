/*
 * Floating score-rate label shown above one of three supporters. A state machine starts in
 * Construct, which retries each frame until the SpriteText child, its renderers and an initialized
 * RunSceneController exist, then caches the supporter transforms, hides the label and enters
 * Initialize. ApplyScorePoint stores the rate and supporter number, re-enters Initialize and shows
 * the label. Initialize writes the text, places the label and resets its color. Rendering then
 * follows the supporter, stays opaque for waitDulation, fades over outDulation and hides the
 * label.
 */
using UnityEngine;

public class SupporterScorePoint : MonoBehaviourExtends
{
	private enum State
	{
		Construct,
		Initialize,
		Rendering,
	}
	private StateMachine<State> stateMachine;

	public float          waitDulation = 0.5f; // 変化開始待つ時間
	public float          outDulation  = 0.5f; // 消える時間

	private Transform[]    supporterTransform = new Transform[3];
	private float          scoreRate;           // スコアレート
	private int            supporterNo;         // サポーターランコン番号
	private float          elapsed;             // 経過時間

	private Color          beginColor = Color.white;
	private Color          endColor   = Color.white;

	private SpriteText     rateText;            // アタッチ・スプライト
	private SpriteRenderer[]  rateRenderers;

	void Awake ()
	{
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, null);
		stateMachine.Add(State.Initialize, InitializeEnter, null, null);
		stateMachine.Add(State.Rendering, RenderingEnter, RenderingUpdate, null);
		stateMachine.SetState(State.Construct);
	
	}

	void Update()
	{
		stateMachine.Update();
	}

	public void ApplyScorePoint(int no, float rate)
	{
        scoreRate = rate;

        this.supporterNo = no;
        stateMachine.SetState(State.Initialize);
        this.gameObject.SetActive(true);
	}

	private void ConstructEnter()
	{
		if (GameData.userData == null) {
			Destroy (gameObject);
			return;
		}

		// Destroy takes effect at the end of the frame, so the color setup below still runs for
		// this object.
		int equipId = GameData.userData.GetInt(Api.Key.EquipCharacterID);
        if (equipId == 0)
        {
            //ランナー表示に影響ないので、殺しておく
            Destroy(gameObject);
        }

		beginColor = Color.white;
		endColor = beginColor;
		endColor.a = 0f;
	}
	
	private void ConstructUpdate()
	{
		// rateText is looked up once, and the state returns early on each frame while it is
		// missing.
		rateText = rateText ?? this.transform.Find("BonusPointNumber02").GetComponent<SpriteText>();
		if ( rateText == false )
		{
			return;
		}


		if (rateRenderers == null)
		{
			// A six-character sample is set and the child renderers present at that point are
			// collected. Later color changes touch only this array.
			rateText.text = "*12.34";
			rateRenderers = rateText.GetComponentsInChildren<SpriteRenderer>();
			return;
		}

		RunSceneController runSceneController = RefCache.Get<RunSceneController>("RunSceneController");
		
		// Supporter controllers are read only after the run scene reports it is initialized, so
		// their lookups have a chance to resolve.
		if (runSceneController == null || !runSceneController.initialized ) {
			return;
		}
		
		SupporterRunController supportControllerNo1 = RefCache.Get<SupporterRunController>("SupporterRunController");
		SupporterRunController supportControllerNo2 = RefCache.Get<SupporterRunController>("SupporterRunController2");
		SupporterRunController supportControllerNo3 = RefCache.Get<SupporterRunController>("SupporterRunController3");
		
		// A supporter that is absent, or whose bundle failed to load, stays null.
		supporterTransform[0] = supportControllerNo1 == null ? null : supportControllerNo1.transform;
		supporterTransform[1] = supportControllerNo2 == null ? null : supportControllerNo2.transform;
		supporterTransform[2] = supportControllerNo3 == null ? null : supportControllerNo3.transform;

		//初期情報表示用に始めだけ、表示させている
		this.gameObject.SetActive(false);
		
		stateMachine.SetState(State.Initialize);
	}


	private void InitializeEnter()
	{
		// The format drops trailing zeros: 1.5 shows as "*1.5", 2 as "*2" and 0.256 as "*0.26".
		rateText.text = string.Format("*{0:#0.##}", scoreRate);
		
		UpdatePosition();
		foreach (var renderer in rateRenderers) {
			renderer.color = beginColor;
		}

		stateMachine.SetState(State.Rendering);
	}

	private void RenderingEnter()
	{
		elapsed = 0f;
	}

	private void RenderingUpdate()	
	{
		// While the game is paused, the label neither moves nor ages, so the fade resumes where it
		// stopped.
		if (Time.timeScale == 0f) {
			return;
		}

		//衝突した座標に移動しつつ表示
		UpdatePosition();
		//だんだん見えなくする
		UpdateColor();

		// With the defaults, the label hides once elapsed reaches 1 second.
		if (elapsed >= (waitDulation + outDulation)) {
			//消してしまってかまわない
			this.gameObject.SetActive(false);
		} else {						
			//経過時間
			elapsed += Time.deltaTime;
		}

	}
	
	private void UpdatePosition()
	{
		// supporterNo counts from 1, so supporter 2 reads index 1; the label sits 3 units above
		// that supporter.
		Vector3 pos = supporterTransform[supporterNo - 1].position;
		pos.y += 3f;
		transform.position = pos;
	}
	
	private void UpdateColor()
	{
		if (elapsed <= waitDulation) {
			return;
		}

		// With elapsed 0.75, wait 0.5 and out 0.5, factor is 0.5 and alpha is half. Min caps alpha
		// at zero once elapsed passes 1.0.
		float factor = (elapsed - waitDulation) / outDulation;
		var color = Color.Lerp(beginColor, endColor, Mathf.Min(factor, 1f));
		foreach (var renderer in rateRenderers) {
			renderer.color = color;
		}
	}
}
