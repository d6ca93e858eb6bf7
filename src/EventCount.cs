/*
 * Keeps per-key event tallies in two tables, one used before and one after the mutated flag is
 * set, and notifies observers after every increment.
 */
using System.Collections.Generic;

public class EventCount : Observable
{
	public bool isMutated;

	public EventCount()
	{
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		dictionary.Add(1, 0);
		dictionary.Add(2, 0);
		dictionary.Add(3, 0);
		dictionary.Add(4, 0);
		normalCounts = dictionary;

		dictionary = new Dictionary<int, int>();
		dictionary.Add(1, 0);
		dictionary.Add(2, 0);
		dictionary.Add(3, 0);
		dictionary.Add(4, 0);
		mutateCounts = dictionary;
	}

	public Dictionary<int, int> normalCounts { get; private set; }

	public Dictionary<int, int> mutateCounts { get; private set; }

	public void CountUp(int key)
	{
		// isMutated picks the table; a key other than 1 to 4 makes the indexer read throw
		// KeyNotFoundException before any observer is notified.
		CountUpImplements(!isMutated ? normalCounts : mutateCounts, key);
	}

	private void CountUpImplements(Dictionary<int, int> counts, int key)
	{
		Dictionary<int, int> dictionary = counts;
		dictionary[key] = dictionary[key] + 1;
		NotifyObservers();
	}
}
