/*
 * Shows a costume's effects in a panel with two tabs, one for solo-run effects and one for battle
 * effects. SetCosplayBase loads the costume's cosplay_effect rows and the owned level (0 when not
 * owned), previewing the next level; SetLevel can override both before Draw. Draw sorts each
 * effect into the Alone or Battle map, precomputes current, target and max values per effect row,
 * and fills up to three Effect slots per tab through SetEffectView. ViewTab then shows the chosen
 * tab. SetTabStatus wires the tabs once, and the caution buttons open a SkillCaution dialog under
 * parentObj for the matching effect map.
 */
using UnityEngine;
using System.Collections.Generic;

public class CosplayBoxEffect : MonoBehaviour
{
	public GameObject parentObj;
	
	// エフェクトを持つコスプレの基礎データ (CosplayBase) を格納する
	private CosplayBase cosplayBase;
	
	// SetLevel() で set した時のフラグ
	private bool isSetLevel = false;
	// スキル注意書きを表示設定
	private bool isSkillCoution = false;
	// 自分のスキル発動効果のスキル注意書きを表示するために必要なフラグ
	private bool isSkillCoutionAlone = false;
	// 他人のスキル発動効果のスキル注意書きを表示するために必要なフラグ
	private bool isSkillCoutionBattle = false;
	
	
	public enum Tab
	{
		Alone = 0,
		Battle = 1,
	}
	
	/// <summary>
	/// The tab now shown; the tab click handlers compare against it to ignore a click on the open
	/// tab.
	/// </summary>
	protected Tab tabNo;
	// SetTabStatus() で set した時のフラグ
	private bool isSetTabStatus = false;
	
	/// <summary>
	/// Cached by SetTabStatus; these stay null until ViewTab first runs.
	/// </summary>
	private GameObject tabAlone;
	private GameObject tabBattle;
	private GameObject tabAloneOn;
	private GameObject tabBattleOn;
	private GameObject bodyAlone;
	private GameObject bodyBattle;
	
	/// <summary>
	/// The owned level, with 0 meaning not owned; levelAfter is the level being previewed.
	/// </summary>
	private int level = 1;
	private int levelAfter = 1;
	/// <summary>
	/// When true, SetEffectView may show the LabelTranse label.
	/// </summary>
	private bool isViewTrans = true;
	// コスプレが持つエフェクトの生のデータを格納する
	private List<Dictionary<string, string>> dictCosplayEffect = new List<Dictionary<string, string>>();
	// コスプレが持つエフェクトの基礎データを格納する
	private Dictionary<int, EffectBase> listAloneEffect = new Dictionary<int, EffectBase>();
	/// <summary>
	/// Both maps are keyed by cosplay_effect row id and are never cleared, so entries from earlier
	/// Draw calls remain.
	/// </summary>
	private Dictionary<int, EffectBase> listBattleEffect = new Dictionary<int, EffectBase>();
	
	/// <summary>
	/// Written back onto Before and After in each EffectViewSetting, because two branches move
	/// Before onto After's position.
	/// </summary>
	private Vector3 beforeObjDefaultPosition = new Vector3(475, -2, 1);
	// 上限到達時のpositionを右寄せするために、別途位置調整をした際に元に戻すための値
	private Vector3 afterObjDefaultPosition = new Vector3(620, -2, 1);
	
	private bool isTabAlone = true;
	/// <summary>
	/// Read once when the component is created; when false, only the Alone tab is shown.
	/// </summary>
	private bool isTabBattle = GameData.battle_enable ? true : false;


	/// <summary>
	/// Sets the localized no-battle-skill text once, before any Draw.
	/// </summary>
	private void Awake()
	{
		UILabel text = transform.FindChild("EffectTab/BodyBattle/NoEffectText").GetComponent<UILabel>();
		text.text = L10n.Get("みんなでランのスキルを持ってないゾ");
	}
	
