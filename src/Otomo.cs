/*
 * Shows a dialog that lists the supporter master rows of one selected rarity, filtered by
 * ownership and skill category, and lets the player open a detail dialog or unlock a supporter
 * with medals or coins. Awake builds per-rarity counts and a per-supporter skill-kind map from
 * master data, restores the sort settings from GamePlayerPrefs and wires the buttons. Start asks
 * the server for lock conditions. When they arrive, viewChange is raised, Update turns that into
 * Refresh, and the ViewSupporterList coroutine rebuilds the grid one card per frame. isRefresh
 * stays false while a reload or rebuild runs, and most click handlers return early until it is
 * true again; isUnlockExe and isSupporterLevel keep unlock and detail actions from overlapping.
 * Update also fades the scroll arrows based on the panel clip offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Api;

/// <summary>
/// Dialog component for the supporter list; subclasses can change the sort defaults, close wiring,
/// sort dialog, default detail tab and status lock through the virtual members.
/// </summary>
public class Otomo : DialogBase
{
	//General
	private GameObject prefabSupporter;
	/// <summary>
	/// Master rows from "supporter_base"; Awake counts them per rarity, and ViewSupporterList
	/// filters them by the "rare" column on every rebuild.
	/// </summary>
	private List<Dictionary<string, string>>	listSupporterBase;			//おともの基本情報
	/// <summary>
	/// Found by name in Awake and left null when no "MenuController" object exists; every use is
	/// null-checked.
	/// </summary>
	private MenuController						menuController;
	
	//Layout
	protected bool viewChange;
	/// <summary>
	/// Set only while OnClickLevel sets up a detail dialog, so that a second detail open cannot
	/// start during that setup.
	/// </summary>
	protected bool isSupporterLevel;
	/// <summary>
	/// True from OnClickUnlock until OtomoUnlockExe finishes its requests; while it is set, Close,
	/// OnClickLevel and a second unlock all return early.
	/// </summary>
	protected bool isUnlockExe;
	/// <summary>
	/// False while lock conditions or the grid are reloading; it is set true only at the end of
	/// ViewSupporterList, and Update's arrow logic and the click handlers do nothing until then.
	/// </summary>
	protected bool isRefresh;
	
	//ScrollView
	private GameObject							uiScrollObject;
	private UIScrollView						uiScrollView;
	private GameObject							arrowPanel;
	private UISprite							uiSpriteArrowLeft;
	private UISprite							uiSpriteArrowRight;
	private GameObject							noneSupporter;
	/// <summary>
	/// Number of cards in the selected grid after the last rebuild; it drives the arrow panel
	/// (shown only above 4) and the right-arrow limit in Update.
	/// </summary>
	private int									enableSupporterCount	= 0;
	
	//Sort
	protected int selectedRare = 1;
	/// <summary>
	/// 0 means no skill filter; values at or above EffectView.GetBattleCategoryIdOver() are also
	/// matched after subtracting that offset.
	/// </summary>
	protected int sortSkillCategory;		//スキルの種類
	protected int sortSkillKind;			//ひとり用かみんな用か
	protected bool sortIsHas;				//所持してるかどうか
	
	//スキルボタンから所持してない場合の表示排除するために使用している
	private Dictionary<string, Dictionary<int, int>> dictSupporterSkillAll = new Dictionary<string, Dictionary<int, int>>();
	
	//Sort.Rare
	private Dictionary<int, GameObject> sortRareList = new Dictionary<int, GameObject>();
	/// <summary>
	/// Background child objects per rarity, filled only for rarities that have at least one master
	/// row; SetSortRare toggles them so only the selected rarity shows its "on" background.
	/// </summary>
	private Dictionary<int, GameObject> sortRareListOn = new Dictionary<int, GameObject>();
	private Dictionary<int, GameObject> sortRareListOff = new Dictionary<int, GameObject>();

	//Sort.Skill
	private UILabel sortLabel1;		//ひとり用かみんな用か
	private UILabel sortLabel3;		//スキルの種類
	private UILabel sortLabel4;		//所持してるかどうか

	//Layout.Supporter
	private Dictionary<string, object> listSupporterCondition = new Dictionary<string, object>();
	/// <summary>
	/// Grid object per rarity, keyed like the sort buttons (1, 2, 3, 4, 9); only the selected grid
	/// is active and receives cards.
	/// </summary>
	private Dictionary<int, GameObject> dictGrid = new Dictionary<int, GameObject>();
	/// <summary>
	/// Position reapplied by ViewScrollResetPosition after a rebuild; Refresh either resets it to
	/// these defaults or stores the current position first.
	/// </summary>
	private Vector3 panelLocalPosition = new Vector3(-340f, -2f, 0f);
	private Vector2 panelClipOffset = new Vector2(340f, 0f);

	//Arrow
	private float														nowPos;			//スクロールポジション
	
	//UnlockButton
	private Dictionary<int, bool> dictSupporterBoxAll= new Dictionary<int, bool>();

	/// <summary>
	/// The three skill keys are written with defaults when missing, so the later unchecked parses
	/// in SetSortSkillParameter always find a value. The rarity is read only when it has been
	/// saved; otherwise it keeps its initial 1.
	/// </summary>
	protected virtual void SetSortDefault(){
		//レア度
		if(GamePlayerPrefs.KeyExists(GamePlayerPrefs.SupporterSortRare))
		{
			selectedRare = Int32.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SupporterSortRare));
		}

		//スキルボタン
		if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortSupporterSkill))
		{
			GamePlayerPrefs.Save(GamePlayerPrefs.SortSupporterSkill, 0.ToString());
		}
		sortSkillCategory = Int32.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterSkill));

		//タブ
		if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortSupporterTab))
		{
			GamePlayerPrefs.Save(GamePlayerPrefs.SortSupporterTab, 0.ToString());
		}
		sortSkillKind = Int32.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterTab));

		//所持表示
		if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortSupporterOnlyHas))
		{
			GamePlayerPrefs.Save(GamePlayerPrefs.SortSupporterOnlyHas, "false");
		}
		sortIsHas = Boolean.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterOnlyHas));
	}

	protected virtual void SetButtonCommon(){
		GameObject buttonClose = gameObject.transform.FindChild("ButtonClose").gameObject;
		UIEventListener.Get(buttonClose).onClick = Close;
	}

	/// <summary>
	/// supporterCnt maps each rarity to its master row count. Example: if no row has rare 9, the SP
	/// button is hidden and no on/off backgrounds are cached for it, so SetSortRare never touches
	/// it. Click handlers are still bound to all five buttons.
	/// </summary>
	private void SetSortButtonRare(Dictionary<int, int> supporterCnt){

		sortRareList[1]		= transform.FindChild("BG/Sort/SortRareN").gameObject;
		sortRareList[2]		= transform.FindChild("BG/Sort/SortRareR").gameObject;
		sortRareList[3]		= transform.FindChild("BG/Sort/SortRareSR").gameObject;
		sortRareList[4]		= transform.FindChild("BG/Sort/SortRareSSR").gameObject;
		sortRareList[9]		= transform.FindChild("BG/Sort/SortRareSP").gameObject;
		foreach(var list in supporterCnt)
		{
			if(sortRareList.ContainsKey(list.Key))
			{
				sortRareListOn[list.Key]	= sortRareList[list.Key].transform.FindChild("BackgroundOn").gameObject;
				sortRareListOff[list.Key]	= sortRareList[list.Key].transform.FindChild("BackgroundOff").gameObject;
			}
		}
		SetSortRare();
		
		//非表示判定
		foreach (var list in sortRareList)
		{
			if(supporterCnt.ContainsKey(list.Key) && supporterCnt[list.Key] > 0)
			{
				list.Value.SetActive(true);
			}
			else
			{
				list.Value.SetActive(false);
			}
		}

		//ソートボタン
		UIEventListener.Get(sortRareList[1]).onClick	= OnClickSortRare1;
		UIEventListener.Get(sortRareList[2]).onClick	= OnClickSortRare2;
		UIEventListener.Get(sortRareList[3]).onClick	= OnClickSortRare3;
		UIEventListener.Get(sortRareList[4]).onClick	= OnClickSortRare4;
		UIEventListener.Get(sortRareList[9]).onClick	= OnClickSortRare9;

	}

	/// <summary>
	/// Caches the three labels that SetSortSkillLabel writes; this must run before SetScrollView,
	/// which calls SetSortSkillLabel.
	/// </summary>
	private void SetSortButtonSkill(){
		GameObject sortChange	= transform.FindChild("BG/Sort/SortChange").gameObject;
		sortLabel1				= transform.FindChild("BG/Sort/Box/Label1").GetComponent<UILabel>();
		sortLabel3				= transform.FindChild("BG/Sort/Box/Label3").GetComponent<UILabel>();
		sortLabel4				= transform.FindChild("BG/Sort/Box/Label4").GetComponent<UILabel>();

		//非表示判定
		sortChange.SetActive(true);
		UIEventListener.Get(sortChange).onClick	= OnClickSortChange;
	}

	/// <summary>
	/// Caches the scroll view, arrow, empty-message and per-rarity grid objects, then fills the
	/// sort labels from the loaded settings.
	/// </summary>
	private void SetScrollView(){

		uiScrollObject	= transform.FindChild("ScrollView").gameObject;
		uiScrollView	= uiScrollObject.GetComponent<UIScrollView>();
		arrowPanel		= transform.FindChild("ArrowPanel").gameObject;
		noneSupporter	= transform.FindChild("BG/NoneSupporter").gameObject;

		GameObject arrowLeft	= transform.FindChild("ArrowPanel/ArrowLeft").gameObject;
		GameObject arrowRight	= transform.FindChild("ArrowPanel/ArrowRight").gameObject;
		uiSpriteArrowLeft		= arrowLeft.GetComponent<UISprite>();
		uiSpriteArrowRight		= arrowRight.GetComponent<UISprite>();

		dictGrid[1]		= transform.FindChild("ScrollView/GridN").gameObject;
		dictGrid[2]		= transform.FindChild("ScrollView/GridR").gameObject;
		dictGrid[3]		= transform.FindChild("ScrollView/GridSR").gameObject;
		dictGrid[4]		= transform.FindChild("ScrollView/GridSSR").gameObject;
		dictGrid[9]		= transform.FindChild("ScrollView/GridSP").gameObject;
		
		SetSortSkillLabel();
	}

	
	protected override void Awake () 
	{
		// Card prefab, instantiated once for each supporter shown in ViewSupporterList.
		prefabSupporter	= Resources.Load<GameObject>("Prefabs/Dialog/Supporter/SupporterStatus");
		listSupporterBase	= GameData.masterData.GetList("supporter_base");
		List<Dictionary<string, string>> listSupporterEffect	= GameData.masterData.GetList("supporter_effect");
		List<Dictionary<string, string>> listEffectBase			= GameData.masterData.GetList("effect_base");

		//レア度
		Dictionary<int, int> supporterCnt	= new Dictionary<int, int>();
		// Each row is read as a SupporterBase through the foreach cast; the resulting counts feed
		// SetSortButtonRare.
		foreach(SupporterBase supporterBase in listSupporterBase)
		{
			if(!supporterCnt.ContainsKey(supporterBase.rare))
			{
				supporterCnt[supporterBase.rare]	= 0;
			}
			supporterCnt[supporterBase.rare] += 1;
		}

		//能力カテゴリーとマスターを紐付け
		Dictionary<int, List<int>> dictEffectAll = new Dictionary<int, List<int>>();
		List<EffectView> list = new List<EffectView>();
		List<int> sortSkill = null;
		// Category ids above this offset are battle variants. Subtracting the offset folds them
		// back, so solo and battle effects share one kind number; an id equal to the offset is
		// kept as it is.
		int createDiff = EffectView.GetBattleCategoryIdOver();
		foreach(EffectBase effectBase in listEffectBase)
		{
			sortSkill = new List<int>();
			list = effectBase.GetListEffectView();
			foreach(EffectView effectView in list)
			{
				int effectKind = effectView.category_id <= createDiff ? effectView.category_id : effectView.category_id - createDiff;
				sortSkill.Add(effectKind);
			}
			// Maps each effect id to its list of kinds; duplicate kinds do no harm because they
			// later become dictionary keys.
			dictEffectAll[(int)effectBase.effect_id] = sortSkill;
		}

		foreach(SupporterEffect supporterEffect in listSupporterEffect)
		{
			//ひとり用
			Dictionary<int, int> dictIsEffect = new Dictionary<int, int>();
			List<int> allSkillArray = supporterEffect.EffectIdList();
			foreach(int effectId in allSkillArray)
			{
				// The lookup is direct, so every effect id listed for a supporter must exist in
				// "effect_base", or a KeyNotFoundException stops Awake.
				foreach(int effectKind in dictEffectAll[effectId])
				{
					dictIsEffect[effectKind] = 1;
				}
			}
			// Only supporters with at least one solo kind get an "_alone" entry; ViewSupporterList
			// treats a missing key as an empty set.
			if(dictIsEffect.Count > 0)
			{
				dictSupporterSkillAll[string.Format("{0}_alone", supporterEffect.character_id)] = dictIsEffect;
			}

			//みんなでラン
			dictIsEffect = new Dictionary<int, int>();
			allSkillArray = supporterEffect.BattleEffectIdList();
			foreach(int effectId in allSkillArray)
			{
				foreach(int effectKind in dictEffectAll[effectId])
				{
					dictIsEffect[effectKind] = 1;
				}
			}
			if(dictIsEffect.Count > 0)
			{
				dictSupporterSkillAll[string.Format("{0}_battle", supporterEffect.character_id)] = dictIsEffect;
			}
		}

		// The order matters: the prefs are loaded before the buttons reflect them, and
		// SetSortButtonSkill caches the labels before SetScrollView writes to them.
		SetSortDefault();
		SetButtonCommon();
		SetSortButtonRare(supporterCnt);
		SetSortButtonSkill();
		SetScrollView();

		// Optional: without this object, reloads and unlocks skip the menu panel updates.
		if(GameObject.Find("MenuController") != null)
		{
			menuController = GameObject.Find("MenuController").GetComponent<MenuController>();
		}

	}

	// Use this for initialization
	protected override void Start () 
	{
		// Nothing is drawn here; the list waits until the server returns the lock conditions.
		CheckOtomoCondition();
	}
	
	// Update is called once per frame
	// 毎回行わなくていい処理はDraw()などから呼んで下さい
	protected override void Update ()
	{
		// viewChange is raised by OtomoUnlockCondition once the conditions arrive; Refresh(false)
		// keeps the current scroll position.
		if(viewChange == true)
		{
			viewChange	= false;
			Refresh(false);
		}
		
		//更新データ読み込みが終わってないので処理をスルーする
		if(isRefresh == false)
		{
			return;
		}

		//リストがまだ画面外になるようなら下記処理はスルーする
		//矢印部分
		nowPos = uiScrollView.panel.clipOffset.x;
		if(nowPos <= 366.0f)
		{
			uiSpriteArrowLeft.alpha = 0.0f;
		}
		else
		{
			uiSpriteArrowLeft.alpha = 1.0f;
		}

		if(nowPos >= 230 * (enableSupporterCount - 4))
		{
			uiSpriteArrowRight.alpha = 0.0f;
		}
		else
		{
			uiSpriteArrowRight.alpha = 1.0f;
		}
	}
	
	
	//おともリロード処理 外部から
	public void Reload(){
		
		//更新データ読み込みが終わってないので処理をスルーする
		if(!isRefresh)
		{
			return;
		}

		//自身の処理を中止
		if(!enabled)
		{
			return;
		}
		// Disabling stops Update until OtomoUnlockCondition sets enabled back to true, and the
		// enabled check above makes repeated calls return until then.
		enabled		= false;
		
		isRefresh= false;

		//パネルの更新などを行う
		if(menuController != null)
		{
			menuController.UserInfoUpdate();
			
			menuController.SetSupporter();
		}

		//おともを表示する
		CheckOtomoCondition();
	}
	
	//おともリロード処理 内部から
	private void Refresh(bool positionDefault=false)
	{
		//余計な描写を消すために一旦ビュー関連をはずす
		ViewScroll(false);
		// Cleared before the rebuild starts, so handlers ignore clicks until ViewSupporterList
		// finishes.
		isRefresh	= false;
		
		// True after a sort change to start from the default position; false keeps the user's
		// current scroll place.
		if(positionDefault)
		{
			panelLocalPosition	= new Vector3(-340f, -2f, 0f);
			panelClipOffset		= new Vector2(340f, 0f);
		}
		else
		{
			panelLocalPosition	= uiScrollObject.transform.localPosition;
			panelClipOffset		= uiScrollView.panel.clipOffset;
		}
		
		//ソートのみ描写する
		SetSortRare();
		//リストの表示
		StartCoroutine("ViewSupporterList");
	}
	
	//閉じる
	public override void Close(GameObject go){
		
		//更新データ読み込みが終わってないので処理をスルーする
		if(!isRefresh)
		{
			return;
		}
		
		//おともリンクの準備ができてないので処理しない
		if(isUnlockExe)
		{
			// An unlock in progress keeps the dialog open so its coroutine can finish.
			return;
		}

		//パネルの更新などを行う
		if(menuController != null)
		{
			menuController.UserInfoUpdate();
			
			menuController.SetSupporter();
		}
		
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}
	
	//おとも詳細
	public void OnClickLevel(SupporterBase supporterBase, bool unlockCondition=false)
	{
		//更新データ読み込みが終わってないので処理をスルーする
		if(!isRefresh)
		{
			return;
		}

		//おともの状態表示が重なる場合はスルー
		if(isSupporterLevel || isUnlockExe || viewChange)
		{
			return;
		}
		
		ViewScroll(false);
		isSupporterLevel	= true;
		// The detail dialog receives Reload and OnClickUnlock, so actions taken there refresh this
		// list or unlock through this dialog.
		GameObject go			= DialogController.Open(gameObject, "Supporter/Otomolevel", false);
		Otomolevel	otomo		= go.transform.FindChild(DialogBase.childName).GetComponent<Otomolevel>();
		otomo.supporterBase		= supporterBase;
		otomo.clickReload		= Reload;
		otomo.clickUnLock		= OnClickUnlock;
		otomo.unlockCondition	= unlockCondition;
		otomo.isUnClickLocked	= IsSupporterSutatusLock();
		otomo.DrawStart(DefaultStatusTab());
		// Cleared in the same call, so the flag covers only the setup above.
		isSupporterLevel = false;
	}
	
	protected virtual Otomolevel.Tab DefaultStatusTab()
	{
		//デフォルトはアロンランのタブから
		return Otomolevel.Tab.Alone;
	}
	
	//おともラインク
	public void OnClickUnlock(SupporterBase supporterBase, bool unlockCondition=false, GameObject go=null)
	{

		//更新データ読み込みが終わってないので処理をスルーする
		if(!isRefresh)
		{
			return;
		}
		
		if(isUnlockExe)
		{
			return;
		}
		isUnlockExe	= true;
		
		// StartCoroutine called with a method name passes a single argument, so the values are
		// packed into one dictionary; the booleans go in as strings and are parsed back in
		// OtomoUnlockExe.
		Dictionary<string, object> unLockInfo	= new Dictionary<string, object>();
		unLockInfo["unlockCondition"]			= unlockCondition.ToString();
		unLockInfo["detailSupporterBase"]		= supporterBase;
		unLockInfo["detailGameObject"]			= go;
		unLockInfo["isOpenDetail"]				= (go != null).ToString();	
		StartCoroutine("OtomoUnlockExe", unLockInfo);
	}
	
	/// <summary>
	/// Runs a master-server check, then a medal or coin request for the supporter id, then copies
	/// balances and the new character into GameData.userData. An error on any request loads the
	/// "Title" scene and ends the coroutine.
	/// </summary>
	private IEnumerator OtomoUnlockExe(Dictionary<string, object> unLockInfo)
	{
		bool unlockCondition	= Boolean.Parse(unLockInfo["unlockCondition"].ToString());
		SupporterBase supporterBase	=	(SupporterBase)unLockInfo["detailSupporterBase"];
		GameObject detailGameObject = (GameObject)unLockInfo["detailGameObject"];
		bool isOpenDetail			= Boolean.Parse(unLockInfo["isOpenDetail"].ToString());
		
		//この時点でマスタデータがあるか確認し、無いやつは弾く
		RequestController req = RequestController.Create(RequestApi.MasterServer);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if(req.error)
		{
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		Dictionary<string, string> dataSet	= new Dictionary<string, string>();
		dataSet.Add("id", supporterBase.character_id.ToString());
		
		// true spends medals and false spends coins; each branch copies back only the balances its
		// response carries.
		if(unlockCondition)
		{
			//条件が指定するならメダルで開放
			req = RequestController.Create(RequestApi.ConsumeMedal, dataSet);
			req.errorDialogParent = gameObject;
			yield return StartCoroutine(req.SendRequest());
			if(req.error)
			{
				SceneLoader.LoadLevel("Title");
				yield break;
			}

			GameData.userData.Set(Api.Key.Medal, req.apiResult["medal"]);
		}
		else
		{
			//それ以外はコインで開放する
			req = RequestController.Create(RequestApi.ConsumeCoinSupporter, dataSet);
			req.errorDialogParent = gameObject;
			yield return StartCoroutine(req.SendRequest());
			if(req.error)
			{
				SceneLoader.LoadLevel("Title");
				yield break;
			}

			GameData.userData.Set(Api.Key.CoinGive, req.apiResult["coin_give"]);
			GameData.userData.Set(Api.Key.CoinPurchase, req.apiResult["coin_purchase"]);
			GameData.userData.Set(Api.Key.CoinSum, req.apiResult["coin_sum"]);
			
		}
		
		// Uses the id and lv from the last response and records num 1, merged into the user's
		// character list by "id".
		Dictionary<string, object> temp	= new Dictionary<string, object>();
		temp.Add("id", req.apiResult["id"].ToString());
		temp.Add("lv", req.apiResult["lv"].ToString());
		temp.Add("num", 1);
		GameData.userData.SetListValue(Api.Key.Character, temp, "id");

		//電池
		BargainStatus.UpdateBargainStatusFromApiResult(req.apiResult);
		
		//パネルの更新などを行う
		if(menuController != null)
		{
			menuController.UserInfoUpdate();
		}
		
		//リロードと共にステータス表示をする事ができるかどうか
		isUnlockExe	= false;
		// isUnlockExe is cleared just above because OnClickLevel returns early while it is set.
		// When the unlock came from a detail dialog, a fresh detail opens with the recomputed
		// condition and the old dialog object is destroyed.
		if(isOpenDetail)
		{
			OnClickLevel(supporterBase, CheckSupporterReleaseCondition(supporterBase));
			Destroy(detailGameObject);
		}
	}
	
	//ロック解除できるかどうか
	private bool CheckSupporterReleaseCondition(SupporterBase sb)
	{
		// True when no conditions are loaded or the supporter has no entry; otherwise it is the
		// stored value parsed as a boolean. Example: with an entry "12" → "False", character 12
		// gives false, while character 13 with no entry gives true.
		return ((listSupporterCondition != null && listSupporterCondition.Count>0) ? (!listSupporterCondition.ContainsKey(sb.character_id.ToString()) || Boolean.Parse(listSupporterCondition[sb.character_id.ToString()].ToString())) : (true));
	}

	/// <summary>
	/// Starts the server check; enabled and viewChange are set when that check finishes.
	/// </summary>
	protected virtual void CheckOtomoCondition()
	{
		viewChange	= false;
		StartCoroutine("OtomoUnlockCondition");
	}

	//おとものロック状態を確認する
	private IEnumerator OtomoUnlockCondition()
	{
		RequestController request = RequestController.Create(RequestApi.GetSupporterCondition);
		request.errorDialogParent = gameObject;
		yield return StartCoroutine(request.SendRequest());
		if(request.error)
		{
			SceneLoader.LoadLevel("Title");
		}
		else
		{
			// Success only raises viewChange; Update performs the redraw on a later frame.
			listSupporterCondition	= (Dictionary<string, object>)request.apiResult["supporter_condition"];
			viewChange	= true;
		}
		
		//おともカードが確認できたら、基本の処理を許可する
		enabled	= true;
	}
	
	//---ここからソート---//
	//List配置レア度ソート
	private void SetSortRare(){
		// Only rarities cached in SetSortButtonRare are iterated, so the sortRareListOn lookup
		// always finds its key.
		foreach (var list in sortRareListOff)
		{
			if(list.Key == selectedRare)
			{
				sortRareListOn[list.Key].SetActive(true);
				list.Value.SetActive(false);
			}
			else
			{
				sortRareListOn[list.Key].SetActive(false);
				list.Value.SetActive(true);
			}
		}
	}

	//ソートボックスの開閉
	public void OnClickViewScroll(){
		// Used as the close delegate of the sort dialog to bring the hidden list back.
		ViewScroll(true);
	}
	
	//スキルボタンの押下
	public void OnClickSortChange(GameObject go)
	{
		//更新データ読み込みが終わってないので処理をスルーする
		if(!isRefresh)
		{
			return;
		}
		ViewScroll(false);
		OpenSortChange();
	}
	
	/// <summary>
	/// The SortChange component is added to the dialog's child at runtime, then given both
	/// callbacks before it draws.
	/// </summary>
	protected virtual void OpenSortChange(){
		GameObject goLarge	= DialogController.Open(gameObject, "SortChange", false);
		goLarge.transform.FindChild(DialogBase.childName).gameObject.AddComponent<SortChange>();
		SortChange obj		= goLarge.transform.FindChild(DialogBase.childName).GetComponent<SortChange>();
		obj.delegateClickClose		= OnClickViewScroll;
		obj.delegateClickRefresh	= OnClickSortClose;
		obj.Draw(SortChange.SortType.Supporter);
	}

	//ソート変更時（※スキル限定推奨、レアリティは再描写しなくていい）
	public void OnClickSortClose()
	{
		// Re-reads the prefs saved by the sort dialog, then rebuilds from the default scroll
		// position.
		SetSortSkillLabel();
		
		//リストの更新
		Refresh(true);
	}

	/// <summary>
	/// Parses without checking that the keys exist; SetSortDefault must already have written any
	/// missing ones.
	/// </summary>
	protected virtual void SetSortSkillParameter()
	{
		sortSkillCategory	= Int32.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterSkill));
		sortSkillKind		= Int32.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterTab));
		sortIsHas			= Boolean.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortSupporterOnlyHas));
	}
	
	private void SetSortSkillLabel()
	{
		SetSortSkillParameter();
		// Kind 1 (SortChange.TabKind.Battle) is labeled as group run, as the filter in
		// ViewSupporterList treats it; any other kind is solo run.
		sortLabel1.text	= sortSkillKind != 1 ? L10n.Get("ひとりでラン") : L10n.Get("みんなでラン");
		// The category id is cast directly to EffectView.Category to get its display name.
		sortLabel3.text	= EffectView.GetCategoryName((EffectView.Category)sortSkillCategory);
		sortLabel4.text	= sortIsHas ? L10n.Get("所持おとものみ表示") : L10n.Get("全おとも表示");
	}

	//---ここからレアリティボタン押下---//
	public void OnClickSortRare1(GameObject go){ SortRare(1); }
	public void OnClickSortRare2(GameObject go){ SortRare(2); }
	public void OnClickSortRare3(GameObject go){ SortRare(3); }
	public void OnClickSortRare4(GameObject go){ SortRare(4); }
	public void OnClickSortRare9(GameObject go){ SortRare(9); }

	/// <summary>
	/// Ignored while reloading or when the rarity is already selected, so repeated taps neither
	/// replay the voice nor rebuild.
	/// </summary>
	private void SortRare(int rare)
	{
		//更新データ読み込みが終わってないので処理をスルーする
		if(!isRefresh)
		{
			return;
		}
		
		if(selectedRare == rare)
		{
			return;
		}
		selectedRare	= rare;

		if(rare == 9) AudioUtil.PlaySingleVoice(AudioUtil.Words.Special);
		if(rare == 4){ AudioUtil.PlaySingleVoice(AudioUtil.Words.SSRare); }
		if(rare == 3){ AudioUtil.PlaySingleVoice(AudioUtil.Words.SRare); }
		if(rare == 2){ AudioUtil.PlaySingleVoice(AudioUtil.Words.Rare); }
		if(rare == 1){ AudioUtil.PlaySingleVoice(AudioUtil.Words.Normal); }

		// Saved before the rebuild, so the stored rarity is restored by SetSortDefault the next
		// time the dialog is created.
		SaveSortRare();
		Refresh(true);
	}

	protected virtual void SaveSortRare()
	{
		GamePlayerPrefs.Save(GamePlayerPrefs.SupporterSortRare, selectedRare.ToString());
	}
	
	/// <summary>
	/// Clears every grid and activates only the selected rarity's grid. It then instantiates one
	/// card per supporter that passes the ownership and skill filters, yielding a frame after each
	/// card. Once every card is placed, or the loop stops early because viewChange was raised, it
	/// sizes the scroll view from the card count and sets isRefresh.
	/// </summary>
	private IEnumerator ViewSupporterList(){
		
		foreach (var grid in dictGrid)
		{
			grid.Value.SetActive(grid.Key == selectedRare);
			for (int i = grid.Value.transform.childCount - 1; i >= 0; i--)
			{
				GameObject child = grid.Value.transform.GetChild(i).gameObject;
				// Detaching first matters because Destroy takes effect later in the frame;
				// otherwise the child would still count in childCount, which sets
				// enableSupporterCount below.
				child.transform.parent = null;
				Destroy(child);
			}
		}
		
		GameObject instance;
		Vector3 prefabScale;
		Vector3 instanceScale;
		Quaternion instanceRotation;

		//おともが所持しているかどうか
		List<Dictionary<string, string>> list	= listSupporterBase.Where(d => StringExtensions.ToInt(d["rare"]) == selectedRare).ToList();
		
		//絞り込んだ結果判定
		enableSupporterCount	= 0;
		foreach (SupporterBase supporterBase in list)
		{
			// Stops adding cards once a reload has been flagged; the finishing steps below still
			// run.
			if(viewChange == true)
			{
				break;
			}
			
			//フィルター操作
			if(sortIsHas && !GameData.userData.charaList.Contains(supporterBase.character_id))
			{
				continue;
			}

			//スキル操作
			if(sortSkillCategory >= 1)
			{
				string stringSelectedCategory;
				if(sortSkillCategory >= EffectView.GetBattleCategoryIdOver())
				{
					stringSelectedCategory = string.Format("{0}_battle", (sortSkillCategory - EffectView.GetBattleCategoryIdOver()));
				}
				else
				{
					stringSelectedCategory = string.Format("{0}_alone", sortSkillCategory);
				}

				// The skill map key uses "battle" only when the kind filter is 1 (TabKind.Battle);
				// every other value checks the solo effects. A companion with no effects of that
				// kind gets an empty map and is skipped.
				Dictionary<int, int> dictSelecctedCategory = dictSupporterSkillAll.ContainsKey(string.Format("{0}_{1}", supporterBase.character_id, (sortSkillKind == 1 ? "battle" : "alone"))) ? dictSupporterSkillAll[string.Format("{0}_{1}", supporterBase.character_id, (sortSkillKind == 1 ? "battle" : "alone"))] : new Dictionary<int, int>();
				// Example: with the solo kind filter and category 3, a supporter whose "_alone"
				// set contains 3 is kept. A category of offset + 3 also matches kind 3, because
				// Awake stored battle kinds folded by the offset.
				if(!dictSelecctedCategory.ContainsKey(sortSkillCategory) && !(sortSkillCategory >= EffectView.GetBattleCategoryIdOver() && dictSelecctedCategory.ContainsKey((sortSkillCategory - EffectView.GetBattleCategoryIdOver()))))
				{
					continue;
				}
			}

			prefabScale		= prefabSupporter.transform.localScale;
			instance		= (GameObject)Instantiate(prefabSupporter);
			instanceScale	= instance.transform.localScale;
			instanceRotation= instance.transform.localRotation;

			Vector3 checkSize		= prefabScale;
			Quaternion checkRotate	= prefabSupporter.transform.localRotation;
			// When the instance's scale differs from the prefab's, the per-axis ratio is used; for
			// example, prefab 2 and instance 4 give 0.5.
			if(prefabScale != instanceScale)
			{
				checkSize	= new Vector3(prefabScale.x/instanceScale.x, prefabScale.y/instanceScale.y, prefabScale.z/instanceScale.z);
			}
			if(!Equals(checkRotate, instanceRotation))
			{
				checkRotate	= Quaternion.Slerp(instanceRotation, checkRotate, 1f);
			}

			// Parenting to the selected grid comes before the local transform is set, so these
			// values are relative to the grid.
			instance.transform.parent				= dictGrid[selectedRare].transform;
			instance.transform.localScale			= checkSize;
			instance.transform.localRotation		= checkRotate;
			instance.transform.localPosition		= new Vector3(0f, 0f, 0f);
			SupporterStatus supporterStatus			= instance.GetComponent<SupporterStatus>();

			supporterStatus.supporterBase	= supporterBase;
			// Passes this dialog along with the release condition and whether the user owns the
			// character.
			supporterStatus.Draw(false, this, CheckSupporterReleaseCondition(supporterBase), GameData.userData.charaList.Contains(supporterBase.character_id));

				// Yields once per card, spreading instantiation across frames.
				yield return null;
		}

		//リストに要素があるならスクロールビュー関連を有効にする
		enableSupporterCount	= dictGrid[selectedRare].transform.childCount;
		if(enableSupporterCount > 0)
		{
			// After reset and Reposition, the stored position is reapplied, so Refresh(false)
			// keeps the user's place and Refresh(true) returns to the default.
			ViewScrollResetPosition();
			dictGrid[selectedRare].GetComponent<UIGrid>().Reposition();
			uiScrollView.enabled	= true;
		}
		else
		{
			uiScrollView.enabled	= false;
		}
		ViewScrollAlpha(enableSupporterCount > 0);

		//アローパネル配置
		ViewScroll(true);
		// The empty-state message shows only when no card passed the filters.
		noneSupporter.SetActive(enableSupporterCount <= 0);

		//おとも絞り込みが終了したので描写スタート
		isRefresh	= true;
		yield break;
	}

	/// <summary>
	/// The base version returns false; the result goes to the detail dialog's isUnClickLocked.
	/// </summary>
	protected virtual bool IsSupporterSutatusLock(){
		return false;
	}
	//アロープレートを表示できるかどうか（※おともが4個以下なら表示しない)
	private bool IsArrowPanal(){
		return enableSupporterCount > 4;
	}
	private void ViewScroll(bool isView)
	{
		uiScrollObject.SetActive(isView);
		// This reduces to isView && IsArrowPanal(): the arrows show only together with the list
		// and only for more than 4 cards.
		arrowPanel.SetActive(isView ? isView && IsArrowPanal() : isView);
	}
	private void ViewScrollResetPosition()
	{
		// ResetPosition runs first, and its result is then overridden by the stored position and
		// clip offset.
		uiScrollView.ResetPosition();
		uiScrollObject.transform.localPosition	= panelLocalPosition;
		uiScrollView.panel.clipOffset			= panelClipOffset;
	}
	private void ViewScrollAlpha(bool isView)
	{
		// Zero alpha hides both panels when the grid is empty while leaving them active.
		uiScrollObject.GetComponent<UIPanel>().alpha	= isView ? 1f : 0f;
		arrowPanel.GetComponent<UIPanel>().alpha		= isView ? 1f : 0f;
	}


}
