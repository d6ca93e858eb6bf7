/*
 * Destroys a Unity object when a using block ends; Dispose then clears the reference, so disposing
 * again does nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// using ブロックを抜けるときに指定のオブジェクトを破棄する
/// </summary>
public class ObjectDisposer : IDisposable
{
	private UnityEngine.Object target;

	public ObjectDisposer(UnityEngine.Object target)
	{
		this.target = target;
	}

	public void Dispose()
	{
		// 既に破棄されていれば何もしない
		if (target != null)
		{
			UnityEngine.Object.Destroy(target);
		}
		target = null;
	}
}
