/*
 * Tracks one mission's progress during a run as a single count compared against a fixed threshold,
 * and separately tallies every event key it receives. The Update methods overwrite the count with
 * running totals for score, spin score and mileage missions. The three CountUpObject overloads
 * always record the key in aggregate and then add one to the count only when the event belongs to
 * the mission's type. percent turns count and threshold into a 0–100 value. The GetMissionType
 * overloads and IsEqualToMissionType classify an enemy, a sweets type or a free-form key into a
 * mission category without reading or changing this object's state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ミッションの進捗を保持するオブジェクトです.
/// </summary>
public class MissionCounter
{
	/// <summary>
	/// ミッションの種類.
	/// </summary>
	public RunSceneController.MissionType type { get; private set; }
	
	/// <summary>
	/// ミッションのランク.
	/// </summary>
	public int rank { get; private set; }
	
	/// <summary>
	/// <para>ゲーム中に発生した各項目の発生回数を保持します.</para>
	/// <para>オブジェクトへの接触: オブジェクト key => 接触回数</para>
	/// <para>ボタンやボタンタップエフェクトへの接触: button key => タップ回数</para>
	/// </summary>
	public Dictionary<string, int> aggregate { get; private set; }
	
	/// <summary>
	/// ミッション開始日 YYYY-MM-DD.
	/// </summary>
	public string startAt { get; private set; }
	
	/// <summary>
	/// ミッション終了日 YYYY-MM-DD.
	/// </summary>
	public string endAt { get; private set; }

	/// <summary>
	/// Target value; the mission is complete once count reaches it. Its unit depends on type: the
	/// score itself for Score, tenths of mileage for Distance, and a number of matching events for
	/// the object missions.
	/// </summary>
	private long threshold;
	/// <summary>
	/// Progress toward threshold. UpdateScore, UpdateSpinScore and UpdateMileage overwrite it with
	/// a total, while the CountUp helpers add one per matching event. For any given type at most
	/// one of these paths ever changes it, because the Update methods accept only Score, SpinScore
	/// and Distance, and the ObjectCountMissionType gate shuts those three out of counting.
	/// </summary>
	private long count;
	
	/// <summary>
	/// ミッションの進捗をパーセント(0-100)で取得します.
	/// </summary>
	public int percent {
		// Clamps to 100 once count reaches threshold, so a zero threshold with a non-negative
		// count returns 100 without dividing. Otherwise count * 100 / threshold is long integer
		// division, so the result is already truncated before the float cast and FloorToInt. For
		// example, count 37 with threshold 120 gives 3700 / 120 = 30.
		get {
			return count >= threshold ? 100 : Mathf.FloorToInt ((float)(count * 100 / threshold));
		}
	}

	/// <summary>
	/// Starts with an empty aggregate and a zero count. Type, rank, dates and threshold stay fixed
	/// for the object's lifetime: their setters are private and nothing below reassigns them.
	/// </summary>
	public MissionCounter (RunSceneController.MissionType type, int rank, string startAt, string endAt, long threshold)
	{
		this.type = type;
		this.rank = rank;
		this.aggregate = new Dictionary<string, int>();
		this.startAt = startAt;
		this.endAt = endAt;
		this.threshold = threshold;
		this.count = 0;
	}
	
	/// <summary>
	/// Overwrites count with the score passed in rather than adding to it, so callers pass the
	/// current total. For any type other than Score the call is ignored.
	/// </summary>
	public void UpdateScore (long score)
	{
		switch (type) {
		case RunSceneController.MissionType.Score:
			count = score;
			break;
		}
	}

	/// <summary>
	/// Same overwrite rule as UpdateScore, applied only when the mission type is SpinScore.
	/// </summary>
	public void UpdateSpinScore (long spinScore) {
		switch (type) {
		case RunSceneController.MissionType.SpinScore:
			count = spinScore;
			break;
		}
	}

	public void UpdateMileage (float mileage)
	{
		switch (type) {
		case RunSceneController.MissionType.Distance:
			// Stores mileage in tenths and truncates it, so threshold is in tenths too. For
			// example, mileage 12.37 becomes 123.7 and then 123.
			count = Mathf.FloorToInt (mileage * 10.0f);
			break;
		}
	}
	
	/// <summary>
	/// Returns false for Score, None, Event, Distance, SpinScore and UFO, and true for every other
	/// type. This includes types that none of the CountUp switches below handle, which then pass
	/// the gate but leave count unchanged.
	/// </summary>
	private bool ObjectCountMissionType ()
	{
		switch (type) {
		case RunSceneController.MissionType.Score:
		case RunSceneController.MissionType.None:
		case RunSceneController.MissionType.Event:
		case RunSceneController.MissionType.Distance:
		case RunSceneController.MissionType.SpinScore:
		case RunSceneController.MissionType.UFO:
			return false;
		default:
			break;
		}
		return true;
	}

	/// <summary>
	/// Handles an enemy event. The switch picks the helper for the mission's own type, and each
	/// helper increments count only if enemyType is in its set. Mission types with no case here
	/// leave count unchanged.
	/// </summary>
	public void CountUpObject (string objectName, RunSetting.Enemy enemyType)
	{
		// Tallied before the type gate, so aggregate records every event even for Score or
		// Distance missions. A null objectName makes the dictionary throw before any counting
		// happens.
		UpdateAggregate (objectName);

		// For Score, None, Event, Distance, SpinScore and UFO missions this returns right after
		// the tally, leaving count to the Update methods.
		if (!ObjectCountMissionType ()) {
			return;
		}

		switch (type) {
			case RunSceneController.MissionType.RedPiment:
				CountUpEnemyRedPiment (enemyType);
				break;
			case RunSceneController.MissionType.YellowPiment:
				CountUpEnemyYellowPiment (enemyType);
				break;
			case RunSceneController.MissionType.GreenPiment:
				CountUpEnemyGreenPiment (enemyType);
				break;
			case RunSceneController.MissionType.EnemyPiment:
				CountUpEnemyPiment (enemyType);
				break;
			case RunSceneController.MissionType.EnemyCarrot:
				CountUpEnemyCarrot (enemyType);
				break;
			case RunSceneController.MissionType.EnemyAll:
				CountUpEnemyVegetables (enemyType);
				break;
			case RunSceneController.MissionType.BlackCloud:
				CountUpEnemyBlackCloud (enemyType);
				break;
			case RunSceneController.MissionType.Meteo:
				CountUpEnemyMeteo (enemyType);
				break;
			case RunSceneController.MissionType.Needle:
				CountUpEnemyNeedle (enemyType);
				break;
			case RunSceneController.MissionType.Cactus:
				CountUpEnemyCactus (enemyType);
				break;
			case RunSceneController.MissionType.Broccoli:
				CountUpEnemyBroccoli (enemyType);
				break;
			case RunSceneController.MissionType.Eggplant:
				CountUpEnemyEggplant (enemyType);
				break;
			case RunSceneController.MissionType.Tomato:
				CountUpEnemyTomato (enemyType);
				break;
			case RunSceneController.MissionType.Pumpkin:
				CountUpEnemyPumpkin (enemyType);
				break;
			case RunSceneController.MissionType.Soldier:
				CountUpEnemySoldier (enemyType);
				break;
		}
	}
	/// <summary>
	/// Same flow as the enemy overload, for sweets and other pickups. It tallies the key, passes
	/// the gate, then lets the helper for this mission type decide whether sweetsType counts.
	/// </summary>
	public void CountUpObject (string objectName, SweetsBase.SweetsType sweetsType)
	{
		UpdateAggregate (objectName);

		if (!ObjectCountMissionType ()) {
			return;
		}

		switch (type) {
			case RunSceneController.MissionType.DropSweetsLv1:
				CountUpSweetsDropSweetsLv1 (sweetsType);
				break;
			case RunSceneController.MissionType.DropSweetsLv2:
				CountUpSweetsDropSweetsLv2 (sweetsType);
				break;
			case RunSceneController.MissionType.DropSweetsLv3:
				CountUpSweetsDropSweetsLv3 (sweetsType);
				break;
			case RunSceneController.MissionType.DropSweetsLv4:
				CountUpSweetsDropSweetsLv4 (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsAll:
				CountUpSweets (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsConfeito:
				CountUpSweetsConfeito (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsCandy:
				CountUpSweetsCandy (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsCookie:
				CountUpSweetsCookie (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsDonut:
				CountUpSweetsDonut (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsCake:
				CountUpSweetsCake (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsChocobi:
				CountUpSweetsChocobi (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsCottonCandy:
				CountUpSweetsCottonCandy (sweetsType);
				break;
			case RunSceneController.MissionType.SweetsMacaron:
				CountUpSweetsMacaron (sweetsType);
				break;
			case RunSceneController.MissionType.Curry:
				CountUpCurry (sweetsType);
				break;
			case RunSceneController.MissionType.Medal:
				CountUpMedal (sweetsType);
				break;
			case RunSceneController.MissionType.Heart:
				CountUpHeart (sweetsType);
				break;
			case RunSceneController.MissionType.Buriburi:
				CountUpBuriBuri(sweetsType);
				break;
			case RunSceneController.MissionType.Grilled:
				CountUpGrilled (sweetsType);
				break;
			case RunSceneController.MissionType.Gem:
				CountUpGem (sweetsType);
				break;
			case RunSceneController.MissionType.RedPants:
				CountUpRedPant (sweetsType);
				break;
		}
	}

	/// <summary>
	/// Handles action events named by string alone. After the tally, count rises only when
	/// objectName is exactly the literal for the mission's type. string.Equals compares ordinally
	/// and case-sensitively, so a Jump mission ignores both "DoubleJump" and "jump".
	/// </summary>
	public void CountUpObject (string objectName)
	{
		UpdateAggregate (objectName);

		if (!ObjectCountMissionType ()) {
			return;
		}

		switch (type) {
			case RunSceneController.MissionType.Jump: {
				if(objectName.Equals("Jump")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.DoubleJump: {
				if(objectName.Equals("DoubleJump")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.TripleJump: {
				if(objectName.Equals("TripleJump")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.Glide: {
				if(objectName.Equals("Glide")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.Damage: {
				if(objectName.Equals("Damage")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.FireMode: {
				if(objectName.Equals("FireMode")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.ItemDash: {
				if(objectName.Equals("ItemDash")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.ItemLadder: {
				if(objectName.Equals("ItemLadder")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.ItemMagnet: {
				if(objectName.Equals("ItemMagnet")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.ItemGiant: {
				if(objectName.Equals("ItemGiant")){
					count++;
				}
				break;
			}
			case RunSceneController.MissionType.StartDash: {
				if(objectName.Equals("StartDash")){
						count++;
				}
				break;
			}
			case RunSceneController.MissionType.LastSpurt: {
				if(objectName.Equals("LastSpurt")){
					count++;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Creates the entry at zero on first sight so the increment also works for new keys: the first
	/// "Jump" stores 1 and the second stores 2. Keys use the dictionary's default case-sensitive
	/// string comparer.
	/// </summary>
	private void UpdateAggregate (string objectName)
	{
		if (!aggregate.ContainsKey (objectName)) {
			aggregate [objectName] = 0;
		}
		aggregate [objectName]++;
	}

	/// <summary>
	/// Counts both the walking and flying red variants. The yellow and green helpers below follow
	/// the same two-variant pattern, with green using the plain NormalEnemy and FlyingEnemy.
	/// </summary>
	private void CountUpEnemyRedPiment (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.FlyingRedEnemy:
			case RunSetting.Enemy.RedEnemy:
				count++;
				break;
		}
	}

	private void CountUpEnemyYellowPiment (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.FlyingYellowEnemy:
			case RunSetting.Enemy.YellowEnemy:
				count++;
				break;
		}
	}

	private void CountUpEnemyGreenPiment (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.NormalEnemy:
			case RunSetting.Enemy.FlyingEnemy:
				count++;
				break;
		}
	}

	/// <summary>
	/// Union of the three colour sets above: all six Normal, Flying, Red and Yellow variants count
	/// here.
	/// </summary>
	private void CountUpEnemyPiment (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.NormalEnemy:
			case RunSetting.Enemy.FlyingEnemy:
			case RunSetting.Enemy.FlyingRedEnemy:
			case RunSetting.Enemy.RedEnemy:
			case RunSetting.Enemy.FlyingYellowEnemy:
			case RunSetting.Enemy.YellowEnemy:
				count++;
				break;
		}
	}

	private void CountUpEnemyCarrot (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.TallEnemy:
				count++;
				break;
		}
	}

	private void CountUpEnemyMeteo (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.Meteo:
				count++;
				break;
		}
	}

	/// <summary>
	/// Both cactus sizes count, just as both tomato sizes count in the tomato helper below.
	/// </summary>
	private void CountUpEnemyCactus (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.NormalCactus:
			case RunSetting.Enemy.TallCactus:
				count++;
				break;
		}
	}

	private void CountUpEnemyBroccoli (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.Broccoli:
				count++;
				break;
		}
	}

	private void CountUpEnemyEggplant (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.Eggplant:
				count++;
				break;
		}
	}

	private void CountUpEnemyTomato (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.NormalTomato:
			case RunSetting.Enemy.BigTomato:
				count++;
				break;
		}
	}

	private void CountUpEnemyPumpkin (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.Pumpkin:
				count++;
				break;
		}
	}

	private void CountUpEnemySoldier (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.DogSoldier:
				count++;
				break;
		}
	}

	/// <summary>
	/// Counts fifteen enemy kinds. These are every enemy named in the other enemy helpers except
	/// Needle and DogSoldier, which only their own missions count.
	/// </summary>
	private void CountUpEnemyVegetables (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.NormalEnemy:
			case RunSetting.Enemy.FlyingEnemy:
			case RunSetting.Enemy.TallEnemy:
			case RunSetting.Enemy.FlyingRedEnemy:
			case RunSetting.Enemy.RedEnemy:
			case RunSetting.Enemy.FlyingYellowEnemy:
			case RunSetting.Enemy.YellowEnemy:
			case RunSetting.Enemy.Meteo:
			case RunSetting.Enemy.NormalCactus:
			case RunSetting.Enemy.TallCactus:
			case RunSetting.Enemy.Broccoli:
			case RunSetting.Enemy.NormalTomato:
			case RunSetting.Enemy.BigTomato:
			case RunSetting.Enemy.Eggplant:
			case RunSetting.Enemy.Pumpkin:
				count++;
				break;
		}
	}

	/// <summary>
	/// BlackCloud counts only FlyingEnemy, which is also in the GreenPiment, EnemyPiment and
	/// EnemyAll sets.
	/// </summary>
	private void CountUpEnemyBlackCloud (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.FlyingEnemy:
				count++;
				break;
		}
	}

	private void CountUpEnemyNeedle (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.Needle:
				count++;
				break;
		}
	}

	/// <summary>
	/// Counts 22 kinds: all four DropSweets levels, every level of the A to H families, and
	/// MagnetSweets. Curry, medals, gems, RedPant, Heart, BuriBuri and Grilled do not count for
	/// this mission.
	/// </summary>
	private void CountUpSweets (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.DropSweetsLv1:
			case SweetsBase.SweetsType.DropSweetsLv2:
			case SweetsBase.SweetsType.DropSweetsLv3:
			case SweetsBase.SweetsType.DropSweetsLv4:
			case SweetsBase.SweetsType.SweetsHLv1:
			case SweetsBase.SweetsType.SweetsHLv2:
			case SweetsBase.SweetsType.SweetsGLv1:
			case SweetsBase.SweetsType.SweetsGLv2:
			case SweetsBase.SweetsType.SweetsGLv3:
			case SweetsBase.SweetsType.SweetsALv1:
			case SweetsBase.SweetsType.SweetsALv2:
			case SweetsBase.SweetsType.SweetsALv3:
			case SweetsBase.SweetsType.SweetsBLv1:
			case SweetsBase.SweetsType.SweetsBLv2:
			case SweetsBase.SweetsType.SweetsBLv3:
			case SweetsBase.SweetsType.SweetsC:
			case SweetsBase.SweetsType.SweetsDLv1:
			case SweetsBase.SweetsType.SweetsDLv2:
			case SweetsBase.SweetsType.SweetsELv1:
			case SweetsBase.SweetsType.SweetsELv2:
			case SweetsBase.SweetsType.SweetsF:
			case SweetsBase.SweetsType.MagnetSweets:
				count++;
				break;
		}
	}

	private void CountUpSweetsConfeito (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.SweetsALv1:
			case SweetsBase.SweetsType.SweetsALv2:
			case SweetsBase.SweetsType.SweetsALv3:
				count++;
				break;
		}
	}

	/// <summary>
	/// MagnetSweets counts as candy alongside the three SweetsB levels, matching the candy mapping
	/// in the GetMissionType sweets overload.
	/// </summary>
	private void CountUpSweetsCandy (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.SweetsBLv1:
			case SweetsBase.SweetsType.SweetsBLv2:
			case SweetsBase.SweetsType.SweetsBLv3:
			case SweetsBase.SweetsType.MagnetSweets:
				count++;
				break;
		}
	}

	private void CountUpSweetsCookie (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.SweetsC:
				count++;
				break;
		}
	}

	private void CountUpSweetsDonut (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.SweetsDLv1:
			case SweetsBase.SweetsType.SweetsDLv2:
				count++;
				break;
		}
	}

	/// <summary>
	/// SweetsF counts as cake together with both SweetsE levels.
	/// </summary>
	private void CountUpSweetsCake (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.SweetsELv1:
			case SweetsBase.SweetsType.SweetsELv2:
			case SweetsBase.SweetsType.SweetsF:
				count++;
				break;
		}
	}
	/// <summary>
	/// Each DropSweets mission counts only its own level; the Chocobi helper below counts all four.
	/// </summary>
	private void CountUpSweetsDropSweetsLv1 (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.DropSweetsLv1:
				count++;
				break;
		}
	}
	private void CountUpSweetsDropSweetsLv2 (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.DropSweetsLv2:
				count++;
				break;
		}
	}
	private void CountUpSweetsDropSweetsLv3 (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.DropSweetsLv3:
				count++;
				break;
		}
	}
	private void CountUpSweetsDropSweetsLv4 (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.DropSweetsLv4:
				count++;
				break;
		}
	}
	/// <summary>
	/// Covers the same four DropSweets levels as the per-level helpers combined. A single Lv2
	/// pickup therefore advances either a DropSweetsLv2 mission or a SweetsChocobi mission.
	/// </summary>
	private void CountUpSweetsChocobi (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.DropSweetsLv1:
			case SweetsBase.SweetsType.DropSweetsLv2:
			case SweetsBase.SweetsType.DropSweetsLv3:
			case SweetsBase.SweetsType.DropSweetsLv4:
				count++;
				break;
		}
	}
	private void CountUpSweetsCottonCandy (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.SweetsGLv1:
			case SweetsBase.SweetsType.SweetsGLv2:
			case SweetsBase.SweetsType.SweetsGLv3:
				count++;
				break;
		}
	}
	private void CountUpSweetsMacaron (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.SweetsHLv1:
			case SweetsBase.SweetsType.SweetsHLv2:
				count++;
				break;
		}
	}
	private void CountUpCurry (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.CurryLv1:
			case SweetsBase.SweetsType.CurryLv2:
			case SweetsBase.SweetsType.CurryLv3:
				count++;
				break;
		}
	}
	/// <summary>
	/// Both the Medal and DropMedal levels count, six kinds in all.
	/// </summary>
	private void CountUpMedal (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType)
		{
		    case SweetsBase.SweetsType.MedalLv1:
		    case SweetsBase.SweetsType.MedalLv2:
		    case SweetsBase.SweetsType.MedalLv3:
		    case SweetsBase.SweetsType.DropMedalLv1:
		    case SweetsBase.SweetsType.DropMedalLv2:
				case SweetsBase.SweetsType.DropMedalLv3:
				count++;
		        break;
		}
	}
	/// <summary>
	/// Any of the three gem levels counts.
	/// </summary>
	private void CountUpGem (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
		    case SweetsBase.SweetsType.GemLv1:
		    case SweetsBase.SweetsType.GemLv2:
		    case SweetsBase.SweetsType.GemLv3:
			 	count++;
		        break;
		}
	}

	/// <summary>
	/// The RedPants, Heart, Buriburi and Grilled missions each count exactly one pickup kind.
	/// </summary>
	private void CountUpRedPant (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.RedPant:
				count++;
			   	break;
		}
	}

	private void CountUpHeart (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.Heart:
			   	count++;
			   	break;
		}
	}

	private void CountUpBuriBuri (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.BuriBuri:
			   	count++;
			   	break;
		}
	}

	private void CountUpGrilled (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.Grilled:
			   	count++;
			   	break;
		}
	}

	/// <summary>
	/// Classifies an enemy into a grouping category, which is not the same as the helper that
	/// counts it. All six colour variants map to EnemyPiment rather than to RedPiment, YellowPiment
	/// or GreenPiment, and Meteo maps to EnemyAll. Needle, DogSoldier and any other unlisted enemy
	/// return None.
	/// </summary>
	public RunSceneController.MissionType GetMissionType (RunSetting.Enemy enemyType)
	{
		switch (enemyType) {
			case RunSetting.Enemy.Broccoli:
				return RunSceneController.MissionType.Broccoli;
			case RunSetting.Enemy.Eggplant:
				return RunSceneController.MissionType.Eggplant;
			case RunSetting.Enemy.NormalTomato:
			case RunSetting.Enemy.BigTomato:
				return RunSceneController.MissionType.Tomato;
			case RunSetting.Enemy.Pumpkin:
				return RunSceneController.MissionType.Pumpkin;
			case RunSetting.Enemy.NormalCactus:
			case RunSetting.Enemy.TallCactus:
				return RunSceneController.MissionType.Cactus;
			case RunSetting.Enemy.FlyingEnemy:
			case RunSetting.Enemy.NormalEnemy:
				return RunSceneController.MissionType.EnemyPiment;
			case RunSetting.Enemy.FlyingRedEnemy:
			case RunSetting.Enemy.RedEnemy:
				return RunSceneController.MissionType.EnemyPiment;
			case RunSetting.Enemy.FlyingYellowEnemy:
			case RunSetting.Enemy.YellowEnemy:
				return RunSceneController.MissionType.EnemyPiment;
			case RunSetting.Enemy.TallEnemy:
				return RunSceneController.MissionType.EnemyCarrot;
			case RunSetting.Enemy.Meteo:
				return RunSceneController.MissionType.EnemyAll;
		}
		return RunSceneController.MissionType.None;
	}
	
	/// <summary>
	/// Sweets counterpart. DropSweets levels map to SweetsChocobi, MagnetSweets to SweetsCandy,
	/// SweetsF to SweetsCake, and both medal kinds to Medal. Gem, RedPant, Heart, BuriBuri, Grilled
	/// and any other unlisted value return None. Nothing here maps to SweetsAll.
	/// </summary>
	public RunSceneController.MissionType GetMissionType (SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType) {
			case SweetsBase.SweetsType.DropSweetsLv1:
			case SweetsBase.SweetsType.DropSweetsLv2:
			case SweetsBase.SweetsType.DropSweetsLv3:
			case SweetsBase.SweetsType.DropSweetsLv4:
				return RunSceneController.MissionType.SweetsChocobi;
			case SweetsBase.SweetsType.SweetsALv1:
			case SweetsBase.SweetsType.SweetsALv2:
			case SweetsBase.SweetsType.SweetsALv3:
				return RunSceneController.MissionType.SweetsConfeito;
			case SweetsBase.SweetsType.SweetsBLv1:
			case SweetsBase.SweetsType.SweetsBLv2:
			case SweetsBase.SweetsType.SweetsBLv3:
			case SweetsBase.SweetsType.MagnetSweets:
				return RunSceneController.MissionType.SweetsCandy;
			case SweetsBase.SweetsType.SweetsC:
				return RunSceneController.MissionType.SweetsCookie;
			case SweetsBase.SweetsType.SweetsDLv1:
			case SweetsBase.SweetsType.SweetsDLv2:
				return RunSceneController.MissionType.SweetsDonut;
			case SweetsBase.SweetsType.SweetsELv1:
			case SweetsBase.SweetsType.SweetsELv2:
			case SweetsBase.SweetsType.SweetsF:
				return RunSceneController.MissionType.SweetsCake;
			case SweetsBase.SweetsType.SweetsGLv1:
			case SweetsBase.SweetsType.SweetsGLv2:
			case SweetsBase.SweetsType.SweetsGLv3:
				return RunSceneController.MissionType.SweetsCottonCandy;
			case SweetsBase.SweetsType.SweetsHLv1:
			case SweetsBase.SweetsType.SweetsHLv2:
				return RunSceneController.MissionType.SweetsMacaron;
		 	case SweetsBase.SweetsType.CurryLv1:
		    case SweetsBase.SweetsType.CurryLv2:
		    case SweetsBase.SweetsType.CurryLv3:
		        return RunSceneController.MissionType.Curry;
		    case SweetsBase.SweetsType.MedalLv1:
		    case SweetsBase.SweetsType.MedalLv2:
		    case SweetsBase.SweetsType.MedalLv3:
		    case SweetsBase.SweetsType.DropMedalLv1:
		    case SweetsBase.SweetsType.DropMedalLv2:
		    case SweetsBase.SweetsType.DropMedalLv3:
		        return RunSceneController.MissionType.Medal;
		}
		return RunSceneController.MissionType.None;
	}
	
	/// <summary>
	/// Classifies a free-form key by substring search, so the key may carry extra text around the
	/// name. Checks run in order and the first hit wins. Curry and Medal are tested before anything
	/// else, so "DropMedalLv2" gives Medal. Cactus, Enemy, Sweets and Jump form one else-if chain,
	/// so a key holding "Cactus" is never tested for the later words. A key that matches nothing
	/// returns None.
	/// </summary>
	public RunSceneController.MissionType GetMissionType (string key)
	{
		if (key.IndexOf ("Curry") != -1) {
			return RunSceneController.MissionType.Curry;
		}
		if (key.IndexOf ("Medal") != -1) {
			return RunSceneController.MissionType.Medal;
		}
		if (key.IndexOf ("Broccoli") != -1) {
			return RunSceneController.MissionType.Broccoli;
		}
		if (key.IndexOf ("Eggplant") != -1) {
			return RunSceneController.MissionType.Eggplant;
		}
		if (key.IndexOf ("Tomato") != -1) {
			return RunSceneController.MissionType.Tomato;
		}
		if (key.IndexOf ("Pumpkin") != -1) {
			return RunSceneController.MissionType.Pumpkin;
		}
		// A key containing "Cactus" but neither "TallCactus" nor "NormalCactus" skips the rest of
		// the chain and ends at None.
		if (key.IndexOf ("Cactus") != -1) {
			if (key.IndexOf ("TallCactus") != -1) {
				return RunSceneController.MissionType.Cactus;
			} else if (key.IndexOf ("NormalCactus") != -1) {
				return RunSceneController.MissionType.Cactus;
			}
		} else if (key.IndexOf ("Enemy") != -1) {
			// YellowEnemy is tested before FlyingYellowEnemy, so "FlyingYellowEnemy" stops at this
			// first test. Both give EnemyPiment, so the order does not change the result; the same
			// holds for RedEnemy.
			if (key.IndexOf ("YellowEnemy") != -1) {
				return RunSceneController.MissionType.EnemyPiment;
			} else if (key.IndexOf ("RedEnemy") != -1) {
				return RunSceneController.MissionType.EnemyPiment;
			} else if (key.IndexOf ("FlyingYellowEnemy") != -1) {
				return RunSceneController.MissionType.EnemyPiment;
			} else if (key.IndexOf ("FlyingRedEnemy") != -1) {
				return RunSceneController.MissionType.EnemyPiment;
			} else if (key.IndexOf ("NormalEnemy") != -1) {
				return RunSceneController.MissionType.EnemyPiment;
			} else if (key.IndexOf ("FlyingEnemy") != -1) {
				return RunSceneController.MissionType.EnemyPiment;
			} else if (key.IndexOf ("TallEnemy") != -1) {
				return RunSceneController.MissionType.EnemyCarrot;
			} else if (key.IndexOf("Meteo") != -1) {
				return RunSceneController.MissionType.EnemyAll;
			}
		} else if (key.IndexOf ("Sweets") != -1) {
			// MagnetSweets maps to SweetsCandy and DropSweets to SweetsChocobi, as in the enum
			// overload.
			if (key.IndexOf ("MagnetSweets") != -1) {
				return RunSceneController.MissionType.SweetsCandy;
			} else if (key.IndexOf ("DropSweets") != -1) {
				return RunSceneController.MissionType.SweetsChocobi;
			} else if (key.IndexOf ("SweetsA") != -1) {
				return RunSceneController.MissionType.SweetsConfeito;
			} else if (key.IndexOf ("SweetsB") != -1) {
				return RunSceneController.MissionType.SweetsCandy;
			} else if (key.IndexOf ("SweetsC(") != -1) {
				return RunSceneController.MissionType.SweetsCookie;
			} else if (key.IndexOf ("SweetsD") != -1) {
				return RunSceneController.MissionType.SweetsDonut;
			} else if (key.IndexOf ("SweetsE") != -1) {
				return RunSceneController.MissionType.SweetsCake;
			} else if (key.IndexOf ("SweetsF") != -1) {
				return RunSceneController.MissionType.SweetsCake;
			} else if (key.IndexOf ("SweetsG") != -1) {
				return RunSceneController.MissionType.SweetsCottonCandy;
			} else if (key.IndexOf ("SweetsH") != -1) {
				return RunSceneController.MissionType.SweetsMacaron;
			} else if (key.IndexOf ("SetBonus") != -1) {
				return RunSceneController.MissionType.None;
			}
			return RunSceneController.MissionType.SweetsAll;
		} else if(key.IndexOf ("Jump") != -1){
			// DoubleJump and TripleJump are checked first because both names contain "Jump" and
			// would otherwise be classified as Jump.
			if (key.IndexOf ("DoubleJump") != -1) {
				return RunSceneController.MissionType.DoubleJump;
			}else if (key.IndexOf ("TripleJump") != -1) {
				return RunSceneController.MissionType.TripleJump;
			}else if (key.IndexOf ("Jump") != -1) {
				return RunSceneController.MissionType.Jump;
			}
		}
		return RunSceneController.MissionType.None;
	}
	/// <summary>
	/// Answers whether a key's category satisfies the given mission type. An exact category match
	/// returns true; otherwise enemy categories also satisfy EnemyAll, and sweets categories also
	/// satisfy SweetsAll. For example, "BigTomato" gives Tomato, so Tomato and EnemyAll are true
	/// but Cactus is false. The string classifier never yields RedPiment, YellowPiment or
	/// GreenPiment, so those types never match, while a key that classifies as None matches type
	/// None.
	/// </summary>
	public bool IsEqualToMissionType (string key, RunSceneController.MissionType type)
	{
		RunSceneController.MissionType missionType = GetMissionType (key);
		if (missionType == type) {
			return true;
		}
		switch (missionType) {
			case RunSceneController.MissionType.EnemyAll:
			case RunSceneController.MissionType.EnemyPiment:
			case RunSceneController.MissionType.EnemyCarrot:
			case RunSceneController.MissionType.Cactus:
			case RunSceneController.MissionType.Broccoli:
			case RunSceneController.MissionType.Eggplant:
			case RunSceneController.MissionType.Tomato:
			case RunSceneController.MissionType.Pumpkin:
				return type == RunSceneController.MissionType.EnemyAll;
			case RunSceneController.MissionType.SweetsAll:
			case RunSceneController.MissionType.SweetsConfeito:
			case RunSceneController.MissionType.SweetsCandy:
			case RunSceneController.MissionType.SweetsCookie:
			case RunSceneController.MissionType.SweetsDonut:
			case RunSceneController.MissionType.SweetsCake:
			case RunSceneController.MissionType.SweetsChocobi:
			case RunSceneController.MissionType.SweetsCottonCandy:
			case RunSceneController.MissionType.SweetsMacaron:
				return type == RunSceneController.MissionType.SweetsAll;
			    
            // Curry and Medal have no umbrella type, so their keys match only Curry or only Medal.
            case RunSceneController.MissionType.Curry:
                return type == RunSceneController.MissionType.Curry;
				
            case RunSceneController.MissionType.Medal:
                return type == RunSceneController.MissionType.Medal;
                
		}
		// Jump, DoubleJump, TripleJump and None keys reach this point only after the exact test
		// failed, and they have no umbrella type to fall back on.
		return false;
	}
	
}
