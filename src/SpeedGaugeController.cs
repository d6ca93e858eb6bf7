/*
 * Shows the speed gauge sprite matching GroundController.level and plays a voice line when the
 * level changes. Construct starts an asynchronous asset bundle load for the gauge sprites and
 * falls back to a Resources atlas if the load fails. Either path sets isLoadFinish, which lets the
 * machine move on to Initialize. Initialize waits for GroundController in RefCache and then hands
 * over to Run.
 */
using UnityEngine;

/// <summary>
/// スピードゲージ管理コンポーネント
/// </summary>
public class SpeedGaugeController : MonoBehaviour
{

    private enum State
    {
        Construct,
        Initialize,
        Run,
    }

    /// <summary>
    /// Position i fills gaugeSprites[i], so level 0 shows ui_spd_1 and level 5 shows ui_spd_6.
    /// </summary>
    private static string[] gaugeSpriteNames = new string[]
    {
        "ui_spd_1",
        "ui_spd_2",
        "ui_spd_3",
        "ui_spd_4",
        "ui_spd_5",
        "ui_spd_6",
    };

    StateMachine<State> stateMachine;
    Sprite[] gaugeSprites = new Sprite[6];
    SpriteRenderer gaugeRenderer;
    GroundController groundController;
    /// <summary>
    /// Level currently shown, compared each frame against groundController.level.
    /// </summary>
    int displayLv;
    bool isLoadFinish;

    /// <summary>
    /// ベースURL
    /// </summary>
    /// <value>The base URL.</value>
    private string baseURL { get {return Config.Get("Url", "AssetBundle");} }
    /// <summary>
    /// バンドル名
    /// </summary>
    /// <value>The name of the bundle.</value>
    private string bundleName {get{return L10n.Get("GameUIAtlasJP");} }
    

    void Awake()
    {
        stateMachine = new StateMachine<State>();
        stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, null);
        stateMachine.Add(State.Initialize, null, InitializeUpdate, null);
        stateMachine.Add(State.Run, RunEnter, RunUpdate, null);
        stateMachine.SetState(State.Construct);
    }

    void Update()
    {
        stateMachine.Update();
    }


    void ConstructEnter ()
    {
        gaugeRenderer = GetComponent<SpriteRenderer>();
        
        isLoadFinish = false;
        
        SetGaugeSpriteL10N();
    }

    void ConstructUpdate()
    {
        if (!isLoadFinish)
        {
            return;
        }
        
        stateMachine.SetState(State.Initialize);
    }

    void InitializeUpdate()
    {
        groundController = RefCache.Get<GroundController>("GroundController");
        if (!groundController)
        {
            return;
        }
        
        stateMachine.SetState(State.Run);
    }

    void RunEnter()
    {
        displayLv = 0;
        // Run starts at level 0 with no voice; if the ground level is already higher, the first
        // RunUpdate switches the sprite and plays the voice.
        gaugeRenderer.sprite = gaugeSprites[displayLv];
    }

    void RunUpdate()
    {
        // level indexes the six-entry array, so it must stay within 0..5; any change, up or down,
        // plays the speed-up voice.
        if (displayLv != groundController.level)
        {
            displayLv = groundController.level;
            gaugeRenderer.sprite = gaugeSprites[displayLv];
            AudioUtil.PlaySingleVoice("say_speed_up");
        }
    }

    void SetGaugeSpriteJA()
    {
        // Fallback atlas, used only from OnFailed.
        Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/Game/JP/GameUIAtlasJP");
        for (int i = 0; i < gaugeSpriteNames.Length; i++)
        {
            var spriteName = gaugeSpriteNames[i];
            gaugeSprites[i] = ArrayExtensions.Find(sprites, s => s.name.Equals(spriteName));
        }
        
        isLoadFinish = true;
    }

    void SetGaugeSpriteL10N()
    {
        AssetBundleVersion version = GameData.masterData.GetAssetBundleVersion(bundleName);
        // OnSucceed, or OnFailed through SetGaugeSpriteJA, sets isLoadFinish and releases
        // ConstructUpdate.
        Util.AssetBundleLoadAsync(version, OnSucceed, OnFailed);
    }

    void OnSucceed(AssetBundle bundle, bool fromCache) {
        // Sub-assets of the named asset are searched by name for each gauge sprite.
        Sprite[] sprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);
        for (int i = 0; i < gaugeSpriteNames.Length; i++)
        {
            var spriteName = gaugeSpriteNames[i];
            gaugeSprites[i] = ArrayExtensions.Find(sprites, s => spriteName.Equals(s.name));
        }

        isLoadFinish = true;
    }

    void OnFailed(string errorMessage) {
        SetGaugeSpriteJA();
    }

}
