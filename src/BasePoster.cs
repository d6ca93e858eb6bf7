/*
 * Declares a size-and-kind category enum, a set of callback delegate signatures for clicks,
 * refreshes, retries and modal checks, and an internal interface for cosplay display boxes.
 */
using UnityEngine;
using System.Security.Cryptography;

public enum SEType
{
    S,
    M,
    L,
    LL,
    Medal,
    Curry,
}
public delegate void OnClickMutateCancel();
public delegate void OnClickMutateClose();
public delegate void OnClickMutateStart();
public delegate void OnClickReceiveOne( int presentNo );
public delegate void ClickscrollView (bool flg);
public delegate void ClickCloseGachaResult();
public delegate void OnClickSetScrollView(bool isView);
public delegate  void ClickLevelSupporter(SupporterBase supporterBase, bool unlockCondition);
/// <summary>
/// When go is left out it defaults to null, so handlers must accept a missing object.
/// </summary>
public delegate  void ClickUnLockSupporter(SupporterBase supporterBase, bool unlockCondition, GameObject go = null);
public delegate void ClickFinish();
public delegate void ClickReloadSupporter();
public delegate void RequesetSendFunc(bool flg);
/// <summary>
/// IsModalOpen and ViewGachaRetry are the only delegates here that return a value; on a multicast
/// invocation only the last handler's bool is returned.
/// </summary>
public delegate bool IsModalOpen ();
public delegate void CloseGachaResult();
public delegate void ClickCloseCosplayDetail();
public delegate void ClickPostClose();
public delegate void ClickCloseEvent();
public delegate void ClickReload();
public delegate void ClickRetry();
public delegate void DelegateClickClose();
public delegate void DelegateClickRefresh();
public delegate void DelegateOnClickBingoMount(int bingoIndex);
public delegate void DelegateOnClickDailyMount(int missionRank);
public delegate void GachaRefresh();
public delegate bool ViewGachaRetry(GachaMaster gachaMaster);

/// <summary>
/// Being internal, this interface can be implemented and used only inside its own assembly.
/// </summary>
internal interface ICosplayBox
{
	void SetCosplayBase(CosplayBase cb);
	int GetCosplayId();
	bool IsHasSortView();
	void Draw();
	void SetBackground();
}
