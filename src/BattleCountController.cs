/*
 * Shows a count sprite with three frames that follows the battle mission's current count. A state
 * machine enters Construct and starts loading the count sprites from an asset bundle without
 * waiting. It stays in Construct until the asset loader is idle and the battle scene reports
 * initialized. In Run it swaps the SpriteRenderer's sprite whenever the shared mission count
 * changes. If the bundle load fails, the sprites are taken from Resources instead.
 */
using UnityEngine;

public class BattleCountController : MonoBehaviour {

	enum State {
		Construct,
		Run,
	}
	private string baseURL {
		get {
			return Config.Get("Url", "AssetBundle");
		}
	}
	
	private string bundleName {
		get {
			return L10n.Get("BattleUI_jp");
		}
	}

	// Use this for initialization
	private StateMachine<State> stateMachine;
	void Awake () {
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, null);
		stateMachine.Add(State.Run, null, RunUpdate, null);
		stateMachine.SetState(State.Construct);
	}
	
	// Update is called once per frame
	void Update () {
		stateMachine.Update();
	}

	/// <summary>
	/// Indexed by mission count and filled by OnSucceed or by the SetCountSpriteJA fallback, so
	/// entries stay null until one of those callbacks has run.
	/// </summary>
	private Sprite[] countSprites = new Sprite[3];
	void ConstructEnter()
	{
		SetCountSpriteL10N();
	}

	private BattleSceneController scene;
	void ConstructUpdate()
	{
        if (AssetLoader.isRunning)
        {
            return;
        }
		scene = RefCache.Get<BattleSceneController>("BattleSceneController");
		if(!scene || !scene.initialized) {
			return;
		}
		stateMachine.SetState(State.Run);
	}

	private int displayCount = 0;
	void RunUpdate()
	{
		PlayersManager players = PlayersManager.instance;
		if(players.btlMissionData == null) {
			return;
		}
		// displayCount starts at 0, so a count of 0 does not cause a swap here; a count of 5 is
		// clamped to index 2, the last sprite.
		if(displayCount != players.btlMissionData.missionNowCount) {
			displayCount = players.btlMissionData.missionNowCount;
			if(displayCount >= countSprites.Length) {
				displayCount = countSprites.Length-1;
			}

			GetComponent<SpriteRenderer>().sprite = countSprites[displayCount];
		}
	}

	private void SetCountSpriteJA()
	{
		Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/Session/JP/BattleUI_jp");
		countSprites[0] = ArrayExtensions.Find(sprites, s => s.name.Equals("btlttl_1"));
		countSprites[1] = ArrayExtensions.Find(sprites, s => s.name.Equals("btlttl_2"));
		countSprites[2] = ArrayExtensions.Find(sprites, s => s.name.Equals("btlttl_3"));
	}

    private void SetCountSpriteL10N()
    {
        AssetBundleVersion assetInfo = GameData.masterData.GetAssetBundleVersion(bundleName);
        Util.AssetBundleLoadAsync(assetInfo, OnSucceed, OnFailed);
    }

    private void OnSucceed(AssetBundle bundle, bool fromCache)
    {
        Sprite[] sprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);
        for (int i = 0; i < 3; i++)
        {
            // Builds the names battle_1 to battle_3 for slots 0 to 2.
            string targetName = string.Format("battle_{0}", i + 1);
            countSprites[i] = ArrayExtensions.Find(sprites, s => targetName.Equals(s.name));
        }
    }

    private void OnFailed(string errorMessage)
    {
        SetCountSpriteJA();
    }
}
