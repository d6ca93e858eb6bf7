// Stands in for the game's web API server: what the menu's LoginCheck carries for the hub (text data,
// bargain, starter set, purchase maintenance) and for the start-of-session pop-ups (comeback reward,
// notices, newcomer bonus, battle bonus, login bonus, the opening of transform mode).
using System;
using System.Collections.Generic;
using System.Linq;
using Key = Api.Key;

namespace GameServer
{
	public partial class Handlers
	{
		void MenuLoginCheck(Dictionary<string, object> reply)
		{
			reply["text_data"] = Content("text_data");
			if (ActiveBargain() != null)
			{
				reply["bargain_enable"] = 1;
				BargainState(reply);
			}
			PackageReply(reply);
			if (state.PurchaseMaintenance != null) reply["mainte_purchase"] = state.PurchaseMaintenance;
			NewDay(reply);
			BattleBonus(reply);
			MutateOpen(reply);
		}

		// A reward row (item_id, item_num) to the present box.
		void Present(Dictionary<string, object> reward, string mes)
		{
			state.Give(player, Convert.ToInt32(reward["item_id"]), Convert.ToInt32(reward["item_num"]), mes);
		}

		// The first menu of a day later than the last one seen (the day of registration is seen without
		// pop-ups): a comeback reward after comeback days away, the notices, the next newcomer reward
		// within its days from registration and the next of the seven login rewards.
		void NewDay(Dictionary<string, object> reply)
		{
			string today = state.Today.ToString("yyyy-MM-dd");
			if (!player.Data.ContainsKey("menu_day")) player.Data["first_day"] = player.Data["menu_day"] = today;
			var last = DateTime.Parse((string)player.Data["menu_day"]);
			if (last >= state.Today) return;
			player.Data["menu_day"] = today;

			var comeback = (Dictionary<string, object>)Content("comeback");
			if ((state.Today - last).Days >= Convert.ToInt32(comeback["days"]))
			{
				reply["comeback_reward"] = Reply("id", comeback["id"]);
				foreach (var row in Table(state, "comeback_reward").Where(r => r["id"].ToString() == comeback["id"].ToString())) Present(row, "Welcome back");
			}

			reply["notice_id"] = ((List<object>)Content("notices")).ToDictionary(id => id.ToString(), id => (object)Reply("id", id));

			var newcomer = (Dictionary<string, object>)Content("newcomer_reward");
			var items = ((List<object>)newcomer["item"]).Cast<Dictionary<string, object>>().ToList();
			int nth = Int(player.Data, "newcomer_nth") + 1;
			var limit = DateTime.Parse((string)player.Data["first_day"]).AddDays(Convert.ToInt32(newcomer["days"]));
			if (nth <= items.Count && state.Today < limit)
			{
				player.Data["newcomer_nth"] = nth;
				Present(items.First(i => Convert.ToInt32(i["nth_time"]) == nth), "Newcomer bonus");
				reply["newcomer_reward"] = Reply("nth_time", nth, "item", newcomer["item"], "limit", Date(limit));
			}

			int number = Int(player.Data, "login_bonus_number") % 7 + 1;
			var reward = Table(state, "login_reward").FirstOrDefault(r => Convert.ToInt32(r["number"]) == number
				&& DateTime.Parse((string)r["start_at"]) <= DateTime.Now && DateTime.Now <= DateTime.Parse((string)r["end_at"]));
			if (reward != null)
			{
				player.Data["login_bonus_number"] = number;
				Present(reward, "Login bonus");
				reply["login_bonus"] = new List<object> { Reply("number", number) };
			}
		}

		// Every battle_bonus "every" battles played: gold balls and medals to the present box.
		void BattleBonus(Dictionary<string, object> reply)
		{
			var bonus = (Dictionary<string, object>)Content("battle_bonus");
			int every = Convert.ToInt32(bonus["every"]), battles = player.Int(Key.TotalBattle);
			if (battles / every <= Int(player.Data, "battle_bonus_paid") / every) return;
			player.Data["battle_bonus_paid"] = battles;
			state.Give(player, (int)ItemType.Item.GoldBall, Convert.ToInt32(bonus["gold_num"]), "Battle bonus");
			state.Give(player, (int)ItemType.Item.Medal, Convert.ToInt32(bonus["medal_num"]), "Battle bonus");
			reply["battle_bonus"] = Reply("battle_count", battles, "battle_next", (battles / every + 1) * every, "gold_num", bonus["gold_num"], "medal_num", bonus["medal_num"]);
		}

		// Transform mode opens at mutate_open_level: a costume from the transform draw (given to the
		// player, its level up by one) becomes the transform costume.
		void MutateOpen(Dictionary<string, object> reply)
		{
			if (player.Int(Key.Mutated) > 0 || player.Int(Key.Level) < Convert.ToInt32(Content("mutate_open_level"))) return;
			var prize = Draw(ActiveGacha("mutate")["id"], 1);
			reply[Key.Mutated] = player.Data[Key.Mutated] = 1;
			if (prize.Count > 0)
			{
				var card = (Dictionary<string, object>)prize[0];
				reply[Key.MutateCardID] = player.Data[Key.MutateCardID] = Convert.ToInt32(card["item_id"]) - (int)PresentData.PresentTypeId.COSPLAY_BORDER;
				reply[Key.MutateCardLevel] = player.Data[Key.MutateCardLevel] = card["after"];
			}
			reply["mutated_open"] = 1;
			reply["mutated_prize"] = prize.Count > 0 ? prize : null;
		}
	}
}
