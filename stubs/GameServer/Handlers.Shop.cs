// Stands in for the game's web API server: the menu's shops and draws (the costume gacha with medals
// and gold balls, the bargain draw and its points, the medal and bag shops, the starter sets, the gold
// ball purchase after the store) and the paid continue of a run.
using System;
using System.Collections.Generic;
using System.Linq;
using Key = Api.Key;

namespace GameServer
{
	public partial class Handlers
	{
		readonly Random drawRandom = new Random();

		// sent before each spending request (the switch to the master database): nothing to answer
		Dictionary<string, object> MasterServer()
		{
			return Reply();
		}

		// what the player holds after a spend, as the shops read it back
		Dictionary<string, object> Wallet(Dictionary<string, object> reply)
		{
			foreach (string key in new[] { Key.CoinPurchase, Key.CoinGive, Key.CoinSum, Key.Medal, Key.HP, Key.LastHealTime }) reply[key] = player.Data[key];
			return BargainState(reply);
		}

		// ---- medal and bag shops, gold balls

		// a coin_item row bought with gold balls: medals in the medal shop (1000), bags in the bag shop (2000)
		Dictionary<string, object> ConsumeCoin()
		{
			var row = Table(state, "coin_item").First(r => r["id"].ToString() == Param("id"));
			if (!SpendCoin(Convert.ToInt32(row["coin_price"]))) return Failed(Api.FailedCode.GachaCoinMinus);
			Grant(player, row["shop_id"].ToString() == "1000" ? 3001 : 1001, Convert.ToInt32(row["num"]));
			return Wallet(Reply());
		}

		// pattern 1: the message while gold ball purchases are stopped, else empty
		Dictionary<string, object> MaintenanceStatus()
		{
			return Reply("message", Param("pattern") == "1" ? state.PurchaseMaintenance ?? "" : "");
		}

		// a pack of payment_coin paid in the store (its receipt): the gold balls bought
		Dictionary<string, object> PaymentCoin()
		{
			var pack = Table(state, "payment_coin_android").First(r => r["id"].ToString() == Param("id"));
			if (string.IsNullOrEmpty(Param("receipt"))) return Reply("failed", 10);
			Grant(player, 2002, Convert.ToInt32(pack["coin_num"]));
			return Wallet(Reply());
		}

		// ---- costume draws: each gacha_master row draws from its box (gacha_box_prize) by rate; a
		// costume levels up by one, and leaves the box at its rarity's maximum level (text_data)

		Dictionary<string, object> ActiveGacha(string type)
		{
			return Table(state, "gacha_master").First(r => (string)r["gacha_type"] == type && DateTime.Parse((string)r["start_at"]) < DateTime.Now && DateTime.Now < DateTime.Parse((string)r["end_at"]));
		}

		int MaxLevel(object rare)
		{
			var caps = (Dictionary<string, object>)((Dictionary<string, object>)Content("text_data"))["cosplay_data"];
			return Convert.ToInt32(caps["max_level_" + new Dictionary<string, string> { { "1", "n" }, { "2", "r" }, { "3", "sr" }, { "4", "ssr" }, { "9", "sp" } }[rare.ToString()]]);
		}

		// the levels a costume prize can still give; other prizes never run out
		int LevelsLeft(Dictionary<string, object> prize)
		{
			if (prize["kind"].ToString() != "5") return int.MaxValue;
			var card = Rows(Key.Card).Find(r => r["id"].ToString() == prize["card_id"].ToString());
			return MaxLevel(prize["rare"]) - (card == null ? 0 : Convert.ToInt32(card["lv"]));
		}

		List<Dictionary<string, object>> Box(object gachaId)
		{
			return Table(state, "gacha_box_prize").Where(p => p["box_gacha_id"].ToString() == gachaId.ToString() && LevelsLeft(p) > 0).ToList();
		}

		// draws left in a costume box: the levels its costumes can still give
		int LastCount(object gachaId)
		{
			return Box(gachaId).Where(p => p["kind"].ToString() == "5").Sum(p => LevelsLeft(p));
		}

