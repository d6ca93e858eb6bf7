using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Detail dialog for one costume: its tile, its effect tabs and, for an owned costume opened from a
/// list, buttons that equip it or make it the transform costume. A reward preview shows no level and
/// no buttons. The caller sets clickCloseCosplayDetail and then calls SetCosplayID.
/// </summary>
public class CosplayDetail : DialogBase
{
	public ClickCloseCosplayDetail clickCloseCosplayDetail = null;

	private int cosplayId;

	protected override void Awake()
	{
		// 閉じるボタン
		GameObject buttonClose = transform.FindChild("BG/ButtonClose").gameObject;
		UIEventListener.Get(buttonClose).onClick = Close;
	}

	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		CloseDetail(go);
	}

	/// <summary>
	/// Closes without the close voice, so the costume change voice is not cut off.
	/// </summary>
	private void CloseDetail(GameObject go)
	{
		// 呼び出し元の表示を戻す
		if (clickCloseCosplayDetail != null)
		{
			clickCloseCosplayDetail();
		}
		base.Close(go);
	}

	/// <summary>
	/// isReward is true when the costume is shown as a reward rather than picked from the player's
	/// list; the level is then hidden and nothing can be equipped.
	/// </summary>
	public void SetCosplayID(int cosplayId__, CosplayBoxEffect.Tab tab, bool isReward)
	{
		cosplayId = cosplayId__;
		CosplayBase cosplayBase = (CosplayBase)GameData.masterData.GetList("cosplay_base").Find(d => StringExtensions.ToInt(d["card_id"]) == cosplayId);

		// コスプレ
		CosplayBox cosplayBox = transform.FindChild("BG/CosplayBox").GetComponent<CosplayBox>();
		cosplayBox.SetCosplayBase(cosplayBase);
		cosplayBox.Draw(true, isReward);
		transform.FindChild("BG/Text").GetComponent<UILabel>().text = cosplayBase.text;

		// 効果 (注意書きのダイアログはこのダイアログに重ねる)
		CosplayBoxEffect cosplayBoxEffect = transform.FindChild("BG/CosplayBoxEffect").GetComponent<CosplayBoxEffect>();
		cosplayBoxEffect.parentObj = gameObject;
		cosplayBoxEffect.SetCosplayBase(cosplayBase);
		cosplayBoxEffect.Draw(tab, true);

		// 持っていないコスプレ、ごほうびのコスプレは装備できない
		if (isReward || GameData.userData.GetListValue(Api.Key.Card, "id", cosplayId.ToString()) == null)
		{
			return;
		}
		GameObject buttonSet = transform.FindChild("BG/ButtonSet").gameObject;
		UIEventListener.Get(buttonSet).onClick = OnClickSet;
		buttonSet.SetActive(true);

		// へんしんコスプレはひとりでランの画面で、へんしんが使えるときだけ
		if (tab == CosplayBoxEffect.Tab.Alone && GameData.userData.isMutate())
		{
			GameObject buttonMutate = transform.FindChild("BG/ButtonMutate").gameObject;
			UIEventListener.Get(buttonMutate).onClick = OnClickMutate;
			buttonMutate.SetActive(true);
		}
	}

	/// <summary>
	/// Equips this costume. When it is the transform costume, the card equipped until now takes that
	/// place, so one card never fills both.
	/// </summary>
	public void OnClickSet(GameObject go)
	{
		Equip(Api.Key.EquipCardID, Api.Key.EquipCardLevel, Api.Key.MutateCardID, Api.Key.MutateCardLevel, go);
	}

	/// <summary>
	/// Makes this costume the transform costume; the equipped one swaps places as in OnClickSet.
	/// </summary>
	public void OnClickMutate(GameObject go)
	{
		Equip(Api.Key.MutateCardID, Api.Key.MutateCardLevel, Api.Key.EquipCardID, Api.Key.EquipCardLevel, go);
	}

	/// <summary>
	/// Puts this costume in the place idKey names; when it filled the other place, the card it
	/// replaces there moves to that one.
	/// </summary>
	private void Equip(string idKey, string levelKey, string otherIdKey, string otherLevelKey, GameObject go)
	{
		List<Dictionary<string, object>> cards = GameData.userData.GetList(Api.Key.Card);
		Dictionary<string, object> card = cards.Find(d => d["id"].ToInt() == cosplayId);
		Dictionary<string, object> oldCard = cards.Find(d => d["id"].ToInt() == GameData.userData.GetInt(idKey));
		if (cosplayId == GameData.userData.GetInt(otherIdKey) && oldCard != null)
		{
			GameData.userData.Set(otherIdKey, oldCard["id"]);
			GameData.userData.Set(otherLevelKey, oldCard["lv"]);
		}
		GameData.userData.Set(idKey, card["id"]);
		GameData.userData.Set(levelKey, card["lv"]);
		// the Menu shows the costume now on, as the supporter screen shows its supporter
		MenuController menuController = FindObjectOfType<MenuController>();
		if (menuController != null)
		{
			menuController.SetCosplay();
		}

		AudioUtil.RandomPlayVoice(AudioUtil.Words.CosplayChange);
		CloseDetail(go);
	}
}
