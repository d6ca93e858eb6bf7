using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

// The solo run, the run tutorial and the galaxy/UFO event (jobs 6, 25, 28), driven through the Player's typed commands
// against the server stand-in, and the rules the run rests on.
[TestFixture]
public class RunTests : PlayerFixture
{
	GameServer.Player Me { get { return server.State.Players.Single(); } }

	// a registered player of this device (the first time), in the Menu
	void ToMenu()
	{
		if (player != null) player.Dispose();
		player = new Player(device, server.Address);
		player.Start();
		if (server.State.Players.Count == 0) server.State.Register(Uuid.Get(), "Kaza");
		GamePlayerPrefs.Save(GamePlayerPrefs.Language, "2");
		RunTo("Menu");
	}

	[Test]
	public void ARunFromTheMenuTakesAnHpAndRunsWithTheEquipmentsEffects()
	{
		ToMenu();
		Do("tap MenuController OnClickToStart");
		RunTo("Game");
		Assert.AreEqual(server.State.MaxHp - 1, Me.Int(Api.Key.HP));
		var run = RunParameter.instance;
		Assert.IsFalse(run.NeedOverwriteRunSettings(1, 1), "the event's run settings came with RunDataUpdate");
		// costume 1 at level 1 and supporter 1 at level 1 both raise the sweets' score by 10 (in ten-thousandths)
		Assert.AreEqual(20f, run.skillEffect[EffectBase.Type.ScoreUp_Sweets]);
		var score = new ScoreCalculator(run.spinningScoreRate, run.skillEffect, run.adultSkillEffect);
		Assert.AreEqual(10020, score.CalculationScore(10000, SweetsBase.SweetsType.SweetsALv1, false, false));
	}

	[Test]
	public void ARunRefusedForWantOfHpGoesBackToTheMenu()
	{
		ToMenu();
		Me.Data[Api.Key.HP] = 0;
		Me.Data[Api.Key.LastHealTime] = GameServer.ServerState.Now;
		Do("tap MenuController OnClickToStart");
		RunTo("Menu");
		CollectionAssert.AreEqual(new[] { "Title", "Menu", "Game", "Menu" }, Scenes());
		Assert.AreEqual(0, GameData.userData.GetInt(Api.Key.HP));
	}

	[Test]
	public void TheRunTutorialStartsNoRunAndMeetsTheFireBossEarly()
	{
		ToMenu();
		Do("tap MenuController OnClickOption", "frames 5", "tap PanelMenu/" + Dialog + " OnClickTutorialButton", "frames 5");
		Do("tap PanelMenu/" + Dialog + "/" + Dialog + " OnClickNormalRun");
		RunTo("Tutorial");
		Assert.AreEqual(86400f, RunParameter.instance.fireDuration);
		Assert.AreEqual(553f, RefCache.Get<RunSceneController>("RunSceneController").firePoint);
		Assert.AreEqual(server.State.MaxHp, Me.Int(Api.Key.HP));
		Do("tap SkipController OnClickSkipToMenu");
		RunTo("Menu");
	}

	[Test]
	public void TheGalaxyEventShowsItsGoalsAndItsRunCountsUfos()
	{
		((Dictionary<string, object>)server.State.Data["galaxy"])["enable"] = 1;
		ToMenu();
		Do("tap MenuController/panelRight/ButtonUfoStart/Start/Background");
		RunTo("Game");
		Assert.IsTrue(RefCache.Contains("UFOEvent"), "the run counts the UFOs met for the event");
		ToMenu();
		Do("tap MenuController/panelLeft/ViewUfo/Event/ButtonEventUfo");
		RunTo("EventUfo");
		// nobody has points yet: the first goal of one's own is 100 points away, its reward 50 medals
		Assert.AreEqual("100pt", Label("UI Root/PanelMain/Left/One/NextReward/LabelPt"));
		Assert.AreEqual("50枚", Label("UI Root/PanelMain/Left/One/ImgIcon1/Label2"));
		Assert.AreEqual("--- 集計中 ---", Label("UI Root/PanelMain/Left/All/NextReward/LabelSpart"));
	}

	[Test]
	public void AMissionCountsOnlyItsOwnKind()
	{
		var distance = new MissionCounter(RunSceneController.MissionType.Distance, 1, "0", "0", 5000);
		distance.UpdateMileage(123.45f);
		distance.UpdateScore(99999);
		Assert.AreEqual(24, distance.percent);
		var jumps = new MissionCounter(RunSceneController.MissionType.Jump, 1, "0", "0", 10);
		foreach (string action in new[] { "Jump", "Jump", "DoubleJump", "Jump" }) jumps.CountUpObject(action);
		Assert.AreEqual(30, jumps.percent);
		Assert.AreEqual(3, jumps.aggregate["Jump"]);
		Assert.AreEqual(1, jumps.aggregate["DoubleJump"]);
	}
}
