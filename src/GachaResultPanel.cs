/*
 * Drives one revealed prize slot of a gacha draw. init stores the prize and hides every result
 * sprite, label and level object, then re-enables only the ones for the prize's kind. It then
 * sizes the prize image, hides the whole result node, and prepares a smoke animation and a rarity
 * card frame. Callers then use startPlay to show the result and run the smoke, poll resultEnd
 * until it returns false, and toggle the card frame with cardView. The public fields hold the
 * values last passed to init.
 */
using UnityEngine;

public class GachaResultPanel : MonoBehaviour
{
    public int count = 0;
    public int prize_rank = 0;
    public int prize_kind = 0;
    public int prize_id = 0;
    public int rare_id = 0;
    public string text = "";
    public int level = 0;
    public int before_level = 0;
    public bool firstGet =false;
    
    private UISprite resultCard;
    private GameObject resultGobj;
    private UISprite smokeSp;
    private UISpriteAnimation smokeAni;
    public float changeTime = 2.0f;
    /// <summary>
    /// These are the local rarity codes that RareImgPath switches on; SP is 9, not 5.
    /// </summary>
    private enum Rare
    {
        N = 1,
        R = 2,
        SR = 3,
        SSR = 4,
        SP = 9
    };
    
    /// <summary>
    /// Indexed directly by rare_id, so index 0 and 1 both give the N card; rare_id 9 (SP) or
    /// anything over 4 uses the last frame.
    /// </summary>
    private string[] card_grade = new string[]{"card_n","card_n","card_r","card_sr","card_ur"};

    // Use this for initialization
    void Start()
    {   
        resultGobj = gameObject.transform.Find("result").gameObject;
    }
    
