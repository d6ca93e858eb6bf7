using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

// A Player on a fresh device against its own server stand-in, with what it prints kept for the test to read.
public abstract class PlayerFixture
{
	protected const string Dialog = "PanelDialog(Clone)/DialogChild";
	protected GameServer.Server server;
	protected Player player;
	protected string device;
	protected StringWriter output;
	TextWriter console;

	[SetUp]
	public void SetUp()
	{
		server = GameServer.Server.Start();
		device = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid());
		console = Console.Out;
		Console.SetOut(output = new StringWriter());
	}

	[TearDown]
	public void TearDown()
	{
		if (player != null) player.Dispose();
		server.Dispose();
		Console.SetOut(console);
		if (Directory.Exists(device)) Directory.Delete(device, true);
	}

	protected string[] Scenes() { return output.ToString().Split('\n').Where(l => l.StartsWith("[scene] ")).Select(l => l.Substring(8).Trim()).ToArray(); }
	protected void Do(params string[] commands) { foreach (string c in commands) player.Command(c); }
	protected void RunTo(string scene)
	{
		for (int i = 0; i < 200 && EngineHost.SceneName != scene; i++) Do("frames 10");
		Do("frames 300");
		Assert.AreEqual(scene, EngineHost.SceneName, output.ToString());
	}
	// a registered player of this device (the first time), in the Menu
	protected void ToMenu()
	{
		if (player != null) player.Dispose();
		player = new Player(device, server.Address);
		player.Start();
		if (server.State.Players.Count == 0) server.State.Register(Uuid.Get(), "Kaza");
		GamePlayerPrefs.Save(GamePlayerPrefs.Language, "2");
		RunTo("Menu");
		CloseMissionNotice();
	}
	protected void CloseMissionNotice() { Do("tap PanelMenu/" + Dialog + " OnClickOK", "frames 120"); }	// the mission set's notice at its first Menu, closed
	protected string Label(string path) { return Player.Find(path).GetComponent<UILabel>().text; }
}