	/**
	 * @fn	
	 * コスプレ情報の設定
	 * @brief	コスプレに付与された効果の設定
	 */
	public void SetCosplayBase(CosplayBase cb)
	{
		cosplayBase = cb;

		// The card id is compared as a string against each row's card_id.
		dictCosplayEffect = GameData.masterData.GetList("cosplay_effect").FindAll((d) => d["card_id"] == cosplayBase.card_id.ToString());

		Dictionary<string, object> card = GameData.userData.GetListValue(Api.Key.Card, "id", cb.card_id.ToString());
		
		// An unowned costume gets level 0, so the preview target becomes 1.
		if (card == null || card == null)
		{
			level = 0;
		}
		else
		{
			level = int.Parse(card["lv"].ToString());
		}

		// For example, an owned level 4 previews level 5.
		levelAfter = level + 1;
	}
	
	
	/**
	 * @fn	
	 * コスプレのレベル指定
	 */
	public void SetLevel(int lv, int lvAfter = 0)
	{
		isSetLevel = true;
		level = lv;
		// A non-positive lvAfter means the next level: SetLevel(3) previews 3→4, and SetLevel(3,
		// 7) previews 3→7.
		levelAfter = lvAfter <= 0 ? level + 1 : lvAfter;
	}

	
	public void IsViewTrans(bool flg)
	{
		isViewTrans = flg;
	}
	
	public int GetCosplayId()
	{
		if (cosplayBase == null)
		{
			return 1000;
		}
		return cosplayBase.card_id;
	}
	
	public void Draw(Tab setTab = Tab.Alone, bool isSkillCoution__ = false)
	{
		// Nothing is drawn until SetCosplayBase has run.
		if (cosplayBase == null)
		{
			return;
		}
		// Also read by SetTabStatus, which runs only once, so only the first Draw's flag affects
		// the caution button layout.
		isSkillCoution = isSkillCoution__;
		
		List<System.Collections.Generic.Dictionary<string, string>> listEffectBase = GameData.masterData.GetList("effect_base");
		Dictionary<int, Dictionary<string, string>> listCalcEffect = new Dictionary<int, Dictionary<string, string>>();

		foreach (CosplayEffect ce in dictCosplayEffect)
		{
			// Rows with effect_id 0 are skipped and get neither a map entry nor calculated values.
			if (int.Parse(ce.effect_id.ToString()) == 0)
			{
				continue;
			}
			
			EffectBase eb = (EffectBase)listEffectBase.Find((d) => d["effect_id"] == ce.effect_id.ToString());
			
			if (ce.isBattleEffect())
			{
				listBattleEffect[ce.id] = eb;
				// Once a caution flag turns true, the later effects of that kind are not checked
				// again.
				if (isSkillCoution && !isSkillCoutionBattle)
				{
					isSkillCoutionBattle = IsSkillCoution( eb, EffectView.ReleaseTextType.Battle );
				}
			}
			else
			{
				listAloneEffect[ce.id] = eb;
				if (isSkillCoution && !isSkillCoutionAlone)
				{
					isSkillCoutionAlone = IsSkillCoution( eb, EffectView.ReleaseTextType.Alone );
				}
			}
			
			Dictionary<string, string> calcEffect = new Dictionary<string, string>();
			// Each row gets values at the current, target and max levels; they are stored as
			// strings and parsed back to float when displayed.
			calcEffect["before"] = ce.CalcCosplayEffect(level).ToString(); // 現在のレベル
			calcEffect["after"] = ce.CalcCosplayEffect(levelAfter).ToString(); // 目標のレベル
			calcEffect["max"] = ce.CalcCosplayEffect(cosplayBase.GetMaxLevel()).ToString();
			calcEffect["unit"] = eb.unit;
			listCalcEffect[ce.id] = calcEffect;
		}

		// The caution layout uses the Bace2 background, and the normal layout uses Bace.
		if(isSkillCoution)
		{
			transform.FindChild("EffectTab/Bace2").gameObject.SetActive(true);
		}
		else
		{
			transform.FindChild("EffectTab/Bace").gameObject.SetActive(true);
		}
		// 効果付与の画面用のUIにデータを設定
		SetEffectView(transform.FindChild("EffectTab/BodyAlone").gameObject, listAloneEffect, listCalcEffect);
		// スキル発動の画面用のUIにデータを設定
		SetEffectView(transform.FindChild("EffectTab/BodyBattle").gameObject, listBattleEffect, listCalcEffect);
		
		// 指定の画面の表示設定を行う
		tabNo = setTab;
		ViewTab(tabNo);
	}
	
