/*
 * Wraps one item master row and maps its item_id onto client-side lookups: sprite and icon names,
 * explanation text, an effect value, the API keys used when the item is consumed, and the unit
 * shown after a quantity. The per-item tables are instance fields filled when each record is
 * built. Name lookups fall back to an empty string, while the API-key and effect accessors throw
 * instead. Static helpers translate the offset ids of costume, supporter and adult entries into
 * the ids of their own tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemType : RecordBase<ItemType>
{
	public enum Kind
	{
		Bag = 1,
		GoldBall,
		Medal,
		Item,
		Cosplay,
		Supporter,
		Adult,
		Tension,
		Exp,
	}

    public enum Item
    {
        Bag = 1001,
        GoldBall = 2001,
        GoldBallPresent = 2002,
        Medal = 3001,
        StartDash = 4001,
        Barrier = 4002,
        Tension = 8001,
    }

    /// <summary>
    /// Only StartDash and Barrier have explanation text. It is passed through L10n.Get when the
    /// record is constructed, not when explain_text is called.
    /// </summary>
    private Dictionary<int, string> dict_explain_text = new Dictionary<int, string>()
    {
        { (int)Item.StartDash, L10n.Get("スタートダッシュするゾ！") },
        { (int)Item.Barrier, L10n.Get("1回だけダメージを防げるゾ！") }
    };

    private Dictionary<int, string> dict_sprite_name = new Dictionary<int, string>()
    {
        { (int)Item.Bag, "bag_on" },
        { (int)Item.GoldBall, "gball_m" },
        { (int)Item.GoldBallPresent, "gball_m" },
        { (int)Item.Medal, "medal_m" },
        { (int)Item.StartDash, "item_rocket" },
        { (int)Item.Barrier, "item_shield" },
        { (int)Item.Tension, "itemico_misae" },
    };

    private Dictionary<int, string> dict_sprite_name_l = new Dictionary<int, string>()
    {
        { (int)Item.Bag, "bag_xl" },
        { (int)Item.GoldBall, "gball_l" },
        { (int)Item.GoldBallPresent, "gball_l" },
        { (int)Item.Medal, "medal_l" },
        { (int)Item.StartDash, "item_rocket_l" },
        { (int)Item.Barrier, "item_shield_l" },
        { (int)Item.Tension, "item_misae_l" },
    };

    private Dictionary<int, string> dict_ico_name = new Dictionary<int, string>()
    {
        { (int)Item.Bag, "itemico_bag" },
        { (int)Item.GoldBall, "itemico_gball" },
        { (int)Item.GoldBallPresent, "itemico_gball" },
        { (int)Item.Medal, "itemico_medal" },
        { (int)Item.StartDash, "itemico_rocket" },
        { (int)Item.Barrier, "itemico_kasdama" },
        { (int)Item.Tension, "itemico_misae" },
    };

    /// <summary>
    /// Effect amounts are kept as strings and parsed into the type item_effect returns: StartDash
    /// as a float, Barrier as an int.
    /// </summary>
    private Dictionary<int, string> dict_item_effect = new Dictionary<int, string>()
    {
        { (int)Item.StartDash, "600" },
        { (int)Item.Barrier, "1" },
    };
		
	public int item_id { get; private set; }
	public int kind { get; private set; }
	public string name { get; private set; }
	public int buy_medal { get; private set; }
	public int medal_price { get; private set; }

	public string unit
	{
		get
		{
			return UnitStr();
		}
	}

    public string explain_text()
    {
        if (dict_explain_text.ContainsKey(item_id))
        {
            return dict_explain_text[item_id];
        }
        return string.Empty;
    }
	
	/// <summary>
	/// Only the exact string "l" selects the large table; every other size string, including the
	/// default "m", reads the medium table.
	/// </summary>
	public string sprite_name(string size = "m")
    {
        if (size == "l")
        {
            if (dict_sprite_name_l.ContainsKey(item_id))
            {
                return dict_sprite_name_l[item_id];
            }
        }
        else
        {
            if (dict_sprite_name.ContainsKey(item_id))
            {
                return dict_sprite_name[item_id];
            }
        }
        return string.Empty;
    }

    public string ico_name()
    {
        if (dict_ico_name.ContainsKey(item_id))
        {
            return dict_ico_name[item_id];
        }
        return string.Empty;
    }

	/// <summary>
	/// Picks the item-use API key for StartDash, Barrier and id 4003. Any other item id throws
	/// NullReferenceException, so callers must pass only these items.
	/// </summary>
	public Api.DataKey apiUseItemKey()
	{
		switch(item_id)
		{
		case (int)Item.StartDash:
			return Api.UseItem.Rocket;
		case (int)Item.Barrier:
			return Api.UseItem.Barrier;
		case 4003:
			return Api.UseItem.LastSpart;
		default:
			throw new NullReferenceException();
		}
	}

	/// <summary>
	/// Same mapping as apiUseItemKey, but to the paid keys. Ids outside the three listed also
	/// throw.
	/// </summary>
	public Api.DataKey apiUseItemMoneyKey()
	{
		switch(item_id)
		{
		case (int)Item.StartDash:
			return Api.UseItem.RocketMoney;
		case (int)Item.Barrier:
			return Api.UseItem.BarrierMoney;
		case 4003:
			return Api.UseItem.LastSpartMoney;
		default:
			throw new NullReferenceException();
		}
	}

    /// <summary>
    /// Returns a boxed value whose runtime type depends on the item, float 600 for StartDash and
    /// int 1 for Barrier, so callers must unbox to the matching type. Ids with no effect entry
    /// throw.
    /// </summary>
    public object item_effect()
    {
        if (dict_item_effect.ContainsKey(item_id))
        {
            switch (item_id)
            {
                case (int)Item.StartDash:
                    return float.Parse(dict_item_effect[item_id]);
                case (int)Item.Barrier:
                    return int.Parse(dict_item_effect[item_id]);
                case 4003:
                    return int.Parse(dict_item_effect[item_id]);
            }
        }
        throw new NullReferenceException();
    }

    /// <summary>
    /// Gives a zero of the same boxed type item_effect would return for this item, float or int,
    /// under the same throwing rule.
    /// </summary>
    public object item_effect_zero(){
        if (dict_item_effect.ContainsKey(item_id))
        {
            switch (item_id)
            {
                case (int)Item.StartDash:
                    return float.Parse("0");
                case (int)Item.Barrier:
                    return int.Parse("0");
                case 4003:
                    return int.Parse("0");
            }
        }
        throw new NullReferenceException();
    }

	/// <summary>
	/// The unit depends on the individual item id. Tension uses the literal "pt" without
	/// localization, and unlisted ids give an empty string.
	/// </summary>
	private string UnitStr()
	{
		switch((Item)item_id)
		{
		case Item.Bag:
		case Item.GoldBall:
		case Item.GoldBallPresent:
		case Item.StartDash:
		case Item.Barrier:
			return L10n.Get("こ");
		case Item.Medal:
			return L10n.Get("枚");
		case Item.Tension:
			return "pt";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// The unit is chosen by kind rather than item id, so it also covers the costume, supporter and
	/// adult kinds. Exp and unknown kinds give an empty string.
	/// </summary>
	public static string UnitKindStr(int kind_)
	{
		switch((Kind)kind_)
		{
		case Kind.Cosplay:
		case Kind.Supporter:
			return L10n.Get("体");
		case Kind.Bag:
		case Kind.GoldBall:
		case Kind.Item:
		case Kind.Adult:
			return L10n.Get("こ");
		case Kind.Medal:
			return L10n.Get("枚");
		case Kind.Tension:
			return "pt";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Strips the offset each kind adds to its item ids. For example, kind Cosplay with id 100123
	/// gives 123, and kind Supporter with id 200045 gives 45. Other kinds return the id unchanged.
	/// </summary>
	public static int convertItemIdFromKind(int itemId, int kind)
	{
		const int COSPLAY_ID_BORDER = 100000;
		const int SUPPORTER_ID_BORDER = 200000;
		const int ADULT_ID_BORDER = 300000;
		switch(kind)
		{
		case (int)Kind.Cosplay :
			return itemId - COSPLAY_ID_BORDER;
		case (int)Kind.Supporter:
			return itemId - SUPPORTER_ID_BORDER;
		case (int)Kind.Adult:
			// Adult ids also drop their last three digits: 301002 minus 300000 is 1002, and
			// integer division by 1000 followed by multiplication by 1000 gives 1000.
			return ((itemId - ADULT_ID_BORDER) / 1000) * 1000;
		default:
			return itemId;
		}
	}

	/// <summary>
	/// Companion to the adult case above; it keeps the part removed there, so 301002 gives 1002 %
	/// 1000 = 2.
	/// </summary>
	public static int convertAdultSubIdFromItemId(int itemId)
	{
		const int ADULT_ID_BORDER = 300000;
		return (itemId - ADULT_ID_BORDER) % 1000; 
	}

	public static implicit operator ItemType(Dictionary<string, string> record)
	{
		return new ItemType(record);
	}

	public ItemType(Dictionary<string, string> record)
	{
		item_id = Int32.Parse(record["item_id"]);
		kind = Int32.Parse(record["kind"]);
		name = record["name"];
		buy_medal = Int32.Parse(record["buy_medal"]);
		medal_price = Int32.Parse(record["medal_price"]);
	}
}