		// num prizes from the box, each given to the player: its box row with the level (or count held)
		// before and after
		List<object> Draw(object gachaId, int num)
		{
			var prizes = new List<object>();
			for (var box = Box(gachaId); prizes.Count < num && box.Count > 0; box = Box(gachaId))
			{
				int roll = drawRandom.Next(box.Sum(p => Convert.ToInt32(p["rate"])));
				var prize = box.First(p => (roll -= Convert.ToInt32(p["rate"])) < 0);
				int itemId = Convert.ToInt32(prize["item_id"]), before = Held(itemId);
				Grant(player, itemId, Convert.ToInt32(prize["item_num"]));
				var drawn = new Dictionary<string, object>(prize);
				drawn["before"] = before;
				drawn["after"] = Held(itemId);
				prizes.Add(drawn);
			}
			return prizes;
		}

		// a costume's level, else how many of the item the player holds
		int Held(int itemId)
		{
			if (itemId > (int)PresentData.PresentTypeId.COSPLAY_BORDER && itemId < (int)PresentData.PresentTypeId.SUPPORTER_BORDER)
			{
				var card = Rows(Key.Card).Find(r => Convert.ToInt32(r["id"]) == itemId - (int)PresentData.PresentTypeId.COSPLAY_BORDER);
				return card == null ? 0 : Convert.ToInt32(card["lv"]);
			}
			if (itemId == (int)ItemType.Item.Medal) return player.Int(Key.Medal);
			var item = Rows(Key.Item).Find(r => Convert.ToInt32(r["id"]) == itemId);
			return item == null ? 0 : Convert.ToInt32(item["num"]);
		}

		Dictionary<string, object> GachaMedal()
		{
			var gacha = ActiveGacha("medal");
			int price = Convert.ToInt32(gacha["price"]) * IntParam("num");
			if (LastCount(gacha["id"]) == 0) return Failed(Api.FailedCode.GachaMedalComplete);
			if (player.Int(Key.Medal) < price) return Failed(Api.FailedCode.GachaMedalMinus);
			player.Data[Key.Medal] = player.Int(Key.Medal) - price;
			var reply = Reply("prize", Draw(gacha["id"], IntParam("num")));
			EarnBargainPoints(reply, 13, IntParam("num"));
			return Wallet(reply);
		}

		Dictionary<string, object> GachaCoin()
		{
			var gacha = ActiveGacha("coin");
			if (LastCount(gacha["id"]) == 0) return Failed(Api.FailedCode.GachaCoinComplete);
			if (!SpendCoin(Convert.ToInt32(gacha["price"]) * IntParam("num"))) return Failed(Api.FailedCode.GachaCoinMinus);
			var reply = Reply("prize", Draw(gacha["id"], IntParam("num")));
			EarnBargainPoints(reply, 1, IntParam("num"));
			return Wallet(reply);
		}

		// the player's costumes, supporters, items and adults
		Dictionary<string, object> UserInfoGet()
		{
			return Reply(Key.Card, Rows(Key.Card), Key.Character, Rows(Key.Character), Key.Item, Rows(Key.Item), Key.AdultCharacter, Rows(Key.AdultCharacter));
		}

		// the draws' current definitions, and the draws left in the medal and gold ball boxes when asked
		Dictionary<string, object> GachaData()
		{
			var reply = Reply(Key.GachaMasterData, Reply("gacha_master", state.MasterData["gacha_master"], "gacha_box_prize", state.MasterData["gacha_box_prize"]));
			if (Param("gacha_last_count_medal") == "1") reply[Key.GachaLastCountMedal] = LastCount(ActiveGacha("medal")["id"]);
			if (Param("gacha_last_count_coin") == "1") reply[Key.GachaLastCountCoin] = LastCount(ActiveGacha("coin")["id"]);
			return reply;
		}

