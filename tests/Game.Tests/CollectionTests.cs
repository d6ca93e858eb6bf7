// The collection menu jobs against the server stand-in, driven through the Player's commands:
// costumes, supporters, yell seats with their adults and skills, missions, league rankings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

[TestFixture]
public class CollectionTests
{
	/// <summary>
	/// Dialog is the path to the menu's top dialog; each Inner appended goes one dialog deeper, so
	/// Dialog + Inner + Inner is a dialog opened from a dialog that was itself opened from the
	/// menu's dialog.
	/// </summary>
	const string Dialog = "PanelMenu/PanelDialog(Clone)/DialogChild";
	const string Inner = "/PanelDialog(Clone)/DialogChild";
	Player player;
	/// <summary>
	/// The server-side record registered in SetUp: tests write its Data before Menu() so the game
	/// loads it, and read it afterwards to see what the game sent back.
	/// </summary>
	GameServer.Player me;

	[SetUp]
	public void SetUp()
	{
		// Each test gets a device directory with a new Guid in its name, so no two tests share
		// one.
		player = new Player(Path.Combine(Path.GetTempPath(), "collection-" + Guid.NewGuid()));
		me = player.ServerState.Register(Uuid.Get(), "Nora");
		// Set before the game starts; the ranking test's check of the class title depends on this
		// language's dictionary.
		GamePlayerPrefs.Save(GamePlayerPrefs.Language, "2");
	}

	[TearDown]
	public void TearDown() { player.Dispose(); }

	// Starts the game; the state arranged so far is what the menu shows.
	void Menu()
	{
		// Each call starts the game again, so server data changed between calls, such as
		// mission_kind, is loaded afresh.
		player.Start();
		Run("frames 900", "tap " + Dialog + " OnClickOK", "frames 120");	// the mission set's notice at its first Menu, closed
		Assert.AreEqual("Menu", EngineHost.SceneName);
	}

	/// <summary>
	/// Runs the commands in order and joins their outputs with newlines; most callers ignore the
	/// result.
	/// </summary>
	string Run(params string[] commands) { return string.Join("\n", commands.Select(player.Command)); }
	/// <summary>
	/// An object missing at the path fails with an exception, not an assertion message.
	/// </summary>
	string Label(string path) { return Player.Find(path).GetComponent<UILabel>().text; }
	static object Json(string text) { return Conversion.Json.Decode(text); }
	/// <summary>
	/// Yell seats are keyed by their number as a string, "1" or "2"; a missing key throws.
	/// </summary>
	Dictionary<string, object> Seat(string key) { return (Dictionary<string, object>)((Dictionary<string, object>)me.Data[Api.Key.YellSeat])[key]; }

