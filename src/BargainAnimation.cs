/*
 * Plays the bargain reveal animation that comes before a gacha result, then opens the result
 * dialog and frees the atlas textures it loaded. SetGachaResult starts a coroutine that loads
 * localized asset bundles and Resources textures, works out whether any result is above R rarity,
 * and then sets setGachaResult so Update may act. If either bundle fails, SetGachaResultJA loads
 * everything from Resources instead. The public stage methods use bargainObj, which only the
 * loading paths assign, so loading must run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BargainAnimation : DialogBase
{
    /// <summary>
    /// Filled in by whoever opens this dialog and passed on unchanged to GachaResult in
    /// BargainAniEnd.
    /// </summary>
    public List<Dictionary<string, object>> gachaResult;
    public GameObject parentObject;
    public GachaMaster gachaMaster;
    public int gachaNum;
    public ClickCloseGachaResult clickCloseGachaResult;
    public ViewGachaRetry viewGachaRetry;
    public bool isPremium;

    private GameObject bargainObj;
    private GameObject bgObj;
    /// <summary>
    /// Seconds since the rare timer was armed; grows only while grade_start_timer is true.
    /// </summary>
    private float timer;
    private bool grade_start_timer = false;
    /// <summary>
    /// Set once any result is above R rarity; it picks the white overlay and arms the rare timer.
    /// </summary>
    private bool grade_rare = false;
    /// <summary>
    /// Gates Update until loading has finished or the fallback has run.
    /// </summary>
    private bool setGachaResult = false;
    private MenuSceneQuit menuQuit;
    private Texture2D bargainTexture;
    private Texture2D bargainDoorTexture;
    private Texture2D bargainPartsTexture;
    private Texture2D gachaUtilTexture;
    private Texture2D gachaLanguageTexture;

    protected override void Start()
    {
        var root = GameObject.Find("UI Root");
        menuQuit = root.GetComponent<MenuSceneQuit>();
        // Holds back menu quitting during the animation; it is released only on the single-result
        // path in BargainAniEnd.
        menuQuit.quitStop = true;

        var obj = this.gameObject.transform.parent.gameObject;
        int rareBargainPanelDepth = obj.GetComponent<UIPanel>().depth;

        bgObj = transform.FindChild ("BG").gameObject;
        // Puts the background three panel depths above the parent panel, so it draws in front of
        // it.
        bgObj.GetComponent<UIPanel>().depth = rareBargainPanelDepth + 3;
    }

    protected override void Update()
    {
        if (gachaResult == null) {
            return;
        }
        if (!setGachaResult)
        {
            return;
        }
        // The rare cue fires once, more than one second after zoom-up; clearing the flag stops it
        // from repeating.
        if (grade_start_timer) {
            timer += Time.deltaTime;
            if (timer > 1f) {
                bargainObj.transform.FindChild ("Rare_animetion").gameObject.SetActive (true);
                AudioUtil.PlayVoice("misae_makeruka");
                grade_start_timer = false;
            }
        }
    }

    public void BargainAniStart()
    {
        bargainObj.transform.FindChild ("DoorLeft").GetComponent<TweenPosition> ().enabled = true;
        bargainObj.transform.FindChild ("DoorRight").GetComponent<TweenPosition> ().enabled = true;
        bargainObj.transform.FindChild ("Cosplay").gameObject.SetActive(true);

        // GameObject.Find returns only an active object, so the touch button must still be active
        // at this point.
        GameObject.Find ("TouchButton").gameObject.SetActive (false);

        if (isPremium) {
            bgObj.transform.FindChild ("Balloons").gameObject.SetActive (true);
        }
    }

    public void ZoomUpDepatoObject()
    {
        bargainObj.GetComponent<TweenScale> ().enabled = true;
        bgObj.transform.FindChild ("Star").gameObject.SetActive (true);
        // Only rare results arm the Update timer that shows Rare_animetion and plays its voice.
        if(grade_rare) {
            grade_start_timer = true;
        }
    }

    /// <summary>
    /// The overlay is chosen by grade_rare, which loading must already have computed.
    /// </summary>
    public void WhiteOut(){
        if (!grade_rare) {
            bgObj.transform.FindChild ("Whith_normal").gameObject.SetActive (true);
        }else{
            bgObj.transform.FindChild ("Whith_rare").gameObject.SetActive (true);
        }
    }

    public void BargainAniEnd()
    {
        // The result dialog opens only for exactly one result; for any other count this dialog
        // just frees its textures and closes, and quitStop stays true.
        if (gachaResult.Count == 1) {
            GameObject obj = DialogController.Open(parentObject, "Gacha/GachaResult", false);
            GameObject resultObj = obj.transform.FindChild(childName).gameObject;
            GachaResult script = resultObj.GetComponent<GachaResult>();
            script.gachaResult = gachaResult;
            script.parentObject = parentObject;
            script.gachaMaster = gachaMaster;
            script.gachaNum = gachaNum;
            script.clickCloseGachaResult = clickCloseGachaResult;
            script.viewGachaRetry = viewGachaRetry;
            obj.SetActive(true);
            menuQuit.quitStop = false;
        }
        // Frees the textures recorded by the loaders; a texture field a loader left unset is
        // passed as null.
        Resources.UnloadAsset (bargainTexture);
        Resources.UnloadAsset (bargainDoorTexture);
        Resources.UnloadAsset (bargainPartsTexture);
        Resources.UnloadAsset (gachaUtilTexture);
        Resources.UnloadAsset (gachaLanguageTexture);
        // GC.Collect runs only when Util.TrueOrFalse(0.5f) returns true.
        if(Util.TrueOrFalse(0.5f)){
            GC.Collect();
        }
        Close (gameObject);
    }

    public void SetGachaResult(){
        SetGachaResultL10N ();
    }

    /// <summary>
    /// Fallback that loads every texture from Resources, including the Japanese language atlas and
    /// the premium or normal door, and then marks loading as done at once.
    /// </summary>
    private void SetGachaResultJA ()
    {
        bgObj = transform.FindChild ("BG").gameObject;
        bargainObj = bgObj.transform.FindChild ("BargainObject").gameObject;

        // ガチャ煽り画像セット
        GameObject bargainPrefab = Resources.Load<GameObject> ("Atlas/Bargain/BargainAnimation");
        GameObject bargainDoorPrefab = Resources.Load<GameObject>("Atlas/L10n/Bargain/BargainDoor");
        UIAtlas bargainAtlas = bargainPrefab.GetComponent<UIAtlas>();
        UIAtlas bargainDoorAtlas = bargainDoorPrefab.GetComponent<UIAtlas>();
        if (isPremium) {
            bargainTexture = Resources.Load<Texture2D> ("Atlas/Bargain/BargainPremium");
            bargainDoorTexture = Resources.Load<Texture2D> ("Atlas/L10n/Bargain/BargainPremiumDoor");
        } else {
            bargainTexture = Resources.Load<Texture2D> ("Atlas/Bargain/BargainNormal");
            bargainDoorTexture = Resources.Load<Texture2D> ("Atlas/L10n/Bargain/BargainNormalDoor");
        }
        bargainAtlas.spriteMaterial.SetTexture("_MainTex", bargainTexture);
        bargainDoorAtlas.spriteMaterial.SetTexture("_MainTex", bargainDoorTexture);

        GameObject bargainPartsAtlasObj = Resources.Load<GameObject> ("Atlas/Bargain/BargainParts");
        bargainPartsTexture = Resources.Load<Texture2D> ("Atlas/Bargain/BargainParts");
        UIAtlas bargainPartsAtlas = bargainPartsAtlasObj.GetComponent<UIAtlas>();
        bargainPartsAtlas.spriteMaterial.SetTexture("_MainTex", bargainPartsTexture);

        GameObject gachaUtilAtlasObj = Resources.Load<GameObject> ("Atlas/Gacha/GachaAnimationUtil");
        gachaUtilTexture = Resources.Load<Texture2D> ("Atlas/Gacha/GachaAnimationUtil");
        UIAtlas gachaUtilAtlas = gachaUtilAtlasObj.GetComponent<UIAtlas>();
        gachaUtilAtlas.spriteMaterial.SetTexture("_MainTex", gachaUtilTexture);

        GameObject gachaLanguageAtlasObj = Resources.Load<GameObject> ("Atlas/L10n/Gacha/GachaAnimation_jp");
        gachaLanguageTexture = Resources.Load<Texture2D> ("Atlas/L10n/Gacha/GachaAnimation_jp");
        UIAtlas gachaLanguageAtlas = gachaLanguageAtlasObj.GetComponent<UIAtlas>();
        gachaLanguageAtlas.spriteMaterial.SetTexture("_MainTex", gachaLanguageTexture);

        // grade_rare is only ever set true, so running this loop again, as happens when both
        // bundles fail, changes nothing. A missing or non-integer rare value throws.
        foreach (System.Collections.Generic.Dictionary<string,object> tmp in gachaResult) {
            int rare = Int32.Parse (tmp ["rare"].ToString ());
            if (rare > (int)GachaResultRare.R && !grade_rare) {
                grade_rare = true;
            }
        }
        setGachaResult = true;
    }

    private void SetGachaResultL10N ()
    {
        // The stop by string name ends an earlier run that was started by name, so repeated calls
        // leave one loader running.
        StopCoroutine("SetGachaResultL10NImpl");
        StartCoroutine("SetGachaResultL10NImpl");
    }

    /// <summary>
    /// Both bundle loads start first, and each yield spreads the atlas setup over later frames.
    /// Texture swaps go onto the shared atlas materials.
    /// </summary>
    private IEnumerator SetGachaResultL10NImpl()
    {
        // Gachaアセットバンドルの読み込み
        AssetBundleVersion gachaAbv = GameData.masterData.GetAssetBundleVersion (L10n.Get ("UIAtlasGacha"));
        Util.AssetBundleLoadAsync (gachaAbv, OnSucceedGacha, OnFailedGacha);

        // Asset bundle callbacks may arrive during any of these yields and write the language and
        // door textures.
        yield return null;

        // Bargainアセットバンドルの読み込み
        AssetBundleVersion bargainAbv = GameData.masterData.GetAssetBundleVersion (L10n.Get ("UIAtlasBargain"));
        Util.AssetBundleLoadAsync (bargainAbv, OnSucceedBargain, OnFailedBargain);

        yield return null;

        bgObj = transform.FindChild ("BG").gameObject;
        bargainObj = bgObj.transform.FindChild ("BargainObject").gameObject;

        yield return null;

        // UIAtlas差し替え
        // bargainAtlas(BargainAnimation)
        GameObject bargainPrefab = Resources.Load<GameObject> ("Atlas/Bargain/BargainAnimation");
        UIAtlas bargainAtlas = bargainPrefab.GetComponent<UIAtlas>();
        // Premium and normal results use different Resources textures on the same BargainAnimation
        // atlas.
        string bargainTexturePath = isPremium ? "Atlas/Bargain/BargainPremium" : "Atlas/Bargain/BargainNormal";
        bargainTexture = Resources.Load<Texture2D>(bargainTexturePath);
        bargainAtlas.spriteMaterial.SetTexture("_MainTex", bargainTexture);

        yield return null;

        // bargainPartsAtlas(BargainParts)
        GameObject bargainPartsAtlasObj = Resources.Load<GameObject> ("Atlas/Bargain/BargainParts");
        bargainPartsTexture = Resources.Load<Texture2D> ("Atlas/Bargain/BargainParts");
        UIAtlas bargainPartsAtlas = bargainPartsAtlasObj.GetComponent<UIAtlas>();
        bargainPartsAtlas.spriteMaterial.SetTexture("_MainTex", bargainPartsTexture);

        yield return null;

        // gachaUtilAtlas(GachaAnimationUtil)
        GameObject gachaUtilAtlasObj = Resources.Load<GameObject> ("Atlas/Gacha/GachaAnimationUtil");
        gachaUtilTexture = Resources.Load<Texture2D> ("Atlas/Gacha/GachaAnimationUtil");
        UIAtlas gachaUtilAtlas = gachaUtilAtlasObj.GetComponent<UIAtlas>();
        gachaUtilAtlas.spriteMaterial.SetTexture("_MainTex", gachaUtilTexture);

        yield return null;

        foreach (System.Collections.Generic.Dictionary<string,object> tmp in gachaResult) {
            int rare = Int32.Parse (tmp ["rare"].ToString ());
            if (rare > (int)GachaResultRare.R && !grade_rare)
            {
                grade_rare = true;
            }
        }

        // Readiness waits until AssetLoader reports no load running, so the bundle textures are in
        // place before Update acts.
        while (AssetLoader.isRunning)
        {
            yield return null;
        }

        // 表示準備
        setGachaResult = true;
    }

    private void OnSucceedGacha(AssetBundle bundle, bool fromCache)
    {
        // The asset name comes from L10n, so each locale can supply its own texture from the
        // bundle.
        gachaLanguageTexture = bundle.LoadAsset<Texture2D> (L10n.Get ("GachaAnimation_jp"));
        // gachaLanguageAtlas(GachaAnimation_jp)Atlas
        GameObject atlasObject = Resources.Load <GameObject>("Atlas/L10n/Gacha/GachaAnimation_jp");
        UIAtlas atlas = atlasObject.GetComponent<UIAtlas>();
        atlas.spriteMaterial.mainTexture = gachaLanguageTexture;
        // Tells the atlas its material has changed, so widgets using it redraw with the new
        // texture.
        atlas.MarkAsChanged();
    }

    private void OnFailedGacha(string errorMessage)
    {
        // A failed gacha bundle switches to the full Resources path, which also sets
        // setGachaResult at once.
        SetGachaResultJA();
    }

    private void OnSucceedBargain(AssetBundle bundle, bool fromCache)
    {
        if (isPremium) {
            // Only the door texture comes from the bargain bundle; the body texture is set from
            // Resources in the coroutine.
            bargainDoorTexture = bundle.LoadAsset<Texture2D> (L10n.Get ("BargainPremiumDoor"));
        } else {
            bargainDoorTexture = bundle.LoadAsset<Texture2D> (L10n.Get ("BargainNormalDoor"));
        }

        // bargainAtlas(BargainAnimation)
        GameObject atlasObject = Resources.Load <GameObject>("Atlas/L10n/Bargain/BargainDoor");
        UIAtlas atlas = atlasObject.GetComponent<UIAtlas>();
        atlas.spriteMaterial.mainTexture = bargainDoorTexture;
        atlas.MarkAsChanged();
    }

    private void OnFailedBargain(string errorMessage)
    {
        // Same fallback as a gacha bundle failure; if both bundles fail, the Resources load runs
        // twice.
        SetGachaResultJA();
    }
}
