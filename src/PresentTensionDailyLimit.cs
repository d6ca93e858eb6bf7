/*
 * Tells the user that the daily tension point cap is reached. Draw disables the list's scrolling
 * through onClickSetScrollView, adds a tension gauge under BG, and fills the labels using the
 * daily maximum from BargainSetting. Close restores scrolling and plays a select sound. The
 * callback must therefore be set before Draw, and before Close can be clicked.
 */
using UnityEngine;

public class PresentTensionDailyLimit : DialogBase 
{
	/// <summary>
	/// Called with false in Draw and true in Close, so scrolling stays off only while this dialog
	/// is open.
	/// </summary>
	public OnClickSetScrollView onClickSetScrollView;
	public GameObject tentionGagePrefab;
	public Vector3 postionTentionGage = new Vector3(0, 0, 1);
	
	protected override void Awake()
	{
		GameObject button = transform.FindChild("button").gameObject;
		UIEventListener.Get(button).onClick = Close;
	}
	
	public void Draw()
	{
		onClickSetScrollView(false);
		
		GameObject obj = (GameObject)GameObject.Instantiate(tentionGagePrefab);
		// After reparenting, local position, rotation and scale are reset so the gauge sits at
		// postionTentionGage at unit scale.
		obj.transform.parent = transform.FindChild("BG").gameObject.transform;
		obj.transform.localPosition = postionTentionGage;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = new Vector3(1, 1, 1);
		BargainTentionGage bargainGage = obj.GetComponent<BargainTentionGage>();
		bargainGage.Draw(-1);
		
		BargainStatus bargainStatus = new BargainStatus();
		BargainSetting bargainSetting = bargainStatus.GetBargainSetting();
		UILabel label11 = transform.FindChild("BG/Label11").GetComponent<UILabel>();
		UILabel label13 = transform.FindChild("BG/Label13").GetComponent<UILabel>();
		label11.text = L10n.Get("今日はこれ以上みさえテンションを\nためられないよ！");
		label13.text = L10n.Get("明日のAM6:00以降に受け取ってね！");
		
		UILabel label1 = transform.FindChild("BG/Label1").GetComponent<UILabel>();
		UILabel label3 = transform.FindChild("BG/Label3").GetComponent<UILabel>();
		// The daily maximum total point from the current bargain setting fills {0}.
		label1.text = L10n.Format("※1日合計 {0}ptまでためることができます。", bargainSetting.daily_max_total_point.ToString());
		label3.text = L10n.Get("※ptが1日の上限に達している場合、受け取ることができません。");
	}
	
	public override void Close(GameObject go)
	{
		onClickSetScrollView(true);
		// SE
		AudioPlayer.PlaySE("Select");
		
		// Closes this dialog's own object and ignores the clicked object passed in.
		base.Close(gameObject);
	}
}
