/*
 * Draws one costume card tile in a list. A CosplayBase arrives either through SetCosplayBase or by
 * card id in DrawCosplayId. Draw then fills the artwork, rarity, names, new badge and level
 * digits, reading the user's owned-card record to decide between the enabled and disabled art.
 * Ownership found while drawing is kept in isHas, which IsHasSortView combines with the base's
 * isNew flag. SetBackground picks the frame sprite by comparing the card id with the equipped and
 * mutate card ids in user data.
 */
using UnityEngine;

public class CosplayBox : MonoBehaviour, ICosplayBox
{
	/// <summary>
	/// Set only by SetCosplayBase; until then the getters return fixed fallbacks instead of
	/// touching cosplayBase.
	/// </summary>
	private bool isInitialize = false;
	/// <summary>
	/// Becomes true only inside Draw when the user owns the card, and nothing here sets it back to
	/// false.
	/// </summary>
	private bool isHas = false;
	private CosplayBase cosplayBase;
	
	public CosplayBox()
	{
	}
	
	public void SetCosplayBase(CosplayBase cb)
	{
		cosplayBase = cb;
		isInitialize = true;
	}
	
	public int GetCosplayId()
	{
		if (!isInitialize)
		{
			// An uninitialised tile reports the fixed id 1000.
			return 1000;
		}
		return cosplayBase.card_id;
	}
	
	public bool IsHasSortView()
	{
		if (!isInitialize)
		{
			return false;
		}
		// Before any Draw has found the card owned, only the master isNew flag counts.
		return isHas || cosplayBase.isNew;
	}

	public void Draw()
	{
		// List view: no detail panel, and the level is shown.
		Draw(false);
	}
	