	/*
	 * スキル注意書き付きか
	*/
	private bool IsSkillCoution(EffectBase effectBase , EffectView.ReleaseTextType releaseTextType)
	{
				
		// Returns true as soon as any view of the effect has release text of the given type.
		List<EffectView> listEffectView = effectBase.GetListEffectView();
		foreach(EffectView ev in listEffectView)
		{
			if( ev.IsReleaseText( releaseTextType ) )
			{
				return true;
			}
		}
		return false;
		
	}
	private void SetEffectView(GameObject parentEffect, Dictionary<int, EffectBase> listCosplayEffect, Dictionary<int, Dictionary<string, string>> listCalcEffect)
	{
		var listEffectView = new List<EffectView>();
		// The slot number 1 to 3 is shared across all effects of one tab, so views past the third
		// are dropped; after the loop, count - 1 is the number of slots filled.
		int count = 1;
		bool isSpeedChange = false;	
		foreach (KeyValuePair<int, EffectBase> imap in listCosplayEffect)
		{			
			listEffectView = imap.Value.GetListEffectView();
			
			foreach (EffectView ev in listEffectView)
			{
				// The break leaves only the inner loop, but each later effect also breaks at once.
				if (count > 3)
				{
					break;
				}
				
				// UI コンポーネントの読み込み
				GameObject viewObj = parentEffect.transform.FindChild("Effect" + count).gameObject;
	
				// The battle body uses the text-only layout, and the solo body uses the numeric
				// layout.
				if (parentEffect.name.Equals("BodyBattle", System.StringComparison.Ordinal))
				{
					BattleEffectViewSetting(viewObj, ev, imap.Value, listCalcEffect[imap.Key]);
				}
				else
				{
					EffectViewSetting(viewObj, ev, listCalcEffect[imap.Key]);
				}
				
				count ++;
			}
			// スピード調整を処理したかどうかの判定のため。各キャラで一個しか持っていない前提（共存するとめんどくさいことになっていただろうスキルのため、その仕様のため）
			if(imap.Value.effect_id == EffectBase.Type.Starting_Rocket){
				isSpeedChange = true;
			}
		}
		
		if (parentEffect.name.Equals("BodyBattle", System.StringComparison.Ordinal))
		{
			GameObject text = parentEffect.transform.FindChild("NoEffectText").gameObject;
			
			// A count still at 1 means no battle effect filled a slot.
			if (count == 1 && !text.activeSelf)
			{
				text.SetActive(true);
			}
			else
			{
				text.SetActive(false);
			}
		}
		
		// With isViewTrans set, LabelTranse appears whenever the user's Mutated value is positive,
		// whatever the Starting_Rocket check above found.
		if (isViewTrans)
		{
			isSpeedChange = true;
			if (GameData.userData.GetInt(Api.Key.Mutated) > 0)
			{
				if (isSpeedChange)
				{
					parentEffect.transform.FindChild("LabelTranse").gameObject.SetActive(true);
				}
			}
		}
	}
	
