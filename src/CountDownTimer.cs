/*
 * Publishes the seconds left until a stored timestamp through currentValue, counting down once per
 * second and ending at 0.
 */
using System.Collections;
using UnityEngine;

public class CountDownTimer : DataSource<long>
{
	private long currentNextTimeStamp;

	public void Refresh(long nextTimeStamp__)
	{
		currentNextTimeStamp = nextTimeStamp__;
		CoroutineProxy.Execution(CountDown(), null);
	}

	private IEnumerator CountDown()
	{
		int repeatCount = 0;
		long lastTime = Util.LastTime((int)currentNextTimeStamp);
		while (lastTime > 0)
		{
			currentValue = lastTime--;
			yield return new WaitForSeconds(1f);
			// repeatCount starts at 0, so the first resync with Util.LastTime happens after the
			// first tick and later ones every eleven ticks.
			if (repeatCount-- <= 0)
			{
				lastTime = Util.LastTime((int)currentNextTimeStamp);
				repeatCount = 10;
			}
		}
		currentValue = 0L;
	}
}
