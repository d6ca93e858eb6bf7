/// <summary>
/// 値を1つ持ち、値が設定されるたびに監視者へ通知する
/// </summary>
public class DataSource<T> : Observable
{
	private T currentValue__;

	public T currentValue
	{
		get { return currentValue__; }
		set
		{
			// Every assignment notifies, even when the new value equals the old one.
			currentValue__ = value;
			NotifyObservers();
		}
	}
}
