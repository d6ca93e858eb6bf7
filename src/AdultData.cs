/*
 * Declares a small value type that pairs two floats with adult and item ids, plus the callback
 * signatures used for category, equip, skill list, shop, yell list and seat actions.
 */
using UnityEngine;


/// <summary>
/// エフェクトとその効果値
/// </summary>
public struct AdultSkillPair
{
	/// <summary>
	/// AdultSkillPair is the value type in the effect-keyed skill dictionaries given to
	/// ScoreCalculator and EffectUtil.Initialize.
	/// </summary>
	public float value;
	public float second;
	public int adult_id;
	public int item_id;
}
/// <summary>
/// isFirst defaults to false at any call site that leaves it out.
/// </summary>
public delegate void DelegateOnClickCategory (int categoryIndex, bool isFirst = false);
public delegate void DelegateOnClickSetEquip(AdultEffect adultEffect);
public delegate void DelegateOnClickSkillList(AdultBase adultBase);
public delegate void DelegateOnClickSkillListRefresh();
public delegate void DelegateOnClickSkillListClose();
public delegate void DelegateOnClickSkillListScroll(bool isView);
public delegate void DelegateOnClickGoldShop();
public delegate void BargainRefresh();
public delegate void DelegateRefreshYellList();
public delegate void DelegateOnClickSeatEmpty(AdultBase adultBase);
public delegate void DelegateOnClickSeatGet();
public delegate void DelegateOnClickSeatList();
public delegate void DelegateOnClickSeatSitDown(AdultBase adultBase);
