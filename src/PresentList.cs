/*
 * Shows one row of a present inbox. The list owner sets the public fields and then calls Draw,
 * which fills the message, builds a RewardView from itemId, the derived kind and itemNum, adjusts
 * the layout for cosplay and adult kinds, and wires the receive button. For tension items,
 * OnClickReceive checks BargainStatus first. It may hide the button, open an over-limit
 * confirmation that receives this row's callbacks, or pass itemNo straight to onClickReceiveOne.
 */
using UnityEngine;

public class PresentList : MonoBehaviour
{
	public GameObject parentObj;
	public int itemId ;
	public int itemNum;
	public string message;
	public int itemNo;
	/// <summary>
	/// Callbacks supplied by the list owner. onClickReceiveOne receives this row's itemNo, and both
	/// callbacks are forwarded to the confirmation dialog.
	/// </summary>
	public OnClickReceiveOne onClickReceiveOne;
	public OnClickSetScrollView onClickSetScrollView;
	
	GameObject label1Obj;
	GameObject label2Obj;
	GameObject imgIconObj;
	GameObject buttonReceive;
	
	void Awake()
	{
		label1Obj = transform.FindChild("Label1").gameObject;
		label2Obj = transform.FindChild("Label2").gameObject;
		imgIconObj = transform.FindChild("ImgIcon").gameObject;
		buttonReceive = transform.FindChild("ButtonReceive").gameObject;
		
		UILabel label3 = transform.FindChild("Label3").GetComponent<UILabel>();
		UILabel label4 = transform.FindChild("Label4").GetComponent<UILabel>();
		label3.text = L10n.Get("※既にレベルMAXのコスプレの受取は無効となります。");
		label4.text = L10n.Get("※じぞく力MAXのおうえんスキル受取は無効となります。");
	}
	
	public void OnClickReceive(GameObject go)
	{
		if (GetKindFromItemId() == ItemType.Kind.Tension) {
			BargainStatus bargainStatus = new BargainStatus();
			// When bargaining is disabled, the receive button is hidden and nothing is received.
			if (!bargainStatus.IsBargainEnable()){
				buttonReceive.SetActive(false);
				return;
			}
			
			// Confirmation is needed only when the daily total is not yet at its maximum and
			// itemNum would pass the remaining allowance. If the daily maximum is already reached,
			// the item is received directly.
			if (!bargainStatus.IsTotalPointDailyMax() && bargainStatus.IsOverCheckBargainPoint(itemNum)){
				GameObject dialog = DialogController.Open(parentObj, "InBox/PresentTensionOverConfirm", false);
				var bargain = dialog.transform.FindChild(DialogBase.childName).GetComponent<PresentTensionOverConfirm>();
				bargain.itemNo = itemNo;
				bargain.onClickReceiveOne = onClickReceiveOne;
				bargain.onClickSetScrollView = onClickSetScrollView;
				bargain.Draw();
			}else{
				onClickReceiveOne(itemNo);
			}
		}else{
			onClickReceiveOne(itemNo);
		}
	}
	
	public void Draw()
	{
		label1Obj.GetComponent<UILabel>().text = message;
		
		ItemType.Kind kind = GetKindFromItemId();
		RewardView rv = new RewardView(itemId, (int)kind, itemNum);
		
		rv.SetImage(imgIconObj, RewardView.ImageType.Icon);
		rv.SetRewardNum(label2Obj.GetComponent<UILabel>());
		// SetRewardNum writes the count first, then the reward name is prefixed. For example, name
		// "Bag" and count text "x3" become "Bag x3".
		label2Obj.GetComponent<UILabel>().text = string.Format("{0} {1}", rv.GetRewardName(), label2Obj.GetComponent<UILabel>().text);
		
		// Kinds other than Cosplay and Adult keep the prefab's layout and hide both notice labels.
		switch(kind) {
		case ItemType.Kind.Cosplay:
			{
				label1Obj.transform.localPosition = new Vector3(-48, 20, 0);
				label1Obj.GetComponent<UILabel>().fontSize = 24;
				label2Obj.transform.localPosition = new Vector3(-48, -28, 0);
				label2Obj.GetComponent<UILabel>().fontSize = 24;
				transform.FindChild("Label3").gameObject.SetActive(true);
			}
			break;
		case ItemType.Kind.Adult:
			{
				label1Obj.transform.localPosition = new Vector3(-48, 20, 0);
				label1Obj.GetComponent<UILabel>().fontSize = 24;
				label2Obj.transform.localPosition = new Vector3(-48, -28, 0);
				label2Obj.GetComponent<UILabel>().fontSize = 24;
				transform.FindChild("Label4").gameObject.SetActive(true);
			}
			break;
		}
		
		UIEventListener.Get(buttonReceive).onClick = OnClickReceive;
	}
	
	ItemType.Kind GetKindFromItemId()
	{
		// ID ranges: above 300000 is Adult, and 100001 through 300000 is Cosplay. For example,
		// 150000 is Cosplay, 300000 is Cosplay, and 300001 is Adult. Lower IDs are cast to
		// ItemType.Item.
		if (itemId > 300000) {
			return ItemType.Kind.Adult;
		}else if (itemId > 100000) {
			return ItemType.Kind.Cosplay;
		}
		
		switch((ItemType.Item)itemId) {
		case ItemType.Item.Medal:
			return ItemType.Kind.Medal;
		case ItemType.Item.StartDash:
		case ItemType.Item.Barrier:
			return ItemType.Kind.Item;
		case ItemType.Item.Tension:
			return ItemType.Kind.Tension;
		case ItemType.Item.GoldBall:
		case ItemType.Item.GoldBallPresent:
			return ItemType.Kind.GoldBall;
		case ItemType.Item.Bag:
			return ItemType.Kind.Bag;
		}
		//ここにきたらなにかおかしいがバッグにしちゃう
		return ItemType.Kind.Bag;
	}
}
