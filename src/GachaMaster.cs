/*
 * Describes one gacha: its type as a string, its price, its settlement figures and the period it
 * runs. The private table maps each GachaType to the string stored in gacha_type, which lets that
 * string be turned into the enum for naming and for sorting active gachas by type.
 * getEnableGachaData scans the whole "gacha_master" list and reports, per type, the id of the
 * gacha that is running now.
 */
using System;
using System.Collections.Generic;

public class GachaMaster : RecordBase<GachaMaster> {
    public enum GachaType : int
    {
        Medal = 0,
        Coin = 1,
        Mutate = 2,
        BargainSilver = 3,
        BargainGold = 4
    }
    /// <summary>
    /// These strings must match gacha_type values exactly, case included, for GetEnumGachaType to
    /// resolve them.
    /// </summary>
    private static Dictionary<GachaType, string> GachaTypeStrings = new Dictionary<GachaType, string>
    {
        {GachaType.Medal, "medal"},
        {GachaType.Coin, "coin"},
        {GachaType.Mutate, "mutate"},
        {GachaType.BargainSilver, "bargain_silver"},
        {GachaType.BargainGold, "bargain_gold"},
    };

    public int    id             { get; private set; }
    public string gacha_type       { get; private set; }
    public int    price            { get; private set; }
    public int    settlement_num   { get; private set; }
    public int    settlement_price { get; private set; }
    public int    settlement_cards { get; private set; }
    public int    settlement_rare  { get; private set; }
    public DateTime start_at         { get; private set; }
    public DateTime end_at           { get; private set; }

    public GachaMaster(Dictionary<string, string> record) {
        id               = int.Parse(record["id"]);
        gacha_type        = record["gacha_type"];
        price            = int.Parse(record["price"]);
        settlement_num   = int.Parse(record["settlement_num"]);
        settlement_price = int.Parse(record["settlement_price"]);
        settlement_cards = int.Parse(record["settlement_cards"]);
        settlement_rare  = int.Parse(record["settlement_rare"]);
        start_at         = DateTime.Parse(record["start_at"]);
        end_at           = DateTime.Parse(record["end_at"]);
    }

    public bool isEnable() {
        DateTime now  = Util.DateTimeNow();
        // Both bounds are strict, so the gacha is closed at exactly start_at and at exactly
        // end_at.
        return now > start_at && end_at > now;
    }

    public List<Dictionary<string, string>> GetListGachaBoxPrize() {
        var datas = GameData.masterData.GetList("gacha_box_prize");
        // Each prize row's box_gacha_id is parsed as an int and compared with this gacha's id; the
        // result holds the raw rows, not GachaBoxPrize objects.
        return datas.FindAll(d => int.Parse(d["box_gacha_id"]) == id);
    }

    public GachaType GetEnumGachaType()
    {
        // Reverse lookup over the table: the entry whose string equals gacha_type gives the enum.
        return GachaTypeStrings.Find(d => d.Value == gacha_type).Key;
    }

    public static string GetGachaTypeString(GachaType gachaType)
    {
        // The indexer throws KeyNotFoundException for a GachaType value outside the five in the
        // table.
        return GachaTypeStrings[gachaType];
    }

    public string GetGachaName()
    {
        switch (GetEnumGachaType())
        {
        case GachaType.Medal: return L10n.Get("ノーマルコスプレガチャ");
        case GachaType.Coin: return L10n.Get("プレミアムコスプレガチャ");
        case GachaType.Mutate: return L10n.Get("へんしんガチャ");
        case GachaType.BargainSilver: return L10n.Get("カスカベバーゲン");
        case GachaType.BargainGold: return L10n.Get("プレミアムバーゲン");
        default: return string.Empty;
        }
    }

    public static Dictionary<string, string> getEnableGachaData()
    {
        // "-1" marks a type with no running gacha. These key names differ from the type strings;
        // for example, "box_gacha_id_silver" stands for "bargain_silver".
        var box_gacha_id = new Dictionary<string, string>
        {
            {"box_gacha_id_medal", "-1"},
            {"box_gacha_id_coin", "-1"},
            {"box_gacha_id_mutate", "-1"},
            {"box_gacha_id_silver", "-1"},
            {"box_gacha_id_gold", "-1"},
        };

        var masterData = GameData.masterData.GetList("gacha_master");
        // Each row is converted to GachaMaster through its implicit operator.
        foreach (GachaMaster master in masterData)
        {
            // When several rows of one type are active, a later row in the list overwrites the id
            // of an earlier one.
            if (master.isEnable())
            {
                switch (master.GetEnumGachaType())
                {
                case GachaMaster.GachaType.Coin:
                    box_gacha_id["box_gacha_id_coin"] = master.id.ToString();
                    break;
                case GachaMaster.GachaType.Medal:
                    box_gacha_id["box_gacha_id_medal"] = master.id.ToString();
                    break;
                case GachaMaster.GachaType.Mutate:
                    box_gacha_id["box_gacha_id_mutate"] = master.id.ToString();
                    break;
                case GachaMaster.GachaType.BargainSilver:
                    box_gacha_id["box_gacha_id_silver"] = master.id.ToString();
                    break;
                case GachaMaster.GachaType.BargainGold:
                    box_gacha_id["box_gacha_id_gold"] = master.id.ToString();
                    break;
                }
            }
        }

        return box_gacha_id;
    }

    public static implicit operator GachaMaster(Dictionary<string, string> record) {
        return new GachaMaster(record);
    }
}
