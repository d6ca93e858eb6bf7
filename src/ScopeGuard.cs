/*
 * Runs an action when a using block ends; later Dispose calls do nothing.
 */
using System;

/// <summary>
/// using ブロックを抜けるときに指定の処理を実行する
/// </summary>
public class ScopeGuard : IDisposable
{
	private Action onExit;

	public ScopeGuard(Action onExit)
	{
		this.onExit = onExit;
	}

	public void Dispose()
	{
		// 一度だけ実行する
		if (onExit != null)
		{
			Action action = onExit;
			// The action is cleared before it runs, so even one that throws is never run twice.
			onExit = null;
			action();
		}
	}
}
