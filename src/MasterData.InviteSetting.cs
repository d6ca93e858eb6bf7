/*
 * Parses one invite master row of string fields into typed read-only properties. id, item_id, kind
 * and item_num go through Int32.Parse, and start_at and end_at go through DateTime.Parse. A
 * missing column throws KeyNotFoundException and a malformed value throws FormatException. The
 * implicit conversion below lets a raw row dictionary be assigned straight to an InviteSetting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InviteSetting : RecordBase<InviteSetting>
{
/******************************************
 * 内部変数群
 * ****************************************/

/******************************************
 * public変数
 * ***************************************/	
	// id
	public int id { get; private set; }

	// タイトル
	public string title { get; private set; }

	// アイテムID
	public int item_id { get; private set; }

	// 種類
	public int kind { get; private set; }

    // 個数
    public int item_num { get; private set; }
    
	// メッセージ
    public string mes { get; private set; }

    // 開始日時
    public DateTime start_at { get; private set; }
    
	// 終了日時
    public DateTime end_at { get; private set; }
  
/******************************************
 * 実装メソッド
 * ***************************************/

	public InviteSetting(Dictionary<string, string> record)
	{
        // id
        id = Int32.Parse(record["id"]);

        // タイトル
        title = record["title"];

        // アイテムID
        item_id = Int32.Parse(record["item_id"]);

        // 種類
        kind = Int32.Parse(record["kind"]);

        // 個数
        item_num = Int32.Parse(record["item_num"]);

        // メッセージ
        mes = record["mes"];

        // 開始日時
        start_at = DateTime.Parse(record["start_at"]);
        
        // 終了日時
        end_at = DateTime.Parse(record["end_at"]);
	}	
		
/******************************************
 * 独自型生成
 * ***************************************/
	public static implicit operator InviteSetting(Dictionary<string, string> record)
	{
		// Each conversion builds a new record, so converting the same dictionary twice yields two
		// separate objects that each parse the row again.
		return new InviteSetting(record);	
	}
	
}