	[Test]
	public void ACostumeChosenFromTheListIsEquippedForTheNextBattle()
	{
		// Two owned costumes: costume 1 at level 1 and costume 2 at level 3.
		me.Data[Api.Key.Card] = Json("[{\"id\":1,\"lv\":1,\"num\":1},{\"id\":2,\"lv\":3,\"num\":1}]");
		Menu();
		Run("tap MenuController OnClickCosplay", "frames 60", "tap " + Dialog + "/BG/Sort/SortRareR", "frames 30");
		Assert.AreEqual("Cosplay 3", Label(Dialog + "/BG/ScrollView/GridR/Cosplay3/NameFirst"));
		// SortChange opens a dialog of its own, which is closed before the next sort button is
		// tapped.
		Run("tap " + Dialog + "/BG/Sort/SortChange", "frames 10", "tap " + Dialog + Inner + "/BG/ButtonClose", "frames 10");
		Run("tap " + Dialog + "/BG/Sort/SortRareN", "frames 30", "tap " + Dialog + "/BG/ScrollView/GridN/Cosplay2", "frames 30");
		string detail = Dialog + Inner + "/BG";
		Assert.AreEqual("Longer ladder", Label(detail + "/CosplayBoxEffect/EffectTab/BodyAlone/Effect1/Text"));
		Run("tap " + detail + "/CosplayBoxEffect/EffectTab/BodyAlone/ButtonCaution", "frames 10");
		// The caution opens two dialogs deep: the menu's list, then the costume's detail, then the
		// caution.
		Assert.IsNotNull(Player.Find(Dialog + Inner + Inner).GetComponent<SkillCaution>());
		Run("tap " + detail + "/ButtonSet", "frames 30", "tap " + Dialog + "/BG/ButtonClose", "frames 30");
		Assert.AreEqual("Cosplay 2", Label("ViewCharacter/LabelCharaName"), "the Menu shows the costume put on");
		// Putting a costume on changes the Menu at once, but the server still holds costume 1:
		// nothing has been sent yet.
		Assert.AreEqual(1, me.Int(Api.Key.EquipCardID));

		Run("tap MenuController OnClickToBattle", "frames 60");
		// Starting a battle sends the choice, so the server gets costume 2 and level 3, taken from
		// costume 2's owned row.
		Assert.AreEqual(new[] { 2, 3 }, new[] { me.Int(Api.Key.EquipCardID), me.Int(Api.Key.EquipCardLevel) });
	}

	[Test]
	public void SupportersAreUnlockedWithMedalsOrGoldAndLevelledUp()
	{
		Menu();
		Run("tap MenuController OnClickOtomo", "frames 60");
		string list = Dialog + "/ScrollView/GridN/SupporterStatus(Clone)";
		Run("tap " + list + "/Locked/Lock_box", "frames 60", "tap " + Dialog + Inner + "/BG/ButtonGetMedalOn", "frames 60");
		// Unlocking with medals leaves 700.
		Assert.AreEqual(700, me.Int(Api.Key.Medal));
		Run("tap " + Dialog + Inner + "/BG/Button", "frames 60");
		// Levelling up costs 100 more, 700 to 600, and supporter 2 goes from level 1 to level 2 in
		// the server's table.
		Assert.AreEqual(600, me.Int(Api.Key.Medal));
		Assert.AreEqual("[{\"id\":1,\"lv\":1,\"num\":1},{\"id\":2,\"lv\":2,\"num\":1}]", Conversion.Json.Encode(me.Data[Api.Key.Character]));
		Run("tap " + Dialog + Inner + "/BG/ButtonClose", "frames 30");

		// the rarer one's condition (level 5) is not met: gold only
		Run("tap " + Dialog + "/BG/Sort/SortRareR", "frames 30", "tap " + Dialog + "/ScrollView/GridR/SupporterStatus(Clone)/Locked/Lock_box2", "frames 60");
		Run("tap " + Dialog + Inner + "/BG/ButtonGet", "frames 10", "tap " + Dialog + Inner + Inner + "/button2", "frames 60");
		// The gold unlock leaves 5 gold balls and does not touch the medals, which stay at 600.
		Assert.AreEqual(new[] { 5, 600 }, new[] { me.Int(Api.Key.CoinSum), me.Int(Api.Key.Medal) });
		Assert.AreEqual(3, ((List<object>)me.Data[Api.Key.Character]).Count);
		Run("tap " + Dialog + "/BG/Sort/SortRareN", "frames 30");
		// Exactly two cards in GridN means the list was not built twice on the way back from the R
		// sort.
		Assert.AreEqual(2, Player.Find(Dialog + "/ScrollView/GridN").transform.childCount, "the N list rebuilt once, with no cards left from before");
	}

