/*
 * Shows a mission icon and its state mark. The constructor fills a table from mission type to icon
 * sprite name. Awake finds the mark renderer, the state renderer and the point text under the
 * parent. SetMissionMark picks the icon and state sprite names, sets which of the state mark and
 * point text are visible, and starts an asynchronous load of the localised sprite bundle. On
 * success both sprites are looked up by name in the bundle; on failure they come from an atlas at
 * a fixed Resources path. SetMissionClear later hides the point text and shows the state mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MissionType = RunSceneController.MissionType;

public class MissionMarkController : MonoBehaviour {
	private SpriteRenderer markRenderer;
	private SpriteRenderer stateRenderer;
	private SpriteText eventPointRenderer;
	private string markSpriteName;
	private string stateSpriteName;
	/// <summary>
	/// GetMarkSpriteName indexes this table directly, so a mission type without an entry throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<MissionType,string> msiconDictionary;

	private string baseURL { get { return Config.Get("Url", "AssetBundle"); } }

	private string dayOffSpriteName { get { return "dayoff"; } }
	private string clearSpriteName { get { return "clear"; } }
	private string eventSpriteName { get { return "eventon"; } }
	private string bundleName { get { return L10n.Get("GameUIAtlasJP"); } }

	public MissionMarkController() {
		markSpriteName = string.Empty;
		stateSpriteName = string.Empty;
		msiconDictionary = new Dictionary<MissionType, string>
		{
			{ MissionType.Score           , "ui_misicon_10_jp"},
			{ MissionType.Distance        , "ui_misicon_20_jp"},
			{ MissionType.SweetsAll       , "ui_misicon_30_jp"},
			{ MissionType.SweetsConfeito  , "ui_misicon_40_jp"},
			{ MissionType.SweetsCandy     , "ui_misicon_50_jp"},
			{ MissionType.SweetsCookie    , "ui_misicon_60_jp"},
			{ MissionType.SweetsDonut     , "ui_misicon_70_jp"},
			{ MissionType.SweetsCake      , "ui_misicon_80_jp"},
			{ MissionType.SweetsChocobi   , "ui_misicon_90_jp"},
			{ MissionType.EnemyAll        , "ui_misicon_100_jp"},
			{ MissionType.EnemyPiment     , "ui_misicon_110_jp"},
			{ MissionType.EnemyCarrot     , "ui_misicon_120_jp"},
			{ MissionType.DoubleJump      , "ui_misicon_130_jp"},
			{ MissionType.Jump            , "ui_misicon_140_jp"},
			{ MissionType.SweetsCottonCandy,"ui_misicon_150_jp"},
			{ MissionType.SweetsMacaron   , "ui_misicon_160_jp"},
			{ MissionType.Curry           , "ui_misicon_170_jp"},
			{ MissionType.RedPiment       , "ui_misicon_180_jp"},
			{ MissionType.YellowPiment    , "ui_misicon_190_jp"},
			{ MissionType.MedalTotalPrice , "ui_misicon_200_jp"},
			{ MissionType.Exp             , "ui_misicon_210_jp"},
			{ MissionType.BlackCloud      , "ui_misicon_220_jp"},
			{ MissionType.Meteo           , "ui_misicon_230_jp"},
			{ MissionType.Needle          , "ui_misicon_240_jp"},
			{ MissionType.Glide           , "ui_misicon_250_jp"},
			{ MissionType.TripleJump      , "ui_misicon_260_jp"},
			{ MissionType.SpinScore       , "ui_misicon_270_jp"},
			{ MissionType.FireMode        , "ui_misicon_280_jp"},
			{ MissionType.ItemDash        , "ui_misicon_290_jp"},
			{ MissionType.ItemLadder      , "ui_misicon_300_jp"},
			{ MissionType.ItemMagnet      , "ui_misicon_310_jp"},
			{ MissionType.Gem             , "ui_misicon_320_jp"},
			{ MissionType.Heart           , "ui_misicon_330_jp"},
			{ MissionType.Buriburi        , "ui_misicon_340_jp"},
			{ MissionType.RedPants        , "ui_misicon_350_jp"},
			{ MissionType.DropSweetsLv1   , "ui_misicon_360_jp"},
			{ MissionType.DropSweetsLv2   , "ui_misicon_370_jp"},
			{ MissionType.DropSweetsLv3   , "ui_misicon_380_jp"},
			{ MissionType.DropSweetsLv4   , "ui_misicon_390_jp"},
			{ MissionType.StartDash       , "ui_misicon_400_jp"},
			{ MissionType.LastSpurt       , "ui_misicon_410_jp"},
			{ MissionType.GreenPiment     , "ui_misicon_420_jp"},
			{ MissionType.Medal           , "ui_misicon_430_jp"},
			{ MissionType.Damage          , "ui_misicon_440_jp"},
			{ MissionType.ItemGiant       , "ui_misicon_450_jp"},
			{ MissionType.Cactus          , "ui_misicon_460_jp"},
			{ MissionType.Grilled         , "ui_misicon_470_jp"},
			{ MissionType.Broccoli        , "ui_misicon_480_jp"},
			{ MissionType.Eggplant        , "ui_misicon_490_jp"},
			{ MissionType.Tomato          , "ui_misicon_500_jp"},
			{ MissionType.Pumpkin         , "ui_misicon_510_jp"},
			{ MissionType.UFO             , "ui_misicon_520_jp"},
			{ MissionType.Soldier         ,	"ui_misicon_530_jp"},
			{ MissionType.Event           , "ui_msnicon_998_jp"},
			{ MissionType.None            , "ui_msnicon_999_jp"},
		};
	}
	
	void Awake() {
		markRenderer = GetComponent<SpriteRenderer>();
		stateRenderer = transform.Find("MissionState").GetComponent<SpriteRenderer>();
		// The point text is looked up under the parent rather than under this object.
		eventPointRenderer = transform.parent.Find("GaugePercentRenderer").GetComponent<SpriteText>();
	}

	public void SetMissionMark(MissionType type) {
		markSpriteName = GetMarkSpriteName(type);
		
		// For Event and None, the visibility of the state mark and point text is left as it was.
		// For UFO, the point text shows in place of the clear mark until SetMissionClear. Every
		// other type hides the state mark until it is cleared.
		switch (type) {
			case MissionType.Event: stateSpriteName = eventSpriteName; break;
			case MissionType.None: stateSpriteName = dayOffSpriteName; break;
			// UFOはclearのかわりに得点が表示される
			case MissionType.UFO: stateSpriteName = clearSpriteName;
				stateRenderer.gameObject.SetActive(false);
				eventPointRenderer.gameObject.SetActive(true);
				break;
			default: stateSpriteName = clearSpriteName;
				stateRenderer.gameObject.SetActive(false);
				break;
		}
		
		// Both names are set before the load starts, so whichever callback runs reads the names
		// from the latest call.
		SetMissionSpriteL10N();
	}
	
	public void SetMissionClear() {
		// Looks the text up again by path instead of using the stored eventPointRenderer.
		transform.parent.Find("GaugePercentRenderer").gameObject.SetActive(false);
		stateRenderer.gameObject.SetActive(true);
	}
	
	private void SetMissionSpriteL10N() {
		
		var assetBundleVersion = GameData.masterData.GetAssetBundleVersion(bundleName);
		Util.AssetBundleLoadAsync(assetBundleVersion, OnSucceed, OnFailed);
	}
	
	void OnSucceed(AssetBundle bundle, bool fromCache) {
		// Unlike the language sprite swap, the loaded set is not cached here.
		var sprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);
		
		// A name missing from the bundle leaves that renderer with no sprite.
		markRenderer.sprite = Array.Find(sprites, s => markSpriteName.Equals(s.name));
		stateRenderer.sprite = Array.Find(sprites, s => stateSpriteName.Equals(s.name));
	}
	
	void OnFailed(string errorMessage) {
		// On failure, the same sprite names are looked up in the local atlas instead.
		SetMissionSpriteJA();
	}
	
	private void SetMissionSpriteJA() {
		var path = "Sprites/Game/JP/GameUIAtlasJP";
		var sprites = Resources.LoadAll<Sprite>(path);

		markRenderer.sprite = Array.Find(sprites, s => s.name.Equals(markSpriteName));
		stateRenderer.sprite = Array.Find(sprites, s => s.name.Equals(stateSpriteName));
	}
	
	private string GetMarkSpriteName(MissionType type) {
		return msiconDictionary [type];
	}
}
