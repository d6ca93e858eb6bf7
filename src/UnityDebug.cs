/*
 * Editor-only assertion helpers that log an error when a condition is false.
 */
using System.Diagnostics;

/// <summary>
/// UnityDebugヘルパー
/// </summary>
public static class UnityDebug
{
	/// <summary>
	/// Lets callers defer building the message until an assertion actually fails.
	/// </summary>
	public delegate string Message();

	/// <summary>
	/// Conditional removes the whole call, including argument evaluation, in builds without
	/// UNITY_EDITOR.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition)
	{
		if (!condition) {
			UnityEngine.Debug.LogError(("Assert > "));
		}
	}

	[Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition, string message)
	{
		if (!condition) {
			UnityEngine.Debug.LogError(("Assert > " + message));
		}
	}

	// AssertメッセージをDelegateにしてUnityエディタ以外ではUnity_Message()内部を評価しない（処理時間短縮）
	[Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition, Message message)
	{
		if (!condition) {
			UnityEngine.Debug.LogError(("Assert > " + message()));
		}
	}
}
