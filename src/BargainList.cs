/*
 * Shows what the bargain gachas can award, with one grid for each of two tabs. Awake caches the
 * tab background objects, wires the close and tab buttons, and prepares the Normal and Premium
 * grids through the GachaBoxPrizeList base. Draw loads the silver and gold gacha masters from
 * BargainStatus and opens the Premium tab. SetListView then swaps the tab backgrounds and fills
 * the grid from the silver master for Normal or the gold master for Premium. Close runs the
 * bargainRefresh callback before the base close.
 */
using UnityEngine;

public class BargainList : GachaBoxPrizeList
{
	public BargainRefresh bargainRefresh;
	private GameObject buttonNormalBgOn;
	private GameObject buttonNormalBgOff;
	private GameObject buttonPremiumBgOn;
	private GameObject buttonPremiumBgOff;
	private GachaMaster gachaSilver;
	private GachaMaster gachaGold;
	/// <summary>
	/// True only while Draw selects the first tab, so that programmatic click plays no select
	/// sound.
	/// </summary>
	private bool isLoad;
	
	protected override void Awake ()
	{
		uiScrollView = transform.FindChild("BG/InnerBG/ScrollView").GetComponent<UIScrollView>();
		
		var buttonClose = transform.FindChild("ButtonClose").gameObject;
		var buttonNormal = transform.FindChild("BG/InnerBG/BtnNormal").gameObject;
		var buttonPremium = transform.FindChild("BG/InnerBG/BtnPremium").gameObject;
		buttonNormalBgOn = buttonNormal.transform.FindChild("BGOn").gameObject;
		buttonNormalBgOff = buttonNormal.transform.FindChild("BGOff").gameObject;
		buttonPremiumBgOn = buttonPremium.transform.FindChild("BGOn").gameObject;
		buttonPremiumBgOff = buttonPremium.transform.FindChild("BGOff").gameObject;
		
		UIEventListener.Get(buttonClose).onClick = Close;
		UIEventListener.Get(buttonNormal).onClick = OnClickButtonNormal;
		UIEventListener.Get(buttonPremium).onClick = OnClickButtonPremium;
		
		// Starting at None keeps Draw's first OnClickButtonPremium from being skipped by the
		// already-selected check.
		clickButtonType = ButtonType.None;
		SetInitializPrizeData(ButtonType.Normal, uiScrollView.transform.FindChild("GridListNormal").GetComponent<UIGrid>());
		SetInitializPrizeData(ButtonType.Premium, uiScrollView.transform.FindChild("GridListPremium").GetComponent<UIGrid>());
		
		transform.FindChild("BG/InnerBG/Label").GetComponent<UILabel>().text
			= L10n.Get("なにが当たるかはお楽しみだゾ！");
	}
	
	public override void Draw()
	{
		isLoad = true;
			
		var status = new BargainStatus();
		if (!status.IsBargainEnable())
		{
			Close(gameObject);
			return;
		}
		
		gachaSilver = status.GetGachaSilver();
		gachaGold = status.GetGachaGold();
		
		// Needs gachaSilver and gachaGold loaded just above, because SetListView passes them to
		// SetGrid.
		OnClickButtonPremium(gameObject);
		
		isLoad = false;
	}
	
	public override void Close(GameObject go)
	{
		if (bargainRefresh != null)
		{
			bargainRefresh();
		}
		base.Close(gameObject);
	}
	
	private void SetListView()
	{
		if (clickButtonType == ButtonType.Normal)
		{
			buttonNormalBgOn.SetActive(true);
			buttonNormalBgOff.SetActive(false);
			
			buttonPremiumBgOn.SetActive(false);
			buttonPremiumBgOff.SetActive(true);
			SetGrid(clickButtonType, gachaSilver);
		}
		else
		{
			buttonNormalBgOn.SetActive(false);
			buttonNormalBgOff.SetActive(true);
			
			buttonPremiumBgOn.SetActive(true);
			buttonPremiumBgOff.SetActive(false);
			SetGrid(clickButtonType, gachaGold);
		}
	}
	
	public void OnClickButtonNormal( GameObject go)
	{
		// Clicking the tab that is already shown does nothing and plays no sound.
		if (clickButtonType == ButtonType.Normal)
		{
			return;
		}
		
		if (!isLoad)
		{
			AudioPlayer.PlaySingleSE("Select");
		}

		clickButtonType = ButtonType.Normal;
		
		SetListView();
	}
	
	public void OnClickButtonPremium(GameObject go)
	{
		if (clickButtonType == ButtonType.Premium)
		{
			return;
		}
		
		if (!isLoad)
		{
			AudioPlayer.PlaySingleSE("Select");
		}

		clickButtonType = ButtonType.Premium;
		
		SetListView();
	}
}
