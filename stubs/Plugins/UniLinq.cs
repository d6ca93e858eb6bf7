// Stand-in for UniLinq (the engine's AOT-safe copy of LINQ): each called method hands on to System.Linq.
// The project itself defines UniLinq.IGrouping.
using System;
using System.Collections.Generic;
using L = System.Linq.Enumerable;

namespace UniLinq
{
	public static class Enumerable
	{
		public static T First<T>(this IEnumerable<T> source) { return L.First(source); }
		public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.First(source, predicate); }
		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.FirstOrDefault(source, predicate); }
		public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return L.Select(source, selector); }
		public static int Sum(this IEnumerable<int> source) { return L.Sum(source); }
		public static int Max(this IEnumerable<int> source) { return L.Max(source); }
		public static T[] ToArray<T>(this IEnumerable<T> source) { return L.ToArray(source); }
		/// <summary>
		/// Gives System.Linq's ordered type, where UniLinq returns its own IOrderedEnumerable.
		/// </summary>
		public static System.Linq.IOrderedEnumerable<T> OrderBy<T, K>(this IEnumerable<T> source, Func<T, K> key) { return L.OrderBy(source, key); }
		public static System.Linq.IOrderedEnumerable<T> OrderByDescending<T, K>(this IEnumerable<T> source, Func<T, K> key) { return L.OrderByDescending(source, key); }
	}
}
