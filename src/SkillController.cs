/*
 * Triggers skills and distance rewards from counters that advance as the run goes on.
 * Distance-based checks divide the run's distance, taken as mileage minus the player's dead
 * mileage, by a meter interval and act when the interval count passes the stored count. Jump
 * checks count double or triple jumps and fire a skill when the count reaches the effect's
 * threshold, then reset it. Every trigger path ends in a Start method that plays a voice and
 * starts the matching player mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillController
{
	public enum EffectType
	{
		None,
		Rocket,
		Magnet,
		Ladder,
		Barrier,
		Giant,
		Shadow
	}

	public enum SweetsKind
	{
		Confetties = 1,
		Candys,
		Cookies,
		Donuts,
		Cakes,
		Chocobi,
		CottonCandy,
		Macaron,
		Curry
	}

	private RunSceneController scene;

	private PlayerController playerController;

	/// <summary>
	/// Maps a meter interval to a pair of the points awarded per interval and the number of
	/// intervals already paid.
	/// </summary>
	private Dictionary<int, Pair<int, int>> addDistanceDic;

	public int distanceRocketMeter;

	public int distanceMagnetMeter;

	public int distanceLadderMeter;

	public int distanceGiganticMeter;

	public int distanceRocketCount;

	public int distanceMagnetCount;

	public int distanceLadderCount;

	public int distanceGiganticCount;

	public int doubleJumpCount_Rocket;

	public int doubleJumpCount_Magnet;

	public int doubleJumpCount_Ladder;

	public int doubleJumpCount_Barrier;

	public int doubleJumpCount_Giant;

	public int tripleJumpCount_Rocket;

	public int tripleJumpCount_Magnet;

	public int tripleJumpCount_Ladder;

	public int tripleJumpCount_Barrier;

	public int tripleJumpCount_Giant;

	/// <summary>
	/// The scene and player are looked up once here and kept, so later calls use these same
	/// references.
	/// </summary>
	public SkillController()
	{
		scene = RefCache.Get<RunSceneController>("RunSceneController");
		playerController = RefCache.Get<PlayerController>("PlayerController");
		addDistanceDic = new Dictionary<int, Pair<int, int>>();
	}

	/// <summary>
	/// Overwrites any existing entry for that interval; the default count of 0 means intervals
	/// already covered will be paid on the next AddScoreDistance call.
	/// </summary>
	public void SetAddDistanceDic(int meter, int point, int count = 0)
	{
		addDistanceDic[meter] = Util.MakePair(point, count);
	}

	/// <summary>
	/// Pays for every interval crossed since the last payment, not just one. For example, interval
	/// 100, 50 points, count 2 and distance 430 gives 4 intervals, so 50 * 2 = 100 points are added
	/// and the count becomes 4.
	/// </summary>
	public void AddScoreDistance()
	{
		float distance = scene.mileage - playerController.GetDeadMileage();
		Dictionary<int, int> newCounts = new Dictionary<int, int>();
		foreach (KeyValuePair<int, Pair<int, int>> item in addDistanceDic)
		{
			int key = item.Key;
			int first = item.Value.a;
			int second = item.Value.b;
			if (first > 0)
			{
				int steps = Mathf.FloorToInt(distance / (float)key);
				if (steps > second)
				{
					scene.AddScore((long)(first * (steps - second)), $"Distance{key}m");
					newCounts[key] = steps;
				}
			}
		}
		// New counts are applied after the loop so the dictionary is not written while it is being
		// enumerated; each pair is read, changed and stored back under its key.
		foreach (KeyValuePair<int, int> newCount in newCounts)
		{
			Pair<int, int> value = addDistanceDic[newCount.Key];
			value.b = newCount.Value;
			addDistanceDic[newCount.Key] = value;
		}
	}

	/// <summary>
	/// Starts each skill at most once per call, however many intervals have passed. For example,
	/// interval 500, count 1 and distance 1600 gives 3 intervals: one rocket starts and the count
	/// jumps to 3.
	/// </summary>
	public void CountUpDistanceSkill()
	{
		float distance = scene.mileage - playerController.GetDeadMileage();
		if (distanceRocketMeter > 0)
		{
			int rocketSteps = Mathf.FloorToInt(distance / (float)distanceRocketMeter);
			if (rocketSteps > distanceRocketCount)
			{
				StartRocket();
				distanceRocketCount = rocketSteps;
			}
		}
		if (distanceMagnetMeter > 0)
		{
			int magnetSteps = Mathf.FloorToInt(distance / (float)distanceMagnetMeter);
			if (magnetSteps > distanceMagnetCount)
			{
				StartMagnet();
				distanceMagnetCount = magnetSteps;
			}
		}
		if (distanceLadderMeter > 0)
		{
			int ladderSteps = Mathf.FloorToInt(distance / (float)distanceLadderMeter);
			if (ladderSteps > distanceLadderCount)
			{
				StartLadder();
				distanceLadderCount = ladderSteps;
			}
		}
		if (distanceGiganticMeter <= 0)
		{
			return;
		}
		int giantSteps = Mathf.FloorToInt(distance / (float)distanceGiganticMeter);
		if (giantSteps > distanceGiganticCount)
		{
			StartGiant();
			distanceGiganticCount = giantSteps;
		}
	}

	/// <summary>
	/// No counter advances while dashing, and each other counter also holds while its own mode is
	/// active, so jumps made during a mode do not count toward starting it again. The threshold
	/// checks still run.
	/// </summary>
	public void CountUpDoubleJumpSkill()
	{
		if (!playerController.isDashMode)
		{
			doubleJumpCount_Rocket++;
			if (!playerController.isMagnetMode)
			{
				doubleJumpCount_Magnet++;
			}
			if (!playerController.isLadderMode)
			{
				doubleJumpCount_Ladder++;
			}
			if (!playerController.isBarrierMode)
			{
				doubleJumpCount_Barrier++;
			}
			if (!playerController.isGiganticMode)
			{
				doubleJumpCount_Giant++;
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.DoubleJump_Rocket))
		{
			// The threshold is the floored minimum effect value; with a threshold of 3, the third
			// counted double jump resets the counter and starts the rocket.
			int rocketThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.DoubleJump_Rocket));
			if (doubleJumpCount_Rocket >= rocketThreshold)
			{
				doubleJumpCount_Rocket = 0;
				StartRocket();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.DoubleJump_Magnet))
		{
			int magnetThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.DoubleJump_Magnet));
			if (doubleJumpCount_Magnet >= magnetThreshold)
			{
				doubleJumpCount_Magnet = 0;
				StartMagnet();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.DoubleJump_Ladder))
		{
			int ladderThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.DoubleJump_Ladder));
			if (doubleJumpCount_Ladder >= ladderThreshold)
			{
				doubleJumpCount_Ladder = 0;
				StartLadder();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.DoubleJump_Barrier))
		{
			int barrierThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.DoubleJump_Barrier));
			if (doubleJumpCount_Barrier >= barrierThreshold)
			{
				doubleJumpCount_Barrier = 0;
				StartBarrier();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.DoubleJump_Giant))
		{
			int giantThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.DoubleJump_Giant));
			if (doubleJumpCount_Giant >= giantThreshold)
			{
				doubleJumpCount_Giant = 0;
				StartGiant();
			}
		}
	}

	public void CountUpTripleJumpSkill()
	{
		if (!playerController.isDashMode)
		{
			tripleJumpCount_Rocket++;
			if (!playerController.isMagnetMode)
			{
				tripleJumpCount_Magnet++;
			}
			if (!playerController.isLadderMode)
			{
				tripleJumpCount_Ladder++;
			}
			if (!playerController.isBarrierMode)
			{
				tripleJumpCount_Barrier++;
			}
			if (!playerController.isGiganticMode)
			{
				tripleJumpCount_Giant++;
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TripleJump_Rocket))
		{
			int rocketThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.TripleJump_Rocket));
			if (tripleJumpCount_Rocket >= rocketThreshold)
			{
				tripleJumpCount_Rocket = 0;
				StartRocket();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TripleJump_Magnet))
		{
			int magnetThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.TripleJump_Magnet));
			if (tripleJumpCount_Magnet >= magnetThreshold)
			{
				tripleJumpCount_Magnet = 0;
				StartMagnet();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TripleJump_Ladder))
		{
			int ladderThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.TripleJump_Ladder));
			if (tripleJumpCount_Ladder >= ladderThreshold)
			{
				tripleJumpCount_Ladder = 0;
				StartLadder();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TripleJump_Barrier))
		{
			int barrierThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.TripleJump_Barrier));
			if (tripleJumpCount_Barrier >= barrierThreshold)
			{
				tripleJumpCount_Barrier = 0;
				StartBarrier();
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.TripleJump_Giant))
		{
			int giantThreshold = Mathf.FloorToInt(EffectUtil.GetMinValue(EffectBase.Type.TripleJump_Giant));
			if (tripleJumpCount_Giant >= giantThreshold)
			{
				tripleJumpCount_Giant = 0;
				StartGiant();
			}
		}
	}

	/// <summary>
	/// A first-rocket rate above 1 lengthens this dash once, then is reset to 1 so later rockets
	/// use the base duration. For example, dashDuration 5 with rate 1.5 gives 7.5.
	/// </summary>
	private void StartRocket()
	{
		if (!playerController.isLastSpurtMode)
		{
			AudioUtil.PlaySingleVoice("say_rocket");
		}
		if (playerController.firstRocketTimeRate > 1f)
		{
			playerController.StartDashMode(RunParameter.instance.dashDuration * playerController.firstRocketTimeRate);
			if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.FirstDashUp))
			{
				playerController.AdultFirstRocketTimeRateOff();
			}
			playerController.firstRocketTimeRate = 1f;
		}
		else
		{
			playerController.StartDashMode(RunParameter.instance.dashDuration);
		}
		scene.CountUpObject("ItemDash");
	}

	private void StartMagnet()
	{
		AudioUtil.PlaySingleVoice("say_magnet");
		playerController.StartMagnetMode(RunParameter.instance.magnetDuration);
		scene.CountUpObject("ItemMagnet");
	}

	private void StartLadder()
	{
		// The same delay goes to the voice and to ladder mode so both begin together.
		float num = 0.5f;
		AudioUtil.PlayDelayedVoice("say_ladder", num);
		playerController.StartLadderMode(RunParameter.instance.ladderDuration, num);
		scene.CountUpObject("ItemLadder");
	}

	private void StartBarrier()
	{
		AudioUtil.PlaySingleVoice("say_barrier");
		playerController.StartBarrierMode(1);
	}

	private void StartGiant()
	{
		AudioUtil.PlaySingleVoice("say_big");
		playerController.StartGiganticMode(RunParameter.instance.giantDuration);
		scene.CountUpObject("ItemGiant");
	}
}
