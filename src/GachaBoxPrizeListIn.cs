/*
 * Fills one prize row of a box gacha list from its GachaBoxPrize. Draw picks a layout by prize
 * kind: cosplay and adult prizes show an icon, a rarity image and two labels, supporter prizes
 * remove the row, and any other kind shows the icon and labels without a rarity image. ViewReward
 * builds the RewardView that every layout shares; it sets the icon, the count, the name and the
 * optional "New" marker. Draw then chooses the row background from the recommend value.
 */
using UnityEngine;

public class GachaBoxPrizeListIn : MonoBehaviour
{
	public GachaBoxPrize gachaBoxPrize;

	# region
	public void Draw()
	{
		// 報酬の描画
		switch( (ItemType.Kind)gachaBoxPrize.kind )
		{
		case ItemType.Kind.Cosplay:
			ViewPrizeCosplay();
			break;
			
		case ItemType.Kind.Adult:
			ViewPrizeAdult();
			break;
			
		case ItemType.Kind.Supporter:
			// Destroy takes effect at the end of the frame, so the background sprite below is
			// still set on this row.
			Destroy( gameObject );
			break;
			
		default:
			ViewPrizeItemOther();
			break;
		}
		
		UISprite bgUisprite = transform.GetComponent<UISprite>();
		bgUisprite.spriteName = "item_ye_l";
		
		// The thresholds are checked from the highest down: recommend 25 gives "item_rd_l", 15
		// gives "item_bl_l", and any value below 10 keeps "item_ye_l".
		if( gachaBoxPrize.recommend >= 20 )
		{
			bgUisprite.spriteName = "item_rd_l";
		}
		else if( gachaBoxPrize.recommend >= 10 )
		{
			bgUisprite.spriteName = "item_bl_l";
		}
	}
	
	/// <summary>
	/// The caller decides which label receives the count and which receives the name. The returned
	/// RewardView lets cosplay and adult rows look up their rarity image.
	/// </summary>
	private RewardView ViewReward(GameObject rewardNumImageObj, UILabel rewardNumLabel, UILabel rewardNameLabel)
	{
		// 報酬設定
		RewardView rewardView = new RewardView( gachaBoxPrize.item_id, gachaBoxPrize.kind, gachaBoxPrize.item_num );
		rewardView.SetImage( rewardNumImageObj, RewardView.ImageType.Icon );
		rewardView.SetRewardNum( rewardNumLabel );
		rewardNameLabel.text = rewardView.GetRewardName();
		
		IsNew( rewardView );
		
		return rewardView;
	}
	
	private void ViewPrizeCosplay()
	{
		// 報酬オブジェクト設定
		GameObject rewardNumImageObj  = transform.FindChild("ImgIcon").gameObject;
		GameObject rankImageObj       = transform.FindChild("ImgRare").gameObject;
		GameObject labelObj1          = transform.FindChild("Label1").gameObject;
		GameObject labelObj2          = transform.FindChild("Label2").gameObject;
		
		// Label2 receives the count and Label1 receives the name.
		RewardView rewardView = ViewReward(rewardNumImageObj, labelObj2.GetComponent<UILabel>(), labelObj1.GetComponent<UILabel>());

		rankImageObj.GetComponent<UISprite>().spriteName
			= rewardView.GetMasterCosplayBase().imgRare;
		
		rewardNumImageObj.SetActive(true);
		rankImageObj.SetActive(true);
		labelObj1.SetActive(true);
		labelObj2.SetActive(true);
	}
	
	private void ViewPrizeItemOther()
	{
		// 報酬オブジェクト設定
		GameObject rewardNumImageObj  = transform.FindChild("ImgIcon").gameObject;
		// Other item kinds put the name in Label3 instead of Label1, and they leave ImgRare and
		// Label1 as the prefab has them.
		GameObject labelObj1          = transform.FindChild("Label3").gameObject;
		GameObject labelObj2          = transform.FindChild("Label2").gameObject;

		// 報酬設定
		ViewReward(rewardNumImageObj, labelObj2.GetComponent<UILabel>(), labelObj1.GetComponent<UILabel>());
		
		rewardNumImageObj.SetActive(true);
		labelObj1.SetActive(true);
		labelObj2.SetActive(true);
	}
	
	private void ViewPrizeAdult()
	{
		// 報酬オブジェクト設定
		GameObject rewardNumImageObj  = transform.FindChild("ImgIcon").gameObject;
		GameObject rankImageObj       = transform.FindChild("ImgRare").gameObject;
		GameObject labelObj1          = transform.FindChild("Label1").gameObject;
		GameObject labelObj2          = transform.FindChild("Label2").gameObject;
		
		RewardView rewardView = ViewReward(rewardNumImageObj, labelObj2.GetComponent<UILabel>(), labelObj1.GetComponent<UILabel>());
		
		rankImageObj.GetComponent<UISprite>().spriteName
			= rewardView.GetMasterAdultEffect().imgRare;
		
		rewardNumImageObj.SetActive(true);
		rankImageObj.SetActive(true);
		labelObj1.SetActive(true);
		labelObj2.SetActive(true);
	}
	
	
	protected void IsNew( RewardView rewardView )
	{
		// The "New" child is optional; a row whose prefab lacks it shows no marker and raises no
		// error.
		Transform newTransform = transform.FindChild("New");
		
		if( newTransform != null )
		{
			newTransform.gameObject.SetActive( rewardView.IsNew() );
		}
	}
	
	
	#endregion
}
