/*
 * Fills a skill-caution dialog by cloning the effectIn prefab for each effect view that passes
 * IsReleaseText for the given type, stacking the clones inside BG/ScrollView. Each clone's sprites
 * and texts come from its effect view.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillCaution : DialogBase {
	public GameObject effectIn;
	
	public void Draw(Dictionary<int, EffectBase> listEffectBase, EffectView.ReleaseTextType releaseTextType) {
		//閉じるボタン
		var button_close = gameObject.transform.FindChild("BG/ButtonClose").gameObject;
		// Assignment replaces any earlier click handler on the close button.
		UIEventListener.Get(button_close).onClick = Close;
		//インのサイズ
		var in_position = new Vector3(0f, -225f, 0f);
		var in_scale = new Vector3(1f, 1f, 1f);
		var in_rot = Quaternion.identity;
		//スクロールビュー
		var scroll_view = transform.FindChild("BG/ScrollView").gameObject;
		//振り分け
		foreach(var data  in listEffectBase) {
			//リストを回してUI生成
			var listEffectView = data.Value.GetListEffectView();
			foreach(var effectData in listEffectView) {
				//スキルの注意喚起がいらないものはスルー
				if(!effectData.IsReleaseText(releaseTextType)) {
					continue;
				}
				//インだして
				var in_clone = Object.Instantiate(effectIn) as GameObject;
				in_clone.transform.parent = scroll_view.transform;
				in_clone.transform.localPosition = in_position;
				in_clone.transform.localRotation = in_rot;
				in_clone.transform.localScale = in_scale;
				//条件に合わせて設定
				var bg_head = in_clone.transform.FindChild("BgHead").gameObject;
				bg_head.GetComponent<UISprite>().spriteName = effectData.CategorySpriteName();
				bg_head.transform.FindChild("Image").GetComponent<UISprite>().spriteName = effectData.CategoryImageSpriteName();
				var bg_body = in_clone.transform.FindChild("BgBody").gameObject;
				bg_body.GetComponent<UISprite>().spriteName = effectData.BgSpriteName();
				//パラメーター有りか無しかで表示分け
				var explain = bg_body.transform.FindChild("Explain").gameObject;
				var explainFull = bg_body.transform.FindChild("ExplainFull").gameObject;
				var parameter = bg_body.transform.FindChild("Parameter").gameObject;
				// With a parameter, the short explanation and the parameter label (the EffectBase
				// unit after 〇) show and the full-width text hides; otherwise the reverse.
				if( effectData.IsViewParameter() ){
					explain.GetComponent<UILabel>().text = effectData.comment;
					parameter.GetComponent<UILabel>().text = L10n.Format("〇{0}", data.Value.unit);
					explainFull.SetActive(false);
					explain.SetActive(true);
					parameter.SetActive(true);
				}else{
					explainFull.GetComponent<UILabel>().text = effectData.comment;
					explain.SetActive(false);
					parameter.SetActive(false);
					explainFull.SetActive(true);
				}
				var other_explain = in_clone.transform.FindChild("OtherExplain").GetComponent<UILabel>();
				// The next clone lands OtherExplain height plus 50 lower, so from the start of
				// -225 a label 100 high puts the second clone at -375.
				other_explain.text = effectData.skill_text;
				//他のindがかぶらないようにする
				in_position -= new Vector3(0f, other_explain.height + 50f, 0f);
				//表示状態にしておく
				bg_head.SetActive(true);
				bg_body.SetActive(true);
			}
		}
		// Resetting after all clones are added lets the scroll view measure the full stacked
		// content.
		scroll_view.GetComponent<UIScrollView>().ResetPosition();
	}

	public override void Close(GameObject go) {
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}
}
