/*
 * One coin-shop entry (shop, item id, name, quantity, coin price and sort key), parsed from a
 * string record.
 */
using System.Collections.Generic;

public class CoinItem : RecordBase<CoinItem>
{
	public enum ShopTypeId
	{
		// 通貨（メダル）
		MEDAL = 1000,
		// カスタマイズ（かばん）
		BAG = 2000,
	}
	/// <summary>
	/// Kept as a plain int. ShopTypeId names the values 1000 and 2000, but nothing here casts to it
	/// or checks against it.
	/// </summary>
	public int shop_id {get; private set;}
	public int id{get; private set;}
	public string name{get; private set;}
	public int num{get; private set;}
	public int coin_price{get; private set;}
	public int sort{get; private set;}

	public CoinItem(Dictionary<string, string> record)
	{
		shop_id = int.Parse(record["shop_id"]);
		id = int.Parse(record["id"]);
		name = record["name"];
		num = int.Parse(record["num"]);
		coin_price = int.Parse(record["coin_price"]);
		sort = int.Parse(record["sort"]);
	}
	
	public static implicit operator CoinItem(Dictionary<string, string> record)
	{
		return new CoinItem(record);
	}
}
