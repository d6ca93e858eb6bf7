/*
 * Shows the equipped costume on the pre-battle screen: its sprite, icon, two name labels, rarity
 * badge and up to three battle-skill panels. Start draws it once. After that, Update reads the
 * equipped card ID every frame and redraws only when the ID changes. UpdateCosPlay takes the
 * costume's effect rows from master data and keeps the battle effects. It expands each one into
 * views that fill the skillObject slots in order, then hides or reuses the slots left over.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreBattleCosplay : MonoBehaviour {
	public UISprite cosPlaySprite;
	public UISprite cosPlayIcon;
	public UISprite rarityImage;
	public GameObject[] skillObject;

	private int cosPlayID;
	/// <summary>
	/// The last card ID that was drawn. Update compares against it so the redraw runs once per
	/// change, not every frame.
	/// </summary>
	private int beforCosPlayID;

	List<Dictionary<string, string>> dictCosplayEffect = new List<Dictionary<string, string>> ();

	void Start () {
		cosPlayID = GameData.userData.GetInt(Api.Key.EquipCardID);
		beforCosPlayID = cosPlayID;
		UpdateCosPlay ();
	}

	void Update () {
		cosPlayID = GameData.userData.GetInt(Api.Key.EquipCardID);
		if (cosPlayID == beforCosPlayID) {
			return;
		}
		UpdateCosPlay ();
		beforCosPlayID = cosPlayID;
	}

	public void UpdateCosPlay () {
		dictCosplayEffect = GameData.masterData.GetList ("cosplay_effect").FindAll (d => d ["card_id"] == cosPlayID.ToString());
		List<Dictionary<string, string>> effectBaseList = GameData.masterData.GetList("effect_base");
		Dictionary<int, EffectBase> listEffectBase = new Dictionary<int, EffectBase>();
		// The foreach converts each row to CosplayEffect. Rows with effect_id 0 are skipped.
		// Results are keyed by the row id, so a repeated id keeps only the last effect.
		foreach (CosplayEffect ce in dictCosplayEffect) {
			if (int.Parse(ce.effect_id.ToString()) == 0) {
				continue;
			}
			EffectBase eb = (EffectBase)effectBaseList.Find (d => d ["effect_id"] == ce.effect_id.ToString ());
			if (ce.isBattleEffect ()) {
				listEffectBase [ce.id] = eb;
			}
		}
		List<EffectView> listEffectView = new List<EffectView>();
		// cnt is the 1-based index of the next free panel, so skillObject needs at least three
		// entries. The break leaves only the inner loop, but every later inner loop breaks at once
		// too, so at most three views are drawn.
		int cnt = 1;
		foreach (KeyValuePair<int, EffectBase> kvp in listEffectBase) {
			listEffectView = kvp.Value.GetListEffectView();
			foreach (EffectView ev in listEffectView) {
				if (cnt > 3) {
					break;
				}
				GameObject skillPanel = skillObject [cnt - 1];
				skillPanel.SetActive (true);
				BattleEffectViewSetting (skillPanel, ev, kvp.Value);
				cnt++;
			}
		}
		// over holds the first unused slot. Example: two views leave cnt at 3, so only panel 3 is
		// hidden. With no views cnt stays 1: panel 1 stays visible with a localized no-skill
		// message, and panels 2 and 3 are hidden.
		int over = cnt;
		for (int i = cnt; i < 4; i++) {
			GameObject skillPanel = skillObject [i-1];
			GameObject skillCategory = skillPanel.transform.FindChild ("SkillCategory").gameObject;
			skillCategory.SetActive (false);
			if (over == 1 && i == 1) {
				GameObject label = skillPanel.transform.FindChild ("Label").gameObject;
				UILabel labelText = label.GetComponent<UILabel> ();
				labelText.text = L10n.Get("みんなでランのスキルを持ってないゾ");
			} else {
				skillPanel.SetActive (false);
			}
		}
		AtlasChangeCosplay.DrawCosplayId (cosPlaySprite.gameObject , cosPlayID,AtlasChangeCosplay.TYPE.Enable);
		AtlasChangeCosplay.DrawCosplayId (cosPlayIcon.gameObject , cosPlayID,AtlasChangeCosplay.TYPE.Icon);
		Dictionary<string, string> cosplaybase = GameData.masterData.GetList ("cosplay_base").Find (s => int.Parse (s ["card_id"]) == cosPlayID);
		UILabel label1 = GameObject.Find ("Cosplay/Name1").GetComponent<UILabel> ();
		UILabel label2 = GameObject.Find ("Cosplay/Name2").GetComponent<UILabel> ();
		label1.text = cosplaybase ["name1"];
		label2.text = cosplaybase ["name2"];
		rarityImage.spriteName = RareImgPath (int.Parse (cosplaybase ["rare"]));
	}

	private void BattleEffectViewSetting (GameObject parentEffect, EffectView effectView, EffectBase effectBase) {
		GameObject label = parentEffect.transform.FindChild ("Label").gameObject;
		UILabel labelText = label.GetComponent<UILabel> ();
		labelText.GetComponent<UILabel>().text = effectView.comment2;

		GameObject skillCategory = parentEffect.transform.FindChild ("SkillCategory").gameObject;
		skillCategory.SetActive (true);
		UISprite skillCategorySprite = skillCategory.GetComponent<UISprite> ();
		skillCategorySprite.spriteName = effectView.BattleCategoryIconSpriteName ();
	}

	/// <summary>
	/// Rarities 9, 4, 3 and 2 each have their own badge sprite. Any other value falls back to the
	/// plain one.
	/// </summary>
	private string RareImgPath (int rare) {
		switch (rare) {
		case 9:
			return "rare_sp_jp";
		case 4:
			return "rare_ssr_jp";
		case 3:
			return "rare_sr_jp";
		case 2:
			return "rare_r_jp";
		default:
			return "rare_n_jp";
		}
	}
}