    public void init( int c, int rank, int kind, int pid, int rid, int lv, int before_lv, string txt, bool firstGetFlg = false)
    {
        count = c;
        prize_rank = rank;
        prize_kind = kind;
        prize_id = pid;
        rare_id = rid;
        text = txt;
        level = lv;
        before_level = before_lv;
        firstGet = firstGetFlg;
        
        // init can run before Start when it is called right after the panel is created, so it
        // looks up the result node itself.
        resultGobj = gameObject.transform.Find ("result").gameObject;

        GameObject obj;
        
        UISprite cardSp = spriteView ( "card" );
        UISprite itemSp = spriteView ( "item" );
        UISprite adultSp = spriteView ( "adult" );
        UISprite rareSp = spriteView ( "rare" );

        cardSp.enabled = false;
        itemSp.enabled = false;
        adultSp.enabled = false;
        rareSp.enabled = false;

        obj = resultGobj.transform.Find ("LabelCard").gameObject;
        UILabel labelCard = obj.GetComponent<UILabel> ();
        labelCard.enabled = false;

        obj = resultGobj.transform.Find ("LabelItem").gameObject;
        UILabel itemCard = obj.GetComponent<UILabel> ();
        itemCard.enabled = false;

        obj = resultGobj.transform.Find ("LabelAdult").gameObject;
        UILabel adultCard = obj.GetComponent<UILabel> ();
        adultCard.enabled = false;

        GameObject levelObj = resultGobj.transform.Find ("lv").gameObject;
        levelObj.SetActive(false);

        GameObject level1Obj = resultGobj.transform.Find ("before_lv").gameObject;
        level1Obj.SetActive(false);

        GameObject firstObj = resultGobj.transform.FindChild("firstGet").gameObject;
        firstObj.SetActive(false);

        GameObject targetObj;

        // The view is built with level 1 and is used here only to read the reward kind and set the
        // image; the level figures come from the fields instead.
        RewardView rewardView = new RewardView(prize_id, prize_kind, 1);
        switch(rewardView.rewardKind)
        {
            case ItemType.Kind.Cosplay:
                targetObj = cardSp.gameObject;
                rareSp.spriteName = RareImgPath (rare_id);
            
                cardSp.enabled = true;
                rareSp.enabled = true;
                labelCard.enabled = true;
                labelCard.text = text;
                // A new prize shows the firstGet badge; before_lv is already hidden above.
                if(firstGet)
                {
                    level1Obj.SetActive(false);
                    firstObj.SetActive(true);
                }

                // The count badge and the costumebox3 background appear only when more than one
                // level was gained. Level 4 over before_level 1 gives 3, drawn as amount_1
                // score_num_3 with amount_10 cleared. A gain of exactly 1 shows neither.
                if(level - before_level > 1)
                {

                    int showLv = level - before_level;
                    UISprite bg = resultGobj.transform.Find ("bg").GetComponent<UISprite>();
                    bg.spriteName = "costumebox3";
                    GameObject prizeCount = resultGobj.transform.Find("prizeCount").gameObject;
                    UISprite amount1          = prizeCount.transform.Find("amount_1").GetComponent<UISprite>();
                    UISprite amount10         = prizeCount.transform.Find("amount_10").GetComponent<UISprite>();
                    amount1.spriteName         = string.Format ("score_num_{0}",showLv % 10);
                    if( Mathf.FloorToInt(showLv / 10) > 0)
                    {
                        amount10.spriteName         = string.Format ("score_num_{0}",Mathf.FloorToInt(showLv / 10));
                    }
                    else
                    {
                        amount10.spriteName         = string.Empty;
                    }
                    prizeCount.SetActive(true);
                }

                break;
            case ItemType.Kind.Adult:
                targetObj = adultSp.gameObject;
                rareSp.spriteName = RareImgPath (rare_id);
                
                adultSp.enabled = true;
                rareSp.enabled = true;
                adultCard.enabled = true;
                adultCard.text = text;
                break;
            case ItemType.Kind.Bag:      
            case ItemType.Kind.GoldBall: 
            case ItemType.Kind.Medal: 
            case ItemType.Kind.Item: 
                targetObj = itemSp.gameObject;
            
                itemSp.enabled = true;
                itemCard.enabled = true;
                itemCard.text = text;
                break;
        
            // Any other kind returns here before the result node is hidden and before smokeSp,
            // smokeAni and resultCard are set. startPlay, cardView and resultEnd rely on those
            // fields, so they need a kind handled above.
            default:
                return;
        }

        rewardView.SetImageToItemSize(targetObj, RewardView.ImageType.Enable, "l");

        resultGobj.SetActive (false);

        smokeSp = spriteView ("smoke");
        // Raising the depth by count stacks each slot's smoke above slots with a lower count;
        // count 3 adds 3 to the prefab's depth.
        smokeSp.depth += count;
        smokeSp.enabled = false;


        obj = resultGobj.transform.Find ("smoke").gameObject;
        smokeAni = obj.GetComponent<UISpriteAnimation> (); 
        smokeAni.enabled = false;

        GameObject cardResultObj = gameObject.transform.FindChild ("cardResult").gameObject;
        resultCard = cardResultObj.GetComponent<UISprite>();
        resultCard.spriteName = card_grade[Mathf.Min(rare_id, card_grade.Length - 1)]; 
        resultCard.enabled = false;

    }
    
    private UISprite spriteView (string spn)
    { 
        GameObject obj = resultGobj.transform.Find(spn).gameObject;
        UISprite sp = obj.GetComponent<UISprite>();
        
        return sp;
    }
    
    
    /// <summary>
    /// Unlisted values, including 1 for N and 0, fall back to the N badge.
    /// </summary>
    private string RareImgPath (int i)
    {
        switch ((Rare)i)
        {
            case Rare.SP:
                return "rare_sp_jp";
            case Rare.SSR:
                return "rare_ssr_jp";
            case Rare.SR:
                return "rare_sr_jp";
            case Rare.R:
                return "rare_r_jp";
            default:
                return "rare_n_jp";
        }
    }
    
    public void cardView( bool re)
    {
        resultCard.enabled = re;
    }
    
    /// <summary>
    /// Turns the result node on with the smoke playing over it and the card frame hidden.
    /// </summary>
    public void startPlay ()
    {
        smokeSp.enabled = true;
        smokeAni.enabled = true;
        resultCard.enabled = false;
        resultGobj.SetActive (true);
    }

    /// <summary>
    /// Returns true while the smoke is still playing. Once it has stopped, the call also disables
    /// the smoke sprite and animation and returns false.
    /// </summary>
    public bool resultEnd ()
    {
        bool an = smokeAni.isPlaying;
        if (an == false)
        {
            smokeSp.enabled = false;
            smokeAni.enabled = false;
        }

        return an;
    }
}
