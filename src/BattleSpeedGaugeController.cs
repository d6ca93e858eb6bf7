/*
 * Drives the gauge through Construct, Initialize and then Run or Rainbow. Construct loads the
 * level sprites from Resources and starts an asynchronous bundle load for the frame sprites,
 * falling back to Resources if that load fails. Construct then waits until AssetLoader is idle and
 * both renderers exist. Initialize waits for the ground controller and the scene. Run and Rainbow
 * both mirror groundController.speedLevel onto the gauge sprite; Rainbow also cycles the frame.
 */
using UnityEngine;
using System;

/// <summary>
/// Speed gauge during play: shows the speed level sprite and cycles a rainbow frame while
/// the player is invincible or debugFlg is set.
/// </summary>
public class BattleSpeedGaugeController : MonoBehaviour {

	public bool rainbowFlg=true;

	public bool debugFlg = false;

	private enum State {
		Construct,
		Initialize,
		Run,
		Rainbow,
	}
	private string baseURL {
		get {
			return Config.Get ("Url", "AssetBundle");
		}
	}
	private string bundleName {
		get {
			return L10n.Get("BattleSpeedFrameAtlas");
		}
	}
	/// <summary>
	/// Each rainbow frame is shown for this many updates.
	/// </summary>
	private const int AnimationSpeed		= 4;
	/// <summary>
	/// 24 / 4 gives 6 frame slots, matching the length of rainbowFrameSprites.
	/// </summary>
	private const int AnimationFrameMax		= 24;

	private StateMachine<State> stateMachine;

	private SpriteRenderer gaugeRenderer;
	private SpriteRenderer frameRenderer;
	/// <summary>
	/// The array is indexed by speed level: index 0 holds "speed_1" and index 9 holds "speed_10".
	/// </summary>
	private Sprite[] gaugeSprites			= new Sprite[10];
	private Sprite defaultFrameSprite;
	private Sprite[] rainbowFrameSprites	= new Sprite[6];
	private int animationCount 				= 0;
	/// <summary>
	/// -1 never equals a speed level, so the first GaugeLevelUpdate always assigns a sprite.
	/// </summary>
	private int displayLv					= -1;

	private BattleSceneController scene;
	private BattleGroundController groundController;

	void Awake()
	{
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, null);
		stateMachine.Add(State.Initialize,null, InitializeUpdate, null);
		stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
		stateMachine.Add(State.Rainbow, RainbowEnter, RainbowUpdate, null);

		stateMachine.SetState(State.Construct);
	}

	void Update()
	{
		stateMachine.Update();
	}

	private void ConstructEnter()
	{
		SetFrameSpriteL10N();
		var atlasSprites = Resources.LoadAll<Sprite>("Sprites/Session/UI/BattleUIAtlas");
		for (int i = 0; i < gaugeSprites.Length; i++) {
			// A name that is absent from the atlas leaves a null entry.
			gaugeSprites[i] = Array.Find(atlasSprites, s => s.name.Equals(string.Format("speed_{0}", i + 1)));
		}
	}

	private void ConstructUpdate()
	{
		// Renderers are only set up once AssetLoader is idle; until then this state repeats every
		// frame.
		if (AssetLoader.isRunning) {
			return;
		}

		// Found renderers are kept across retries. The frame renderer sits on the parent object.
		gaugeRenderer = gaugeRenderer ?? GetComponent<SpriteRenderer>();
		frameRenderer = frameRenderer ?? transform.parent.GetComponent<SpriteRenderer>();
		if (!gaugeRenderer || !frameRenderer) {
			return;
		}

		// The gauge shows level 1 and the plain frame until the first level update.
		gaugeRenderer.sprite	= gaugeSprites[0];
		frameRenderer.sprite	= defaultFrameSprite;

		stateMachine.SetState(State.Initialize);
	}

	private void InitializeUpdate()
	{
		// Both references are fetched again every frame until both exist.
		groundController 	= RefCache.Get<BattleGroundController>("BattleGroundController");
		scene				= PlayersManager.instance.scene;

		if (!groundController || !scene) {
			return;
		}

		stateMachine.SetState(State.Run);
	}

	private void RunEnter()
	{
		frameRenderer.sprite = defaultFrameSprite;
	}

	private void RunUpdate()
	{
		// Outside play the gauge stays frozen.
		if (scene.gameModeType != (int)BattleSceneController.GameModeType.GamePlay) {
			return;
		}

		GaugeLevelUpdate();

		// Invincibility or debugFlg switches to the rainbow frame. The level sprite for this frame
		// has already been updated.
		if (scene.isUnrivalMode || debugFlg) {
			stateMachine.SetState(State.Rainbow);
		}
	}

	private void RainbowEnter()
	{
		animationCount = 0;
	}

	private void RainbowUpdate()
	{
		if (scene.gameModeType != (int)BattleSceneController.GameModeType.GamePlay) {
			return;
		}

		GaugeLevelUpdate();
		
		// RunEnter restores the default frame when leaving rainbow.
		if (!scene.isUnrivalMode && !debugFlg) {
			stateMachine.SetState(State.Run);
			return;
		}

		// animationCount runs 0 to 23. Counts 4 to 7 show frame index 1, and the cycle repeats
		// every 24 updates.
		animationCount	= (animationCount + 1) % AnimationFrameMax;

		frameRenderer.sprite = rainbowFrameSprites[animationCount / AnimationSpeed];
	}

	private void GaugeLevelUpdate()
	{
		if (displayLv != groundController.speedLevel) {
			displayLv = groundController.speedLevel;
			
			// A level above 9 shows the level-10 sprite. displayLv then differs from speedLevel,
			// so the sprite is reassigned each frame.
			if (displayLv >= gaugeSprites.Length) {
				displayLv = gaugeSprites.Length - 1;
			}
			
			gaugeRenderer.sprite = gaugeSprites[displayLv];
		}
	}

	/// <summary>
	/// This is the fallback path: it fills the same sprites from a Resources atlas instead of the
	/// bundle.
	/// </summary>
	private void SetFrameSpriteJA()
	{
		var atlasSprites = Resources.LoadAll<Sprite>("Sprites/Session/JP/BattleSpeedFrameAtlas");
		defaultFrameSprite = Array.Find(atlasSprites, s => s.name.Equals("speed_frame"));
		for (int i = 0; i < rainbowFrameSprites.Length; i++) {
			rainbowFrameSprites[i] = Array.Find(atlasSprites, s => s.name.Equals(string.Format("speed_frame_ra{0}", i + 1)));
		}
	}

	private void SetFrameSpriteL10N()
	{
		// The bundle name comes from L10n, and its version comes from master data.
		var version = GameData.masterData.GetAssetBundleVersion(bundleName);
		Util.AssetBundleLoadAsync(version, OnSucceed, OnFailed);
	}

	private void OnSucceed(AssetBundle bundle, bool fromCache)
	{
		// Sprites are looked up by the same names as in the fallback; any missing name leaves
		// null.
		Sprite[] atlasSprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);

		defaultFrameSprite = Array.Find(atlasSprites, s => s.name.Equals("speed_frame"));
		for (int i = 0; i < rainbowFrameSprites.Length; i++) {
			string targetName = string.Format("speed_frame_ra{0}", i + 1);
			rainbowFrameSprites[i] = Array.Find(atlasSprites, s => s.name.Equals(targetName));
		}
	}

	private void OnFailed(string errorMessage)
	{
		// The error message is ignored, and the local atlas is used instead.
		SetFrameSpriteJA();
	}
}
