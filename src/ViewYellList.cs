/*
 * Draws one seat row of the list built by ViewYell. The owner sets panelMain, index, seatInfo,
 * releaseCondition and the three delegates before calling Draw. Draw wraps seatInfo in an
 * AdultSeat and activates one of the SeatLock, SeatActive or SeatEmpty children. Clicks are
 * forwarded to the owner's delegates, except unlock, which opens Yell/ReleaseDetail itself and
 * passes on refreshYellList.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewYellList : MonoBehaviour
{
	public GameObject		panelMain;
	public int				index;			// yell_seat テーブルにあるPrimaryKey
	/// <summary>
	/// Default seat fields, all stored as strings, which stay in use when the owner does not assign
	/// seatInfo before Draw.
	/// </summary>
	public Dictionary<string, object> seatInfo = new Dictionary<string, object>() {
		{ "released", "0" },
		{ "adult_id", "0" },
		{ "item_id", "0" },
		{ "level", "0" },
	};
	/// <summary>
	/// Default release condition; SeatLock reads explain_list from it, and OnClickSeatRelease
	/// passes the whole dictionary to the detail dialog.
	/// </summary>
	public Dictionary<string, object> releaseCondition = new Dictionary<string, object>() {
		{ "condition", string.Empty },
		{ "condition_status", 0 },
		{ "counter", 0 },
		{ "limit", 0 },
		{ "coin", 0 },
		{ "explain", string.Empty },
		{ "explain_list", string.Empty },
		{ "counter_status", string.Empty },
		{ "sub_text1", string.Empty},
		{ "sub_text2", string.Empty},
	};
	public DelegateRefreshYellList	refreshYellList;
	public DelegateOnClickSeatList	onClickSeatList;
	public DelegateOnClickSkillList	onClickSkillList;

	private AdultSeat adultSeat;
	private bool isExec = false;
	//============ delegate ==========
	private void Awake()
	{
		// ローカライズ
		UILabel labelLock = transform.FindChild("SeatEmpty/LabelLock").GetComponent<UILabel>();
		labelLock.text = L10n.Get("おうえんしてくれる\nおとなを呼ぶ");
	}

	public void Draw()
	{
        adultSeat = new AdultSeat(seatInfo);
        // Lock is checked first, so a seat that is both locked and active shows as locked, and a
        // seat that is neither shows as empty.
        if (adultSeat.IsLocked ()) {
			SeatLock ();
		} else if (adultSeat.IsActived ()) {
			SeatActive ();
		} else {
			SeatEmpty ();
		}
	}

	private void SeatActive()
	{
		GameObject seatActive = transform.FindChild("SeatActive").gameObject;
		GameObject buttonYellList = transform.FindChild("ListBg").gameObject;
		GameObject buttonChara = seatActive.transform.FindChild("ButtonChara").gameObject;
		GameObject buttonSkill = seatActive.transform.FindChild("IconSkill").gameObject;
		UILabel labelTime = seatActive.transform.FindChild("IconTime/LabelTime").GetComponent<UILabel>();
		UILabel labelSkillName = seatActive.transform.FindChild("LabelSkillName").GetComponent<UILabel>();

        // The effect supplies the character sprite, the row background, the time text for the
        // seat's level and the skill name.
        AdultEffect effect = adultSeat.GetAdultEffect();
        buttonChara.GetComponent<UISprite> ().spriteName = effect.yellChara;
		buttonYellList.GetComponent<UIButton>().normalSprite = effect.yellBg;
		labelTime.text = effect.GetAdultTimeValue(adultSeat.level);
		labelSkillName.text = effect.item_name;

        AtlasChangeAduleEffect.Draw(buttonSkill, effect, AtlasChangeAduleEffect.TYPE.Enable);

		// ================= Delegate 設定 ===================
		UIEventListener.Get(buttonChara).onClick = OnClickSeatList;
		UIEventListener.Get(buttonSkill).onClick = OnClickSkillList;
		UIEventListener.Get(buttonYellList).onClick = OnClickSkillList;
		SetSeatSprite();
		// This is the only place the background button is enabled, so in the locked and empty
		// states it keeps the state the prefab gives it.
		buttonYellList.GetComponent<UIButton>().enabled = true;
		seatActive.SetActive(true);
	}

	private void SeatEmpty()
	{
		GameObject seatEmpty = transform.FindChild("SeatEmpty").gameObject;
		// ================= Delegate 設定 ===================
		UIEventListener.Get(seatEmpty).onClick = OnClickSeatList;

		SetSeatSprite();
		seatEmpty.SetActive(true);
	}

	private void SeatLock()
	{
		GameObject seatLock = transform.FindChild("SeatLock").gameObject;

		GameObject buttonUnlock = seatLock.transform.FindChild("BtnGet2").gameObject;
		UILabel labelUnlockCondition = seatLock.transform.FindChild("LabelLock").GetComponent<UILabel>();
		// The unlock text is the explain_list field that ViewYell chose for this seat.
		labelUnlockCondition.text = releaseCondition["explain_list"].ToString();
		// ================= Delegate 設定 ===================
		UIEventListener.Get(buttonUnlock).onClick = OnClickSeatRelease;

		SetSeatSprite();
		seatLock.SetActive(true);
	}

	//============ OnClick ===============
	public void OnClickSeatList(GameObject go) {
		if (isExec) {
			return;
		}
		isExec = true;
		onClickSeatList ();
		isExec = false;
	}

	public void OnClickSkillList(GameObject go)
	{
		if (isExec)
		{
			return;
		}
		isExec = true;

		// adultSeat is set by Draw, so this handler relies on Draw having run first.
		onClickSkillList(adultSeat.GetAdultBase());
		isExec = false;
	}

    public void OnClickSeatRelease(GameObject go) {
		if (isExec) {
			return;
		}
		isExec = true;
		AudioPlayer.PlaySingleSE ("Select");
		// 解放条件ウィンドウをひらく
		GameObject dialog = DialogController.Open(panelMain, "Yell/ReleaseDetail", true);
		YellReleaseDetail yellRelease = dialog.transform.FindChild(DialogBase.childName).GetComponent<YellReleaseDetail>();
		yellRelease.refreshYellList = refreshYellList;
		yellRelease.releaseCondition = releaseCondition;
		yellRelease.Draw();
        isExec = false;
	}

	//============ その他 ===============
	/// <summary>
	/// おうえんせきのボタン周りの表示
	/// </summary>
	private void SetSeatSprite() {
        UISprite spriteBack = transform.FindChild("BackGround").GetComponent<UISprite>();
        spriteBack.spriteName = adultSeat.GetSeatSpriteName();
	}
}
