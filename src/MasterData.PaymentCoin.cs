/*
 * Represents one purchasable coin pack parsed from a master row. product_id and price stay as raw
 * strings, while id, coin_num and sort are parsed as integers. A missing column throws during
 * construction.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaymentCoin : RecordBase<PaymentCoin>
{
    public int id { get; private set; }
    public string product_id { get; private set; }
    public string name { get; private set; }
    public int coin_num { get; private set; }
    public string price { get; private set; }
    public int sort { get; private set; }

    public static implicit operator PaymentCoin(Dictionary<string, string> record)
    {
        return new PaymentCoin(record);
    }

    public PaymentCoin(Dictionary<string, string> record)
    {
        id = int.Parse(record["id"]);
        product_id = record["product_id"];
        name = record["name"];
        coin_num = int.Parse(record["coin_num"]);
        price = record["price"];
        sort = int.Parse(record["sort"]);
    }
}
