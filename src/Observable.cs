/*
 * Keeps a list of observers without duplicates and calls OnNotify on each one when a subclass
 * calls NotifyObservers.
 */
using System.Collections.Generic;

/// <summary>
/// 監視される側の基底クラス
/// 登録された IObserver に変化を通知する。
/// </summary>
public class Observable
{
	private List<IObserver> observers = new List<IObserver>();

	public void AddObserver(IObserver observer)
	{
		if (!observers.Contains(observer))
		{
			observers.Add(observer);
		}
	}

	public void RemoveObserver(IObserver observer)
	{
		observers.Remove(observer);
	}

	protected void NotifyObservers()
	{
		// 通知中に登録解除されても良いように複製して回す
		foreach (IObserver observer in observers.ToArray())
		{
			observer.OnNotify();
		}
	}
}
