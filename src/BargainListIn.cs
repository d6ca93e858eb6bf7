/*
 * Row type for BargainList; adds no members to GachaBoxPrizeListIn.
 */
using UnityEngine;

public class BargainListIn : GachaBoxPrizeListIn
{

}
