/*
 * Adapts the confirm dialog to multi-draw buttons. It ties the retry button and the draw count to
 * the remaining count of the Many count type. For gacha types without an opening animation, it
 * shows the results as slots in a GachaManyResult dialog, one slot per prize. getRank and
 * getRecommend turn each prize's rarity and reward into that slot's rank and caption.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GachaConfirmManyBase : GachaConfirmBase
{
	#region
	public override bool ViewGachaRetry(GachaMaster gachaMaster)
	{
		// Medal and coin draws allow a retry only while LastGachaCount for the Many type is above
		// zero; every other type always allows one.
		switch( gachaMaster.GetEnumGachaType() )
		{
		case GachaMaster.GachaType.Medal:
		case GachaMaster.GachaType.Coin:
			return LastGachaCount( gachaMaster, GachaDataApply.GachaCountType.Many ) > 0;
		default:
			return true;
		}
	}
	
	/// <summary>
	/// The count shown in the result is the remaining Many count, not the gachaNum field.
	/// </summary>
	protected override int LastGachaNum()
	{
		return LastGachaCount( gachaMaster, GachaDataApply.GachaCountType.Many );
	}
	
	protected override void OpenResultDialog( List<Dictionary<string, object>> gachaResultPrize )
	{
		switch( gachaMaster.GetEnumGachaType() )
		{
		case GachaMaster.GachaType.Medal:
		case GachaMaster.GachaType.Coin:
		case GachaMaster.GachaType.Mutate:
			GameObject apiParent = ApiParentGameObject();
			GameObject dialogAnim = DialogController.Open( apiParent, "Gacha/GachaAnim", false);
			GameObject dialogAnimController = dialogAnim.transform.FindChild( DialogBase.childName ).gameObject;
			GachaAni gachaAni = dialogAnimController.GetComponent<GachaAni>();
			gachaAni.parentObject = apiParent;
			gachaAni.gachaResult = gachaResultPrize;
			gachaAni.parentObject = apiParent;
			gachaAni.gachaMaster = gachaMaster;
			gachaAni.gachaNum = LastGachaNum();
			gachaAni.clickCloseGachaResult = ClickCloseGachaResult;
			gachaAni.viewGachaRetry = ViewGachaRetry;
			gachaAni.SetGachaResult();
			dialogAnim.SetActive(true);
			
			
			break;
			
		case GachaMaster.GachaType.BargainSilver:
		case GachaMaster.GachaType.BargainGold:
		// Unlike the base class, the bargain types fall through to the multi-result dialog here
		// instead of the bargain animation.
		default:
			// オープニング処理がないガチャは複数結果の演出を表示する
			GameObject apiParent2 = ApiParentGameObject();
			GameObject dialog = DialogController.Open( apiParent2, "Gacha/GachaManyResult", false);
			GameObject dialogController = dialog.transform.FindChild( DialogBase.childName ).gameObject;
			GachaManyResult gachaManyResult = dialogController.GetComponent<GachaManyResult>();
			gachaManyResult.parentObject = apiParent2;
			gachaManyResult.gachaMaster = gachaMaster;
			gachaManyResult.gachaNum = LastGachaNum();
			gachaManyResult.clickCloseGachaResult = ClickCloseGachaResult;
			gachaManyResult.viewGachaRetry = ViewGachaRetry;
			
			// ガチャの結果を画面上に配置
			int index = 1;
			// Slot numbers start at 1 and advance only for prizes that have a "kind", so skipped
			// entries leave no gap. For example, prizes A, one without a kind, and B become slots
			// 1 and 2.
			foreach( Dictionary<string, object> gachaResult in gachaResultPrize )
			{
				if( !gachaResult.ContainsKey("kind") )
					continue;
				
				// "item_id", "kind", "item_num" and "rare" must be present; "after" and "before"
				// default to 0 when missing.
				RewardView rewardView = new RewardView( gachaResult[ "item_id" ].ToInt(), gachaResult[ "kind" ].ToInt(), gachaResult[ "item_num" ].ToInt() );
				
				// ガチャ結果から必要な情報を取り出し、スロットに割り当て
				gachaManyResult.makePrefab( index,
				                           getRank( gachaResult[ "rare" ].ToInt() ),
				                           (int)rewardView.rewardKind,
				                           rewardView.rewardItemId,
				                           gachaResult[ "rare" ].ToInt(),
				                           (gachaResult.ContainsKey("after")?gachaResult[ "after" ].ToInt():0),
				                           (gachaResult.ContainsKey("before")?gachaResult[ "before" ].ToInt():0),
				                           getRecommend( rewardView ), false
				                           );
				index++;
			}
			
			// スロットを画面に配置
			gachaManyResult.initWithPosition();
			
			// Slots are placed before the dialog is shown, and playback starts only after the
			// dialog is active.
			dialog.SetActive(true);
			
			gachaManyResult.startPlay();
			break;
		}
		isFinished = false;
		isGachaExec = false;
		isClickOK = true;
		Close(gameObject);
	}

	/// <summary>
	/// Maps rarity to a sort rank where 1 is the highest: SR, SSR and SP give 1, R gives 2, N gives
	/// 3, and any other value gives 4.
	/// </summary>
	protected int getRank( int rare )
	{
		int rank = 0;
		switch( (CosplayBase.Rare)rare )
		{
			case CosplayBase.Rare.N: 	rank = 3; 	break;		// Nは3位
			case CosplayBase.Rare.R: 	rank = 2; 	break;		// Rは2位
			case CosplayBase.Rare.SR:			// SRは1位
			case CosplayBase.Rare.SSR:			// SSRは1位
			case CosplayBase.Rare.SP:			// SPは1位
				rank = 1; 	break;
			default:					rank = 4;	break;		// それ以外は4位。とりあえずハートとか
		}
		return rank;
	}
	
	/// <summary>
	/// Builds the slot caption: a cosplay shows name1 and name2 on two lines, an adult effect shows
	/// its item_name, and every other kind gets an empty string.
	/// </summary>
	protected string getRecommend( RewardView rewardView )
	{
		switch( rewardView.rewardKind )
		{
		case ItemType.Kind.Cosplay:
			CosplayBase cosplayBase = rewardView.GetMasterCosplayBase();
			return string.Format("{0}\n{1}", cosplayBase.name1, cosplayBase.name2 );
			
		case ItemType.Kind.Adult:
			AdultEffect adultEffect = rewardView.GetMasterAdultEffect();
			return adultEffect.item_name;
			
		case ItemType.Kind.Supporter:
			return string.Empty;
			
		default:
			return string.Empty;
		}
	}
	
	#endregion
}