	private void EffectViewSetting(GameObject parentEffect, EffectView effectView, Dictionary<string, string> calcEffectParam)
	{
		// UI コンポーネントの取得
		GameObject bg = parentEffect.transform.FindChild("BgType1").gameObject;
		GameObject cat = parentEffect.transform.FindChild("Image").gameObject;
		GameObject before = parentEffect.transform.FindChild("Before").gameObject;
		GameObject arrow = parentEffect.transform.FindChild("Arrow").gameObject;
		GameObject after = parentEffect.transform.FindChild("After").gameObject;
		bool isViewMax = false;
		
		ViewReplaceList vrl = parentEffect.GetComponent<ViewReplaceList>();
		// The replace list is refreshed first; the lists added below are started by BeginDraw at
		// the end.
		vrl.Refresh();
		
		before.SetActive(false);
		arrow.SetActive(false);
		after.SetActive(false);
		
		// Puts the labels back in their default positions before the branches below decide where
		// Before sits.
		before.transform.localPosition = beforeObjDefaultPosition;
		after.transform.localPosition = afterObjDefaultPosition;
		
		GameObject text;
		// effect_master 表の View Number の値によって表示する内容を変える
		if (effectView.IsViewParameter())
		{
			text = parentEffect.transform.FindChild("Text").gameObject;
			
			// The maximum counts as reached when the current level is at or past max, or when an
			// explicit SetLevel target is at or past max. Only the max value is shown, with a
			// color tag, at After's right-hand position.
			if (level >= cosplayBase.GetMaxLevel()  || (isSetLevel && levelAfter >= cosplayBase.GetMaxLevel())) {
				// 上限到達時
				UILabel uiLabel = before.GetComponent<UILabel>();
				uiLabel.color = UnityEngine.Color.white;
				uiLabel.text = string.Format("[e46400]{0}{1}", (float.Parse(calcEffectParam["max"])) * effectView.ViewFactor(), calcEffectParam["unit"]);
				before.transform.localPosition = after.transform.localPosition;
				before.SetActive(true);
			} else if (level == 0 || calcEffectParam["before"] == calcEffectParam["after"]) {
				// 上限に達していないかつ、0 → X 個 or X → X の時
				before.GetComponent<UILabel>().text = string.Format("{0}{1}", (float.Parse(calcEffectParam["after"])) * effectView.ViewFactor(), calcEffectParam["unit"]);
				before.transform.localPosition = after.transform.localPosition;
				before.SetActive(true);
				
				// Draw always fills "max", so in practice this compares the current and max value
				// strings.
				if (calcEffectParam.ContainsKey("max") && calcEffectParam["before"] != calcEffectParam["max"]) {

					isViewMax = true;
					System.Collections.Generic.List<UnityEngine.GameObject> replaceList = new System.Collections.Generic.List<UnityEngine.GameObject>();
					
					ViewReplaceList vrl2 = parentEffect.GetComponent<ViewReplaceList>();
					replaceList.Add(before);
					vrl2.AddReplaceList(replaceList);
				}
			} else {
				// level > 0 && calcEffectParam["before"] != calcEffectParam["after"]
				before.GetComponent<UILabel>().text = string.Format("{0}{1}", (float.Parse(calcEffectParam["before"])) * effectView.ViewFactor(), calcEffectParam["unit"]);
				after.GetComponent<UILabel>().text = string.Format("{0}{1}", (float.Parse(calcEffectParam["after"])) * effectView.ViewFactor(), calcEffectParam["unit"]);
				before.SetActive(true);
				arrow.SetActive(true);
				after.SetActive(true);
				isViewMax = true;
				
				ViewReplaceList vrl2 = parentEffect.GetComponent<ViewReplaceList>();
				System.Collections.Generic.List<UnityEngine.GameObject> replaceList2 = new System.Collections.Generic.List<UnityEngine.GameObject>();
				replaceList2.Add(before);
				replaceList2.Add(arrow);
				replaceList2.Add(after);
				vrl2.AddReplaceList(replaceList2);
			}
		
			// 上限到達していない場合は最大値を表示
			if (isViewMax && calcEffectParam.ContainsKey("max")) {
				GameObject label = parentEffect.transform.FindChild("MaxLevelText").gameObject;
				GameObject score = parentEffect.transform.FindChild("MaxLevelScore").gameObject;
				score.GetComponent<UILabel>().text = string.Format("{0}{1}", (float.Parse(calcEffectParam["max"])) * effectView.ViewFactor(), calcEffectParam["unit"]);
				UILabel uLabel = label.GetComponent<UILabel>();
				uLabel.text = L10n.Get("さいだい");
				ViewReplaceList vrl2 = parentEffect.GetComponent<ViewReplaceList>();
				System.Collections.Generic.List<UnityEngine.GameObject> replaceList = new System.Collections.Generic.List<UnityEngine.GameObject>();
				replaceList.Add(label);
				replaceList.Add(score);
				vrl2.AddReplaceList(replaceList);
			}
		}
		else
		{
			// Views without parameters show the full comment in TextFull, with no numbers.
			text = parentEffect.transform.FindChild("TextFull").gameObject;
		}
		
		parentEffect.GetComponent<UISprite>().spriteName = effectView.CategorySpriteName();
		
		bg.GetComponent<UISprite>().spriteName = effectView.BgSpriteName();
		cat.GetComponent<UISprite>().spriteName = effectView.CategoryImageSpriteName();
		text.GetComponent<UILabel>().text = effectView.comment;
		
		// UI を表示
		bg.SetActive(true);
		cat.SetActive(true);
		text.SetActive(true);
		parentEffect.SetActive(true);
        vrl.BeginDraw();
	}
	
	
	/*バトル画面用*/
	private void BattleEffectViewSetting(GameObject parentEffect, EffectView effectView, EffectBase effectBase, Dictionary<string, string> calcEffectParam)
	{
		// UI コンポーネントの取得
		GameObject bg = parentEffect.transform.FindChild("BgType1").gameObject;
		GameObject cat = parentEffect.transform.FindChild("Image").gameObject;
		GameObject before = parentEffect.transform.FindChild("Before").gameObject;
		GameObject arrow = parentEffect.transform.FindChild("Arrow").gameObject;
		GameObject after = parentEffect.transform.FindChild("After").gameObject;
		
		cat.GetComponent<UISprite>().spriteName = effectView.BattleCategoryImageSpriteName();
		bg.GetComponent<UISprite>().spriteName = "skill_bg_type2";

		//数値消去 comment1は全文:comment2は左上に表示
		GameObject text = parentEffect.transform.FindChild("TextFull").gameObject;
		// Battle views show only comment2, left-aligned in a 590 × 26 box, with all numeric labels
		// hidden.
		text.GetComponent<UILabel>().alignment = NGUIText.Alignment.Left;
		UIWidget with = text.GetComponent<UIWidget>();
		with.width = 590;
		with.height = 26;
		text.GetComponent<UILabel>().text = effectView.comment2;
		parentEffect.GetComponent<UISprite>().spriteName = effectView.CategorySpriteName();
		
		
		// UI を表示
		bg.SetActive(true);
		before.SetActive(false);
		after.SetActive(false);
		arrow.SetActive(false);
		parentEffect.SetActive(true);
		cat.SetActive(true);
		text.SetActive(true);
	}

