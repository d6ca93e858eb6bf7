/*
 * Shows one support skill in a dialog: its name and texts, character sprite, rarity, duration at
 * the owned level, the max-level duration, and an equip button. The opener assigns adultEffect,
 * userAdultEffect and both delegates, then calls Draw. Draw fills the fixed labels and picks one
 * of three duration layouts from the owned row. It feeds the shown sections to a ViewReplaceList,
 * which BeginDraw lays out. Pressing equip reports the skill through onClickSetEquip and switches
 * the button to its equipped state. Closing calls onClickRefresh so the opener can rebuild its
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDetail : DialogBase
{
	/// <summary>
	/// Master data for the skill being shown; it must be set before Draw, which reads it without a
	/// null check.
	/// </summary>
	public AdultEffect adultEffect;

	/// <summary>
	/// Owned row for this skill, read for "lv" and "equip" as ints. When the opener's lookup finds
	/// no row it is null, and Draw then shows the not-owned layout.
	/// </summary>
	public Dictionary<string, object> userAdultEffect = new Dictionary<string, object>();

	/// <summary>
	/// Called by OnClickEquip with no null check, so it must be assigned before the equip button
	/// can fire.
	/// </summary>
	public DelegateOnClickSetEquip onClickSetEquip = null;

	/// <summary>
	/// Invoked by Close with no null check; the opener assigns it so the list redraws after this
	/// dialog closes.
	/// </summary>
	public DelegateOnClickSkillListRefresh onClickRefresh = null;

	/// <summary>
	/// Only binds the close button and sets the localized captions; skill-specific content waits
	/// for Draw.
	/// </summary>
	protected override void Awake()
	{
		// 閉じるボタン
		GameObject buttonClose = transform.FindChild ("BG/ButtonClose").gameObject;
		UIEventListener.Get (buttonClose).onClick = Close;

		UILabel labelContinuationTitle = this.transform.FindChild ("BG/EffectTab/BodyAlone/Effect/IconTime/Label").GetComponent<UILabel> ();
		UILabel labelTransseExplain = this.transform.FindChild ("BG/EffectTab/BodyAlone/LabelTranse").GetComponent<UILabel> ();
		UILabel labelContinuationTitleChild = this.transform.FindChild ("BG/EffectTab/LabelParent/LabelChild/IconTime/Label").GetComponent<UILabel> ();
		UILabel labelContinuationTitleMax = this.transform.FindChild ("BG/EffectTab/EffectMax/LabelChild/IconTime/MaxLevelText").GetComponent<UILabel> ();

		labelContinuationTitle.text = L10n.Get ("じぞく力");
		labelTransseExplain.text = L10n.Get ("※へんしんモードでは、おうえんスキルは発動しません。");
		labelContinuationTitleChild.text = L10n.Get ("じぞく力");
		labelContinuationTitleMax.text = L10n.Get ("じぞく力MAX");
	}

	public override void Close(GameObject go)
	{
		// ボイス再生
		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.Close);

		// 画面更新
		onClickRefresh ();

		// The voice plays and the refresh callback runs before the base close.
		base.Close (go);
	}

	/// <summary>
	/// Sections added to vr below are laid out only when isView is true, since BeginDraw is called
	/// only in that case.
	/// </summary>
	public void Draw()
	{
		// スキル名を設定
		UILabel LabelSkillName = transform.FindChild ("BG/SkillName").GetComponent<UILabel> ();
		// スキルコメントを設定
		UILabel LabelSkillComment = transform.FindChild ("BG/SkillComment").GetComponent<UILabel> ();
		// スキル効果を設定
		UILabel LabelSkillEffect = transform.FindChild ("BG/EffectTab/BodyAlone/LabelEffectExplain").GetComponent<UILabel> ();

		LabelSkillName.text = adultEffect.item_name;
		LabelSkillComment.text = adultEffect.item_text;
		LabelSkillEffect.text = adultEffect.effect_text;

		// キャラ画像を設定
		UISprite characterSprite = transform.FindChild ("BG/Chara").GetComponent<UISprite>();
		// The sprite is resized to its atlas entry's own width and height, so each character image
		// keeps its native size.
		characterSprite.spriteName =  adultEffect.iconChara;
		UISpriteData tmpUiSpriteData = characterSprite.GetAtlasSprite();
		characterSprite.SetDimensions(tmpUiSpriteData.width,tmpUiSpriteData.height);
		characterSprite.gameObject.SetActive(true);

		// スキルのレア度を設定
		UISprite rareSprite = transform.FindChild ("BG/CharaRare").GetComponent<UISprite>();
		rareSprite.spriteName = adultEffect.imgRare;
		rareSprite.gameObject.SetActive(true);

		GameObject skillObj = transform.FindChild ("BG/IconSkill").gameObject;
		UILabel timeScore = (UILabel)transform.FindChild ("BG/EffectTab/LabelParent/LabelChild/IconTime/LabelTime").GetComponent ("UILabel");
		bool isView = false;

		ViewReplaceList vr = (ViewReplaceList)transform.FindChild("BG/EffectTab").GetComponent("ViewReplaceList");
		// Refresh runs before any AddReplaceList call on this list below.
		vr.Refresh ();

		GameObject bodyAlone = transform.FindChild ("BG/EffectTab/BodyAlone").gameObject;
		CenteringText labelType = transform.FindChild ("BG/EffectTab/LabelParent/LabelChild").GetComponent<CenteringText>();
		// No owned row: the duration at level 1 is shown, and the label group is queued so its
		// level-up position is known.
		if (userAdultEffect == null || userAdultEffect == null)
		{
			AtlasChangeAduleEffect.Draw (skillObj, adultEffect, AtlasChangeAduleEffect.TYPE.Enable);
			timeScore.text = adultEffect.GetAdultTimeValue (1);
			labelType.Refresh ();

			// レベルアップ位置を取得するためにここからopen
			GameObject label = transform.FindChild ("BG/EffectTab/LabelParent").gameObject;
			vr.AddReplaceList (new List<GameObject>() {label});
			isView = true;
		}
		else
		{
			AtlasChangeAduleEffect.Draw (skillObj, adultEffect, AtlasChangeAduleEffect.TYPE.Enable);
			// Owned: the level comes from the row, then LimitAdultCheck decides between a single
			// highlighted value and a before/after pair.
			int lv = ObjectExtensions.ToInt (userAdultEffect ["lv"]);
			if (adultEffect.LimitAdultCheck (lv))
			{
				timeScore.color = Color.white;
				// The bracketed hex is an NGUI inline colour tag; the label colour is set to white
				// first so the tag's colour shows unchanged.
				timeScore.text = string.Format ("[e46400]{0}", adultEffect.GetAdultTimeValue (lv));
				labelType.Refresh ();
			}
			else
			{
				GameObject effect = bodyAlone.transform.FindChild ("Effect").gameObject;
				GameObject level = effect.transform.FindChild ("EffectParent").gameObject;
				UILabel before = level.transform.FindChild ("Before").GetComponent<UILabel>();
				UILabel after = level.transform.FindChild ("After").GetComponent<UILabel>();
				
				// 値をセットし上昇時のレイアウトになるよう位置を調整する
				before.text = adultEffect.GetAdultTimeValue (lv);
				// The "after" value is the duration at the next level, lv+1.
				after.text = adultEffect.GetAdultTimeValue ((lv+1));
				
				float icontime = 164f;
				float space = 60f;
				// Worked example: before 40 wide and after 50 wide gives _x = 40+60+50 = 150. The
				// level group sits at x = 70, and the effect group at -(150-164)/2 = 7. Wider
				// texts shift the group further left: 100 and 100 give _x = 260 and x = -48.
				float _x = before.printedSize.x + space + after.printedSize.x;
				level.transform.localPosition = new Vector3 (before.printedSize.x + 30f, 0, 0);
				
				effect.transform.localPosition = new Vector3 ((_x - icontime) / 2f * -1f, 0, 0);
				effect.SetActive (true);
				vr.AddReplaceList (new List<GameObject>() {effect});
				// The highlighted single-value branch leaves isView false, so that layout never
				// reaches BeginDraw.
				isView = true;
			}
			// An equip value of 1 shows the button as already equipped; any other value shows it
			// as pressable.
			SetEquitButton (ObjectExtensions.ToInt (userAdultEffect ["equip"]) == 1);
		}

		skillObj.SetActive (true);

		// The "new" badge is only ever switched on here, never off.
		if (adultEffect.IsNew ()){
			GameObject han = transform.FindChild("BG/IconNew").gameObject;
			han.SetActive(true);
		}

		if (isView) {
			// マックスレベル設定
			GameObject effectMax = transform.FindChild ("BG/EffectTab/EffectMax").gameObject;
			UILabel lv = effectMax.transform.FindChild ("LabelChild/IconTime/MaxLevelText/MaxLevelScore").GetComponent<UILabel> ();
			// The max entry shows the duration at GetAdultMaxLevel.
			lv.text = adultEffect.GetAdultTimeValue (adultEffect.GetAdultMaxLevel ()).ToString();
			effectMax.transform.FindChild ("LabelChild").GetComponent<CenteringText> ().Refresh ();
			vr.AddReplaceList (new List<GameObject>() {effectMax});
			vr.BeginDraw ();
		}
	}

	/// <summary>
	/// In the equipped state the button is disabled and its event listener is destroyed, so later
	/// taps cannot call OnClickEquip again. In the other state OnClickEquip is bound. In both, the
	/// chosen On/Off child becomes the tween target and supplies the normal sprite.
	/// </summary>
	private void SetEquitButton(bool equipFlg  = false)
	{
		UIButton button = transform.FindChild("BG/ButtonSet").GetComponent<UIButton>();
		GameObject target;
		if (equipFlg)
		{
			button.enabled = false;
			target = transform.FindChild("BG/ButtonSet/On").gameObject;
			UIEventListener uiEvent = button.GetComponent<UIEventListener>();
			if (uiEvent)
			{
				GameObject.Destroy(uiEvent);
			}
			transform.FindChild ("BG/ButtonSet/Off").gameObject.SetActive(false);
		}
		else
		{
			button.enabled = true;
			target = transform.FindChild("BG/ButtonSet/Off").gameObject;
			UIEventListener.Get(button.gameObject).onClick = OnClickEquip;
			transform.FindChild ("BG/ButtonSet/On").gameObject.SetActive(false);
		}
		button.tweenTarget = target;
		button.normalSprite = target.GetComponent<UISprite>().spriteName;
		target.SetActive (true);
		button.gameObject.SetActive (true);
	}

	/// <summary>
	///  装備ボタンをクリック.
	/// </summary>
	public void OnClickEquip(GameObject go)
	{
		// ボイス再生
		switch ((AdultBase.AdultChara)adultEffect.AdultId()) {
		// Characters without a case here equip silently.
		case AdultBase.AdultChara.Hiroshi:
			AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.HiroshiSelectSkill);
			break;
		case AdultBase.AdultChara.Misae:
			AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.MisaeSelectSkill);
			break;
		case AdultBase.AdultChara.ActionK:	// アクションK
			AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.KamenSelectSkill);
			break;
		}

		// The button is switched to equipped right after the callback, so a second tap cannot
		// equip again.
		this.onClickSetEquip (adultEffect);
		SetEquitButton (true);
	}
}
