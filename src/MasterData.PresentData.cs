/*
 * Keeps the present list parsed from server records and answers per-index questions about it: the
 * raw entry, an icon sprite name and a display name. Item ids encode their category by range. Ids
 * above 300000 or above 100000 are decoded by subtracting that border; the rest are looked up
 * directly. Display names come from the adult_effect, cosplay_base or item_type master lists. The
 * list is a static field, so constructing a new PresentData replaces the data every instance
 * reads, and DropPresent removes entries from that same shared list.
 */
using UnityEngine;
using System;

using System.Collections.Generic;


public class PresentData : RecordBase<PresentData>
{
	/******************************************
	 * 構造体群
	 * ***************************************/
	public enum PresentTypeId{
		BAG 		      = 1001,
		GOLD_GIVE         = 2001,
		GOLD_BUY          = 2002,
		MEDAL			  = 3001,
		ITEM_DASH         = 4001,
		ITEM_SHELD		  = 4002,
		TENSION			  = 8001,
		COSPLAY_BORDER    = 100000, 
		SUPPORTER_BORDER  = 200000,
		ADULT_BORDER	  = 300000,
	};

	public struct Present{
		public int id;
		public int item_id;
		public int item_num;
		public string mes;
    }

	/******************************************
	 * 内部変数群
	 * ****************************************/
	static private List<Present> presentData;
	
	/// <summary>
	/// 画像名。該当はitemTypeを参照。
	/// </summary>
	static Dictionary<int, string> dict_sprite_name = new Dictionary<int, string>(){
		{ (int)PresentTypeId.BAG, 				"itemico_bag" },
		{ (int)PresentTypeId.GOLD_GIVE, 		"itemico_gball" },
		{ (int)PresentTypeId.GOLD_BUY, 			"itemico_gball" },
		{ (int)PresentTypeId.MEDAL, 			"itemico_medal" },
		{ (int)PresentTypeId.ITEM_DASH, 		"itemico_rocket" },
		{ (int)PresentTypeId.ITEM_SHELD, 		"itemico_kasdama" },
		{ (int)PresentTypeId.TENSION, 			"itemico_misae" },
		{ (int)PresentTypeId.COSPLAY_BORDER, 	"cosplay_" },
		{ (int)PresentTypeId.ADULT_BORDER, 		"adult_" },
	};


	/******************************************
	 * 独自生成メソッド
	 * ***************************************/
	public PresentData(List<object> record)
	{	
		// The list is reset before the null check, so a null record leaves an empty list rather
		// than the previous one.
		presentData = new  List<Present>();
		if(record == null)
		{        
			return;
		}
		
		// Entries that are not Dictionary<string, object> become null here, and DataCreate would
		// then throw on them.
		List<Dictionary<string, object>> dict = CastArrObjToDictionary(record);
		
		for (int i = 0; i < dict.Count; i++) {
			presentData.Add( DataCreate(dict[i]) );
		}

	}

	/******************************************
	 * 実装メソッド
	 * ***************************************/
	private Present DataCreate(Dictionary<string, object > record)
	{
		return new Present()
		{
			id 		 = Int32.Parse( record["id"].ToString() ),
			item_id  = Int32.Parse( record["item_id"].ToString() ),
			item_num = Int32.Parse( record["item_num"].ToString() ),
			mes 	 = record["mes"].ToString()
		};
	}
	
	public Present GetData(int _n)
	{
		// An index outside the list returns a default Present, with zero ids and a null mes,
		// instead of throwing.
		if(_n < 0 || presentData.Count <= _n)
		{
			return default(Present);
		}
		return presentData[_n];
	}
	
	public string GetSpriteName(int _n)
	{
		if(_n < 0 || presentData.Count <= _n)
		{
            return string.Empty;
		}

		//アドバルーンの時は違うアイコンのスプライトを表示＋枕詞着ける...
		if (presentData [_n].item_id > (int)PresentTypeId.ADULT_BORDER) {
			// Adult entries are handled here; for example, 301002 becomes "adult_1002_ico". This
			// check must stay before the cosplay one, because every adult id is also above the
			// cosplay border.
			return string.Format ("{0}{1}_ico", dict_sprite_name [( int)PresentTypeId.ADULT_BORDER], 
			                      presentData [_n].item_id - ( int)PresentTypeId.ADULT_BORDER);
		}

		if(presentData [_n].item_id > (int)PresentTypeId.COSPLAY_BORDER){
			return string.Format("{0}{1}_ico",dict_sprite_name[(int)PresentTypeId.COSPLAY_BORDER],
			                     presentData[_n].item_id - (int)PresentTypeId.COSPLAY_BORDER);
		}		             

		if(dict_sprite_name.ContainsKey(presentData[_n].item_id))
		{
			return dict_sprite_name[presentData[_n].item_id];
		}
		return string.Empty;
	}
	
