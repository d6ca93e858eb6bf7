// The social menu jobs against the server stand-in, driven through the Player's commands:
// presents, friends, codes, options, data migration, video ads, error dialogs, debug screens.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Each test gets its own server and state from SetUp, and TearDown disposes the Player, the server
/// and the device directory, so a test must reach Start, usually through Menu, before it ends.
/// </summary>
[TestFixture]
public class SocialTests
{
	/// <summary>
	/// "PanelMenu/" is 10 characters, so Dialog.Substring(10) is "PanelDialog(Clone)/DialogChild",
	/// and Dialog + "/" + Dialog.Substring(10) addresses a dialog opened inside the first one.
	/// </summary>
	const string Dialog = "PanelMenu/PanelDialog(Clone)/DialogChild";
	GameServer.Server server;
	GameServer.ServerState state;
	/// <summary>
	/// Registered without a device id; Start(mine: true) gives it the new device's id, so that
	/// device's login finds this player.
	/// </summary>
	GameServer.Player me;
	/// <summary>
	/// Null until the first Start; TearDown disposes it without a null check.
	/// </summary>
	Player player;
	/// <summary>
	/// The temporary directory of the current Player; it is replaced on each Start and deleted
	/// recursively when replaced and in TearDown.
	/// </summary>
	string device;

	[SetUp]
	public void SetUp()
	{
		server = GameServer.Server.Start();
		state = server.State;
		me = state.Register(null, "Alice");
	}

	[TearDown]
	public void TearDown()
	{
		player.Dispose();
		server.Dispose();
		Directory.Delete(device, true);
		// NUnit reuses the fixture instance, so without this the next test's first Start would
		// dispose this player again and delete its already-deleted directory, which throws.
		player = null;
	}

	// Starts the game on a device of its own, a debug build or not, at the Title; me is its player, or nobody.
	void Start(bool debugBuild = false, bool mine = true)
	{
		// A second Start in one test replaces the running game and removes its directory, so the
		// new Player is a fresh install with nothing saved.
		if (player != null) { player.Dispose(); Directory.Delete(device, true); }
		device = Path.Combine(Path.GetTempPath(), "social-" + Guid.NewGuid());
		player = new Player(device, server.Address, debugBuild);
		// Language 2 is saved for the new device before the game starts; the options test expects
		// it at the end of the news URL.
		GamePlayerPrefs.Save(GamePlayerPrefs.Language, "2");
		// With mine false, me keeps its old id, the new device is unknown to the server, and the
		// game stops at UserRegist, as the migration test checks.
		if (mine) me.Uuid = Uuid.GetNew();
		player.Start();
	}

	// The game started and at the Menu; the state arranged so far is what the menu shows.
	void Menu(bool debugBuild = false)
	{
		Start(debugBuild);
		Run("frames 900", "tap " + Dialog + " OnClickOK", "frames 120");	// the mission set's notice at its first Menu, closed
		Assert.AreEqual("Menu", EngineHost.SceneName);
	}

	string Run(params string[] commands)
	{
		// Commands run in order, and their outputs are joined with newlines so one Contains check
		// can search all of them.
		return string.Join("\n", commands.Select(player.Command));
	}

