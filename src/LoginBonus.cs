/*
 * Draws a seven-slot login bonus calendar. The current bonus day comes from PlayerPrefs, and the
 * reward set is the login_reward master rows whose start/end window contains the stored bonus
 * date. Each slot is filled from the row with the matching "number". Today's slot also fills the
 * top image and message and animates its stamp, and earlier slots show a static stamp. Close plays
 * a close voice and, if the "firstcheck" flag is set, a one-time delayed voice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoginBonus : DialogBase
{
	protected override void Awake()
	{
		GameObject closeButton = gameObject.transform.FindChild(@"ButtonClose").gameObject;
		UIEventListener.Get(closeButton).onClick = Close;

	}

	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);

		base.Close(go);
		
		// The stored value is cast to bool, which throws if it holds another type. Clearing the
		// flag makes the delayed "firstcall" voice play only once.
		if(GameData.userData.additionalStore.ContainsKey("firstcheck") && (bool)GameData.userData.additionalStore["firstcheck"])
		{
			AudioUtil.PlayDelayedVoice("firstcall", 1f);
			GameData.userData.additionalStore["firstcheck"] = false;
		}
	}

	// Use this for initialization
	protected override void Start()
	{
		SetLoginBonusInfo();
	}
	
	// Update is called once per frame
	protected override void Update()
	{
	}

	void SetLoginBonusInfo()
	{
		// A value of 0 hides the top image and message and highlights no slot. This method only
		// reads this value and never writes it.
		int loginBonusNumber = PlayerPrefs.GetInt("LoginBonusNumber", 0);
		string loginBonusDateTime = PlayerPrefs.GetString("LoginBonusDateTime", string.Empty);

		// On the first run the current time is stored and used. After that the stored date is
		// reused, because this method never updates it.
		if (loginBonusDateTime == string.Empty)
		{
			loginBonusDateTime = Util.DateTimeNow().ToString();
			PlayerPrefs.SetString("LoginBonusDateTime", loginBonusDateTime);
		}

		GameObject bonusImage = GameObject.Find("BonusImage").gameObject;
		GameObject comment = GameObject.Find("Comment").gameObject;

		bonusImage.SetActive(loginBonusNumber != 0);
		comment.SetActive(loginBonusNumber != 0);

		List<Dictionary<string, string>> rewardList = GetLoginReward(loginBonusDateTime);

		// Slots 1 to 7. The loop stops at the first number with no reward row, so later slots stay
		// unfilled. For example, with loginBonusNumber 3, slot 3 animates its stamp and fills the
		// top image, slots 1 and 2 get a static stamp, and slots 4 to 7 show only their reward.
		for (int i = 1; i < 8; i++)
		{
			GameObject bonusInfo = transform.FindChild(string.Format("BonusList/BonusInfo{0}", i)).gameObject;
			var rewardInfo = rewardList.Find((s) => {return int.Parse(s["number"]) == i;});

			if (rewardInfo == null)
			{
				break;
			}
			SetRewardInfo(rewardInfo, bonusInfo);

			if (i == loginBonusNumber)
			{
				SetTodayRewardInfo(rewardInfo);
				SetShinChanGetToday(bonusInfo);
			}

			if (i < loginBonusNumber)
			{
				SetShinChanGet(bonusInfo);
			}
		}
	}

	List<Dictionary<string, string>> GetLoginReward(string loginBonusDateTime)
	{
		// Both bounds are inclusive. The stored date was written with DateTime.ToString and is
		// read back with DateTime.Parse, both using the current culture.
		return GameData.masterData.GetList("login_reward").FindAll((s) => {	return DateTime.Parse(s["start_at"]) <= DateTime.Parse(loginBonusDateTime) && DateTime.Parse(s["end_at"]) >= DateTime.Parse(loginBonusDateTime);	});
	}

	void SetShinChanGet(GameObject bonusInfo)
	{
		GameObject shinChanGet = bonusInfo.transform.Find(@"ShinChanGet").gameObject;
		// Sets the stamp straight to full scale, while today's stamp reaches its size through its
		// TweenScale instead.
		shinChanGet.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	void SetShinChanGetToday(GameObject bonusInfo)
	{
		GameObject shinChanGet = bonusInfo.transform.Find(@"ShinChanGet").gameObject;
		TweenScale ts = shinChanGet.GetComponent<TweenScale>();
		ts.enabled = true;
	}

	void SetRewardInfo(Dictionary<string, string> reward, GameObject bonusInfo)
	{
		GameObject itemImage = bonusInfo.transform.FindChild(@"ItemImage").gameObject;
		GameObject itemCount = bonusInfo.transform.FindChild(@"ItemCount").gameObject;
		var rewardView = new RewardView(reward["item_id"].ToInt(), reward["kind"].ToInt(), reward["item_num"].ToInt());
		rewardView.SetImage(itemImage, RewardView.ImageType.Icon);
		rewardView.SetLoginRewardNum(itemCount.GetComponent<UILabel>());
	}

	void SetTodayRewardInfo(Dictionary<string, string> reward)
	{
		GameObject bonusImage = GameObject.Find("BonusImage").gameObject;
		var rewardView = new RewardView(reward["item_id"].ToInt(), reward["kind"].ToInt(), reward["item_num"].ToInt());
		rewardView.SetImage(bonusImage, RewardView.ImageType.Icon);

		UILabel comment = GameObject.Find("Comment").GetComponent<UILabel>();
		// The message is built from the reward name, its count and the unit string for its kind.
		comment.text = L10n.Format("今日は{0}を{1}{2}ゲットしたゾ！明日もあそぶとアイテムがもらえるゾ", rewardView.GetRewardName(), reward["item_num"].ToString(), ItemType.UnitKindStr(reward["kind"].ToInt()));
	}
}
