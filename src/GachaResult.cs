/*
 * Shows the result of a single gacha draw. Update waits for gachaResult to be assigned, reads its
 * last entry and, by its kind, fills the costume, item or adult panel before setting up the
 * buttons and marking the view finished. Each panel builder looks its entry up in master data,
 * fills or instantiates UI, and plays a rarity sound effect and a delayed voice. isResultCosplay,
 * set in the costume branch, later decides whether ViewButton shows and places the detail button.
 * After the view is built, Update refreshes the gacha and closes the dialog once isApplyGachaData
 * becomes true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GachaResult : GachaDialog {
	/// <summary>
	/// Assigned from outside; Update does nothing until it is non-null, and then reads only its
	/// last entry.
	/// </summary>
	public List<Dictionary<string, object>> gachaResult;
	public GameObject parentObject;
	public GachaMaster gachaMaster;
	public int gachaNum;
	/// <summary>
	/// Set after the first full build, so the panels and sounds are produced only once.
	/// </summary>
	private bool viewFinished;
	public Vector3 cosplayBoxPosition = new Vector3(0f, 0f, 0f);
	private CosplayBox cosplayBox;
	public GameObject cosplayBoxPrefab;
	public Vector3 cosplayBoxEffectPosition = new Vector3(0f, 0f, 0f);
	public GameObject cosplayBoxEffectPrefab;
	public ClickCloseGachaResult clickCloseGachaResult;
	public ViewGachaRetry viewGachaRetry;
	private GameObject buttonDetail;
	/// <summary>
	/// Set only by the costume branch; ViewButton reads it, so Update must set it before calling
	/// ViewButton.
	/// </summary>
	private bool isResultCosplay;

	// Unityエンジンに最初に呼ばれる
	protected override void Start()
	{
		buttonDetail = base.gameObject.transform.FindChild("BG/ButtonDetail").gameObject;
		UIEventListener.Get(buttonDetail).onClick = this.makeDetail;
	}

	// 毎フレーム呼ばれる
	protected override void Update()
	{
		if(gachaResult == null)
		{
			return;
		}
		
		// Showが終わったか
		if(viewFinished)
		{
			if(!isApplyGachaData)
			{
				return;
			}
			GachaDialog.RefreshGacha();
			
			Close(base.gameObject);
			return;
		}
		
		// The loop leaves tmpResult as the last entry; with an empty list it stays the new empty
		// dictionary, and the kind lookup below throws.
		Dictionary<string, object> tmpResult = new Dictionary<string, object>();
		foreach(Dictionary<string, object> item in gachaResult)
		{
			tmpResult = item;
		}
		
		// A kind outside these cases builds no panel, but the buttons are still set up and the
		// view is still marked finished.
		switch(int.Parse(tmpResult["kind"].ToString()))
		{
		case (int)ItemType.Kind.Cosplay:
			base.gameObject.transform.FindChild("BG/CosplayBG").gameObject.SetActive(true);
			base.gameObject.transform.FindChild("BG/OtherBG").gameObject.SetActive(false);
			// Only this branch stores the whole list in the base-class field totalGachaResult.
			this.totalGachaResult = gachaResult;
			this.isResultCosplay = true;
			ViewResultCosplay (tmpResult);
			base.transform.FindChild("BG/KindCosplay").gameObject.SetActive(true);
			break;
		case (int)ItemType.Kind.Bag:
		case (int)ItemType.Kind.GoldBall:
		case (int)ItemType.Kind.Medal:
		case (int)ItemType.Kind.Item:
			base.gameObject.transform.FindChild("BG/OtherBG").gameObject.SetActive(true);
			ViewResultOther (tmpResult);
			base.transform.FindChild("BG/KindOther").gameObject.SetActive(true);
			break;
		case (int)ItemType.Kind.Adult:
			base.gameObject.transform.FindChild("BG/OtherBG").gameObject.SetActive(true);
			ViewResultAdult (tmpResult);
			base.transform.FindChild("BG/KindAdult").gameObject.SetActive(true);
			break;
		}

		ViewButton();
		// The White overlay is hidden only after the panel and buttons are in place.
		base.gameObject.transform.FindChild("BG/White").gameObject.SetActive(false);
		viewFinished = true;
	}
	
	private void ViewResultCosplay(Dictionary<string, object> tmpResult)
	{
		// GetConvertId gives the card id matched against cosplay_base rows; before and after are
		// parsed from the raw entry, so both keys must be present and numeric.
		GachaBoxPrize gachaBoxPrize = (GachaBoxPrize)Util.ConvertDictionaryObjectToString(tmpResult);
		int card_id = gachaBoxPrize.GetConvertId();
		int before = int.Parse(tmpResult["before"].ToString());
		int after = int.Parse(tmpResult["after"].ToString());
		
		// コスプレリスト取得
		List<Dictionary<string, string>> cosplayBaseList = GameData.masterData.GetList("cosplay_base");
		
		// Master rows hold strings, so the id is compared as text.
		CosplayBase cosplayBase = (CosplayBase)cosplayBaseList.Find(s => s["card_id"] == card_id.ToString() );
		
		GameObject parent = base.transform.FindChild("BG/KindCosplay").gameObject;
		GameObject go = UnityEngine.Object.Instantiate(this.cosplayBoxPrefab) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localPosition = this.cosplayBoxPosition;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = new Vector3(1f, 1, 1f);
		this.cosplayBox = go.GetComponent<CosplayBox>();
		this.cosplayBox.SetCosplayBase(cosplayBase);
		this.cosplayBox.Draw(true, true);
		// LevelBG is hidden on the box; the effect object created below receives the before and
		// after levels instead.
		this.cosplayBox.transform.FindChild("LevelBG").gameObject.SetActive(false);
		
		// A before value of 0 selects both the firstGet marker here and the Get title below.
		if(before == 0)
		{
			this.cosplayBox.transform.FindChild("firstGet").gameObject.SetActive(true);
		}
		
		// A gain above 1 switches the box art and shows a count from two digit sprites: a gain of
		// 12 gives amount_1 score_num_2 and amount_10 score_num_1, while a gain of 3 gives
		// amount_1 score_num_3 and an empty tens sprite.
		if((after - before) > 1)
		{
			// 個数の多さによって演出を変更する（初期値）
			int prizeCount = after - before;
			this.cosplayBox.transform.Find("Background").GetComponent<UISprite>().spriteName = "costumebox3";
			this.cosplayBox.transform.Find("Background2").GetComponent<UISprite>().spriteName = "costumebox3";
			GameObject prizeCountGo = this.cosplayBox.transform.Find("prizeCount").gameObject;
			UISprite prizeCount_1 = prizeCountGo.transform.Find("amount_1").GetComponent<UISprite>();
			UISprite prizeCount_10 = prizeCountGo.transform.Find("amount_10").GetComponent<UISprite>();
			prizeCount_1.spriteName = string.Format("score_num_{0}", prizeCount % 10);
			if(Mathf.FloorToInt(prizeCount / 10) > 0)
			{
				prizeCount_10.spriteName = string.Format("score_num_{0}", Mathf.FloorToInt(prizeCount / 10));
			}
			else
			{	
				prizeCount_10.spriteName = string.Empty;
			}
			prizeCountGo.SetActive(true);
		}
		
		// The effect gets the unclamped before and after values, while the text below caps after
		// at the maximum level.
		GameObject goEffect = UnityEngine.Object.Instantiate(this.cosplayBoxEffectPrefab) as GameObject;
		goEffect.transform.parent = parent.transform;
		goEffect.transform.localPosition = this.cosplayBoxEffectPosition;
		goEffect.transform.localRotation = Quaternion.identity;
		goEffect.transform.localScale = new Vector3(1f, 1, 1f);
		CosplayBoxEffect cosplayBoxEffect = goEffect.GetComponent<CosplayBoxEffect>();
		cosplayBoxEffect.SetCosplayBase(cosplayBase);
		cosplayBoxEffect.SetLevel(before, after);
		cosplayBoxEffect.IsViewTrans(false);
		cosplayBoxEffect.Draw(CosplayBoxEffect.Tab.Alone, false);
		
		// Rarity picks the sound effect and a delayed voice; SSR and SR share the sound effect but
		// use different voices, and N uses a shorter 0.8 delay.
		switch(cosplayBase.rare)
		{
		case (int)CosplayBase.Rare.SSR:	
			SEPlay("GachaSR");
			VoiceDelayedPlay("say_hit_super_rarity", 1.0f);
			break;
		case (int)CosplayBase.Rare.SR:	
			SEPlay("GachaSR");
			VoiceDelayedPlay("say_hit_more_rarity", 1.0f);
			break;
		case (int)CosplayBase.Rare.R:	
			SEPlay("GachaR");
			VoiceDelayedPlay("say_hit_rarity", 1.0f);
			break;
		case (int)CosplayBase.Rare.N:	
			SEPlay("GachaN");
			VoiceDelayedPlay("say_hit_normal", 0.8f);
			break;
		}
		
		// Title
		GameObject title;
		GameObject explain;
		// Only the displayed level is capped: with a maximum level of 5 and after 7, the text
		// reports level 5.
		int fixAfter = after;
		if(fixAfter > cosplayBase.GetMaxLevel())
		{
			fixAfter = cosplayBase.GetMaxLevel();
		}
		if(before == 0)
		{
			title = parent.transform.FindChild("TitleGet").gameObject;
			explain = parent.transform.FindChild("ExplainGet").gameObject;
			explain.GetComponent<UILabel>().text = L10n.Format("{0}をゲットしたゾ！", cosplayBase.name);
		}
		else
		{
			// コスチュームレベルアップ
			title = parent.transform.FindChild("TitleLvUp").gameObject;
			explain = parent.transform.FindChild("ExplainCosplay").gameObject;		
			explain.GetComponent<UILabel>().text = L10n.Format("{0}が{1}にレベルアップ！", cosplayBase.name, fixAfter);
		}
		title.SetActive(true);
		explain.SetActive(true);
	}
	
	
	private void ViewResultOther(Dictionary<string, object> tmpResult)
	{
		// アイテムリスト取得
		List<Dictionary<string, string>> itemTypeList = GameData.masterData.GetList("item_type");			
		// The row is found by comparing item_id as text; every item-like kind plays the normal
		// sound and voice whatever the item.
		ItemType itemType = (ItemType)itemTypeList.Find(d => d["item_id"] == tmpResult["item_id"].ToString() );				
		SEPlay("GachaN");
		VoiceDelayedPlay("say_hit_normal", 0.8f);
		
		GameObject kindOther = base.transform.FindChild("BG/KindOther").gameObject;
		
		UISprite itemIcon = kindOther.transform.FindChild("ItemIcon").GetComponent<UISprite>();
		itemIcon.spriteName = itemType.sprite_name( "l" );
		
		UILabel itemName = kindOther.transform.FindChild("ItemName").GetComponent<UILabel>();
		itemName.text = itemType.name;
		
		UILabel itemNum = kindOther.transform.FindChild("Flame/Label").GetComponent<UILabel>();
		// The unit text follows the count directly, with no separator.
		itemNum.text = string.Format("{0}{1}", tmpResult["item_num"].ToString(), itemType.unit);
		
		UILabel itemText = kindOther.transform.FindChild("Label").GetComponent<UILabel>();
		itemText.text = L10n.Get("みさえテンションを上げてまたチャレンジしよう！");
	}

	private void ViewResultAdult(Dictionary<string, object> tmpResult)
	{
		// adultId comes from GetConvertId and itemId from converting the prize's item_id, and the
		// adult_effect row must match both.
		GachaBoxPrize gachaBoxPrize = (GachaBoxPrize)Util.ConvertDictionaryObjectToString(tmpResult);
		int adultId = gachaBoxPrize.GetConvertId();
		int itemId = ItemType.convertAdultSubIdFromItemId(gachaBoxPrize.item_id);
		int before = tmpResult["before"].ToInt();
		int after = tmpResult["after"].ToInt();

		AdultEffect adultEffect = (AdultEffect)GameData.masterData.GetList("adult_effect").Find(d => 
			d["adult_id"].ToInt() == adultId && 
			d["item_id"].ToInt() == itemId
		);

		// The generic rarity sound and voice are queued first, then AdultGachaVoicePlay queues a
		// character-specific voice with the same delay, so one result can queue two voices.
		switch (adultEffect.rare)
		{
		case (int)AdultEffect.Rare.SSR:	
			SEPlay("GachaSR");
			VoiceDelayedPlay("say_hit_super_rarity", 1.0f);
			break;
		case (int)AdultEffect.Rare.SR:	
			SEPlay("GachaSR");
			VoiceDelayedPlay("say_hit_more_rarity", 1.0f);
			break;
		case (int)AdultEffect.Rare.R:	
			SEPlay("GachaR");
			VoiceDelayedPlay("say_hit_rarity", 1.0f);
			break;
		case (int)AdultEffect.Rare.N:	
			SEPlay("GachaN");
			VoiceDelayedPlay("say_hit_normal", 0.8f);
			break;
		}

		this.AdultGachaVoicePlay(adultEffect.rare, adultEffect.adult_id);

		GameObject parent = base.transform.FindChild("BG/KindAdult").gameObject;

		UILabel skillName = parent.transform.FindChild("SkillName").GetComponent<UILabel>();
		UILabel effectText = parent.transform.FindChild("EffectTab/BodyAlone/LabelEffectExplain").GetComponent<UILabel>();
		UILabel effectTextChild = parent.transform.FindChild("EffectTab/BodyAlone/Effect/LabelChild/IconTime/Label").GetComponent<UILabel>();
		skillName.text = adultEffect.item_name;
		effectText.text = adultEffect.effect_text;
		effectTextChild.text = L10n.Get("じぞく力");

		UISprite iconChara = parent.transform.FindChild("IconSkill/Chara").GetComponent<UISprite>();
		iconChara.spriteName = adultEffect.iconChara;
		// The character icon is resized to its atlas sprite's own width and height.
		UISpriteData sp = iconChara.GetAtlasSprite();
		iconChara.SetDimensions(sp.width, sp.height);
		iconChara.gameObject.SetActive(true);

		UISprite iconCharaRare = parent.transform.FindChild("IconSkill/CharaRare").GetComponent<UISprite>();
		iconCharaRare.spriteName = adultEffect.imgRare;
		iconCharaRare.gameObject.SetActive(true);

		var adultSkill = parent.transform.FindChild("IconSkill").gameObject;
		AtlasChangeAduleEffect.Draw(adultSkill, adultEffect, AtlasChangeAduleEffect.TYPE.Enable);

		UILabel effectParentBefore = parent.transform.FindChild("EffectTab/BodyAlone/Effect/EffectParent/Before").GetComponent<UILabel>();
		UILabel effectParentAfter = parent.transform.FindChild("EffectTab/BodyAlone/Effect/EffectParent/After").GetComponent<UILabel>();
		GameObject effectParentArrow = parent.transform.FindChild("EffectTab/BodyAlone/Effect/EffectParent/Arrow").gameObject;
		// Set only in the branches that add a panel to viewReplaceList; only then is the max-level
		// panel added and BeginDraw called. The list is refreshed before anything is added.
		bool isViewReplaceList = false;
		ViewReplaceList viewReplaceList = parent.transform.FindChild("EffectTab").GetComponent<ViewReplaceList>();
		viewReplaceList.Refresh();

		GameObject effectTabBodyEffect = parent.transform.FindChild("EffectTab/BodyAlone/Effect").gameObject;
		GameObject iconTime = effectTabBodyEffect.transform.FindChild("LabelChild/IconTime").gameObject;

		GameObject title;
		GameObject explain;
		// A first get shows the Get title and only the duration for level after, with the before,
		// after and arrow parts hidden.
		if (before == 0)
		{
			// ゲットタイトル表示
			title = parent.transform.FindChild("TitleGet").gameObject;
			explain = parent.transform.FindChild("ExplainGet").gameObject;
			explain.GetComponent<UILabel>().text = L10n.Format("{0}をゲットしたゾ！", adultEffect.item_name);

			// エフェクト差分は非表示
			effectParentBefore.gameObject.SetActive(false);
			effectParentAfter.gameObject.SetActive(false);
			effectParentArrow.SetActive(false);

			// ずっとチャイルドを調整する
			iconTime.transform.localPosition = new Vector3(0, 0, 0);

			// じぞく時間の更新
			UILabel effectTabBodyEffectTimeChild = effectTabBodyEffect.transform.FindChild("LabelChild/IconTime/Label/LabelScore").GetComponent<UILabel>();
			// The duration text is the value for level after, and the centring is refreshed once
			// the text has changed.
			effectTabBodyEffectTimeChild.text = adultEffect.GetAdultTimeValue(after);
			effectTabBodyEffect.transform.FindChild("LabelChild").GetComponent<CenteringText>().Refresh();

			viewReplaceList.AddReplaceList(new List<GameObject>(){parent.transform.FindChild("EffectTab/BodyAlone/Effect").gameObject});
			isViewReplaceList = true;
		}
		else
		{
			// レベルアップタイトル表示
			title = parent.transform.FindChild("TitleLvUp").gameObject;
			explain = parent.transform.FindChild("ExplainAdult").gameObject;
			explain.GetComponent<UILabel>().text = L10n.Format("{0}がパワーアップ！", adultEffect.item_name);

			// エフェクト差分を更新する
			GameObject effectTabBodyEffectParent = effectTabBodyEffect.transform.FindChild("EffectParent").gameObject;
			// When LimitAdultCheck(after) is true, the comparison row is hidden and only the after
			// duration is shown, wrapped in an inline colour tag on a white label;
			// isViewReplaceList stays false here, so no max-level panel is added.
			if (adultEffect.LimitAdultCheck(after))
			{
				effectTabBodyEffectParent.SetActive(false);

				// ずっとチャイルドを調整する
				iconTime.transform.localPosition = new Vector3(0, 0, 0);

				// じぞく時間の更新
				var effectTabBodyEffectTimeChild = effectTabBodyEffect.transform.FindChild("LabelChild/IconTime/Label/LabelScore").GetComponent<UILabel>();
				effectTabBodyEffectTimeChild.color = Color.white;
				effectTabBodyEffectTimeChild.text = "[e46400]" + adultEffect.GetAdultTimeValue(after);
				effectTabBodyEffect.transform.FindChild("LabelChild").GetComponent<CenteringText>().Refresh();
			}
			else
			{
				effectParentBefore.text = adultEffect.GetAdultTimeValue(before);
				effectParentAfter.text = adultEffect.GetAdultTimeValue(after);

				float iconTimeWidth = 164;
				Vector2 befor = effectParentBefore.printedSize;
				// The row width is the before label, a fixed 60-unit gap and the after label;
				// widths of 80 and 100 give 240.
				float effectTabBodyEffectWidth = befor.x + 60 + effectParentAfter.printedSize.x;

				// じぞく時間
				effectTabBodyEffectParent.transform.localPosition = new Vector3(
					effectParentBefore.printedSize.x + 30,
					0,
					0
				);
				// Centres the row against a 164-unit icon width: with a row width of 240 the x
				// offset is -(240-164)/2 = -38, and EffectParent sits at 80+30 = 110.
				effectTabBodyEffect.transform.localPosition = new Vector3(
					(effectTabBodyEffectWidth - iconTimeWidth) / 2 * -1,
					-24,
					0
				);

				viewReplaceList.AddReplaceList(new List<GameObject>(){effectTabBodyEffect});
				isViewReplaceList = true;
			}
		}

		// NEW表示
		if (adultEffect.IsNew())
		{
			var iconNew = parent.transform.FindChild("IconSkill/IconNew").gameObject;
			iconNew.SetActive(true);
		}

		// Adds the max-level panel after the current one, showing GetAdultTimeValue at
		// GetAdultMaxLevel, and then starts drawing the list.
		if (isViewReplaceList)
		{
			// Max表示
			GameObject effectMax = parent.transform.FindChild("EffectTab/EffectMax").gameObject;
			UILabel effectMaxText = effectMax.transform.FindChild("LabelChild/IconTime/MaxLevelText/MaxLevelScore").GetComponent<UILabel>();		
			effectMaxText.text = adultEffect.GetAdultTimeValue(adultEffect.GetAdultMaxLevel()).ToString();
			effectMax.transform.FindChild("LabelChild").GetComponent<CenteringText>().Refresh();
			
			viewReplaceList.AddReplaceList(new List<GameObject>(){effectMax});
			viewReplaceList.BeginDraw();
		}
		title.SetActive(true); 
		explain.SetActive(true);
	}
	
	private void ViewButton()
	{
		// 閉じるボタン
		GameObject buttonClose = base.transform.FindChild("BG/ButtonClose").gameObject;
		
		// 閉じるボタン2
		GameObject buttonClose2 = base.transform.FindChild("BG/ButtonClose2").gameObject;

		// ガチャを回すボタン
		GameObject buttonGacha = base.transform.FindChild("BG/ButtonGacha").gameObject;
		
		// もう一度ガチャを回せるとき
		if(viewGachaRetry != null && viewGachaRetry(this.gachaMaster)) {
			
			// Bargain silver and gold gachas decorate the retry button with Background2 and all
			// other types with Background; that object also becomes the button's tween target.
			GameObject gachaBG = null;
			// ガチャのタイプによってボタンに付く装飾を変更
			switch (gachaMaster.GetEnumGachaType())
			{
			case GachaMaster.GachaType.BargainSilver:
			case GachaMaster.GachaType.BargainGold:
			{
				gachaBG = buttonGacha.transform.FindChild("Background2").gameObject;
				break;
			}
			default:
			{
				gachaBG = buttonGacha.transform.FindChild("Background").gameObject;
				break;
			}
			}

			UIButton gachaUIButton = buttonGacha.GetComponent<UIButton>();
			gachaUIButton.tweenTarget = gachaBG;
			gachaBG.SetActive(true);

			buttonClose.SetActive(false);
			buttonClose2.SetActive(true);
			buttonGacha.SetActive(true);
			UIEventListener.Get(buttonClose2).onClick = Close;
			UIEventListener.Get(buttonGacha).onClick = OnClickGachaRetry;
			// Costume results also show the detail button, spacing the three buttons at x -300, 0
			// and 300.
			if(isResultCosplay)
			{
				buttonDetail.SetActive(true);
				buttonGacha.transform.localPosition = new Vector3(300F, buttonGacha.transform.localPosition.y, 1f);
				buttonClose2.transform.localPosition = new Vector3(0F, buttonClose2.transform.localPosition.y, 1f);
				buttonDetail.transform.localPosition = new Vector3(-300F , buttonDetail.transform.localPosition.y, 1f);
			}
		}
		else {
			// Without a retry, only the plain close button stays; a costume result places it at
			// 150 with detail at -200, and any other result centres it.
			buttonClose2.SetActive(false);
			buttonGacha.SetActive(false);
			
			buttonClose.SetActive(true);
			UIEventListener.Get(buttonClose).onClick = Close;
			if(isResultCosplay)
			{
				buttonDetail.SetActive(true);
				buttonClose.transform.localPosition = new Vector3(150F, buttonClose.transform.localPosition.y, 1f);
				buttonDetail.transform.localPosition = new Vector3(-200F, buttonDetail.transform.localPosition.y, 1f);
			}
			else
			{
				buttonClose.transform.localPosition = new Vector3(0f, buttonClose.transform.localPosition.y, 1f);
			}
		}
	}
	
	// 自分自身を隠す ClickCloseGachaResult 
	public override void Close(GameObject go)
	{
		// The callback runs before base.Close, and no sound is played here, unlike the many-card
		// result.
		if (clickCloseGachaResult != null) {
			clickCloseGachaResult();
		}
		base.Close(go);
	}
	
	// ガチャを回すClick
	public void OnClickGachaRetry(GameObject go)
	{
		// Works like the many-card retry but passes true to OpenDialogGachaConfirm;
		// CloseGachaResult closes through base.Close and so skips clickCloseGachaResult.
		if (!CheckGachaTimeOver(this.gachaMaster, base.gameObject)) return;

		OpenDialogGachaConfirm(parentObject, gachaMaster, gachaNum, CloseGachaResult, true);
	}

	// ガチャを再度回すClick ClickCloseGachaResult 
	private void CloseGachaResult() {
		// 自分自身を隠す
		base.Close( base.gameObject );
	}

	/// <summary>
	/// Adult のガチャボイスビットによって音声を切り替える.
	/// </summary>
	/// <param name="rare">レア度.</param>
	/// <param name="adult_id">アダルトID.</param>
	private void AdultGachaVoicePlay(int rare, int adult_id) 
	{
		// adult_id is cast directly to AdultBase.AdultChara; ids other than Hiroshi, Misae and
		// ActionK, or rarities outside the four cases, play no character voice.
		var adultChara = (AdultBase.AdultChara)adult_id;
		switch (adultChara)
		{
		case AdultBase.AdultChara.Hiroshi:
			switch ((AdultEffect.Rare)rare)
			{
			case AdultEffect.Rare.SSR:
				VoiceDelayedPlay("hiroshi_cho_grare", 1.0f);
				break;
			case AdultEffect.Rare.SR:
				VoiceDelayedPlay("hiroshi_grare", 1.0f);
				break;
			case AdultEffect.Rare.R:
				VoiceDelayedPlay("hiroshi_rare", 1.0f);
				break;
			case AdultEffect.Rare.N:
				VoiceDelayedPlay("hiroshi_normal", 0.8f);
				break;
			}
			break;
		case AdultBase.AdultChara.Misae:
			switch ((AdultEffect.Rare)rare)
			{
			case AdultEffect.Rare.SSR:
				VoiceDelayedPlay("misae_cho_grare", 1.0f);
				break;
			case AdultEffect.Rare.SR:
				VoiceDelayedPlay("misae_grare", 1.0f);
				break;
			case AdultEffect.Rare.R:
				VoiceDelayedPlay("misae_rare", 1.0f);
				break;
			case AdultEffect.Rare.N:
				VoiceDelayedPlay("misae_normal", 0.8f);
				break;
			}
			break;
		case AdultBase.AdultChara.ActionK:
			switch ((AdultEffect.Rare)rare)
			{
			case AdultEffect.Rare.SSR:
				VoiceDelayedPlay("kamen_cho_grare", 1.0f);
				break;
			case AdultEffect.Rare.SR:
				VoiceDelayedPlay("kamen_grare", 1.0f);
				break;
			case AdultEffect.Rare.R:
				VoiceDelayedPlay("kamen_rare", 1.0f);
				break;
			case AdultEffect.Rare.N:
				VoiceDelayedPlay("kamen_normal", 0.8f);
				break;
			}
			break;
		}
	}
}