	[Test]
	public void PresentsAreTakenOnceAndFriendRequestsAnswered()
	{
		var bob = state.Register("bob-device", "Bob");
		var carol = state.Register("carol-device", "Carol");
		// The gifts sit in this order, and each receive taps the first row left in the list: first
		// 50 of 3001, checked as medal 1050.
		state.Give(me, 3001, 50, "A gift");
		state.Give(me, 2001, 3, "Another gift");
		state.Give(me, 8001, 10, "Misae tension");
		me.Data[Api.Key.BargainTotalPoint] = 100;	// the day's maximum, reached today
		// The switch time is an hour ahead, so today's total of 100 still counts, and the Misae
		// tension present is refused further down.
		me.Data[Api.Key.BargainDailySwitchUnixTime] = GameServer.ServerState.Now + 3600;
		me.Data["bargain_point_count"] = new System.Collections.Generic.Dictionary<string, object>();
		Befriend(me, bob);
		Befriend(me, carol);
		state.Friendships.ForEach(f => f["status"] = (int)f["owner_user_id"] == me.UserId ? 2 : 1);	// their requests, not answered yet
		Menu();
		Run("tap MenuController OnClickPresent", "frames 60");
		Run("tap " + Dialog + "/BG/InnerBG/ScrollView/GridList/presentListPrefab(Clone)/ButtonReceive", "frames 60");
		Assert.AreEqual(1050, me.Int("medal"));
		// The client's list still shows this row, while the server no longer has it.
		me.Presents.RemoveAt(0);	// the gold taken meanwhile, on another device: its row goes
		Run("tap " + Dialog + "/BG/InnerBG/ScrollView/GridList/presentListPrefab(Clone)/ButtonReceive", "frames 60");
		Assert.AreEqual(10, me.Int("coin_give"));
		StringAssert.Contains("Misae tension", Run("tree " + Dialog + "/BG/InnerBG/ScrollView/GridList/presentListPrefab(Clone)/Label1"));
		Run("tap " + Dialog + "/BG/InnerBG/ScrollView/GridList/presentListPrefab(Clone)/ButtonReceive", "frames 60");
		StringAssert.Contains("今日はこれ以上みさえテンションを", Run("tree " + Dialog + "/" + Dialog.Substring(10) + "/BG/Label11"));
		// Three were given; one was received, one removed, and the refused Misae tension present
		// stays.
		Assert.AreEqual(1, me.Presents.Count);
		// The refusal is a dialog inside the present box and must be closed before the friend tab
		// is tapped.
		Run("tap " + Dialog + "/" + Dialog.Substring(10) + "/button", "frames 30");

		Run("tap " + Dialog + "/BG/InnerBG/ButtonFriend", "frames 60");
		string rows = Dialog + "/BG/InnerBG/ScrollView/GridList/listFriendBase(Clone)";
		string result = Dialog + "/BG/InnerBG/" + Dialog.Substring(10) + "/BG";
		// The first row is Bob's, the first to be registered; accepting it makes both of his rows
		// status 3.
		Run("tap " + rows + "/ButtonRegist", "frames 30", "tap " + result + "/ButtonOk", "frames 60");
		StringAssert.Contains("ともだち承認しました！", Run("tree " + result + "/LabelResultText"));
		Assert.AreEqual(new[] { 3, 3 }, new[] { Status(me, bob), Status(bob, me) });
		// The next first row is Carol's; refusing removes both rows, and Status reads a missing
		// row as 0.
		Run("tap " + result + "/ButtonClose", "frames 30", "tap " + rows + "/ButtonRefuse", "frames 60");
		Assert.AreEqual(new[] { 0, 0 }, new[] { Status(me, carol), Status(carol, me) });
	}

	// Two players are friends, as the server keeps it: a row for each with status 3.
	void Befriend(GameServer.Player a, GameServer.Player b)
	{
		// Ids come from the current Count, so on an empty list the first call adds ids 1 and 2,
		// and later rows stay unique.
		foreach (var pair in new[] { new[] { a, b }, new[] { b, a } })
			state.Friendships.Add(new System.Collections.Generic.Dictionary<string, object> { { "id", state.Friendships.Count + 1 }, { "owner_user_id", pair[0].UserId },
				{ "friend_user_id", pair[1].UserId }, { "status", 3 }, { "send_open_at", "2000-01-01 00:00:00" }, { "created_at", "2000-01-01 00:00:00" }, { "updated_at", "2000-01-01 00:00:00" } });
	}

	int Status(GameServer.Player owner, GameServer.Player other)
	{
		var row = state.Friendships.Find(f => (int)f["owner_user_id"] == owner.UserId && (int)f["friend_user_id"] == other.UserId);
		// Status is stored as a boxed int; 0 stands for no row, which is how refused or deleted
		// friendships show up.
		return row == null ? 0 : Convert.ToInt32(row["status"]);
	}

