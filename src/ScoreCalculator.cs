/*
 * Computes points for enemies, sweets and named run events as base points scaled by a rate in
 * permyriad, where 10000 means 1x. Each public CalculationScore overload builds that rate by
 * starting from 10000 and adding bonus values read through EffectUtil, then adds any flat per-type
 * bonus after scaling. Spinning multiplies only the 10000 starting rate, so bonuses added after
 * that step are not scaled by spin. The spin multiplier combines a settable default with a skill
 * value from the dictionary given at construction.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreCalculator
{
	private float defaultSpinningScoreRate { get; set; }

	private Dictionary<EffectBase.Type, float> skillEffect { get; set; }

	private Dictionary<EffectBase.Type, AdultSkillPair> adultSkillEffect { get; set; }

	/// <summary>
	/// Recomputed on every read as the default plus the ScoreUpPlus_Spin skill value divided by
	/// 10000. For example, a default of 1.5 with a skill value of 5000 gives 1.5 + 0.5 = 2.0. With
	/// no such key the default is returned unchanged.
	/// </summary>
	public float spinningScoreRate
	{
		get
		{
			float rate = defaultSpinningScoreRate;
			if (skillEffect.ContainsKey(EffectBase.Type.ScoreUpPlus_Spin))
			{
				rate += skillEffect[EffectBase.Type.ScoreUpPlus_Spin] / 10000f;
			}
			return rate;
		}
	}

	/// <summary>
	/// The dictionaries are kept by reference, so later changes to skillEffect made through another
	/// reference show up in spinningScoreRate.
	/// </summary>
	public ScoreCalculator(float defaultSpinningScoreRate, Dictionary<EffectBase.Type, float> skillEffect, Dictionary<EffectBase.Type, AdultSkillPair> adultSkillEffect)
	{
		this.defaultSpinningScoreRate = defaultSpinningScoreRate;
		this.skillEffect = skillEffect;
		this.adultSkillEffect = adultSkillEffect;
	}

	/// <summary>
	/// Because spinningScoreRate reads this value each time, the new default applies from the next
	/// calculation on.
	/// </summary>
	public void SetDefaultSpinningScoreRate(float defaultSpinningScoreRate)
	{
		this.defaultSpinningScoreRate = defaultSpinningScoreRate;
	}

	/// <summary>
	/// Scales basePoint by the enemy rate, then adds flat bonuses. For example, basePoint 100 with
	/// enemy bonuses summing to 2500 gives 100 * 12500 / 10000 = 125; integer division drops any
	/// fraction.
	/// </summary>
	public long CalculationScore(long basePoint, RunSetting.Enemy enemyType, bool isShadowing)
	{
		long num = basePoint * ScoreRatePermyriad(enemyType, isShadowing) / 10000;
		// Flat bonuses are added after scaling, so the rate does not multiply them, and each is
		// truncated to a whole number by the cast.
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Pimento))
		{
			switch (enemyType)
			{
			case RunSetting.Enemy.FlyingEnemy:
			case RunSetting.Enemy.NormalEnemy:
			case RunSetting.Enemy.FlyingRedEnemy:
			case RunSetting.Enemy.RedEnemy:
			case RunSetting.Enemy.FlyingYellowEnemy:
			case RunSetting.Enemy.YellowEnemy:
				num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Pimento);
				break;
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Soldier) && enemyType == RunSetting.Enemy.DogSoldier)
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Soldier);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Cactus))
		{
			switch (enemyType)
			{
			case RunSetting.Enemy.NormalCactus:
			case RunSetting.Enemy.TallCactus:
				num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Cactus);
				break;
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Carrot) && enemyType == RunSetting.Enemy.TallEnemy)
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Carrot);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Broccoli) && enemyType == RunSetting.Enemy.Broccoli)
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Broccoli);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Tomato))
		{
			switch (enemyType)
			{
			case RunSetting.Enemy.NormalTomato:
			case RunSetting.Enemy.BigTomato:
				num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Tomato);
				break;
			}
		}
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Eggplant) && enemyType == RunSetting.Enemy.Eggplant)
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Eggplant);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Pumpkin) && enemyType == RunSetting.Enemy.Pumpkin)
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Pumpkin);
		}
		return num;
	}

	/// <summary>
	/// Grilled sweets get both a rate bonus from AddScoreGrilled inside ScoreRatePermyriad and this
	/// flat bonus added after scaling.
	/// </summary>
	public long CalculationScore(long basePoint, SweetsBase.SweetsType sweetsType, bool isSpinning, bool isShadowing)
	{
		long num = basePoint * ScoreRatePermyriad(sweetsType, isSpinning, isShadowing) / 10000;
		if (EffectUtil.IsEnable(EffectBase.Type.AddScore_Grilled) && sweetsType == SweetsBase.SweetsType.Grilled)
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.AddScore_Grilled);
		}
		return num;
	}

	/// <summary>
	/// Handles event names rather than object types; any name not listed falls to the default and
	/// returns basePoint untouched.
	/// </summary>
	public long CalculationScore(long basePoint, string objectName, bool isSpinning, bool isShadowing)
	{
		long num = 10000L;
		switch (objectName)
		{
		case "Distance10m":
		case "Distance100m":
		case "Distance500m":
		case "Distance1000m":
		case "Jump":
		case "DoubleJump":
			// The rate stays at 10000, so this returns basePoint unchanged; distance names arrive
			// as "Distance{meter}m" from the distance scoring in SkillController.
			return basePoint * num / 10000;
		case "SweetsSetBonus":
		{
			// For example, with spinningScoreRate 2.0 and no shadow bonus, the rate becomes
			// floor(10000 * 2.0) = 20000 before the sweets and set bonuses are added unscaled.
			if (isSpinning)
			{
				float shadowSpinBonus = 0f;
				if (isShadowing && EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Spin_Shadow))
				{
					// This value is added straight to the spin multiplier, so it is on that float
					// scale rather than in permyriad.
					shadowSpinBonus += (float)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Spin_Shadow, 10000f);
				}
				num = (long)Mathf.Floor((float)num * (spinningScoreRate + shadowSpinBonus));
			}
			num += AddScoreSweets(isShadowing);
			num += AddScoreSweetsSetBonus(isShadowing);
			return basePoint * num / 10000;
		}
		default:
			return basePoint;
		}
	}

	/// <summary>
	/// Lists the drop sweets, the lettered sweets families and magnet sweets; only these types can
	/// receive the spin multiplier in ScoreRatePermyriad.
	/// </summary>
	public bool IsPlacementSweets(SweetsBase.SweetsType sweetsType)
	{
		switch (sweetsType)
		{
		case SweetsBase.SweetsType.DropSweetsLv1:
		case SweetsBase.SweetsType.DropSweetsLv2:
		case SweetsBase.SweetsType.DropSweetsLv3:
		case SweetsBase.SweetsType.DropSweetsLv4:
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
		case SweetsBase.SweetsType.SweetsGLv1:
		case SweetsBase.SweetsType.SweetsGLv2:
		case SweetsBase.SweetsType.SweetsGLv3:
		case SweetsBase.SweetsType.SweetsHLv1:
		case SweetsBase.SweetsType.SweetsHLv2:
		case SweetsBase.SweetsType.MagnetSweets:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Enemy type does not affect the rate; only the shared enemy bonuses and the shadow flag do.
	/// </summary>
	private long ScoreRatePermyriad(RunSetting.Enemy enemyType, bool isShadowing)
	{
		long num = 10000L;
		num += AddScoreEnemy(isShadowing);
		return num;
	}

	/// <summary>
	/// Builds the rate in three steps: spin multiplier on the 10000 base, then the per-family bonus
	/// from SeparateSweetsScoreUp, then the category bonus chosen below.
	/// </summary>
	private long ScoreRatePermyriad(SweetsBase.SweetsType sweetsType, bool isSpinning, bool isShadowing)
	{
		long num = 10000L;
		// Both conditions are needed; a non-placement type such as a gem stays at 10000 even while
		// spinning.
		if (IsPlacementSweets(sweetsType) && isSpinning)
		{
			float shadowSpinBonus = 0f;
			if (isShadowing && EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Spin_Shadow))
			{
				shadowSpinBonus += (float)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Spin_Shadow, 10000f);
			}
			num = (long)Mathf.Floor((float)num * (spinningScoreRate + shadowSpinBonus));
		}
		num += SeparateSweetsScoreUp(sweetsType);
		// Curry, medal and the other types in the first group, and any type not listed, get no
		// category bonus here, though SeparateSweetsScoreUp may still have added one.
		switch (sweetsType)
		{
		case SweetsBase.SweetsType.CurryLv1:
		case SweetsBase.SweetsType.CurryLv2:
		case SweetsBase.SweetsType.CurryLv3:
		case SweetsBase.SweetsType.MedalLv1:
		case SweetsBase.SweetsType.MedalLv2:
		case SweetsBase.SweetsType.MedalLv3:
		case SweetsBase.SweetsType.BuriBuri:
		case SweetsBase.SweetsType.RedPant:
		case SweetsBase.SweetsType.Heart:
			break;
		case SweetsBase.SweetsType.DropSweetsLv1:
		case SweetsBase.SweetsType.DropSweetsLv2:
		case SweetsBase.SweetsType.DropSweetsLv3:
		case SweetsBase.SweetsType.DropSweetsLv4:
			num += AddScoreDrop();
			break;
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
		case SweetsBase.SweetsType.SweetsGLv1:
		case SweetsBase.SweetsType.SweetsGLv2:
		case SweetsBase.SweetsType.SweetsGLv3:
		case SweetsBase.SweetsType.SweetsHLv1:
		case SweetsBase.SweetsType.SweetsHLv2:
		case SweetsBase.SweetsType.MagnetSweets:
			num += AddScoreSweets(isShadowing);
			break;
		case SweetsBase.SweetsType.GemLv1:
		case SweetsBase.SweetsType.GemLv2:
		case SweetsBase.SweetsType.GemLv3:
			// Gems use the shared drop-and-gem effect at twice its value, while drop sweets in
			// AddScoreDrop add it once.
			num += AddScoreGem();
			break;
		case SweetsBase.SweetsType.Grilled:
			num += AddScoreGrilled();
			break;
		}
		return num;
	}

	/// <summary>
	/// Sums every active enemy bonus; the checks are independent, so several can stack. The shadow
	/// bonus counts only when isShadowing is true.
	/// </summary>
	private long AddScoreEnemy(bool isShadowing)
	{
		long num = 0L;
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Enemy))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Enemy);
		}
		if (EffectUtil.IsEnableSkill(EffectBase.Type.ScoreUpPlus_Enemy))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUpPlus_Enemy);
		}
		if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Shiro_EnemyScoreUP))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.Shiro_EnemyScoreUP);
		}
		if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Himawari_EnemyScoreUP))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.Himawari_EnemyScoreUP);
		}
		if (isShadowing && EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Enemy_Shadow))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Enemy_Shadow);
		}
		return num;
	}

	/// <summary>
	/// Each active effect value is truncated to a whole number before being added, so fractions
	/// never accumulate across effects.
	/// </summary>
	private long AddScoreDrop()
	{
		long num = 0L;
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_DropSweets))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_DropSweets);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_DropSweetsAndGem))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_DropSweetsAndGem);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUpPlus_DropSweets))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUpPlus_DropSweets);
		}
		return num;
	}

	/// <summary>
	/// Shared by sweets scoring and the SweetsSetBonus event, so any bonus added here raises both.
	/// </summary>
	private long AddScoreSweets(bool isShadowing)
	{
		long num = 0L;
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Sweets))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Sweets);
		}
		if (EffectUtil.IsEnable(EffectBase.Type.NoFire_SweetsScorex10))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.NoFire_SweetsScorex10);
		}
		if (EffectUtil.IsEnableSkill(EffectBase.Type.ScoreUpPlus_Sweets))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUpPlus_Sweets);
		}
		if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Shiro_SweetsScoreUP))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.Shiro_SweetsScoreUP);
		}
		if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Himawari_SweetsScoreUP))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.Himawari_SweetsScoreUP);
		}
		if (isShadowing && EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Sweets_Shadow))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Sweets_Shadow);
		}
		return num;
	}

	/// <summary>
	/// For example, an effect value of 300 adds 600 to the gem rate, which with a base of 10000
	/// gives 1.06x.
	/// </summary>
	private long AddScoreGem()
	{
		long num = 0L;
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_DropSweetsAndGem))
		{
			num += (long)(EffectUtil.GetValue(EffectBase.Type.ScoreUp_DropSweetsAndGem) * 2f);
		}
		return num;
	}

	private long AddScoreGrilled()
	{
		long num = 0L;
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Grilled))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Grilled);
		}
		return num;
	}

	/// <summary>
	/// Used only for the SweetsSetBonus event, on top of the general sweets bonuses.
	/// </summary>
	private long AddScoreSweetsSetBonus(bool isShadowing)
	{
		long num = 0L;
		if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Perfect))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Perfect);
		}
		if (EffectUtil.IsEnableSkill(EffectBase.Type.ScoreUpPlus_Perfect))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUpPlus_Perfect);
		}
		if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Shiro_PerfectScoreUP))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.Shiro_PerfectScoreUP);
		}
		if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Himawari_PerfectScoreUP))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.Himawari_PerfectScoreUP);
		}
		if (isShadowing && EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Perfect_Shadow))
		{
			num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Perfect_Shadow);
		}
		return num;
	}

	/// <summary>
	/// Returns a bonus for the family of the given sweets type only; types outside these families
	/// return 0.
	/// </summary>
	private long SeparateSweetsScoreUp(SweetsBase.SweetsType sweetsType)
	{
		long num = 0L;
		switch (sweetsType)
		{
		case SweetsBase.SweetsType.SweetsALv1:
		case SweetsBase.SweetsType.SweetsALv2:
		case SweetsBase.SweetsType.SweetsALv3:
			if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Confetties))
			{
				num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Confetties);
			}
			break;
		case SweetsBase.SweetsType.SweetsBLv1:
		case SweetsBase.SweetsType.SweetsBLv2:
		case SweetsBase.SweetsType.SweetsBLv3:
		case SweetsBase.SweetsType.MagnetSweets:
			if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Candys))
			{
				num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Candys);
			}
			break;
		case SweetsBase.SweetsType.SweetsC:
			if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Cookies))
			{
				num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Cookies);
			}
			break;
		case SweetsBase.SweetsType.SweetsDLv1:
		case SweetsBase.SweetsType.SweetsDLv2:
			if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Donuts))
			{
				num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Donuts);
			}
			break;
		case SweetsBase.SweetsType.SweetsELv1:
		case SweetsBase.SweetsType.SweetsELv2:
		case SweetsBase.SweetsType.SweetsF:
			if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Cakes))
			{
				num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Cakes);
			}
			break;
		case SweetsBase.SweetsType.SweetsGLv1:
		case SweetsBase.SweetsType.SweetsGLv2:
		case SweetsBase.SweetsType.SweetsGLv3:
			if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_CottonCandy))
			{
				num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_CottonCandy);
			}
			break;
		case SweetsBase.SweetsType.SweetsHLv1:
		case SweetsBase.SweetsType.SweetsHLv2:
			if (EffectUtil.IsEnable(EffectBase.Type.ScoreUp_Macaron))
			{
				num += (long)EffectUtil.GetValue(EffectBase.Type.ScoreUp_Macaron);
			}
			break;
		}
		return num;
	}
}