	[Test]
	public void AYellSeatIsOpenedWithGoldAndTheAdultOnItsSkillIsSent()
	{
		player.ServerState.Data["adult_enable"] = 1;
		// Two adult rows share adult 1000: item 1 at level 1 is equipped, and item 2 at level 2 is
		// not.
		me.Data[Api.Key.AdultCharacter] = Json("[{\"adult_id\":1000,\"item_id\":1,\"lv\":1,\"num\":1,\"equip\":1},{\"adult_id\":1000,\"item_id\":2,\"lv\":2,\"num\":1,\"equip\":0}]");
		Menu();
		Run("tap PanelMenu/PanelRight/ViewYell/Grid/yellList(Clone)/SeatLock/BtnGet2", "frames 30", "tap " + Dialog + "/BG/ButtonGet", "frames 10");
		Run("tap " + Dialog + Inner + "/button2", "frames 60");
		Assert.AreEqual(5, me.Int(Api.Key.CoinSum));
		// The gold confirm opens seat "2" on the server, and the dialog's label tells of the new
		// seat.
		Assert.AreEqual(1, Seat("2")["released"]);
		Assert.AreEqual("おうえんせき がふえました！", Label(Dialog + "/text1/label1"));
		Run("tap " + Dialog + "/button", "frames 30");

		string adult = Dialog + "/BG/ScrollView/Grid/otonaStatusPrefab(Clone)";
		// Seat list, sit the adult down, then open that adult's skill list.
		Run("tap PanelMenu/PanelRight/ViewYell/ButtonSeatList", "frames 30", "tap " + adult + "/ButtonSitDown", "frames 10", "tap " + adult + "/ButtonSkillList", "frames 30");
		Run("tap " + Dialog + Inner + "/BG/Sort/SortRareR", "frames 30", "tap " + Dialog + Inner + "/BG/ScrollView/GridR/skillBasePrefab(Clone)", "frames 30");
		Assert.AreEqual("Skill 2", Label(Dialog + Inner + Inner + "/BG/SkillName"));
		// Closed innermost first: the skill detail, then the skill list, then the seat list.
		Run("tap " + Dialog + Inner + Inner + "/BG/ButtonClose", "frames 10", "tap " + Dialog + Inner + "/BG/ButtonClose", "frames 10", "tap " + Dialog + "/BG/ButtonClose", "frames 30");
		Assert.AreEqual("Skill 2", Label("PanelMenu/PanelRight/ViewYell/Grid/yellList(Clone)/SeatActive/LabelSkillName"));

		Run("tap MenuController OnClickToBattle", "frames 60");
		// Only the battle start sends the seat: seat 1 now holds adult 1000 with item 2 at level
		// 2, and the equip flags swap to 0 for item 1 and 1 for item 2.
		Assert.AreEqual(new object[] { 1000, 2, 2 }, new[] { Seat("1")["adult_id"], Seat("1")["item_id"], Seat("1")["level"] });
		Assert.AreEqual("0,1", string.Join(",", ((List<object>)me.Data[Api.Key.AdultCharacter]).Select(a => ((Dictionary<string, object>)a)["equip"])));
	}

	[Test]
	public void TheFirstMenuOfAMissionSetShowsItsNextMissionOnce()
	{
		// Started by hand, not through Menu(), so the notice is still open to be read.
		player.Start();
		Run("frames 900");
		Assert.AreEqual(new[] { "1人目 Rival 1", "Run 500 m" }, new[] { Label(Dialog + "/sheet/missionRival"), Label(Dialog + "/sheet/missionDetail") });
		Run("tap " + Dialog + " OnClickOK", "frames 120");
		// A second start shows no notice.
		Menu();
		Assert.IsNull(Player.Find(Dialog), "told once");
	}

