/*
 * Shows the prize lists of the medal and coin box gachas in two tabs, each with its start date.
 * Awake caches the tab buttons, label and grids. Draw sends the current box ids through
 * ApplyGachaData. Update waits for isApplyGachaData, reloads both masters from the fetched master
 * data, refreshes the parent Gacha screen if either id changed, and switches to the premium tab.
 * SetListView toggles the tab backgrounds and fills the grid for the selected gacha through
 * SetGrid.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaList : GachaBoxPrizeList
{
    /// <summary>
    /// Format passed to start_at.ToString for the update-date label; it is looked up through L10n
    /// when the object is created.
    /// </summary>
    public string labelUpdatedAtFormat = L10n.Get("yyyy/MM/dd");
    public GachaMaster gachaMasterCoin;
    public GachaMaster gachaMasterMedal;

    private GameObject buttonNormalBgOn;
    private GameObject buttonNormalBgOff;
    private GameObject buttonPremiumBgOn;
    private GameObject buttonPremiumBgOff;
    private UILabel labelUpdatedAt;

    protected override void Awake()
	{
        uiScrollView = transform.FindChild("BG/InnerBG/ScrollView").GetComponent<UIScrollView>();

        GameObject BtnClose = transform.FindChild("ButtonClose").gameObject;
        GameObject buttonNormal = transform.FindChild("BG/InnerBG/BtnNormal").gameObject;
        GameObject buttonPremium = transform.FindChild("BG/InnerBG/BtnPremium").gameObject;

        this.buttonNormalBgOn = buttonNormal.transform.FindChild("BGOn").gameObject;
        this.buttonNormalBgOff = buttonNormal.transform.Find("BG").gameObject;
        this.buttonPremiumBgOn = buttonPremium.transform.FindChild("BGOn").gameObject;
        this.buttonPremiumBgOff = buttonPremium.transform.FindChild("BG").gameObject;
        this.labelUpdatedAt = transform.FindChild("BG/InnerBG/Label").GetComponent<UILabel>();

		UIEventListener.Get(BtnClose).onClick += Close;
		UIEventListener.Get(buttonNormal).onClick += OnClickButtonNormal;
		UIEventListener.Get(buttonPremium).onClick += OnClickButtonPremium;

        // Set to None so the first click on either tab is not skipped by the early return in the
        // click handlers.
        this.clickButtonType = ButtonType.None;
        this.SetInitializPrizeData(ButtonType.Normal, uiScrollView.transform.FindChild("GridListNormal").GetComponent<UIGrid>());
		this.SetInitializPrizeData(ButtonType.Premium, uiScrollView.transform.FindChild("GridListPremium").GetComponent<UIGrid>());
	}

    override public void Draw()
	{
        // gachaMasterMedal and gachaMasterCoin must be assigned before Draw, because their ids are
        // sent as the box gacha ids.
        applyGachaDataSet["box_gacha_id_medal"] = gachaMasterMedal.id.ToString();
        applyGachaDataSet["box_gacha_id_coin"] = gachaMasterCoin.id.ToString();
        
        StartCoroutine("ApplyGachaData");
	}

    override protected void Update() {

        // Does nothing each frame until ApplyGachaData has finished successfully.
        if (!this.isApplyGachaData) {
            return;
        }

        bool isUpdatedGacha = false;
       
        List<Dictionary<string, string>> gachaMasterList = GameData.masterData.GetList("gacha_master");
        // Takes the first master row whose gacha_type is "medal".
        Dictionary<string, string> gachaMedalRow= gachaMasterList.Find(d => d["gacha_type"].ToString() == "medal");

        if (gachaMedalRow == null) {
            Close(this.gameObject);
        }

        GachaMaster gachaMaster = new GachaMaster(gachaMedalRow);
        // An id that differs from the held master means the master data now names another medal
        // gacha, so the held master is replaced and a refresh is flagged.
        if (gachaMaster.id != gachaMasterMedal.id) {
            gachaMasterMedal = gachaMaster;
            isUpdatedGacha = true;
        }

        // Same lookup and comparison for the coin gacha.
        Dictionary<string, string> gachaCoinRow = gachaMasterList.Find(d => d["gacha_type"].ToString() == "coin");
        if (gachaCoinRow == null) { 
            Close(this.gameObject);
        }

        gachaMaster = new GachaMaster(gachaCoinRow);
        if (gachaMaster.id != gachaMasterCoin.id) {
            gachaMasterCoin = gachaMaster;
            isUpdatedGacha = true;
        }

        if (isUpdatedGacha) {
            RefreshGacha();
        }

        // Selects the premium tab; if that tab is already selected the handler returns early and
        // the grid is not rebuilt.
        OnClickButtonPremium(this.gameObject);
 
        // Cleared so that the reload above runs once per completed request.
        this.isApplyGachaData = false;
    }

    private void RefreshGacha() {
        // Expects a Gacha component two levels up; if none is there, nothing is refreshed.
        Gacha gachaScript = transform.parent.parent.GetComponent<Gacha>();
        if (gachaScript != null) {
            gachaScript.Refresh();
        }
    }

    public void OnClickButtonNormal(GameObject go)
	{
        // A click on the tab that is already active is ignored.
        if(clickButtonType == ButtonType.Normal)
		{
			return;
		}

		this.clickButtonType = ButtonType.Normal;

		SetListView();
	}

    public void OnClickButtonPremium(GameObject go)
	{
		if(clickButtonType == ButtonType.Premium)
		{
			return;
		}

		this.clickButtonType = ButtonType.Premium;
		
		SetListView();
	}
	
	private void SetListView()
	{
        // Normal shows the medal gacha; any other value, including Premium, shows the coin gacha.
        if(clickButtonType == ButtonType.Normal)
		{
			buttonNormalBgOn.SetActive(true);
			buttonNormalBgOff.SetActive(false);
			buttonPremiumBgOn.SetActive(false);
			buttonPremiumBgOff.SetActive(true);

            this.SetGrid(clickButtonType, gachaMasterMedal);

            // The label shows the medal gacha's start_at in labelUpdatedAtFormat.
            labelUpdatedAt.text = L10n.Format("{0} 更新", gachaMasterMedal.start_at.ToString(this.labelUpdatedAtFormat));
		}
		else
		{
			buttonNormalBgOn.SetActive(false);
			buttonNormalBgOff.SetActive(true);
			buttonPremiumBgOn.SetActive(true);
			buttonPremiumBgOff.SetActive(false);

            this.SetGrid(clickButtonType, gachaMasterCoin);

            labelUpdatedAt.text = L10n.Format("{0} 更新", gachaMasterCoin.start_at.ToString(this.labelUpdatedAtFormat));
        }
	}

}
