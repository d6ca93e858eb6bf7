/*
 * Lets arrays call Find and Sort as instance methods. Both forward directly to System.Array.
 */
using System;

//--------------------------------------------------------------------------
// 配列拡張
//--------------------------------------------------------------------------
public static class ArrayExtensions
{
	/// <summary>
	/// 条件を満たす最初の要素を返す。見つからなければ既定値を返す。
	/// </summary>
	public static T Find<T>(this T[] self, Predicate<T> match)
	{
		return Array.Find(self, match);
	}

	/// <summary>
	/// 配列をその場で並べ替える
	/// </summary>
	public static void Sort<T>(this T[] self, Comparison<T> comparison)
	{
		// Array.Sort is not stable, so equal elements may change their order.
		Array.Sort(self, comparison);
	}
}
