// Stands in for the Unity engine's player loop: not a Unity API. The Player and the tests drive it:
// scene table, frames, lifecycle messages, coroutines, end-of-frame destruction and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Scene name → its controller classes, each on a blank root named after the class; a name below a scene's ("Menu/UI Root"): a root of that name holding
		/// those classes. The build index is the order of adding the scenes (Title first).</summary>
		public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>();
		/// <summary>Resources path of a prefab → the classes it holds that no caller adds (the absent prefab's scripts); a path below a prefab's: its child's.</summary>
		public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>();
		/// <summary>The name of an object that the code finds by name → the path of the object it sits under in the absent scene;
		/// null: an object that the game itself makes, in no scene, which a missed GameObject.Find does not give.</summary>
		public static readonly Dictionary<string, string> Parents = new Dictionary<string, string>();
		/// <summary>Class → the inspector values that the absent scene or prefab gives a component of it, set as blank content gets it, before its blank fields are filled;
		/// null: a class that only its prefab holds, which a lookup on other blank content does not find.</summary>
		public static readonly Dictionary<Type, Action<Component>> Inspector = new Dictionary<Type, Action<Component>>();
		public static string SceneName { get; internal set; }
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }
		public static IList<GameObject> Roots { get { return roots.AsReadOnly(); } }

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Animator> animators = new List<Animator>();	// those with clip events
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static string pendingScene;
		static bool endOfFrame, sceneLoading;
		internal static bool loading;
		static readonly List<Component> filling = new List<Component>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>A key goes down in the next frame and up in the one after (KeyCode.Escape is the back button).</summary>
		public static void PressKey(KeyCode key) { keysPressed.Add(key); }
		/// <summary>A finger touches the screen at the next frame, stays down for the given frames (a tap: 1) and lifts.</summary>
		public static void Touch(Vector2 screenPosition, int frames = 1) { Input.Press(screenPosition, frames); }

		/// <summary>Loads a scene now (before the first frame).</summary>
		public static void LoadScene(string name) { pendingScene = name; DoSceneLoad(); }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		/// <summary>Run as each frame begins: a device's stand-in that keeps this device's frames in step with another device's
		/// (the Bluetooth stand-in, while two Players are connected), as two phones run at the same pace.</summary>
		public static event Action FrameBegins;
		/// <summary>Set while a connected device has begun more frames than this one: the Player runs them between its commands.</summary>
		public static readonly ManualResetEvent Behind = new ManualResetEvent(false);

		/// <summary>Ends an earlier run in this process: every object goes (OnDisable, OnDestroy), nothing stays pending.</summary>
		public static void Reset()
		{
			pendingScene = null; QuitRequested = false;
			foreach (GameObject r in roots.ToArray()) DestroyNow(r);
			destroyQueue.Clear(); coroutines.Clear(); keysPressed.Clear(); animators.Clear();
			Resources.loaded.Clear();
		}

		public static void Frame()
		{
			Action begins = FrameBegins;	// set by a socket thread as a connection opens
			if (begins != null) begins();
			WWW.WaitAll();
			WaitForWorkers();
			fromGame.Value = marker;
			Time.Advance();
			keysUp = keysDown; keysDown = keysPressed; keysPressed = new HashSet<KeyCode>(); Input.Advance();
			float fixedStep = Time.fixedDeltaTime;
			while (Time.fixedTime + fixedStep <= Time.time) { Time.fixedTime += fixedStep; Each(b => b.started, "FixedUpdate"); Physics2DStep.Step(fixedStep); }
			Each(b => !b.started, "Start", b => b.started = true);
			Each(b => b.started, "Update");
			StepCoroutines();
			animators.RemoveAll(a => a.destroyed);
			foreach (Animator a in animators.ToArray()) a.Advance();
			Each(b => b.started, "LateUpdate");
			endOfFrame = true; StepCoroutines(); endOfFrame = false;
			var due = destroyQueue.FindAll(d => d.Value <= Time.time);
			destroyQueue.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) DestroyNow(d.Key);
			if (pendingScene != null) DoSceneLoad();
			fromGame.Value = null;
		}

		// The game's own work on the thread pool (asset bundle checks and writes) ends before the next frame, as
		// the time of a frame on a device lets it, so runs repeat. Work queued during a frame carries fromGame's
		// value, and a pool thread counts in working while it runs such work; marker items queued last have run
		// once the work queued before them has started. 10 s at most.
		static int working;
		static readonly AsyncLocal<object> fromGame = new AsyncLocal<object>(change =>
		{
			if (change.ThreadContextChanged && Thread.CurrentThread.IsThreadPoolThread && (change.PreviousValue == null) != (change.CurrentValue == null))
				Interlocked.Add(ref working, change.CurrentValue != null ? 1 : -1);
		});
		static readonly AutoResetEvent marker = new AutoResetEvent(false);
		static void WaitForWorkers()
		{
			for (int i = 0; i < 2; i++) { ThreadPool.QueueUserWorkItem(_ => marker.Set()); marker.WaitOne(10000); }
			for (int i = 0; i < 11000 && Volatile.Read(ref working) > 0; i++) if (i < 1000) Thread.Yield(); else Thread.Sleep(1);
		}

		static void Each(Predicate<MonoBehaviour> which, string message, Action<MonoBehaviour> before = null)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.live || b.destroyed || !which(b)) continue;
				if (before != null) before(b);
				Call(b, message, null);
			}
		}

		static void DoSceneLoad()
		{
			string name = pendingScene; pendingScene = null;
			sceneLoading = true;
			foreach (GameObject r in roots.ToArray()) if (!r.keep) DestroyNow(r);
			destroyQueue.RemoveAll(d => d.Key.destroyed);
			SceneName = name;
			Time.levelLoadTime = Time.time;
			Console.WriteLine("[scene] " + name);
			Type[] controllers;
			if (Scenes.TryGetValue(name, out controllers))
			{
				// As a scene loads: every object is there before the first Awake.
				List<Component> made = new List<Component>();
				loading = true;
				foreach (Type c in controllers) made.Add(new GameObject(c.Name, true, false).AddComponent(c));
				foreach (var held in Scenes) if (held.Key.StartsWith(name + "/")) { GameObject g = new GameObject(held.Key.Substring(name.Length + 1), true, false); foreach (Type c in held.Value) made.Add(g.AddComponent(c)); }
				loading = false;
				foreach (Component c in made) Fill(c);
				foreach (Component c in made) Refresh(c.go);
			}
			int level = new List<string>(Scenes.Keys).FindAll(k => !k.Contains("/")).IndexOf(name);
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.live) Call(b, "OnLevelWasLoaded", level);
			sceneLoading = false;
		}

		// Lifecycle: Awake on the first activation, OnEnable/OnDisable as the behaviour goes live or not.
		internal static void Refresh(GameObject g)
		{
			if (g.destroyed) return;
			bool active = g.activeInHierarchy;
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (active && !b.awoken) { b.awoken = true; Call(b, "Awake", null); }
				bool want = active && b.enabled && !b.destroyed && !g.destroyed;
				if (want && !b.live) { b.live = true; Call(b, "OnEnable", null); }
				else if (!want && b.live) { b.live = false; Call(b, "OnDisable", null); }
				if (!active) StopCoroutines(b, x => true);
			}
			foreach (Transform ch in g.transform.children.ToArray()) Refresh(ch.go);
		}

		// A component that GetComponent adds to blank content stands in for one the absent scene or prefab held from
		// the start: it has started already, as in Unity (a tap between frames comes within one), unless a scene is loading
		// or its prefab was instantiated this frame; then it woke on Instantiate, even where the copy has since been put
		// under an inactive parent.
		internal static Component Started(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			for (Transform t = c.transform; t != null; t = t.parentT)
				if (t.go.clonedFrame == Time.frameCount) { if (b != null && !b.awoken) { b.awoken = true; Call(b, "Awake", null); } return c; }
			if (!sceneLoading && b != null && b.live && !b.started) { b.started = true; Call(b, "Start", null); }
			return c;
		}

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Add(b);
			if (!loading) Wake(b);
		}
		static void Wake(MonoBehaviour b)
		{
			if (!b.go.activeInHierarchy) return;
			b.awoken = true; Call(b, "Awake", null);
			if (b.enabled && !b.destroyed && !b.live) { b.live = true; Call(b, "OnEnable", null); }
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Transform ch in g.transform.children.ToArray()) DestroyNow(ch.go);
				foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				roots.RemoveAll(r => ReferenceEquals(r, g));
				g.transform.destroyed = true;
				g.destroyed = true;
				return;
			}
			MonoBehaviour b = o as MonoBehaviour;
			if (b != null)
			{
				if (b.live) { b.live = false; Call(b, "OnDisable", null); }
				if (b.awoken) Call(b, "OnDestroy", null);
				StopCoroutines(b, x => true);
				behaviours.RemoveAll(x => ReferenceEquals(x, b));
			}
			if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			Component comp = o as Component;
			if (comp != null && comp.go != null) comp.go.components.RemoveAll(x => ReferenceEquals(x, comp));
			o.destroyed = true;
		}

		// Messages are found by name through the type hierarchy, private ones included; the most-derived one is called.
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (MethodInfo x in t.GetMethods(All))
					if (x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition) { m = x; break; }
			return methods[key] = m;
		}
		internal static bool Send(MonoBehaviour b, string name, object arg) { if (FindMethod(b.GetType(), name) == null) return false; Call(b, name, arg); return true; }
		// Calls a message; an IEnumerator it returns runs as a coroutine. Exceptions are logged, as Unity does.
		internal static object Call(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) return null;
			object r;
			try { r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			IEnumerator e2 = r as IEnumerator;
			if (e2 != null && name == "Start") StartCoroutine(b, e2, null);
			return r;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); return null; }
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(c);
			c.Step();
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner == owner && which(c)) { c.done = true; coroutines.Remove(c); }
		}
		static void StepCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && (endOfFrame ? c.wait is WaitForEndOfFrame : c.steppedFrame != Time.frameCount && !(c.wait is WaitForEndOfFrame) && c.Ready())) c.Step();
		}

		// A component added to a blank object gets its unassigned serialized fields filled with blank content.
		// A field whose type is already being filled up the chain, or is on a root object (a scene controller, not
		// a blank root that a missed lookup made), gets that component: cycles end and controllers refer to each other.
		internal static void Fill(Component c)
		{
			filling.Add(c);
			try
			{
				Action<Component> set;
				if (Inspector.TryGetValue(c.GetType(), out set) && set != null) set(c);
				for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(All))
					{
						if (!Serialized(f)) continue;
						IList list = f.GetValue(c) as IList;	// an inspector list of components (atlases) left empty: one blank one
						if (list != null && list.Count == 0 && f.FieldType.IsGenericType && typeof(Component).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
							list.Add(Blank(f.FieldType.GetGenericArguments()[0], c.transform, f.Name));
						if (f.GetValue(c) != null) continue;
						object v = Blank(f.FieldType, c.transform, f.Name);
						if (v != null) f.SetValue(c, v);
					}
			}
			finally { filling.Remove(c); }
		}
		internal static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}
		/// <summary>An inspector array of n blank elements, as the absent scene data holds it (for the Player's inspector table).</summary>
		public static T[] Blanks<T>(Component owner, string field, int n)
		{
			T[] a = new T[n];
			for (int i = 0; i < n; i++) a[i] = (T)Blank(typeof(T), owner.transform, field + i);
			return a;
		}
		static object Blank(Type type, Transform parent, string name)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsAbstract || type.IsInterface) return null;
			if (type == typeof(GameObject) || type == typeof(Transform)) { Transform t = parent.Child(name) ?? parent.BlankChild(name); return type == typeof(Transform) ? (object)t : t.go; }
			if (typeof(Component).IsAssignableFrom(type))
			{
				Component up = filling.Find(type.IsInstanceOfType);
				for (int i = roots.Count - 1; i >= 0 && up == null; i--) if (!roots[i].missed) up = roots[i].components.Find(x => type.IsInstanceOfType(x) && !x.destroyed);
				return up != null || filling.Count > 3 ? up : (parent.Child(name) ?? parent.BlankChild(name)).go.GetComponent(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
			if (typeof(Object).IsAssignableFrom(type)) { Object o = (Object)Activator.CreateInstance(type, true); o.name = name; return o; }
			if (type.IsClass && type.IsSerializable && type != typeof(object) && !type.IsGenericType && !typeof(Delegate).IsAssignableFrom(type)) return Activator.CreateInstance(type, true);	// a [Serializable] class: Unity's serializer makes one (not an object or a Dictionary)
			return null;
		}

		// Instantiate: copies the object with its children and components; the copy's references into the copied tree are remapped.
		internal static Object Clone(Object original, Transform parent)
		{
			GameObject src = original is Component ? ((Component)original).go : original as GameObject;
			if (src == null) { Object o = (Object)Activator.CreateInstance(original.GetType(), true); CopyFields(original, o, null); o.name = original.name + "(Clone)"; return o; }
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(src, map);
			copy.name = src.name + "(Clone)";
			foreach (var kv in map) if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			foreach (var kv in map) if (kv.Key is Component && !(kv.Key is Transform)) AddBehaviour(kv.Value as MonoBehaviour);
			copy.asset = false;
			if (parent != null) copy.transform.SetParent(parent, false);
			else { copy.transform.localPosition = src.transform.position; copy.transform.localRotation = src.transform.rotation; roots.Add(copy); Refresh(copy); }
			return map[original];
		}
		static void AddBehaviour(MonoBehaviour b) { if (b != null) behaviours.Add(b); }
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, src.blank, true) { tag = src.tag, layer = src.layer, activeFlag = src.activeFlag, clonedFrame = Time.frameCount };
			Transform t = g.transform, st = src.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[src] = g; map[st] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component k = (Component)Activator.CreateInstance(c.GetType(), true);
				k.go = g; g.components.Add(k); map[c] = k;
				if (c is Behaviour) ((Behaviour)k).enabled = ((Behaviour)c).enabled;
			}
			foreach (Transform ch in st.children)
			{
				if (ch.go.destroyed) continue;
				Transform ct = CloneTree(ch.go, map).transform;
				ct.parentT = t; t.children.Add(ct); ct.go.asset = false;
			}
			return g;
		}
		// Engine types copy every field; the game's types copy their serialized fields, as Unity's serializer does.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(All))
				{
					if (f.IsStatic || f.IsInitOnly || (t.Assembly != typeof(Object).Assembly && !Serialized(f))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object; Object m;
			if (o != null && map != null && map.TryGetValue(o, out m)) return m;
			IList list = v as IList;
			if (list != null && (v is Array || v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)))
			{
				IList copy = v is Array ? (IList)((Array)v).Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
				for (int i = 0; i < copy.Count; i++) copy[i] = Remap(copy[i], map);
				return copy;
			}
			return v;
		}

		static Dictionary<string, Type> typesByName;
		internal static Type TypeByName(string name)
		{
			if (typesByName == null)
			{
				typesByName = new Dictionary<string, Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] ts; try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
					foreach (Type t in ts) if (t != null && typeof(Component).IsAssignableFrom(t)) typesByName[t.Name] = t;
				}
			}
			Type r; typesByName.TryGetValue(name, out r); return r;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal object wait;
		internal float until;
		internal int steppedFrame = -1;

		internal bool Ready()
		{
			if (wait is WaitForSeconds) return Time.time >= until;
			if (wait is Coroutine) return ((Coroutine)wait).done;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			if (wait is WWW) return ((WWW)wait).isDone;
			return true;
		}
		internal void Step()
		{
			steppedFrame = Time.frameCount;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || done)
			{
				done = true; EngineHost.coroutines.Remove(this);
				// A coroutine waiting on this one goes on in the same frame.
				foreach (Coroutine c in EngineHost.coroutines.ToArray()) if (c.wait == this && !c.done) c.Step();
				return;
			}
			wait = routine.Current;
			if (wait is WaitForSeconds) until = Time.time + ((WaitForSeconds)wait).seconds;
			else if (wait is IEnumerator) wait = EngineHost.StartCoroutine(owner, (IEnumerator)wait, null);
		}
	}

	public static class Time
	{
		public const float FrameStep = 1f / 60f;
		static float scale = 1;
		public static float timeScale { get { return scale; } set { scale = value; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get { return FrameStep; } }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }
		internal static float levelLoadTime;

		internal static void Advance()
		{
			frameCount++;
			deltaTime = FrameStep * scale;
			time += deltaTime;
			unscaledTime += FrameStep;
		}
	}
}
