/*
 * A collectible pickup that waits until the run scene, camera and player can be found, works out
 * its score, fire points and medals, and then reacts to a player, shadow or supporter collider. A
 * state machine driven through UpdateProxy moves it from Construct (lookups and master-data
 * values) through Refresh (waiting out a resurrection) and Initialize (skill bonuses, random extra
 * effect, set registration) to Stop, where only the installed hit handler is left. A catch adds
 * score, fire points and medals to the scene, tells the parent SweetsSetController and releases
 * the object to the pool. Scene, camera, player and supporter names are static and shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スイーツ(触れるとプラスになる)
/// </summary>
public class SweetsController : MonoBehaviourExtends
{
	enum State
	{
		Construct,
		Refresh,
		Initialize,
		Stop
	}

	public SweetsBase.SweetsType sweetsType;
	public int addScore = 1;
	public int addFirePoint = 1;
	public int addMedal = 0;
	public SEType seType;
	public Sprite[] effects;
	/// <summary>
	/// The score actually given on a catch: addScore, or the adult skill comparison value when that
	/// is set.
	/// </summary>
	int addTrueScore;
	/// <summary>
	/// Nonzero only after an adult skill for Heart or BuriBuri was found; holds the larger of
	/// addScore and the skill value.
	/// </summary>
	private int addComparisonMaxScore;
	[Range(0f, 100f)]
	public float additionalEffectsRate = 0;
	public Sprite[] additionalEffects;
	/// <summary>
	/// -1 means no extra particle this cycle; otherwise an index into additionalEffects picked in
	/// InitializeEnter.
	/// </summary>
	private int additionalEffectIndex = -1;
	private StateMachine<State> stateMachine;
	/// <summary>
	/// Set only at the end of Initialize and cleared on a catch, so trigger events before
	/// initialization or after a catch do nothing.
	/// </summary>
	private Action<Collider2D> hitAction;
	private SweetsSetController sweetsSet;
	private bool constructed;
	//スタート後に呼ばれる初期化処理
	private bool initialized;
	//ドロップ系のスイーツであるかどうかの判定用
	private bool isDropSweets;
	private string catchSE = string.Empty;
	private string addScoreName = string.Empty;
	/// <summary>
	/// Index i holds the GameObject name of supporter i+1, filled by the first drop sweet that
	/// finishes Initialize and then shared by all.
	/// </summary>
	private static string[] supportersName;
	private static RunSceneController scene;
	private static CameraController runCamera;
	private static PlayerController player;
	/// <summary>
	/// Once true it stays true for this instance, so later re-enables skip the wait for the player
	/// in Refresh.
	/// </summary>
	bool refreshed = false;

	void Awake()
	{
		stateMachine = new StateMachine<State>();
		stateMachine.Add(State.Construct, ConstructEnter, ConstructUpdate, ConstructExit);
		//数秒そのままにしておいていろんなものが初期化されてからの
		stateMachine.Add(State.Refresh, RefreshEnter, RefreshUpdate, null);
		stateMachine.Add(State.Initialize, InitializeEnter, InitializeUpdate, null);
		// Stop has no callbacks; the object reacts only through the trigger handlers and
		// hitAction.
		stateMachine.Add(State.Stop);
		stateMachine.SetState(State.Construct);
		UpdateProxy.Add(UpdateImpl);
	}

	/// <summary>
	/// 触れられたら(超えられたら)
	/// </summary>
	/// <param name="other"></param>
	void OnTriggerEnter2D(Collider2D other)
	{
		if (this.hitAction != null)
		{
			this.hitAction(other);
		}
	}

	/// <summary>
	/// Forwarding stay events too means a collider already overlapping when hitAction is set still
	/// catches the sweet on the next physics step.
	/// </summary>
	void OnTriggerStay2D(Collider2D other)
	{
		if (this.hitAction != null)
		{
			this.hitAction(other);
		}
	}

	void OnEnable()
	{
		//数秒そのままにしておいていろんなものが初期化されてからの
		if (this.stateMachine != null)
		{
			// Instances reused from the pool skip Construct and go straight to Refresh, keeping
			// the values worked out earlier.
			this.stateMachine.SetState(constructed ? State.Refresh : State.Construct);
			UpdateProxy.Add(UpdateImpl);
		}
	}

	void OnDisable()
	{
		if (this.stateMachine != null)
		{
			this.stateMachine.SetState(State.Stop);
			// The machine is stepped once so the switch to Stop is processed before the update
			// hook is removed.
			this.stateMachine.Update();
			UpdateProxy.Remove(UpdateImpl);
		}
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		UpdateProxy.Remove(UpdateImpl);
		// Destroying any one instance clears the shared references for all instances.
		SweetsController.supportersName = null;
		SweetsController.scene = null;
		SweetsController.runCamera = null;
		SweetsController.player = null;
	}

	void UpdateImpl()
	{
		this.stateMachine.Update();
	}

	void ConstructEnter()
	{
		// The array is created once and kept for every instance.
		SweetsController.supportersName = SweetsController.supportersName ?? new string[3];
		this.hitAction = null;
	}

	void ConstructUpdate()
	{
		SweetsController.runCamera = SweetsController.runCamera ?? RefCache.Get<CameraController>("CameraController");
		SweetsController.scene = SweetsController.scene ?? RefCache.Get<RunSceneController>("RunSceneController");
		// Unlike camera and scene, the player is looked up again on every call.
		SweetsController.player = RefCache.Get<PlayerController>("PlayerController");
		if ((SweetsController.runCamera == null) || (SweetsController.scene == null) || (SweetsController.player == null))
		{
			// Stays in Construct and retries each frame until all three references exist.
			return;
		}
		this.isDropSweets = false;
		switch(sweetsType)
		{
			case SweetsBase.SweetsType.BuriBuri:
			case SweetsBase.SweetsType.RedPant:
			case SweetsBase.SweetsType.Heart:
			case SweetsBase.SweetsType.DropSweetsLv1:
			case SweetsBase.SweetsType.DropSweetsLv2:
			case SweetsBase.SweetsType.DropSweetsLv3:
			case SweetsBase.SweetsType.DropSweetsLv4:
			case SweetsBase.SweetsType.GemLv1:
			case SweetsBase.SweetsType.GemLv2:
			case SweetsBase.SweetsType.GemLv3:
			case SweetsBase.SweetsType.DropMedalLv1:
			case SweetsBase.SweetsType.DropMedalLv2:
			case SweetsBase.SweetsType.DropMedalLv3:
			case SweetsBase.SweetsType.Grilled:
				// Only these drop types can also be caught by supporters.
				isDropSweets = true;
				break;
		}
		switch (seType)
		{
			case SEType.S:
				catchSE = "SweetsS";
				break;
			case SEType.M:
				catchSE = "SweetsM";
				break;
			case SEType.L:
				catchSE = "SweetsL";
				break;
			case SEType.LL:
				catchSE = "SweetsLL";
				break;
			case SEType.Medal:
				catchSE = "Money";
				break;
			case SEType.Curry:
				catchSE = "ItemBounce";
				break;
		}
		switch (sweetsType)
		{
			case SweetsBase.SweetsType.BuriBuri:
				this.addScoreName = "BuriBuri";
				break;
			case SweetsBase.SweetsType.Heart:
				this.addScoreName = "Heart";
				break;
			case SweetsBase.SweetsType.GemLv1:
				this.addScoreName = "GemLv1";
				break;
			case SweetsBase.SweetsType.GemLv2:
				this.addScoreName = "GemLv2";
				break;
			case SweetsBase.SweetsType.GemLv3:
				this.addScoreName = "GemLv3";
				break;
			case SweetsBase.SweetsType.RedPant:
				this.addScoreName = "RedPant";
				break;
			case SweetsBase.SweetsType.Grilled:
				this.addScoreName = "Grilled";
				break;
			default:
				// Types not listed use the object's ToString as the score name.
				addScoreName = this.ToString();
				break;
		}
		// Leaving Construct runs ConstructExit, which loads the values.
		stateMachine.SetState(State.Refresh);
	}

	/// <summary>
	/// constructed is set before the tutorial and master-data early returns, so a tutorial run or a
	/// missing master-data row still counts as constructed.
	/// </summary>
	void ConstructExit()
	{
		if ((SweetsController.runCamera == null) || (SweetsController.scene == null) || (SweetsController.player == null))
		{
			return;
		}
		constructed = true;
		if (scene.tutorialFlag)
		{
			this.addFirePoint = 1;
			return;
		}
		if (sweetsType == SweetsBase.SweetsType.Heart)
		{
			RunParameter runParameter = RunParameter.instance;
			if (runParameter.skillEffect.ContainsKey(EffectBase.Type.FallObject_Heart))
			{
				// FloorToInt drops the fraction, so a skill value of 2.7 gives addScore 2.
				this.addScore = Mathf.FloorToInt(runParameter.skillEffect[EffectBase.Type.FallObject_Heart]);
			}


			//ハートアドレナ持ちか
			if (runParameter.adultSkillEffect.ContainsKey(EffectBase.Type.FallObject_Heart))
			{
				AdultSkillPair skill = runParameter.adultSkillEffect[EffectBase.Type.FallObject_Heart];
				if (skill.second != 0)
				{
					// With addScore 2 and an adult skill value of 5 this stores 5; with a value of
					// 1 it stores 2.
					this.addComparisonMaxScore = Math.Max(addScore, (int)runParameter.adultSkillEffect[EffectBase.Type.FallObject_Heart].value);
				}
			}
		}
		else if (sweetsType == SweetsBase.SweetsType.BuriBuri)
		{

			RunParameter runParameter = RunParameter.instance;
			if (runParameter.skillEffect.ContainsKey(EffectBase.Type.FallObject_BuriBuri))
			{
				this.addScore = Mathf.FloorToInt(runParameter.skillEffect[EffectBase.Type.FallObject_BuriBuri]);
			}


			if (runParameter.adultSkillEffect.ContainsKey(EffectBase.Type.FallObject_BuriBuri))
			{
				AdultSkillPair skill = runParameter.adultSkillEffect[EffectBase.Type.FallObject_BuriBuri];
				if (skill.second != 0)
				{
					this.addComparisonMaxScore = Math.Max(addScore, (int)runParameter.adultSkillEffect[EffectBase.Type.FallObject_BuriBuri].value);
				}
			}
		}
		else
		{
			//fire pointはここで取得
			SweetsBase sweets = (SweetsBase)GameData.masterData.GetList("sweets_base").Find(d => int.Parse(d["id"]) == (int)this.sweetsType);
			if (sweets == null)
			{
				return;
			}
			this.addFirePoint = sweets.add_fire_point;
			this.addScore = sweets.add_score;
			this.addMedal = sweets.add_medal;
		}
	}

	void RefreshEnter()
	{
		hitAction = null;
	}


	void RefreshUpdate()
	{
		// Goes straight on unless the scene reports a resurrection and this instance has not yet
		// found the player; then it polls for the player each frame.
		if (refreshed || !scene.resurrected)
		{
			stateMachine.SetState(State.Initialize);
			return;
		}


		SweetsController.player = RefCache.Get<PlayerController>("PlayerController");
		refreshed = SweetsController.player != null;
	}

	void InitializeEnter()
	{
		RunParameter runParameter = RunParameter.instance;
		switch(sweetsType)
		{
			case SweetsBase.SweetsType.BuriBuri:
				if(EffectUtil.IsEnableSkill(EffectBase.Type.FallObject_BuriBuri))
				{
					// Done at every initialization, so a skill that became active after
					// construction still takes effect.
					addScore = Mathf.FloorToInt(runParameter.skillEffect[EffectBase.Type.FallObject_BuriBuri]);
				}
				break;
			case SweetsBase.SweetsType.Heart:
				if (EffectUtil.IsEnableSkill(EffectBase.Type.FallObject_Heart))
				{
					addScore = Mathf.FloorToInt(runParameter.skillEffect[EffectBase.Type.FallObject_Heart]);
				}
				break;
		}
		// Reset to addScore each cycle before an adult comparison may replace it below.
		addTrueScore = addScore;
		hitAction = null;
		if ((transform.localScale.x != 1) || (transform.localScale.y != 1) || (transform.localScale.z != 1))
		{
			transform.localScale = new Vector3(1, 1, 1);
		}

		// additionalEffectsRate is a percentage, so 25 becomes a 0.25 chance.
		if (Util.TrueOrFalse(additionalEffectsRate / 100))
		{
			additionalEffectIndex = UnityEngine.Random.Range(0, additionalEffects.Length);
		}
		else
		{
			additionalEffectIndex = -1;
		}

		if (addComparisonMaxScore != 0)
		{
			addTrueScore = addComparisonMaxScore;

			switch (sweetsType)
			{
				case SweetsBase.SweetsType.BuriBuri:
					AdultSkillPair skillBuriBuri = runParameter.adultSkillEffect[EffectBase.Type.FallObject_BuriBuri];
					// If the adult skill no longer applies, the comparison is cleared so the next
					// cycle uses addScore; in both branches BuriBuri and Heart return here and
					// skip the set registration below.
					if (skillBuriBuri.second == 0)
					{
						addComparisonMaxScore = 0;
					}
					return;
				case SweetsBase.SweetsType.Heart:
					AdultSkillPair skillHeart = runParameter.adultSkillEffect[EffectBase.Type.FallObject_Heart];
					if (skillHeart.second == 0)
					{
						addComparisonMaxScore = 0;
					}
					return;
			}
		}


		// The set controller sits on the grandparent: sweet, then its parent, then the set.
		if (this.transform.parent == null || this.transform.parent.parent == null)
		{
			return;
		}

		sweetsSet = this.transform.parent.parent.GetComponent<SweetsSetController>();
		if (sweetsSet)
		{
			// The set bonus counts addScore, not addTrueScore.
			sweetsSet.CountUpChild(addScore);
		}
	}

	void InitializeUpdate()
	{
		// Remains in Initialize until the run scene reports it is initialized.
		if (!scene.initialized)
		{
			return;
		}
		if (!this.initialized && this.isDropSweets)
		{
			SupporterRunController supporter1 = RefCache.Get<SupporterRunController>("SupporterRunController");
			SupporterRunController supporter2 = RefCache.Get<SupporterRunController>("SupporterRunController2");
			SupporterRunController supporter3 = RefCache.Get<SupporterRunController>("SupporterRunController3");
			if (supporter1 != null)
			{
				SweetsController.supportersName[0] = supporter1.gameObject.name;
			}
			if (supporter2 != null)
			{
				SweetsController.supportersName[1] = supporter2.gameObject.name;
			}
			if (supporter3 != null)
			{
				SweetsController.supportersName[2] = supporter3.gameObject.name;
			}
			this.initialized = true;
		}
		// Only from here on does touching the sweet do anything; Stop keeps this handler.
		this.hitAction = HitOtherObject;
		stateMachine.SetState(State.Stop);
	}

	void HitOtherObject(Collider2D other)
	{
		// Player and Shadow tags both count as a catch by the player.
		if (other.tag.Equals("Player") || other.tag.Equals("Shadow"))
		{
			CatchByPlayer();
			this.hitAction = null;
			return;
		}
		if (!this.isDropSweets)
		{
			return;
		}
		if (!other.tag.Equals("Supporter"))
		{
			return;
		}
		// Slots are scanned from the last; a match at index 0 is reported as supporter 1.
		for (int i = SweetsController.supportersName.Length - 1; i >= 0; i--)
		{
			if (other.name.Equals(SweetsController.supportersName[i]))
			{
				CatchBySupporter(i + 1);
				this.hitAction = null;
				return;
			}
		}
	}

	void CatchByPlayer()
	{
		// A dead player collects nothing, and because the caller already cleared hitAction the
		// sweet stays uncatchable until it is initialized again.
		if (SweetsController.player.IsDead())
		{
			return;
		}
		// Particles appear only when effectSetting is nonzero, and effects are generated in
		// reverse array order.
		if (GameData.effectSetting != 0)
		{
			ParticleGenerator particleGenerator = SweetsController.player.effect.particleGenerator;
			for (int i = effects.Length - 1; i >= 0; i--)
			{
				particleGenerator.Generate(effects[i]);
			}
			//追加パーティクルの生成
			if (additionalEffectIndex >= 0)
			{
				particleGenerator.Generate(additionalEffects[additionalEffectIndex]);
			}
		}
		switch(sweetsType)
		{
			case SweetsBase.SweetsType.BuriBuri:
			case SweetsBase.SweetsType.Heart:
			case SweetsBase.SweetsType.GemLv1:
			case SweetsBase.SweetsType.GemLv2:
			case SweetsBase.SweetsType.GemLv3:
			case SweetsBase.SweetsType.Grilled:
				scene.AddScore(addTrueScore, addScoreName, sweetsType);
				break;
			case SweetsBase.SweetsType.RedPant:
				// RedPant adds no score but still reports its name and type to the scene.
				scene.AddScore(0, addScoreName, sweetsType);
				break;
			default:
				scene.AddScore(addTrueScore, addScoreName, sweetsType);
				// Only types in the default branch also raise the sweets count by one.
				scene.AddSweetsCount(1);
				break;
		}
		// In the tutorial, drop sweets give no fire points and no medals; outside it, fire points
		// are always given and medals only when nonzero.
		if (scene.tutorialFlag)
		{
			if (!isDropSweets)
			{
				scene.AddFirePoint(this.addFirePoint);
			}
		}
		else
		{
			scene.AddFirePoint(this.addFirePoint);
		}
		if (scene.tutorialFlag)
		{
			if (!isDropSweets)
			{
				scene.AddMedal(this.addMedal);
			}
		}
		else
		{
			if (addMedal != 0)
			{
				scene.AddMedal(this.addMedal);
			}
		}
		if (sweetsSet)
		{
			// Lets the set give its bonus once its last registered child is caught.
			sweetsSet.CountDownChild();
		}
		AudioPlayer.PlaySingleSE(this.catchSE);
		PoolContainer.ReleaseToPrefabPools(gameObject);
	}

	private void CatchBySupporter(int supporterNo)
	{
		// A Heart caught by supporter 2 is reported as "Supporter2(Heart)".
		string scoreType = string.Format("Supporter{0}({1})", supporterNo, addScoreName);
		switch (sweetsType)
		{
			case SweetsBase.SweetsType.BuriBuri:
			case SweetsBase.SweetsType.Heart:
				// Supporters double BuriBuri and Heart (from addTrueScore) and default types (from
				// addScore); gems and Grilled give plain addScore under the usual name, and
				// supporter catches give no fire points and don't count the set down.
				scene.AddScore(addTrueScore*2, scoreType, sweetsType);
				break;
			case SweetsBase.SweetsType.GemLv1:
			case SweetsBase.SweetsType.GemLv2:
			case SweetsBase.SweetsType.GemLv3:
			case SweetsBase.SweetsType.Grilled:
				scene.AddScore(addScore, addScoreName, sweetsType);
				break;
			case SweetsBase.SweetsType.RedPant:
				scene.AddScore(0, addScoreName, sweetsType);
				break;
			default:
				scene.AddScore(addScore * 2, scoreType, sweetsType);
				scene.AddSweetsCount(1);
				break;
		}
		if (addMedal != 0)
		{
			scene.AddMedal(this.addMedal);
		}
		AudioPlayer.PlaySingleSE(this.catchSE);
		PoolContainer.ReleaseToPrefabPools(gameObject);
	}
}
