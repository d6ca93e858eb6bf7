/*
 * Shows a dialog for one companion character (supporterBase). It draws the character's picture,
 * name and rarity, its solo and battle effects with current, next and maximum values, and buttons
 * to level it up with medals or to unlock it. A caller sets supporterBase and the public flags,
 * then calls DrawStart, which builds the fixed parts once through SetStatus and raises viewChange.
 * The next Update reads the user's character list, works out isLocked, starts the
 * GetSupporterLevel coroutine and chooses the visible tab. A level-up click runs SupporterLevelUp,
 * which spends medals on the server, stores the new level and calls DrawStart again so the redraw
 * ends in the level-up animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Otomolevel : DialogBase
{
    //初期化
    private bool isNeedAnim = false;
    /// <summary>
    /// Starts true, so LevelUP and Close ignore clicks until the first GetSupporterLevel run has
    /// finished and set it false; LevelUP sets it true again while a level-up request is in flight.
    /// </summary>
    private bool isLvUpExec = true; //初期化
    /// <summary>
    /// Set to 300 when the level-up effect starts, then lowered by one in each Update until it
    /// reaches zero.
    /// </summary>
    private int countDown;
    /// <summary>
    /// Medal cost of the next level, read from the server's "current.price" in GetSupporterLevel;
    /// LevelUP compares it with the user's medal count and does nothing while it is zero or below.
    /// </summary>
    private int Next_Lebelup_Medal;

    /// <summary>
    /// Recomputed in Update from whether the user's character list holds an entry with this
    /// character's id; true means the character is not owned yet.
    /// </summary>
    bool isLocked = true; //ロックされているか(初期値)

    /// <summary>
    /// Master row from "supporter_effect" matching supporterBase.character_id; SetStatus replaces
    /// whatever was assigned here, and its effect1..effect6 ids choose the effects shown.
    /// </summary>
    public SupporterEffect supporterEffect;
    public SupporterBase supporterBase;
    /// <summary>
    /// Solo effects keyed 1 to 3, which are slots effect1..effect3 of supporterEffect; a key exists
    /// only when that slot holds an id above zero.
    /// </summary>
    private Dictionary<int, EffectBase> listEffectBase = new Dictionary<int, EffectBase>();
    /// <summary>
    /// Display entries of each solo effect under the same keys as listEffectBase; GetSupporterLevel
    /// draws up to three of these rows in total.
    /// </summary>
    private Dictionary<int, List<EffectView>> listEffectView = new Dictionary<int, List<EffectView>>();
    /// <summary>
    /// Battle effects keyed 1 to 3 for slots effect4..effect6, so key k matches the server field
    /// "effect{k+3}_param".
    /// </summary>
    private Dictionary<int, EffectBase> listEffectBaseBattle = new Dictionary<int, EffectBase>();
    private Dictionary<int, List<EffectView>> listEffectViewBattle = new Dictionary<int, List<EffectView>>();

    /// <summary>
    /// Delegate called by Close before the dialog shuts, so the opener can refresh its view.
    /// </summary>
    public ClickReloadSupporter clickReload;
    /// <summary>
    /// Delegate passed on to perform the actual unlock; OtomoUnlock calls it directly when
    /// unlockCondition is true, and otherwise hands it to the release dialog.
    /// </summary>
    public ClickUnLockSupporter clickUnLock;
    private MenuController menuController;

    /// <summary>
    /// Start and end scale for the star TweenScale in LvUpAnimationStart, which grows the star from
    /// 0.1 to 10 times on x and y in one second.
    /// </summary>
    private Vector3 defaultStarToPos = new Vector3(10.0f, 10.0f, 1.0f);
    private Vector3 defaultStarFromPos = new Vector3(0.1f, 0.1f, 1.0f);

    /// <summary>
    /// Local positions that EffectViewSetting restores on every draw, because a single-value row
    /// moves the "Before" label onto the "After" position and would otherwise keep it there on the
    /// next redraw.
    /// </summary>
    private Vector3 beforeObjDefaultPosition = new Vector3(475.0f, -2.0f, 1.0f);
    private Vector3 afterObjDefaultPosition = new Vector3(620.0f, -2.0f, 1.0f);

    /// <summary>
    /// When true, the medal unlock button "ButtonGetMedalOn" is wired and clicking it unlocks
    /// directly for medals; when false, "ButtonGetMedal" is shown, the coin button appears while
    /// locked, and a locked character opens on the release-condition tab.
    /// </summary>
    public bool unlockCondition;
    /// <summary>
    /// When true, SetStatus and GetSupporterLevel hide the level-up and both unlock buttons, and
    /// none of their click handlers are wired.
    /// </summary>
    public bool isUnClickLocked;

    /// <summary>
    /// Raised by DrawStart and consumed by the next Update, which reloads the status; the redraw
    /// runs on a frame, not inside the caller.
    /// </summary>
    bool viewChange = false;
    /// <summary>
    /// Raised by SupporterLevelUp; the next Update swaps in the level-up sprite, enables its
    /// Animator and shows the flash, then clears it.
    /// </summary>
    bool viewLevelUp = false;

    /// <summary>
    /// Overwrites the fixed texts of the release and battle tabs with localized strings through
    /// L10n.Get before the dialog is drawn.
    /// </summary>
    protected override void Awake()
    {
        /**
         * @var labelLock
         * 未開放の「※条件をクリアするとメダルでおともを入手できます」を上書きとして記述します。
         */
        var labelLock = this.transform.FindChild("BG/EffectTab/BodyMedalGet/LabelLock").GetComponent<UILabel>();
        /**
         * @var noGet1
         * おともを入手できるまでの「（ゲットしていません）」を記述します。
         */
        var noGet1 = this.transform.FindChild("BG/EffectTab/BodyMedalGet/Otomo1/LabelNoget").GetComponent<UILabel>();
        /**
         * @var noGet2
         * おともを入手できるまでの「（ゲットしていません）」を記述します。
         */
        var noGet2 = this.transform.FindChild("BG/EffectTab/BodyMedalGet/Otomo2/LabelNoget").GetComponent<UILabel>();
        /**
         * @var lvUpFrontLeft
         * おともを入手できないまでの「（げんざい」を記述します。
         */
        var lvUpFrontLeft = this.transform.FindChild("BG/EffectTab/BodyMedalGet/Otomo1/LabelLv_1").GetComponent<UILabel>();
        /**
         * @var lvUpFrontRight
         * おともを入手できないまでの「（げんざい」を記述します。
         */
        var lvUpFrontRight = this.transform.FindChild("BG/EffectTab/BodyMedalGet/Otomo2/LabelLv_1").GetComponent<UILabel>();

        var noEffectText = this.transform.FindChild("BG/EffectTab/BodyBattle/NoEffectText").GetComponent<UILabel>();

        labelLock.text = L10n.Get("※条件をクリアするとメダルでおともをゲットできます。");
        noGet1.text = L10n.Get("(まだゲットしていません)");
        noGet2.text = L10n.Get("(まだゲットしていません)");
        lvUpFrontLeft.text = L10n.Get("(げんざい");
        lvUpFrontRight.text = L10n.Get("(げんざい");
        noEffectText.text = L10n.Get("みんなでランのスキルを持ってないゾ");
    }

    /// <summary>
    /// Status construct
    /// </summary>
    private bool formated = false;

    private GameObject locked;
    private GameObject buttonLvUp;
    private GameObject buttonUnLock;
    private GameObject buttonUnLockMedal;
    private UILabel lockedPrice;
    private GameObject lvGauge;
    private GameObject lvUp;
    private GameObject lv1;
    private GameObject lv10;
    private GameObject lvFlash;
    private GameObject lvStart1;
    private GameObject lvStart2;
    private GameObject lvStart3;
    private GameObject lvStart4;
    private GameObject lvStart5;
    private UILabel priceLabel;
    private UISprite selectedBG;
    private GameObject selectedStatus;
    private UISprite selectedStatusBG;
    private GameObject noEffectText;
    private GameObject starAnim;
    private GameObject lvUpAnim;
    /// <summary>
    /// Whether any solo or battle effect has a caution text; SetStatus sets them, and SetTabStatus
    /// uses them to choose the active or disabled caution button.
    /// </summary>
    private bool isSkillCutionAlone = false;
    private bool isSkillCutionBattle = false;

    /// <summary>
    /// Builds the parts that do not depend on the server reply: picture, name, comment, rarity, the
    /// effect lists, the close and purchase buttons, and the level display objects. The formated
    /// flag makes this run only once per instance, so calling DrawStart again after a level-up
    /// keeps the wiring and effect lists as they are.
    /// </summary>
    private void SetStatus()
    {
        if (formated) { return; }

        var targetOtomo = this.transform.FindChild("BG/TargetOtomo").gameObject;
        var name = this.transform.FindChild("BG/Name").gameObject;
        var comment = this.transform.FindChild("BG/Otomo_comment").gameObject;
        var rare = this.transform.FindChild("BG/CharaRare").gameObject;

        AtlasChangeSupporter.Draw(targetOtomo, supporterBase, AtlasChangeSupporter.TYPE.Enable);
        name.GetComponent<UILabel>().text = supporterBase.imgCharaNameAll;
        comment.GetComponent<UILabel>().text = supporterBase.text;
        rare.GetComponent<UISprite>().spriteName = supporterBase.imgRare;

        targetOtomo.SetActive(true);
        name.SetActive(true);
        comment.SetActive(true);
        rare.SetActive(true);

        priceLabel = this.transform.FindChild("BG/Button/PriceLabel").GetComponent<UILabel>();

        // Master data values are strings, so the numeric character_id is compared as text; the
        // same holds for the effect_id lookups below.
        supporterEffect = (SupporterEffect)GameData.masterData.GetList("supporter_effect").Find(d => d["character_id"] == supporterBase.character_id.ToString());
        var listEffectBase = GameData.masterData.GetList("effect_base");
        // Each of the three solo slots is filled only when its id is above zero, so an empty slot
        // leaves no key at all; for example, effect1 = 12 and effect2 = 0 gives listEffectBase
        // with the single key 1.
        if (supporterEffect.effect1 > 0)
        {
            var effect_id = (int)supporterEffect.effect1;
            this.listEffectBase[1] = (EffectBase)listEffectBase.Find(d => d["effect_id"] == effect_id.ToString());
            this.listEffectView[1] = this.listEffectBase[1].GetListEffectView();
        }
        if (supporterEffect.effect2 > 0)
        {
            var effect_id = (int)supporterEffect.effect2;
            this.listEffectBase[2] = (EffectBase)listEffectBase.Find(d => d["effect_id"] == effect_id.ToString());
            this.listEffectView[2] = this.listEffectBase[2].GetListEffectView();
        }
        if (supporterEffect.effect3 > 0)
        {
            var effect_id = (int)supporterEffect.effect3;
            this.listEffectBase[3] = (EffectBase)listEffectBase.Find(d => d["effect_id"] == effect_id.ToString());
            this.listEffectView[3] = this.listEffectBase[3].GetListEffectView();
        }

        // The flag stops changing once it becomes true, so it ends up true if any solo effect has
        // an Alone caution text.
        foreach (var pair in this.listEffectView)
        {
            if (this.isSkillCution && ! this.isSkillCutionAlone) {
                this.isSkillCutionAlone = this.IsSkillCution(pair.Value, EffectView.ReleaseTextType.Alone);
            }
        }

        // Battle slots 4 to 6 are stored under keys 1 to 3, which is why GetSupporterLevel adds 3
        // to the key when it builds field names.
        if (supporterEffect.effect4 > 0)
        {
            var effect_id = (int)supporterEffect.effect4;
            this.listEffectBaseBattle[1] = (EffectBase)listEffectBase.Find(d => d["effect_id"] == effect_id.ToString());
            this.listEffectViewBattle[1] = this.listEffectBaseBattle[1].GetListEffectView();
        }
        if (supporterEffect.effect5 > 0)
        {
            var effect_id = (int)supporterEffect.effect5;
            this.listEffectBaseBattle[2] = (EffectBase)listEffectBase.Find(d => d["effect_id"] == effect_id.ToString());
            this.listEffectViewBattle[2] = this.listEffectBaseBattle[2].GetListEffectView();
        }
        if (supporterEffect.effect6 > 0)
        {
            var effect_id = (int)supporterEffect.effect6;
            this.listEffectBaseBattle[3] = (EffectBase)listEffectBase.Find(d => d["effect_id"] == effect_id.ToString());
            this.listEffectViewBattle[3] = this.listEffectBaseBattle[3].GetListEffectView();
        }

        // Same scan for the battle list, using the Battle caution type.
        foreach (var pair in this.listEffectViewBattle)
        {
            if (this.isSkillCution && ! this.isSkillCutionBattle) {
                this.isSkillCutionBattle = this.IsSkillCution(pair.Value, EffectView.ReleaseTextType.Battle);
            }
        }

        // All tab flags start false here; Update later turns on Alone always, Battle when
        // GameData.battle_enable is set, and Release when the character is locked and
        // unlockCondition is false.
        this.isTabAlone = false;
        this.isTabBattle = false;
        this.isTabRelease = false;

        var close = this.gameObject.transform.FindChild("BG/ButtonClose").gameObject;
        UIEventListener.Get(close).onClick = Close;

        // ボタン制御
        this.buttonLvUp = this.gameObject.transform.FindChild("BG/Button").gameObject;
        this.buttonUnLock = this.gameObject.transform.FindChild("BG/ButtonGet").gameObject;

        // The medal button object changes with unlockCondition, so later SetActive calls act on
        // whichever of the two objects was picked here.
        if (this.unlockCondition)
        {
            this.buttonUnLockMedal = this.gameObject.transform.FindChild("BG/ButtonGetMedalOn").gameObject;
        }
        else
        {
            this.buttonUnLockMedal = this.gameObject.transform.FindChild("BG/ButtonGetMedal").gameObject;
        }

        // The coin button shows supporterBase.coin_price and the medal button shows medal_price;
        // the medal button only gets a click handler when unlockCondition is true, so the plain
        // variant shows a price but does nothing.
        if (!this.isUnClickLocked)
        {
            UIEventListener.Get(buttonLvUp).onClick = LevelUP;
            {
                var priceLabelObj = this.buttonUnLock.transform.FindChild("PriceLabel").GetComponent<UILabel>();
                int priceCoin = this.supporterBase.coin_price;
                priceLabelObj.text = priceCoin.ToString();
            }
            UIEventListener.Get(buttonUnLock).onClick = OtomoUnlock;

            if (this.unlockCondition)
            {
                UIEventListener.Get(buttonUnLockMedal).onClick = OtomoUnlock;
            }

            var priceLabelObjMedal = this.buttonUnLockMedal.transform.FindChild("PriceLabel").GetComponent<UILabel>();
            int priceMedal = this.supporterBase.medal_price;
            priceLabelObjMedal.text = priceMedal.ToString();
        }
        else
        {
            // With clicks locked, all three buttons start hidden, and GetSupporterLevel hides them
            // again at its end because its own button logic may reactivate them.
            this.buttonLvUp.SetActive(false);
            this.buttonUnLock.SetActive(false);
            this.buttonUnLockMedal.SetActive(false);
        }

        // MenuController is optional; when it is absent, SupporterLevelUp skips refreshing the
        // user info shown there.
        if (GameObject.Find("MenuController") != null)
        {
            this.menuController = GameObject.Find("MenuController").GetComponent<MenuController>();
        }

        /**
         *  Lv Status text
         */
        this.lvUp = this.gameObject.transform.FindChild("BG/Lvup").gameObject;
        this.lv1 = lvUp.transform.FindChild("Before_1").gameObject;
        this.lv10 = lvUp.transform.FindChild("Before_10").gameObject;
        this.starAnim = lvUp.transform.Find("Star_bl_pk").gameObject;
        this.lvUpAnim = lvUp.transform.Find("LevelUp").gameObject;
        this.lvFlash = lvUp.transform.FindChild("flash").gameObject;
        // The flash starts fully transparent; Update sets alpha to 1 only when a level-up happens.
        lvFlash.GetComponent<UISprite>().alpha = 0;

        this.noEffectText = this.transform.FindChild("BG/EffectTab/BodyBattle/NoEffectText").gameObject;

        // Set last, so an exception above leaves it false and the next DrawStart tries the whole
        // setup again.
        formated = true;
    }

    /// <summary>
    /// Runs the redraw requested by DrawStart and the level-up effect requested by
    /// SupporterLevelUp, each at most once per request, and counts countDown down.
    /// </summary>
    protected override void Update()
    {
        if (viewChange)
        {
            // Cleared first, so a second DrawStart during the coroutine will trigger one more full
            // redraw on a later frame.
            viewChange = false;

            List<Dictionary<string, object>> otomo_list = GameData.userData.GetList(Api.Key.Character);
            var supporterStatus = otomo_list.Find(d => d["id"].ToString() == supporterBase.character_id.ToString());
            // Ownership is decided by matching ids as strings, because the stored "id" may not be
            // a string.
            this.isLocked = supporterStatus == null;

            //未解放時の処理
            if (this.isLocked)
            {
                // A locked character gets a default record at level 1 with count 1, so the code
                // below has a status to work with.
                supporterStatus = new Dictionary<string, object>();
                supporterStatus["pid"] = 0;
                supporterStatus["user_id"] = 0;
                supporterStatus["id"] = supporterBase.character_id;
                supporterStatus["lv"] = "1";
                supporterStatus["num"] = "1";
                supporterStatus["created_at"] = "1970-01-01 00:00:00";
                supporterStatus["updated_at"] = "1970-01-01 00:00:00";
            }

            if (supporterStatus != null)
            {
                StartCoroutine("GetSupporterLevel");
            }
            else
            {
                viewChange = true;
            }

            // Alone is always available; Battle depends on the global battle flag; Release only
            // appears for a locked character without unlockCondition, and then it becomes the
            // opening tab.
            this.isTabAlone = true;

            if (GameData.battle_enable) {
                this.isTabBattle = true;
            }

            if (this.isLocked && ! unlockCondition) {
                this.isTabRelease = true;
            }

            // OnClickTabRelease fills the release-condition list as well as switching tabs; the
            // other tabs go through ViewTab with the tab given to DrawStart.
            if (this.isTabRelease) {
                this.OnClickTabRelease(base.gameObject);
            } else {
                this.ViewTab(this.tabNo);
            }

        }

        // The level-up text sprite and its Animator are shown first, before the redraw coroutine
        // started by DrawStart has finished.
        if (viewLevelUp)
        {
            lvUp.transform.FindChild("LevelUp").GetComponent<UISprite>().spriteName = "crew_levelup_txt";
            lvUp.transform.FindChild("LevelUp").GetComponent<Animator>().enabled = true;

            lvFlash.GetComponent<UISprite>().alpha = 1;

            viewLevelUp = false;

            countDown = 300;
        }

        if (countDown > 0)
        {
            countDown -= 1;
        }
    }
    /// <summary>
    /// Entry point for callers: stores the tab to open, runs the one-time setup, and schedules the
    /// data-driven redraw for the next Update. supporterBase and the public flags must be set
    /// before this call, since SetStatus reads them.
    /// </summary>
    public void DrawStart(Tab setTab = Tab.Alone)
    {
        this.tabNo = setTab;
        this.SetStatus();
        viewChange = true;
    }

    /// <summary>
    /// Click handler of the level-up button. It does nothing for a locked character or when no next
    /// price is known (zero or below). If the user's medals cover Next_Lebelup_Medal and no
    /// level-up is running, it marks one as running and starts SupporterLevelUp; otherwise it plays
    /// the error sound and opens the medal shortage dialog. For example, price 30 with 25 medals
    /// opens the shortage dialog.
    /// </summary>
    private void LevelUP(GameObject go)
    {
        //未開放時はここで承ります。
        if (this.isLocked)
        {
            return;
        }

        //ダブった時
        if (Next_Lebelup_Medal <= 0)
        {
            return;
        }

        // A price equal to the medal count is enough; for example, price 30 with exactly 30 medals
        // proceeds.
        if (Next_Lebelup_Medal <= GameData.userData.GetInt(Api.Key.Medal))
        {
            //連打防止
            if (this.isLvUpExec)
            {
                return;
            }
            // Set before the coroutine starts, so a second click in the same frame returns above;
            // GetSupporterLevel clears it after the redraw.
            this.isLvUpExec = true;

            //レベルアップ処理
            StartCoroutine("SupporterLevelUp");
            return;
        }

        //メダル不足
        AudioPlayer.PlaySE("Error");
        // Reached only when the medals fall short, so an ignored repeat click never opens this
        // dialog.
        DialogController.Open(gameObject, "Medal/MedalShortage", false);
    }

    /// <summary>
    /// Fetches the effect values for the character's stored level and redraws everything that
    /// depends on them. The reply holds "current", and optionally "next" and "max"; each effect
    /// slot's "effect{n}_param" integer is turned into a display value through
    /// supporterEffect.CalcSupproterEffectIndex and paired with the effect's unit. It then sets the
    /// buttons, level digits and effect rows, clears isLvUpExec, and after one frame starts the
    /// level-up animation when isNeedAnim is set.
    /// </summary>
    IEnumerator GetSupporterLevel()
    {
        List<Dictionary<string, object>> otomo_list = GameData.userData.GetList(Api.Key.Character);

        var supporterStatus = otomo_list.Find(d => d["id"].ToString() == supporterBase.character_id.ToString());

        //未解放時の処理
        if (supporterStatus == null)
        {
            supporterStatus = new Dictionary<string, object>();
            supporterStatus["pid"] = 0;
            supporterStatus["user_id"] = 0;
            supporterStatus["id"] = supporterBase.character_id;
            supporterStatus["lv"] = "1";
            supporterStatus["num"] = "1";
            supporterStatus["created_at"] = "1970-01-01 00:00:00";
            supporterStatus["updated_at"] = "1970-01-01 00:00:00";
        }

        // The request sends the character id and its current level; a locked character sends its
        // default level "1".
        Dictionary<string, string> dataSet = new Dictionary<string, string>();

        dataSet.Add("id", supporterStatus["id"].ToString());
        dataSet.Add("level", supporterStatus["lv"].ToString());

        var req = RequestController.Create(Api.RequestApi.GetSupporterLevel, dataSet);
        req.errorDialogParent = base.gameObject;
        yield return StartCoroutine(req.SendRequest());

        // Any request error sends the game back to the Title scene, which ends this dialog as
        // well.
        if (req.error)
        {
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        Dictionary<string, object> res_data = req.apiResult;
        Dictionary<string, object> currentStatus = (Dictionary<string, object>)res_data["current"];
        // "max" may be missing, and maxStatus stays null then; the loops below and the maximum
        // level display check for that.
        Dictionary<string, object> maxStatus = ! res_data.ContainsKey("max")
            ? null
            : (Dictionary<string, object>)res_data["max"]
            ;

        Dictionary<int, Dictionary<string, string>> beforeEffectParams = new Dictionary<int, Dictionary<string, string>>();
        Dictionary<int, Dictionary<string, string>> afterEffectParams = new Dictionary<int, Dictionary<string, string>>();
        Dictionary<int, Dictionary<string, string>> maxEffectParams = new Dictionary<int, Dictionary<string, string>>();
        Dictionary<int, Dictionary<string, string>> beforeEffectParamsBattle = new Dictionary<int, Dictionary<string, string>>();
        Dictionary<int, Dictionary<string, string>> afterEffectParamsBattle = new Dictionary<int, Dictionary<string, string>>();
        float resultEffectParam;
        // Solo values for current and max use the key itself as the slot number; a slot whose
        // field is missing from the reply gets no entry, and its row later receives an empty
        // dictionary.
        foreach (KeyValuePair<int, EffectBase> pair in listEffectBase)
        {
            string effectParam = string.Format("effect{0}_param", pair.Key);
            if (currentStatus.ContainsKey(effectParam))
            {
                resultEffectParam = this.supporterEffect.CalcSupproterEffectIndex(pair.Key, int.Parse(currentStatus[effectParam].ToString()));
                var dictResult = new Dictionary<string, string>();
                dictResult["param"] = resultEffectParam.ToString();
                dictResult["unit"] = pair.Value.unit;
                beforeEffectParams[pair.Key] = dictResult;
            }
            if (maxStatus != null && maxStatus.ContainsKey(effectParam)) {
                resultEffectParam = this.supporterEffect.CalcSupproterEffectIndex(pair.Key, int.Parse(maxStatus[effectParam].ToString()));
                var dictResult = new Dictionary<string, string>();
                dictResult["param"] = resultEffectParam.ToString();
                dictResult["unit"] = pair.Value.unit;
                maxEffectParams[pair.Key] = dictResult;
            }
        }
        // Battle keys 1 to 3 map to fields effect4..effect6_param and to CalcSupproterEffectIndex
        // slots 4 to 6; for example key 2 reads "effect5_param".
        foreach (KeyValuePair<int, EffectBase> pair in listEffectBaseBattle)
        {
            string effectParam = string.Format("effect{0}_param", pair.Key + 3);
            if (currentStatus.ContainsKey(effectParam))
            {
                resultEffectParam = this.supporterEffect.CalcSupproterEffectIndex(pair.Key + 3, int.Parse(currentStatus[effectParam].ToString()));
                var dictResult = new Dictionary<string, string>();
                dictResult["param"] = resultEffectParam.ToString();
                dictResult["unit"] = pair.Value.unit;
                beforeEffectParamsBattle[pair.Key] = dictResult;
            }
        }

        // ボタン制御
        if (this.isLocked)
        {
            // A locked character shows the medal unlock button, plus the coin button when
            // unlockCondition is false, and uses the "mod_32" level background.
            this.buttonLvUp.SetActive(false);
            this.buttonUnLockMedal.SetActive(true);

            if (!this.unlockCondition)
            {
                this.buttonUnLock.SetActive(true);
            }

            UISprite LvBGObj = lvUp.transform.FindChild("LvBG").gameObject.GetComponent<UISprite>();
            LvBGObj.spriteName = "mod_32";

        }
        else
        {
            UISprite LvBGObj = lvUp.transform.FindChild("LvBG").gameObject.GetComponent<UISprite>();
            LvBGObj.spriteName = "mod_31";

            // A "next" block means another level exists: its values become the "after" side of
            // each row and the level-up button is shown. Without it, all buttons are hidden.
            if (res_data.ContainsKey("next"))
            {
                Dictionary<string, object> nextStatus = (Dictionary<string, object>)res_data["next"];
                foreach (KeyValuePair<int, EffectBase> pair in listEffectBase)
                {
                    string effectParam = string.Format("effect{0}_param", pair.Key);
                    if (nextStatus.ContainsKey(effectParam))
                    {
                        resultEffectParam = this.supporterEffect.CalcSupproterEffectIndex(pair.Key, int.Parse(nextStatus[effectParam].ToString()));
                        var dictResult = new Dictionary<string, string>();
                        dictResult["param"] = resultEffectParam.ToString();
                        dictResult["unit"] = pair.Value.unit;
                        afterEffectParams[pair.Key] = dictResult;
                    }
                }
                foreach (KeyValuePair<int, EffectBase> pair in listEffectBaseBattle)
                {
                    string effectParam = string.Format("effect{0}_param", pair.Key + 3);
                    if (nextStatus.ContainsKey(effectParam))
                    {
                        resultEffectParam = this.supporterEffect.CalcSupproterEffectIndex(pair.Key + 3, int.Parse(nextStatus[effectParam].ToString()));
                        var dictResult = new Dictionary<string, string>();
                        dictResult["param"] = resultEffectParam.ToString();
                        dictResult["unit"] = pair.Value.unit;
                        afterEffectParamsBattle[pair.Key] = dictResult;
                    }
                }

                this.buttonUnLockMedal.SetActive(false);
                this.buttonUnLock.SetActive(false);
                this.buttonLvUp.SetActive(true);
            }
            else
            {
                this.buttonLvUp.SetActive(false);
                this.buttonUnLockMedal.SetActive(false);
                this.buttonUnLock.SetActive(false);
            }
            this.lvUp.SetActive(true);

            /* キャラLV */
            this.lv1.SetActive(true);
            // The level is padded to two digits and each digit drawn as a sprite; for example lv 7
            // gives "07", hides the tens sprite and shows score_num_7, while lv 12 shows
            // score_num_1 and score_num_2.
            string level = int.Parse(supporterStatus["lv"].ToString()).ToString("D2");

            if (int.Parse(level) < 10)
            {
                this.lv10.SetActive(false);
            }
            else
            {
                this.lv10.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", level.Substring(0, 1));
                this.lv10.SetActive(true);
            }

            this.lv1.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", level.Substring(1, 1));

            // The "current" price is both the label on the level-up button and the amount LevelUP
            // checks against.
            this.priceLabel.text = currentStatus["price"].ToString();
            this.Next_Lebelup_Medal = int.Parse(currentStatus["price"].ToString());
        }

        // The maximum level falls back to the stored level when the reply has no "max" block.
        var maxLv = ObjectExtensions.ToInt(supporterStatus["lv"]);
        if (maxStatus != null) {
            maxLv = ObjectExtensions.ToInt(maxStatus["lv"]);
        }

        // Maximum level digits come straight from integer math; for example 25 gives score_num_5
        // for the units and score_num_2 for the tens, and values below 10 hide the tens sprite.
        var maxLv1Obj = this.lvUp.transform.FindChild("MaxLevel_1").gameObject;
        var maxLv10Obj = this.lvUp.transform.FindChild("MaxLevel_10").gameObject;
        if (maxLv > 0) {
            maxLv1Obj.SetActive(true);
            maxLv1Obj.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", maxLv % 10);
        }
        if (maxLv > 9) {
            maxLv10Obj.SetActive(true);
            maxLv10Obj.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", maxLv / 10);
        } else {
            maxLv10Obj.SetActive(false);
        }

        if (!this.lvUp.activeSelf)
        {
            this.lvUp.SetActive(true);
        }

        // Applied after the button logic above, so isUnClickLocked always wins over what lock
        // state and "next" chose.
        if (this.isUnClickLocked)
        {
            this.buttonLvUp.SetActive(false);
            this.buttonUnLock.SetActive(false);
            this.buttonUnLockMedal.SetActive(false);
        }

        var tabAlone = this.transform.FindChild("BG/EffectTab/TabAlone").gameObject;

        // Rows are numbered across all solo effects together, into objects Effect1 to Effect3; the
        // break only leaves the inner loop, so later effects find cnt above 3 and stop at once.
        int cnt = 1;
        foreach (KeyValuePair<int, List<EffectView>> listPair in listEffectView)
        {
            foreach (EffectView effectView in listPair.Value)
            {
                if (cnt > 3)
                {
                    break;
                }

                var effectObj = this.transform.FindChild(string.Format("BG/EffectTab/BodyAlone/Effect{0}", cnt)).gameObject;

                // Missing values become empty dictionaries, so EffectViewSetting can test with
                // ContainsKey instead of handling null.
                Dictionary<string, string> beforeParam = !beforeEffectParams.ContainsKey(listPair.Key)
                    ? new Dictionary<string, string>()
                    : beforeEffectParams[listPair.Key]
                    ;
                Dictionary<string, string> afterParam = ! afterEffectParams.ContainsKey(listPair.Key)
                    ? new Dictionary<string, string>()
                    : afterEffectParams[listPair.Key]
                    ;
                Dictionary<string, string> maxParam = ! maxEffectParams.ContainsKey(listPair.Key)
                    ? new Dictionary<string, string>()
                    : maxEffectParams[listPair.Key]
                    ;

                this.EffectViewSetting(effectObj, effectView, beforeParam, afterParam, maxParam, this.isLocked);
                cnt += 1;
            }
        }

        // Battle rows use the same three-slot numbering and only show the text and icon from
        // BattleEffectViewSetting.
        cnt = 1;
        foreach (KeyValuePair<int, List<EffectView>> listPair in listEffectViewBattle)
        {
            foreach (EffectView effectView in listPair.Value)
            {
                if (cnt > 3)
                {
                    break;
                }

                var effectObj = this.transform.FindChild(string.Format("BG/EffectTab/BodyBattle/Effect{0}", cnt)).gameObject;
                effectObj.SetActive(true);

                this.BattleEffectViewSetting(effectObj, effectView, this.isLocked);
                cnt += 1;
            }
        }

        if (this.noEffectText == null) {
            this.noEffectText = this.transform.FindChild("BG/EffectTab/BodyBattle/NoEffectText").gameObject;
        }
        // cnt still being 1 means no battle row was drawn, so the "no battle skill" text is shown;
        // otherwise it is hidden.
        if (cnt == 1) {
            if (this.noEffectText != null && ! this.noEffectText.activeSelf) {
                this.noEffectText.SetActive(true);
            }
        } else {
            if (this.noEffectText != null && this.noEffectText.activeSelf) {
                this.noEffectText.SetActive(false);
            }
        }

        tabAlone.SetActive(true);

        //連打防止解除
        isLvUpExec = false;

        // Waits one frame after the redraw before the voice and star animation start.
        yield return 0;

        //レベルアップ演出管理
        if (isNeedAnim)
        {
            //セリフ
            VoicePlay("say_otomo_levelup");

            //演出開始
            LvUpAnimationStart();
        }
    }

    /// <summary>
    /// Fills one solo effect row. Rows whose effect shows a parameter display values as the raw
    /// parameter times effectView.ViewFactor() followed by the unit; for example param "1.5",
    /// factor 2 and unit "%" give "3%". Values that differ over time, such as current against next
    /// or current against max, are registered with the row's ViewReplaceList, which BeginDraw
    /// starts at the end. Rows without a parameter only show the full-width comment text.
    /// </summary>
    private void EffectViewSetting(GameObject parentEffect, EffectView effectView, Dictionary<string, string> beforeParam, Dictionary<string, string> afterParam, Dictionary<string, string> maxParam, bool isLocked)
    {
        var bgType = parentEffect.transform.FindChild("BgType1").gameObject;
        var image = parentEffect.transform.FindChild("Image").gameObject;
        var before = parentEffect.transform.FindChild("Before").gameObject;
        var arrow = parentEffect.transform.FindChild("Arrow").gameObject;
        var after = parentEffect.transform.FindChild("After").gameObject;

        // パラメータを変更するスキルの未解放時は最大値も取得
        bool isReplaceParam = false;

        // Refresh runs before any AddReplaceList call here, so entries from an earlier draw of
        // this row are not mixed with the new ones.
        var viewReplace = parentEffect.GetComponent<ViewReplaceList>();
        viewReplace.Refresh();


        // Before, arrow and after start hidden each time, and each case below turns on only the
        // ones it uses.
        before.SetActive(false);
        arrow.SetActive(false);
        after.SetActive(false);

        // 座標をリセット
        before.transform.localPosition = this.beforeObjDefaultPosition;
        after.transform.localPosition = this.afterObjDefaultPosition;

        GameObject text;

        // Parameter rows use the short "Text" label, which leaves room for the values; others use
        // "TextFull".
        if (effectView.IsViewParameter())
        {
            text = parentEffect.transform.FindChild("Text").gameObject;

            // A locked character shows only its current value, placed at the right-hand position;
            // if a different maximum exists, that value is added to the replace list with the
            // maximum display below.
            if (isLocked) {
                before.GetComponent<UILabel>().text = string.Format("{0}{1}", float.Parse(beforeParam["param"])*effectView.ViewFactor(), beforeParam["unit"]);
                before.transform.localPosition = after.transform.localPosition;
                before.SetActive(true);

                // Values are compared as strings, so "10" and "10.0" would count as different.
                if (maxParam.ContainsKey("param") && beforeParam["param"] != maxParam["param"]) {
                    isReplaceParam = true;
                    viewReplace.AddReplaceList(new List<GameObject>(){ before, });
                }
            } else {
                // No next value means the current level is the last one, so the current value is
                // drawn alone with the NGUI color tag "[e46400]" in front.
                if (! afterParam.ContainsKey("param")) {
                    var before_label = before.GetComponent<UILabel>();
                    before_label.color = Color.white;
                    before_label.text = string.Format("[e46400]{0}{1}", float.Parse(beforeParam["param"])*effectView.ViewFactor(), beforeParam["unit"]);
                    before.transform.localPosition = after.transform.localPosition;
                    before.SetActive(true);
                } else if (beforeParam["param"] == afterParam["param"]) {
                    // When the next level does not change this effect, one value is shown, and it
                    // is added to the replace list only if the maximum differs.
                    before.GetComponent<UILabel>().text = string.Format("{0}{1}", float.Parse(afterParam["param"])*effectView.ViewFactor(), afterParam["unit"]);
                    before.transform.localPosition = after.transform.localPosition;
                    before.SetActive(true);

                    if (maxParam.ContainsKey("param") && beforeParam["param"] != maxParam["param"]) {
                        isReplaceParam = true;
                        viewReplace.AddReplaceList(new List<GameObject>(){ before, });
                    }
                } else {
                    // A change shows "before → after", and all three labels are added to the
                    // replace list as one group.
                    before.GetComponent<UILabel>().text = string.Format("{0}{1}", float.Parse(beforeParam["param"])*effectView.ViewFactor(), beforeParam["unit"]);
                    after.GetComponent<UILabel>().text = string.Format("{0}{1}", float.Parse(afterParam["param"])*effectView.ViewFactor(), afterParam["unit"]);
                    before.SetActive(true);
                    arrow.SetActive(true);
                    after.SetActive(true);
                    isReplaceParam = true;
                    viewReplace.AddReplaceList(new List<GameObject>(){ before, arrow, after, });
                }
            }

            // The maximum value and its label are only added when some value was added to the
            // replace list and the reply held a maximum for this slot.
            if (isReplaceParam && maxParam.ContainsKey("param")) {
                var maxLevelText = parentEffect.transform.FindChild("MaxLevelText").gameObject;
                var maxLevelScore = parentEffect.transform.FindChild("MaxLevelScore").gameObject;
                maxLevelScore.GetComponent<UILabel>().text = string.Format("{0}{1}", float.Parse(maxParam["param"])*effectView.ViewFactor(), maxParam["unit"]);
                maxLevelText.GetComponent<UILabel>().text = L10n.Get("さいだい");
                viewReplace.AddReplaceList(new List<GameObject>(){ maxLevelText, maxLevelScore, });
            }
        }
        else
        {
            text = parentEffect.transform.FindChild("TextFull").gameObject;
        }

        // Category, background and icon sprites come from the EffectView and are set for every row
        // type.
        parentEffect.GetComponent<UISprite>().spriteName = effectView.CategorySpriteName();
        bgType.GetComponent<UISprite>().spriteName = effectView.BgSpriteName();
        image.GetComponent<UISprite>().spriteName = effectView.CategoryImageSpriteName();

        text.GetComponent<UILabel>().text = effectView.comment;

        bgType.SetActive(true);
        image.SetActive(true);
        text.SetActive(true);
        parentEffect.SetActive(true);

        // Called after every AddReplaceList of this draw, with the list cleared by Refresh at the
        // top.
        viewReplace.BeginDraw();
    }

    /// <summary>
    /// Fills one battle effect row with only the category sprite, icon and comment2 text. The text
    /// label is made left-aligned at 590 by 26, and the background and value labels are hidden, so
    /// battle rows never show numbers.
    /// </summary>
    private void BattleEffectViewSetting(GameObject parentEffect, EffectView effectView, bool isLocked) {
        var bgType = parentEffect.transform.FindChild("BgType1").gameObject;
        var image = parentEffect.transform.FindChild("Image").gameObject;
        var before = parentEffect.transform.FindChild("Before").gameObject;
        var arrow = parentEffect.transform.FindChild("Arrow").gameObject;
        var after = parentEffect.transform.FindChild("After").gameObject;
        var text = parentEffect.transform.FindChild("Text").gameObject;
        UILabel textLabel = text.GetComponent<UILabel>();
        textLabel.alignment = NGUIText.Alignment.Left;
        UIWidget textWidget = textLabel.GetComponent<UIWidget>();
        textWidget.width = 590;
        textWidget.height = 26;

        bgType.SetActive(false);
        before.SetActive(false);
        after.SetActive(false);
        arrow.SetActive(false);
        parentEffect.GetComponent<UISprite>().spriteName = effectView.CategorySpriteName();

        text.GetComponent<UILabel>().text = effectView.comment2;
        image.GetComponent<UISprite>().spriteName = effectView.BattleCategoryImageSpriteName();
    }

    /// <summary>
    /// Performs one level-up. It first sends a MasterServer request, then ConsumeMedal with the
    /// character id; any error goes back to the Title scene. On success it stores the returned
    /// medal count and level, updates the equipped character level when this is the equipped one,
    /// updates bargain status and the menu, then requests the level-up effect and a full redraw.
    /// </summary>
    private IEnumerator SupporterLevelUp()
    {
        var req = RequestController.Create(Api.RequestApi.MasterServer);
        req.errorDialogParent = base.gameObject;
        yield return StartCoroutine(req.SendRequest());

        if (req.error)
        {
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        Dictionary<string, string> dataSet = new Dictionary<string, string>();
        dataSet.Add("id", this.supporterBase.character_id.ToString());
        req = RequestController.Create(Api.RequestApi.ConsumeMedal, dataSet);
        req.errorDialogParent = base.gameObject;
        yield return StartCoroutine(req.SendRequest());
        if (req.error)
        {
            SceneLoader.LoadLevel("Title");
            yield break;
        }

        // The server's medal count replaces the local one, so the price is never subtracted here.
        GameData.userData.Set(Api.Key.Medal, req.apiResult["medal"]);
        List<Dictionary<string, object>> otomo_list = GameData.userData.GetList(Api.Key.Character);

        Dictionary<string, object> oldStatus = otomo_list.Find(d => d["id"].ToString() == supporterBase.character_id.ToString());
        // A new dictionary is built from the stored record, and only its "lv" is replaced before
        // it is written back.
        Dictionary<string, object> supporterStatus = new Dictionary<string, object>(oldStatus);

        supporterStatus["lv"] = int.Parse(req.apiResult["lv"].ToString());

        // SetListValue is called with "id" as the key field, so the entry with the matching id is
        // updated.
        GameData.userData.SetListValue(Api.Key.Character, supporterStatus, "id");

        // エンチョーサー情報を再取得
        if (GameData.userData.GetInt(Api.Key.EquipCharacterID) == this.supporterBase.character_id)
        {
            // Keeps the equipped-character level in step when the character that was levelled up
            // is the equipped one.
            GameData.userData.Set(Api.Key.EquipCharacterLevel, int.Parse(supporterStatus["lv"].ToString()));
        }

        /* bargain status */
        BargainStatus.UpdateBargainStatusFromApiResult(req.apiResult);

        /* menu status */
        if (this.menuController != null)
        {
            this.menuController.UserInfoUpdate();
        }

        // 見た目更新
        viewLevelUp = true;
        // Both flags are set before DrawStart, so the next Update shows the level-up sprite and
        // the following GetSupporterLevel run plays the voice and star animation.
        this.isNeedAnim = true;
        this.DrawStart(Tab.Alone);

        yield return 0;
    }

    /// <summary>
    /// Closing is ignored while isLvUpExec is set, meaning before the first redraw finishes and
    /// while a level-up is running, so the dialog cannot close during a request.
    /// </summary>
    public override void Close(GameObject go)
    {
        //デフォルトのアプリの制御でも連打しないと動きが反応しないので連打のみ防止
        if (this.isLvUpExec)
        {
            return;
        }

        // The reload delegate runs before the base close, so the opener refreshes while this
        // dialog still exists.
        this.clickReload();

        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);

        base.Close(go);
    }

    //オトモ解放処理
    private bool isUnLockExec;

    /// <summary>
    /// Click handler for both unlock buttons; it only acts on a locked character, and isUnLockExec
    /// blocks repeat clicks while one is being handled.
    /// </summary>
    public void OtomoUnlock(GameObject go)
    {
        if (!this.isLocked)
        {
            return;
        }

        //デフォルトのアプリの制御でも連打しないと動きが反応しないので連打のみ防止
        if (this.isUnLockExec)
        {
            return;
        }

        this.isUnLockExec = true;

        // With unlockCondition, enough medals (at least medal_price) lead straight to the
        // clickUnLock delegate with this dialog's parent. In that case isUnLockExec stays set, so
        // further clicks on this dialog are ignored.
        if (this.unlockCondition)
        {
            var userMedal = GameData.userData.GetInt(Api.Key.Medal);
            if (userMedal >= this.supporterBase.medal_price)
            {
                this.clickUnLock(this.supporterBase, this.unlockCondition, this.gameObject.transform.parent.gameObject);
            }
            else
            {
                AudioPlayer.PlaySE("Error");
                DialogController.Open(gameObject, "Medal/MedalShortage", false);
                // After a shortage the flag is cleared so the user can try again.
                this.isUnLockExec = false;
            }
        }
        else
        {
            // Without unlockCondition the Supporter/Release dialog opens and receives the
            // character, the condition flag, this dialog's parent and the unlock delegate; the
            // flag is cleared at once since that dialog handles the rest.
            var dialog = DialogController.Open(gameObject, "Supporter/Release", false);
            var supporterRelease = dialog.transform.FindChild(DialogBase.childName).GetComponent<SupporterRelease>();
            supporterRelease.supporterBase = this.supporterBase;
            supporterRelease.unlockCondition = this.unlockCondition;
            supporterRelease.parentObj = this.gameObject.transform.parent.gameObject;
            supporterRelease.clickUnLock = this.clickUnLock;
            supporterRelease.Draw();
            this.isUnLockExec = false;
        }
    }

    //活性化効果タブ部実装
    private bool isSetTabStatus; //初期化
    /// <summary>
    /// Which tabs exist; SetStatus resets all three to false and Update sets them again before each
    /// tab layout.
    /// </summary>
    private bool isTabRelease = true; //初期化
    private bool isTabAlone = true; //初期化
    private bool isTabBattle; //初期化

    private GameObject tabRelease;
    private GameObject tabAlone;
    private GameObject tabBattle;
    private GameObject tabReleaseOn;
    private GameObject tabAloneOn;
    private GameObject tabBattleOn;
    private GameObject bodyRelease;
    private GameObject bodyAlone;
    private GameObject bodyBattle;

    /// <summary>
    /// Tab choices for the effect area: Release lists the conditions for getting the character,
    /// Alone shows solo effects and Battle shows battle effects.
    /// </summary>
    public enum Tab
    {
        Release,
        Alone,
        Battle,
    }

    /// <summary>
    /// Currently selected tab; the OnClickTab handlers return early when asked for the tab already
    /// selected.
    /// </summary>
    private Tab tabNo = Tab.Alone;

    /// <summary>
    /// Looks up the tab buttons, their "On" highlight children and the three body panels once. When
    /// isSkillCution is set, it also shows the caution button of each body as active with a click
    /// handler if a caution exists, or as the "Off" version with its press controller disabled
    /// otherwise.
    /// </summary>
    private void SetTabStatus()
    {
        if (this.isSetTabStatus)
        {
            return;
        }

        this.tabRelease = this.transform.FindChild("BG/EffectTab/TabMedalGet").gameObject;
        this.tabAlone = this.transform.FindChild("BG/EffectTab/TabAlone").gameObject;
        this.tabBattle = this.transform.FindChild("BG/EffectTab/TabBattle").gameObject;
        this.tabReleaseOn = this.tabRelease.transform.FindChild("On").gameObject;
        this.tabAloneOn = this.tabAlone.transform.FindChild("On").gameObject;
        this.tabBattleOn = this.tabBattle.transform.FindChild("On").gameObject;
        this.bodyRelease = this.transform.FindChild("BG/EffectTab/BodyMedalGet").gameObject;
        this.bodyAlone = this.transform.FindChild("BG/EffectTab/BodyAlone").gameObject;
        this.bodyBattle = this.transform.FindChild("BG/EffectTab/BodyBattle").gameObject;

        if ( this.isSkillCution ) {
            {
                var obj = this.bodyAlone.transform.FindChild("ButtonCaution").gameObject;
                if ( this.isSkillCutionAlone )
                {
                    obj.transform.FindChild("On").gameObject.SetActive(true);
                    UIEventListener.Get(obj).onClick = OnClickSkillCautionAlone;
                } else {
                    obj.transform.FindChild("Off").gameObject.SetActive(true);
                    obj.GetComponent<ButtonPressController>().enabled = false;
                }
                obj.SetActive(true);
            }
            {
                var obj = this.bodyBattle.transform.FindChild("ButtonCaution").gameObject;
                if ( this.isSkillCutionBattle )
                {
                    obj.transform.FindChild("On").gameObject.SetActive(true);
                    UIEventListener.Get(obj).onClick = OnClickSkillCautionBattle;
                } else {
                    obj.transform.FindChild("Off").gameObject.SetActive(true);
                    obj.GetComponent<ButtonPressController>().enabled = false;
                }
                obj.SetActive(true);
            }
        }

        this.isSetTabStatus = true;
    }

    /// <summary>
    /// Hides all tabs, then shows and places only the enabled ones. Three tabs sit at x -231, 0 and
    /// 231; two sit at -140 and 140; otherwise Alone alone sits at 0. Every case keeps Alone
    /// visible, and the handlers are assigned to all three tabs, hidden or not.
    /// </summary>
    private void SetTabPosition()
    {
        SetTabStatus();

        this.tabRelease.SetActive(false);
        this.tabAlone.SetActive(false);
        this.tabBattle.SetActive(false);

        // The Release and Battle combination without Alone has no branch of its own, so it falls
        // through to the Alone-only layout.
        if (this.isTabRelease && this.isTabAlone && isTabBattle)
        {
            this.tabRelease.transform.localPosition = new Vector3(-231, 73, 0);
            this.tabAlone.transform.localPosition = new Vector3(0, 73, 0);
            this.tabBattle.transform.localPosition = new Vector3(231, 73, 0);

            this.tabRelease.SetActive(true);
            this.tabAlone.SetActive(true);
            this.tabBattle.SetActive(true);
        }
        else if (this.isTabRelease && this.isTabAlone)
        {
            this.tabRelease.transform.localPosition = new Vector3(-140, 73, 0);
            this.tabAlone.transform.localPosition = new Vector3(140, 73, 0);

            this.tabRelease.SetActive(true);
            this.tabAlone.SetActive(true);
        }
        else if (this.isTabAlone && isTabBattle)
        {
            this.tabAlone.transform.localPosition = new Vector3(-140, 73, 0);
            this.tabBattle.transform.localPosition = new Vector3(140, 73, 0);

            this.tabAlone.SetActive(true);
            this.tabBattle.SetActive(true);
        }
        else
        {
            this.tabAlone.transform.localPosition = new Vector3(0, 73, 0);
            this.tabAlone.SetActive(true);
        }

        UIEventListener.Get(this.tabRelease).onClick = OnClickTabRelease;
        UIEventListener.Get(this.tabAlone).onClick = OnClickTabAlone;
        UIEventListener.Get(this.tabBattle).onClick = OnClickTabBattle;
    }

    /// <summary>
    /// Relays out the tabs, then turns on the highlight and body of the requested tab and turns off
    /// the other two. Any value other than Release or Battle is shown as Alone.
    /// </summary>
    private void ViewTab(Tab setTabNo)
    {
        SetTabPosition();

        if (setTabNo == Tab.Release)
        {
            this.tabAloneOn.SetActive(false);
            this.tabBattleOn.SetActive(false);
            this.tabReleaseOn.SetActive(true);
            this.bodyAlone.SetActive(false);
            this.bodyBattle.SetActive(false);
            this.bodyRelease.SetActive(true);

            this.tabNo = Tab.Release;
        }
        else if (setTabNo == Tab.Battle)
        {
            this.tabReleaseOn.SetActive(false);
            this.tabAloneOn.SetActive(false);
            this.tabBattleOn.SetActive(true);
            this.bodyRelease.SetActive(false);
            this.bodyAlone.SetActive(false);
            this.bodyBattle.SetActive(true);

            this.tabNo = Tab.Battle;
        }
        else
        {
            this.tabReleaseOn.SetActive(false);
            this.tabBattleOn.SetActive(false);
            this.tabAloneOn.SetActive(true);
            this.bodyRelease.SetActive(false);
            this.bodyBattle.SetActive(false);
            this.bodyAlone.SetActive(true);

            this.tabNo = Tab.Alone;
        }
    }

    /// <summary>
    /// Switches to the Release tab and fills its list of required characters, up to the slots
    /// Otomo1 and Otomo2 that exist in the body.
    /// </summary>
    public void OnClickTabRelease(GameObject go)
    {
        if (this.tabNo == Tab.Release)
        {
            return;
        }

        this.ViewTab(Tab.Release);

        var tabContainer = this.transform.FindChild("BG/EffectTab").gameObject;

        var medalGet = tabContainer.transform.FindChild("BodyMedalGet").gameObject;
        List<Dictionary<string, object>> otomoList = GameData.userData.GetList(Api.Key.Character);
        List<Dictionary<string, string>> listSupporter = GameData.masterData.GetList("supporter_base");

        // Keys are character ids, so two requirements with the same id collapse into one entry
        // with the later level, and unused slots with id 0 collapse into one key 0.
        Dictionary<int, int> listUnlockOtomo = new Dictionary<int, int>();
        listUnlockOtomo[this.supporterBase.supporter_1] = this.supporterBase.supporter_lv_1;
        listUnlockOtomo[this.supporterBase.supporter_2] = this.supporterBase.supporter_lv_2;
        listUnlockOtomo[this.supporterBase.supporter_3] = this.supporterBase.supporter_lv_3;

        var num = 1;
        foreach (KeyValuePair<int, int> pair in listUnlockOtomo)
        {
            // Id 0 marks an unused requirement and takes no slot; num only grows for drawn
            // entries, so slots fill from Otomo1 without gaps.
            if (pair.Key == 0)
            {
                continue;
            }
            var objOtomo = medalGet.transform.FindChild(string.Format("Otomo{0}", num)).gameObject;
            if (objOtomo == null)
            {
                continue;
            }

            // Requirements whose id has no "supporter_base" row are skipped and do not use a slot.
            var currentSupporter = (SupporterBase)listSupporter.Find(d => d["character_id"] == pair.Key.ToString());

            if (currentSupporter == null)
            {
                continue;
            }

            var labelNameLv = objOtomo.transform.FindChild("LabelNameLv").gameObject;

            AtlasChangeSupporter.Draw(objOtomo, currentSupporter, AtlasChangeSupporter.TYPE.Icon);
            // Each entry shows the required character's icon, name and required level.
            labelNameLv.GetComponent<UILabel>().text = string.Format("{0} {1}", currentSupporter.imgCharaNameAll, L10n.Format("Lv.{0}", pair.Value));

            // An owned character whose level meets the requirement gets the clear icon; one below
            // it shows its current level; one not owned shows the "not got yet" label.
            var otomo = otomoList.Find(d => int.Parse(d["id"].ToString()) == pair.Key);
            //おともリストで情報を取得。
            if (otomo != null)
            {
                //レベル到達確認
                if (int.Parse(otomo["lv"].ToString()) >= pair.Value)
                {
                    //SpriteをOnにする
                    objOtomo.transform.FindChild("IconClear").gameObject.SetActive(true);
                }
                else
                {
                    //lvの書き換え
                    var LabelLv = objOtomo.transform.FindChild("LabelLv").gameObject;
                    // For example, a requirement of Lv.10 with the user at level 6 shows "Lv.6"
                    // along with the surrounding labels LabelLv_1 and LabelLv_2.
                    LabelLv.GetComponent<UILabel>().text = string.Format("Lv.{0}", otomo["lv"].ToString());
                    LabelLv.SetActive(true);
                    objOtomo.transform.FindChild("LabelLv_1").gameObject.SetActive(true);
                    objOtomo.transform.FindChild("LabelLv_2").gameObject.SetActive(true);
                }
            }
            else
            {
                //LabelNogetをOnにする
                objOtomo.transform.FindChild("LabelNoget").gameObject.SetActive(true);
            }

            labelNameLv.SetActive(true);
            objOtomo.SetActive(true);

            num++;
        }
    }

    /// <summary>
    /// Switches to the Alone tab; when the user's Mutated value is above zero, it shows the
    /// LabelTranse label in the solo body.
    /// </summary>
    public void OnClickTabAlone(GameObject go)
    {
        if (this.tabNo == Tab.Alone)
        {
            return;
        }

        this.ViewTab(Tab.Alone);

        var tabContainer = this.transform.FindChild("BG/EffectTab").gameObject;
        var tabAlone = tabContainer.transform.FindChild("TabAlone").gameObject;
        var isUseDetour = false;

        if (supporterEffect.effect1 == EffectBase.Type.Starting_Rocket || supporterEffect.effect2 == EffectBase.Type.Starting_Rocket || supporterEffect.effect3 == EffectBase.Type.Starting_Rocket) {
            isUseDetour = true;
        }

        isUseDetour = true;

        if (GameData.userData.GetInt(Api.Key.Mutated) > 0)
        {
            if (isUseDetour)
            {
                tabContainer.transform.FindChild("BodyAlone/LabelTranse").gameObject.SetActive(true);
            }
        }

        tabAlone.SetActive(true);
    }

    /// <summary>
    /// Switches to the Battle tab; its content was already filled by GetSupporterLevel, so nothing
    /// else is drawn here.
    /// </summary>
    public void OnClickTabBattle(GameObject go)
    {
        if (this.tabNo == Tab.Battle)
        {
            return;
        }

        this.ViewTab(Tab.Battle);
    }

    /// <summary>
    /// Plays the star scale tween, and restarts the level-up sprite animation when a tween from an
    /// earlier level-up is still attached.
    /// </summary>
    private void LvUpAnimationStart()
    {
        if (!this.starAnim.activeSelf)
        {
            this.starAnim.SetActive(true);
        }

        // An old tween is removed and the level-up object is turned off and on, which restarts its
        // animation for back-to-back level-ups.
        if (this.starAnim.GetComponent<TweenScale>() != null)
        {
            Destroy(this.starAnim.GetComponent<TweenScale>());
            this.lvUpAnim.SetActive(false);
            this.lvUpAnim.SetActive(true);
        }

        // A new TweenScale is added on each call with the fixed from and to scales, and Play(true)
        // runs it forward.
        var tween = this.starAnim.AddComponent<TweenScale>();
        tween.duration = 1.0f;
        tween.to = this.defaultStarToPos;
        tween.from = this.defaultStarFromPos;
        tween.Play(true);
    }
    /**
     * @brief 注意事項のあるスキルがあるかを判定する
     * @param listEffectView スキルリスト
     * @param releaseTextType 判定する種別
     * @return 注意事項のあるスキルがあればtrue
     */
    private bool isSkillCution = true; //初期化

    /// <summary>
    /// Returns true as soon as one entry reports a caution text of the given type, and false for an
    /// empty list.
    /// </summary>
    private bool IsSkillCution(List<EffectView> listEffectView, EffectView.ReleaseTextType releaseTextType)
    {
        foreach (EffectView effectView in listEffectView)
        {
            if (effectView.IsReleaseText(releaseTextType)) {
                return true;
            }
        }
        return false;
    }

    /**
     * @brief スキル使用上の注意(探検用)
     */
    public void OnClickSkillCautionAlone(GameObject go)
    {
        // Opens the caution dialog for the solo effects.
        this.OnClickSkillCaution(this.listEffectBase, EffectView.ReleaseTextType.Alone);
    }

    /**
     * @brief スキル注意事項を開く(対戦用)
     */
    public void OnClickSkillCautionBattle(GameObject go)
    {
        // Opens the caution dialog for the battle effects.
        this.OnClickSkillCaution(this.listEffectBaseBattle, EffectView.ReleaseTextType.Battle);
    }

    /**
     * @param listEffect お供のEffect
     * @param releaseTextType 表示する種別
     */
    private void OnClickSkillCaution(Dictionary<int, EffectBase> listEffect, EffectView.ReleaseTextType releaseTextType)
    {
        // Opens the SkillCaution dialog as a child of this dialog and passes it the effect list
        // and the type of caution text to show.
        var dialog = DialogController.Open(gameObject, "Cosplay/SkillCaution", false);
        var component = dialog.transform.FindChild(DialogBase.childName).GetComponent<SkillCaution>();
        component.Draw(listEffect, releaseTextType);
    }
}
