using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NUnit.Framework;
using UnityEngine;

// The battle lobby: two Players on one machine, as two phones, meet over the Bluetooth stand-in.
// The host runs in this process, the runner is a second Player program on the same server stand-in.
[TestFixture]
public class BattleTests
{
	const string Lobby = "SessionSceneController/loginPanel/PanelDialog(Clone)/DialogChild";
	GameServer.Server server;
	Player player;
	Process runner;
	readonly StringBuilder runnerOutput = new StringBuilder();
	string host, guest;
	bool joined;

	[SetUp]
	public void SetUp()
	{
		server = GameServer.Server.Start();
		runnerOutput.Clear();
		joined = false;
		host = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid());
		guest = Path.Combine(Path.GetTempPath(), "runner-" + Guid.NewGuid());
		Register(guest, "Bee");
		Register(host, "Kaza");
	}

	[TearDown]
	public void TearDown()
	{
		if (runner != null && !runner.HasExited) runner.Kill();
		player.Dispose();
		server.Dispose();
		foreach (string device in new[] { host, guest }) if (Directory.Exists(device)) Directory.Delete(device, true);
	}

	// a registered player of this device in the Menu (the host's Player stays)
	void Register(string device, string name)
	{
		if (player != null) player.Dispose();
		player = new Player(device, server.Address);
		player.Start();
		server.State.Register(Uuid.Get(), name);
		GamePlayerPrefs.Save(GamePlayerPrefs.Language, "2");
		Do("frames 900", "tap PanelMenu/PanelDialog(Clone)/DialogChild OnClickOK", "frames 120");	// the mission set's notice at its first Menu, closed
		Assert.AreEqual("Menu", EngineHost.SceneName);
	}

	void Do(params string[] commands) { foreach (string c in commands) player.Command(c); }
	void Say(string command) { runner.StandardInput.WriteLine(command); }
	string Heard { get { lock (runnerOutput) return runnerOutput.ToString(); } }

	// runs both Players' frames until the test holds (the transport works in real time); once the runner has joined, it runs the host's
	void Until(Func<bool> test, string what, int frames = 10)
	{
		for (int i = 0; i < 300 && !test(); i++)
		{
			Do("frames " + frames);
			if (runner != null && !joined && !runner.HasExited) Say("frames " + frames);
			Thread.Sleep(50);
		}
		Assert.IsTrue(test(), what + "\n" + Heard);
	}

	// until the runner's tree at the path (printed after this call) shows the pattern (default: the object itself); returns what it printed
	string RunnerShows(string path, string pattern = null)
	{
		int from = Heard.Length;
		Regex shown = new Regex(pattern ?? "^" + Regex.Escape(path.Substring(path.LastIndexOf('/') + 1)) + @" \[", RegexOptions.Multiline);
		Until(() => { Say("tree \"" + path + "\""); Thread.Sleep(100); return shown.IsMatch(Heard.Substring(from)); }, "the runner shows " + path, 120);
		return Heard.Substring(from);
	}
	int RunnerSaw(string line) { return Regex.Matches(Heard, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count; }

	// the host in its lobby, the runner's Player started on the other device and searching
	void HostAndRunnerMeet()
	{
		Do("tap MenuController OnClickToBattle", "frames 300", "tap SessionSceneController pushServerBtn", "frames 10");
		runner = new Process { StartInfo = new ProcessStartInfo("mono", string.Format("\"{0}\" --data \"{1}\" --server {2}",
			typeof(Player).Assembly.Location, guest, server.Address)) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true } };
		runner.OutputDataReceived += (s, e) => { lock (runnerOutput) runnerOutput.AppendLine(e.Data); };
		runner.Start();
		runner.BeginOutputReadLine();
		Say("frames 900");
		Say("tap MenuController OnClickToBattle");
		Say("frames 300");
		Say("tap SessionSceneController pushClientBtn");
		Regex row = new Regex(@"^\s*(Host\S*) \[RunnerUserList\]", RegexOptions.Multiline);
		Until(() => { Say("tree " + Lobby + "/grid"); Thread.Sleep(100); return row.IsMatch(Heard); }, "the runner finds the host");
		StringAssert.Contains("userName [UILabel \"Kaza\"]", Heard);
		Say("tap " + Lobby + "/grid/" + row.Matches(Heard).Cast<Match>().Last().Groups[1].Value + " pushSelectBtn");
		joined = true;
		Until(() => Player.Find(Lobby + "/User1/Ready") != null && Player.Find(Lobby + "/User2/Ready") != null, "the runner joins the host's lobby, both statuses in");
		Assert.AreEqual("Bee", Player.Find(Lobby + "/User2/Name").GetComponent<UILabel>().text);
	}

	[Test]
	public void TwoPlayersMeetInTheLobbyAndTheHostsStartTakesBothToPreBattle()
	{
		Do("tap MenuController OnClickToBattle", "frames 300", "tap SessionSceneController pushPrizeListBtn", "frames 10");
		Assert.AreEqual("1000 medals", Player.Find(Lobby + "/Rank1/Label").GetComponent<UILabel>().text, "the garapon's prizes of the first rank");
		Do("tap " + Lobby + "/ButtonClose", "frames 60", "tap SessionSceneController pushBackBtn", "frames 300");
		HostAndRunnerMeet();
		Do("tap " + Lobby + "/ButtonStart");
		Until(() => EngineHost.SceneName == "PreBattle" && Heard.Contains("[scene] PreBattle"), "both go to PreBattle");
	}

	// A whole battle: missions and ready in PreBattle, three rounds in which each Player runs with the
	// other's moves from the packets, the result with the coupons, the garapon, then the Menu.
	[Test]
	public void TwoPlayersPlayThreeRoundsTurnTheGaraponAndGoBackToTheMenu()
	{
		const string Result = "BattleSceneController/rootUI/BattlePartResult(Clone)", More = "UI Root/GaraponMore(Clone)";
		HostAndRunnerMeet();
		Do("tap " + Lobby + "/ButtonStart");
		var missions = RunnerShows("PreBattleSceneController", @"^  startButton \[");
		StringAssert.IsMatch(@"missionList1 \[\]\s+text \[UILabel ""\d+m", missions, "the host's missions");
		StringAssert.IsMatch(@"missionList2 \[\]\s+text \[UILabel ""\d+m", missions, "the third mission");
		Say("tap PreBattleSceneController PushStartButton");
		Until(() => Player.Find("PreBattleSceneController/startButton") != null, "the runner is ready");
		Do("tap PreBattleSceneController PushStartButton");
		var manager = PlayersManager.instance;
		for (int round = 1; round <= 3; round++)
		{
			Until(() => Player.Find(Result + "/ButtonClose") != null, "round " + round + " ends", 120);
			Assert.Greater(manager.playerControllers.Values.First(p => p.slot == 2).transform.position.x, 10, "the runner's moves reach the host");
			Assert.Greater(manager.missionCounts[2], 0);
			StringAssert.IsMatch(@"^\d+ m$", Player.Find(Result + "/PlayersRanking0/missionCount").GetComponent<UILabel>().text, "the distance in the unit of the mission's unit type");
			foreach (var row in new[] { Player.Find(Result + "/PlayersRanking0"), Player.Find(Result + "/PlayersRanking1") })
				Assert.AreEqual(row.transform.FindChild("userName").GetComponent<UILabel>().text == "Kaza" ? "ico_leader_jp" : "ico_runner_jp", row.transform.FindChild("userType").GetComponent<UISprite>().spriteName, "the host leads");
			Do("tap " + Result + "/ButtonClose");
			StringAssert.Contains("userName [UILabel \"Kaza\"]", RunnerShows(Result, @"^  ButtonClose \["), "the host in the runner's ranking");
			Say("tap " + Result + "/ButtonClose");
			string next = round < 3 ? "[scene] Battle" : "[scene] BattleResult";
			Until(() => RunnerSaw(next) == (round < 3 ? round + 1 : 1), "the runner goes on to " + next);
		}
		Until(() => EngineHost.SceneName == "BattleResult" && Player.Find("BattleTotalResult/grid").transform.childCount == 2, "the host's result");
		foreach (var p in server.State.Players) Assert.AreEqual(1, p.Int(Api.Key.TotalBattle), "BattleFinalHistory");
		// two players: the first takes the third rank's coupons, the second the fourth's (BattleTotalResult.GetGaraponNo)
		int coupons = GameObject.Find("GaraponController").GetComponent<GaraponController>().garaponCoupon;
		Assert.AreEqual(((System.Collections.Generic.Dictionary<string, object>)server.State.Data["battle_coupon"])["rank" + (3 + manager.battleResult.Values.First(b => b.myself).rank)], coupons);
		RunnerShows("BattleTotalResult/grid/ResultUserList(Clone)");
		Say("tap BattleTotalResult CloseResult");
		Do("tap BattleTotalResult CloseResult");
		for (int turn = coupons; turn > 0; turn--)
		{
			Until(() => Player.Find(More) != null, "the garapon offers a turn");
			Do("tap \"" + More + "\" OnClickButton", "frames 1");
		}
		RunnerShows(More);
		Say("tap \"" + More + "\" OnClickButton");
		Until(() => Player.Find("GaraponController/resultDialog") != null, "the host's balls are out");
		RunnerShows("GaraponController/resultDialog");
		Do("tap GaraponController ClickOKButton");
		Say("tap GaraponController ClickOKButton");
		joined = false;	// the session has ended
		Until(() => EngineHost.SceneName == "Menu" && RunnerSaw("[scene] Menu") == 2, "both back in the Menu");
	}

	[Test]
	public void ARunnerThatLeavesTheLobbyGivesTheHostTheDisconnectDialog()
	{
		HostAndRunnerMeet();
		Say("quit");
		Until(() => Player.Find(Lobby) != null && Player.Find(Lobby).GetComponent<DialogBase>() is SessionDisConnect, "the host is told");
		Assert.AreEqual(SessionStatus.BeforeSession, GameObject.Find("SessionController").GetComponent<SessionController>().status);
	}
}

