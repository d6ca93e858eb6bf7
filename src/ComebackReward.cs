using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Welcome-back dialog shown at the menu's start when the login result holds a comeback reward. It
/// lists the rewards of that reward id from the comeback_reward master data; they arrive in the
/// present box.
/// </summary>
public class ComebackReward : DialogBase
{
	protected override void Awake()
	{
		GameObject closeButton = gameObject.transform.FindChild("ButtonClose").gameObject;
		UIEventListener.Get(closeButton).onClick = Close;
		transform.FindChild("Comment").GetComponent<UILabel>().text = L10n.Get("ごほうびはじゅしん箱で受け取れるゾ！");
	}

	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}

	public void SetRewardId(int rewardId)
	{
		List<Dictionary<string, string>> rewardList = GameData.masterData.GetList("comeback_reward").FindAll((s) => { return int.Parse(s["id"]) == rewardId; });

		// The rewards fill the slots BonusInfo1, BonusInfo2 and so on, in master order.
		int i = 1;
		foreach (Dictionary<string, string> reward in rewardList)
		{
			GameObject bonusInfo = transform.FindChild(string.Format("BonusList/BonusInfo{0}", i)).gameObject;
			var rewardView = new RewardView(reward["item_id"].ToInt(), reward["kind"].ToInt(), reward["item_num"].ToInt());
			rewardView.SetImage(bonusInfo.transform.FindChild(@"ItemImage").gameObject, RewardView.ImageType.Icon);
			rewardView.SetLoginRewardNum(bonusInfo.transform.FindChild(@"ItemCount").GetComponent<UILabel>());
			bonusInfo.SetActive(true);
			i++;
		}
	}
}