	[Test]
	public void FriendsAreFoundRequestedAndSentBags()
	{
		var bob = state.Register("bob-device", "Bob");
		var carol = state.Register("carol-device", "Carol");
		var dave = state.Register("dave-device", "Dave");
		Befriend(me, bob);
		Befriend(me, dave);
		Menu();
		string list = "MenuController/panelLeft/ViewFriend/Friend/FriendList/Grid/";	// with the misae tension on, search is its last row
		// It returns the tree of the not-found panel, which holds the refusal text when no player
		// matches.
		Func<string, string> search = text => Run("tap MenuController/panelLeft/TabsNormal/ButtonTabFriend", "frames 60",
			"type " + list + "992_Search/InputSearch " + text, "tap " + list + "992_Search/ButtonSearch", "frames 60", "tree " + Dialog + "/BG/NotFoundBG");
		StringAssert.Contains("ともだち申請できる相手がみつかりません", search("99999999"));
		Run("tap " + Dialog + "/BG/ButtonClose", "frames 30");

		// Carol is not yet a friend, so the search lists her with a request button.
		search("Carol");
		Run("tap " + Dialog + "/BG/ScrollView/GridList/listFriendBase(Clone)/ButtonRegist", "frames 60");
		Run("tap " + Dialog + "/BG/ButtonApply", "frames 120");
		StringAssert.Contains("ともだち申請しました！", Run("tree " + Dialog + "/BG/LabelResultText"));
		// A request leaves status 1 on the sender's row and 2 on the receiver's row.
		Assert.AreEqual(new[] { 1, 2 }, new[] { Status(me, carol), Status(carol, me) });

		// The first friend row is Bob's; his bag button sends him one present of item 1001.
		Run("tap " + list + "100_Friend/BagButton", "frames 60");
		Assert.AreEqual(1001, bob.Presents.Single()["item_id"]);
		StringAssert.Contains("あと", Run("tree " + list + "100_Friend/BagButton/Label1"));
		Run("tap MenuController/panelLeft/ViewFriend/Friend/ButtonSendAll", "frames 60");
		// Send-all adds one present to Dave and none to Bob, who has already been sent one.
		Assert.AreEqual(new[] { 1, 1 }, new[] { bob.Presents.Count, dave.Presents.Count });
		// Tapping the row opens its detail dialog, and deleting there removes both of Bob's rows.
		Run("tap " + list + "100_Friend", "frames 60", "tap " + Dialog + "/BG/ButtonDelete", "frames 60");
		Assert.AreEqual(new[] { 0, 0 }, new[] { Status(me, bob), Status(bob, me) });
	}

	[Test]
	public void InviteAndSerialCodesGiveTheirPresentsOnce()
	{
		var bob = state.Register("bob-device", "Bob");
		Menu();
		Func<string> invite = () => Run("tap MenuController/panelLeft/TabsNormal/ButtonTabFriend", "frames 60", "tap MenuController/panelLeft/ViewFriend/Friend/FriendList/Grid/991_Invite/ButtonInvite", "frames 30");
		invite();
		ClipBoard.text = null;
		Run("tap " + Dialog + " SendCodeToClipBoard");
		Assert.AreEqual(me.Data["player_id"].ToString(), ClipBoard.text);
		// Bob's player_id used as an invite code gives each of them one 2001 present and makes
		// them friends at once, with no request step.
		Run("type " + Dialog + "/BG/Input " + bob.Data["player_id"], "tap " + Dialog + "/BG/ButtonSend", "frames 120");
		Assert.AreEqual(new[] { 2001, 2001 }, new[] { me.Presents.Single()["item_id"], bob.Presents.Single()["item_id"] });
		Assert.AreEqual(3, Status(me, bob));

		Func<string, string> serial = code =>
		{
			if (Player.Find(Dialog + "/BG/Input") == null)	// the reward's notice closed, from the friend list
			{
				Run("tap " + Dialog + "/BG/ButtonOK", "frames 30");
				invite();
				Run("tap " + Dialog + "/BG/ButtonSerial", "frames 30");
			}
			// Invalid and reused codes write their notices into InputError, so the tree of that
			// label is returned.
			return Run("type " + Dialog + "/BG/Input " + code, "tap " + Dialog + "/BG/ButtonSend", "frames 120", "tree " + Dialog + "/BG/InputError");
		};
		StringAssert.Contains("※このシリアルコードは無効です", serial("NOSUCHCODE"));
		serial("SERIAL1");
		Assert.AreEqual(3001, me.Presents.Last()["item_id"]);
		// The same code a second time gives the already-used notice instead of a present.
		StringAssert.Contains("※シリアルコードは既に入力済みです", serial("SERIAL1"));
	}

