using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cell of the support skill list. The caller sets adultEffect, ownedAdultEffect and both
/// delegates, calls Draw, and sends taps on the cell to SelectSkill.
/// </summary>
public class SkillBase : MonoBehaviour
{
	public AdultEffect adultEffect;
	/// <summary>
	/// The player's record of this skill ("lv" and "equip"), or null when it is not owned.
	/// </summary>
	public Dictionary<string, object> ownedAdultEffect;

	public System.Action<AdultEffect> onClickDetail = null;
	public DelegateOnClickSetEquip onClickSelectSkill = null;

	public void Draw()
	{
		bool isOwned = ownedAdultEffect != null;
		bool isEquip = isOwned && ObjectExtensions.ToInt(ownedAdultEffect["equip"]) == 1;

		// 装備中なら書類シートがキャラの色になる
		GetComponent<UISprite>().spriteName = adultEffect.SheetSpriteName(isEquip);

		// 未所持のスキルはグレーで、じぞく力はレベル1の値
		GameObject iconSkill = transform.FindChild("IconSkill").gameObject;
		AtlasChangeAduleEffect.Draw(iconSkill, adultEffect, isOwned ? AtlasChangeAduleEffect.TYPE.Enable : AtlasChangeAduleEffect.TYPE.Disable);
		iconSkill.SetActive(true);
		transform.FindChild("LabelSkillName").GetComponent<UILabel>().text = adultEffect.item_name;
		transform.FindChild("IconTime/LabelTime").GetComponent<UILabel>().text = adultEffect.GetAdultTimeValue(isOwned ? ObjectExtensions.ToInt(ownedAdultEffect["lv"]) : 1);

		transform.FindChild("IconEquip").gameObject.SetActive(isEquip);
		transform.FindChild("IconNew").gameObject.SetActive(adultEffect.IsNew());
	}

	/// <summary>
	/// Equips an owned skill, then opens the detail, whose close redraws the list. A skill the player
	/// does not own only opens the detail.
	/// </summary>
	public void SelectSkill(GameObject go)
	{
		AudioPlayer.PlaySingleSE("Select");
		if (ownedAdultEffect != null)
		{
			onClickSelectSkill(adultEffect);
		}
		onClickDetail(adultEffect);
	}
}
