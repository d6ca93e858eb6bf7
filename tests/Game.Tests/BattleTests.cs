using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NUnit.Framework;
using UnityEngine;

// The battle lobby (job 29): two Players on one machine, as two phones, meet over the Bluetooth stand-in.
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

	[SetUp]
	public void SetUp()
	{
		server = GameServer.Server.Start();
		runnerOutput.Clear();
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

	// runs both Players' frames until the test holds (the transport works in real time)
	void Until(Func<bool> test, string what)
	{
		for (int i = 0; i < 300 && !test(); i++)
		{
			Do("frames 10");
			if (runner != null && !runner.HasExited) Say("frames 10");
			Thread.Sleep(50);
		}
		Assert.IsTrue(test(), what + "\n" + Heard);
	}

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

	[Test]
	public void ARunnerThatLeavesTheLobbyGivesTheHostTheDisconnectDialog()
	{
		HostAndRunnerMeet();
		Say("quit");
		Until(() => Player.Find(Lobby) != null && Player.Find(Lobby).GetComponent<DialogBase>() is SessionDisConnect, "the host is told");
		Assert.AreEqual(SessionStatus.BeforeSession, GameObject.Find("SessionController").GetComponent<SessionController>().status);
	}
}