	[Test]
	public void OptionsSetPushAndSoundAndReplayTheTutorial()
	{
		Menu();
		Run("tap MenuController OnClickOption", "frames 30", "tap " + Dialog + " OnClickPushCheck", "frames 60");
		// The push switch is saved on the server, so its value is read from me.
		Assert.AreEqual(0, me.Int("push_ok"));
		Run("tap " + Dialog + " OnClickConfigurationButton", "frames 30", "tap " + Dialog + "/" + Dialog.Substring(10) + " OnClickBgmCheck");
		// The sound switch is kept only in the device's prefs, not on the server.
		Assert.AreEqual("0", GamePlayerPrefs.Get("soundCheck"));
		Run("tap " + Dialog + "/" + Dialog.Substring(10) + " OnClickClose", "frames 30");
		ClipBoard.text = null;
		// The log screen's copy button puts the player_id on the clipboard, and the option button
		// goes back to the options.
		Run("tap " + Dialog + " OnClickLogButton", "frames 30", "tap " + Dialog + "/ButtonCopy", "tap " + Dialog + " OnClickOptionButton", "frames 30");
		Assert.AreEqual(me.Data["player_id"].ToString(), ClipBoard.text);
		Run("tap " + Dialog + " OnClickInfoButton", "frames 30");
		StringAssert.EndsWith("/news.php?lang=2", Player.Find(Dialog + "/" + Dialog.Substring(10) + "/WebViewObject").GetComponent<WebViewObject>().url, "the news page in its web view");
		Run("tap " + Dialog + "/" + Dialog.Substring(10) + " OnClickClose", "frames 30");
		// The tutorial's normal run leaves the Menu for the Tutorial scene.
		Run("tap " + Dialog + " OnClickTutorialButton", "frames 30", "tap " + Dialog + "/" + Dialog.Substring(10) + " OnClickNormalRun", "frames 120");
		Assert.AreEqual("Tutorial", EngineHost.SceneName);
	}

	[Test]
	public void DataMovesToAnotherDeviceByItsCodeOrTheRalbenorId()
	{
		Menu();
		Run("tap MenuController OnClickOption", "frames 30", "tap " + Dialog + "/ButtonL10n/migraButton", "frames 30");
		string top = Dialog + "/" + Dialog.Substring(10);
		// The output button issues a migration code, which is shown in a dialog nested inside the
		// migration dialog.
		Run("tap " + top + "/BG/inner/Btn/OutputButton", "frames 60");
		string code = Player.Find(top + "/" + Dialog.Substring(10) + "/BG/inner/Code/LabelCode").GetComponent<UILabel>().text;

		// A fresh device that is not me arrives at UserRegist, where the code is entered.
		Start(mine: false);
		Run("frames 600");
		Assert.AreEqual("UserRegist", EngineHost.SceneName);
		// Paths with spaces are quoted for the typed commands.
		string input = "\"UI Root/Camera/Anchor/PanelMain/PanelDialog(Clone)/DialogChild/BG/", result = "\"UI Root/Camera/Anchor/PanelDialog(Clone)/DialogChild/BG";
		// A wrong code, then the real one, go through the same steps.
		foreach (string typed in new[] { "00000000", code })
			Run("tap UserRegistController OnClickRalbenorLoginButton", "frames 30", "type " + input + "inner/Code/Input\" " + typed, "tap " + input + "Btn/BtnOK\"", "frames 60");
		StringAssert.Contains("そのひきつぎコードは存在しないか", Run("tree " + result + "/inner/Label1\""));
		Run("tap " + result + "/BtnOK\"", "frames 30", "tap " + result + "/Btn/BtnOK\"", "frames 600");
		Assert.AreEqual("Menu", EngineHost.SceneName);
		// The migration moves me onto the new device: its id becomes me.Uuid.
		Assert.AreEqual(Uuid.Get(), me.Uuid);

		var bob = state.Register("bob-device", "Bob");
		bob.Data[Api.Key.RalbenorID] = "R-1";
		Run("ralbenor R-1", "send GameData UpdateRalbenorId R-1", "frames 600");	// signed in on the Ralbenor pages, which call back into the app
		// Signing in with Bob's Ralbenor ID switches the device to Bob, and me no longer has a
		// device id.
		Assert.AreEqual(new[] { null, Uuid.Get() }, new[] { me.Uuid, bob.Uuid });
		StringAssert.Contains("Bob", Run("tree ViewCharacter/LabelUserName"));
	}

