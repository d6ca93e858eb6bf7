/*
 * Confirms receiving tension points that would exceed the remaining daily allowance, opened from
 * PresentList. Draw disables list scrolling, adds the tension gauge, and shows the remaining
 * points and the daily maximum. OK runs onClickReceiveOne with the stored itemNo and closes.
 * Cancel only closes, and both paths restore scrolling through this class's Close.
 */
using UnityEngine;

public class PresentTensionOverConfirm : DialogBase
{
	/// <summary>
	/// Copied from the list row. It is the only identifier handed back through onClickReceiveOne.
	/// </summary>
	public int itemNo;
	public OnClickReceiveOne onClickReceiveOne;
	public OnClickSetScrollView onClickSetScrollView;
	public GameObject tentionGagePrefab;
	public Vector3 postionTentionGage = new Vector3(0, 0, 1);
	
	protected override void Awake()
	{
		GameObject ok = transform.FindChild("buttonOk").gameObject;
		GameObject button = transform.FindChild("button").gameObject;
		
		UIEventListener.Get(ok).onClick = ReceiveOne;
		UIEventListener.Get(button).onClick = Close;
	}
	
	public void Draw()
	{
		onClickSetScrollView(false);
		
		GameObject obj = (GameObject)GameObject.Instantiate(tentionGagePrefab);
		obj.transform.parent = transform.FindChild("BG").gameObject.transform;
		obj.transform.localPosition = postionTentionGage;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = new Vector3(1, 1, 1);
		BargainTentionGage bargainGage = obj.GetComponent<BargainTentionGage>();
		bargainGage.Draw(-1);
		
		BargainStatus bargainStatus = new BargainStatus();
		BargainSetting bargainSetting = bargainStatus.GetBargainSetting();
		UILabel label11 = transform.FindChild("BG/Label11").GetComponent<UILabel>();
		UILabel label12 = transform.FindChild("BG/Label12").GetComponent<UILabel>();
		label11.text = L10n.Get("みさえテンションを受け取りますか？");
		// GetLastBargainPoint supplies the points still receivable today.
		label12.text = L10n.Format("あと {0}pt ためられるよ！", bargainStatus.GetLastBargainPoint());
		
		UILabel label1 = transform.FindChild("BG/Label1").GetComponent<UILabel>();
		UILabel label3 = transform.FindChild("BG/Label3").GetComponent<UILabel>();
		label1.text = L10n.Format("※1日合計 {0}ptまでためることができます。", bargainSetting.daily_max_total_point.ToString());
		// This notice says any points beyond the daily cap are lost when receiving over the limit.
		label3.text = L10n.Get("※1日の上限を超えてptを受け取る場合、端数は無効となります。");
	}
	
	public void ReceiveOne(GameObject go)
	{
		// The receive callback runs before Close, so the list handles it while scrolling is still
		// disabled.
		onClickReceiveOne(itemNo);
		Close(gameObject);
	}
	
	public override void Close(GameObject go)
	{
		// Unlike the daily-limit dialog, this Close plays no sound.
		onClickSetScrollView(true);
		base.Close(gameObject);
	}
}
