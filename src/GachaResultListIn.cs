/*
 * Fills one row of the gacha result list from a prize record. Draw reads kind, item_id and rare,
 * and works out whether the prize is new and how many levels it gained. Only a Cosplay record then
 * has its icon, rarity, name, New badge and level digits drawn by ViewPrizeCosplay, while a
 * Supporter row destroys itself. The row's frame sprite is then picked from rare.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultListIn : MonoBehaviour 
{
    public Dictionary<string,object> gachaResultPrize;

    private int     kind;
    private int     item_id;
    private int     rare;
    private string  nameText;
    private int     before_level;
    private int     after_level;
    private int     lv_num;
    private bool    firstGet = false;
    
    //--public method--//
    public void Draw()
    {
        // These three keys are read with the indexer, so a record without kind, item_id or rare
        // throws; before and after are optional.
        kind        = ObjectExtensions.ToInt(gachaResultPrize["kind"]);
        item_id     = ObjectExtensions.ToInt(gachaResultPrize["item_id"]);
        rare        = ObjectExtensions.ToInt(gachaResultPrize["rare"]);
        
        // A missing or zero before level marks the prize as newly obtained.
        if (gachaResultPrize.ContainsKey("before") == false || ObjectExtensions.ToInt(gachaResultPrize["before"]) == 0)
        {
            firstGet    = true;
        }
        after_level = gachaResultPrize.ContainsKey("after")  ? ObjectExtensions.ToInt(gachaResultPrize["after"]) : 0;
        before_level= gachaResultPrize.ContainsKey("before") ? ObjectExtensions.ToInt(gachaResultPrize["before"]) : 0;
        // lv_num is the number of levels gained: before 3 and after 5 give 2, and a new prize with
        // after 1 gives 1.
        lv_num      = after_level - before_level;

        switch((ItemType.Kind)kind)
        {
            case ItemType.Kind.Cosplay:
                ViewPrizeCosplay();
                break;
            case ItemType.Kind.Adult:
                break;
            case ItemType.Kind.Supporter:
                // Destroy takes effect at the end of the frame, so the frame sprite below is still
                // set on this row.
                Destroy(this.gameObject);
                break;
        }

        UISprite sp = this.transform.GetComponent<UISprite>();
        // A rare above 2 uses listbox_1p and exactly 2 uses listbox_2p; 1, 0 or any lower value
        // falls through to listbox_3p.
        if(rare > 2)
        {
            sp.spriteName = "listbox_1p";
        }
        else if(rare == 2)
        {
            sp.spriteName = "listbox_2p";
        }
        else
        {
            sp.spriteName = "listbox_3p";   
        }
        
    }

    //--private method--//
    private RewardView ViewReward(GameObject rewardNumImageObj, UILabel rewardNameLabel)
    {
        // lv_num is passed as the third argument, so the reward view receives the levels gained,
        // not the absolute level.
        RewardView view = new RewardView(item_id, kind, lv_num);
        view.SetImage(rewardNumImageObj, RewardView.ImageType.Icon);
        rewardNameLabel.text = view.GetRewardName();
        
        return( view );
    }

    private void ViewPrizeCosplay()
    {
        //レイアウト用オブジェクト
        GameObject iconObj = transform.FindChild("ImgIcon").gameObject;
        GameObject rareObj = transform.FindChild("ImgRare").gameObject;
        GameObject nameObj = transform.FindChild("NameText").gameObject;
        //レイアウト用要素
        RewardView rewardView = ViewReward(iconObj, nameObj.GetComponent<UILabel>());
        rareObj.GetComponent<UISprite>().spriteName  = rewardView.GetMasterCosplayBase().imgRare;
        
        IsFirstGet();
        
        iconObj.SetActive(true);
        rareObj.SetActive(true);
        nameObj.SetActive(true);

        int showLv       = 0;
        int showAfterLv  = 0;

        // With a before level, the row shows before, an arrow and after. A new prize shows only
        // its after level and leaves showAfterLv at 0, which ends the method after the first
        // number.
        if(before_level != 0)
        {
            showLv       = before_level;
            showAfterLv  = after_level;
        }
        else
        {
            showLv       = after_level ;
        }

        // getMaxLv returns 0 for an unlisted rarity, so such a row takes the MAX branches for any
        // non-negative level.
        int MaxLv    = getMaxLv(kind, rare);

        if(showLv < MaxLv)
        {
            GameObject levelObj    = gameObject.transform.Find("before_lv").gameObject;
            UISprite level1        = levelObj.transform.Find("level_1").GetComponent<UISprite>();
            UISprite level2        = levelObj.transform.Find("level_10").GetComponent<UISprite>();
            // Two digit sprites show the level: 23 sets level_1 to score_num_3 and level_10 to
            // score_num_2, while 7 clears level_10 so only one digit appears.
            level1.spriteName      = string.Format("score_num_{0}", showLv % 10);
            if( Mathf.FloorToInt(showLv / 10) > 0)
            {
                level2.spriteName      = string.Format("score_num_{0}", Mathf.FloorToInt(showLv / 10));
            }
            else
            {
                level2.spriteName      = string.Empty;
            }
            levelObj.SetActive(true);  
        }
        else
        {

            GameObject LvMaxObj  = gameObject.transform.Find("beforeLvMAX").gameObject;

            LvMaxObj.SetActive(true);  
        }
        
        if(showAfterLv == 0)
        {
            return;
        }
        {
            GameObject arrowObj    = gameObject.transform.Find("Arrow").gameObject;
            
            arrowObj.SetActive(true); 
        }

        // The same digit rule and cap apply here: before 3 and after 5 with a cap of 5 show 3, an
        // arrow and afterLvMAX.
        if(showAfterLv < MaxLv)
        {
            GameObject levelObj    = gameObject.transform.Find("lv").gameObject;
            UISprite level1        = levelObj.transform.Find("level_1").GetComponent<UISprite>();
            UISprite level2        = levelObj.transform.Find("level_10").GetComponent<UISprite>();
            level1.spriteName      = string.Format("score_num_{0}", showAfterLv % 10);
            if( Mathf.FloorToInt(showAfterLv / 10) > 0)
            {
                level2.spriteName      = string.Format("score_num_{0}", Mathf.FloorToInt(showAfterLv / 10));
            }
            else
            {
                level2.spriteName      = string.Empty;
            }  
            levelObj.SetActive(true);  
        }
        else
        {

            GameObject LvMaxObj  = gameObject.transform.Find("afterLvMAX").gameObject;

            LvMaxObj.SetActive(true);  
        }
    }

    /// <summary>
    /// Maps a kind and rarity to the configured level cap. Only the Cosplay rarities N, R, SR, SSR
    /// and SP have a cap; every other combination returns 0.
    /// </summary>
    private int getMaxLv(int kind, int rare)
    {
        switch ((ItemType.Kind)kind)
        {
            case ItemType.Kind.Cosplay:
            {
                switch((CosplayBase.Rare)rare)
                {
                    case CosplayBase.Rare.N:
                        return GameData.textData.cosplay_data.max_level_n;
                    case CosplayBase.Rare.R:
                        return GameData.textData.cosplay_data.max_level_r;
                    case CosplayBase.Rare.SR:
                        return GameData.textData.cosplay_data.max_level_sr;
                    case CosplayBase.Rare.SSR:
                        return GameData.textData.cosplay_data.max_level_ssr;
                    case CosplayBase.Rare.SP:
                        return GameData.textData.cosplay_data.max_level_sp;
                }
                break;
            }
            case ItemType.Kind.Adult:
                break;
            case ItemType.Kind.Supporter:
                break;
        }
        return 0;
    }

    /// <summary>
    /// This only switches the New badge on and never turns it off.
    /// </summary>
    private void IsFirstGet()
    {
        GameObject obj = transform.FindChild("New").gameObject;
        
        if(firstGet == true)
        {
            obj.SetActive(true);
        }
    }

}
