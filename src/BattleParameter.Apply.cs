using System.Collections.Generic;
using System.Linq;

public partial class BattleParameter
{
	/// <summary>
	/// 装備コスプレのバトル効果の属性値
	/// Adds the battle effects of this player's costume, at its level, to skillEffect in the same
	/// way as ApplySupporterEffect.
	/// </summary>
	void ApplyCosplayEffect() {
		StatusInfo status = PlayersManager.instance.myStatus;
		string cardID = status.cosplayID.ToString();
		foreach ( CosplayEffect ce in GameData.masterData.GetList( "cosplay_effect" ).FindAll( d => d["card_id"] == cardID ) ) {
			if ( !ce.isBattleEffect() ) continue;
			EffectBase.Type type = (EffectBase.Type)ce.effect_id;
			float value = ce.CalcCosplayEffect( status.cosplayLV );
			skillEffect[type] = skillEffect.ContainsKey( type ) ? skillEffect[type] + value : value;
		}
	}

	/// <summary>
	/// アイテムの比率をマスターデータから設定
	/// Fills itemRatio for the ranks 0 to 3 from the rows of every mission ("0") and then those of
	/// the current mission, so a current row overrides a common row of the same item.
	/// </summary>
	void ApplyItemRatio() {
		for ( int rank = 0; rank < 4; rank++ ) {
			this.itemRatio[rank] = new Dictionary<BattleItemRatio.ItemID, int>();
		}
		List<Dictionary<string, string>> ratios = GameData.masterData.GetList( "battle_item_ratio" );
		if ( ratios == null ) return;
		foreach ( BattleItemRatio r in ratios.FindAll( IsCommonMission ).Concat( ratios.FindAll( IsCurrentMission ) ) ) {
			this.itemRatio[0][r.battle_item_id] = r.first;
			this.itemRatio[1][r.battle_item_id] = r.second;
			this.itemRatio[2][r.battle_item_id] = r.third;
			this.itemRatio[3][r.battle_item_id] = r.fourth;
		}
	}
}
