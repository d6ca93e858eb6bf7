/*
 * Each test runs the game through command strings (tap, frames, back) given to Do, then checks the
 * objects Player.Find reaches by path and EngineHost's scene and quit flag. The Menu's back key
 * closes an open dialog, else opens the Quit dialog; with the lobby tutorial's Help open, back
 * keeps the lobby.
 */
using NUnit.Framework;
using UnityEngine;

// The back key (Android's, Escape) in the Menu and in the battle lobby, with the lobby's battle tutorial, through the Player.
[TestFixture]
public class BackKeyTests : PlayerFixture
{
	[Test]
	public void TheMenusBackKeyClosesTheOpenDialogElseAsksToQuit()
	{
		ToMenu();
		Do("tap MenuController OnClickOption", "frames 30", "back", "frames 60");
		Assert.IsNull(Player.Find("PanelMenu/" + Dialog), "Options closed");
		Do("back", "frames 60");
		const string Quit = "UI Root/" + Dialog;
		Assert.IsNotNull(Player.Find(Quit).GetComponent<Quit>());
		Do("tap \"" + Quit + "/BG/ButtonClose\"", "frames 60");
		Assert.IsNull(Player.Find(Quit));
		Do("back", "frames 60", "tap \"" + Quit + "/BG/ButtonQuit\"");
		Assert.IsTrue(EngineHost.QuitRequested, "the app ends");
	}

	[Test]
	public void TheLobbysBattleTutorialShowsOnTheFirstVisitAndKeepsTheBackKeyFromLeaving()
	{
		ToMenu();
		Do("tap MenuController OnClickToBattle");
		RunTo("Session");
		Do("tap BattleTutorialPanel pushHelpBtn", "frames 30", "back", "frames 60");
		Assert.AreEqual("Session", EngineHost.SceneName);
		Assert.IsNotNull(Player.Find("BattleTutorialPanel/" + Dialog).GetComponent<Help>(), "Help above the tutorial");
		// Once the tutorial is closed, the same key returns to the Menu, and a second visit shows
		// no tutorial.
		Do("tap BattleTutorialPanel pushCloseBtn", "back");
		RunTo("Menu");
		Do("tap MenuController OnClickToBattle");
		RunTo("Session");
		Assert.IsNull(Player.Find("BattleTutorialPanel"), "once only");
	}
}
