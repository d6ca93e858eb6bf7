/*
 * Lookup helpers for Dictionary. IsMatch tests one key's value with a predicate, and Find scans
 * pairs in enumeration order for the first match.
 */
using System;
using System.Collections.Generic;

//--------------------------------------------------------------------------
// Dictionary 拡張
//--------------------------------------------------------------------------
public static class DictionaryExtensions
{
	/// <summary>
	/// キーが存在し、その値が条件を満たすときだけ true を返す
	/// </summary>
	public static bool IsMatch<K, V>(this Dictionary<K, V> self, K key, Func<V, bool> predicate)
	{
		V value;
		// A missing key returns false without calling the predicate.
		return self.TryGetValue(key, out value) && predicate(value);
	}

	/// <summary>
	/// 条件を満たす最初の要素を返す。見つからなければ既定値の組を返す。
	/// </summary>
	public static KeyValuePair<K, V> Find<K, V>(this Dictionary<K, V> self, Func<KeyValuePair<K, V>, bool> predicate)
	{
		foreach (KeyValuePair<K, V> pair in self)
		{
			if (predicate(pair))
			{
				return pair;
			}
		}
		// The default pair has a default key and value, so callers cannot tell no match from a
		// matching default pair.
		return default(KeyValuePair<K, V>);
	}
}
