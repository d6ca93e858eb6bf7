// Stands in for the Unity engine: Resources, asset bundles, WWW (real HTTP), WWWForm and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Every operation is complete as soon as it is made, so a coroutine that yields one goes
		/// on at its next step; in Unity an asynchronous load reports isDone only once it has
		/// finished.
		/// </summary>
		public bool isDone { get; internal set; } = true;
	}

	/// <summary>Absent content loads blank: a GameObject or component is a blank prefab, art is a blank placeholder;
	/// a ScriptableObject is read from &lt;Root&gt;/&lt;path&gt;.json.</summary>
	public static class Resources
	{
		public static string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// A path with no asset gives a blank object here, cached per type and path until it is
		/// destroyed, where Unity's Resources.Load gives null.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if (loaded.TryGetValue(key, out o) && o) return o;
			return loaded[key] = Blank(path, type);
		}
		internal static Object Blank(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject prefab = new GameObject(name, true, true);
				Type[] scripts;
				if (EngineHost.Prefabs.TryGetValue(path, out scripts)) foreach (Type s in scripts) prefab.AddComponent(s);
				foreach (var child in EngineHost.Prefabs) if (child.Key.StartsWith(path + "/")) foreach (Type s in child.Value) prefab.transform.Find(child.Key.Substring(path.Length + 1)).gameObject.AddComponent(s);
				return prefab;
			}
			if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, true, true).GetComponent(type);
			string file = Path.Combine(Root, path + ".json");
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				if (File.Exists(file)) JsonConvert.PopulateObject(File.ReadAllText(file), so);
				so.name = name;
				return so;
			}
			Object art = (Object)Activator.CreateInstance(type, true);
			art.name = name;
			return art;
		}
		/// <summary>
		/// Always empty here, where Unity returns every asset of type T found under the folder.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }
	}

	/// <summary>A blank bundle: every asset it is asked for is blank.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { assetBundle = File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null }; }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			Object o;
			string key = type.FullName + ":" + name;
			// A name the bundle lacks gives a blank asset here, where Unity's LoadAsset gives
			// null.
			if (!assets.TryGetValue(key, out o) || !o) assets[key] = o = Resources.Blank(name, type);
			return o;
		}
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { return new T[] { LoadAsset<T>(name) }; }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = LoadAsset<T>(name) }; }
		// A blank bundle names one asset: itself.
		public string[] GetAllAssetNames() { return string.IsNullOrEmpty(name) ? new string[0] : new[] { name.ToLowerInvariant() }; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}
	public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}

	public sealed class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}

	/// <summary>Real HTTP on a background thread. When serverAddress is set it replaces the scheme, host and port
	/// of every URL (path and query stay). Each frame starts by waiting for the requests still running, so runs repeat.</summary>
	public class WWW : IDisposable
	{
		public static string serverAddress;
		static WWW() { ServicePointManager.Expect100Continue = false; ServicePointManager.DefaultConnectionLimit = 16; }
		static readonly List<WWW> running = new List<WWW>();
		readonly ManualResetEvent finished = new ManualResetEvent(false);
		volatile bool done;
		byte[] result;
		string err;
		AssetBundle bundle;
		readonly string url;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			lock (running) running.Add(this);
			new Thread(() => Fetch(Redirect(url), postData, headers)) { IsBackground = true }.Start();
		}

		internal static string Redirect(string url)
		{
			if (string.IsNullOrEmpty(serverAddress)) return url;
			Uri u = new Uri(url);
			// Not in Unity: with serverAddress set to S, a URL on any host with the path
			// /api/x?y=1 goes to S/api/x?y=1.
			return serverAddress.TrimEnd('/') + u.PathAndQuery;
		}

		void Fetch(string target, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(target);
				req.Timeout = 60000;
				if (headers != null) foreach (var h in headers) { if (h.Key == "Content-Type") req.ContentType = h.Value; else req.Headers[h.Key] = h.Value; }
				if (postData != null)
				{
					req.Method = "POST";
					using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse()) result = Read(resp);
			}
			catch (WebException e)
			{
				HttpWebResponse resp = e.Response as HttpWebResponse;
				if (resp != null) { result = Read(resp); err = (int)resp.StatusCode + " " + resp.StatusDescription; }
				else { result = new byte[0]; err = e.Message; }
			}
			catch (Exception e) { result = new byte[0]; err = e.Message; }
			done = true;
			finished.Set();
			lock (running) running.Remove(this);
		}
		static byte[] Read(WebResponse resp)
		{
			using (Stream s = resp.GetResponseStream()) using (MemoryStream m = new MemoryStream()) { s.CopyTo(m); return m.ToArray(); }
		}

		// Called by the frame loop: the requests made so far finish before the next frame.
		internal static void WaitAll()
		{
			WWW[] now; lock (running) now = running.ToArray();
			foreach (WWW w in now) w.finished.WaitOne(70000);
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? result : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(result) : ""; } }
		/// <summary>
		/// Any download without an error gives a blank bundle named after the URL's file name,
		/// whatever its bytes hold, where Unity builds the bundle from the downloaded data; a
		/// failed download gives null.
		/// </summary>
		public AssetBundle assetBundle { get { if (bundle == null && done && err == null) bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) }; return bundle; } }
		public void Dispose() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>At the end of the frame: the scene's objects go, the named scene's controller root comes.</summary>
		public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }
	}
}
