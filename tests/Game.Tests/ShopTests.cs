/*
 * Each test starts a GameServer and a Player on its own device directory and registers the
 * server-side record `me`. Tests change `me` before any frames run, then tap through menu dialogs
 * by path and check what the server holds afterwards, such as gold balls, medals, card levels and
 * presents, along with the labels shown. Dialogs are named by the class of their DialogBase
 * component, and nested ones by appending Inner to the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

// The menu hub, its start-of-session pop-ups, the costume gacha, the bargain, the gold, medal and bag
// shops, the starter set and the paid continue, driven through the Player's typed
// commands against the server stand-in.
[TestFixture]
public class ShopTests
{
	const string Dialog = "PanelMenu/PanelDialog(Clone)/DialogChild";		// a dialog of the menu
	const string Inner = "/PanelDialog(Clone)/DialogChild";					// a dialog opened in a dialog
	const string Beside = "PanelMenu/PanelDialog(Clone)" + Inner;				// a dialog opened beside a shop
	GameServer.Server server;
	Player player;
	string device;
	GameServer.Player me;

	[SetUp]
	public void SetUp()
	{
		server = GameServer.Server.Start();
		device = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid());
		player = new Player(device, server.Address);
		// Start is called before Register, but no frames run until a test advances them, so the
		// record and any data set on it are in place when the game first asks.
		player.Start();
		me = server.State.Register(Uuid.Get(), "Kaza");
		GamePlayerPrefs.Save(GamePlayerPrefs.Language, "2");
	}

	[TearDown]
	public void TearDown()
	{
		// paidReceipt is static; it is cleared so that the value set by the gold test is not seen
		// by later tests.
		PurchaseController.paidReceipt = null;
		player.Dispose();
		server.Dispose();
		if (Directory.Exists(device)) Directory.Delete(device, true);
	}

	void Do(params string[] commands) { foreach (string c in commands) player.Command(c); }
	/// <summary>
	/// SetUp has already started the game, so this only advances 900 frames, closes the notice and
	/// checks that the scene is the Menu.
	/// </summary>
	void Menu() { Do("frames 900", "tap " + Dialog + " OnClickOK", "frames 120"); Assert.AreEqual("Menu", EngineHost.SceneName); }	// the mission set's notice at its first Menu, closed
	string Label(string path) { return Player.Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// Returns the class name of the dialog's DialogBase, or null when no object is at the path.
	/// </summary>
	string Opened(string path = Dialog) { var d = Player.Find(path); return d == null ? null : d.GetComponent<DialogBase>().GetType().Name; }
	int Coins { get { return me.Int(Api.Key.CoinSum); } }
	int Medals { get { return me.Int(Api.Key.Medal); } }
	/// <summary>
	/// A card the player does not own counts as level 0, so sums show a draw either way: after one
	/// draw, Level(1) + Level(2) is 2 whether costume 1 went from 1 to 2 or costume 2 arrived at 1.
	/// </summary>
	int Level(int card) { var row = ((List<object>)me.Data[Api.Key.Card]).Cast<Dictionary<string, object>>().FirstOrDefault(c => Convert.ToInt32(c["id"]) == card); return row == null ? 0 : Convert.ToInt32(row["lv"]); }

	[Test]
	public void TheMenuShowsWhatThePlayerHoldsAndOffersTheStarterSet()
	{
		Menu();
		// A new registration holds 10 gold balls and 1000 medals.
		Assert.AreEqual("10", Label("PanelMenu/PanelTop/StatusGold/LabelGold"));
		Assert.AreEqual("1000", Label("PanelMenu/PanelTop/StatusGold/LabelMedal"));
		Assert.AreEqual("Kaza", Label("ViewCharacter/LabelUserName"));
		Assert.IsNotNull(Player.Find("PanelMenu/PanelRight/ViewShop/ButtonSet"), "the starter set's button stands for the gold shop's");
		Assert.AreEqual(3, GameData.textData.cosplay_data.max_level_n);
		Assert.IsTrue(((Dictionary<string, object>)me.Data["package_deal_offers"]).ContainsKey("1"), "the first set is offered from now on");
		Assert.AreEqual(server.State.Today.ToString("yyyy-MM-dd"), me.Data["menu_day"]);
	}

	[Test]
	public void TheStartOfSessionPopUpsComeInTheirOrderAndTheirRewardsToThePresentBox()
	{
		// An old last-menu day, a first day of today, level 2 and 5 battles are the data the
		// start-of-session pop-ups are checked against.
		me.Data["menu_day"] = "2000-01-01";
		me.Data["first_day"] = server.State.Today.ToString("yyyy-MM-dd");
		me.Data[Api.Key.Level] = 2;
		me.Data[Api.Key.TotalBattle] = 5;
		Do("frames 900");
		var shown = new List<string>();
		// At most 8 dialogs are collected, each closed with the button its class uses, and the
		// loop ends when none is open.
		for (int i = 0; i < 8 && Opened() != null; i++)
		{
			shown.Add(Opened());
			Do("tap " + Dialog + (shown.Last() == "InfoCutin" ? "/BG/Button" : shown.Last() == "InfoMutate" ? "/BG/ButtonClose" : shown.Last() == "NextMission" ? " OnClickOK" : "/ButtonClose"), "frames 90");
		}
		CollectionAssert.AreEqual(new[] { "ComebackReward", "InfoCutin", "NewcomerBonus", "BattleBonus", "LoginBonus", "NextMission", "InfoMutate" }, shown);
		Assert.AreEqual(6, me.Presents.Count, "two comeback rewards, a newcomer's, gold balls and medals for the battles, a login reward");
		Assert.AreEqual(3, me.Int(Api.Key.MutateCardID), "transform mode opened with the costume of its draw");
	}

	// The draw's box animation: its animation events, which the absent animator clips would send
	void Animate()
	{
		// Each event is sent as a tap on the inner dialog, with 60 frames between events.
		foreach (string step in new[] { "BoxJumpAniStart", "CardFlyOut", "ShowCard" }) Do("tap " + Dialog + Inner + " " + step, "frames 60");
	}

	[Test]
	public void GachaDrawsCostumesWithMedalsAndGoldBallsUntilTheyRunShort()
	{
		Menu();
		Do("tap MenuController OnClickGacha", "frames 120", "tap " + Dialog + "/BG/BGNormal/NGacha1", "frames 30");
		Do("tap " + Dialog + Inner + "/BG/ButtonOk", "frames 200");
		// One normal draw costs 100 medals: 1000 down to 900.
		Assert.AreEqual(900, Medals);
		Assert.AreEqual(2, Level(1) + Level(2), "costume 1 up a level or costume 2 new");
		Animate();
		Assert.AreEqual("GachaResult", Opened(Dialog + Inner));
		Do("tap " + Dialog + Inner + "/BG/ButtonClose2", "frames 60");
		Assert.AreEqual("400", Label(Dialog + "/BG/BGNormal/NGacha5/Price"), "the screen offers the four draws left of the pack");

		Do("tap " + Dialog + "/BG/BGPremium/PGacha5", "frames 30", "tap " + Dialog + Inner + "/BG/ButtonOk", "frames 200");
		// Five premium draws, but only three fit in 10 gold balls at 3 each, leaving 1; the card
		// levels summed rise from 2 to 5.
		Assert.AreEqual(1, Coins, "three draws of 3 gold balls");
		Assert.AreEqual(5, Level(1) + Level(2) + Level(3));
		Assert.AreEqual(35, me.Int(Api.Key.BargainPoint), "a medal draw's 5 and three gold ball draws' 10");
		Animate();
		Assert.AreEqual("GachaManyResult", Opened(Dialog + Inner));
		Do("tap " + Dialog + Inner + "/BtnOk", "frames 60", "tap " + Dialog + "/BG/BGPremium/PGacha1", "frames 30");
		// With 1 gold ball left, a single premium draw opens GoldShortage and spends nothing.
		Assert.AreEqual("GoldShortage", Opened(Dialog + Inner));
		Assert.AreEqual(1, Coins);
	}

	[Test]
	public void TheBargainDrawSpendsTensionPoints()
	{
		me.Data[Api.Key.BargainPoint] = 40;
		Menu();
		Do("tap MenuController/panelLeft/ViewFriend/TentionPanel/TentionGage", "frames 120");
		Assert.AreEqual("30pt", Label(Dialog + "/BG/BtnNormal/On/LabelPoint"));
		Do("tap " + Dialog + "/BG/BtnNormal/On", "frames 30", "tap " + Dialog + Inner + "/GachaStart/button2", "frames 200");
		// The bargain draw costs 30 points: 40 down to 10.
		Assert.AreEqual(10, me.Int(Api.Key.BargainPoint));
		Assert.IsTrue(Medals == 1050 || ((List<object>)me.Data[Api.Key.Item]).Count == 1, "50 medals, a start dash or a barrier");
	}

	[Test]
	public void GoldBallsAreBoughtOnlyWhenTheStoreHasBeenPaid()
	{
		Menu();
		Do("tap PanelMenu/PanelTop/StatusGold/ButtonPay", "frames 30", "tap " + Dialog + "/button1", "frames 30");
		// With no paid receipt, the purchase ends in GoldBuyError and the balance stays at 10.
		Do("tap " + Dialog + Inner + " OnClickButton2", "frames 60");
		Assert.AreEqual("GoldBuyError", Opened(Dialog + Inner));
		Assert.AreEqual(10, Coins);
		Do("tap " + Dialog + Inner + " CloseWindow", "frames 30", "tap " + Dialog + "/button1", "frames 30");
		// With a receipt in place, the same purchase adds 10 gold balls, counted as purchased.
		PurchaseController.paidReceipt = "receipt";
		Do("tap " + Dialog + Inner + " OnClickButton2", "frames 60");
		Assert.AreEqual("GoldBuyComplete", Opened(Dialog + Inner));
		Assert.AreEqual(20, Coins);
		Assert.AreEqual(10, me.Int(Api.Key.CoinPurchase));

		// Any message set here replaces the purchase; the dialog shows the text as it is.
		server.State.PurchaseMaintenance = "Purchases are stopped";
		Do("tap " + Dialog + Inner + "/button1", "frames 30", "tap " + Dialog + "/button2", "frames 30");
		Assert.AreEqual("Purchases are stopped", Label(Dialog + Inner + "/Text"));
	}

	[Test]
	public void MedalsAreBoughtWithGoldBalls()
	{
		// 4 gold balls, all of them given ones.
		me.Data[Api.Key.CoinGive] = me.Data[Api.Key.CoinSum] = 4;
		Menu();
		Do("tap PanelMenu/PanelTop/StatusGold/ButtonPay", "frames 30", "tap " + Dialog + " OnClickMedalButton", "frames 30");
		Do("tap " + Dialog + " OnClickButton2", "frames 30");
		Assert.AreEqual("GoldShortage", Opened(Dialog + Inner), "600 medals cost 5 gold balls");
		// The cheaper offer takes 1 gold ball for 100 medals: 1000 becomes 1100 and 4 becomes 3.
		Do("tap " + Dialog + Inner + " CloseWindow", "frames 30", "tap " + Dialog + " OnClickButton1", "frames 30", "tap " + Beside + " OnClickButton2", "frames 60");
		Assert.AreEqual(1100, Medals);
		Assert.AreEqual(3, Coins);
	}

	[Test]
	public void BagsAreBoughtWithGoldBalls()
	{
		Menu();
		Do("tap PanelMenu/PanelTop/StatusBag/ButtonPay", "frames 30", "tap " + Dialog + " OnClickButton2", "frames 30", "tap " + Beside + " OnClickButton2", "frames 60");
		// The bag adds 5 above the maximum HP for 4 gold balls, 10 down to 6, and the bag label
		// shows the extra.
		Assert.AreEqual(server.State.MaxHp + 5, me.Int(Api.Key.HP));
		Assert.AreEqual(6, Coins);
		Assert.AreEqual("(+5)", Label("PanelMenu/PanelTop/StatusBag/LabelBag"));
	}

	[Test]
	public void TheStarterSetGivesItsCostumeAndItemsAndTheNextSetIsOffered()
	{
		me.Data[Api.Key.CoinGive] = me.Data[Api.Key.CoinSum] = 30;
		Menu();
		Do("tap MenuController OnClickSet", "frames 30", "tap " + Dialog + " OnClickBuy", "frames 30", "tap " + Beside + " OnClickButton2", "frames 120");
		// The set costs 10 gold balls, 30 down to 20; it gives costume 2 at level 1, and the
		// menu's starter set moves on to set 2.
		Assert.AreEqual(20, Coins);
		Assert.AreEqual(1, Level(2));
		Assert.AreEqual(2, me.Presents.Count, "its medals and start dashes");
		Assert.AreEqual(2, GameObject.Find("MenuController").GetComponent<MenuController>().starterSet.id);
	}
}
