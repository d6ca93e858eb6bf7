/*
 * Shows a DataSource total as text, registering itself as the source's observer and counting the
 * displayed number up toward the source value one step per frame after each notification.
 */
using System.Collections;

public class EventPointTextAdapter : IObserver
{
	private const string FORMAT_STRING = "{0:#,0}&";
	private long renderingValue;
	private bool trigger;
	private DataSource<long> source__;

	private static readonly long[] specifiedValue = new long[] {
		31, 317, 3179, 31793, 317931, long.MaxValue };

	private static readonly long[] increasedValue = new long[] {
		1, 13, 137, 1379, 13791, 137913 };

	public EventPointTextAdapter(SpriteText renderer, DataSource<long> source)
	{
		this.source = source;

		this.renderer = renderer;
		this.renderer.text = string.Format(FORMAT_STRING, renderingValue);
	}

	void IObserver.OnNotify()
	{
		// The flag keeps a single counting coroutine running; notifications that arrive during a
		// run need no new coroutine because the loop rereads currentValue every frame.
		if (!trigger)
		{
			trigger = true;
			CoroutineProxy.Execution(UpdateCoroutine());
		}
	}

	public DataSource<long> source
	{
		private get { return source__; }
		set
		{
			if (source__ != null)
			{
				source__.RemoveObserver(this);
				source__ = null;
			}

			if (value != null)
			{
				value.AddObserver(this);
				source__ = value;
			}
		}
	}

	public SpriteText renderer { private get; set; }

	private IEnumerator UpdateCoroutine()
	{
		while (source.currentValue > renderingValue)
		{
			renderer.text = string.Format(FORMAT_STRING, renderingValue);
			yield return null;

			// The step is taken from the first threshold the gap is below: a gap of 500 is not
			// below 31 or 317 but is below 3179, so 137 is added.
			long differenceValue = source.currentValue - renderingValue;

			for (int i = 0; i < specifiedValue.Length; i++)
			{
				if (differenceValue < specifiedValue[i])
				{
					renderingValue += increasedValue[i];
					break;
				}
			}
		}

		// Snapping to the source value also covers a source that fell below the shown value, in
		// which case the loop never runs.
		renderingValue = source.currentValue;
		renderer.text = string.Format(FORMAT_STRING, renderingValue);

		trigger = false;
		yield return null;
		yield break;
	}
}