	[Test]
	public void AFreshInstallOpenedFromTheRalbenorPagesTakesThePlayerOfTheIdItSignedInWith()
	{
		Menu();
		Run("ralbenor R-1");	// the first sign-in on the Ralbenor pages gives the player its Ralbenor ID
		Start(mine: false);
		Run("send GameData SetRalbenorId R-1", "frames 900");	// the app opened with the ID, but not signed in on this device
		Assert.AreEqual("UserRegist", EngineHost.SceneName);
		Start(mine: false);
		string thrown = null;
		// Keeps the text of the last exception logged; other log types leave it unchanged.
		Application.LogCallback log = (text, stack, type) => thrown = type == LogType.Exception ? text : thrown;
		Application.logMessageReceived += log;
		Run("ralbenor R-1", "send GameData SetRalbenorId R-1", "frames 900");	// the app started by the call, before its own login
		Application.logMessageReceived -= log;
		// The third install reaches the Menu as me, with no exception logged on the way.
		Assert.AreEqual(new object[] { "Menu", Uuid.Get(), null }, new object[] { EngineHost.SceneName, me.Uuid, thrown });
	}

	[Test]
	public void AWatchedVideoPutsItsRewardInThePresentBoxUpToTheDaysLimit()
	{
		// One video a day: the first watch is rewarded, and the second attempt is refused.
		state.Data["video_ad_limit"] = 1;
		Menu();
		Run("frames 400", "tap MenuController OnClickInvite", "frames 60");
		// The remaining count is shown before the video is watched.
		StringAssert.Contains("1", Run("tree " + Dialog + "/BG/innerBG/Label2"));
		Run("tap " + Dialog + "/BG/ButtonOk", "frames 120");
		// The reward goes to the present box, 100 of item 3001, and is not applied directly.
		Assert.AreEqual(new[] { 3001, 100 }, new[] { me.Presents.Single()["item_id"], me.Presents.Single()["item_num"] });
		StringAssert.Contains("プレゼントをゲットしたゾ！", Run("tree " + Dialog + "/BG/innerBG/Label1"));
		Run("tap " + Dialog + "/BG/ButtonOk", "frames 400", "tap MenuController OnClickInvite", "frames 60");
		StringAssert.Contains("今日はもう見れるどうががないゾ！", Run("tree " + Dialog + "/BG/innerBG/Label1"));
	}

