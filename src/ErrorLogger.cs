/*
 * Appends one timestamped entry, with log type, message and stack trace, to a text file in the
 * app's persistent data folder.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// エラーログを端末内のファイルに書き残す
/// </summary>
public static class ErrorLogger
{
	private const string FILE_NAME = "error_log.txt";

	public static void Write(string logString, string stackTrace, LogType type)
	{
		string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
		// The file only grows, one entry per call.
		File.AppendAllText(path, string.Format("[{0}] {1}: {2}\n{3}\n", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), type, logString, stackTrace));
	}
}
