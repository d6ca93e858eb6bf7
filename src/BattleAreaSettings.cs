using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the battle's area and loads its background and ground sprites. Every player must run in
/// the same area, so only the host picks one (from the areas BattleParameter enables) and sends it;
/// a runner loads the area that arrives (SetAreaNo(int) from the session). ChangeBG reports when
/// the sprites are in place.
/// </summary>
public class BattleAreaSettings : MonoBehaviour
{
	private Sprite baseBG;
	private Sprite frontBG;
	private Sprite frontBGMask;
	private Sprite[] groundSprite;
	private bool spritesCompleted;
	private int groundAreaNo = 1;

	public int areaNo { get; private set; }

	/**
		<summary>ホストがエリア番号を決めて送る</summary>
	*/
	public void SetAreaNo()
	{
		var session = RefCache.Get<SessionController>("SessionController");
		if (!session.isServer) {
			return;
		}

		var areas = new List<int>();
		bool[] flags = BattleParameter.instance.areaEnabledFlags;
		for (int i = 0; i < flags.Length; i++) {
			if (flags[i]) areas.Add(i);
		}
		// With no area enabled, area 1 is used; it needs no download.
		int area = areas.Count == 0 ? 1 : areas[Random.Range(0, areas.Count)];
		session.SendPacket(new AreaInfoPacket(area));
		SetAreaNo(area);
	}

	public void SetAreaNo(int index)
	{
		spritesCompleted = false;
		areaNo = index;
		if (areaNo == 1) {
			LoadDefaultStageSprites();
			CoroutineProxy.ExecutionBeyondScene(StageSpriteCoroutine());
			return;
		}

		// A failed download falls back to the built-in sprites.
		AssetLoader.Succeed success = (bundle, cache) => {
			baseBG = bundle.LoadAsset<Sprite>(string.Format("l_stg{0:D2}_01", areaNo));
			frontBG = bundle.LoadAsset<Sprite>(string.Format("l_stg{0:D2}_02", areaNo));
			frontBGMask = bundle.LoadAsset<Sprite>(string.Format("l_stg{0:D2}_02_mask", areaNo));
			groundSprite = bundle.LoadAssetWithSubAssets<Sprite>(string.Format("Ground{0}Atlas", areaNo));
			groundAreaNo = areaNo;
			CoroutineProxy.ExecutionBeyondScene(StageSpriteCoroutine());
		};
		AssetLoader.Failed failed = (error) => {
			LoadDefaultStageSprites();
			CoroutineProxy.ExecutionBeyondScene(StageSpriteCoroutine());
		};
		Util.AssetBundleLoadAsync(GameData.masterData.GetAssetBundleVersion(string.Format("stg{0:D2}", areaNo)), success, failed);
	}

	public bool ChangeBG()
	{
		return spritesCompleted;
	}

	private void LoadDefaultStageSprites()
	{
		baseBG = Resources.Load<Sprite>("Sprites/Stage/l_stg01_01");
		frontBG = Resources.Load<Sprite>("Sprites/Stage/l_stg01_02");
		frontBGMask = Resources.Load<Sprite>("Sprites/Stage/l_stg01_02_mask");
		groundSprite = Resources.LoadAll<Sprite>("Sprites/Stage/Ground1Atlas");
		groundAreaNo = 1;
	}

	private IEnumerator StageSpriteCoroutine()
	{
		// 地面は5種類
		Sprite[] groundSprites = BattleParameter.instance.groundSprites;
		for (int i = 0; i < groundSprites.Length; i++) {
			string groundName = string.Format("f_stg{0:D2}_{1:D2}", groundAreaNo, i + 1);
			groundSprites[i] = System.Array.Find(groundSprite, s => s.name.Equals(groundName));
		}
		BackgroundSpriteController.SetMainSprites(baseBG, frontBG, frontBGMask);
		BackgroundSpriteController.ChangeToMain();
		yield return null;

		AssetLoader.Unload(string.Format("stg{0:D2}", areaNo));
		spritesCompleted = true;
	}
}
