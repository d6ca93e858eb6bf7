/*
 * NUnit fixture that fixes how ScoreCalculator turns a raw sampled score into a final score for
 * the sweets set bonus, plain objects, enemies, drop sweets, normal sweets, gems and other sweets.
 * Each test builds an effect dictionary that includes or leaves out certain ScoreUp effects. It
 * hands that dictionary both to a new ScoreCalculator and to EffectUtil.Initialize, then checks
 * CalculationScore against a value worked out in 1/10000 units, where 10000 means 100%. The spin
 * flag is tried both ways to show which categories react to spinning, either through
 * spinningScoreRate or through the raw spinRate, and which ignore it.
 */
using NUnit.Framework;
using System.Collections.Generic;
using UnityEngine;

namespace DalreZo.Test
{
	/// <summary>
	/// Every test method with [Values] on several parameters runs once for each combination of the
	/// listed values.
	/// </summary>
	[TestFixture]
	public class ScoreCalculationTest
	{
		/// <summary>
		/// Effect strengths use the same 1/10000 units as the base rate: after dividing by 10000,
		/// 2500 adds 25% and 10000 adds 100%.
		/// </summary>
		private const float ScoreUp_Sweets_Value = 2500.0f;
		private const float ScoreUp_DropSweets_Value = 5000.0f;
		private const float ScoreUp_DropSweetsAndGem_Value = 7500.0f;
		private const float ScoreUp_Enemy_Value = 10000.0f;
		private const float ScoreUp_Perfect_Value = 12500.0f;

		#region Test Sweets Score

		/// <summary>
		/// ScoreUp_Sweets and ScoreUp_Perfect are left out, so the SweetsSetBonus score gets no
		/// added bonus.
		/// </summary>
		[Test]
		public void Test_PerfectBonus_NoEffect([Values(1.0f, 1.5f, 2.0f)] float spinRate)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			// EffectUtil.Initialize is called on the type itself, so every test sets it up again
			// with the same dictionaries it gave the calculator.
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			// Expected values use long arithmetic with truncating division by 10000, so, for
			// example, 1000 * 12345 / 10000 would give 1234.
			long samplingScore = 1000;
			// 10000 is 100% here, so the non-spinning expectation is 1000 * 10000 / 10000 = 1000,
			// the raw score.
			long rate = 10000;
			// ScoreUp_Enemy_Value is 10000, so this puts calculator.spinningScoreRate into the
			// same 1/10000 units as rate. The value is read from the calculator, not computed from
			// spinRate.
			long spinningRate = (long)(ScoreUp_Enemy_Value * calculator.spinningScoreRate);