	private void SetTabStatus()
	{
		// Caches the tab objects, positions them and sets up the caution buttons only on the first
		// call.
		if (isSetTabStatus)
		{
			return;
		}
		tabAlone = transform.FindChild("EffectTab/TabAlone").gameObject;
		tabBattle = transform.FindChild("EffectTab/TabBattle").gameObject;
		tabAloneOn = tabAlone.transform.FindChild("On").gameObject;
		tabBattleOn = tabBattle.transform.FindChild("On").gameObject;
		bodyAlone = transform.FindChild("EffectTab/BodyAlone").gameObject;
		bodyBattle = transform.FindChild("EffectTab/BodyBattle").gameObject;
		isSetTabStatus = true;
		
		tabAlone.transform.localPosition = new Vector3(-140, 73, 0);
		tabBattle.transform.localPosition = new Vector3(140, 73, 0);

		// With cautions on, both bodies shift left by 50, and each caution button shows On with a
		// click handler, or Off with its press controller disabled.
		if(isSkillCoution)
		{
			bodyAlone.transform.localPosition = new Vector3(-50, 0, 0);

			GameObject objBtnAlone = bodyAlone.transform.FindChild("ButtonCaution").gameObject;
			if(isSkillCoutionAlone)
			{
				objBtnAlone.transform.FindChild("On").gameObject.SetActive(true);
				UIEventListener.Get(objBtnAlone).onClick = OnClickSkillCautionAlone;
			}
			else
			{
				objBtnAlone.transform.FindChild("Off").gameObject.SetActive(true);
				objBtnAlone.GetComponent<ButtonPressController>().enabled = false;
			}
			objBtnAlone.SetActive(true);




			bodyBattle.transform.localPosition = new  Vector3(-50, 0, 0);
			
			GameObject objBtnBattle = bodyBattle.transform.FindChild("ButtonCaution").gameObject;
			if(isSkillCoutionBattle)
			{
				objBtnBattle.transform.FindChild("On").gameObject.SetActive(true);
				UIEventListener.Get(objBtnBattle).onClick = OnClickSkillCautionBattle;
			}
			else
			{
				objBtnBattle.transform.FindChild("Off").gameObject.SetActive(true);
				objBtnBattle.GetComponent<ButtonPressController>().enabled = false;
			}
			objBtnBattle.SetActive(true);
		}

		UIEventListener.Get(tabAlone).onClick = OnClickTabAlone;
		UIEventListener.Get(tabBattle).onClick = OnClickTabBattle;
	}
	