	[Test]
	public void TheServersStateOpensTheErrorDialogs()
	{
		Menu();
		// It returns the whole menu's tree, so whichever error dialog opens can be found in it.
		Func<string> push = () => Run("tap MenuController OnClickOption", "frames 30", "tap " + Dialog + " OnClickPushCheck", "frames 60", "tree PanelMenu");
		string error = Dialog + "/" + Dialog.Substring(10);	// on the options dialog that sent the request
		state.Maintenance = "Back at noon";
		StringAssert.Contains("Back at noon", push());
		state.Maintenance = null;
		// Once the maintenance flag is cleared, retrying goes back to the Menu.
		Run("tap " + error + "/BG/ButtonRetry", "frames 600");
		Assert.AreEqual("Menu", EngineHost.SceneName);

		me.Banned = true;
		StringAssert.Contains("DialogChild [AccountBanned]", push());
		me.Banned = false;
		Run("tap " + error + "/ButtonRetry", "frames 60");
		Assert.AreEqual(1, me.Int("push_ok"));	// sent again (switched off during the maintenance, on again now)

		WWW.serverAddress = "http://127.0.0.1:9";	// no answer: the time-out dialog, code 500
		StringAssert.Contains("ErrorCode [UILabel \"500\"]", push());
		WWW.serverAddress = server.Address;
		Run("tap " + error + "/ButtonRetry", "frames 60");
		// This retry's request switches it off again.
		Assert.AreEqual(0, me.Int("push_ok"));

		state.Today = state.Today.AddDays(1);
		StringAssert.Contains("日付が変わりました", push());
		Run("tap " + error + "/ButtonClose", "frames 600");
		// Closing the day-change dialog logs in again, which records the new day on me.
		Assert.AreEqual(new object[] { "Menu", state.Today }, new object[] { EngineHost.SceneName, me.LoginDay });
	}

	[Test]
	public void TheDebugScreensChangeThePlayersDataInADebugBuild()
	{
		Menu(debugBuild: true);
		Run("tap MenuController OnClickDebug", "frames 30", "tap " + Dialog + "/BG/Page2", "frames 30");
		// The commands' output is written to the progress log.
		TestContext.Progress.WriteLine(Run("type " + Dialog + "/UserRank/Input 7", "tap " + Dialog + "/UserRank/Update", "frames 600"));
		Assert.AreEqual(7, me.Int("level"));
		Assert.AreEqual("Menu", EngineHost.SceneName);
		Run("tap MenuController OnClickDebug", "frames 30", "tap " + Dialog + "/BG/Page2", "frames 30", "tap " + Dialog + "/EventMission/MC1", "frames 600");
		Assert.AreEqual(1, me.Int("bingo_count"));	// the first rival's second mission: all of its missions cleared
	}

	[Test]
	public void TheAdultsThatTheDebugScreenGivesTakeASkillAndASeatAndGoToTheBattle()
	{
		state.Data["adult_enable"] = 1;	// the Player's --set adult_enable=1
		Menu(debugBuild: true);
		// Page 3 adds adults with the typed value 1; the server must have adult_enable set.
		Run("tap MenuController OnClickDebug", "frames 30", "tap " + Dialog + "/BG/Page3", "frames 30", "type " + Dialog + "/AddAllAdult/Input 1", "tap " + Dialog + "/AddAllAdult/Update", "frames 600");
		string adult = Dialog + "/BG/ScrollView/Grid/otonaStatusPrefab(Clone)", skills = Dialog + "/" + Dialog.Substring(10);
		// Seat list, then the first adult's skill list, then its first skill's detail.
		Run("tap PanelMenu/PanelRight/ViewYell/ButtonSeatList", "frames 30", "tap " + adult + "/ButtonSkillList", "frames 30", "tap " + skills + "/BG/ScrollView/GridN/skillBasePrefab(Clone)", "frames 30");
		StringAssert.Contains("Sweets score up", Run("tree " + skills + "/" + Dialog.Substring(10) + "/BG/EffectTab"));
		// The nested dialogs close from the innermost out; then the adult takes a seat and the
		// seat list closes.
		Run("tap " + skills + "/" + Dialog.Substring(10) + "/BG/ButtonClose", "frames 10", "tap " + skills + "/BG/ButtonClose", "frames 10", "tap " + adult + "/ButtonSitDown", "frames 10", "tap " + Dialog + "/BG/ButtonClose", "frames 30");
		Run("tap MenuController OnClickToBattle", "frames 60");
		var seat = (Dictionary<string, object>)((Dictionary<string, object>)me.Data[Api.Key.YellSeat])["1"];
		// The battle scene opens with adult 1000 and item 1 in seat 1.
		Assert.AreEqual(new object[] { "Session", 1000, 1 }, new object[] { EngineHost.SceneName, seat["adult_id"], seat["item_id"] });
	}
}
