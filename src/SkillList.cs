/*
 * Lists one character's support skills in rarity grids, filtered by a rarity tab and an owned-only
 * toggle. Both filters are stored per character in GamePlayerPrefs. The caller sets adultBase and
 * the prefabs, then calls Draw. Draw creates the status panel, then Initialize loads master and
 * user data, wires buttons, restores the filters and starts the ViewList coroutine. While ViewList
 * rebuilds rows, isRefresh makes Update, SetEquip and the filter handlers return early. A row tap
 * opens SkillDetail through Show. Equipping updates equip flags and the yell-seat store, then
 * calls SetApiData. Closing the detail calls Refresh, which rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillList : DialogBase
{
	/// <summary>戦士情報</summary>
	public GameObject otonaStatusPrefab;
	/// <summary>スキル情報</summary>
	public GameObject skillBasePrefab;
	/// <summary>戦士データ</summary>
	public AdultBase adultBase;

	/// <summary>
	/// Invoked by Close only when it is not null.
	/// </summary>
	public DelegateOnClickSkillListClose onClickSkillListClose = null;
	public DelegateRefreshYellList refreshYellList = null;

	/// <summary>戦士情報</summary>
	private OtonaStatus otonaStatus;
	/// <summary>キャラクター位置</summary>
	public Vector3 pos = new Vector3(-340, 20, 0);

	/// <summary>おうえんスキル所持一覧データ</summary>
	List<Dictionary<string, string>> adultEffect = new List<Dictionary<string, string>>();
	/// <summary>ユーザが持つオトナスキル一覧</summary>
	List<Dictionary<string, object>> listUserAdultEffect = new List<Dictionary<string, object>>();

	/// <summary>スキルレアリティ毎のGrid</summary>
	Dictionary<int, GameObject> dictGrid = new Dictionary<int, GameObject>();

	GameObject uiScrollObject;
	GameObject arrowPanel;
	
	UISprite uiSpriteArrowTop;
	UISprite uiSpriteArrowBottom;
	UIScrollView uiScrollView;
	UILabel labelSkillAmount;

	/// <summary>描画の処理中だけフラグON</summary>
	private bool isRefresh = true;

	/// <summary>選択したレアリティ</summary>
	private int selectedRare = 1;
	/// <summary>並び変えに使用するレア度ボタン</summary>
	private Dictionary<int, GameObject> sortRareList = new Dictionary<int, GameObject>();
	/// <summary>ソートに使用するスプライト（ON時）</summary>
	private Dictionary<int, GameObject> sortRareListOn = new Dictionary<int, GameObject>();
	/// <summary>ソートに使用するスプライト（OFF時）</summary>
	private Dictionary<int, GameObject> sortRareListOff = new Dictionary<int, GameObject>();

	/// <summary>習得済のみ表示するか</summary>
	private bool sortIsHas = true;
	/// <summary>ソートに使用するスプライト（ON時）</summary>
	private GameObject uiSortHas;
	/// <summary>ソートに使用するスプライト（OFF時）</summary>
	private GameObject uiSortNotHas;

	GameObject noneAdult;

	/// <summary>
	/// Total rows built by the last ViewList across all five grids; Update and IsArrowPanal read
	/// it.
	/// </summary>
	int enableAdultCount;
	/// <summary>
	/// Vertical clip offset of the scroll panel, refreshed every frame by Update.
	/// </summary>
	private float nowPos;

	// 一時的に記録する
	private Dictionary<int, bool> dictViewBoxAll = new Dictionary<int, bool>();

	/// <summary>
	/// Only the fixed notice text is set here; everything else waits for Draw.
	/// </summary>
	protected override void Awake()
	{
		// 尚、説明
		UILabel label = transform.FindChild ("BG/Label").GetComponent<UILabel>();
		label.text = L10n.Get ("※おうえんスキルが、コスプレ・おともスキルと同一の場合、効果が高い方が有効となります。");
	}

	/// <summary>
	/// デフォルトのソート値をセット
	/// </summary>
	private void SetDefaultSort()
	{
		// キャラ毎にソート情報を記録しておく
		string sortAdultRare = GamePlayerPrefs.SortAdultRare1000;
		// The first key pair is the default for any character id not matched in the switch below.
		string sortAdultOnlyHas = GamePlayerPrefs.SortAdultOnlyHas1000;
		switch (adultBase.adult_id)
		{
		case AdultBase.AdultChara.Misae:
			sortAdultRare = GamePlayerPrefs.SortAdultRare2000;
			sortAdultOnlyHas = GamePlayerPrefs.SortAdultOnlyHas2000;
			break;
		case AdultBase.AdultChara.ActionK:
			sortAdultRare = GamePlayerPrefs.SortAdultRare3000;
			sortAdultOnlyHas = GamePlayerPrefs.SortAdultOnlyHas3000;
			break;
		}
		// レアリティ
		if (!GamePlayerPrefs.KeyExists (sortAdultRare))
		{
			// A missing key is written with a default before it is read, so the Parse calls below
			// always get a stored value.
			GamePlayerPrefs.Save (sortAdultRare, "1");
		}
		this.selectedRare = int.Parse(GamePlayerPrefs.Get (sortAdultRare));

		// 非所持スキルを表示するか
		if (!GamePlayerPrefs.KeyExists (sortAdultOnlyHas))
		{
			GamePlayerPrefs.Save (sortAdultOnlyHas, "true");
		}
		this.sortIsHas = bool.Parse(GamePlayerPrefs.Get (sortAdultOnlyHas));
	}

	/// <summary>
	/// ソート値を保存
	/// </summary>
	private void SaveSort()
	{
		// キャラ毎にソート情報を記録しておく
		string sortAdultRare = GamePlayerPrefs.SortAdultRare1000;
		string sortAdultOnlyHas = GamePlayerPrefs.SortAdultOnlyHas1000;
		// This key choice must match SetDefaultSort, or saved filters would not be read back for
		// that character.
		switch (adultBase.adult_id)
		{
		case AdultBase.AdultChara.Misae:
			sortAdultRare = GamePlayerPrefs.SortAdultRare2000;
			sortAdultOnlyHas = GamePlayerPrefs.SortAdultOnlyHas2000;
			break;
		case AdultBase.AdultChara.ActionK:
			sortAdultRare = GamePlayerPrefs.SortAdultRare3000;
			sortAdultOnlyHas = GamePlayerPrefs.SortAdultOnlyHas3000;
			break;
		}
		// レアリティ
		GamePlayerPrefs.Save (sortAdultRare, this.selectedRare.ToString());

		// 非所持スキルを表示するか
		GamePlayerPrefs.Save (sortAdultOnlyHas, this.sortIsHas ? "true" : "false");
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize()
	{
		// 閉じるボタン
		GameObject buttonClose = transform.FindChild ("BG/ButtonClose").gameObject;
		// Initialize is reached through Draw, so the close button is wired only after Draw runs.
		UIEventListener.Get(buttonClose).onClick = Close;

		// おうえんスキル一覧データ
		List<Dictionary<string, string>> adultEffects = GameData.masterData.GetList ("adult_effect");
		// Master rows are kept only for this character; adult_id is compared as an int.
		this.adultEffect = adultEffects.FindAll(d => StringExtensions.ToInt(d["adult_id"]) == (int)this.adultBase.adult_id);
		// 現状取得しているおうえんスキル一覧データ
		List<Dictionary<string, object>> userAdultEffects = GameData.userData.GetList (Api.Key.AdultCharacter);
		// Owned rows are filtered the same way; their count is the numerator of the amount label.
		this.listUserAdultEffect = userAdultEffects.FindAll(d => ObjectExtensions.ToInt(d["adult_id"]) == (int)this.adultBase.adult_id);
		uiScrollObject = transform.FindChild ("BG/ScrollView").gameObject;
		uiScrollView = transform.FindChild ("BG/ScrollView").GetComponent<UIScrollView>();
		labelSkillAmount = transform.FindChild ("BG/Amount/Detail").GetComponent<UILabel>();
		arrowPanel = transform.FindChild ("BG/ArrowPanel").gameObject;
		GameObject arrowTop = arrowPanel.transform.FindChild("ArrowTop").gameObject;
		GameObject arrowBottom = arrowPanel.transform.FindChild("ArrowBottom").gameObject;
		uiSpriteArrowTop = arrowTop.GetComponent<UISprite>();
		uiSpriteArrowBottom = arrowBottom.GetComponent<UISprite>();

		// おうえんスキル所持数
		labelSkillAmount.text = string.Format ("{0}/{1}"
		                                       , this.listUserAdultEffect.Count.ToString()
		                                       , this.adultEffect.Count.ToString());

		// おうえんスキルレア度一覧を取得するため、おうえんスキルのレア度枚数を格納するためのディクショナリー
		Dictionary<int, int> raredDictionary = new Dictionary<int, int>();
		// おうえんスキルのレア度「計算」
		foreach (AdultEffect item in adultEffects) {
			// 未解放のスキルは除く
			if (item.released == 0){ continue; }

			// キーが既に登録済みかチェック
			if (!raredDictionary.ContainsKey(item.rare)) {
				// 登録されてなければ新規登録
				raredDictionary[item.rare] = 0;
			}
			// カウントアップ
			raredDictionary[item.rare]++;
		}

		// Tabs exist only for rarities 1 to 4. Rarity 9 has a grid below but no tab here.
		noneAdult = transform.FindChild ("BG/NoneAdult").gameObject;

		sortRareList [1] = transform.FindChild ("BG/Sort/SortRareN").gameObject;
		sortRareList [2] = transform.FindChild ("BG/Sort/SortRareR").gameObject;
		sortRareList [3] = transform.FindChild ("BG/Sort/SortRareSR").gameObject;
		sortRareList [4] = transform.FindChild ("BG/Sort/SortRareSSR").gameObject;

		// レアリティのoff画像/on画像を取得
		foreach(KeyValuePair<int, int> item in raredDictionary)
		{
			// A rarity counted above but lacking a tab key is skipped. Only rarities with at least
			// one released skill get On/Off entries, and SetSortRare toggles only those.
			if (sortRareList.ContainsKey(item.Key))
			{
				sortRareListOn[item.Key] = sortRareList[item.Key].transform.FindChild("BackgroundOn").gameObject;
				sortRareListOff[item.Key] = sortRareList[item.Key].transform.FindChild("BackgroundOff").gameObject;
			}
		}

		// おうえんスキルが存在するレアリティ分、タブを表示する
		foreach (KeyValuePair<int, int> item in raredDictionary)
		{
			if (sortRareList.ContainsKey(item.Key))
			{
				// A tab is activated only for a rarity with released skills; other tabs keep the
				// state they had in the prefab.
				sortRareList[item.Key].SetActive(true);
			}
		}
		
		// ソートのレアリティ押下イベントを追加する
		UIEventListener.Get (this.sortRareList[1]).onClick = OnClickSortRare1;
		UIEventListener.Get (this.sortRareList[2]).onClick = OnClickSortRare2;
		UIEventListener.Get (this.sortRareList[3]).onClick = OnClickSortRare3;
		UIEventListener.Get (this.sortRareList[4]).onClick = OnClickSortRare4;

		// 習得済 or すべて
		GameObject uiTorF = transform.FindChild ("BG/Sort/SortHave").gameObject;
		uiSortHas = uiTorF.transform.FindChild ("Background").gameObject;
		uiSortNotHas = uiTorF.transform.FindChild ("BackgroundOff").gameObject;
		UIEventListener.Get (uiTorF).onClick = OnClickSortHave;

		// ViewList looks up dictGrid by each row's rare value, so every listed skill's rare must
		// be one of these five keys, or the lookup throws.
		dictGrid[1] = transform.FindChild ("BG/ScrollView/GridN").gameObject;
		dictGrid[2] = transform.FindChild ("BG/ScrollView/GridR").gameObject;
		dictGrid[3] = transform.FindChild ("BG/ScrollView/GridSR").gameObject;
		dictGrid[4] = transform.FindChild ("BG/ScrollView/GridSSR").gameObject;
		dictGrid[9] = transform.FindChild ("BG/ScrollView/GridSP").gameObject;

		// 初期の並び順をセット
		this.SetDefaultSort();
		// SetDefaultSort must come first, because SetSortRare, SetSortHave and ViewList all read
		// selectedRare and sortIsHas.
		this.SetSortRare ();
		this.SetSortHave();

		// スキル描画
		ViewSkill ();
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public override void Close(GameObject go)
	{
		if (this.onClickSkillListClose != null)
		{
			// The close callback runs before the voice and the base close.
			this.onClickSkillListClose();
		}

		// ボイス再生
		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);

		base.Close (go);
	}

	/// <summary>
	/// 描画.
	/// </summary>
	public void Draw()
	{
		// 戦士ステータスの表示.
		GameObject obj = (GameObject)Instantiate(otonaStatusPrefab);
		// The panel is parented first, then its local position, scale and rotation are reset, so
		// it sits at pos within this dialog.
		obj.transform.parent = transform;
		obj.transform.localPosition = pos;
		obj.transform.localScale = new Vector3(1, 1, 1);
		obj.transform.localRotation = Quaternion.identity;

		otonaStatus = obj.GetComponent<OtonaStatus>();
		otonaStatus.adultBase = adultBase;
		otonaStatus.isSeatSitDown = false;
		otonaStatus.isOpenSkillList = false;
		otonaStatus.Draw();

		// Every Draw call instantiates another status panel before initializing.
		Initialize();
	}

	/// <summary>
	/// スキル一覧.
	/// </summary>
	void ViewSkill()
	{
		// The coroutine is started by name; every Refresh starts a new run.
		StartCoroutine ("ViewList");
	}

	protected override void Update()
	{
		// isRefresh starts true, so Update does nothing until the first ViewList has finished.
		// Until then the scroll view and arrow sprites it reads may not be assigned yet.
		if (this.isRefresh)
		{
			return;
		}

		nowPos = uiScrollView.panel.clipOffset.y;

		// 上部矢印の見せる/見せない判定
		if(nowPos >= -5)
		{
			uiSpriteArrowTop.alpha = 0;
		}
		else
		{
			uiSpriteArrowTop.alpha = 1;
		}
		// The bottom threshold scales with the row count. For example, 10 rows give -70, so the
		// bottom arrow hides once the offset reaches -70 or below.
		if(nowPos <= -7 * enableAdultCount)
		{
			uiSpriteArrowBottom.alpha = 0;
		}
		else
		{
			uiSpriteArrowBottom.alpha = 1;
		}
	}

	/// <summary>
	/// おうえんスキルを装備する.
	/// </summary>
	public void SetEquip(AdultEffect adultEffect)
	{
		// Equip requests arriving during a rebuild are dropped.
		if (this.isRefresh)
		{
			return;
		}

		// 現状取得しているおうえんスキル一覧データ
		List<Dictionary<string, object>> userAdultEffects = GameData.userData.GetList (Api.Key.AdultCharacter);
		// 現在一覧が表示されているキャラクターのスキルのみ
		List<Dictionary<string, object>> thisAdultSkill = userAdultEffects.FindAll(
			d => ObjectExtensions.ToInt(d["adult_id"]) == (int)this.adultBase.adult_id);
		Dictionary<string, object> changeAdultEffect = new Dictionary<string, object>();
		foreach(Dictionary<string, object> row in thisAdultSkill)
		{
			// The matching row gets equip 1, and any other equipped row of this character is reset
			// to 0. Each change is written back with SetListValue, keyed on adult_id and item_id.
			if(ObjectExtensions.ToInt(row["adult_id"]) == adultEffect.adult_id && ObjectExtensions.ToInt(row["item_id"]) == adultEffect.item_id)
			{
				row["equip"] = 1;
				GameData.userData.SetListValue(Api.Key.AdultCharacter, row, "adult_id", "item_id");
				changeAdultEffect = row;
			}
			else if(ObjectExtensions.ToInt(row["equip"]) != 0)
			{
				row["equip"] = 0;
				GameData.userData.SetListValue(Api.Key.AdultCharacter, row, "adult_id", "item_id");
			}
		}
		// おうえんスキルに関して、汎用TAP（開放順序が固定ではないTAP）リストも更新する
		if (changeAdultEffect.Count > 0)
		{
			// The first released, active yell seat for this character takes the new skill's
			// adult_id, item_id and level. The loop then breaks, so at most one seat changes.
			Dictionary<string, object> additionalStore = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.YellSeat];
			Dictionary<string, object> changeSkill = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> item in additionalStore)
			{
				AdultSeat thisAdult = new AdultSeat ((Dictionary<string, object>)item.Value);
				if (thisAdult.IsReleased ()
					&& thisAdult.IsActived ()
					&& thisAdult.adult_id == this.adultBase.adult_id)
				{
					// 当該TAPのみオトナキャラ・TAPのレベルを変更する
					changeSkill = (Dictionary<string, object>)item.Value;
					changeSkill ["adult_id"] = changeAdultEffect ["adult_id"];
					changeSkill ["item_id"] = changeAdultEffect ["item_id"];
					changeSkill ["level"] = changeAdultEffect ["lv"];
					// 更新
					additionalStore[StringExtensions.ToInt(item.Key).ToString()] = changeSkill;
					GameData.userData.additionalStore[Api.Key.YellSeat] = additionalStore;
					// 変更は1TAPのみ
					break;
				}
			}
			// This runs only when an owned row matched the equipped skill.
			UserAdultData.SetApiData ();
		}
	}

	/// <summary>
	/// スキル詳細を開く. 閉じるとRefreshで一覧を描き直す.
	/// </summary>
	void Show(AdultEffect adultEffect)
	{
		// The detail dialog gets a null userAdultEffect when the skill is not owned, and its Draw
		// uses that to choose the not-owned layout. Its equip and close callbacks lead back to
		// SetEquip and Refresh here.
		SkillDetail skillDetail = DialogController.Open(gameObject, "Yell/SkillDetail", false).transform.FindChild(DialogBase.childName).GetComponent<SkillDetail>();
		skillDetail.adultEffect = adultEffect;
		skillDetail.userAdultEffect = GameData.userData.GetList(Api.Key.AdultCharacter).Find(d => ObjectExtensions.ToInt(d["adult_id"]) == adultEffect.adult_id && ObjectExtensions.ToInt(d["item_id"]) == adultEffect.item_id);
		skillDetail.onClickSetEquip = SetEquip;
		skillDetail.onClickRefresh = Refresh;
		skillDetail.Draw();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public void Refresh()
	{
		// otonaStatus is assigned by Draw, so Refresh needs Draw to have run first.
		otonaStatus.Refresh();
		this.ViewSkill ();
	}

	/// <summary>
	/// ソート1
	/// </summary>
	public void OnClickSortRare1(GameObject go)
	{
		this.SortRare (1);
	}
	/// <summary>
	/// ソート2
	/// </summary>
	public void OnClickSortRare2(GameObject go)
	{
		this.SortRare (2);
	}
	/// <summary>
	/// ソート3
	/// </summary>
	public void OnClickSortRare3(GameObject go)
	{
		this.SortRare (3);
	}
	/// <summary>
	/// ソート4
	/// </summary>
	public void OnClickSortRare4(GameObject go)
	{
		this.SortRare (4);
	}
	/// <summary>
	/// ソート
	/// </summary>
	/// <param name="rare"></param>
	private void SortRare(int rare)
	{
		// Clicks during a rebuild are ignored.
		if (this.isRefresh)
		{
			return;
		}

		// 同じレアリティの再クリックは処理しない
		if (this.selectedRare == rare)
		{
			// Clicking the selected rarity again does nothing, so there is no voice, save or
			// rebuild.
			return;
		}

		this.selectedRare = rare;

		// ボイス再生
		switch (rare)
		{
		case 9:	// 30.特殊なスキル絞り込みにした時
			AudioUtil.PlaySingleVoice(AudioUtil.Words.Special);
			break;
		case 4:	// 31.SSレアスキル絞り込みにした時
			AudioUtil.PlaySingleVoice(AudioUtil.Words.SSRare);
			break;
		case 3:	// 32.Sレアスキル絞り込みにした時
			AudioUtil.PlaySingleVoice(AudioUtil.Words.SRare);
			break;
		case 2:	// 33.Rレア絞り込みにした時
			AudioUtil.PlaySingleVoice(AudioUtil.Words.Rare);
			break;
		case 1:	// 34.ノーマル絞り込みにした時
			AudioUtil.PlaySingleVoice(AudioUtil.Words.Normal);
			break;
		}

		// ソートを保存
		this.SaveSort ();
		// レア度のオン/オフ
		this.SetSortRare ();
		// 更新
		Refresh ();
	}

	/// <summary>
	/// ソートをONにするレア度
	/// </summary>
	private void SetSortRare()
	{
		// Only rarities registered in Initialize are visited. If selectedRare has no released
		// skills, every visited tab shows its Off state.
		foreach(KeyValuePair<int, GameObject> item in sortRareListOff)
		{
			if (item.Key == this.selectedRare)
			{
				this.sortRareListOn[item.Key].SetActive(true);
				item.Value.SetActive(false);
			}
			else
			{
				this.sortRareListOn[item.Key].SetActive(false);
				item.Value.SetActive(true);
			}
		}
	}

	/// <summary>
	/// ソート習得済
	/// </summary>
	public void OnClickSortHave(GameObject go)
	{
		this.SortHave ();
	}
	/// <summary>
	/// ソート
	/// </summary>
	private void SortHave()
	{
		if (this.isRefresh)
		{
			return;
		}

		// 反転
		this.sortIsHas = this.sortIsHas ? false : true;

		// ソートを保存
		this.SaveSort ();
		// 習得・すべて表示のオン/オフ
		this.SetSortHave();
		// 更新
		this.Refresh ();
	}

	/// <summary>
	/// ソート習得済
	/// </summary>
	private void SetSortHave()
	{
		// Exactly one of the two sprites is active, following sortIsHas.
		if (this.sortIsHas)
		{
			this.uiSortHas.SetActive(true);
			this.uiSortNotHas.SetActive(false);
		}
		else
		{
			this.uiSortNotHas.SetActive(true);
			this.uiSortHas.SetActive(false);
		}
	}

	/// <summary>
	/// 一覧表示.
	/// </summary>
	IEnumerator ViewList()
	{
		// The lock is set first, so handlers stay blocked until the new rows exist.
		this.isRefresh = true;

		foreach(KeyValuePair<int,GameObject> grid in dictGrid)
		{
			dictViewBoxAll[grid.Key] = false;

			// 表示済のスキルを削除
			foreach (Transform child in grid.Value.transform)
			{
				Destroy(child.gameObject);
			}

			// アクティブ化する
			grid.Value.SetActive(true);
		}
		// Unity's Destroy completes at the end of the frame. Waiting one frame keeps old children
		// out of the childCount used later.
		yield return null;

		// 獲得済のスキル一覧を取り直す
		this.listUserAdultEffect = GameData.userData.GetList (Api.Key.AdultCharacter).FindAll(d => ObjectExtensions.ToInt(d["adult_id"]) == (int)this.adultBase.adult_id);

		// 選択中のレアリティのスキルのみ
		List<Dictionary<string, string>> viewAdultEffect = this.adultEffect.FindAll(d => StringExtensions.ToInt(d["rare"]) == this.selectedRare);

		// Each master row is matched to an owned row by item_id within this character; a null
		// result means the skill is not owned.
		foreach(AdultEffect adultEffect in viewAdultEffect)
		{
			// 獲得済のスキルにレベル・装備情報を付加する
			Dictionary<string, object> ownedAdultEffect = this.listUserAdultEffect.Find(d => ObjectExtensions.ToInt(d["item_id"]) == adultEffect.item_id);

			// 習得済のみ表示の場合、未所持のスキルは除く
			if (this.sortIsHas && ownedAdultEffect == null)
			{
				// Unowned skills are skipped only while the owned-only filter is on. Otherwise
				// they are built with a null owned row.
				continue;
			}

			// 対象グリッドを取得
			GameObject grid = dictGrid [adultEffect.rare];

			var skill = (GameObject)Instantiate (skillBasePrefab);
			// Rows go into the grid for their own rarity, and the scale and rotation are reset
			// after parenting.
			skill.transform.parent = grid.transform;
			skill.transform.localScale = new Vector3 (1, 1, 1);
			skill.transform.localRotation = Quaternion.identity;

			SkillBase skillBase = skill.GetComponent<SkillBase> ();
			skillBase.adultEffect = adultEffect;
			skillBase.ownedAdultEffect = ownedAdultEffect;
			// The row's detail action opens SkillDetail, and its select action equips directly.
			skillBase.onClickDetail = Show;
			skillBase.onClickSelectSkill = SetEquip;
			
			skillBase.Draw ();

			// A tap anywhere on the row calls SelectSkill.
			UIEventListener.Get (skill).onClick = skillBase.SelectSkill;
		}
			
		// Enabling each UIGrid makes it lay out the rows that were just added.
		foreach(KeyValuePair<int,GameObject> grid in dictGrid)
		{
			// 再配置
			grid.Value.GetComponent<UIGrid>().enabled = true;
		}
		
		// The lock is released before counting rows, so Update starts running again from here.
		this.isRefresh = false;
		// Rows are built only for selectedRare, so in practice this count comes from one grid. For
		// example, 5 rows in GridR with the R filter gives 5.
		enableAdultCount = dictGrid[1].transform.childCount + dictGrid[2].transform.childCount + dictGrid[3].transform.childCount + dictGrid[4].transform.childCount + dictGrid[9].transform.childCount;
		
		// 該当のメッセージがない場合は表示
		if(enableAdultCount == 0)
		{
			noneAdult.SetActive(true);
		}
		else
		{
			noneAdult.SetActive(false);
		}
		
		// With zero rows, the scroll view and arrows are hidden and the empty message is shown
		// instead.
		ViewScroll(enableAdultCount != 0);
		
		// The amount label uses the owned list fetched again above, so it includes skills gained
		// since Initialize.
		labelSkillAmount.text = string.Format ("{0}/{1}"
		                                                       , this.listUserAdultEffect.Count.ToString()
		                                                       , this.adultEffect.Count.ToString());

		yield return null;
	}
	private bool IsArrowPanal()
	{
		// Arrows appear only when there are more than three rows.
		return enableAdultCount > 3;
	}
	
	public void ViewScroll(bool isView)
	{
		uiScrollView.gameObject.SetActive(isView);
		// The arrow panel is active only when isView is true and there are more than three rows.
		// For example, 3 rows hide it and 4 rows show it.
		arrowPanel.SetActive(isView ? (isView && IsArrowPanal()) : isView);
	}

	private void ViewScrollResetPosition()
	{
		uiScrollView.ResetPosition();
	}

	private void ViewScrollAlpha(bool isView)
	{
		uiScrollObject.GetComponent<UIPanel> ().alpha = isView ? 1 : 0;
		arrowPanel.GetComponent<UIPanel> ().alpha = isView ? 1 : 0;
	}
}