		// ---- bargain: points (bargain_point, by type: 1 premium draw, 13 medal draw, 2 a shared run) up
		// to a daily total (bargain_setting), spent on the bargain draws

		Dictionary<string, object> ActiveBargain()
		{
			return Table(state, "bargain_setting").FirstOrDefault(r => DateTime.Parse((string)r["start_at"]) < DateTime.Now && DateTime.Now < DateTime.Parse((string)r["end_at"]));
		}

		// the day's total and counts start again at the day switch (midnight UTC)
		Dictionary<string, object> BargainState(Dictionary<string, object> reply)
		{
			if (Int(player.Data, Key.BargainDailySwitchUnixTime) <= ServerState.Now)
			{
				player.Data[Key.BargainTotalPoint] = 0;
				player.Data["bargain_point_count"] = new Dictionary<string, object>();
				player.Data[Key.BargainDailySwitchUnixTime] = (ServerState.Now / 86400 + 1) * 86400;
			}
			player.Data[Key.BargainPoint] = Int(player.Data, Key.BargainPoint);
			foreach (string key in new[] { Key.BargainPoint, Key.BargainTotalPoint, Key.BargainDailySwitchUnixTime, "bargain_point_count" }) reply[key] = player.Data[key];
			return reply;
		}

		// points of a type, times over within the type's daily limit; what passes the day's total is lost
		void EarnBargainPoints(Dictionary<string, object> reply, int type, int times)
		{
			var setting = ActiveBargain();
			var rule = Table(state, "bargain_point").FirstOrDefault(r => Convert.ToInt32(r["type"]) == type);
			if (setting == null || rule == null) return;
			BargainState(reply);
			var counts = (Dictionary<string, object>)player.Data["bargain_point_count"];
			int points = 0, before = player.Int(Key.BargainPoint), total = player.Int(Key.BargainTotalPoint);
			for (int i = 0; i < times && (Convert.ToInt32(rule["daily_limit"]) == 0 || Int(counts, type.ToString()) < Convert.ToInt32(rule["daily_limit"])); i++)
			{
				counts[type.ToString()] = Int(counts, type.ToString()) + 1;
				points += drawRandom.Next(Convert.ToInt32(rule["min_point"]), Convert.ToInt32(rule["max_point"]) + 1);
			}
			int earned = Math.Min(points, Math.Max(0, Convert.ToInt32(setting["daily_max_total_point"]) - total));
			player.Data[Key.BargainPoint] = before + earned;
			player.Data[Key.BargainTotalPoint] = total + earned;
			reply[Key.BargainPointBefore] = before;
			if (earned < points) reply[Key.BargainLimitOver] = 1;
			int price = Convert.ToInt32(ActiveGacha("bargain_silver")["price"]);
			if (before < price && before + earned >= price) reply[Key.BargainOpenDialog] = 1;
			BargainState(reply);
		}

		Dictionary<string, object> BargainCondition2()
		{
			return BargainState(Reply());
		}

		// a bargain draw (type bargain_silver or bargain_gold) paid with bargain points
		Dictionary<string, object> BargainGacha()
		{
			var gacha = ActiveGacha(Param("type"));
			int price = Convert.ToInt32(gacha["price"]) * IntParam("num");
			if (Box(gacha["id"]).Count == 0) return Failed(Api.FailedCode.GachaBargainComplete);
			if (Int(player.Data, Key.BargainPoint) < price) return Reply("failed", 10);
			player.Data[Key.BargainPoint] = player.Int(Key.BargainPoint) - price;
			return Wallet(Reply("prize", Draw(gacha["id"], IntParam("num"))));
		}

		// a run's score shared on a social network
		Dictionary<string, object> BargainScoreMessage()
		{
			var reply = Reply();
			EarnBargainPoints(reply, 2, 1);
			return BargainState(reply);
		}

		// ---- starter sets (package_deals): offered in turn, each for its hours from its first offer,
		// until bought; a set's costumes gain levels (up to the maximum), its items go to the present box

