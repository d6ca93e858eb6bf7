/*
 * Displays the active battle mission: its type icon, its unit sprites and how many more are still
 * needed. Whenever that number changes, the gauge pops larger and shrinks back. Awake starts an
 * asset-bundle load that swaps each sprite set in the inspector for the bundle sprite of the same
 * name. Update retries Initialize until the loader is idle, the scene is initialized and the child
 * objects are found. From then on it reads nowBtlMissionSetting from PlayersManager and
 * scene.currentMissionCount every frame.
 */
using UnityEngine;

public class BattleMissionController : MonoBehaviour {
	public Vector3 magnification = new Vector3(1.3f, 1.3f, 0);
	public float speed = 0.03f;
	public Sprite[] missionSprites;
	public Sprite[] missionUnits;
	public Sprite[] gaugeUnits;
	private BattleSceneController scene;
	private SpriteText threshold;
	private SpriteText gaugeThreshold;
	private SpriteRenderer unit;
	private SpriteRenderer gaugeUnit;
	private GameObject gaugeMission;
	private int displayMissionTypeId;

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
    void Awake()
    {
        SetSpriteL10N();
    }
	//Initializeが終了したか
	private bool initialized = false;
	private bool setGauge = false;
	//前フレームの残り数を保持しておくための変数
	private long beforeMissionCount = 0;
	private bool animFlg = false;

	// Update is called once per frame
	void Update () {
		if(!initialized) {
			Initialize();
			return;
		}

		var players = PlayersManager.instance;
		if(players.nowBtlMissionSetting == null) {
			return ;
		}

		//ミッション切り替え時に設定するもの
		if(!setGauge){
			// Mission type ids are divided by ten, so ids 10 to 19 map to index 0 and 20 to 29 to
			// index 1. Results past the end of missionSprites are clamped to its last entry.
			displayMissionTypeId = (players.nowBtlMissionSetting.mission_type_id / 10) -1;
			if(displayMissionTypeId >= missionSprites.Length) {
				displayMissionTypeId = missionSprites.Length-1;
			}

			gaugeMission.GetComponent<SpriteRenderer>().sprite = missionSprites[displayMissionTypeId];
			unit.sprite = missionUnits[displayMissionTypeId];
			gaugeUnit.sprite = gaugeUnits[displayMissionTypeId];
		}
		//残りミッション数を表示
		long count = players.nowBtlMissionSetting.threshold - scene.currentMissionCount;
		if (count < 0) {
			count = 0;
		}
		gaugeThreshold.text = count.ToString();

		//ミッションの達成数が更新されたらミッションゲージを拡大する
		if (!animFlg && beforeMissionCount != count) {
			gaugeMission.transform.localScale = magnification;
			animFlg = true;
		}

		Vector3 tScale = gaugeMission.transform.localScale;
		// Each frame x and then y shrink by speed toward 1, snapping to 1 when a step would go
		// below it. With magnification 1.3 and speed 0.03 this takes 10 frames, after which
		// animFlg clears.
		if (tScale.x > 1f || tScale.y > 1f){
			if(tScale.x-speed >= 1f){
				gaugeMission.transform.localScale = new Vector3(tScale.x-speed, tScale.y, tScale.x);
			}else{
				gaugeMission.transform.localScale = new Vector3(1f, tScale.y, tScale.x);
			}
			tScale = gaugeMission.transform.localScale;
			if(tScale.y-speed >= 1f){
				gaugeMission.transform.localScale = new Vector3(tScale.x, tScale.y-speed, tScale.x);
			}else{
				gaugeMission.transform.localScale = new Vector3(tScale.x, 1f, tScale.x);
			}
		}else{
			animFlg = false;
		}

		//前フレームの値を保存
		beforeMissionCount = count;
	}

	private void Initialize() {
        if (AssetLoader.isRunning)
        {
            return;
        }

		scene = RefCache.Get<BattleSceneController>("BattleSceneController");
		if(!scene || !scene.initialized) {
			return;
		}
		gaugeMission = this.gameObject.transform.FindChild("GaugeMission").gameObject;
		threshold = this.transform.Find("Threshold").GetComponent<SpriteText>();
		unit = this.transform.Find("Unit").GetComponent<SpriteRenderer>();
		gaugeUnit = this.transform.Find("GaugeUnit").GetComponent<SpriteRenderer>();
		gaugeThreshold = this.transform.Find("GaugeThreshold").GetComponent<SpriteText>();
		if(!threshold || !unit || !gaugeUnit || !gaugeThreshold) {
			return;
		}

		var players = PlayersManager.instance;
		// Seeds the previous count from the current state, so the first running frame does not
		// cause a pop.
		beforeMissionCount = players.nowBtlMissionSetting.threshold - scene.currentMissionCount;
		initialized = true;
	}

    private void SetSpriteL10N()
    {
        AssetBundleVersion assetInfo = GameData.masterData.GetAssetBundleVersion(bundleName);
        Util.AssetBundleLoadAsync(assetInfo, OnSucceed, OnFailed);
    }

    private void OnSucceed(AssetBundle bundle, bool fromCache)
    {
        Sprite[] sprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);
        SetSprites(sprites, missionSprites);
        SetSprites(sprites, missionUnits);
        SetSprites(sprites, gaugeUnits);
    }

    private void OnFailed(string errorMessage)
    {
		
    }

    /// <summary>
    /// Replaces each non-null entry of output in place with the sprite in input that has the same
    /// name; null entries are skipped and stay null.
    /// </summary>
    private void SetSprites(Sprite[] input, Sprite[] output)
    {
        for (int i = 0; i < output.Length; i++)
        {
            if(output[i] == null)
            {
                continue;
            }
            string targetName = output[i].name;
            output[i] = ArrayExtensions.Find(input, s => targetName.Equals(s.name));
        }
    }
}
