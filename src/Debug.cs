/*
 * Wraps UnityEngine.Debug in a static class named Debug, so project code calling Debug.Log and the
 * like reaches these wrappers instead of Unity's class. Most methods carry
 * Conditional("DEVELOPMENT_BUILD"), so the compiler drops their call sites entirely unless that
 * symbol is defined for the calling code. The log and break wrappers also check IsEnable at
 * runtime before forwarding. DrawLine and DrawRay have only the compile-time gate, and both
 * LogException overloads have neither gate, so exceptions are forwarded in every build.
 */
using System;
using UnityEngine;

/// <summary>
/// デバッグ関連.
/// </summary>
public static class Debug
{
    /// <summary>
    /// デバッグビルド時のみDebugログを有効にするフラグ.
    /// </summary>
    public static bool isDebugBuild = UnityEngine.Debug.isDebugBuild;

    /// <summary>
    /// When calls survive compilation, the editor pause still happens only if Unity reports a debug
    /// build at that moment.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void Break()
    {
        if (IsEnable())
        {
            UnityEngine.Debug.Break();
        }
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void Log(object message)
    {
        if (IsEnable())
        {
            UnityEngine.Debug.Log(message);
        }
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void Log(object message, UnityEngine.Object context)
    {
        if (IsEnable())
        {
            UnityEngine.Debug.Log(message, context);
        }
    }

    /// <summary>
    /// DebugFlag有効判定.
    /// </summary>
    private static bool IsEnable()
    {
        // Evaluated on every call, so the gate follows UnityEngine.Debug.isDebugBuild at call
        // time.
        return UnityEngine.Debug.isDebugBuild;

    }

    /// <summary>
    /// No IsEnable check here: once the call is compiled in, the line is always drawn, with
    /// duration 0 meaning a single frame.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0, bool depthTest = true)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0, bool depthTest = true)
    {
        UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void LogError(object message)
    {
        if (IsEnable())
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void LogError(object message, UnityEngine.Object context)
    {
        if (IsEnable())
        {
            UnityEngine.Debug.LogError(message, context);
        }
    }

    /// <summary>
    /// Not conditional, so exception reports reach Unity's log even in builds without
    /// DEVELOPMENT_BUILD.
    /// </summary>
    public static void LogException(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }

    public static void LogException(Exception exception, UnityEngine.Object context)
    {
        UnityEngine.Debug.LogException(exception, context);
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void LogWarning(object message)
    {
        if (IsEnable())
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public static void LogWarning(object message, UnityEngine.Object context)
    {
        if (IsEnable())
        {
            UnityEngine.Debug.LogWarning(message, context);
        }
    }
}