	public void Draw(bool viewDetail, bool hideLevel = false)
	{
		// This checks cosplayBase rather than isInitialize, so SetCosplayBase(null) also makes
		// Draw a no-op.
		if (cosplayBase == null)
		{
			return;
		}
		
		GameObject imageObj = transform.FindChild("CosplayImage").gameObject;
		GameObject rareObj = transform.FindChild("RareImage").gameObject;
		UILabel first = transform.FindChild("NameFirst").GetComponent<UILabel>();
		UILabel last = transform.FindChild("NameLast").GetComponent<UILabel>();
		GameObject levelBg = transform.FindChild("LevelBG").gameObject;
		GameObject levelObj1 = levelBg.transform.FindChild("Level1").gameObject;
		GameObject levelObj10 = levelBg.transform.FindChild("Level10").gameObject;
		GameObject newImage = transform.FindChild("Background/New").gameObject;
		
		GameObject cosplayDetail = transform.FindChild("CosplayDetailLevel").gameObject;
		
		// The owned-card entry whose "id" equals this card id; null means the user does not own
		// it.
		System.Collections.Generic.Dictionary<string, object> userCosplay = GameData.userData.GetListValue(Api.Key.Card, "id", cosplayBase.card_id.ToString());
		
		AtlasChangeCosplay.TYPE changeCosplay = AtlasChangeCosplay.TYPE.Disable;
		
		// The detail view always shows the enabled artwork, even for an unowned card.
		if (userCosplay != null || viewDetail)
		{
			changeCosplay = AtlasChangeCosplay.TYPE.Enable;
		}
		AtlasChangeCosplay.Draw(imageObj, cosplayBase, changeCosplay);
		imageObj.SetActive(true);
		
		if (cosplayBase.isNew)
		{
			newImage.SetActive(true);
		}
		else
		{
			newImage.SetActive(false);
		}
		
		first.text = cosplayBase.name1;
		// A single-part name hides the second label and moves the first down to y -68.
		if (cosplayBase.name2 != string.Empty) {
			last.text = cosplayBase.name2;
		} else {
			last.gameObject.SetActive(false);
			first.transform.localPosition = new Vector3(0, -68, 0);
		}
		rareObj.GetComponent<UISprite>().spriteName = cosplayBase.imgRare;
		rareObj.SetActive(true);
		if (!hideLevel && viewDetail)
		{
			cosplayDetail.SetActive(true);
		}
		
		if (userCosplay != null && !hideLevel)
		{
			// The level is drawn as two digit sprites, ones = lv % 10 and tens = lv / 10; for
			// example, lv 23 gives score_num_3 and score_num_2, and lv 7 shows only score_num_7
			// with the tens sprite hidden.
			int lv = userCosplay["lv"].ToInt();
			GameObject obj;
			GameObject obj10;


			// The detail view writes into the NowLevel digits of the detail panel, and the list
			// view into the LevelBG digits.
			if (viewDetail)
			{
				obj = cosplayDetail.transform.FindChild("NowLevel/Level1").gameObject;

			}
			else
			{
				obj = levelObj1;
			}
			if (viewDetail)
			{
				obj10 = cosplayDetail.transform.FindChild("NowLevel/Level10").gameObject;

			}
			else
			{
				obj10 = levelObj10;
			}
			
			if (lv > 0) {
				obj.SetActive(true);
				obj.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", lv % 10);
			}
			if (lv > 9) {
				obj10.SetActive(true);
				obj10.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", lv / 10);
			}
			else
			{
				obj10.SetActive(false);
			}
			if (!viewDetail)
			{
				levelBg.SetActive(true);
			}
			isHas = true;
		}
		else if (!hideLevel && viewDetail)
		{
			// An unowned card in the detail view gets the "mod_32" sprite behind its level area.
			UISprite sprite = cosplayDetail.transform.FindChild("CosplayDetailLvBG").gameObject.GetComponent<UISprite>();
			sprite.spriteName = "mod_32";

		}

		if (!hideLevel && viewDetail)
		{
			// The maximum level uses the same ones/tens split as the current level; for example,
			// max 40 gives score_num_0 and score_num_4.
			int maxLv = cosplayBase.GetMaxLevel();
			GameObject obj10 = cosplayDetail.transform.FindChild("MaxLevel/Level10").gameObject;
			GameObject obj = cosplayDetail.transform.FindChild("MaxLevel/Level1").gameObject;
			if (maxLv > 0) {
				obj.SetActive(true);
				obj.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", maxLv % 10);
			}
			if (maxLv > 9) {
				obj10.SetActive(true);
				obj10.GetComponent<UISprite>().spriteName = string.Format("score_num_{0}", maxLv / 10);
			}
		}


		// The background is recomputed on every draw, so equip or mutate changes show up on
		// redraw.
		SetBackground();
	}
	
	public void DrawCosplayId(int cosplayId)
	{
		DrawCosplayId(cosplayId, false);
	}
	
	public void DrawCosplayId(int cosplayId, bool viewDetail)
	{
		// The card_id of each master row is parsed and compared; if no row matches, the tile is
		// left untouched.
		var cosplayRow = GameData.masterData.GetList("cosplay_base").Find((d) => int.Parse(d["card_id"]) == cosplayId);
		if (cosplayRow == null)
		{
			return;
		}
		CosplayBase cosplayBase = (CosplayBase)cosplayRow;
		
		SetCosplayBase(cosplayBase);
		Draw(viewDetail);
	}
	
	public void SetBackground()
	{
		UISprite bg = transform.FindChild("Background").GetComponent<UISprite>();
		// The equipped check comes first, so a card that matches both ids gets the selected frame.
		if (cosplayBase.card_id == GameData.userData.GetInt(Api.Key.EquipCardID))
		{
			bg.spriteName = "costumebox_selected";
		}
		else if (cosplayBase.card_id == GameData.userData.GetInt(Api.Key.MutateCardID))
		{
			bg.spriteName = "costumebox2";
		}
		else
		{
			bg.spriteName = "costumebox";
		}
	}
}
