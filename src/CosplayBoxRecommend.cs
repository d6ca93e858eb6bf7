/*
 * Draws a recommended-costume tile. SetCosplayBase stores the base, looks up its cosplay_recommend
 * row and caches three background objects; it must run first, because Draw and SetBackground
 * return early otherwise. Draw shows an owned costume with enabled art, its level and the
 * after-get text, and an unowned one with disabled art, no level and the before-get text. Both
 * cases also get the names, rarity, new badge and top text, and SetBackground shows exactly one of
 * the Set, Mutate and Normal backgrounds.
 */
using UnityEngine;

public class CosplayBoxRecommend : MonoBehaviour, ICosplayBox
{
	private bool isInitialize = false;
	private bool isHas = false;
	private CosplayBase cosplayBase;
	private CosplayRecommend cosplayRecommend;
	private GameObject backGroundNormal;
	private GameObject backGroundSet;
	private GameObject backGroundMutate;
	
	public CosplayBoxRecommend()
	{
	}
	
	public void SetCosplayBase(CosplayBase cb)
	{
		cosplayBase = cb;
		// Matches the master row whose card_id, converted with ToInt, equals this card's id.
		cosplayRecommend = (CosplayRecommend)GameData.masterData.GetList("cosplay_recommend").Find((d) => StringExtensions.ToInt(d["card_id"]) == cb.card_id);
		backGroundNormal = transform.FindChild("BG/Normal").gameObject;
		backGroundSet = transform.FindChild("BG/Set").gameObject;
		backGroundMutate = transform.FindChild("BG/Mutate").gameObject;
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
		return isHas || cosplayBase.isNew;
	}
	
	public void Draw()
	{
		if (!isInitialize)
		{
			return;
		}
		
		GameObject imageObj = transform.FindChild("BG/cosplay/CosplayImage").gameObject;
		UILabel first = transform.FindChild("BG/cosplay/NameFirst").GetComponent<UILabel>();
		UILabel last = transform.FindChild("BG/cosplay/NameLast").GetComponent<UILabel>();
		UISprite rareObj = transform.FindChild("BG/cosplay/RareImage").GetComponent<UISprite>();
		AtlasNumber lvObj = transform.FindChild("BG/cosplay/LevelBG/Level").GetComponent<AtlasNumber>();
		GameObject newObj = transform.FindChild("BG/cosplay/New").gameObject;
		UILabel label = transform.FindChild("BG/Label").GetComponent<UILabel>();
		UILabel innerLabel = transform.FindChild("BG/InnerBG/Label").GetComponent<UILabel>();
		
		System.Collections.Generic.Dictionary<string, object> userCosplay = GameData.userData.GetListValue(Api.Key.Card, "id", cosplayBase.card_id.ToString());
		// Ownership is latched into isHas, which is never reset here, and IsHasSortView reads it
		// as well.
		if (userCosplay != null || userCosplay != null)
		{
			isHas = true;
		}
		
		if (isHas)
		{
			AtlasChangeCosplay.Draw(imageObj, cosplayBase, AtlasChangeCosplay.TYPE.Enable);
			
			lvObj.number = ObjectExtensions.ToInt(userCosplay["lv"]);
			innerLabel.text = cosplayRecommend.explainAfterGet;
		}
		else
		{
			AtlasChangeCosplay.Draw(imageObj, cosplayBase, AtlasChangeCosplay.TYPE.Disable);
			// Hides the whole LevelBG parent of the number, not just the digits.
			lvObj.gameObject.transform.parent.gameObject.SetActive(false);
			innerLabel.text = cosplayRecommend.explainBoeforeGet;
        }
		
		if (cosplayBase.name2 != string.Empty)
		{
			first.text = cosplayBase.name1;
			last.text = cosplayBase.name2;
		}
		else
		{
			first.text = cosplayBase.name1;
			last.gameObject.SetActive(false);
			// A single-part name hides the second label and moves the first down to y -68.
			first.transform.localPosition = new Vector3(0, -68, 0);
		}
		
		rareObj.spriteName = cosplayBase.imgRare;
		
		newObj.SetActive(cosplayBase.isNew);
		
		label.text = cosplayRecommend.explainTop;
		
		SetBackground();
	}
	
	public void SetBackground()
	{
		if (!isInitialize)
		{
			return;
		}
		
		// All three are switched off first, so only the chosen background stays visible; the
		// equipped check wins over mutate.
		backGroundSet.SetActive(false);
		backGroundMutate.SetActive(false);
		backGroundNormal.SetActive(false);
		
		if (cosplayBase.card_id == GameData.userData.GetInt(Api.Key.EquipCardID))
		{
			backGroundSet.SetActive(true);
		}
		else if (cosplayBase.card_id == GameData.userData.GetInt(Api.Key.MutateCardID))
		{
			backGroundMutate.SetActive(true);
		}
		else
		{
			backGroundNormal.SetActive(true);
		}
	}
}
