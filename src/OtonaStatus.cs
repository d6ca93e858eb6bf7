using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One adult's card: picture, name and the support skill the player equipped for them. With
/// isSeatSitDown it can seat the adult on a free cheering seat or take them off their seat; with
/// isOpenSkillList it opens their skill list. Draw must run after adultBase is set.
/// </summary>
public class OtonaStatus : MonoBehaviour
{
	public AdultBase adultBase;
	public bool isSeatSitDown = false;		// おうえんせきに座らせる・立たせるボタンを出すか
	public bool isOpenSkillList = false;	// スキル一覧ボタンを出すか

	public DelegateOnClickSeatSitDown onClickSeatSitDown = null;
	public DelegateOnClickSkillList onClickSkillList = null;

	/// <summary>装備中のおうえんスキル (なければnull)</summary>
	private Dictionary<string, object> equipAdultEffect;

	public void Draw()
	{
		UISprite chara = transform.FindChild("Chara").GetComponent<UISprite>();
		chara.spriteName = adultBase.SpriteNameChara();
		chara.gameObject.SetActive(true);
		transform.FindChild("Name").GetComponent<UILabel>().text = adultBase.name;
		transform.FindChild("IconNew").gameObject.SetActive(adultBase.new_flg > 0);

		GameObject buttonSkillList = transform.FindChild("ButtonSkillList").gameObject;
		UIEventListener.Get(buttonSkillList).onClick = OnClickSkillList;
		buttonSkillList.SetActive(isOpenSkillList);
		UIEventListener.Get(transform.FindChild("ButtonSitDown").gameObject).onClick = OnClickSitDown;
		UIEventListener.Get(transform.FindChild("ButtonStandUp").gameObject).onClick = OnClickStandUp;

		Refresh();
	}

	/// <summary>
	/// Redraws the equipped skill and the seat state from user data.
	/// </summary>
	public void Refresh()
	{
		equipAdultEffect = GameData.userData.GetList(Api.Key.AdultCharacter).Find(d => ObjectExtensions.ToInt(d["adult_id"]) == (int)adultBase.adult_id && ObjectExtensions.ToInt(d["equip"]) == 1);

		GameObject skill = transform.FindChild("Skill").gameObject;
		skill.SetActive(equipAdultEffect != null);
		if (equipAdultEffect != null)
		{
			AdultEffect effect = (AdultEffect)GameData.masterData.GetList("adult_effect").Find(d => d["adult_id"].ToInt() == (int)adultBase.adult_id && d["item_id"].ToInt() == ObjectExtensions.ToInt(equipAdultEffect["item_id"]));
			AtlasChangeAduleEffect.Draw(skill.transform.FindChild("IconSkill").gameObject, effect, AtlasChangeAduleEffect.TYPE.Enable);
			skill.transform.FindChild("LabelSkillName").GetComponent<UILabel>().text = effect.item_name;
			skill.transform.FindChild("IconTime/LabelTime").GetComponent<UILabel>().text = effect.GetAdultTimeValue(ObjectExtensions.ToInt(equipAdultEffect["lv"]));
		}

		// 座っているおとなは背景がキャラの色になる
		bool isSit = FindSeat(true) != null;
		GetComponent<UISprite>().spriteName = adultBase.GetBgSpriteName(isSit);
		// Only an adult with an equipped skill can sit, and only while a free seat is open.
		transform.FindChild("ButtonSitDown").gameObject.SetActive(isSeatSitDown && !isSit && equipAdultEffect != null && FindSeat(false) != null);
		transform.FindChild("ButtonStandUp").gameObject.SetActive(isSeatSitDown && isSit);
	}

	/// <summary>
	/// With isSit, the seat this adult sits on; otherwise the first open seat with nobody on it. Null
	/// when there is none.
	/// </summary>
	private Dictionary<string, object> FindSeat(bool isSit)
	{
		Dictionary<string, object> seatList = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.YellSeat];
		foreach (KeyValuePair<string, object> seat in seatList)
		{
			AdultSeat adultSeat = new AdultSeat((Dictionary<string, object>)seat.Value);
			if (isSit ? (adultSeat.IsActived() && adultSeat.adult_id == adultBase.adult_id) : (adultSeat.IsReleased() && !adultSeat.IsActived()))
			{
				return (Dictionary<string, object>)seat.Value;
			}
		}
		return null;
	}

	public void OnClickSkillList(GameObject go)
	{
		onClickSkillList(adultBase);
	}

	/// <summary>
	/// Seats the adult with the equipped skill at its level. The seats are sent to the server with the
	/// next equipment update, as SkillList.SetEquip does.
	/// </summary>
	public void OnClickSitDown(GameObject go)
	{
		Dictionary<string, object> seat = FindSeat(false);
		if (seat == null || equipAdultEffect == null)
		{
			return;
		}
		AudioPlayer.PlaySingleSE("Select");
		seat["adult_id"] = (int)adultBase.adult_id;
		seat["item_id"] = equipAdultEffect["item_id"];
		seat["level"] = equipAdultEffect["lv"];
		UserAdultData.ResetYellSeat();
		onClickSeatSitDown(adultBase);
	}

	/// <summary>
	/// Empties the adult's seat; ResetYellSeat then moves the seated adults to the front seats.
	/// </summary>
	public void OnClickStandUp(GameObject go)
	{
		Dictionary<string, object> seat = FindSeat(true);
		if (seat == null)
		{
			return;
		}
		AudioPlayer.PlaySingleSE("Select");
		seat["adult_id"] = 0;
		seat["item_id"] = 0;
		seat["level"] = 0;
		UserAdultData.ResetYellSeat();
		onClickSeatSitDown(adultBase);
	}
}
