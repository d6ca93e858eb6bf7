/*
 * Runs the race item slot as a state machine. Construct retries each frame until every scene
 * reference exists. Initialize loads item sprites and, once play begins, uses a preset item or
 * goes to Empty. ItemBoxGet starts the roulette and enters Shuffle. ItemChoiced then picks an item
 * weighted by rank and enters HasItems, which calls UseItem after DelayTime. UseItem applies the
 * effect, sets durationTime and enters UseItems, which returns to Empty once that time passes.
 * itemIndex holds the current item, with 0 meaning none.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ItemButton : MonoBehaviour {
	/// <summary>
	/// Shuffle has no callbacks; it is left only through ItemChoiced.
	/// </summary>
	private enum State {
		Construct,
		Initialize,
		Empty,
		Shuffle,
		HasItems,
		UseItems,
	}
	
	private string baseURL {
		get {
			return Config.Get ("Url", "AssetBundle");
		}
	}
	
	private string bundleName {
		get {
			return L10n.Get("BattleItem");
		}
	}


	/// <summary>
	/// Seconds the used item stays visible for barrier and speed items.
	/// </summary>
	private const float MinVisibleDuration					= 3.0f;
	/// <summary>
	/// UseItemSweets picks its voice by comparing count with the literal 20, so changing this value
	/// also changes which voice plays.
	/// </summary>
	private const int LargeCount							= 20;
	private const int SmallCount							= 10;
	/// <summary>
	/// Seconds a chosen item is shown before it is used automatically.
	/// </summary>
	private const float DelayTime							= 0.7f;

	/// <summary>
	/// Any value other than NoItem replaces the random choice in ItemChoice.
	/// </summary>
	public BattleItemRatio.ItemID testID					= BattleItemRatio.ItemID.NoItem;

	private StateMachine<State> stateMachine;

	private Animator anime;
	private SpriteRenderer itemRenderer;
	/// <summary>
	/// The array is indexed by item ID. The loaders start at 1, so index 0 never gets a sprite.
	/// </summary>
	private Sprite[] itemSprites							= new Sprite[24];

	private int itemIndex;
	/// <summary>
	/// ConstructExit sets this; ItemBoxGet ignores calls until then.
	/// </summary>
	private bool constructed;
	private float elapsedTime;
	/// <summary>
	/// UseItem sets this, and UseItemsUpdate compares elapsedTime against it.
	/// </summary>
	private float durationTime;

	private TouchController touch;
	private BattleSceneController scene;
	private GameObject itemObject;
	private BattlePlayerController player;
	private SweetsFactory sweetsFactory;
	private BananaFactory bananaFactory;
	 	 	
	/// <summary>
	/// Maps a rank to each item ID's weight.
	/// </summary>
	private Dictionary<int, Dictionary<BattleItemRatio.ItemID, int>> itemRatio;

	void Awake()
	{
		stateMachine = new StateMachine<State>();
		// ConstructExit runs when Construct is left, which marks the button as constructed.
		stateMachine.Add(State.Construct, null, ConstructUpdate, ConstructExit);
		stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate, null);
		stateMachine.Add(State.Empty, EmptyEnter, null, null);
		stateMachine.Add(State.Shuffle, null, null, null);
		stateMachine.Add(State.HasItems, HasItemsEnter, HasItemsUpdate, null);
		stateMachine.Add(State.UseItems, UseItemsEnter, UseItemsUpdate, null);
		
		stateMachine.SetState(State.Construct);
	}

	void Update()
	{
		stateMachine.Update();
	}
	
	private void ConstructUpdate()
	{
		// Found references are cached, so later retries skip the lookup. Any missing reference
		// returns early and the state retries next frame.
		itemObject = itemObject == null ? transform.Find ("item").gameObject : itemObject;
		itemRenderer = itemRenderer == null ? transform.Find ("itemChoice").GetComponent<SpriteRenderer>() : itemRenderer;
		if (itemObject == null) {
			return;
		}
		if (itemRenderer == null) {
			return;
		}
		scene = scene ?? RefCache.Get<BattleSceneController>("BattleSceneController");
		if (scene == null || !scene.initialized) {
			return;
		}
		anime = anime == null ? GetComponent<Animator>() : anime;
		touch = touch == null ? RefCache.Get<TouchController>("TouchController") : touch;
		if (anime == null || touch == null) {
			return;
		}

		player = player ?? RefCache.Get<BattlePlayerController>("PlayerController");
		if (player == null) {
			return;
		}
		
		sweetsFactory = RefCache.Get<SweetsFactory>("SweetsFactory");
		bananaFactory = RefCache.Get<BananaFactory>("BananaFactory");
		if (sweetsFactory == null || bananaFactory == null) {
			return;
		}
		
		itemRatio = BattleParameter.instance.itemRatio;

		// The roulette object stays hidden until a box is picked.
		itemObject.SetActive(false);
		
		// A positive test ID from PlayersManager overrides the serialized testID.
		if (PlayersManager.instance.TestItemID > 0) {
			testID = (BattleItemRatio.ItemID)PlayersManager.instance.TestItemID;
		}

		stateMachine.SetState(State.Initialize);
	}

	private void ConstructExit()
	{
		constructed = true;
	}

	private void InitializeEnter()
	{
		SetItemSpriteL10N();
	}
	
	private void InitializeUpdate()
	{
		if (AssetLoader.isRunning) {
			return;
		}

		// An item set through ItemSet before play is shown while waiting.
		if (itemIndex > 0) {
			itemRenderer.sprite	= itemSprites[itemIndex];
			itemRenderer.gameObject.SetActive(true);
		}

		// Until play starts the button stays here and never reaches Empty or uses an item.
		if (scene.gameModeType != (int)BattleSceneController.GameModeType.GamePlay) {
			return;
		}

		// A preset item is used at once, skipping the HasItems delay and its sound.
		if (itemIndex > 0) {
			UseItem();
		} else {
			stateMachine.SetState(State.Empty);
		}
	}
	
	private void EmptyEnter()
	{
		// Empty has no update; only ItemBoxGet moves the button on.
		itemRenderer.gameObject.SetActive(false);
	}

	private void HasItemsEnter()
	{
		itemRenderer.sprite	= itemSprites[itemIndex];
		itemRenderer.gameObject.SetActive(true);
		elapsedTime			= 0.0f;
	}

	private void HasItemsUpdate()
	{
		elapsedTime += Time.deltaTime;

		// The held item is used after 0.7 s. The sound plays only in GamePlay, but the item is
		// used in every mode.
		if (elapsedTime > DelayTime) {
			if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay){
				AudioPlayer.PlaySE ("BattleItemUse");
			}
			UseItem();
		}
	}

	private void UseItemsEnter()
	{
		itemRenderer.sprite			= itemSprites[itemIndex];
		itemRenderer.gameObject.SetActive(true);
		elapsedTime					= 0.0f;
		// Clearing itemIndex here lets ItemBoxGet accept a new box while UseItems is still
		// running.
		itemIndex					= 0;
	}

	private void UseItemsUpdate()
	{
		elapsedTime += Time.deltaTime;

		// For example, a barrier sets 3.0, so Empty follows 3 s after use.
		if (elapsedTime > durationTime) {
			stateMachine.SetState(State.Empty);
		}
	}

	//***** ここから下は外部呼び出し *****
	public void ItemBoxGet()
	{
		// Calls are ignored before construction, while an item is held, and during a shuffle.
		if (!constructed) {
			return;
		}

		if (itemIndex != 0 ) {
			return;
		}

		if (stateMachine.IsStateEquals(State.Shuffle)) {
			return;
		}

		durationTime = 0;
		if (scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			// Each toy box voice has a 50 percent chance.
			if(Util.TrueOrFalse(0.5f)) {
				AudioUtil.PlayVoice("toy_box_a");
			} else {
				AudioUtil.PlayVoice("toy_box_b");		
			}
			AudioPlayer.PlaySE ("BattleItemShuffle");
		}

		itemObject.SetActive(true);
		itemRenderer.gameObject.SetActive(false);
		anime.Play("ItemButton@roulette");
		stateMachine.SetState(State.Shuffle);
	}

	public void ItemSet(int itemID)
	{
		// Out-of-range IDs leave the current item unchanged.
		if (itemID < 1 || itemID >= itemSprites.Length) { //← １ではじまる
			return;
		}

		itemIndex				  	= itemID;
		itemRenderer.sprite			= itemSprites[itemIndex];
		itemRenderer.gameObject.SetActive(true);
	}

	public int GetCurrentItem()
	{
		return itemIndex;
	}

	public bool GetAnimationEnd()
	{
		// This returns true only in Construct, Initialize and Empty.
		if (stateMachine.IsStateEquals(State.Shuffle)) {
			return false;
		}
		if (stateMachine.IsStateEquals(State.HasItems)) {
			return false;
		}
		if (stateMachine.IsStateEquals(State.UseItems)) {
			return false;
		}
		return true;
	}

	void AutoUseItem()
	{
	}
	//ボックスが選ばれた時
	void ItemChoiced()
	{
		// The rank is the local player's entry in distanceRank.
		itemObject.SetActive(false);
		ItemSet( ItemChoice( PlayersManager.instance.distanceRank[PlayersManager.instance.myStatus.slot]));
		anime.Play("ItemButton@choice");

		if (scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioPlayer.PlaySE ("BattleItemChoose");
		}

		stateMachine.SetState(State.HasItems);
	}

	int ItemChoice(int nowRank)
	{
		// A test ID skips the weights entirely.
		if (testID != BattleItemRatio.ItemID.NoItem) {
			return (int)testID;
		}
		
		int[] ratio = new int[itemSprites.Length];
		// Index 0 keeps weight 0. Missing IDs stay 0 and negative weights clamp to 0. So if only
		// IDs 2 and 5 are listed, at 30 and -4, only index 2 carries weight.
		for ( int i = 1 ; i < ratio.Length ; i++)
		{
			if ( itemRatio[ nowRank ].ContainsKey( (BattleItemRatio.ItemID)i ))
			{
				ratio[i] = Mathf.Max( 0, itemRatio[ nowRank ][ (BattleItemRatio.ItemID)i ]);
			}
		}
		// A result below 1 becomes item ID 1, so this never returns "no item".
		return Mathf.Max( 1, Util.RandomSelectIndex( ratio ));
	}

	bool IsPressButton(){
		// This is true only when a touch is active, lands on UI, and last hit the tag
		// "ItemButton".
		if ( touch.isNon ) 
			return false;
		if ( !touch.isTouchUI )
			return false;
		return touch.recentryHitTag == "ItemButton";
	}

	void UseItem(){
		// An ID without a case applies no effect. It still plays the use animation and enters
		// UseItems with the durationTime left from before.
		switch( (BattleItemRatio.ItemID)itemIndex )
		{
			case BattleItemRatio.ItemID.Rocket: 		UseItemRocket(); 		break;
			case BattleItemRatio.ItemID.Ladder: 		UseItemLadder(); 		break;
			case BattleItemRatio.ItemID.Barrier: 		UseItemBarrier(); 		break;
			case BattleItemRatio.ItemID.BananaL: 		UseItemBananaL(); 		break;
			case BattleItemRatio.ItemID.BananaS: 		UseItemBananaS(); 		break;
			case BattleItemRatio.ItemID.AllSweetsL: 	UseItemAllSweetsL(); 	break;
			case BattleItemRatio.ItemID.AllSweetsS: 	UseItemAllSweetsS(); 	break;
			case BattleItemRatio.ItemID.ConfeitoL: 		UseItemConfeitoL(); 	break;
			case BattleItemRatio.ItemID.ConfeitoS: 		UseItemConfeitoS(); 	break;
			case BattleItemRatio.ItemID.CandyL: 		UseItemCandyL(); 		break;
			case BattleItemRatio.ItemID.CandyS: 		UseItemCandyS(); 		break;
			case BattleItemRatio.ItemID.CookieL: 		UseItemCookieL(); 		break;
			case BattleItemRatio.ItemID.CookieS: 		UseItemCookieS(); 		break;
			case BattleItemRatio.ItemID.DonutL: 		UseItemDonutL(); 		break;
			case BattleItemRatio.ItemID.DonutS: 		UseItemDonutS(); 		break;
			case BattleItemRatio.ItemID.CakeL: 			UseItemCakeL(); 		break;
			case BattleItemRatio.ItemID.CakeS: 			UseItemCakeS(); 		break;
			case BattleItemRatio.ItemID.SpeedUpS: 		UseItemSpeedUpS(); 		break;
			case BattleItemRatio.ItemID.SpeedUpM: 		UseItemSpeedUpM(); 		break;
			case BattleItemRatio.ItemID.SpeedUpL: 		UseItemSpeedUpL(); 		break;
			case BattleItemRatio.ItemID.SpeedDownS: 	UseItemSpeedDownS(); 	break;
			case BattleItemRatio.ItemID.SpeedDownM: 	UseItemSpeedDownM();	break;
			case BattleItemRatio.ItemID.SpeedDownL: 	UseItemSpeedDownL(); 	break;
		}
		anime.Play("ItemButton@use");
		stateMachine.SetState(State.UseItems);
	}
	
	void UseItemRocket ()
	{
		// The dash length comes from this slot's battle status and is sent to the scene with the
		// same slot.
		PlayersManager.BattleStatus status = PlayersManager.instance.battleStatus[player.slot];
		player.SetStartDashTime(status.dashDuration);

		if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			int count = 3;
			// The frame count picks the voice: frame 301 gives 1, which plays "say_rocket_c".
			switch( Time.frameCount % count )
			{
				case 0: AudioUtil.PlaySingleVoice( "say_rocket_b" ); break;
				case 1: AudioUtil.PlaySingleVoice( "say_rocket_c" ); break;
				default:AudioUtil.PlaySingleVoice( "say_rocket" ); break;
			}
		}

		durationTime = status.dashDuration;
		scene.sendRocketMode(player.slot, durationTime);
	}
	
	void UseItemLadder()
	{
		PlayersManager.BattleStatus status = PlayersManager.instance.battleStatus[player.slot];
		player.StartLadderMode( status.ladderDuration );
		if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioUtil.PlaySingleVoice( "say_ladder");
		}

		durationTime = status.ladderDuration;
		scene.sendLadder(player.slot, durationTime);
	}

	void UseItemBarrier()
	{
		// One barrier is added locally, and the same count is sent for this slot.
		player.AddBarrier(1);
		scene.sendBarrier(player.slot, 1);

		if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioUtil.PlaySingleVoice( "say_barrier" );
		}
		durationTime = MinVisibleDuration;
	}

	void UseItemBananaL()
	{//大バナナ
		// true marks the large banana; both sizes use the factory's single duration.
		scene.sendBanana(player.slot, true);
		if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioUtil.PlaySingleVoice( "banana_get_l" );
		}
		durationTime = bananaFactory.duration;
	}

	void UseItemBananaS()
	{
		scene.sendBanana(player.slot, false);
		if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioUtil.PlaySingleVoice( "banana_get_s" );			
		}
		durationTime = bananaFactory.duration;
	}

	void UseItemSweets(int count, BattleItemRatio.ItemID id)
	{
		// Count and ID both go to the factory, and the factory's duration sets how long the button
		// shows the item.
		sweetsFactory.StartSweetsMode(count, id);

		if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioUtil.PlaySingleVoice( (count == 20) ? "sweets_l" : "sweets_s" );			
		}
		durationTime = sweetsFactory.duration;
	}

	void UseItemAllSweetsL()
	{
		UseItemSweets(LargeCount, BattleItemRatio.ItemID.AllSweetsL);
	}

	void UseItemAllSweetsS()
	{
		UseItemSweets(SmallCount, BattleItemRatio.ItemID.AllSweetsS);
	}

	void UseItemConfeitoL()
	{
		UseItemSweets(LargeCount, BattleItemRatio.ItemID.ConfeitoL);
	}

	void UseItemConfeitoS()
	{
		UseItemSweets(SmallCount, BattleItemRatio.ItemID.ConfeitoS);
	}

	void UseItemCandyL()
	{
		UseItemSweets(LargeCount, BattleItemRatio.ItemID.CandyL);
	}

	void UseItemCandyS()
	{
		UseItemSweets(SmallCount, BattleItemRatio.ItemID.CandyS);
	}

	void UseItemCookieL()
	{
		UseItemSweets(LargeCount, BattleItemRatio.ItemID.CookieL);
	}

	void UseItemCookieS()
	{
		UseItemSweets(SmallCount, BattleItemRatio.ItemID.CookieS);
	}

	void UseItemDonutL()
	{
		UseItemSweets(LargeCount, BattleItemRatio.ItemID.DonutL);
	}

	void UseItemDonutS()
	{
		UseItemSweets(SmallCount, BattleItemRatio.ItemID.DonutS);
	}

	void UseItemCakeL()
	{
		UseItemSweets(LargeCount, BattleItemRatio.ItemID.CakeL);
	}

	void UseItemCakeS()
	{
		UseItemSweets(SmallCount, BattleItemRatio.ItemID.CakeS);
	}

	/*****スピード増減アイテム*****/
	void UseItemSpeedUp(int speed, string voiceName, string seName)
	{
		// speed is a target level, not a step. The level sent to the scene is read back after
		// ChangeSpeed, so peers get whatever level ChangeSpeed leaves.
		player.ChangeSpeed(speed);
		durationTime = MinVisibleDuration;
		scene.sendSpeedChange(player.slot, player.speedLevel);

		if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
			AudioUtil.PlaySingleVoice( voiceName );
			AudioPlayer.PlaySE (seName);
		}
	}

	void UseItemSpeedUpS()
	{
		// At level 4, S targets 5 and M targets 7, while L always targets 9.
		UseItemSpeedUp(player.speedLevel + 1, "speed_up_s", "SpeedUp_S");
	}

	void UseItemSpeedUpM()
	{
		UseItemSpeedUp(player.speedLevel + 3, "speed_up_m", "SpeedUp");
	}

	void UseItemSpeedUpL()
	{
		UseItemSpeedUp(9, "speed_up_l", "SpeedUp_L");			
	}

	void UseItemSpeedDown(int speed, string voiceName, string seName)
	{
			// An invincible player ignores speed-down, but the item still shows for
			// MinVisibleDuration.
			if (!player.isUnrivalMode) {
				player.ChangeSpeed(speed);
				scene.sendSpeedChange(player.slot, player.speedLevel);

				if(scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) {
					AudioUtil.PlaySingleVoice( voiceName );
					AudioPlayer.PlaySE (seName);
				}
			}
		durationTime = MinVisibleDuration;
	}

	void UseItemSpeedDownS()
	{
		UseItemSpeedDown(player.speedLevel - 1, "speed_down_s", "SpeedDown_S");
	}
	
	void UseItemSpeedDownM()
	{
		UseItemSpeedDown(player.speedLevel - 3, "speed_down_m", "SpeedDown");
	}
	
	void UseItemSpeedDownL()
	{
		// L always targets -9, whatever the current level.
		UseItemSpeedDown(-9, "speed_down_l", "SpeedDown_L");
	}


	private void SetItemSpriteJA()
	{
		var atlasSprites = Resources.LoadAll<Sprite>("Sprites/Session/JP/Item/BattleItem");
		for (int i = 1; i < itemSprites.Length; i++) {
			// The trailing underscore keeps ID 1 from matching "BattleItem_12_…"; the first name
			// containing the pattern wins.
			itemSprites[i] = Array.Find(atlasSprites, s => s.name.IndexOf(string.Format("BattleItem_{0}_", i)) != -1);
		}
	}

	private void SetItemSpriteL10N()
	{
		var version = GameData.masterData.GetAssetBundleVersion(bundleName);
		// The version comes from master data for the L10n bundle name, and the sprites are filled
		// by a callback.
		Util.AssetBundleLoadAsync(version, OnSucceed, OnFailed);
	}

	private void OnSucceed(AssetBundle bundle, bool fromCache)
	{
		Sprite[] atlasSprites = bundle.LoadAssetWithSubAssets<Sprite>(bundleName);

		for (int i = 1; i < itemSprites.Length; i++) {
			string targetWord = string.Format("BattleItem_{0}_", i);
			// This uses the same substring match as the fallback; IDs with no match stay null.
			itemSprites[i] = Array.Find(atlasSprites, s => s.name.IndexOf(targetWord) != -1);
		}
	}

	private void OnFailed(string errorMessage)
	{
		// The error message is ignored, and the local Resources atlas is loaded instead.
		SetItemSpriteJA();
	}

}
