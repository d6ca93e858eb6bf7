using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

// The solo run, its result screens and its paid continue, the run tutorial and the galaxy/UFO event, driven through the Player's typed commands
// against the server stand-in, and the rules the run rests on.
[TestFixture]
public class RunTests : PlayerFixture
{
	GameServer.Player Me { get { return server.State.Players.Single(); } }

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

	const string Result = "RunSceneController/rootUI/Result(Clone)";
	// frames until the object at path is there (a few at least: what a player's eye takes)
	void Until(string path)
	{
		for (int i = 0; i < 300 && (i == 0 || Player.Find(path) == null); i++) Do("frames 10");
		Assert.IsNotNull(Player.Find(path), path + "\n" + output);
	}
	// the last result dialogs (the video ad offer) closed: back to the Menu
	void ToMenuFromResult()
	{
		Until("RunSceneController/rootUI/VideoAds(Clone)");
		Do("tap RunSceneController/rootUI/VideoAds(Clone)/BG/ButtonClose");
		RunTo("Menu");
		StringAssert.DoesNotContain("[exception]", output.ToString());
	}

	[Test]
	public void ASoloRunEndsByAFallRegistersItsScoreAndTheMenuShowsTheBest()
	{
		ToMenu();
		Do("tap MenuController OnClickToStart");
		RunTo("Game");
		Until(Result);
		long record = (long)RefCache.Get<object>("runResultResultRecord");
		Assert.Greater(record, 0);
		Assert.AreEqual(record, Me.Data[Api.Key.HiPoint]);
		Assert.AreEqual(record, Player.Find(Result + "/RecordPoint").GetComponent<SpriteCountNumber>().number);
		Do("tap " + Result + " OnClickButton1");
		ToMenuFromResult();
		string best = "MenuController/panelLeft/ViewFriend/Ranking/RankingList/Grid/1001_Friend/HighPoint";
		Until(best);
		Assert.AreEqual(record.ToString("#,0"), Label(best));
	}

	[Test]
	public void TheEquipmentChangedInTheMenuIsTheRunsAndStillOnInTheMenuAfterIt()
	{
		((Dictionary<string, object>)server.State.Data["new_player"])[Api.Key.Card] = Conversion.Json.Decode("[{\"id\":1,\"lv\":1,\"num\":1},{\"id\":2,\"lv\":1,\"num\":1}]");
		ToMenu();
		// put on in the Menu, which sends nothing until the run starts
		Do("tap MenuController OnClickCosplay", "frames 60", "tap PanelMenu/" + Dialog + "/BG/Sort/SortRareN", "frames 30", "tap PanelMenu/" + Dialog + "/BG/ScrollView/GridN/Cosplay2", "frames 30");
		Do("tap PanelMenu/" + Dialog + "/" + Dialog + "/BG/ButtonSet", "frames 30", "tap PanelMenu/" + Dialog + "/BG/ButtonClose", "frames 30");
		// and the supporter taken off
		Do("tap MenuController OnClickOtomo", "frames 60", "tap PanelMenu/" + Dialog + "/ScrollView/GridN/SupporterStatus(Clone)/UnLocked/Status", "frames 60", "tap MenuController OnClickToStart");
		RunTo("Game");
		// costume 2 lengthens the ladder by 1; costume 1 and supporter 1 raised the sweets' score
		Assert.AreEqual(1f, RunParameter.instance.skillEffect[EffectBase.Type.TimePlus_Ladder]);
		Assert.IsFalse(RunParameter.instance.skillEffect.ContainsKey(EffectBase.Type.ScoreUp_Sweets));
		Until(Result);
		Do("tap " + Result + " OnClickButton1");
		ToMenuFromResult();
		Assert.AreEqual("Cosplay 2", Label("ViewCharacter/LabelCharaName"));
		Assert.AreEqual("", Label("ViewCharacter/LabelOtomoName"));
	}