	private void SetTabPosition()
	{
		// Makes sure the cached tab objects exist before they are toggled below.
		SetTabStatus();
		
		tabAlone.SetActive(false);
		tabBattle.SetActive(false);
		
		// With both tabs enabled they sit at x ±140; otherwise only the Alone tab shows, centred
		// at x 0.
		if (isTabAlone && isTabBattle)
		{
			tabAlone.transform.localPosition = new Vector3(-140, 73, 0);
			tabBattle.transform.localPosition = new Vector3(140, 73, 0);
			tabAlone.SetActive(true);
			tabBattle.SetActive(true);
		}
		else
		{
			tabAlone.transform.localPosition = new Vector3(0, 73, 0);
			tabAlone.SetActive(true);
		}
		
		UIEventListener.Get(tabAlone).onClick = OnClickTabAlone;
		UIEventListener.Get(tabBattle).onClick = OnClickTabBattle;
	}
	
	/*
	 * @fn	
	 * タブ制御
	 * 
	 * @brief	
	 * 表示タブ切り替え
	 */
	private void ViewTab(Tab setTabNo)
	{
		SetTabPosition();
		
		// Any value other than Battle falls through to the Alone tab.
		if (setTabNo == Tab.Battle)
		{
			tabAloneOn.SetActive(false);
			tabBattleOn.SetActive(true);
			bodyAlone.SetActive(false);
			bodyBattle.SetActive(true);
			tabNo = Tab.Battle;
		} else {
			tabBattleOn.SetActive(false);
			tabAloneOn.SetActive(true);
			bodyBattle.SetActive(false);
			bodyAlone.SetActive(true);
			tabNo = Tab.Alone;
		}
	}
	
	public void OnClickTabAlone(GameObject go)
	{
		if (tabNo == Tab.Alone)
		{
			return;
		}
		ViewTab(Tab.Alone);
		GameObject tabObj = transform.FindChild("EffectTab/TabAlone").gameObject;
		tabObj.SetActive(true);
	}
	
	public void OnClickTabBattle(GameObject go)
	{
		if (tabNo == Tab.Battle)
		{
			return;
		}
		ViewTab(Tab.Battle);
		GameObject tabObj = transform.FindChild("EffectTab/TabBattle").gameObject;
		tabObj.SetActive(true);
	}

	public void OnClickSkillCautionAlone(GameObject go)
	{
		OnClickSkillCaution( listAloneEffect ,EffectView.ReleaseTextType.Alone);
	}
	
	public void OnClickSkillCautionBattle(GameObject go)
	{
		OnClickSkillCaution( listBattleEffect ,EffectView.ReleaseTextType.Battle);
	}
	
	private void OnClickSkillCaution(Dictionary<int, EffectBase> listEffect, EffectView.ReleaseTextType releaseTextType)
	{
		// The dialog receives the whole effect map for its tab, including entries left from
		// earlier Draw calls.
		GameObject dlg = DialogController.Open(parentObj, "Cosplay/SkillCaution", false);
		SkillCaution sc = dlg.transform.FindChild(DialogBase.childName).GetComponent<SkillCaution>();
		 
		sc.Draw(listEffect , releaseTextType);
	}
}
