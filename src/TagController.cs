/*
 * Places a player's tag sprite, either above the player or, in the left or right camera mode, as
 * an edge marker. The marker shows when that player is far off that side of the camera. ChangeTag
 * must set a nonzero slot before the state machine leaves Construct. The machine then finds the
 * camera, the scene and the matching player controller. Next it starts a bundle load for the local
 * player's tag sprite and waits for the asset loader to go idle. In Run it updates visibility and
 * height every frame. A successful load calls ChangeTag again with the stored slot.
 */
using UnityEngine;
using UniLinq;

public class TagController : MonoBehaviour {

	enum State {
		Construct,
		Initialize,
		Run,
	}
	private string baseURL {
		get {
			return Config.Get("Url", "AssetBundle");
		}
	}
	public bool cameraLMode;
	public bool cameraRMode;

	private string bundleName {
		get {
			return L10n.Get("BattleTagAtlas");
		}
	}

	// Use this for initialization
	private StateMachine<State> stateMachine;
	void Awake () {
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, null, ConstructUpdate, null);
		stateMachine.Add(State.Initialize, InitializeEnter, InitiazlieUpdate, null);
		stateMachine.Add(State.Run, null, RunUpdate, null);
		stateMachine.SetState(State.Construct);
	}
	
	// Update is called once per frame
	void Update () {
		stateMachine.Update();
	}

	private BattlePlayerController player;
	private BattleCameraController battleCamera;
	private BattleSceneController scene;
	private int slot = 0;
	void ConstructUpdate()
	{
		if(slot == 0) {
			return;
		}

		var session = PlayersManager.instance;
		battleCamera = RefCache.Get<BattleCameraController>("CameraController");
		if(!battleCamera) {
			return;
		}
		scene = RefCache.Get<BattleSceneController>("BattleSceneController");
		if(!scene) {
			return;
		}

		// Picks the first registered controller whose slot equals the one stored by ChangeTag.
		player = session.playerControllers.Values
			.First((BattlePlayerController m) => m.slot == slot);
		if(!player) {
			return;
		}

		// Edge markers start hidden until RunUpdate finds the player beyond the distance
		// threshold.
		if (cameraLMode || cameraRMode) {
			GetComponent<Renderer> ().enabled = false;
		}
		stateMachine.SetState(State.Initialize);
	}

	void InitializeEnter()
	{
		SetTagSpriteL10N();
	}

	void InitiazlieUpdate()
	{
		if(AssetLoader.isRunning) {
			return;
		}
		stateMachine.SetState(State.Run);
	}

	void RunUpdate()
	{
		if (cameraLMode || cameraRMode) {
			// Edge markers are used only while the round is being played.
			if (scene.gameModeType != (int)BattleSceneController.GameModeType.GamePlay) {
				if (GetComponent<Renderer>().enabled){
					GetComponent<Renderer>().enabled = false;
				}
				return;
			}
		}

		if(player == null) {
			gameObject.SetActive(false);
			return;
		}

		// Edge markers keep the x offset set by ChangeTag and follow the player's height, 6 units
		// lower.
		if (cameraLMode || cameraRMode) {
			var vec = transform.position;
			vec.y = player.transform.position.y-6f;
			this.transform.position = vec;
		}

		if (cameraLMode) {
			var P_X = player.transform.position;
			// Shown when the player is more than 20 units left of the camera; a player at x 5 with
			// the camera at 30 gives -25, which enables the marker.
			if (P_X.x - battleCamera.transform.position.x < -20.0f) {
				GetComponent<Renderer> ().enabled = true;
			} else {
				GetComponent<Renderer> ().enabled = false;
			}
		}

		if (cameraRMode) {
			var P_X = player.transform.position;
			if (P_X.x - battleCamera.transform.position.x > 20.0f) {
				GetComponent<Renderer> ().enabled = true;
			} else {
				GetComponent<Renderer> ().enabled = false;
			}
		}
	}

	public Sprite[] tags;
	/// <summary>
	/// slot is stored before the disconnect check, so Construct can still advance for a
	/// disconnected slot. tags[4] is used for the local player, drawn on the Player sorting layer
	/// at order 6. Other players use tags[no-1] at order 4-no, so slot 1 gets order 3 and slot 3
	/// gets order 1.
	/// </summary>
	public void ChangeTag(int no)
	{
		slot = no;

		// ここでは1スタート
		var session = PlayersManager.instance;
		if(session.disConnectedSlot.Contains(no)) {
			return;
		}

		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if(no == session.myStatus.slot) {
			// 自分のとき
			sprite.sprite = tags[4];
            sprite.sortingLayerName = "Player"; // Mask重なり防止
            sprite.sortingOrder = 6;
		} else {
			sprite.sprite                = tags[no-1];
			sprite.sortingOrder = 4-no;
		}

		var local = transform.localPosition;

		if (cameraLMode) {
			local.x = -17.5f;
		} else if (cameraRMode) {
			local.x = +17.5f;
		} else {
			// Integer division gives 0 for slots 1 to 9, so the tag sits at the parent's x.
			local.x = no / 10;
		}
		transform.localPosition = local;
	}

    private void SetTagSpriteL10N()
    {
        AssetBundleVersion assetInfo = GameData.masterData.GetAssetBundleVersion(bundleName);
        Util.AssetBundleLoadAsync(assetInfo, OnSucceed, OnFailed);
    }

    private void OnSucceed(AssetBundle bundle, bool fromCache)
    {
        Sprite[] sprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);
        // The bundle sprite is matched by the current sprite's name, and ChangeTag runs again so a
        // local player's renderer picks up the replaced sprite.
        tags[4] = ArrayExtensions.Find(sprites, (s => tags[4].name.Equals(s.name)));
		ChangeTag(slot);
    }

    private void OnFailed(string errorMessage)
    {
    }

}
