/*
 * Drives a player's fire gauge and a pulsing sprite that is shown while the scene is in unrival
 * mode. Awake starts an asset-bundle load that replaces that sprite with the bundle sprite of the
 * same name. Update waits until the asset loader is idle and PlayersManager has a scene. After
 * that, each frame it switches between the gauge's percent display and the pulsing sprite
 * according to scene.isUnrivalMode. The public PointReset and DecreaseGaugeAnimation move the
 * gauge percent from 100 toward 0 over the slot's unrivalDuration.
 */
using UnityEngine;

public class BattleFireGaugeController : MonoBehaviour {
	public int playerSlot = 1;
	private BattleSceneController scene;
	public SpriteRenderer unrivalModeSprite;
	public float minScale = 0.6f;
	public float maxScale = 1.25f;
	private float scaleVal = 1.0f;
	public float scaleAnimSpeed = 0.03f;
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

	bool initialized = false;
	void Update () {
		if(!initialized) {
            if (AssetLoader.isRunning)
            {
                return;
            }
		
			// While waiting for the scene, every frame resets the sprite to unit scale, hides it
			// and calls PointReset, so running begins from a known state.
			unrivalModeSprite.gameObject.transform.localScale = new Vector3(1,1,1);
			unrivalModeSprite.gameObject.SetActive(false);

			var players = PlayersManager.instance;
			scene = players.scene;

			PointReset();

			if(!scene) {
				return;
			}
			initialized = true;
			return;
		}

		if(scene.isUnrivalMode) {
			gameObject.GetComponent<GaugeController>().SetAccivePercentRenderer(false);
			if(!unrivalModeSprite.gameObject.activeSelf){
				unrivalModeSprite.gameObject.SetActive(true);
			}
			UnrivalModeSpriteAnimation();
		}else{
			if(unrivalModeSprite.gameObject.activeSelf) {
				unrivalModeSprite.gameObject.transform.localScale = new Vector3(1,1,1);
				unrivalModeSprite.gameObject.SetActive(false);
			}
			gameObject.GetComponent<GaugeController>().SetAccivePercentRenderer(true);
		}
	}

	//ゲージの減少を取得
	private float decFirePoint = 100.0f;
	private float decPoint = 0.0f;
	private float unrivalDuration = 0.0f;
    /// <summary>
    /// Refills the gauge value to 100. When battleStatus has entries, it also reads unrivalDuration
    /// for playerSlot and restarts elapsed time. If the dictionary is empty, the previous decPoint
    /// and duration are kept.
    /// </summary>
    public void PointReset() {
		decFirePoint = 100.0f;
        
		var session = PlayersManager.instance;
		if(session == null || session.battleStatus.Count == 0) {
			return;
		}
		var status = session.battleStatus[playerSlot];
        unrivalDuration = status.unrivalDuration;
		decPoint = 0;
    }

	public void DecreaseGaugeAnimation () {
		decPoint += Time.deltaTime;
		// Linear countdown: with unrivalDuration 5 and 2.5 seconds elapsed, 100 - 2.5/5*100 = 50.
		// The value is clamped at 0 and floored before it reaches the gauge.
		decFirePoint =100.0f - decPoint / unrivalDuration * 100.0f;
		if (decFirePoint < 0f) {
			decFirePoint = 0f;
		}
		gameObject.GetComponent<GaugeController>().percent = Mathf.FloorToInt(decFirePoint);
	}

	private bool scaleAnimFlg = false;
	/// <summary>
	/// Ping-pong scale: grows by scaleAnimSpeed each frame up to maxScale, then shrinks to minScale
	/// and turns again. With the defaults, going from 0.6 to 1.25 in steps of 0.03 takes about 22
	/// frames.
	/// </summary>
	private void UnrivalModeSpriteAnimation() {
		if(scaleAnimFlg){
			scaleVal -= scaleAnimSpeed;
		}else{
			scaleVal += scaleAnimSpeed;
		}
		if(scaleVal >= maxScale) {
			scaleVal = maxScale;
			scaleAnimFlg = true;
		}else if(scaleVal <= minScale) {
			scaleVal = minScale;
			scaleAnimFlg = false;
		}

		unrivalModeSprite.gameObject.transform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);
	}

    private void SetSpriteL10N()
    {
        AssetBundleVersion assetInfo = GameData.masterData.GetAssetBundleVersion(bundleName);
        Util.AssetBundleLoadAsync(assetInfo, OnSucceed, OnFailed);
    }

    private void OnSucceed(AssetBundle bundle, bool fromCache)
    {
        Sprite[] sprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);
        // The bundle sprite is matched by the name of the sprite currently assigned, so the sprite
        // set in the inspector decides which asset is picked.
        unrivalModeSprite.sprite = ArrayExtensions.Find(sprites, (s => unrivalModeSprite.sprite.name.Equals(s.name)));
    }

    private void OnFailed(string errorMessage)
    {
    }


}
