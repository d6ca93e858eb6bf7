/*
 * Runs the main menu scene: it wires the menu's UI objects, loads the user's current state from
 * the server, and then drives buttons, tabs, ads, dialogs and the sliding left and right panels.
 * Awake and Start only gather references. The first Update starts LoginCheck, which copies server
 * data into GameData, sets up the item or yell panel, the starter set, the coin addition and the
 * galaxy event, and queues opening popups. LoginCheck then runs PreUpdate, which loads the inbox
 * and friends, picks a left tab and shows the queued popups one after another. PreUpdate ends by
 * setting isPreUpdate and dialogStateEnd, and from then on Update handles pending dialogs, expiry
 * checks and panel slides. Most buttons pass through ClickButton, which combines dialogStateEnd,
 * buttonEnable and an optional galaxy-tab check, and every path that loads another scene calls
 * PreSceneLoader first to stop product-list polling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Cosplay model shown in the character view; SetCosplay destroys the previous one before it
    /// stores the newly created model here.
    /// </summary>
    public GameObject playerObject { get; private set; }
    public GameObject panelMain;
    public GameObject panelLeft;
    public GameObject panelRight;
    /// <summary>
    /// Seconds elapsed in the current panel slide. Both slide directions share it, and it is reset
    /// to zero when a slide completes.
    /// </summary>
    private float cntUp = 0.0f;
    private Vector3 leftPositionStart = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// End of the left panel's slide: the negated FixedWidth from Config, so the panel moves one
    /// full screen width to the left. The value is parsed when the component is constructed, and
    /// float.Parse throws if the setting is not numeric.
    /// </summary>
    private Vector3 leftPositionEnd = new Vector3(float.Parse(Config.Get("Screen", "FixedWidth")) * -1.0f, 0.0f, 0.0f);
    /// <summary>
    /// Off-screen start of the right panel, one FixedWidth to the right. Start places the panel
    /// using the UI root's manualWidth instead, so a slide starts from this value, not from that
    /// width.
    /// </summary>
    private Vector3 rightPositionStart = new Vector3(float.Parse(Config.Get("Screen", "FixedWidth")), 0.0f, 0.0f);
    private Vector3 rightPositionEnd = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Slide duration in seconds. At 60 frames per second, 0.18 / (1/60) is about 10.8, so a slide
    /// takes about 11 frames.
    /// </summary>
    private float moveSet = 0.18f;
    /// <summary>
    /// Supporter models created by SetSupporter, one per id, in display order; each slot is filled
    /// later by an async callback.
    /// </summary>
    public GameObject[] supporterObjectList;
    public GameObject intersBG;
    /// <summary>
    /// True while the left panel is the one at rest on screen; Update only checks bargain point
    /// changes while this holds.
    /// </summary>
    public bool menuPanelLeft = true;
    public bool menuPanelRight = false;
    /// <summary>
    /// Set by a back or next click and cleared by Update when the slide ends; buttonEnable stays
    /// false meanwhile, so only one slide runs at a time.
    /// </summary>
    private bool movePanelLeft = false;
    private bool movePanelRight = false;
    private PlayerFactory playerFactory;
    private SupporterFactory supporterFactory;
    private UILabel cosplayLevel;
    private UILabel cosplayName;
    private UILabel supporterLevel;
    private UILabel supporterName;
    private UISprite rareBadge;
    private GameObject viewCharacter;
    private GameObject bgBattleOpen;
    private GameObject bgBattleClose;
    private GameObject buttonRunVS;
    private GameObject buttonNext;
    private GameObject buttonRunSolo;
    private UIGrid uiGridMenu;
    private PartsUserStatusTop partsUserStatusTop;
    private List<ItemType> listItemType = new List<ItemType>();
    /// <summary>
    /// True while SetInBoxData is fetching; OnClickPresent ignores clicks during that time.
    /// </summary>
    private bool InBoxCheck = false;
    /// <summary>
    /// Set by LoginCheck when the server reports a bargain. It makes Update watch the bargain
    /// dialog flag and point, and it makes the left view show the tension panel instead of the
    /// search box.
    /// </summary>
    private bool isBargain = false;
    public StarterSetController starterSet = new StarterSetController();
    public MissionController missionInfo = new MissionController();
    public bool isCoinAddition = false;
    public int CoinAdditionId = 0;
    public int CoinAdditionLimit = 0;
    public List<object> CoinAdditionAmount = new List<object>();
    /// <summary>
    /// Becomes true only after SetVideoAdsAvailable has picked an ad type; OnClickInvite opens the
    /// video dialog only then.
    /// </summary>
    public bool isReadyVideoAds = false;
    /// <summary>
    /// Remaining video ad views as reported by the server; zero hides the invite badge and blocks
    /// the video dialog.
    /// </summary>
    private int videoAdLimitNum;
    public bool videoAdEnable;
    private VideoAdsManager.AdType selectVideoAds = VideoAdsManager.AdType.None;
    private InterstitialAd interstitial;
    /// <summary>
    /// Set by HandleAdClosed so that the next Update hides the interstitial background.
    /// </summary>
    private bool isFinishGoogleInter = false;
    /// <summary>
    /// Last bargain point drawn on the tension gauge; Update compares it with the stored value to
    /// detect a change.
    /// </summary>
    private int bargainPoint = 0;
    /// <summary>
    /// isPreUpdate becomes true at the end of PreUpdate; execPreUpdate makes sure LoginCheck is
    /// started only once before that.
    /// </summary>
    private bool isPreUpdate = false;
    private bool execPreUpdate = false;
    /// <summary>
    /// Gate for normal button clicks and for Update's dialog and slide logic; it stays false until
    /// the opening popups have finished.
    /// </summary>
    private bool dialogStateEnd = false;
    /// <summary>
    /// Cleared while a slide, scene load, starter set fetch or present send is running, so that
    /// clicks are ignored until it is set again.
    /// </summary>
    private bool buttonEnable = true;
    private AndroidJavaClass unityPlayer;
    private AndroidJavaObject activity;
    private AndroidJavaClass plugin;
    /// <summary>
    /// User item records taken from userData in Start; SetItem and UseItem look up owned counts in
    /// it by item id.
    /// </summary>
    private List<Dictionary<string, object>> listUserItem;
    /// <summary>
    /// True only when the galaxy event data says the event is enabled; it switches the left tabs,
    /// the start button and the cosplay point badge.
    /// </summary>
    private bool isGalaxy = false;
    /// <summary>
    /// Extra click check supplied by the galaxy tab; when it is set, ClickButton also requires it
    /// to return true.
    /// </summary>
    private System.Func<bool> IsGalaxyButtonClick;

    public GalaxyData galaxyData { get; private set; }
    /// <summary>
    /// Ad list that SetVideoAdsAvailable last settled on; it is passed to the video dialog along
    /// with the chosen type.
    /// </summary>
    private List<object> videoAdList4Check = new List<object>();
    /// <summary>
    /// Set at the end of InitializeLeftTabs; the tab handlers and friend reload return early until
    /// then.
    /// </summary>
    private bool isInitializeLeftTabs = false;
    private GameObject objTabsNormal;
    private GameObject objTabsGalaxy;
    private GameObject objViewFriend;
    private GameObject objViewGalaxy;
    private GameObject objFriend;
    private GameObject objFriendSendAll;
    private GameObject objRanking;
    private GameObject objInputSearch;
    private GameObject objButtonSearch;
    private GameObject objTentionPanel;
    /// <summary>
    /// Currently shown left tab. Its default is Friend, the first enum member, so the first call of
    /// OnClickFriend would be ignored by IsTabsChenge; LeftViewStart therefore opens Galaxy or
    /// Ranking.
    /// </summary>
    private TabsType selectedTabType;
    enum TabsType { Friend, Ranking, Galaxy }
    enum ViewType { Normal, Galaxy, }

    //起動中の更新情報
    private int comebackRewardId = 0;
    /// <summary>
    /// Makes the notice voice play at most once, even when both notice dialogs are shown.
    /// </summary>
    private bool isNoticeVoice = false;
    /// <summary>
    /// Notice ids gathered by SetOpeningDailog; the two notice dialogs read these queues and clear
    /// them after closing.
    /// </summary>
    private Queue<int> queueInfoCutin = new Queue<int>();
    private Queue<int> queueInfoCutinExtra = new Queue<int>();
    private bool isNewcomerBonus = false;
    private int newcomerBonusTime = 0;
    private List<object> newcomerBonusItems = new List<object>();
    /// <summary>
    /// Deadline parsed from the server's newcomer reward data and passed to the newcomer bonus
    /// dialog.
    /// </summary>
    private System.DateTime newcomerBonusLimit;
    private bool isBattleBonus = false;
    private int battleBonusCount = 0;
    private int battleBonusNext = 0;
    private int battleBonusGoldNum = 0;
    private int battleBonusMedalNum = 0;
    private int battleBunusItemId = 0;
    private int battleBunuskind = 0;
    private int battleBunusItemNum = 0;
    private int loginBonusNumber = 0;
    private string loginBonusDateTime = string.Empty;
    /// <summary>
    /// League used by the ranking start dialog and stored in additionalStore. It is 1 unless the
    /// server sends user_league.
    /// </summary>
    private int userLeague = 1;
    private bool isRankingResult = false;
    private bool isMutated = false;
    private List<object> mutatedPrize = new List<object>();

    private void Awake()
    {
        // Without a GameData object the menu cannot run, so it loads the Title scene and disables
        // itself; a disabled component gets neither Start nor Update.
        if (GameObject.Find("GameData") == null)
        {
            SceneLoader.LoadLevel("Title");
            this.enabled = false;
            return;
        }

        RewardView.UnLoadAll();

        if (!Debug.isDebugBuild)
        {
            Destroy(GameObject.Find("DebugLink"));
        }

        // Begins loading the interstitial now, so that it can already be loaded when the offer
        // wall button is pressed.
        RequestInterstitial();

        GameData.userData.additionalStore[Api.AdditionalStoreKey.MenuAccession] = true;
    }

    private void Start()
    {
        // Looks up the main panel in the scene, replacing any reference assigned in the inspector.
        panelMain = GameObject.Find("PanelMenu").gameObject;
        var uiRoot = GameObject.Find("UI Root").GetComponent<UIRootScale>();
        panelRight.transform.localPosition = new Vector3(uiRoot.manualWidth, 0.0f, 0.0f);

        // Started by name because PreSceneLoader stops it by name, and StopCoroutine with a string
        // only stops coroutines that were started with a string.
        StartCoroutine("SetPurchaseProductList");

        uiGridMenu = panelMain.transform.FindChild("PanelLeft/GridMenu").GetComponent<UIGrid>();
        var offerWallBtn = uiGridMenu.transform.FindChild("Button5OfferWall").gameObject;
        // The offer wall button is hidden in review app versions and shown otherwise; the grid is
        // then repositioned so that no gap remains.
        if (GameData.isReviewAppVersion)
        {
            offerWallBtn.SetActive(false);
        }
        else {
            offerWallBtn.SetActive(true);
        }
        uiGridMenu.repositionNow = true;

        partsUserStatusTop = panelMain.transform.FindChild("PanelTop").GetComponent<PartsUserStatusTop>();
        partsUserStatusTop.parentObj = panelMain;
        // The top status bar asks this delegate before opening its own modals, so it follows the
        // same click gate as the menu buttons.
        partsUserStatusTop.isModalOpen = () => ClickButton();

        listUserItem = GameData.userData.GetList(Api.Key.Item);

        // Builds ItemType objects from every master item_type row; SetItem and UseItem later only
        // look at those whose kind is 4.
        var listObjectItemType = GameData.masterData.GetList("item_type");
        foreach (var d in listObjectItemType)
        {
            listItemType.Add(new ItemType(d));
        }

        viewCharacter = GameObject.Find("ViewCharacter");
        cosplayLevel = viewCharacter.transform.FindChild("LabelCharaLevel").GetComponent<UILabel>();
        cosplayName = viewCharacter.transform.FindChild("LabelCharaName").GetComponent<UILabel>();
        supporterLevel = viewCharacter.transform.FindChild("LabelOtomoLevel").GetComponent<UILabel>();
        supporterName = viewCharacter.transform.FindChild("LabelOtomoName").GetComponent<UILabel>();
        rareBadge = viewCharacter.transform.FindChild("RareBadge").GetComponent<UISprite>();

        GameObject.Find("ViewCharacter/LabelUserName").GetComponent<UILabel>().text = GameData.userData.GetString(Api.Key.Nickname);
        playerFactory = gameObject.transform.GetComponent<PlayerFactory>();
        supporterFactory = gameObject.transform.GetComponent<SupporterFactory>();

        buttonNext = GameObject.Find("PanelLeft/ButtonNext");
        buttonRunSolo = GameObject.Find("PanelLeft/ButtonRunSolo");
        buttonRunVS = GameObject.Find("PanelLeft/ButtonRunVS");
        bgBattleOpen = GameObject.Find("PanelLeft/ButtonRunVS/BG_Open");
        bgBattleClose = GameObject.Find("PanelLeft/ButtonRunVS/BG_Close");
        // The battle and next buttons start hidden, and the versus button starts with its open
        // background; LoginCheck decides the real state once server data arrives.
        buttonNext.SetActive(false);
        buttonRunSolo.SetActive(false);
        buttonRunVS.SetActive(false);
        bgBattleOpen.SetActive(true);
        bgBattleClose.SetActive(false);

        // Must run before PreUpdate, because every tab handler returns early until
        // isInitializeLeftTabs is set.
        InitializeLeftTabs();

        // When the monkey_play flag is stored as true, a game is started automatically.
        if (GameData.userData.additionalStore.ContainsKey("monkey_play") && (bool)GameData.userData.additionalStore["monkey_play"])
        {
            CoroutineProxy.Execution(AutoLoadSceneGame(), null);
        }
    }

    /// <summary>
    /// Waits 8 seconds and then calls MoveToGame directly, so the HP and medal checks in IsStart
    /// are not applied on this path.
    /// </summary>
    IEnumerator AutoLoadSceneGame()
    {
        yield return new WaitForSeconds(8.0f);
        yield return CoroutineProxy.Execution(MoveToGame(), null);
    }

    /// <summary>
    /// Shows the equipped cosplay: the model is created asynchronously and replaces the old one in
    /// the callback, while the level, name and rarity badge are set at once from master data.
    /// </summary>
    public void SetCosplay()
    {
        int cosplayID = GameData.userData.GetInt(Api.Key.EquipCardID);

        playerFactory.CreateMenuAsync(
            cosplayID,
            prefabs =>
            {
                if (playerObject != null)
                {
                    Destroy(playerObject);
                }
                playerObject = prefabs;
                playerObject.transform.parent = viewCharacter.transform;
                playerObject.transform.localPosition = new Vector3(0.0f, -75.0f, 0.0f);
                playerObject.transform.localScale = new Vector3(27, 27, 0);
            },
            errorMessage => 
            { 
                Debug.LogError(errorMessage);
            }
        );

        var cosplayLevelInt = GameData.userData.GetInt(Api.Key.EquipCardLevel);
        // Finds the master row whose card_id, parsed as an int, equals the equipped card id.
        var cosplayBase = (CosplayBase)GameData.masterData.GetList("cosplay_base").Find(s => (int.Parse(s["card_id"]) == cosplayID));
        cosplayLevel.text = L10n.Format("Lv.{0}", cosplayLevelInt);
        cosplayName.text = cosplayBase.name;
        // Builds the badge sprite name from the rarity; for example, rare 3 gives "rare_3star".
        rareBadge.spriteName = string.Format("rare_{0}star", cosplayBase.rare);

        // During an open galaxy event, the point bonus of the cosplay is summed over its galaxy
        // special effects at the current level. For example, effects worth 1.5 and 2 give a badge
        // reading "+3.5pt", and a total of 0 hides the badge.
        if (isGalaxy)
        {
            if (galaxyData.IsEventOpen())
            {
                var plusPoint = 0.0f;
                var effects = cosplayBase.GetEffects();
                foreach (var cosplayEffect in effects)
                {
                    if (cosplayEffect.isGalaxySpecialEffect())
                    {
                        plusPoint += cosplayEffect.CalcCosplayEffect(cosplayLevelInt);
                    }
                }

                var viewUfoPtPlus = viewCharacter.transform.FindChild("UfoPtPlus").gameObject;
                var labelPlusPt = viewUfoPtPlus.transform.FindChild("BG/LabelPlusPt").GetComponent<UILabel>();
                if (plusPoint > 0.0)
                {
                    labelPlusPt.text = string.Format("+{0}pt", plusPoint);
                    viewUfoPtPlus.SetActive(true);
                }
                else
                {
                    viewUfoPtPlus.SetActive(false);
                }
            }
            else
            {
                var viewUfoPtPlus = viewCharacter.transform.FindChild("UfoPtPlus").gameObject;
                viewUfoPtPlus.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces the supporter models in the character view with one model per id of the equipped
    /// supporter; an id of zero or less just clears the labels.
    /// </summary>
    public void SetSupporter()
    {
        int supporterID = GameData.userData.GetInt(Api.Key.EquipCharacterID);

        // Destroys the models from the previous call before a new array is allocated.
        if (supporterObjectList != null && 0 < supporterObjectList.Length)
        {
            for (var i = 0; i < supporterObjectList.Length; i++)
            {
                Destroy(supporterObjectList[i]);
                supporterObjectList[i] = null;
            }
        }

        if (supporterID <= 0)
        {
            supporterLevel.text = string.Empty;
            supporterName.text = string.Empty;
            return;
        }
        
        var supporterBase = (SupporterBase)GameData.masterData.GetList("supporter_base").Find(s => (int.Parse(s["character_id"]) == supporterID));

        var supporterIdList = supporterBase.SupporterIdList();
        // The id list is reversed before layout, so the last id in the master list is drawn at the
        // leftmost position.
        System.Array.Reverse(supporterIdList);
        // Spacing depends on the count. One model sits at x = -150; two sit at -180 and -110;
        // three or more start at -200 with a step of 55, which gives -200, -145 and -90.
        var baseX = -150;
        var width = 70;
        if (supporterIdList.Length > 1)
        {
            baseX = -180;
        }
        if (supporterIdList.Length > 2)
        {
            baseX = -200;
            width = 55;
        }
        supporterObjectList = new GameObject[supporterIdList.Length];
        for (var i = 0 ; i < supporterIdList.Length ; i++)
        {
            var id = supporterIdList[i];
            // A for loop shares its variable across closures in C#, so the index and x position
            // are copied per iteration; otherwise every callback would see the final value of i.
            var index = i;
            var positionX = baseX + (width * i);
            supporterFactory.CreateMenuAsync(
                id,
                prefabs =>
                {
                    prefabs.transform.parent = viewCharacter.transform;
                    prefabs.transform.localScale = new Vector3(27, 27, 0);
                    prefabs.transform.localPosition = new Vector3(positionX, -45.0f, 0.0f);
                    supporterObjectList[index] = prefabs;
                },
                errorMessage =>
                {
                    Debug.LogError(errorMessage);
                }
            );
        }

        supporterLevel.text = L10n.Format("Lv.{0}", GameData.userData.GetInt(Api.Key.EquipCharacterLevel));
        supporterName.text = supporterBase.imgCharaNameAll;
    }

    /// <summary>
    /// Shows the yell panel whenever the AdultEnable key exists, whatever its value. With isRefresh
    /// set, the yell seats are refreshed before the panel is drawn.
    /// </summary>
    public void SetAdult(bool isRefresh = false)
    {
        var objYellPanel = panelMain.transform.FindChild("PanelRight/ViewYell").gameObject;
        if (!GameData.userData.additionalStore.ContainsKey(Api.Key.AdultEnable))
        {
            objYellPanel.SetActive(false);
            return;
        }

        if (isRefresh)
        {
            UserAdultData.RefreshYellSeat();
        }

        objYellPanel.SetActive(true);
        var yellPanel = objYellPanel.GetComponent<ViewYell>();
        yellPanel.Draw();
    }

    /// <summary>
    /// Fills the item panel for items of kind 4. It hides the whole panel instead when AdultEnable
    /// is stored as "1", which is the case in which LoginCheck shows the yell panel.
    /// </summary>
    public void SetItem()
    {
        var objItemPanel = panelMain.transform.FindChild("PanelRight/ViewItem").gameObject;
        if (GameData.userData.additionalStore.IsMatch(Api.Key.AdultEnable, v => v.ToString() == "1"))
        {
            objItemPanel.SetActive(false);
            return;
        }

        foreach (var item in listItemType)
        {
            if (item.kind != 4)
            {
                continue;
            }

            // Each item's UI object is found by the naming convention Item followed by the item id
            // under GridItem.
            GameObject objItem = panelMain.transform.FindChild(string.Format("PanelRight/ViewItem/GridItem/Item{0}", item.item_id)).gameObject;
            if (objItem == null)
            {
                continue;
            }

            UILabel itemViewItemName = objItem.transform.FindChild("LabelName").gameObject.GetComponent<UILabel>();
            UILabel itemViewItemDescription = objItem.transform.FindChild("LabelDescription").gameObject.GetComponent<UILabel>();
            UILabel itemViewMedalLabel = objItem.transform.FindChild("Medal/Label").gameObject.GetComponent<UILabel>();
            UISprite itemViewImage = objItem.transform.FindChild("Image").gameObject.GetComponent<UISprite>();
            UISprite itemViewFeed = objItem.transform.FindChild("Image/Feed").gameObject.GetComponent<UISprite>();
            UILabel itemViewFeedLabel = objItem.transform.FindChild("Image/Feed/Label").gameObject.GetComponent<UILabel>();

            itemViewItemName.text = item.name;
            itemViewItemDescription.text = item.explain_text();
            itemViewMedalLabel.text = item.medal_price.ToString();
            itemViewImage.spriteName = item.sprite_name("m");

            Dictionary<string, object> checkItem = listUserItem.Find(d => d["id"].ToString() == item.item_id.ToString());
            // The count badge is only raised to full alpha when the user owns at least one; the
            // shown number is capped at 99, so 150 shows "99". This code does not lower it when
            // nothing is owned.
            if (checkItem != null && int.Parse(checkItem["num"].ToString()) > 0)
            {
                itemViewFeedLabel.text = Mathf.Min(checkItem["num"].ToInt(), 99).ToString();
                itemViewFeed.alpha = 1f;
            }

            bool checkToggle = false;
            if (GameData.userData.additionalStore.ContainsKey(item.apiUseItemKey()))
            {
                // The toggle is restored to on when the stored use value is greater than the
                // item's effect value; for example, a stored 2 against an effect of 1 turns it on.
                checkToggle = int.Parse(GameData.userData.additionalStore[item.apiUseItemKey()].ToString()) > int.Parse(item.item_effect().ToString());
            }

            if (checkToggle)
            {
                var itemToggle = objItem.transform.FindChild("Toggle").gameObject.GetComponent<UIToggle>();
                itemToggle.value = true;
            }
        }

        objItemPanel.SetActive(true);
    }

    /// <summary>
    /// Badge on the present button: presents plus received friend requests, capped at 99. For
    /// example, 80 presents and 30 requests show "99", and zero hides the badge and clears its
    /// label.
    /// </summary>
    public void SetPresentFeed()
    {
        GameObject obj = panelMain.transform.FindChild("PanelLeft/GridMenu/Button3Present/Feed").gameObject;
        int presentCount = GameData.presentData.Length;
        int friendCount = 0;
        if (GameData.userData.additionalStore.ContainsKey(Api.Key.Receive))
        {
            friendCount = GameData.userData.GetFriendList(Api.Key.Receive).Count;
        }

        int count = Mathf.Min(presentCount + friendCount, 99);

        if (count > 0)
        {
            obj.transform.GetComponent<UISprite>().alpha = 1.0f;
            obj.transform.FindChild("Label").GetComponent<UILabel>().text = count.ToString();
        }
        else
        {
            obj.transform.GetComponent<UISprite>().alpha = 0.0f;
            obj.transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Shows either the event mission or the weekly mission button, with a count badge on it, and
    /// routes its click to OnClickMission; any kind other than Event falls back to the weekly
    /// button.
    /// </summary>
    private void SetMissionStatus()
    {
        var objMissionNormal = uiGridMenu.transform.FindChild("Button2/Button2Mission").gameObject;
        var objMissionEvent = uiGridMenu.transform.FindChild("Button2/Button2EventMission").gameObject;
        GameObject objMission;
        UISprite uiSpriteFeed;
        UILabel uiLabelFeedCount;
        switch (missionInfo.enableMissionKind)
        {
            case MissionController.MissionKind.Event:
                objMissionNormal.SetActive(false);
                objMissionEvent.SetActive(true);
                objMission = objMissionEvent;
                uiSpriteFeed = uiGridMenu.transform.FindChild("Button2/Button2EventMission/Feed").GetComponent<UISprite>();
                uiLabelFeedCount = uiSpriteFeed.transform.FindChild("Label").GetComponent<UILabel>();
                break;
            case MissionController.MissionKind.Weekly:
            default:
                objMissionEvent.SetActive(false);
                objMissionNormal.SetActive(true);
                objMission = objMissionNormal;
                uiSpriteFeed = uiGridMenu.transform.FindChild("Button2/Button2Mission/Feed").GetComponent<UISprite>();
                uiLabelFeedCount = uiSpriteFeed.transform.FindChild("Label").GetComponent<UILabel>();
                break;
        }

        int missionFeedCount = missionInfo.MissionFeedCount();
        if (missionFeedCount > 0)
        {
            uiSpriteFeed.alpha = 1.0f;
            uiLabelFeedCount.text = missionFeedCount.ToString();
        }
        else
        {
            uiSpriteFeed.alpha = 0.0f;
            uiLabelFeedCount.text = string.Empty;
        }

        UIEventListener.Get(objMission).onClick = OnClickMission;
    }

    /// <summary>
    /// Runs in stages. Before PreUpdate has finished it only starts LoginCheck, once. Until the
    /// popups are done it does nothing. After that it handles pending dialogs, expiry checks and
    /// panel slides.
    /// </summary>
    private void Update()
    {
        if (!isPreUpdate)
        {
            if (!execPreUpdate)
            {
                StartCoroutine("LoginCheck");
                execPreUpdate = true;
            }

            return;
        }

        if (!dialogStateEnd)
        {
            return;
        }

        // Pending dialogs are only opened when no dialog is showing. Each flag is reset to 0
        // before its dialog opens, so it is shown only once, and the return lets at most one open
        // per frame and skips the slide code for that frame.
        if (!DialogController.isOpened())
        {
            if (GameData.userData.additionalStore.IsMatch(Api.Key.YellSeatOpenDialog, v => v.ToString() == "1"))
            {
                GameData.userData.additionalStore[Api.Key.YellSeatOpenDialog] = 0;
                DialogController.Open(panelMain, "Yell/ReleaseResult");
                return;
            }

            if (missionInfo.IsEnableMission(MissionController.MissionKind.Event) &&
                GameData.userData.additionalStore.IsMatch(Api.Key.MissionExtraOpen, v => v.ToString() == "1"))
            {
                GameData.userData.additionalStore[Api.Key.MissionExtraOpen] = 0;
                var obj = DialogController.Open(panelMain, "EventMission/ExtraRelease");
                var dialogEventMissionExtraRelease = obj.transform.FindChild(DialogBase.childName).GetComponent<EventMissionExtraRelease>();
                dialogEventMissionExtraRelease.parentObj = panelMain;
                return;
            }

            if (isBargain)
            {
                if (GameData.userData.additionalStore.IsMatch("bargain_open_dialog", v => v.ToString() == "1"))
                {
                    GameData.userData.additionalStore["bargain_open_dialog"] = 0;
                    var obj = DialogController.Open(panelMain, "Bargain/BargainGo");
                    var dialogBargainGo = obj.transform.FindChild(DialogBase.childName).GetComponent<BargainGo>();
                    dialogBargainGo.parentObj = panelMain;
                    return;
                }
                else if (menuPanelLeft)
                {
                    if (GameData.userData.additionalStore.ContainsKey(Api.Key.BargainPoint))
                    {
                        // When the stored bargain point differs from the last drawn value, the
                        // gauge movement flag is set and the new value is remembered, so the
                        // change is handled once per difference.
                        if (bargainPoint != int.Parse(GameData.userData.additionalStore[Api.Key.BargainPoint].ToString()))
                        {
                            GameData.userData.additionalStore["bargain_moving_gage"] = 1;
                            bargainPoint = GameData.userData.GetInt(Api.Key.BargainPoint);
                            return;
                        }
                    }
                }
            }
        }

        // Checks for expiry every frame; for example, checkStarterSet may reset the set and fetch
        // a new one once its limit time has passed.
        if (starterSet.isActive)
        {
            checkStarterSet();
        }

        if (isCoinAddition)
        {
            checkCoinAddition();
        }

        if (movePanelRight)
        {
            // Advances the slide by the frame time. With cntUp at 0.09 the percentage is 0.5, so
            // each panel is halfway; Vector3.Lerp clamps at 1, so a last overshooting frame lands
            // exactly on the end position.
            cntUp += Time.deltaTime;
            float percentage = cntUp / moveSet;
            panelLeft.transform.localPosition = Vector3.Lerp(leftPositionStart, leftPositionEnd, percentage);
            panelRight.transform.localPosition = Vector3.Lerp(rightPositionStart, rightPositionEnd, percentage);
            // When the duration is reached, the panel state flips, the panel now off screen is
            // deactivated, and clicks are allowed again.
            if (cntUp >= moveSet)
            {
                cntUp = 0.0f;
                movePanelRight = false;
                menuPanelLeft = false;
                menuPanelRight = true;
				panelLeft.SetActive (false);
                buttonEnable = true;
            }
        }
        if (movePanelLeft)
        {
            cntUp += Time.deltaTime;
            float percentage = cntUp / moveSet;
            // Reverse slide: the right panel moves back off screen while the left panel returns to
            // the origin, both using the same shared timer.
            panelRight.transform.localPosition = Vector3.Lerp(rightPositionEnd, rightPositionStart, percentage);
            panelLeft.transform.localPosition = Vector3.Lerp(leftPositionEnd, leftPositionStart, percentage);
            if (cntUp >= moveSet)
            {
                cntUp = 0.0f;
                movePanelLeft = false;
                menuPanelRight = false;
                menuPanelLeft = true;
                panelRight.SetActive(false);
                buttonEnable = true;
            }
        }

        // Consumes the flag from HandleAdClosed, so the interstitial background is hidden from the
        // main loop.
        if (isFinishGoogleInter)
        {
            isFinishGoogleInter = false;
            intersBG.SetActive(false);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
    }

    public void UserInfoUpdate()
    {
        partsUserStatusTop.RefreshAll();
    }

    public void SEPlay(string se_name)
    {
        AudioPlayer.PlaySE(se_name);
    }

    public void VoicePlay(string voicename)
    {
        AudioUtil.PlayVoice(voicename);
    }

    /// <summary>
    /// Combined click gate: the menu gate first, then the galaxy tab's own check when one has been
    /// installed.
    /// </summary>
    bool ClickButton(bool dialogState = true)
    {
        if (! IsMenuButtonClick(dialogState))
        {
            return false;
        }

        if ((IsGalaxyButtonClick != null) && ! IsGalaxyButtonClick())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// With dialogState true, clicks are refused until the opening popups are done. Tab handlers
    /// pass false, so LeftViewStart can switch tabs during PreUpdate; buttonEnable still applies in
    /// both cases.
    /// </summary>
    public bool IsMenuButtonClick(bool dialogState = true)
    {
        if (dialogState && ! dialogStateEnd)
        {
            return false;
        }

        if (! buttonEnable)
        {
            return false;
        }

        return true;
    }

    public void OnClickDebug()
    {
        DialogController.Open(panelMain, "Debug/Debug");
    }

    /// <summary>
    /// Starts the slide to the right panel and blocks clicks until Update finishes it.
    /// </summary>
    public void OnClickToNext()
    {
        if (! ClickButton())
        {
            return;
        }

        buttonEnable = false;
        AudioUtil.RandomPlayVoice(AudioUtil.Words.AloneRun);
        panelRight.SetActive(true);
        movePanelRight = true;
    }

    public void OnClickToBattle()
    {
        // Ignored entirely when battle is not open, before any sound or dialog. With no HP left,
        // the bag shortage dialog opens instead of a session starting.
        if (! GameData.userData.GetBool(Api.Key.BattleOpen))
        {
            return;
        }

        if (! ClickButton())
        {
            return;
        }

        if (!HPLast())
        {
            SEPlay("Error");
            DialogController.Open(panelMain, "Bag/BagShortage");
            return;
        }

        buttonEnable = false;
        AudioUtil.RandomPlayVoice(AudioUtil.Words.BattleRun);
        StartCoroutine("MoveToSession");
    }

    /// <summary>
    /// Sends the equipped card, supporter, mutation and adult data to the server, then loads the
    /// Session scene, or the Title scene if the request failed.
    /// </summary>
    private IEnumerator MoveToSession()
    {
        var form = new Dictionary<string, string>();
        form["equip_card_id"] = GameData.userData.GetInt(Api.Key.EquipCardID).ToString();
        form["equip_character_id"] = GameData.userData.GetInt(Api.Key.EquipCharacterID).ToString();
        form["mutate_card_id"] = GameData.userData.GetInt(Api.Key.MutateCardID).ToString();

        //購入のみの成人・アイテム情報（消費してない）を送る時は0
        form["yell_seat1_adult_id"] = "0";
        // Every yell seat field defaults to "0" and is only overwritten when userData has the
        // matching key, so the form always carries all six fields.
        form["yell_seat1_item_id"] = "0";
        form["yell_seat2_adult_id"] = "0";
        form["yell_seat2_item_id"] = "0";
        form["yell_seat3_adult_id"] = "0";
        form["yell_seat3_item_id"] = "0";

        //追加：4人同時プレイの装着成人情報
        form["adult_id_1"] = "0";
        // The three adult slots also default to "0", so slots without an equipped adult are still
        // sent.
        form["adult_item_id_1"] = "0";
        form["adult_id_2"] = "0";
        form["adult_item_id_2"] = "0";
        form["adult_id_3"] = "0";
        form["adult_item_id_3"] = "0";

        //購入、トレーニングで消費のみの成人装着(２Ｐ～４Ｐ)
        if (GameData.userData.HasKey(Api.Key.YellSeat1AdultId))
        {
            form["yell_seat1_adult_id"] = GameData.userData.GetInt(Api.Key.YellSeat1AdultId).ToString();
        }

        if (GameData.userData.HasKey(Api.Key.YellSeat1ItemId))
        {
            form["yell_seat1_item_id"] = GameData.userData.GetInt(Api.Key.YellSeat1ItemId).ToString();
        }

        if (GameData.userData.HasKey(Api.Key.YellSeat2AdultId))
        {
            form["yell_seat2_adult_id"] = GameData.userData.GetInt(Api.Key.YellSeat2AdultId).ToString();
        }

        if (GameData.userData.HasKey(Api.Key.YellSeat2ItemId))
        {
            form["yell_seat2_item_id"] = GameData.userData.GetInt(Api.Key.YellSeat2ItemId).ToString();
        }

        if (GameData.userData.HasKey(Api.Key.YellSeat3AdultId))
        {
            form["yell_seat3_adult_id"] = GameData.userData.GetInt(Api.Key.YellSeat3AdultId).ToString();
        }

        if (GameData.userData.HasKey(Api.Key.YellSeat3ItemId))
        {
            form["yell_seat3_item_id"] = GameData.userData.GetInt(Api.Key.YellSeat3ItemId).ToString();
        }

        //追加：4人同時プレイの装着成人情報
        if (GameData.userData.HasKey(Api.Key.AdultCharacter))
        {
            var userAdultChara = GameData.userData.GetList(Api.Key.AdultCharacter);
            if (userAdultChara != null)
            {
                // Only adults whose equip value is 1 are sent, in list order and at most three.
                // For example, with five equipped, only the first three fill adult_id_1 to
                // adult_id_3.
                var listEquipChara = userAdultChara.FindAll(d => d["equip"].ToInt() == 1);
                if (listEquipChara.Count > 0)
                {
                    int index = 1;
                    foreach (var equipChara in listEquipChara)
                    {
                        form[string.Format("adult_id_{0}", index)] = equipChara["adult_id"].ToString();
                        form[string.Format("adult_item_id_{0}", index)] = equipChara["item_id"].ToString();
                        index++;
                        if (index > 3)
                        {
                            break;
                        }
                    }
                }
            }
        }

        var req = RequestController.Create(Api.RequestApi.UserEquipUpdate, form);
        req.errorDialogParent = panelMain;
        yield return StartCoroutine(req.SendRequest());
        if (req.error)
        {
            // Product polling is stopped before any scene change, on both the error and the
            // success path.
            PreSceneLoader();
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        PreSceneLoader();
        SceneLoader.LoadLevel("Session");
    }

    /// <summary>
    /// Starts the slide back to the left panel, blocking clicks until it ends.
    /// </summary>
    public void OnClickToBack()
    {
        if (! ClickButton())
        {
            return;
        }

        buttonEnable = false;
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Back);
        panelLeft.SetActive(true);
        movePanelLeft = true;
    }

    /// <summary>
    /// Starts a normal game only when IsStart passes all its checks.
    /// </summary>
    public void OnClickToStart()
    {
        if (! IsStart())
        {
            return;
        }

        ToStart();
    }

    /// <summary>
    /// During the galaxy event, a recommendation dialog may be shown first, with ToStart handed to
    /// it as the continuation. The checks in IsStart have already run at that point, so the
    /// callback does not repeat them.
    /// </summary>
    public void OnClickToStartGalaxy(GameObject go)
    {
        if (!IsStart())
        {
            return;
        }

        if (isGalaxy && galaxyData.IsNeedRecommendCosplay())
        {
            var obj = DialogController.Open(panelMain, "EventUfo/UfoRecommend");
            var dialogGalaxyRecommendView = obj.transform.FindChild(DialogBase.childName).GetComponent<GalaxyRecommendView>();
            dialogGalaxyRecommendView.moveToGame = ToStart;
        }
        else
        {
            ToStart();
        }
    }

    /// <summary>
    /// Checks in this order: click gate, HP, then UseItem. UseItem writes the item use values into
    /// additionalStore even when it then reports too few medals.
    /// </summary>
    bool IsStart()
    {
        if (! ClickButton())
        {
            return false;
        }

        if (!HPLast())
        {
            SEPlay("Error");
            DialogController.Open(panelMain, "Bag/BagShortage");
            return false;
        }

        if (!UseItem())
        {
            SEPlay("Error");
            DialogController.Open(panelMain, "Medal/MedalShortage");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables buttons for the rest of the scene; they are not re-enabled, since MoveToGame always
    /// loads another scene.
    /// </summary>
    void ToStart()
    {
        buttonEnable = false;
        StartCoroutine("MoveToGame");
    }

    /// <summary>
    /// Asks the server to check the date first; on error it loads Title. Otherwise it shows the
    /// loading view, hides the menu and loads the Game scene.
    /// </summary>
    private IEnumerator MoveToGame()
    {
        var req = RequestController.Create(Api.RequestApi.CheckOverDate);
        req.errorDialogParent = panelMain;
        yield return StartCoroutine(req.SendRequest());
        if (req.error)
        {
            PreSceneLoader();
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.AloneRunStart);
        var loadingObj = GameObject.Find("UI Root").transform.FindChild("LoadingView").gameObject;
        if (loadingObj != null)
        {
            loadingObj.SetActive(true);
            panelMain.SetActive(false);
        }

        PreSceneLoader();
        SceneLoader.LoadLevel("Game");
    }

    public void OnClickBonus()
    {
        ShowLoginBonus();
    }

    /// <summary>
    /// Video ad entry. When video ads are disabled, an error dialog with the no-ads message opens.
    /// When an ad type is ready and views remain, the video dialog opens. Otherwise the error
    /// dialog opens, and it gets the no-ads message only when the view limit is not zero.
    /// </summary>
    public void OnClickInvite()
    {
        if (! ClickButton())
        {
            return;
        }

        AudioPlayer.PlaySingleSE("Select");

        if (!videoAdEnable)
        {
            var obj = DialogController.Open(panelMain, "Ad/VideoAdsError", true);
            var videoAdsError = obj.transform.FindChild(DialogBase.childName).GetComponent<VideoAdsError>();
            videoAdsError.SetNoAdsMessage();
            return;
        }

        if (isReadyVideoAds && videoAdLimitNum != 0)
        {
            var obj = DialogController.Open(panelMain, "Ad/VideoAds", true);
            VideoAds ads = obj.transform.FindChild(DialogBase.childName).GetComponent<VideoAds>();
			ads.SetVideoAdsType(selectVideoAds, videoAdList4Check);
        }
        else
        {
            var obj = DialogController.Open(panelMain, "Ad/VideoAdsError", true);
            if (videoAdLimitNum != 0)
            {
                var videoAdsError = obj.transform.FindChild(DialogBase.childName).GetComponent<VideoAdsError>();
                videoAdsError.SetNoAdsMessage();
            }
        }
    }

    public void OnClickMission(GameObject go)
    {
        if (! ClickButton())
        {
            return;
        }

        missionInfo.OpenMissionModal(panelMain);
    }

    /// <summary>
    /// Does nothing while SetInBoxData is still fetching, so the present box never opens on
    /// half-loaded data.
    /// </summary>
    public void OnClickPresent()
    {
        if (! ClickButton())
        {
            return;
        }

        if (InBoxCheck)
        {
            return;
        }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.ReceiveBox);
        DialogController.Open(panelMain, "InBox/Present", true);
    }

    public void OnClickCosplay()
    {
        if (! ClickButton())
        {
            return;
        }

        AudioUtil.PlayVoice(AudioUtil.Words.SaySelectCosplay);
        // The dialog's content object receives a Cosplay component at run time when it is opened.
        var obj = DialogController.Open(panelMain, "Cosplay");
        obj.transform.FindChild(DialogBase.childName).gameObject.AddComponent<Cosplay>();
    }

    public void OnClickOtomo()
    {
        if (! ClickButton())
        {
            return;
        }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.Supporter);
        var obj = DialogController.Open(panelMain, "Supporter/Otomo");
        obj.transform.FindChild(DialogBase.childName).gameObject.AddComponent<Otomo>();
    }

    public void OnClickGacha()
    {
        if (! ClickButton())
        {
            return;
        }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.Cosplay);
        DialogController.Open(panelMain, "Gacha/Gacha", true);
    }

    public void OnClickGold()
    {
        // Uses Unity's object bool conversion, which is false for a missing or destroyed
        // component, before it forwards to the status bar's gold shop.
        if ((bool)partsUserStatusTop)
        {
            partsUserStatusTop.OnClickGoldShop();
        }
    }

    public void OnClickSet()
    {
        if (! ClickButton())
        {
            return;
        }

        DialogController.Open(panelMain, "Set/SetShop");
    }

    public void OnClickOption()
    {
        if (! ClickButton())
        {
            return;
        }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.Option);
        DialogController.Open(panelMain, "Option/Option", true);
    }

    /// <summary>
    /// Shows a background, then the interstitial if it has finished loading; otherwise the
    /// background is hidden again at once. When the ad closes, HandleAdClosed hides it on the next
    /// Update.
    /// </summary>
    public void OnClickOfferWall()
    {
        if (! ClickButton())
        {
            return;
        }

        intersBG.SetActive(true);
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show ();
        }
        else {
            intersBG.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when the interstitial closes. It flags Update to hide the background, destroys the used
    /// ad and starts loading a fresh one, so the next click has an ad ready.
    /// </summary>
    public void HandleAdClosed(object sender, System.EventArgs args)
    {
        isFinishGoogleInter = true;
        DestroyAdInter();
        RequestInterstitial();
    }

    /// <summary>
    /// Creates a new interstitial for the menu ad id, subscribes the close handler and starts
    /// loading it. The previous ad is not destroyed here; HandleAdClosed calls DestroyAdInter
    /// first.
    /// </summary>
    void RequestInterstitial()
    {
        this.interstitial = new InterstitialAd(GoogleAdMobID.adMenuInterId);
        this.interstitial.OnAdClosed += this.HandleAdClosed;

        AdRequest.Builder requestBuilder = new AdRequest.Builder ();
        AdRequest request = requestBuilder.Build ();
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// Safe to call twice; after the first call the field is null and the second call returns
    /// early.
    /// </summary>
    void DestroyAdInter()
    {
        if (this.interstitial == null)
        {
            return;
        }

        this.interstitial.Destroy();
        this.interstitial = null;
    }

    /*
    * スターターセット
    */
    private IEnumerator UpdateStarterSet()
    {
        buttonEnable = false;
        yield return new WaitForSeconds(1.0f);
        var request = RequestController.Create(Api.RequestApi.GetPackageDeal);
        request.errorDialogParent = panelMain;
        request.openErrorDialogApi = false;
        yield return StartCoroutine(request.SendRequest());

        if (request.error)
        {
            PreSceneLoader();
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        Dictionary<string, object> result = request.apiResult;
        if (result.ContainsKey("package_deal"))
        {
            // The result is cleared once the deal has been read. The gold button is swapped for
            // the set button, which gets the deal's sprites and a ButtonChangeImage component
            // cycling the deal's sprite list.
            starterSet.Initialize((Dictionary<string, object>)result["package_deal"]);
            result.Clear();

            GameObject btnGold = panelMain.transform.FindChild("PanelRight/ViewShop/ButtonGold").gameObject;
            GameObject btnSet = panelMain.transform.FindChild("PanelRight/ViewShop/ButtonSet").gameObject;
            btnGold.SetActive(false);
            btnSet.SetActive(true);

            btnSet.transform.FindChild("Background").GetComponent<UISprite>().spriteName = starterSet.buttonSpriteName;
            btnSet.transform.GetComponent<UIButton>().normalSprite = starterSet.buttonSpriteName;
            GameObject backGround1 = btnSet.transform.FindChild("Background").gameObject;
            backGround1.SetActive(false);
            GameObject backGround2 = btnSet.transform.FindChild("Background2").gameObject;
            backGround2.SetActive(true);
            btnSet.GetComponent<UIButton>().tweenTarget = backGround2;
            // A new ButtonChangeImage is added here on every successful fetch; GetComponent then
            // returns the first one on the object.
            btnSet.AddComponent<ButtonChangeImage>();
            ButtonChangeImage bci = btnSet.GetComponent<ButtonChangeImage>();
            bci.listSpriteText = starterSet.buttonListSpriteName;
            bci.ReStart();

            GameData.userData.additionalStore["isStarterSet"] = starterSet.isActive;
        }

        buttonEnable = true;
    }

    /// <summary>
    /// Called from Update while the set is active. Once limitTime is earlier than the current time,
    /// the set is reset and the store flag cleared; if the set is inactive after that, the gold
    /// button returns and a new deal is fetched. Because Update then stops calling this, there is
    /// one fetch per expiry.
    /// </summary>
    public void checkStarterSet()
    {
        if (starterSet.isActive && (starterSet.limitTime < Util.CurrentTime()))
        {
            starterSet.Initialize();
            GameData.userData.additionalStore["isStarterSet"] = false;
        }

        if (! starterSet.isActive)
        {
            this.modifyDisplayGoldButton();
            StartCoroutine("UpdateStarterSet");
        }
    }

    /// <summary>
    /// Keeps the starter set only while one of its cosplays is not yet owned or is below its
    /// maximum level. For example, with two cosplays, one at max level and one not owned, the set
    /// stays. If every listed cosplay is owned at max level, or the list is null, the set is reset
    /// and the gold button shown again.
    /// </summary>
    public void checkStarterSetCosplay()
    {
        if (starterSet.isActive)
        {
            bool isCheckStarterSetFinish = false;
            if (starterSet.cosplayIdList != null)
            {
                foreach (var kv in starterSet.cosplayIdList)
                {
                    //コスプレをまだ持っていなかったらチェックする必要はない
                    var cosplay = GameData.userData.GetListValue(Api.Key.Card, "id", kv.Key.ToString());
                    if (cosplay == null)
                    {
                        isCheckStarterSetFinish = true;
                        break;
                    }

                    var cosplayBase = (CosplayBase)GameData.masterData.GetList("cosplay_base").Find(d => (StringExtensions.ToInt(d["card_id"]) == StringExtensions.ToInt(kv.Key)));
                    if (cosplay["lv"].ToInt() < cosplayBase.GetMaxLevel())
                    {
                        isCheckStarterSetFinish = true;
                        break;
                    }
                }
            }
            if (!isCheckStarterSetFinish)
            {
                starterSet.Initialize();
            }
            GameData.userData.additionalStore["isStarterSet"] = isCheckStarterSetFinish;
        }

        if (! starterSet.isActive)
        {
            this.modifyDisplayGoldButton();
        }
    }

    /// <summary>
    /// Only restores the gold button when the starter set is inactive; an active set leaves the
    /// buttons alone.
    /// </summary>
    private void modifyDisplayGoldButton()
    {
        if (! starterSet.isActive)
        {
            GameObject btnGold = panelMain.transform.FindChild("PanelRight/ViewShop/ButtonGold").gameObject;
            GameObject btnSet = panelMain.transform.FindChild("PanelRight/ViewShop/ButtonSet").gameObject;
            btnGold.SetActive(true);
            btnSet.SetActive(false);
        }
    }

    /*
 * 広告動画可表示回数取得
 */
    public void SetVideoAdLimit(int num)
    {
        videoAdLimitNum = num;
        if (videoAdLimitNum == 0)
        {
            panelMain.transform.FindChild("PanelLeft/GridMenu/Button1Invite/Feed").gameObject.SetActive(false);
        }
    }

    /*
     * 増量イベント
     */
    public void checkCoinAddition()
    {
        if (isCoinAddition)
        {
            if (CoinAdditionLimit < Util.CurrentTime())
            {
                isCoinAddition = false;
                GameData.userData.additionalStore["isCoinAddition"] = isCoinAddition;
            }
        }
    }

    /*
     * アイテム
     */
    public void RocketOnClickToggleCheck()
    {
        UIToggle itemToggle = panelMain.transform.FindChild("PanelRight/ViewItem/GridItem/Item4001/Toggle").gameObject.GetComponent<UIToggle>();

        if (itemToggle.value)
        {
            AudioUtil.PlayVoice(AudioUtil.Words.SelectRocket);
        }
    }

    public void SoulOnClickToggleCheck()
    {
        UIToggle itemToggle = panelMain.transform.FindChild("PanelRight/ViewItem/GridItem/Item4002/Toggle").gameObject.GetComponent<UIToggle>();

        if (itemToggle.value)
        {
            AudioUtil.PlayVoice(AudioUtil.Words.SelectBarrier);
        }
    }

    /// <summary>
    /// A start or battle needs at least 1 HP.
    /// </summary>
    private bool HPLast()
    {
        return GameData.userData.GetHP() > 0;
    }

    /// <summary>
    /// Records for each kind-4 item whether it is used and what it costs, then checks the medal
    /// balance. Toggled items the user owns cost nothing; others cost their medal price. For
    /// example, one owned item and one unowned item priced 50 give a total of 50, and with 40
    /// medals the method returns false. With AdultEnable stored as "1", no items are processed and
    /// it returns true.
    /// </summary>
    private bool UseItem()
    {
        if (GameData.userData.additionalStore.IsMatch(Api.Key.AdultEnable, v => v.ToString() == "1"))
        {
            return true;
        }

        int medalTotalCost = 0;
        foreach (var item in listItemType)
        {
            if (item.kind != 4)
            {
                continue;
            }

            // Every kind-4 item is first reset to its zero effect and zero money, so untoggled
            // items never keep a value from an earlier start.
            GameData.userData.additionalStore[item.apiUseItemKey()] = item.item_effect_zero();
            GameData.userData.additionalStore[item.apiUseItemMoneyKey()] = 0;
            UIToggle itemToggle = panelMain.transform.FindChild(string.Format("PanelRight/ViewItem/GridItem/Item{0}/Toggle", item.item_id)).gameObject.GetComponent<UIToggle>();
            if (itemToggle.value)
            {
                int medalCost = 0;

                // An owned count above zero means the item is used from stock and costs no medals;
                // only the else branch adds to the total.
                Dictionary<string, object> checkItem = listUserItem.Find(d => d["id"].ToString() == item.item_id.ToString());
                if (checkItem != null && int.Parse(checkItem["num"].ToString()) > 0)
                {
                }
                else
                {
                    medalTotalCost += item.medal_price;
                    medalCost = item.medal_price;
                }

                GameData.userData.additionalStore[item.apiUseItemKey()] = item.item_effect();
                GameData.userData.additionalStore[item.apiUseItemMoneyKey()] = medalCost;
            }
        }

        //チェックを外された時
        if (medalTotalCost == 0)
        {
            return true;
        }

        int medal = GameData.userData.GetInt(Api.Key.Medal);
        //メダル足りない
        if (medal < medalTotalCost)
        {
            return false;
        }

        return true;
    }

    /*
     * ログインチェック
     */
    private IEnumerator LoginCheck()
    {
        var request = RequestController.Create(Api.RequestApi.LoginCheck);
        request.errorDialogParent = panelMain;
        request.openErrorDialogApi = false;
        yield return StartCoroutine(request.SendRequest());
        if (request.error)
        {
            // An unknown user id sends the player to registration instead of showing an error.
            if (request.errorType == RequestError.Type.ApiFailed && request.apiFailedCode == Api.FailedCode.UndefinedUuId)
            {
                PreSceneLoader();
                SceneLoader.LoadLevel("UserRegist");
                yield break;
            }

            request.OpenErrorDailog();
            yield break;
        }

        var result = request.apiResult;

        GameData.userData.Set(Api.Key.Exp, result[Api.Key.Exp.ToString()]);
        GameData.userData.Set(Api.Key.Level, result[Api.Key.Level.ToString()]);
        GameData.userData.Set(Api.Key.HP, result[Api.Key.HP.ToString()]);
        GameData.userData.Set(Api.Key.LastHealTime, result[Api.Key.LastHealTime.ToString()]);
        GameData.userData.Set(Api.Key.Medal, result[Api.Key.Medal.ToString()]);
        GameData.userData.Set(Api.Key.EquipCardID, result[Api.Key.EquipCardID.ToString()]);
        GameData.userData.Set(Api.Key.EquipCardLevel, result[Api.Key.EquipCardLevel.ToString()]);
        GameData.userData.Set(Api.Key.EquipCharacterID, result[Api.Key.EquipCharacterID.ToString()]);
        GameData.userData.Set(Api.Key.EquipCharacterLevel, result[Api.Key.EquipCharacterLevel.ToString()]);
        GameData.userData.Set(Api.Key.HiPoint, result[Api.Key.HiPoint.ToString()]);
        GameData.userData.Set(Api.Key.HiDistance, result[Api.Key.HiDistance.ToString()]);
        GameData.userData.Set(Api.Key.HiMedal, result[Api.Key.HiMedal.ToString()]);
        GameData.userData.Set(Api.Key.TotalPlay, result[Api.Key.TotalPlay.ToString()]);
        GameData.userData.Set(Api.Key.BattleEnable, result[Api.Key.BattleEnable.ToString()]);
        GameData.userData.Set(Api.Key.GachaPackEnable, result[Api.Key.GachaPackEnable.ToString()]);

        // With battle enabled, the solo and versus buttons are shown; otherwise only the next
        // button is. Battle counters are stored only in the enabled case.
        GameData.battle_enable = GameData.userData.GetBool(Api.Key.BattleEnable);
        buttonNext.SetActive(!GameData.battle_enable);
        buttonRunSolo.SetActive(GameData.battle_enable);
        buttonRunVS.SetActive(GameData.battle_enable);

        if (GameData.battle_enable)
        {
            GameData.userData.Set(Api.Key.TotalBattle, result[Api.Key.TotalBattle.ToString()]);
            GameData.userData.Set(Api.Key.BattleOpen, result[Api.Key.BattleOpen.ToString()]);
        }

        yield return null;

        GameData.userData.Set(Api.Key.Mutated, result[Api.Key.Mutated.ToString()]);
        GameData.userData.Set(Api.Key.MutateCardID, result[Api.Key.MutateCardID.ToString()]);
        GameData.userData.Set(Api.Key.MutateCardLevel, result[Api.Key.MutateCardLevel.ToString()]);

        yield return null;

        // Only when bargain_enable is "1": the dialog key is created with 0 if missing, the
        // bargain status is refreshed from the result, and the tension gauge is wired and drawn
        // with the user's point.
        if (result.IsMatch("bargain_enable", v => v.ToString().Equals("1")))
        {
            if (! GameData.userData.additionalStore.ContainsKey(Api.Key.BargainOpenDialog))
            {
                GameData.userData.additionalStore[Api.Key.BargainOpenDialog] = 0;
            }

            BargainStatus.UpdateBargainStatusFromApiResult(result);
            var bargainStatus = new BargainStatus();

            if (bargainStatus.IsBargainEnable())
            {
                var setting = bargainStatus.GetBargainSetting();
                GameData.userData.additionalStore["bargain_id"] = setting.bargain_id;
                GameData.userData.additionalStore["bargain_moving_gage"] = 0;
            }

            isBargain = true;
            var objTentionGage = panelLeft.transform.FindChild("ViewFriend/TentionPanel/TentionGage").GetComponent<BargainTentionGage>();
            objTentionGage.isEnableButton = true;
            objTentionGage.isMoveGage = true;
            objTentionGage.parentObj = panelMain;
            bargainPoint = bargainStatus.GetUserBargainPoint4TentionGage();
            BargainStatus.ResetBargainStatusInfo();
            objTentionGage.Draw(bargainPoint);
        }

        yield return null;

        // Merges each returned item into the user's item list, matched by id.
        foreach (Dictionary<string, object> itemInfo in result[Api.Key.Item.ToString()] as List<object>)
        {
            GameData.userData.SetListValue(Api.Key.Item, itemInfo, "id");
        }

        yield return null;

        //広告情報
        if (result.ContainsKey("ad"))
        {
            GameData.adData = new AdData(result["ad"] as Dictionary<string, object>);
        }
        else
        {
            GameData.adData = new AdData();
        }

        yield return null;

        //ビデオ広告情報
        selectVideoAds = VideoAdsManager.AdType.None;
        // The limit must be stored before SetVideoAdsAvailable starts, because that coroutine
        // exits at once when the limit is zero.
        videoAdEnable = result.IsMatch("video_ad_enable", v => v.ToInt() == 1);
        SetVideoAdLimit(result["video_ad_limit"].ToInt());
        if (videoAdEnable)
        {
            StartCoroutine(SetVideoAdsAvailable((List<object>)result["video_ads_list"]));
        }

        //返信メール文章
        if (result.ContainsKey("text_data"))
        {
            GameData.textData = new TextData(result["text_data"] as Dictionary<string, object>);
        }
        else
        {
            GameData.textData = new TextData();
        }

        yield return null;

        // A non-null weekday bonus also reveals the bonus label in the top status area; otherwise
        // an empty WeekdayBonus is stored.
        if (result.IsMatch("weekday_bonus", v => v != null))
        {
            GameData.weekdayBonus = new WeekdayBonus(result["weekday_bonus"] as Dictionary<string, object>);
            panelMain.transform.FindChild("PanelTop/StatusLevel/BonusLabel").gameObject.SetActive(true);
        }
        else
        {
            GameData.weekdayBonus = new WeekdayBonus();
        }

        yield return null;

        //ミッション実行情報
        if (result.ContainsKey(Api.Key.MissionKind))
        {
            missionInfo.Initialize(result);
        }
        else {
           missionInfo.Initialize();
        }

        yield return null;

        //スターターセット
        if (result.ContainsKey("package_deal"))
        {
            starterSet.Initialize((Dictionary<string, object>)result["package_deal"]);

            GameObject btnGold = panelMain.transform.FindChild("PanelRight/ViewShop/ButtonGold").gameObject;
            GameObject btnSet = panelMain.transform.FindChild("PanelRight/ViewShop/ButtonSet").gameObject;
            btnGold.SetActive(false);
            btnSet.SetActive(true);

            btnSet.transform.FindChild("Background").GetComponent<UISprite>().spriteName = starterSet.buttonSpriteName;
            btnSet.transform.GetComponent<UIButton>().normalSprite = starterSet.buttonSpriteName;
            GameObject backGround1 = btnSet.transform.FindChild("Background").gameObject;
            backGround1.SetActive(false);
            GameObject backGround2 = btnSet.transform.FindChild("Background2").gameObject;
            backGround2.SetActive(true);
            btnSet.GetComponent<UIButton>().tweenTarget = backGround2;
            ButtonChangeImage bci = btnSet.GetComponent<ButtonChangeImage>();
            bci.listSpriteText = starterSet.buttonListSpriteName;
            bci.ReStart();

            GameData.userData.additionalStore["isStarterSet"] = starterSet.isActive;
        }

        yield return null;

        //増量イベント
        if (result.ContainsKey("coin_addition"))
        {
            // Copies the coin addition data into fields and additionalStore; Update then calls
            // checkCoinAddition each frame until limit_time passes.
            isCoinAddition = true;

            Dictionary<string, object> coinAdditionData = result["coin_addition"] as Dictionary<string, object>;
            CoinAdditionId = int.Parse(coinAdditionData["id"].ToString());
            CoinAdditionLimit = int.Parse(coinAdditionData["limit_time"].ToString());
            CoinAdditionAmount = coinAdditionData["addition_amount"] as List<object>;

            GameData.userData.additionalStore["isCoinAddition"] = isCoinAddition;
            GameData.userData.additionalStore["CoinAdditionId"] = CoinAdditionId;
            GameData.userData.additionalStore["CoinAdditionAmount"] = CoinAdditionAmount;
            GameData.userData.additionalStore["CoinAdditionLimit"] = CoinAdditionLimit;
        }

        yield return null;

        if (GameData.battle_enable)
        {
            // When battle is enabled, the versus button's background and clickability follow
            // BattleOpen.
            bgBattleOpen.SetActive(GameData.userData.GetBool(Api.Key.BattleOpen));
            bgBattleClose.SetActive(!GameData.userData.GetBool(Api.Key.BattleOpen));
            buttonRunVS.GetComponent<UIButton>().enabled = GameData.userData.GetBool(Api.Key.BattleOpen);
        }

        yield return null;

        //飲み物
        GameData.userData.SetYellSeatInfo(result);
        // Adults get the yell panel and everyone else gets the item panel, chosen from the
        // AdultEnable value that SetYellSeatInfo may have just written.
        if (GameData.userData.additionalStore.IsMatch(Api.Key.AdultEnable, v => v.ToString() == "1"))
        {
            //20歳以上の表示(true:飲み物表示)
            SetAdult();
        }
        else
        {
            //20歳未満の表示(アイテム表示)
            SetItem();
        }

        yield return null;

        if (result.ContainsKey("mainte_purchase"))
        {
            GameData.mainteMessagePurchase = result["mainte_purchase"].ToString();
        }

        if (result.ContainsKey("mainte_busnimo"))
        {
            GameData.mainteMessageRalbenor = result["mainte_busnimo"].ToString();
        }

        yield return null;

        //銀河イベントを開いているか
        if (result.IsMatch("is_galaxy_enable", v => v.ToString() == "1"))
        {
            //銀河情報取得
            var galaxyRequest = RequestController.Create(Api.RequestApi.GalaxyData);
            galaxyRequest.errorDialogParent = panelMain;
            if (GameData.masterData.GetList("galaxy_achieve_all") == null)
            {
                galaxyRequest.errorType = RequestError.Type.ApiFailed;
                galaxyRequest.errorCode = "7";
                galaxyRequest.OpenErrorDailog();
                yield break;
            }

            yield return StartCoroutine(galaxyRequest.SendRequest());
            if (galaxyRequest.error)
            {
                SceneLoader.LoadLevel("Title");
                yield break;
            }
            galaxyData = new GalaxyData(galaxyRequest.apiResult);

            var galaxyTab = panelLeft.transform.FindChild("ViewUfo").GetComponent<GalaxyTabUfoEvent>();
            // The galaxy tab uses the menu's click gate, and its own IsGalaxyButtonClick is
            // installed here, so from now on ClickButton checks both.
            galaxyTab.IsClickEnable = IsMenuButtonClick;
            galaxyTab.EventDisableFunc = () => 
            {
                var viewUfoPtPlus = viewCharacter.transform.FindChild("UfoPtPlus").gameObject;
                viewUfoPtPlus.SetActive(false);
            };
            galaxyTab.RefreshGalaxy(galaxyData);
            IsGalaxyButtonClick = galaxyTab.IsGalaxyButtonClick;
            galaxyRequest.apiResult.Clear();

            //銀河イベントの開催中判定
            if (galaxyData.IsEventEnable())
            {
                isGalaxy = true;
                SetGalaxy();
            }
        }

        yield return null;

        // メニューチュートリアル
        SetOpeningDailog(result);
        result.Clear();

        yield return null;

        //コスプレ
        SetCosplay();

        yield return null;

        //お供
        SetSupporter();

        yield return null;

        //ポップアップ
        yield return StartCoroutine("PreUpdate");
    }

    /// <summary>
    /// Second loading stage, run by LoginCheck. The inbox and friend data are fetched before
    /// SetPresentFeed because that badge counts both. The left tab is chosen while dialogStateEnd
    /// is still false, the opening popups are shown in order, and after a 1-second wait the flags
    /// that open Update and the click gate are set.
    /// </summary>
    public IEnumerator PreUpdate()
    {
        UserInfoUpdate();

        yield return null;

        //受け取り箱の表示
        yield return StartCoroutine("SetInBoxData");
        SetPresentFeed();

        yield return null;

        SetMissionStatus();

        yield return null;

        SetFriendCount();

        yield return null;

        // Tab handlers pass false to ClickButton, so this works before dialogStateEnd is set;
        // isPreUpdate is still false, so no tab voice plays.
        LeftViewStart();

        yield return null;

        gameObject.AddComponent<AtlasSettings>();

        yield return null;

        //モーダルチュートリアル
        yield return StartCoroutine("OpeningModal");

        // Plays the tap voice only once, on the first menu visit flagged by firstcheck, and then
        // clears the flag.
        if (GameData.userData.additionalStore.ContainsKey("firstcheck") && (bool)GameData.userData.additionalStore["firstcheck"])
        {
            AudioUtil.RandomPlayVoice(AudioUtil.Words.Tap);
            GameData.userData.additionalStore["firstcheck"] = false;
        }

        //わずかに待つ
        yield return new WaitForSeconds(1.0f);

        isPreUpdate = true;
        dialogStateEnd = true;
    }

    public void SetInBoxPresentData()
    {
        StartCoroutine("SetInBoxData");
    }

    /*
     * 受け取り箱
     */
    private IEnumerator SetInBoxData()
    {
        InBoxCheck = true;

        var requestApi = Api.RequestApi.InBoxInquiry;
        var requestParams = new Dictionary<string, string>();
        requestParams.Add("offset", "0");
        requestParams.Add("limit", "50");
        var request = RequestController.Create(requestApi, requestParams);
        request.errorDialogParent = panelMain;
        yield return StartCoroutine(request.SendRequest());
        if (request.error)
        {
            PreSceneLoader();
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        Dictionary<string, object> result = request.apiResult;
        GameData.presentData = new PresentData((List<object>)result["records"]);
        result.Clear();

        yield return null;

        //フィードの更新
        request = RequestController.Create(Api.RequestApi.FriendInquiry);
        request.errorDialogParent = panelMain;
        yield return StartCoroutine(request.SendRequest());
        if (request.error)
        {
            PreSceneLoader();
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        result = request.apiResult;
        GameData.userData.SetFriendInfo(result);
         
        result.Clear();

        InBoxCheck = false;
    }

    /*
     * プロダクトリスト作成
     */
    private void ReceiveProductList(string argumentString)
    {
        if (string.IsNullOrEmpty(argumentString))
        {
            return;
        }
        
        GameData.SetProductId(argumentString);
    }

    /// <summary>
    /// Retries every 5 seconds until PurchaseController accepts the request, so the first attempt
    /// happens 5 seconds after Start. PreSceneLoader stops it by name.
    /// </summary>
    private IEnumerator SetPurchaseProductList()
    {
        do
        {
            yield return new WaitForSeconds(5.0f);
        } while (!PurchaseController.RequestProductList(ReceiveProductList));
    }

    /*
     * メニューが非アクティブになった暁には
     */
    private void OnDisable()
    {
        RewardView.UnLoadAll();
        DestroyAdInter();
        RefCache.Clear();
    }

    /*
     * ロード前処理
     */
    private void PreSceneLoader()
    {
        StopCoroutine("SetPurchaseProductList");
    }

    /*
     * 動画広告のアップデート
     */
    private IEnumerator SetVideoAdsAvailable(List<object> videoAdList)
    {
        isReadyVideoAds = false;
        selectVideoAds = VideoAdsManager.AdType.None;
        GameObject feedObject = panelMain.transform.FindChild("PanelLeft/GridMenu/Button1Invite/Feed").gameObject;
        feedObject.SetActive(false);

        if (videoAdLimitNum == 0)
        {
            yield break;
        }

        if (videoAdList.Count == 0)
        {
            yield break;
        }

        do
        {
            yield return new WaitForSeconds(5.0f);
            selectVideoAds = VideoAdsManager.SelectVideoAdsType(videoAdList);
        } while (selectVideoAds == VideoAdsManager.AdType.None);

        videoAdList4Check = videoAdList;

        feedObject.SetActive(true);
        isReadyVideoAds = true;
    }

    /// <summary>
    /// Starts a fresh availability check, for example after a video ad has been watched, with a new
    /// list.
    /// </summary>
    public void RefreshVideoAds(List<object> videoAdList)
    {
        StartCoroutine(SetVideoAdsAvailable(videoAdList));
    }

    /// <summary>
    /// During an open event, the normal start button is replaced by the galaxy start button, whose
    /// click goes through OnClickToStartGalaxy; otherwise the normal button is shown.
    /// </summary>
    private void SetGalaxy()
    {
        GameObject objUfoStart = panelRight.transform.FindChild("ButtonStart").gameObject;
        GameObject objUfoEventStart = panelRight.transform.FindChild("ButtonUfoStart").gameObject;
        if (galaxyData.IsEventOpen())
        {
            objUfoStart.SetActive(false);
            objUfoEventStart.SetActive(true);
            GameObject objUfoBtn = objUfoEventStart.transform.FindChild("Start/Background").gameObject;
            UIEventListener.Get(objUfoBtn).onClick = OnClickToStartGalaxy;
        }
        else
        {
            objUfoEventStart.SetActive(false);
            objUfoStart.SetActive(true);
        }
    }

    /// <summary>
    /// Caches the left panel's views and tab objects and binds both tab sets, normal and galaxy, to
    /// the same friend and ranking handlers. It sets the flag that the tab handlers require.
    /// </summary>
    void InitializeLeftTabs()
    {
        objViewFriend = panelLeft.transform.FindChild("ViewFriend").gameObject;
        objViewGalaxy = panelLeft.transform.FindChild("ViewUfo").gameObject;

        objFriend = objViewFriend.transform.FindChild("Friend").gameObject;
        objFriendSendAll = objViewFriend.transform.FindChild("Friend/ButtonSendAll").gameObject;
        objRanking = objViewFriend.transform.FindChild("Ranking").gameObject;
        objInputSearch = objViewFriend.transform.FindChild("InputSearch").gameObject;
        objButtonSearch = objViewFriend.transform.FindChild("ButtonSearch").gameObject;
        objTentionPanel = objViewFriend.transform.FindChild("TentionPanel").gameObject;
        objTabsNormal = panelLeft.transform.FindChild("TabsNormal").gameObject;
        objTabsGalaxy = panelLeft.transform.FindChild("TabsGalaxy").gameObject;

        UILabel inputLabel = objInputSearch.transform.FindChild("Label").GetComponent<UILabel>();
        UILabel rankingLabel = objRanking.transform.FindChild("WeekdayBonus/Title1").GetComponent<UILabel>();

        inputLabel.text = L10n.Get("名前かプレイヤーIDで検索");
        rankingLabel.text = L10n.Get("ランキングきゅうけいちゅう");

        GameObject objButtonTabFriend;
        GameObject objButtonTabRanking;

        UIEventListener.Get(objFriendSendAll).onClick = OnClickPresentSendFriendAll;

        objButtonTabFriend = objTabsNormal.transform.FindChild("ButtonTabFriend").gameObject;
        UIEventListener.Get(objButtonTabFriend).onClick = OnClickFriend;

        objButtonTabRanking = objTabsNormal.transform.FindChild("ButtonTabRanking").gameObject;
        UIEventListener.Get(objButtonTabRanking).onClick = OnClickRanking;

        objButtonTabFriend = objTabsGalaxy.transform.FindChild("ButtonTabFriend").gameObject;
        UIEventListener.Get(objButtonTabFriend).onClick = OnClickFriend;

        objButtonTabRanking = objTabsGalaxy.transform.FindChild("ButtonTabRanking").gameObject;
        UIEventListener.Get(objButtonTabRanking).onClick = OnClickRanking;

        GameObject objButtonTabGalaxy = objTabsGalaxy.transform.FindChild("ButtonTabUfo").gameObject;
        UIEventListener.Get(objButtonTabGalaxy).onClick = OnClickGalaxy;

        isInitializeLeftTabs = true;
    }

    /// <summary>
    /// Opens the galaxy tab during the event and the ranking tab otherwise; neither equals the
    /// default selectedTabType, so the switch is never rejected as a repeat.
    /// </summary>
    void LeftViewStart()
    {
        if (isGalaxy)
        {
            OnClickGalaxy(this.gameObject);
        }
        else
        {
            OnClickRanking(this.gameObject);
        }
    }

    /// <summary>
    /// Both tab sets are hidden first, then the one matching isGalaxy is shown, so exactly one is
    /// visible.
    /// </summary>
    void SetLeftViewTabs()
    {
        objTabsNormal.SetActive(false);
        objTabsGalaxy.SetActive(false);
        if (isGalaxy)
        {
            objTabsGalaxy.SetActive(true);
        }
        else
        {
            objTabsNormal.SetActive(true);
        }
    }

    /// <summary>
    /// Any view type other than Galaxy falls through to the friend view.
    /// </summary>
    void SetLeftViewMain(ViewType viewType)
    {
        objViewFriend.SetActive(false);
        objViewGalaxy.SetActive(false);
        switch (viewType)
        {
            case ViewType.Normal:
            default:
                objViewFriend.SetActive(true);
                break;
            case ViewType.Galaxy:
                objViewGalaxy.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Galaxy hides the whole bottom area. Otherwise a bargain shows the tension panel instead of
    /// search; without a bargain, search is shown and the tension panel is not changed.
    /// </summary>
    void SetLeftViewBottom(bool isDisabledAll)
    {
        if (isDisabledAll)
        {
            objInputSearch.SetActive(false);
            objButtonSearch.SetActive(false);
            objTentionPanel.SetActive(false);
        }
        else
        {
            if (isBargain)
            {
                objInputSearch.SetActive(false);
                objButtonSearch.SetActive(false);
                objTentionPanel.SetActive(true);
            }
            else
            {
                objInputSearch.SetActive(true);
                objButtonSearch.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows friends as current/maximum, for example "12/50人".
    /// </summary>
    void SetFriendCount()
    {
        if (!isInitializeLeftTabs)
        {
            return;
        }

        int maxCount = GameData.userData.GetFriendMax();
        int nowCount = GameData.userData.GetFriendList(Api.Key.Friend).Count;

        UILabel objConut = objViewFriend.transform.FindChild("Friend/FriendCount").GetComponent<UILabel>();
        objConut.text = L10n.Format("{0}/{1}人", nowCount, maxCount);
    }

    /// <summary>
    /// Refreshes the friend tab: an optional list reset, the count, and the send-to-all button,
    /// which is enabled when at least one friend can still receive. It then reloads whichever of
    /// the friend list or ranking is visible.
    /// </summary>
    public void FriendInfoReload(bool isReset = true)
    {
        if (!isInitializeLeftTabs)
        {
            return;
        }

        var objFriendInfo = objViewFriend.transform.FindChild("Friend/FriendList").GetComponent<FriendInfo>();
        if (isReset && objFriendInfo != null)
        {
            objFriendInfo.Reset();
        }

        SetFriendCount();

        /*
         * 一秒プレゼントボタン
         */
        bool isSendEnable = false;
        GameObject objButtonEnable = objFriendSendAll.transform.FindChild("Background").gameObject;
        GameObject objButtonDisable = objFriendSendAll.transform.FindChild("BackgroundOff").gameObject;
        List<Dictionary<string, object>> listFriend = GameData.userData.GetFriendList(Api.Key.Friend);

        foreach (Dictionary<string, object> friendData in listFriend)
        {
            // Each friend record is converted to a Friend; the loop stops at the first one for
            // which isSendOepnEnable is true.
            Friend friendObj =  (Friend)(Util.ConvertDictionaryObjectToString(friendData));
            if (! friendObj.isSendOepnEnable())
            {
                continue;
            }

            isSendEnable = true;
            break;
        }

        if (isSendEnable)
        {
            objButtonEnable.SetActive(true);
            objButtonDisable.SetActive(false);
        }
        else
        {
            objButtonEnable.SetActive(false);
            objButtonDisable.SetActive(true);
        }

        // フレンドをまだ１回も一度も開いていない人いればTrue
        objFriendSendAll.GetComponent<UIButton>().enabled = isSendEnable;

        if (objFriend.activeSelf && objFriendInfo != null)
        {
            objFriendInfo.Reload();
        }

        if (objRanking.activeSelf)
        {
            RankingInfo objRankingInfo = objRanking.GetComponent<RankingInfo>();
            if (objRankingInfo != null)
            {
                objRankingInfo.Reload();
            }
        }
    }

    /// <summary>
    /// Returns false when the tab is already selected, so repeat clicks do nothing; otherwise it
    /// records the new tab.
    /// </summary>
    bool IsTabsChenge(TabsType tabType)
    {
        if (selectedTabType == tabType)
        {
            return false;
        }
        selectedTabType = tabType;
        return true;
    }

    /// <summary>
    /// Switches to the friend list. Its checks allow it before the popups finish, but a voice plays
    /// only after PreUpdate is done.
    /// </summary>
    public void OnClickFriend(GameObject go)
    {
        if (!isInitializeLeftTabs)
        {
            return;
        }

        if (!ClickButton(false))
        {
            return;
        }

        if (!IsTabsChenge(TabsType.Friend))
        {
            return;
        }

        if (isPreUpdate)
        {
            AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Friend);
        }

        objViewFriend.GetComponent<UISprite>().spriteName = "mod_11";

        objRanking.SetActive(false);
        objFriend.SetActive(true);

        SetLeftViewTabs();
        SetLeftViewMain(ViewType.Normal);
        SetLeftViewBottom(false);

        FriendInfoReload(false);
    }

    /// <summary>
    /// Switches to the ranking view, using the same gates as the friend tab, and reloads the
    /// ranking when a RankingInfo is present.
    /// </summary>
    public void OnClickRanking(GameObject go)
    {
        if (!isInitializeLeftTabs)
        {
            return;
        }

        if (!ClickButton(false))
        {
            return;
        }

        if (!IsTabsChenge(TabsType.Ranking))
        {
            return;
        }

        if (isPreUpdate)
        {
            AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Ranking);
        }

        objViewFriend.GetComponent<UISprite>().spriteName = "mod_10";

        objFriend.SetActive(false);
        objRanking.SetActive(true);

        SetLeftViewTabs();
        SetLeftViewMain(ViewType.Normal);
        SetLeftViewBottom(false);

        RankingInfo objRankingInfo = objRanking.GetComponent<RankingInfo>();
        if (objRankingInfo != null)
        {
            objRankingInfo.Reload();
        }
    }

    /// <summary>
    /// Shows the galaxy view and hides the search and tension area at the bottom.
    /// </summary>
    public void OnClickGalaxy(GameObject go)
    {
        if (!isInitializeLeftTabs)
        {
            return;
        }

        if (!ClickButton(false))
        {
            return;
        }

        if (!IsTabsChenge(TabsType.Galaxy))
        {
            return;
        }

        if (isPreUpdate)
        {
            AudioUtil.PlaySingleVoice(AudioUtil.Words.SayUfo);
        }

        SetLeftViewTabs();
        SetLeftViewMain(ViewType.Galaxy);
        SetLeftViewBottom(true);
    }

    /// <summary>
    /// Only proceeds while the send-to-all button is enabled, which FriendInfoReload sets from the
    /// friends' send state.
    /// </summary>
    public void OnClickPresentSendFriendAll(GameObject go)
    {
        if (!ClickButton())
        {
            return;
        }

        if (!objFriendSendAll.GetComponent<UIButton>().enabled)
        {
            return;
        }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.SendBag2);
        StartCoroutine("PresentSendFriendAll");
    }

    public void OnClickRename()
    {
        if (!ClickButton())
        {
            return;
        }

        DialogController.Open(panelMain, "Rename", true);
    }

    /// <summary>
    /// Trimmed input that parses as an int is treated as a player id, so "12345" opens the player
    /// detail, and "007" searches player 7. Anything else, such as " abc " trimmed to "abc", runs a
    /// name search.
    /// </summary>
    public void OnSubmitFriendSearch()
    {
        string value = objInputSearch.GetComponent<UIInput>().value;
        value = Util.Trim(value);

        int intPlayerId;
        bool isIdSearch = int.TryParse(value, out intPlayerId);
        if (isIdSearch)
        {
            var detailObj = DialogController.Open(panelMain, "FriendList/FriendInfoDetail", true);
            FriendInfoDetail friendInfoDetail = detailObj.transform.FindChild(DialogBase.childName).GetComponent<FriendInfoDetail>();
            friendInfoDetail.playerId = intPlayerId;
            friendInfoDetail.Search();
        }
        else
        {
            var searchResultObj = DialogController.Open(panelMain, "FriendList/FriendSearchResult", true);
            FriendSearchResult friendSearchResult = searchResultObj.transform.FindChild(DialogBase.childName).GetComponent<FriendSearchResult>();
            friendSearchResult.inputValue = value;
            friendSearchResult.Search();
        }
    }

    /// <summary>
    /// Sends the present to all friends while clicks are blocked. Automatic error dialogs are
    /// turned off so that one is opened manually and clicks re-enabled. On success, friend and
    /// bargain data are updated from the result and the friend view is reloaded.
    /// </summary>
    IEnumerator PresentSendFriendAll()
    {
        buttonEnable = false;
        var requestApi = Api.RequestApi.PresentSendGift;
        var requestParams = new Dictionary<string, string>();
        requestParams.Add("id", "1001");
        requestParams.Add("num", "1");
        var request = RequestController.Create(requestApi, requestParams);
        request.errorDialogParent = panelMain;
        request.openErrorDialogHttp = false;
        request.openErrorDialogApi = false;
        yield return StartCoroutine(request.SendRequest());
        if (request.error)
        {
            request.OpenErrorDailog();
            buttonEnable = true;
            yield break;
        }

        Dictionary<string, object> result;

        result = request.apiResult;
        GameData.userData.SetFriendInfo(result["friend"] as Dictionary<string, object>);
        BargainStatus.UpdateBargainStatusFromApiResult(result);

        result.Clear();

        buttonEnable = true;

        FriendInfoReload(false);
    }

    /// <summary>
    /// Copies the popup data from the login result into fields for OpeningModal. Notice entries
    /// with an id of 0 or less are skipped. Only the first login bonus entry's number is used,
    /// stamped with the current time. user_league also sets IsUserLeague to "true" or "false".
    /// </summary>
    void SetOpeningDailog(Dictionary<string, object> apiResult)
    {
        if (apiResult.ContainsKey("comeback_reward"))
        {
            var comebackInfo = apiResult["comeback_reward"] as Dictionary<string, object>;
            comebackRewardId = comebackInfo["id"].ToInt();
        }

        if (apiResult.ContainsKey("notice_id"))
        {
            var noticeIdInfo = apiResult["notice_id"] as Dictionary<string, object>;
            if (noticeIdInfo != null && 0 < noticeIdInfo.Count)
            {
                foreach (var kv in noticeIdInfo)
                {
                    var noticeInfo = (Dictionary<string, object>)kv.Value;
                    int noticeId = noticeInfo["id"].ToInt();
                    if (noticeId > 0)
                    {
                        queueInfoCutin.Enqueue(noticeId);
                    }
                }
            }
        }

        if (apiResult.ContainsKey("notice_extra_id"))
        {
            var noticeIdInfo = apiResult["notice_extra_id"] as Dictionary<string, object>;
            if (noticeIdInfo != null && 0 < noticeIdInfo.Count)
            {
                foreach (var kv in noticeIdInfo)
                {
                    var noticeInfo = (Dictionary<string, object>)kv.Value;
                    int noticeId = noticeInfo["id"].ToInt();
                    if (noticeId > 0)
                    {
                        queueInfoCutinExtra.Enqueue(noticeId);
                    }
                }
            }
        }

        if (apiResult.ContainsKey("newcomer_reward"))
        {
            isNewcomerBonus = true;
            var newcomerBonus = apiResult["newcomer_reward"] as Dictionary<string, object>;
            newcomerBonusTime = newcomerBonus["nth_time"].ToInt();
            newcomerBonusItems = newcomerBonus["item"] as List<object>;
            newcomerBonusLimit = System.DateTime.Parse(newcomerBonus["limit"].ToString());
        }

        if (apiResult.ContainsKey("battle_bonus"))
        {
            isBattleBonus = true;
            var battleBonus = apiResult["battle_bonus"] as Dictionary<string, object>;
            battleBonusCount = battleBonus["battle_count"].ToInt();
            battleBonusNext = battleBonus["battle_next"].ToInt();
            battleBonusGoldNum = battleBonus["gold_num"].ToInt();
            battleBonusMedalNum = battleBonus["medal_num"].ToInt();
			battleBunusItemId = battleBonus.ContainsKey("item_id") ? battleBonus["item_id"].ToInt() : 0;
            battleBunuskind = battleBonus.ContainsKey("kind") ? battleBonus["kind"].ToInt() : 0;
            battleBunusItemNum = battleBonus.ContainsKey("item_num") ? battleBonus["item_num"].ToInt() : 0;

        }

        if (apiResult.ContainsKey("login_bonus"))
        {
            List<Dictionary<string, object>> listLoginBonus = Util.ConvertListObjectToDictionary(
                (List<object>)apiResult["login_bonus"]
            );
            loginBonusNumber = listLoginBonus[0]["number"].ToInt();
            loginBonusDateTime = Util.DateTimeNow().ToString();
        }

        if (apiResult.ContainsKey("user_league"))
        { 
            userLeague = int.Parse(apiResult["user_league"].ToString());
            GameData.userData.Set(Api.Key.IsUserLeague, "true");
        }
        else
        {
            GameData.userData.Set(Api.Key.IsUserLeague, "false");
        }

        GameData.userData.additionalStore[Api.Key.UserLeague] = userLeague;
        GameData.userData.SetRankingInfo(apiResult);

        // The ranking result popup is shown only when the stored result list exists and is not
        // empty.
        if(GameData.userData.GetRankingList(Api.Key.RankingResult) != null && GameData.userData.GetRankingList(Api.Key.RankingResult).Count > 0)
        {
            isRankingResult = true;
        }

        if (apiResult.ContainsKey(Api.Key.MissionKind))
        {
            missionInfo.Initialize(apiResult);
        }
        else {
            missionInfo.Initialize();
        }

        if (apiResult.ContainsKey("mutated_open"))
        {
            isMutated = true;
            // mutated_prize may be null; the null is passed on to the mutate dialog unchanged.
            mutatedPrize = (apiResult["mutated_prize"] == null) ? null : (List<object>)apiResult["mutated_prize"];
        }
    }

    /*
     * メニューチュートリアル
     */
    private IEnumerator OpeningModal()
    {
        yield return StartCoroutine("ShowComebackReward");
        yield return StartCoroutine("ShowInfoCutin");
        yield return StartCoroutine("ShowInfoCutinExtra");
        yield return StartCoroutine("ShowNewcomerBonus");
        yield return StartCoroutine("ShowBattleBonus");
        yield return StartCoroutine("ShowLoginBonus");
        yield return StartCoroutine("ShowRankingResult");
        yield return StartCoroutine("ShowNextMission");
        yield return StartCoroutine("ShowMutate");
        if (isGalaxy && galaxyData != null)
        {
            yield return StartCoroutine("ShowGalaxyAllCleared");
            yield return StartCoroutine("ShowGalaxyResult");            
        }
    }

    //起動中の出来事
    private IEnumerator ShowComebackReward()
    {
        if (comebackRewardId > 0)
        {
            var obj = DialogController.Open(panelMain, "ComebackReward");
            var dialogComebackReward = obj.transform.FindChild(DialogBase.childName).GetComponent<ComebackReward>();
            dialogComebackReward.SetRewardId(comebackRewardId);

            AudioUtil.RandomPlayVoice(AudioUtil.Words.LoginBonus);
            // Polls once per frame until the dialog reports that it has finished; the id is then
            // cleared so the reward is not shown again.
            while (! dialogComebackReward.isDialogFinished)
            {
                yield return null;
            }
            comebackRewardId = 0;
        }
    }

    /// <summary>
    /// Plays the notice voice the first time it is called; later calls do nothing.
    /// </summary>
    private void NoticeVoice()
    {
        if (! isNoticeVoice)
        {
            AudioUtil.RandomPlayVoice(AudioUtil.Words.InsertNotice);
            isNoticeVoice = true;
        }
    }

    //お知らせ
    private IEnumerator ShowInfoCutin()
    {
        if (queueInfoCutin.Count > 0)
        {
            var obj = DialogController.Open(panelMain, "Option/InfoCutin");
            var script = obj.transform.FindChild(DialogBase.childName).GetComponent<InfoCutin>();
            // The dialog gets the queue itself; the queue is cleared after the dialog closes.
            script.ShowNotice(queueInfoCutin, InfoCutin.Type.Normal);

            NoticeVoice();
            while (!script.isDialogFinished)
            {
                yield return null;
            }
            queueInfoCutin.Clear();
        }
    }

    //お知らせ延長
    private IEnumerator ShowInfoCutinExtra()
    {
        if (queueInfoCutinExtra.Count > 0)
        {
            var obj = DialogController.Open(panelMain, "Option/InfoCutin");
            var script = obj.transform.FindChild(DialogBase.childName).GetComponent<InfoCutin>();
            script.ShowNotice(queueInfoCutinExtra, InfoCutin.Type.Extra);

            NoticeVoice();
            while (!script.isDialogFinished)
            {
                yield return null;
            }
            queueInfoCutinExtra.Clear();
        }
    }

    //新モーボ
    private IEnumerator ShowNewcomerBonus()
    {
        if (isNewcomerBonus)
        {
            var obj = DialogController.Open(panelMain, "NewcomerBonus");
            var script = obj.transform.FindChild(DialogBase.childName).GetComponent<NewcomerBonus>();
            script.Show(newcomerBonusTime, newcomerBonusItems, newcomerBonusLimit);
            while (!script.isDialogFinished)
            {
                yield return null;
            }

            isNewcomerBonus = false;
        }
    }

    //バトルボーナス
    private IEnumerator ShowBattleBonus()
    {
        if (isBattleBonus)
        {
            var obj = DialogController.Open(panelMain, "Session/BattleBonus");
            var script = obj.transform.FindChild(DialogBase.childName).GetComponent<BattleBonus>();
            script.SetBonusInfo(
            battleBonusCount,
            battleBonusNext,
            battleBonusGoldNum,
            battleBonusMedalNum,
			battleBunusItemId,
            battleBunuskind,
            battleBunusItemNum
            );

            while (!script.isDialogFinished)
            {
                yield return null;
            }

            isBattleBonus = false;
        }
    }

    //ログインボーナス
    private IEnumerator ShowLoginBonus()
    {
        // The bonus number and time are written to PlayerPrefs before the dialog opens, and the
        // fields are cleared so that the bonus is shown once.
        if (loginBonusNumber > 0)
        {
            PlayerPrefs.SetInt("LoginBonusNumber", loginBonusNumber);
            PlayerPrefs.SetString("LoginBonusDateTime", loginBonusDateTime);
            loginBonusNumber = 0;
            loginBonusDateTime = string.Empty;

            AudioUtil.RandomPlayVoice(AudioUtil.Words.LoginBonus);
            var loginBonus = DialogController.Open(panelMain, "Bonus");
            var script = loginBonus.transform.FindChild(DialogBase.childName).GetComponent<LoginBonus>();
            while (!script.isDialogFinished)
            {
                yield return null;
            }
            loginBonusNumber = 0;
        }
    }

    //ランキング
    private IEnumerator ShowRankingResult()
    {
        if (isRankingResult)
        {
            var obj1 = DialogController.Open(panelMain, "Ranking/RankingResult");
            var script1 = obj1.transform.FindChild(DialogBase.childName).GetComponent<RankingResult>();
            script1.Draw();
            AudioUtil.RandomPlayVoice(AudioUtil.Words.RankingResult);
            while (!script1.isDialogFinished)
            {
                yield return null;
            }

            var obj2 = DialogController.Open(panelMain, "Ranking/RankingResultList");
            var script2 = obj2.transform.FindChild(DialogBase.childName).GetComponent<RankingResultList>();
            script2.Draw();
            AudioUtil.RandomPlayVoice(AudioUtil.Words.RankingResult);
            while (!script2.isDialogFinished)
            {
                yield return null;
            }

            List<Dictionary<string, object>> listRankingResult = GameData.userData.GetRankingList(Api.Key.RankingResult);
            int oldLeagueId__ = 1;
            int newLeagueId__ = 1;
            var oldRanking = listRankingResult.Find(d => d["player_id"].ToString() == GameData.userData.GetString(Api.Key.PlayerID));
            if (oldRanking != null)
            {
                oldLeagueId__ = int.Parse(oldRanking["league"].ToString());
            }

            if (GameData.userData.additionalStore.ContainsKey(Api.Key.UserLeague))
            {
                newLeagueId__ = int.Parse(GameData.userData.additionalStore[Api.Key.UserLeague].ToString());
            }

            if (newLeagueId__ > oldLeagueId__)
            {
                var obj3 = DialogController.Open(panelMain, "Ranking/RankingStart");
                var script3 = obj3.transform.FindChild(DialogBase.childName).GetComponent<RankingStart>();
                script3.oldLeagueId = oldLeagueId__;
                script3.newLeagueId = newLeagueId__;
                script3.Draw();
                while (!script3.isDialogFinished)
                {
                    yield return null;
                }
            }

            isRankingResult = false;
        }

        GameData.userData.additionalStore.Remove(Api.Key.RankingResult);
    }

    //ランキングイベント開始
    private IEnumerator ShowRankingStart()
    {
        if (GameData.userData.additionalStore.ContainsKey(Api.Key.RankingStatus))
        {
            var obj = DialogController.Open(panelMain, "Ranking/RankingStart");
            var script = obj.transform.FindChild(DialogBase.childName).GetComponent<RankingStart>();
            script.oldLeagueId = userLeague;
            script.newLeagueId = userLeague;
            script.Draw();
            while (!script.isDialogFinished)
            {
                yield return null;
            }

            GameData.userData.additionalStore.Remove(Api.Key.RankingStatus);
        }
    }

    //ミッションニュース
    private IEnumerator ShowNextMission()
    {
        // Opens the mission notice through missionInfo when it reports one is due, and waits for
        // it to close.
        if (missionInfo.IsNextMissionModal())
        {
            var objMission = missionInfo.OpenMissionNotice(panelMain);
            var script = objMission.transform.FindChild(DialogBase.childName).GetComponent<DialogBase>();
            while (!script.isDialogFinished)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Shows the mutation result with the prize list from the login result, and waits until it is
    /// closed.
    /// </summary>
    private IEnumerator ShowMutate()
    {
        if (isMutated)
        {
            var obj = DialogController.Open(panelMain, "Mutate/infoMutate");
            var dialogInfoMutate = obj.transform.FindChild(DialogBase.childName).GetComponent<InfoMutate>();
            dialogInfoMutate.gachaResult = mutatedPrize;
            dialogInfoMutate.Draw();
            while (!dialogInfoMutate.isDialogFinished)
            {
                yield return null;
            }
        }
    }

    //銀河AllClear
    private IEnumerator ShowGalaxyAllCleared()
    {
        // Repeats the event check from OpeningModal, so this also returns safely when called on
        // its own.
        if (!isGalaxy || galaxyData == null)
        {
            yield break;
        }

        if (galaxyData.achieveAllClear)
        {
            var obj = DialogController.Open(panelMain, "EventUfo/ResultUfoPointAll");
            var dailogGalaxyRewardAllClear = obj.transform.FindChild(DialogBase.childName).GetComponent<GalaxyRewardAllClear>();
            dailogGalaxyRewardAllClear.Show(galaxyData);
            while (!dailogGalaxyRewardAllClear.isDialogFinished)
            {
                yield return null;
            }
        }
    }

    //銀河イベント終了報酬
    private IEnumerator ShowGalaxyResult()
    {
        // Shows the last event's result only when galaxyData reports one, after the same event
        // check.
        if (!isGalaxy || galaxyData == null)
        {
            yield break;
        }

        if (galaxyData.eventLastResult)
        {
            var obj = DialogController.Open(panelMain, "EventUfo/UfoResult");
            var dialogGalaxyResult = obj.transform.FindChild(DialogBase.childName).GetComponent<GalaxyResult>();
            dialogGalaxyResult.Show(galaxyData);
            while (!dialogGalaxyResult.isDialogFinished)
            {
                yield return null;
            }
        }
    }
}
