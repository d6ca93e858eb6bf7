/*
 * Fills the newcomer login bonus dialog from server data. Show stores today's day number, the
 * per-day item list and the deadline, then SetLoginBonusInfo walks the items. Each item fills its
 * small cell in BonusList, chosen by nth_time. Items falling on today, tomorrow or the last day
 * also fill the large Today, Tomorrow or Last panel, showing only the Item, Cosplay or Adult child
 * that fits the reward kind. Finally the layout is adjusted for days 6 and 7, the current-day
 * marker moves and the deadline text is written.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class NewcomerBonus : DialogBase
{
    /*
     * Control
     */

	private int newcomerBonusTime = 0;
    private DateTime newcomerBonusLimit;
	
	/// <summary>
	/// Each entry is a string-keyed dictionary holding nth_time, item_id, kind and item_num. The
	/// item count is treated as the last day, so nth_time values are expected to run from 1 to
	/// Count.
	/// </summary>
	private List<System.Object> newcomerBonusItems = new List<System.Object>();

	/// <summary>
	/// The close button wired in Start also goes through this override, so each close plays the
	/// Close voice.
	/// </summary>
	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);
		base.Close (go);
	}
	
	protected override void Start()
	{
        GameObject btnClose = transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(btnClose).onClick = Close;
	}
	
    public void Show(int newcomerBonusTime__, List<object> newcomerBonusItems__, DateTime newcomerBonusLimit__)
	{
        newcomerBonusTime = newcomerBonusTime__;
		newcomerBonusItems = newcomerBonusItems__;
        newcomerBonusLimit = newcomerBonusLimit__;

        SetLoginBonusInfo();
	}
	
	private void SetLoginBonusInfo()
	{
		RewardView rewardView;
		GameObject itemRoot;
		UILabel numLabel;
		GameObject cosplayRoot;
		UILabel cosplayNumLabel;
		
		foreach(Dictionary<string, System.Object> newcomerBonusItem in newcomerBonusItems)
		{
            // Values are read through ToString and int.Parse. A missing key throws
            // KeyNotFoundException, and a non-numeric value throws FormatException.
            int nthTime = int.Parse(newcomerBonusItem["nth_time"].ToString());
            int itemId = int.Parse(newcomerBonusItem["item_id"].ToString());
            int kind = int.Parse(newcomerBonusItem["kind"].ToString());
            int itemNum = int.Parse(newcomerBonusItem["item_num"].ToString());
			
			rewardView = new RewardView(itemId, kind, itemNum);

            // nth_time picks the cell by name, so nth_time 3 fills BonusList/Item3. If the cell is
            // missing, FindChild returns null and the .gameObject access throws.
            itemRoot = transform.FindChild(string.Format("BonusList/Item{0}", nthTime)).gameObject;
            numLabel = itemRoot.transform.FindChild("Num").GetComponent<UILabel>();

            rewardView.SetImage(itemRoot, RewardView.ImageType.Icon);
            rewardView.SetLoginRewardNum(numLabel);

			// Reset for each item, so a panel chosen for an earlier item is not filled again with
			// this one.
			cosplayRoot = null;
			cosplayNumLabel = null;
			
			if (kind == (int)ItemType.Kind.Cosplay)
			{
				CosplayBase cosplayBase = rewardView.GetMasterCosplayBase();
				
                // 本日
				if (nthTime == newcomerBonusTime)
                {
                    transform.FindChild("Bonus/Today/Item").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Today/Adult").gameObject.SetActive(false);
					transform.FindChild("Bonus/Today/Cosplay/Rare").GetComponent<UISprite>().spriteName = cosplayBase.imgRare;
					
                    cosplayRoot = transform.FindChild("Bonus/Today/Cosplay").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Today/Num").GetComponent<UILabel>();
				}
                // 明日
                if (nthTime == newcomerBonusTime + 1)
                {
                    transform.FindChild("Bonus/Tomorrow/Item").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Tomorrow/Adult").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Tomorrow/Cosplay/Rare").GetComponent<UISprite>().spriteName = cosplayBase.imgRare;
					
                    cosplayRoot = transform.FindChild("Bonus/Tomorrow/Cosplay").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Tomorrow/Num").GetComponent<UILabel>();
                }
                // 最終日
                if (nthTime == newcomerBonusItems.Count)
                {
                    transform.FindChild("Bonus/Last/Item").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Last/Adult").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Last/Cosplay/Rare").GetComponent<UISprite>().spriteName = cosplayBase.imgRare;
                    
                    cosplayRoot = transform.FindChild("Bonus/Last/Cosplay").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Last/Num").GetComponent<UILabel>();
                    // On the last day the count label is hidden for cosplay and adult rewards; the
                    // plain item path keeps it.
                    cosplayNumLabel.gameObject.SetActive(false);
                }
                if (cosplayRoot != null && cosplayNumLabel != null)
                {
                    rewardView.SetImageToItemSize(cosplayRoot, RewardView.ImageType.Enable, "l");
                    rewardView.SetLoginRewardNum(cosplayNumLabel);
                }
			}
            else if (kind == (int)ItemType.Kind.Adult)
			{
				AdultEffect adultEffect = rewardView.GetMasterAdultEffect();
				
                // 本日
				if (nthTime == newcomerBonusTime) {
					transform.FindChild("Bonus/Today/Item").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Today/Cosplay").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Today/Adult/Rare").GetComponent<UISprite>().spriteName = adultEffect.imgRare;
					
                    cosplayRoot = transform.FindChild("Bonus/Today/Adult").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Today/Num").GetComponent<UILabel>();
				}
                // 明日
                if (nthTime == newcomerBonusTime + 1) {
					transform.FindChild("Bonus/Tomorrow/Item").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Tomorrow/Cosplay").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Tomorrow/Adult/Rare").GetComponent<UISprite>().spriteName = adultEffect.imgRare;
					
                    cosplayRoot = transform.FindChild("Bonus/Tomorrow/Adult").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Tomorrow/Num").GetComponent<UILabel>();
                }
				// 最終日
                if (nthTime == newcomerBonusItems.Count)
				{
					transform.FindChild("Bonus/Last/Item").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Last/Cosplay").gameObject.SetActive(false);
					transform.FindChild("Bonus/Last/Adult/Rare").GetComponent<UISprite>().spriteName = adultEffect.imgRare;

                    cosplayRoot = transform.FindChild("Bonus/Last/Adult").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Last/Num").GetComponent<UILabel>();
                    cosplayNumLabel.gameObject.SetActive(false);
				}
                if (cosplayRoot != null && cosplayNumLabel != null)
                {
                    rewardView.SetImageToItemSize(cosplayRoot, RewardView.ImageType.Enable, "l");
                    rewardView.SetLoginRewardNum(cosplayNumLabel);
                }
			}
			else
			{
                // 本日
                if (nthTime == newcomerBonusTime) {
                    transform.FindChild("Bonus/Today/Cosplay").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Today/Adult").gameObject.SetActive(false);
					
                    cosplayRoot = transform.FindChild("Bonus/Today/Item").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Today/Num").GetComponent<UILabel>();
                }
                // 明日
                if (nthTime == newcomerBonusTime + 1) {
                    transform.FindChild("Bonus/Tomorrow/Cosplay").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Tomorrow/Adult").gameObject.SetActive(false);
					
                    cosplayRoot = transform.FindChild("Bonus/Tomorrow/Item").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Tomorrow/Num").GetComponent<UILabel>();
				}
				// 最終日
                if (nthTime == newcomerBonusItems.Count)
				{
                    transform.FindChild("Bonus/Last/Cosplay").gameObject.SetActive(false);
                    transform.FindChild("Bonus/Last/Adult").gameObject.SetActive(false);
					// Only a plain item turns on the Bace child of the last-day panel.
					transform.FindChild("Bonus/Last/Bace").gameObject.SetActive(true);
					
                    cosplayRoot = transform.FindChild("Bonus/Last/Item").gameObject;
                    cosplayNumLabel = transform.FindChild("Bonus/Last/Num").GetComponent<UILabel>();
				}
                if (cosplayRoot != null && cosplayNumLabel != null)
                {
                    rewardView.SetImageToItemSize(cosplayRoot, RewardView.ImageType.Enable, "l");
                    rewardView.SetLoginRewardNum(cosplayNumLabel);
                }
			}

            // The Get marker stays only on days before today. With today 3, items 1 and 2 keep it
            // and items 3 onward hide it.
            if (nthTime >= newcomerBonusTime)
            {
                itemRoot.transform.FindChild("Get").gameObject.SetActive(false);
            }
		}

        // Day 6 hides Tomorrow and spreads Today and Last apart. Day 7 shows only Last, centred,
        // with the flash sprite, Title3 and the stars. These day numbers are fixed and do not
        // follow the item count.
        if (newcomerBonusTime == 6)
        {
            transform.FindChild("Bonus/Tomorrow").gameObject.SetActive(false);
            transform.FindChild("Bonus/Today").transform.localPosition = new Vector3(-110, 0, 0);
            transform.FindChild("Bonus/Last").transform.localPosition = new Vector3(140, 0, 0);
            transform.FindChild("Bonus/Last/Title").gameObject.SetActive(false);
            transform.FindChild("Bonus/Last/Title2").gameObject.SetActive(true);
        }
        else if (newcomerBonusTime == 7)
        {
            transform.FindChild("Bonus/Today").gameObject.SetActive(false);
            transform.FindChild("Bonus/Tomorrow").gameObject.SetActive(false);
            transform.FindChild("Bonus/Last").transform.localPosition = new Vector3(0, 0, 0);
            transform.FindChild("Bonus/Last").GetComponent<UISprite>().spriteName = "flash";
            transform.FindChild("Bonus/Last/Title").gameObject.SetActive(false);
            transform.FindChild("Bonus/Last/Title3").gameObject.SetActive(true);
            transform.FindChild("Bonus/Last/Stars").gameObject.SetActive(true);
        }

        // The marker moves 142 units per day from its current position, so today 3 shifts it 284
        // units right. Because of the +=, a second Show call adds another shift.
        transform.FindChild("BonusList/Current").transform.localPosition += new Vector3((newcomerBonusTime - 1) * 142f, 0, 0);
        // The custom DateTime pattern goes through L10n.Get, so any translation must remain a
        // valid format string. Its non-pattern characters are copied as literal text.
        transform.FindChild("BonusList/Limit/Label").GetComponent<UILabel>().text = newcomerBonusLimit.ToString(L10n.Get("M月d日 H:mmまで"));
	}
}