			// 100% * 100% * スコア * レート
			long goalScore = samplingScore * rate / 10000;
			// 100% * スコア * レート * 回転
			long spinningScore = samplingScore * spinningRate / 10000;

			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, "SweetsSetBonus", false, false));
			// The third argument selects the spinning case; the raw score is then scaled only by
			// spinningRate, as 1000 * spinningRate / 10000.
			Assert.AreEqual(spinningScore, calculator.CalculationScore(samplingScore, "SweetsSetBonus", true, false));
		}

		/// <summary>
		/// With ScoreUp_Sweets and ScoreUp_Perfect present, both are added to the rate: 1000 *
		/// (10000 + 2500 + 12500) / 10000 = 2500 when not spinning.
		/// </summary>
		[Test]
		public void Test_PerfectBonus_Effect([Values(1.0f, 1.5f, 2.0f)] float spinRate)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long rate = 10000;
			long spinningRate = (long)(ScoreUp_Enemy_Value * calculator.spinningScoreRate);

			// 100% * 100% * スコア * (レート + おやつ加算 + 完封加算)
			long goalScore = samplingScore * (rate + (long)ScoreUp_Sweets_Value + (long)ScoreUp_Perfect_Value) / 10000;
			// 100% * スコア * (レート + おやつ加算 + 完封加算) * 回転
			long spinningScore = samplingScore * (spinningRate + (long)ScoreUp_Sweets_Value + (long)ScoreUp_Perfect_Value) / 10000;

			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, "SweetsSetBonus", false, false));
			// When spinning, the two bonuses are added after the spin-adjusted rate rather than
			// being scaled by it: 1000 * (spinningRate + 15000) / 10000.
			Assert.AreEqual(spinningScore, calculator.CalculationScore(samplingScore, "SweetsSetBonus", true, false));
		}

		#endregion // Test Sweets Score
		#region Test Other Score

		/// <summary>
		/// These object names keep the raw 1000 even though every ScoreUp effect is present; this
		/// covers 3 spin rates × 3 names = 9 cases.
		/// </summary>
		[Test]
		public void Test_Objects_NoEffect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values("Distance10m", "Jump", "DoubleJump")] string objectName)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long goalScore = samplingScore;
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, objectName, false, false));
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, objectName, true, false));		// スコアツール回転考慮なので回転してても差異なし
		}

		/// <summary>
		/// ScoreUp_Enemy is left out, so every enemy type keeps the raw 1000. This CalculationScore
		/// overload takes the enemy type and a single flag.
		/// </summary>
		[Test]
		public void Test_Enemy_NoEffect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(RunSetting.Enemy.BlackCloud, RunSetting.Enemy.FlyingEnemy, RunSetting.Enemy.Meteo, RunSetting.Enemy.Needle,
																							RunSetting.Enemy.NormalEnemy, RunSetting.Enemy.TallEnemy)] RunSetting.Enemy enemyType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long goalScore = samplingScore;
			// The test runs for every spinRate while the flag stays false, so the constructor's
			// spinRate alone must not change enemy scores.
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, enemyType, false));
		}

		/// <summary>
		/// ScoreUp_Enemy is present here; the expectation is the same across all 18 combinations of
		/// spin rate and enemy type.
		/// </summary>
		[Test]
		public void Test_Enemy_Effect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(RunSetting.Enemy.BlackCloud, RunSetting.Enemy.FlyingEnemy, RunSetting.Enemy.Meteo, RunSetting.Enemy.Needle,
																							RunSetting.Enemy.NormalEnemy, RunSetting.Enemy.TallEnemy)] RunSetting.Enemy enemyType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			// ScoreUp_Enemy adds 10000 to the 10000 base, so 1000 * 20000 / 10000 = 2000.
			long goalScore = samplingScore * 20000 / 10000;
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, enemyType, false));
		}

		#endregion // Test Other Score

		#region Test DropSweets Score

		/// <summary>
		/// ScoreUp_DropSweets and ScoreUp_DropSweetsAndGem are left out, so drop sweets get no
		/// bonus and change only through spinning.
		/// </summary>
		[Test]
		public void Test_DropSweets_NoEffect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(SweetsBase.SweetsType.DropSweetsLv1, SweetsBase.SweetsType.DropSweetsLv2, SweetsBase.SweetsType.DropSweetsLv3, SweetsBase.SweetsType.DropSweetsLv4)] SweetsBase.SweetsType sweetsType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long goalScore = samplingScore;
			// Unlike the other categories, spinning drop sweets multiply by the raw spinRate: 1.0,
			// 1.5 and 2.0 give 1000, 1500 and 2000. The cast to long truncates any fraction.
			long spinningScore = (long)(samplingScore * spinRate);
			// When not spinning, spinRate has no effect even on drop sweets.
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, false, false));
			Assert.AreEqual(spinningScore, calculator.CalculationScore(samplingScore, sweetsType, true, false));	// DropSweetsだけはハングライダー回転考慮
		}

		[Test]
		public void Test_DropSweets_Effect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(SweetsBase.SweetsType.DropSweetsLv1, SweetsBase.SweetsType.DropSweetsLv2, SweetsBase.SweetsType.DropSweetsLv3, SweetsBase.SweetsType.DropSweetsLv4)] SweetsBase.SweetsType sweetsType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			// The 10000 base + 5000 DropSweets + 7500 DropSweetsAndGem = 22500, so 1000 becomes
			// 2250. ScoreUp_Sweets, ScoreUp_Enemy and ScoreUp_Perfect are in the dictionary but
			// not in this sum.
			long goalScore = samplingScore * 22500 / 10000;
			// At spinRate 1.5, (long)(10000 * 1.5) = 15000, plus 12500 gives 27500, so 1000
			// becomes 2750. At 2.0 the result is 3250, and at 1.0 it matches the non-spinning
			// 2250.
			long spinningScore = samplingScore * ((long)(ScoreUp_Enemy_Value * spinRate) + (long)ScoreUp_DropSweets_Value + (long)ScoreUp_DropSweetsAndGem_Value) / 10000;		// 100% * (スコアツール回転下げ率 + ドロップ系おやつ回転下げ打ち消し率 + ドロップ系おやつ＋ジェム回転下げ打ち消し率) * スコア * レート
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, false, false));
			Assert.AreEqual(spinningScore, calculator.CalculationScore(samplingScore, sweetsType, true, false));	// DropSweetsだけはスコアツール回転考慮
		}

		#endregion // Test DropSweets Score

		#region Test NormalSweets Score

		/// <summary>
		/// Eighteen normal sweets types × 3 spin rates = 54 cases. ScoreUp_Sweets is left out, so
		/// the non-spinning result stays at the raw 1000.
		/// </summary>
		[Test]
		public void Test_NormalSweets_NoEffect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(SweetsBase.SweetsType.SweetsALv1, SweetsBase.SweetsType.SweetsALv2, SweetsBase.SweetsType.SweetsALv3, SweetsBase.SweetsType.SweetsBLv1, SweetsBase.SweetsType.SweetsBLv2,
																																	SweetsBase.SweetsType.SweetsBLv3, SweetsBase.SweetsType.SweetsC, SweetsBase.SweetsType.SweetsDLv1, SweetsBase.SweetsType.SweetsDLv2, SweetsBase.SweetsType.SweetsELv1,
																																	SweetsBase.SweetsType.SweetsELv2, SweetsBase.SweetsType.SweetsF, SweetsBase.SweetsType.SweetsGLv1, SweetsBase.SweetsType.SweetsGLv2, SweetsBase.SweetsType.SweetsGLv3,
																																	SweetsBase.SweetsType.SweetsHLv1, SweetsBase.SweetsType.SweetsHLv2, SweetsBase.SweetsType.MagnetSweets)] SweetsBase.SweetsType sweetsType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long rate = 10000;
			long spinningRate = (long)(ScoreUp_Enemy_Value * calculator.spinningScoreRate);

			// 100% * 100% * スコア * レート
			long goalScore = samplingScore * rate / 10000;
			// 100% * スコア * レート * 回転
			long spinningScore = samplingScore * spinningRate / 10000;

			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, false, false));
			// Spinning scales the score by spinningRate alone, the same formula the sweets set
			// bonus uses without effects.
			Assert.AreEqual(spinningScore, calculator.CalculationScore(samplingScore, sweetsType, true, false));
		}

		/// <summary>
		/// This is the same 54-case grid with ScoreUp_Sweets present, the only effect that should
		/// change normal sweets.
		/// </summary>
		[Test]
		public void Test_NormalSweets_Effect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(SweetsBase.SweetsType.SweetsALv1, SweetsBase.SweetsType.SweetsALv2, SweetsBase.SweetsType.SweetsALv3, SweetsBase.SweetsType.SweetsBLv1, SweetsBase.SweetsType.SweetsBLv2,
																																	SweetsBase.SweetsType.SweetsBLv3, SweetsBase.SweetsType.SweetsC, SweetsBase.SweetsType.SweetsDLv1, SweetsBase.SweetsType.SweetsDLv2, SweetsBase.SweetsType.SweetsELv1,
																																	SweetsBase.SweetsType.SweetsELv2, SweetsBase.SweetsType.SweetsF, SweetsBase.SweetsType.SweetsGLv1, SweetsBase.SweetsType.SweetsGLv2, SweetsBase.SweetsType.SweetsGLv3,
																																	SweetsBase.SweetsType.SweetsHLv1, SweetsBase.SweetsType.SweetsHLv2, SweetsBase.SweetsType.MagnetSweets)] SweetsBase.SweetsType sweetsType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long rate = 10000;
			long spinningRate = (long)(ScoreUp_Enemy_Value * calculator.spinningScoreRate);

			// 100% * (100% + おやつ加算) * スコア * レート
			long goalScore = samplingScore * (rate + (long)ScoreUp_Sweets_Value) / 10000;
			// 100% * スコア * (レート + おやつ加算) * 回転
			long spinningScore = samplingScore * (spinningRate + (long)ScoreUp_Sweets_Value) / 10000;

			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, false, false));
			// The 2500 bonus is added after the spin-adjusted rate, as 1000 * (spinningRate +
			// 2500) / 10000, so it is not multiplied by spinning.
			Assert.AreEqual(spinningScore, calculator.CalculationScore(samplingScore, sweetsType, true, false));
		}

		#endregion // Test NormalSweets
		#region Test Gem Score

		/// <summary>
		/// Only ScoreUp_DropSweetsAndGem is missing, and gems then stay at 1000 even with
		/// ScoreUp_Sweets, ScoreUp_DropSweets and ScoreUp_Perfect present.
		/// </summary>
		[Test]
		public void Test_Gem_NoEffect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(SweetsBase.SweetsType.GemLv1, SweetsBase.SweetsType.GemLv2, SweetsBase.SweetsType.GemLv3)] SweetsBase.SweetsType sweetsType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long goalScore = samplingScore;
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, false, false));
			// Gems give the same result whether or not the spin flag is set.
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, true, false));
		}

		[Test]
		public void Test_Gem_Effect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(SweetsBase.SweetsType.GemLv1, SweetsBase.SweetsType.GemLv2, SweetsBase.SweetsType.GemLv3)] SweetsBase.SweetsType sweetsType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			// With every effect present the expected multiplier is 25000 / 10000, so 1000 becomes
			// 2500; spinning leaves this unchanged, as the next two checks assert.
			long goalScore = samplingScore * 25000 / 10000;
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, false, false));	// ジェムは回転考慮無し
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, true, false));	// ジェムは回転考慮無し
		}

		#endregion // Test Gem Score
		#region Test Other Sweets Score
		/// <summary>
		/// These nine types keep the raw 1000 with every ScoreUp effect present, both spinning and
		/// not, across all 27 cases.
		/// </summary>
		[Test]
		public void Test_OtherSweets_NoEffect([Values(1.0f, 1.5f, 2.0f)] float spinRate, [Values(SweetsBase.SweetsType.RedPant, SweetsBase.SweetsType.Heart, SweetsBase.SweetsType.BuriBuri,
																						SweetsBase.SweetsType.CurryLv1, SweetsBase.SweetsType.CurryLv2, SweetsBase.SweetsType.CurryLv3,
																						SweetsBase.SweetsType.MedalLv1, SweetsBase.SweetsType.MedalLv2, SweetsBase.SweetsType.MedalLv3)] SweetsBase.SweetsType sweetsType)
		{
			var baseEffectValuesDict = new Dictionary<EffectBase.Type, float>(){
				{EffectBase.Type.ScoreUp_Sweets, ScoreUp_Sweets_Value},
				{EffectBase.Type.ScoreUp_DropSweets, ScoreUp_DropSweets_Value},
				{EffectBase.Type.ScoreUp_DropSweetsAndGem, ScoreUp_DropSweetsAndGem_Value},
				{EffectBase.Type.ScoreUp_Enemy, ScoreUp_Enemy_Value},
				{EffectBase.Type.ScoreUp_Perfect, ScoreUp_Perfect_Value},
			};
			var calculator = new ScoreCalculator(spinRate, baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());	// 「本職」のスキルは考慮しない
			EffectUtil.Initialize(baseEffectValuesDict, new Dictionary<EffectBase.Type, AdultSkillPair>());

			long samplingScore = 1000;
			long goalScore = samplingScore;
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, false, false));
			Assert.AreEqual(goalScore, calculator.CalculationScore(samplingScore, sweetsType, true, false));
		}

		#endregion // Test Other Sweets Score
	}
}
