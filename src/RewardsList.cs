using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the ranking reward list: the place and every reward given for it. The caller sets
/// rankingNumber and leagueRewards, then calls Draw.
/// </summary>
public class RewardsList : MonoBehaviour
{
	public GameObject rewardPrefab;
	public int rankingNumber;
	public List<LeagueReward> leagueRewards = new List<LeagueReward>();

	public void Draw()
	{
		transform.FindChild("Rank").GetComponent<UILabel>().text = L10n.Format("{0}位", rankingNumber);

		// グリッド用
		UIGrid uiGrid = transform.FindChild("RewardGrid").GetComponent<UIGrid>();
		foreach (LeagueReward reward in leagueRewards)
		{
			GameObject box = GameObject.Instantiate(rewardPrefab) as GameObject;
			box.transform.parent = uiGrid.transform;
			box.transform.localPosition = Vector3.zero;
			box.transform.localRotation = Quaternion.identity;
			box.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			RewardView rv = new RewardView(reward.item_id, reward.kind, reward.item_num);
			rv.SetImage(box.transform.Find("RewardImg").gameObject, RewardView.ImageType.Icon);
			rv.SetRewardNum(box.transform.Find("RewardNum").GetComponent<UILabel>());
		}
		uiGrid.repositionNow = true;
	}
}
