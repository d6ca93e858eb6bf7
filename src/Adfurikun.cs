/*
 * Holds only the adInterstitialNo enum, with explicit values 0 to 2.
 */
using UnityEngine;

public class Adfurikun : MonoBehaviour
{
	public enum adInterstitialNo : int
	{
		RunResult = 0,
		Menu = 1,
		BattleResult = 2
	}
}