		Dictionary<string, object> OfferedPackage()
		{
			if (!player.Data.ContainsKey("package_deal_offers")) player.Data["package_deal_offers"] = new Dictionary<string, object>();
			var offers = (Dictionary<string, object>)player.Data["package_deal_offers"];
			foreach (Dictionary<string, object> deal in (List<object>)Content("package_deals"))
			{
				string id = deal["id"].ToString();
				if (!offers.ContainsKey(id)) offers[id] = ServerState.Now + Convert.ToInt32(deal["hours"]) * 3600;
				if (Convert.ToInt32(offers[id]) > ServerState.Now) return deal;
			}
			return null;
		}

		Dictionary<string, object> PackageReply(Dictionary<string, object> reply)
		{
			var deal = OfferedPackage();
			if (deal != null) reply["package_deal"] = Reply("id", deal["id"], "price", deal["price"], "name", deal["name"], "view_type", deal["view_type"],
				"for_newcomer", deal["for_newcomer"], "limit_time", ((Dictionary<string, object>)player.Data["package_deal_offers"])[deal["id"].ToString()], "check_cosplay_id_list", deal["cosplay"]);
			return reply;
		}

		Dictionary<string, object> GetPackageDeal()
		{
			return PackageReply(Reply());
		}

		// buys the offered set: a bought set is no longer offered
		Dictionary<string, object> BuyPackageDeal()
		{
			var deal = OfferedPackage();
			if (deal == null || deal["id"].ToString() != Param("id") || !SpendCoin(Convert.ToInt32(deal["price"]))) return Reply("failed", 10);
			((Dictionary<string, object>)player.Data["package_deal_offers"])[Param("id")] = 0;
			foreach (var cosplay in (Dictionary<string, object>)deal["cosplay"])
			{
				var rare = Table(state, "cosplay_base").First(r => r["card_id"].ToString() == cosplay.Key)["rare"];
				int levels = Math.Min(Convert.ToInt32(cosplay.Value), MaxLevel(rare) - Held(100000 + int.Parse(cosplay.Key)));
				for (int i = 0; i < levels; i++) Grant(player, 100000 + int.Parse(cosplay.Key), 1);
			}
			foreach (Dictionary<string, object> item in (List<object>)deal["items"])
			{
				state.Give(player, Convert.ToInt32(item["item_id"]), Convert.ToInt32(item["item_num"]), deal["name"].ToString());
			}
			return Wallet(Reply(Key.Card, Rows(Key.Card), "present_records", player.Presents.Skip(IntParam("offset")).Take(IntParam("limit")).ToList()));
		}

		// ---- the paid continue of a run (mutate_price gold balls, or mutate_kinds' price in bags)

		// what UserRunStart carries for it once transform mode is open: the prices, and the chance per
		// stage level (in ten-thousandths) that a fall is offered one while the score is below the best
		void ContinueOffer(Dictionary<string, object> reply)
		{
			if (player.Int(Key.Mutated) == 0) return;
			foreach (string key in new[] { "mutate_price", "mutate_kinds", "stage_ratio_list" }) reply[key] = Content(key);
			reply["mutate_enable"] = 1;
			reply["score_max"] = player.Data[Key.HiPoint];
			reply["score_range_min"] = 0;
			reply["score_range_max"] = player.Data[Key.HiPoint];
		}

		Dictionary<string, object> ConsumeCoinMutate()
		{
			if (!SpendCoin(Convert.ToInt32(Content("mutate_price")))) return Failed(Api.FailedCode.GachaCoinMinus);
			return Wallet(Reply());
		}

		Dictionary<string, object> MutateKind()
		{
			object price;
			int hp = Hp(player);
			if (Param("kind") != "1" || !((Dictionary<string, object>)Content("mutate_kinds")).TryGetValue("1", out price) || hp < Convert.ToInt32(price)) return Reply("failed", 10);
			SetHp(player, hp - Convert.ToInt32(price));
			return Wallet(Reply());
		}
	}
}
