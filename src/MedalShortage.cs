/*
 * Tells the player they lack medals and offers to open the medal shop. Both the yes button and
 * closing the window reactivate the ScrollView and ArrowPanel under this dialog's grandparent.
 */
using UnityEngine;

public class MedalShortage : DialogBase
{

	// メダル不足
	protected override void Awake()
	{
		UILabel message1	= transform.FindChild(@"string1").GetComponent<UILabel>();
		UILabel message2	= transform.FindChild(@"string2").GetComponent<UILabel>();
		
		message1.text		= L10n.Get("メダルが足りません。");
		message2.text		= L10n.Get("メダルショップへ行く？");
	}
	
	public override void Close(GameObject go)
	{
		base.Close(go);
	}
	
	// 「はい」ボタン
	public void OnClickButton2()
	{
		// The shop is opened under PanelMenu only, and this dialog then closes.
		RefreshScrollView();
		GameObject parentObj = GameObject.Find( "PanelMenu" );
		DialogController.Open( parentObj, @"Medal/MedalShop", false );
		base.Close(gameObject);
	}
	
	public override void CloseWindow()
	{
		RefreshScrollView();
		AudioPlayer.PlaySE("Select");
		base.CloseWindow();
	}
	
	private void RefreshScrollView()
	{
		// Assumes a parent and grandparent exist. Find without a slash only searches the
		// grandparent's direct children.
		GameObject parent = gameObject.transform.parent.gameObject;
		GameObject parentOfParent = parent.gameObject.transform.parent.gameObject;
		// ScrollViewを探して非表示にしたのを戻す
		if (parentOfParent.transform.Find(@"ScrollView") != null)
		{
			GameObject scrollViewObj = parentOfParent.transform.Find(@"ScrollView").gameObject;
			scrollViewObj.SetActive(true);
		}

		if (parentOfParent.transform.Find("ArrowPanel") != null) {
			GameObject arrowPanel = parentOfParent.transform.Find("ArrowPanel").gameObject;
			arrowPanel.SetActive(true);
		}
	}
}
