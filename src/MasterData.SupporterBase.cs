/*
 * Parses one supporter character row and derives the sprite and label names the UI uses from
 * character_id and rare. SupporterIdList turns the three supporter columns into the ids to show,
 * falling back to the character itself. The optional columns firstname, index_atlas and
 * index_image get defaults when absent; every other column is required.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupporterBase : RecordBase<SupporterBase>
{
	/******************************************
	 * 外部からの参照用変数
	 * ***************************************/
	public int character_id{ get; private set; }
	public string name{ get; private set; }
    public string firstname { get; private set; }
    public int rare{ get; private set; }
	public int medal_price{ get; private set; }
	public int coin_price{ get; private set; }
	public string summary{ get; private set; }
	public string text{ get; private set; }
	public int sort{ get; private set; }
	public int new_flg{ get; private set; }

    public int index_atlas { get; private set; }
    public int index_image { get; private set; }
    
    /// <summary>
    /// Unlike the properties above, these six values are public fields and can be changed after
    /// construction.
    /// </summary>
    public int supporter_1;
	public int supporter_2;
	public int supporter_3;
	public int supporter_lv_1;
	public int supporter_lv_2;
	public int supporter_lv_3;
	
	public string imgChara{
		get{		
			return string.Format("supporter_{0}", character_id.ToString() );
		}
	}

	public string imgIco{
		get{		
			return string.Format("supporter_{0}_ico", character_id.ToString() );
		}
	}

	public string imgCharaName{
		get{
			return GetImgCharaName();	
		}

	}

    public string imgCharaNameAll
    {
        get
        {
            return GetNameAll();
        }
    }

	public string imgRare{
		get{
			return RareImgPath();
		}
	}
	
	/// <summary>
	/// rare values 9, 4, 3 and 2 each have their own badge; any other value, including 1, uses the
	/// normal one.
	/// </summary>
	private string RareImgPath()
	{
		switch (rare) {
		case 9: return "rare_sp_jp";
		case 4: return "rare_ssr_jp";
		case 3: return "rare_sr_jp";
		case 2: return "rare_r_jp";
		default: return "rare_n_jp";
		}
	}
	
	/// <summary>
	/// Returns the longest leading run of positive supporter ids. For example, 5, 7, 0 gives [5,
	/// 7], while 0, 7, 9 gives only [character_id] because supporter_1 is not positive.
	/// </summary>
	public int[] SupporterIdList()
	{
		if(supporter_1 > 0 && supporter_2 > 0 && supporter_3 > 0)
		{
			return new int[3]{supporter_1, supporter_2, supporter_3};	
		}

		if(supporter_1 > 0 && supporter_2 > 0)
		{
			return new int[2]{supporter_1, supporter_2};	
		}

		if(supporter_1 > 0)
		{
			return new int[1]{supporter_1};	
		}

		return new int[1]{character_id};	
	}

	//ポノは別リソースフォルダから
	private string GetImgCharaName()
	{	
		// Five character ids reuse the image of another id. All others build "supporter_{id}_jp";
		// for example, 12345 gives "supporter_12345_jp".
		switch (character_id) {
		case 12000:	return "supporter_6000_jp";//ポノさん
		case 13010:	return "supporter_1000_jp";//ハゲコさん
		case 13020:	return "supporter_2000_jp";//契約の炎マダラさん
		case 13030:	return "supporter_3000_jp";//契約の雷ネアさん
		case 13040:	return "supporter_4000_jp";//契約の幻ムジナさん
		default:	return string.Format ("supporter_{0}_jp", character_id.ToString ());
		}
	}

    // サポート名と姓
    private string GetNameAll()
    {
        // With a first name, the result is "firstname name"; for example, "A" and "B" give "A B".
        // With no first name, only name is returned.
        if (string.IsNullOrEmpty(firstname))
        {
            return name;
        }

        return string.Format("{0} {1}", firstname, name);
    }

    public int IndexAtlas()
    {
        return index_atlas;
    }

    public int IndexImage()
    {
        return index_image;
    }

	
	/******************************************
	 * マスターデータからの呪文　詳しい説明は省略(*ノωノ)
	 * ***************************************/
	public static implicit operator SupporterBase(Dictionary<string, string> record)
	{
		return new SupporterBase(record);	
	}

	/******************************************
	 * 独自型生成
	 * ***************************************/	
	public SupporterBase(Dictionary<string, string> record)
	{
		character_id = int.Parse(record["character_id"]);
		name = record["name"];
        // firstname may be absent from the row; it then becomes an empty string, which GetNameAll
        // treats as no first name.
        firstname = (!record.ContainsKey("firstname")) ? string.Empty : record["firstname"];
        rare = int.Parse(record["rare"]);
		medal_price = int.Parse(record["medal_price"]);
		coin_price = int.Parse(record["coin_price"]);
		summary = record["summary"];
		text = record["text"];
		sort = int.Parse(record["sort"]);
		new_flg = int.Parse(record["new_flg"]);
		supporter_1 = int.Parse(record["supporter_1"]);
		supporter_2 = int.Parse(record["supporter_2"]);
		supporter_3 = int.Parse(record["supporter_3"]);
		supporter_lv_1 = int.Parse(record["supporter_lv_1"]);
		supporter_lv_2 = int.Parse(record["supporter_lv_2"]);
		supporter_lv_3 = int.Parse(record["supporter_lv_3"]);

        // The atlas and image indexes both default to 1 when their column is missing; when
        // present, they must parse as integers.
        index_atlas = (!record.ContainsKey("index_atlas")) ? 1 : int.Parse(record["index_atlas"]);
        index_image = (!record.ContainsKey("index_image")) ? 1 : int.Parse(record["index_image"]);
    }
}
