/*
 * Picks a main-stage area number and a fire-stage area number, loads the sprites for each, and
 * hands them to BackgroundSpriteController. Each SetAreaNo or SetFireAreaNo call clears its own
 * completion flag, stores the number and starts loading. Area 1 uses sprites from Resources; any
 * other main number goes through an asynchronous asset bundle load that falls back to the
 * Resources set if the load fails. The coroutines that follow spread their work over frames, push
 * the sprites, unload the bundle and only then set the flags that ChangeBG reports.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
public class AreaSettings : MonoBehaviour
{
    [Serializable]
    public class AreaSprites
    {
        public Sprite baseBG = null; // !< 背景1枚目
        public Sprite frontBG = null; // !< 背景2枚目
        public Sprite[] groundSprite = null; // !< 地面
        public Sprite frontBG_mask = null;      // !< 背景2枚目用マスク
    }

    AreaSprites area = new AreaSprites(); // !< メインステージ
    AreaSprites fireArea = new AreaSprites(); // !< 炎エリア

    private bool mainSpritesCompleted;
    private bool fireSpritesCompleted;
    /// <summary>
    /// Records which atlas the ground sprites came from, so the names built in
    /// MainStageSpriteCoroutine still match when a failed bundle load fell back to atlas 1 while
    /// areaNo stays at another number.
    /// </summary>
    private int groundAreaNo = 1;

    public int areaNo { get; private set; }
    public int fireAreaNo { get; private set; }

    /**
        <summary>背景に使うエリア番号を設定する</summary>
    */
    public void SetAreaNo()
    {
        var set = RunParameter.instance.areaList;
        var n = set.Count;
        // An empty list falls back to area 1, the built-in Resources set. Random.Range with int
        // arguments excludes the upper bound, so the index runs from 0 to n-1.
        SetAreaNo(n == 0 ? 1 : set.ElementAt(UnityEngine.Random.Range(0, n)));
    }

    public void SetAreaNo(int index)
    {
        // Cleared before loading starts, so ChangeBG returns false until the new main coroutine
        // has finished.
        mainSpritesCompleted = false;
        areaNo = index;
        StartLoadStageSprite();
    }

    /**
        <summary>炎エリアの番号を設定する</summary>
    */
    public void SetFireAreaNo()
    {
        var set = RunParameter.instance.fireAreaList;
        var n = set.Count;
        // An empty list gives 0, which StartLoadFireStageSprite treats as no fire area and marks
        // done at once.
        SetFireAreaNo(n == 0 ? 0 : set.ElementAt(UnityEngine.Random.Range(0, n)));
    }

    public void SetFireAreaNo(int index)
    {
        fireSpritesCompleted = false;
        fireAreaNo = index;
        StartLoadFireStageSprite();
    }

    string baseURL { get { return Config.Get("Url", "AssetBundle"); } }

    public bool ChangeBG()
    {

        // Only reports whether both sprite sets have finished loading; it changes nothing itself.
        return mainSpritesCompleted && fireSpritesCompleted;
    }

    void LoadDefaultStageSprites()
    {
        area.baseBG = Resources.Load<Sprite>("Sprites/Stage/l_stg01_01");
        area.frontBG = Resources.Load<Sprite>("Sprites/Stage/l_stg01_02");
        area.frontBG_mask = Resources.Load<Sprite>("Sprites/Stage/l_stg01_02_mask");
        groundAreaNo = 1;

        area.groundSprite = Resources.LoadAll<Sprite>("Sprites/Stage/Ground1Atlas");
        area.groundSprite.Sort((Sprite lhs, Sprite rhs) => lhs.name.CompareTo(rhs.name));
    }

    void LoadAssetBundleStageSprites(AssetBundle bundle)
    {
        // The area number is zero-padded to two digits, so area 3 gives "l_stg03_01", while the
        // atlas name below is not padded and gives "Ground3Atlas".
        area.baseBG = bundle.LoadAsset<Sprite>(string.Format("l_stg{0:D2}_01", areaNo));
        area.frontBG = bundle.LoadAsset<Sprite>(string.Format("l_stg{0:D2}_02", areaNo));
        area.frontBG_mask = bundle.LoadAsset<Sprite>(string.Format("l_stg{0:D2}_02_mask", areaNo));
        groundAreaNo = areaNo;
        area.groundSprite = bundle.LoadAssetWithSubAssets<Sprite>(string.Format("Ground{0}Atlas", areaNo));
        area.groundSprite.Sort((Sprite lhs, Sprite rhs) => lhs.name.CompareTo(rhs.name));
    }

    void LoadAssetBundleFireStageSprite(AssetBundle bundle)
    {
        fireArea.baseBG = bundle.LoadAsset<Sprite>(string.Format("l_f_stg{0:D2}_01", fireAreaNo));
        fireArea.frontBG = bundle.LoadAsset<Sprite>(string.Format("l_f_stg{0:D2}_02", fireAreaNo));
        fireArea.frontBG_mask = bundle.LoadAsset<Sprite>(string.Format("l_f_stg{0:D2}_02_mask", fireAreaNo));
        // Fire areas carry no ground sprites, so MainStageSpriteCoroutine keeps using the main
        // area's ground.
        fireArea.groundSprite = null;
    }

    void StartLoadStageSprite()
    {
        // Area 1 is loaded synchronously from Resources, so its coroutine starts at once without a
        // bundle request.
        if (areaNo == 1)
        {
            LoadDefaultStageSprites();
            CoroutineProxy.ExecutionBeyondScene(MainStageSpriteCoroutine());
        }
        else
        {
            AssetLoader.Succeed success = (bundle, cache) =>
            {
                LoadAssetBundleStageSprites(bundle);
                CoroutineProxy.ExecutionBeyondScene(MainStageSpriteCoroutine());
            };
            AssetLoader.Failed failed = (error) =>
            {
                // On failure the default sprites are used, but areaNo keeps the requested number,
                // so the coroutine still calls Unload with that number's bundle name.
                LoadDefaultStageSprites();
                CoroutineProxy.ExecutionBeyondScene(MainStageSpriteCoroutine());
            };
            var versionInfo = GameData.masterData.GetAssetBundleVersion(string.Format("stg{0:D2}", areaNo));
            Util.AssetBundleLoadAsync(versionInfo, success, failed);
        }
    }

    void StartLoadFireStageSprite()
    {
        if (fireAreaNo == 0)
        {
            fireSpritesCompleted = true;
            return;
        }

        AssetLoader.Succeed success = (bundle, cache) =>
        {
            LoadAssetBundleFireStageSprite(bundle);
            CoroutineProxy.ExecutionBeyondScene(FireStageSpriteCoroutine());
        };
        // A failed fire load still sets the flag, so ChangeBG does not wait forever. The fire
        // sprites held by BackgroundSpriteController stay as they were.
        AssetLoader.Failed failed = (error) => { fireSpritesCompleted = true; };

        var versionInfo = GameData.masterData.GetAssetBundleVersion(string.Format("f_stg{0:D2}", fireAreaNo));
        Util.AssetBundleLoadAsync(versionInfo, success, failed);
    }

    IEnumerator MainStageSpriteCoroutine()
    {
        var settings = RunParameter.instance;

        for (int i = 0; i < 5; i++)
        {
            // For example, groundAreaNo 2 with i = 0 gives "f_stg02_01". If no sprite has that
            // name, Array.Find leaves null in that slot.
            var groundName = string.Format("f_stg{0:D2}_{1:D2}", groundAreaNo, i + 1);

            settings.groundSprites[i] = System.Array.Find(area.groundSprite, (Sprite s) => s.name.Equals(groundName));
            yield return null;
        }

        BackgroundSpriteController.SetMainSprites(area.baseBG, area.frontBG, area.frontBG_mask);
        BackgroundSpriteController.ChangeToMain();
        yield return null;

        // Runs only after the sprites have been handed to BackgroundSpriteController, and it runs
        // for the default case too.
        AssetLoader.Unload(string.Format("stg{0:D2}", areaNo));
        yield return null;

        // Set last, so ChangeBG turns true only after the sprites are applied and the bundle is
        // unloaded.
        mainSpritesCompleted = true;
        yield return null;
    }

    IEnumerator FireStageSpriteCoroutine()
    {
        BackgroundSpriteController.SetFireSprites(fireArea.baseBG, fireArea.frontBG, fireArea.frontBG_mask);
        yield return null;

        AssetLoader.Unload(string.Format("f_stg{0:D2}", fireAreaNo));
        yield return null;

        fireSpritesCompleted = true;
        yield return null;
    }
}
