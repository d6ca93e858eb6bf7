/*
 * Shows a "present received" dialog, opened by both the invite and serial flows. The caller sets
 * itemId and userId and then calls Draw, which either shows the item's sprite from master data or
 * hides the image and recentres the text. The OK button runs Accept, which opens the friend detail
 * dialog for a positive userId and then closes.
 */
using UnityEngine;

public class PresentCommon : DialogBase
{
	/// <summary>
	/// An itemId of 0 means no image. Both callers leave it at 0.
	/// </summary>
	public int itemId ;
	public int userId ;
	
	protected override void Awake()
	{
		GameObject button = base.gameObject.transform.FindChild("BG/ButtonOK").gameObject;
		UIEventListener.Get(button).onClick = Accept;
		
		UILabel label1 = transform.FindChild("BG/Label1").GetComponent<UILabel>();
		UILabel label2 = transform.FindChild("BG/Label2").GetComponent<UILabel>();
		label1.text = L10n.Get("プレゼントをゲットしたゾ！");
		label2.text = L10n.Get("※じゅしん箱におくられたゾ");		
	}
	
	public void Draw()
	{
		GameObject go = base.gameObject.transform.FindChild("BG/PresentImage").gameObject;
		
		// With no item, the image is hidden and Label1 moves to (0,50,0) to fill the space.
		if( itemId == 0 ){
			go.SetActive(false);
			
			// なしの場合はレイアウトを調整
			GameObject label1 = base.gameObject.transform.FindChild("BG/Label1").gameObject;
			Vector3 l1p = new Vector3(0,50,0);
			label1.transform.localPosition = l1p;
			
			return;
		}
		
		UISprite sp = go.GetComponent<UISprite>();
		// Cleared first, so a negative ID or an ID missing from master data leaves no sprite
		// shown.
		sp.spriteName = null;
		
		if (itemId > 0) {
			// Linear search of the item_type master list, matching by string form. For example,
			// itemId 5 matches the row whose item_id prints as "5".
			ItemType itemType = (ItemType)GameData.masterData.GetList("item_type")
				.Find(d => d["item_id"].ToString() == itemId.ToString());
			if (itemType != null) {
				sp.spriteName = itemType.sprite_name("m");
			}
		}
	}
	
	public void Accept(GameObject go)
	{
		// Only the invite flow sets userId, so a serial-code present just closes.
		if(userId > 0){
			GameObject parentObj = GameObject.Find("PanelMenu").gameObject;
			GameObject dialog = DialogController.Open(parentObj, "FriendList/FriendInfoDetail", false);
			FriendInfoDetail fi = dialog.transform.FindChild(DialogBase.childName).GetComponent<FriendInfoDetail>();
			fi.playerId = userId;
			fi.Search();
		}
		
		base.Close(go);
	}
}