	[Test]
	public void AFallInTransformModeOffersThePaidContinueWhichSpendsGoldAndGoesOn()
	{
		server.State.Data["mutate_open_level"] = 1;
		ToMenu();
		Me.Data[Api.Key.HiPoint] = 100000;	// the continue is offered while the run's score is below the best
		Do("tap PanelMenu/" + Dialog + "/BG/ButtonClose", "frames 120", "tap MenuController OnClickToStart");
		RunTo("Game");
		string offer = "RunSceneController/rootUI/mutateModeModalName";
		Until(offer);
		Do("tap " + offer + "/BG/Inner/ButtonMutateGold", "frames 5", "tap " + offer + "/mutateNeedModalName/DialogChild/BG/ButtonOk");
		Until(Result);
		Assert.AreEqual(10 - 5, Me.Int(Api.Key.CoinSum));
		Assert.IsTrue(RefCache.Get<RunSceneController>("RunSceneController").runMutateMode);
		Do("tap " + Result + " OnClickButton1");
		ToMenuFromResult();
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
		StringAssert.DoesNotContain("[exception]", output.ToString());
	}

	// the galaxy event on, from the Menu to EventUfo (whose first visit shows the event's tutorial)
	void ToGalaxyEvent()
	{
		((Dictionary<string, object>)server.State.Data["galaxy"])["enable"] = 1;
		ToMenu();
		Do("tap MenuController/panelLeft/ViewUfo/Event/ButtonEventUfo");
		RunTo("EventUfo");
	}

	[Test]
	public void AUfoRunFromTheGalaxyEventRegistersItsPointsAndReturns()
	{
		ToGalaxyEvent();
		for (int page = 0; page < 5; page++) Do("tap \"UI Root/PanelMain/" + Dialog + "/page" + page + "\"", "frames 10");	// the tutorial of a first visit, closed
		Do("frames 60");
		// nobody has points yet: the first goal of one's own is 100 points away, its reward 50 medals
		Assert.AreEqual("100pt", Label("UI Root/PanelMain/Left/One/NextReward/LabelPt"));
		Assert.AreEqual("50枚", Label("UI Root/PanelMain/Left/One/ImgIcon1/Label2"));
		Assert.AreEqual("--- 集計中 ---", Label("UI Root/PanelMain/Left/All/NextReward/LabelSpart"));
		// the first tap finishes the counters, the second starts the run
		Do("tap \"UI Root/PanelMain/Right/ButtonUfoStart/Start/Background\"", "frames 5", "tap \"UI Root/PanelMain/Right/ButtonUfoStart/Start/Background\"");
		RunTo("Game");
		Assert.IsTrue(RefCache.Contains("UFOEvent"), "the run counts the UFOs met for the event");
		Until(Result);
		Assert.AreEqual(0L, Me.Data["galaxy_point"], "GalaxyScoreRegister: no UFO met, no points");
		Do("tap " + Result + " OnClickButton1");
		Until("RunSceneController/rootUI/ResultUfoPoint1(Clone)");
		Assert.AreEqual("0体", Label("RunSceneController/rootUI/ResultUfoPoint1(Clone)/list1/plus"));
		Do("tap RunSceneController/rootUI/ResultUfoPoint1(Clone)/BtnClose", "frames 5", "tap RunSceneController/rootUI/ResultUfoPoint1(Clone)/BtnClose");
		ToMenuFromResult();
	}

	[Test]
	public void TheGalaxyTutorialShowsAPageAndItsWordForEachTapAndTheLastTapClosesIt()
	{
		ToGalaxyEvent();
		const string Tutorial = "UI Root/PanelMain/" + Dialog;
		for (int page = 0; page < 5; page++)
		{
			Assert.IsTrue(Player.Find(Tutorial + "/page" + page).activeSelf, "page " + page);
			StringAssert.Contains(new[] { "わたしも", "ファイヤーモード中は", "ちょ～激レアコスプレは", "トクベツボーナス", "ともだち" }[page], Label(Tutorial + "/blowoff/text"));
			Do("tap \"" + Tutorial + "/page" + page + "\"", "frames 10");
		}
		Assert.IsNull(Player.Find(Tutorial), "the last tap closes it");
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