	[Test]
	public void TheWeeklyEventAndDailyMissionsShowTheirMissionsAndRewards()
	{
		Menu();
		Run("tap PanelMenu/PanelLeft/GridMenu/Button2/Button2Mission", "frames 30");
		string rows = Dialog + "/BG/ScrollView/Grid/missionPrefab(Clone)";
		Assert.AreEqual(new[] { "1人目 Rival 1", "100枚", "Run 500 m" }, new[] { Label(rows + "/missionRival"), Label(rows + "/rewardNum"), Label(rows + "/missionDetail") });
		Assert.AreEqual("3人のライバルと勝負しよう！", Label(Dialog + "/BG/note2"));

		// After mission_kind is changed, the game is restarted so that the Menu reads the new
		// value.
		player.ServerState.Data["mission_kind"] = 2;
		Menu();
		Run("tap PanelMenu/PanelLeft/GridMenu/Button2/Button2EventMission", "frames 30");
		string tab = Dialog + "/BG/Box/TabCharacter_2";
		// The label carries its colour tag in the text.
		Assert.AreEqual("[ffcc33]1/2 リーチ", Label(Dialog + "/BG/Box/TabCharacter_1/Tab/LabelBingoCount"));
		// Opens the second tab, then its second bingo square, whose mission and reward are shown
		// below.
		Run("tap " + tab + "/Tab", "frames 5", "tap " + tab + "/TabCharacter/MissionGrid/BingoMount_2", "frames 5");
		Assert.AreEqual("Score 20,000", Label(tab + "/TabCharacter/missionListPrefab(Clone)/MissionCondition"));
		Assert.AreEqual("3こ", Label(tab + "/TabCharacter/Reward/RewardNum"));

		player.ServerState.Data["mission_kind"] = 3;
		Menu();
		Assert.AreEqual("2", Label("PanelMenu/PanelLeft/GridMenu/Button2/Button2Mission/Feed/Label"));
	}

	[Test]
	public void AClosedWeekGivesTheLeagueResultItsRewardAndTheNextClass()
	{
		// Counts whole weeks since 2000-01-03 and subtracts one, so the stored week is the one
		// before the current week; for a day 20 days after that date, 20 / 7 - 1 = 1.
		me.Data["ranking_week"] = (DateTime.UtcNow.Date - new DateTime(2000, 1, 3)).Days / 7 - 1;
		me.Data[Api.Key.HiPoint] = 20000;
		Menu();
		// With the week closed and 20000 points, the result dialog opens by itself at the Menu,
		// offering 300 as its first reward.
		Assert.AreEqual("300", Label(Dialog + "/Reward/Grid/Reward1/list/LabelAmount"));
		Run("tap " + Dialog + "/next_l", "frames 30", "tap " + Dialog + "/ButtonClose", "frames 30");
		Assert.AreEqual("Silver", Label(Dialog + "/ClassBG/Name"));
		Run("tap " + Dialog + "/ButtonOK", "frames 30");
		Assert.AreEqual(2, me.Int("league"));
		// The reward reaches the present box as a single present: item 3001, 300 of it.
		Assert.AreEqual(new object[] { 3001, 300 }, new[] { me.Presents.Single()["item_id"], me.Presents.Single()["item_num"] });

		string ranking = "MenuController/panelLeft/ViewFriend/Ranking";
		// The friend ranking shows the best score with a thousands separator.
		Assert.AreEqual("20,000", Label(ranking + "/RankingList/Grid/1001_Friend/HighPoint"));
		Run("tap " + ranking + "/ButtonDetail", "frames 10");
		Assert.AreEqual("5こ", Label(Dialog + "/BG/ScrollView/Grid/1001_Reward/RewardGrid/rewardPrefab(Clone)/RewardNum"));
		// ButtonClass shows two classes, Silver and Gold, side by side.
		Run("tap " + Dialog + "/BG/ButtonClass", "frames 10");
		Assert.AreEqual(new[] { "Silver", "Gold" }, new[] { Label(Dialog + "/BG/ScrollView/ClassBGBefore/Name"), Label(Dialog + "/BG/ScrollView/ClassBGAfter/Name") });
		Assert.AreEqual("Your class", Label(Dialog + "/BG/ScrollView/ClassBGBefore/Title"), "the title's text from the dictionary of the language chosen");
	}
}