// The battle's ranking (BattlePartResult.CalcResult), as the last round's close runs it on a runner.
[TestFixture]
public class BattleRankingTests
{
	[Test]
	public void TheRoundsStampsAreSummedEqualSumsShareARankAndAPlayerWhoLeftIsNotRanked()
	{
		using (new Player(Path.GetTempPath(), "http://127.0.0.1:1"))	// the Player's tables; no request is sent
		{
			var manager = PlayersManager.instance;
			manager.myStatus = new StatusInfo("b", 1, 1, "20", null, "0", "0");
			var data = manager.btlMissionData = new BattleMissionData { missionMaxCount = 3, missionNowCount = 2 };
			// each round's stamps of slots 1 to 4 (4 for the first, 1 for the fourth); slot 3 has left before the third round
			int[][] stamps = { new[] { 4, 3, 2, 1 }, new[] { 2, 3, 4, 1 }, new[] { 4, 4, 0, 2 } };
			for (int round = 0; round < 3; round++)
			{
				for (int slot = 1; slot <= 4; slot++)
					if (stamps[round][slot - 1] > 0) data.setPlayerData(slot, 4 - stamps[round][slot - 1], stamps[round][slot - 1], 0, "P" + slot, 1, "abcd".Substring(slot - 1, 1), (10 * slot).ToString());
				data.setBattleResult(round);
				data.initPlayerDatas();
			}
			manager.disConnectedSlot.Add(3);
			var result = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Dialog/Battle/BattlePartResult"))).GetComponent<BattlePartResult>();
			typeof(BattlePartResult).GetField("session", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(result, new GameObject("SessionController").AddComponent<SessionController>());	// as Initialize finds it
			result.PartResultEnd(null);

			CollectionAssert.AreEquivalent(new[] { 1, 2, 4 }, manager.battleResult.Keys);
			Assert.AreEqual(new[] { 0, 0, 2 }, new[] { 1, 2, 4 }.Select(s => manager.battleResult[s].rank).ToArray());
			Assert.AreEqual(new[] { 10, 10, 4 }, new[] { 1, 2, 4 }.Select(s => manager.battleResult[s].stampNum).ToArray());
			Assert.IsTrue(manager.battleResult[2].myself);
		}
	}
}
