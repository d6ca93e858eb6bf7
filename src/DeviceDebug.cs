/*
 * Lazily created singleton that shows log text on screen through a DisplayConsole component on an
 * object that persists across scenes. Log, LogWarning and LogError wrap warnings and errors in
 * tags and pass the message to Logout. Logout splits it into lines of at most 64 characters, keeps
 * the newest 40 in a queue and hands the joined text to the console. Show and Hidden toggle the
 * console, and Show also recomputes its rectangle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;


/// <summary>
/// UnityEditor以外でもログを表示できるように機能拡張します
/// </summary>
public class DeviceDebug
{
    private DisplayConsole console;
    /// <summary>
    /// Holds the visible lines, oldest first; Logout caps it at 40 entries.
    /// </summary>
    private Queue<string> textBuffer = new Queue<string>();
    
    //============================================
    // シングルトン対応
    private static volatile DeviceDebug instance__;
    
    /// <summary>
    /// Reuses an existing object with this name or creates one, adds a console sized 520 by 632,
    /// and keeps the object across scene loads.
    /// </summary>
    private DeviceDebug()
    {
        var gameObj = GameObject.Find("DeviceConsole__") ?? new GameObject("DeviceConsole__");
        this.console = gameObj.AddComponent<DisplayConsole>();
        this.console.width = 520;
        this.console.height = 632;
        this.console.ResetRect();
        this.console.show = true;
        UnityEngine.Object.DontDestroyOnLoad(gameObj);
    }
    
    private static object syncRoot__ = new object();
    public static DeviceDebug instance
    {
        get
        {
            // The unlocked test skips the lock once the instance exists. The second check inside
            // the lock stops two threads from both constructing one.
            if (instance__ == null)
            {
                lock(syncRoot__)
                {
                    return instance__ ?? (instance__ = new DeviceDebug());
                }
            }
            return instance__;
        }
    }
    //============================================
    
    /// 標準メッセージ
    public static void Log( string message )
    {
        DeviceDebug.instance.Logout( message );
    }

    /// Warningメッセージ
    public static void LogWarning( string message )
    {
        DeviceDebug.instance.Logout( string.Format( "<Warning>{0}</Warning>", message ) );
    }

    /// Errorメッセージ
    public static void LogError( string message )
    {
        DeviceDebug.instance.Logout( string.Format( "<Error>{0}</Error>", message ) );
    }
    
    public static void Show()
    {
        DeviceDebug.instance.console.ResetRect();
        DeviceDebug.instance.console.show = true;
    }

    public static void Hidden()
    {
        DeviceDebug.instance.console.show = false;
    }

    void Logout( string message )
    {
        // Every line-break form, null characters included, becomes \n so that one Split handles
        // them all.
        message = message.Replace("\r\n","\n");
        message = message.Replace('\r','\n');
        message = message.Replace("\n\0","\n");
        message = message.Replace('\0','\n');
        var textLine = message.Split( '\n' );
        for( int i = 0, len = textLine.Length; i < len; ++i )
        {
            string lineMessage = textLine[i];
            // Long lines are cut into 64-character pieces; for example, a 150-character line
            // becomes pieces of 64, 64 and 22.
            while( lineMessage.Length > 64 )
            {
                this.textBuffer.Enqueue( lineMessage.Substring( 0, 64 ) );
                lineMessage = lineMessage.Remove( 0, 64 );
            }
            this.textBuffer.Enqueue( lineMessage );
        }

        // The oldest lines are dropped first once more than 40 are held.
        while( this.textBuffer.Count > 40 )
        {
            this.textBuffer.Dequeue();
        }

        var temporaryTextBuffer = new StringBuilder();
        foreach( string line in this.textBuffer )
        {
            temporaryTextBuffer.AppendLine( line );
        }
        this.console.text = temporaryTextBuffer.ToString();
    }
}
