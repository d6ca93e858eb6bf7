/*
 * Lists medal packs from the coin_item master and opens the purchase confirmation for buttons 1 to
 * 5. A pack maps to its button by id minus the shop id 1000. Opening a pack needs enough coins;
 * otherwise the coin shortage dialog opens. The gold, bag and starter-set buttons switch to those
 * shops, opened under PanelMenu or, failing that, LoginPanel, and close this one. The set button
 * and its layout depend on the isStarterSet flag read in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class MedalShop : DialogBase
{
	/// <summary>
	/// All coin_item rows are loaded. Start filters them by shop_id, while OpenConfirm matches on
	/// id alone.
	/// </summary>
	private List<CoinItem> coinItem = new List<CoinItem>();
	private bool isStarterSet;
	
	protected override void Awake()
	{
		List<Dictionary<string, string>>  coinItemData = GameData.masterData.GetList("coin_item");
		foreach (Dictionary<string, string> _item in coinItemData)
		{
			coinItem.Add( new CoinItem(_item) );
		}
		// True only when the key exists and its text parses as a bool. bool.Parse throws on any
		// other text.
		isStarterSet = GameData.userData.additionalStore.ContainsKey("isStarterSet") && bool.Parse(GameData.userData.additionalStore["isStarterSet"].ToString ());
	}
	
	protected override void Start()
	{
		if (!isStarterSet)
		{
			// Without the starter set, the remaining three buttons are spread to x = -230, 0 and
			// 230, and the set button is hidden.
			transform.Find(@"goldButton").transform.localPosition = new Vector3(-230, 178, 0);
			transform.Find(@"medalButton").transform.localPosition = new Vector3(0, 178, 0);
			transform.Find(@"bagButton").transform.localPosition = new Vector3(230, 178, 0);
			transform.Find(@"setButton").gameObject.SetActive(false);
		}

		// コインショップの金額書き換え
		UILabel txt;
		UILabel label;
		UILabel price;
		int shopId = ShopTypeId();
		foreach (CoinItem item in coinItem)
		{
			if (item.shop_id == shopId)
			{
				// For example, item id 1003 fills the children of button3. Each such path must
				// exist, or GetComponent is called on null.
				label = transform.FindChild(string.Format("button{0}/label", item.id - shopId)).gameObject.GetComponent<UILabel>();
				txt = transform.FindChild(string.Format("button{0}/description", item.id - shopId)).gameObject.GetComponent<UILabel>();
				price = transform.FindChild(string.Format("button{0}/price", item.id - shopId)).gameObject.GetComponent<UILabel>();

				label.text = L10n.Format("{0}枚", item.num.ToString());
				txt.text = string.Empty;
				price.text = item.coin_price.ToString();
			}
		}

		// 閉じるボタンのイベント登録
		GameObject closeButton = transform.FindChild("BG/Button").gameObject;
		UIEventListener.Get(closeButton).onClick = Close;
	}

	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
		base.Close(go);
	}
	
	// 閉じるボタンが押された
	public void OnClickClose()
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Close );
		base.Close(gameObject);
	}
	
	// 交換所ボタンを押す
	public void OnClickButton1()
	{
		OpenConfirm(1);
	}
	
	// 交換所ボタンを押す
	public void OnClickButton2()
	{
		OpenConfirm(2);
	}
	
	// 交換所ボタンを押す
	public void OnClickButton3()
	{
		OpenConfirm(3);
	}
	
	// 交換所ボタンを押す
	public void OnClickButton4()
	{
		OpenConfirm(4);
	}
	
	// 交換所ボタンを押す
	public void OnClickButton5()
	{
		OpenConfirm(5);
	}
	
	// 「きんのたまショップへボタン」が押されたとき
	// きんのたまショップへ
	public void OnClickGoldButton()
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.GoldBall );
		GameObject parentObj = GameObject.Find( "PanelMenu" );
		// LoginPanel is the fallback when no PanelMenu is found, and the same lookup is used for
		// the bag and set shops.
		if ( parentObj == null )
		{
			parentObj = GameObject.Find( "LoginPanel" );
		}
		DialogController.Open( parentObj, @"Gold/GoldShop", false );
		base.Close(gameObject);
	}
	
	// 「かばんショップボタン」が押されたとき
	// かばんショップへ
	public void OnClickBagButton()
	{
		AudioUtil.RandomPlaySingleVoice( AudioUtil.Words.Bag );
		GameObject parentObj = GameObject.Find( "PanelMenu" );
		if ( parentObj == null )
		{
			parentObj = GameObject.Find( "LoginPanel" );
		}
		DialogController.Open( parentObj, @"Bag/BagShop", false );
		base.Close(gameObject);
	}
	
	public void OnClickSetButton()
	{
		// Does nothing without the starter set.
		if (isStarterSet)
		{
			GameObject parentObj = GameObject.Find( "PanelMenu" );
			if ( parentObj == null )
			{
				parentObj = GameObject.Find( "LoginPanel" );
			}
			DialogController.Open( parentObj, @"Set/SetShop", false );
			base.Close(gameObject);
		}
	}
	
	private void OpenConfirm(int num)
	{
		int shopId = ShopTypeId();
		int CoinSum   = GameData.userData.GetInt(Api.Key.CoinSum);
		foreach (CoinItem item in coinItem)
		{
			// Takes the first row in master order whose id minus 1000 equals num and whose price
			// fits the balance. For example, num 2 with item 1002 priced 300 and a balance of 250
			// finds no match and shows GoldShortage.
			if (item.id - shopId == num && CoinSum >= item.coin_price)
			{
				SEPlay("Select");
				// Opened under this shop's parent, and the shop stays open behind it.
				GameObject child = DialogController.Open( transform.parent.gameObject, @"Medal/MedalBuyConfirm", false );
				MedalBuyConfirm panelScript  = child.transform.Find(@"DialogChild").GetComponent<MedalBuyConfirm>();
				panelScript.Display(item.coin_price, item.num, item.id);
				return;
			}
		}
		SEPlay("Error");
		DialogController.Open( gameObject, @"Gold/GoldShortage", false );
	}

	private int ShopTypeId()
	{
		// Constant 1000, used as the id offset and as the shop_id filter.
		return 1000;
	}
}
