/*
 * Drives the game's start on one device directory that the fixture provides: first registration,
 * refused nicknames, a returning login with changed asset bundles, and the language and tutorial
 * runs from the options. Start replaces the running Player on that same directory, so saved ids
 * and prefs carry over, and it clears the captured output, so the scene list checked after a
 * second Start holds only that run. Returning registers the device's id on the server after Start
 * and before any frames run, so the first login finds a known player.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

// The start of the game, driven through the Player's typed commands against the server stand-in.
[TestFixture]
public class StartTests : PlayerFixture
{
	/// <summary>
	/// A second run of the first test goes straight from Title to Menu, because the device keeps
	/// the registration.
	/// </summary>
	void Start() { if (player != null) player.Dispose(); output.GetStringBuilder().Clear(); player = new Player(device, server.Address); player.Start(); }

	// Language, terms and nickname, up to the confirmation dialog.
	void RegisterUpToConfirm(string name)
	{
		Start();
		RunTo("LanguageSelect");
		Do("tap LanguageSelect/BG/LanguageButton/EnglishBtn", "tap PanelMain/" + Dialog + "/BG/ButtonOk");
		RunTo("UserRegist");
		Do("drag ScrollViewController 500", "frames 1", "tap UserRegistController OnClickAgree");
		// With an empty name the typed text is empty, and submitting shows the empty-name alert.
		Do("type \"UserRegistController/Regist/BG/2D Sprite/InputName\" " + name, "tap UserRegistController OnSubmitRegist", "frames 10");
	}

	[Test]
	public void ANewPlayerRegistersAndReachesTheMenuThenStartsThere()
	{
		RegisterUpToConfirm("Tester");
		Assert.AreEqual("Tester", Label("LabelInputName"));
		Do("tap \"UI Root/Camera/Anchor/PanelMain/" + Dialog + "/ButtonOk\"");
		RunTo("Tutorial");
		Do("tap SkipController OnClickSkipToMenu");
		RunTo("Menu");
		// UserRegist comes before and after LanguageSelect, and Download runs between the Tutorial
		// and the Menu.
		CollectionAssert.AreEqual(new[] { "Title", "UserRegist", "LanguageSelect", "UserRegist", "Tutorial", "Download", "Menu" }, Scenes());
		Assert.AreEqual("Tester", server.State.Players.Single().Data[Api.Key.Nickname]);

		Start();
		RunTo("Menu");
		CollectionAssert.AreEqual(new[] { "Title", "Menu" }, Scenes());
	}

	[Test]
	public void AnEmptyOrRejectedNicknameIsRefused()
	{
		RegisterUpToConfirm("");
		Assert.AreEqual("※なまえがはいってないゾ！", Label("NgWordAlert"));
		// Going back twice and submitting again still has an empty name, so the same alert shows.
		Do("tap UserRegistController OnClickBack", "tap UserRegistController OnClickBack", "tap UserRegistController OnSubmitRegist", "frames 10");
		Assert.AreEqual("※なまえがはいってないゾ！", Label("NgWordAlert"), "back twice, then the empty name again");
		Do("type \"UserRegistController/Regist/BG/2D Sprite/InputName\" my ngword", "tap UserRegistController OnSubmitRegist", "frames 10");
		Assert.AreEqual("※そのなまえはつかえないゾ！", Label("NgWordAlert"));
		Assert.IsNull(Player.Find("UI Root/Camera/Anchor/PanelMain/" + Dialog));
		Assert.AreEqual("UserRegist", EngineHost.SceneName);
		// A refused name opens no confirmation dialog, keeps the scene, and registers nobody.
		Assert.IsEmpty(server.State.Players);
	}

	// A registered player on this device: the server knows it, the device keeps its id and language.
	void Returning()
	{
		Start();
		// Uuid.Get() is read after Start, so the registered id is the new device's own.
		server.State.Register(Uuid.Get(), "Kaza");
		GamePlayerPrefs.Save(GamePlayerPrefs.Language, "2");
	}

	[Test]
	public void AReturningPlayerLogsInToTheMenuAndDownloadsWhenTheAssetListChanged()
	{
		Returning();
		RunTo("Menu");
		CollectionAssert.AreEqual(new[] { "Title", "Menu" }, Scenes());
		Assert.AreEqual("Kaza", GameData.userData.GetString(Api.Key.Nickname));

		var bundles = (System.Collections.Generic.List<object>)server.State.MasterData["asset_bundle_version"];
		bundles.Add(new System.Collections.Generic.Dictionary<string, object> { { "type_id", 10 }, { "no", 9 }, { "download_type", 1 }, { "bundle_name", "stg09" }, { "version", 1 }, { "priority", 1 }, { "checksum_android", 0 } });
		// Bumping player1 to version 2 must force it to download again.
		bundles.Cast<System.Collections.Generic.Dictionary<string, object>>().Single(b => (string)b["bundle_name"] == "player1")["version"] = 2;	// the equipped costume's
		string costume = System.IO.Path.Combine(Application.temporaryCachePath, "player1.ab");
		// The old date lets the later write time show a new download.
		System.IO.File.SetLastWriteTimeUtc(costume, new System.DateTime(2000, 1, 1));
		Start();
		RunTo("Menu");
		CollectionAssert.AreEqual(new[] { "Title", "Menu" }, Scenes());
		// The added bundle is named in the pref for download type 1.
		StringAssert.Contains("stg09", GamePlayerPrefs.Get(GamePlayerPrefs.AssetBundleDownloadType1));
		Assert.Greater(System.IO.File.GetLastWriteTimeUtc(costume).Year, 2000);	// downloaded again, not read from the old file
	}

	[Test]
	public void TheLanguageChosenInTheOptionsComesBackThroughTheTitle()
	{
		Returning();
		RunTo("Menu");
		CloseMissionNotice();
		Do("tap MenuController OnClickOption", "frames 5", "tap PanelMenu/" + Dialog + "/ButtonL10n/langButton", "frames 5");
		Do("tap PanelMenu/" + Dialog + "/" + Dialog + "/BG/LanguageButton/EspanolBtn", "frames 5", "tap PanelMenu/" + Dialog + "/BG/ButtonOk");
		RunTo("Menu");
		CollectionAssert.AreEqual(new[] { "Title", "Menu", "Title", "Menu" }, Scenes());
		// The stored language is Lang.Es as its number.
		Assert.AreEqual(((int)LanguageSelectBase.Lang.Es).ToString(), GamePlayerPrefs.Get(GamePlayerPrefs.Language));
	}

	[Test]
	public void TheTutorialFromTheOptionsGoesBackToTheMenu()
	{
		Returning();
		RunTo("Menu");
		CloseMissionNotice();
		Do("tap MenuController OnClickOption", "frames 5", "tap PanelMenu/" + Dialog + " OnClickTutorialButton", "frames 5");
		// The tutorial choice is a dialog inside the options dialog.
		Do("tap PanelMenu/" + Dialog + "/" + Dialog + " OnClickNormalRun");
		RunTo("Tutorial");
		Do("tap SkipController OnClickSkipToMenu");
		RunTo("Menu");
		CollectionAssert.AreEqual(new[] { "Title", "Menu", "Tutorial", "Menu" }, Scenes());
	}
}
