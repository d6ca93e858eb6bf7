// Stands in for the Unity engine: Debug, Application, PlayerPrefs, Input, Screen, SystemInfo and the device helpers.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>False, as in a release build, unless the host starts a debug build.</summary>
		public static bool isDebugBuild { get; set; }
		public static void Log(object message) { Write(LogType.Log, "", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(LogType.Warning, "[warning] ", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, "[error] ", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, "[exception] ", exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		/// <summary>
		/// Does nothing here, while Unity pauses the Editor.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0, bool depthTest = true) { }

		static void Write(LogType type, string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text);
			Application.Report(text, type == LogType.Exception ? ((Exception)message).StackTrace ?? "" : "", type);
		}
	}

	public enum RuntimePlatform { Android = 11 }
	public enum SystemLanguage { Japanese = 22, English = 10, Spanish = 34 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Report(string text, string stack, LogType type) { LogCallback cb = logMessageReceived; if (cb != null) cb(text, stack, type); }

		static string dataPath, cachePath;
		/// <summary>A real folder; the host may set it (default: a folder under the system temp folder). The cache folder is inside it unless set.</summary>
		public static string persistentDataPath
		{
			// Settable here, unlike Unity where it is read-only; setting it drops the loaded
			// PlayerPrefs, so they are read again from the new folder.
			get { if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent"); Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; PlayerPrefs.store = null; }
		}
		public static string temporaryCachePath
		{
			get { string p = cachePath ?? Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; }
			set { cachePath = value; }
		}
		/// <summary>
		/// Platform, language and version are fixed defaults the host may set, while in Unity they
		/// are read-only and come from the device and build.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0";
		public static void Quit() { EngineHost.QuitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
	}

	/// <summary>Kept in a JSON file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> i = new Dictionary<string, int>(); public Dictionary<string, string> s = new Dictionary<string, string>(); }
		internal static object store;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Store Prefs
		{
			get
			{
				if (store == null) store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
				return (Store)store;
			}
		}
		/// <summary>
		/// Each set writes the file at once, unlike Unity, which writes PlayerPrefs to disk only on
		/// Save or when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { DeleteKey(key); Prefs.i[key] = value; Save(); }
		public static void SetString(string key, string value) { DeleteKey(key); Prefs.s[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { int v; return Prefs.i.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { string v; return Prefs.s.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Prefs.i.ContainsKey(key) || Prefs.s.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.i.Remove(key); Prefs.s.Remove(key); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs)); }
	}

	public enum KeyCode { Escape = 27 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>One finger, from the host's EngineHost.Touch; the host presses keys through EngineHost.PressKey.</summary>
	public static class Input
	{
		static Touch touch;
		static int held = -1;       // frames the finger stays down after this one; -1: no touch
		static Touch? next;
		static int nextHeld;
		internal static void Press(Vector2 position, int frames) { next = new Touch { position = position, phase = TouchPhase.Began }; nextHeld = frames; }
		// each frame: a queued touch begins, a held one stays, and it ends one frame after its last held frame
		internal static void Advance()
		{
			if (held > 0) touch.phase = --held == 0 ? TouchPhase.Ended : TouchPhase.Stationary;
			else if (next != null) { touch = next.Value; held = nextHeld; next = null; }
			else held = -1;
		}
		public static int touchCount { get { return held >= 0 ? 1 : 0; } }
		public static Touch GetTouch(int index) { if (index >= touchCount) throw new ArgumentException("Index out of bounds."); return touch; }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return EngineHost.keysUp.Contains(key); }
		/// <summary>
		/// Always zero here, while Unity gives the mouse's current pixel position.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
	}

	public enum ScreenOrientation { LandscapeLeft = 3, AutoRotation = 5 }
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string deviceModel { get { return "Headless"; } }
		public static string operatingSystem { get { return "Android OS (headless stand-in)"; } }
	}

	public static class QualitySettings { public static int vSyncCount { get; set; } }

	public enum AndroidActivityIndicatorStyle { Small = 2 }
	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}