	public string GetItemName(int _n)
	{
		if(_n < 0 || presentData.Count <= _n)
		{
            return string.Empty;
		}
		
		//アドバルーンの時は名前がかなりややこしい
		if (presentData [_n].item_id > (int)PresentTypeId.ADULT_BORDER) {
			List<Dictionary<string, string>> masterAdult = GameData.masterData.GetList("adult_effect");
			
			Dictionary<string, string> item = masterAdult.Find( d => {
				// The offset id is split as in ItemType, so 301002 matches adult_id "1000" and
				// item_id "2".
				return d["adult_id"].ToString() == ( (presentData[_n].item_id - (int)PresentTypeId.ADULT_BORDER) / 1000*1000 ).ToString()
					&& d["item_id"].ToString() == ( (presentData[_n].item_id - (int)PresentTypeId.ADULT_BORDER) % 1000 ).ToString();
			});

			if(item != null)
			{
				return item["item_name"];
			}

		} else if(presentData[_n].item_id > (int)PresentTypeId.COSPLAY_BORDER){
			// An id with no master row finds null, which is checked before the cast to CosplayBase.
			Dictionary<string, string> item = GameData.masterData.GetList("cosplay_base").Find( d => {
				return d["card_id"].ToString() == ( presentData[_n].item_id - (int)PresentTypeId.COSPLAY_BORDER ).ToString();

			});

			if(item != null)
			{
				return ((CosplayBase)item).name;
			}

		} else {
			// Plain items are matched on item_id in the item_type master and return its name
			// column. No match gives an empty string.
			List<Dictionary<string, string>> masterItem = GameData.masterData.GetList("item_type");

			Dictionary<string, string> item = masterItem.Find( d => {
				return d["item_id"].ToString() == presentData[_n].item_id.ToString();
			});
			
			if(item != null)
			{
				return item["name"];
			}
			
			return string.Empty;
		}
		
		return string.Empty;
	}
	
	public int Length
	{
		get{
			return presentData.Count;
		}
	}
	
	/// <summary>
	/// Removes only the first entry whose id matches. An unknown id leaves the list untouched.
	/// </summary>
	public void DropPresent(int _id)
	{
		int targetN = -1;
		for (int i = 0; i < presentData.Count; i++) {
			if(presentData[i].id == _id)
			{
				targetN = i;
				break;
			}
		}
		
		//リストから該当プレゼントを削除
		if(targetN >= 0){
			presentData.Remove(presentData[targetN]);
		}
	}
	
	
	/******************************************
	 * クラス切り替えメソッド
	 * ***************************************/	
	private List<Dictionary<string, object > > CastArrObjToDictionary(List<object> obj)
	{
		// ConvertAll keeps the list's length and order, so present indexes line up with the server
		// records.
		return obj.ConvertAll<Dictionary<string, object>>(o => o as Dictionary<string, object>);
	}

	/// <summary>
	/// Static form of GetSpriteName that works from an item id instead of a list index. Negative
	/// ids return an empty string, as do ids at or below 100000 that are not in the table.
	/// </summary>
	public static string GetSpriteNameFromItemId(int itemId)
	{
		if (itemId < 0)
		{
			return string.Empty;
		}
		
		//アドバルーンの時は違うアイコンのスプライトを表示＋枕詞着ける...
		if (itemId > (int)PresentTypeId.ADULT_BORDER)
		{
			return string.Format("{0}{1}_ico", dict_sprite_name[(int)PresentTypeId.ADULT_BORDER], 
			                     itemId - (int)PresentTypeId.ADULT_BORDER);
		}
		
		if(itemId > (int)PresentTypeId.COSPLAY_BORDER)
		{
			return string.Format("{0}{1}_ico",dict_sprite_name[(int)PresentTypeId.COSPLAY_BORDER],
			                     itemId - (int)PresentTypeId.COSPLAY_BORDER);
		}		             
		
		if(dict_sprite_name.ContainsKey(itemId))
		{
			return dict_sprite_name[itemId];
		}
		return string.Empty;
	}
}
