/*
 * Tells the player that no video ad can be watched, and plays a random close voice when dismissed.
 */
using UnityEngine;

public class VideoAdsError : DialogBase {
	protected override void Awake(){
		UILabel message1 = transform.FindChild("BG/innerBG/Label1").GetComponent<UILabel>();
		UILabel message2 = transform.FindChild("BG/innerBG/Label2").GetComponent<UILabel>();
		message1.text = L10n.Get("今日はもう見れるどうががないゾ！\nまた明日来てね！");
		message2.text = L10n.Get("※どうがが見れる回数は毎日AM6：00にリセットされます。");

		GameObject btnClose = gameObject.transform.FindChild("BG/ButtonOk").gameObject;
		UIEventListener.Get(btnClose).onClick = Close;
	}

	/// <summary>
	/// Call after Awake: it replaces the daily-limit wording with a try-later message and hides the
	/// reset note.
	/// </summary>
	public void SetNoAdsMessage(){
		UILabel message1 = transform.FindChild("BG/innerBG/Label1").GetComponent<UILabel>();
		message1.text = L10n.Get("今は見れるどうががないゾ！\n時間をおいてまた来てね！");
		transform.FindChild("BG/innerBG/Label2").gameObject.SetActive(false);
	}

	public override void Close(GameObject go){
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}
}
