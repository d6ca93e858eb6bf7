/*
 * One prize in a box gacha: the card or item it gives, its rarity, its rate and a recommend value.
 * The item fields are optional and default to 0 when the record omits them.
 */
using System.Collections.Generic;

public class GachaBoxPrize : RecordBase<GachaBoxPrize> {
    public int box_gacha_id {get; private set;}
    public int card_id {get; private set;}
    public int rare {get; private set;}
    public int rate {get; private set;}
    public int item_id {get; private set;}
    public int kind {get; private set;}
    public int item_num {get; private set;}
    public int recommend {get; private set;}

	public GachaBoxPrize(Dictionary<string, string> record) {
	    box_gacha_id          = int.Parse(record["box_gacha_id"]);
	    card_id             = int.Parse(record["card_id"]);
	    rare             = int.Parse(record["rare"]);
	    rate                  = int.Parse(record["rate"]);
	    // Each optional key is checked first, but a key that is present must still hold an
	    // integer.
	    item_id               = (!record.ContainsKey("item_id")) ? 0 : int.Parse(record["item_id"]);
	    kind               = (!record.ContainsKey("kind")) ? 0 : int.Parse(record["kind"]);
	    item_num              = (!record.ContainsKey("item_num")) ? 0 : int.Parse(record["item_num"]);
	    recommend              = (!record.ContainsKey("recommend")) ? 0 : int.Parse(record["recommend"]);
	}

    /// <summary>
    /// A non-zero card_id is returned as is; only when it is 0 are the item id and kind passed to
    /// ItemType.convertItemIdFromKind.
    /// </summary>
    public int GetConvertId() {
        if (card_id != 0) { return card_id; }
        return ItemType.convertItemIdFromKind(item_id, kind);
    }

	public static implicit operator GachaBoxPrize(Dictionary<string, string> record) {
		return new GachaBoxPrize(record);
	}
}
