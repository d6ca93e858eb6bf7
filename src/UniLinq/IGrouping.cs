/*
 * Same shape as the LINQ grouping: a sequence of elements that share one Key.
 */
using System.Collections;
using System.Collections.Generic;

namespace UniLinq
{
	public interface IGrouping<TKey, TElement> : IEnumerable<TElement>, IEnumerable
	{
		TKey Key { get; }
	}
}
