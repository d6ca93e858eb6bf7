/*
 * Accumulates points and clamps the total to a cap; the cap is static, so every instance shares
 * the value given to the latest constructor.
 */
using UnityEngine;

public class EventPoint : DataSource<long>
{
	private static long maxValue;

	public EventPoint(long maxValue)
	{
		EventPoint.maxValue = maxValue;
	}

	public void Add(long value)
	{
		currentValue += value;

		if (currentValue > maxValue)
		{
			currentValue = maxValue;
		}
	}
}
