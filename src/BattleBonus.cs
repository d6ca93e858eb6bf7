using UnityEngine;

/// <summary>
/// Shown at the menu's start when the player reached a battle-count bonus: how many battles were
/// played, the gold ball, medal and item rewards, and the count of the next bonus.
/// </summary>
public class BattleBonus : DialogBase
{
	protected override void Awake()
	{
		GameObject closeButton = gameObject.transform.FindChild("ButtonClose").gameObject;
		UIEventListener.Get(closeButton).onClick = Close;
	}

	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}

	public void SetBonusInfo(int battleCount, int battleNext, int goldNum, int medalNum, int itemId, int kind, int itemNum)
	{
		transform.FindChild("Label1").GetComponent<UILabel>().text = battleCount.ToString();
		transform.FindChild("Label2").GetComponent<UILabel>().text = battleNext.ToString();

		// 0こなら出さない
		GameObject gold = transform.FindChild("BonusList/Gold").gameObject;
		gold.transform.FindChild("Num").GetComponent<UILabel>().text = L10n.Format("×{0}", goldNum);
		gold.SetActive(goldNum > 0);
		GameObject medal = transform.FindChild("BonusList/Medal").gameObject;
		medal.transform.FindChild("Num").GetComponent<UILabel>().text = L10n.Format("×{0}", medalNum);
		medal.SetActive(medalNum > 0);

		// An item_id of 0 means the bonus holds no item.
		GameObject item = transform.FindChild("BonusList/Item").gameObject;
		if (itemId > 0)
		{
			var rewardView = new RewardView(itemId, kind, itemNum);
			rewardView.SetImage(item, RewardView.ImageType.Icon);
			rewardView.SetLoginRewardNum(item.transform.FindChild("Num").GetComponent<UILabel>());
		}
		item.SetActive(itemId > 0);
	}
}
