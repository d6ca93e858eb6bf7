// Stands in for the Unity engine: GameObject, with blank objects standing in for absent scene and prefab content.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, keep;
		// blank: stands in for absent scene/prefab content; asset: a prefab, outside the scene.
		internal bool blank, asset;
		internal bool missed;	// a blank root that a missed lookup made, no scene controller
		internal int clonedFrame = -1;
		internal string createdAs;	// the name it was made with: a clone keeps its prefab's name when renamed
		readonly Transform t;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, false) { }
		public GameObject(string name, params Type[] components) : this(name) { foreach (Type c in components) AddComponent(c); }
		internal GameObject(string name, bool blank, bool asset)
		{
			this.name = createdAs = name; this.blank = blank; this.asset = asset;
			t = new Transform(); t.go = this; components.Add(t);
			if (!asset) EngineHost.roots.Add(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return activeFlag && (t.parentT == null ? !asset : t.parentT.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			EngineHost.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (blank && !EngineHost.loading) EngineHost.Fill(c);
			EngineHost.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			Action<Component> set;
			// On a blank object, asking for a missing concrete component type other than Transform
			// adds one, starts it and returns it, unless EngineHost.Inspector maps the type to
			// null; Unity's GetComponent would return null instead.
			if (blank && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform) && !(EngineHost.Inspector.TryGetValue(type, out set) && set == null))
				return EngineHost.Started(AddComponent(type));
			Type named = blank && type.IsInterface ? EngineHost.TypeByName(createdAs) : null;	// an interface: the class its prefab is named after
			if (named != null && type.IsAssignableFrom(named)) return GetComponent(named);
			return null;
		}
		public Component GetComponent(string type) { Type tp = EngineHost.TypeByName(type); return tp == null ? null : GetComponent(tp); }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(l, false, true); return l.ToArray(); }
		public T GetComponentInChildren<T>() { T[] a = GetComponentsInChildren<T>(); return a.Length > 0 ? a[0] : blank ? GetComponent<T>() : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }
		internal void Collect<T>(List<T> l, bool deep, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T && !c.destroyed) l.Add((T)(object)c);
			if (deep) foreach (Transform ch in t.children.ToArray()) ch.go.Collect(l, true, includeInactive);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in components.ToArray()) if (c is MonoBehaviour) found |= EngineHost.Send((MonoBehaviour)c, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName)
		{
			foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) EngineHost.Send(b, methodName, null);
		}

		// A path or name among the active objects; a miss gives a blank object at that path (a name in EngineHost.Parents: under its parent, or null for one that only the game makes).
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			Transform at = null;
			foreach (GameObject r in EngineHost.roots.ToArray()) if (r.name == parts[0] && r.activeInHierarchy) { at = r.t; break; }
			if (at == null && parts.Length == 1 && !name.StartsWith("/"))
				foreach (GameObject r in EngineHost.roots.ToArray()) if (r.activeInHierarchy && (at = r.t.FindDeep(parts[0])) != null) break;
			string up = null;
			if (at == null && EngineHost.Parents.TryGetValue(name, out up) && up == null) return null;
			// there, but inactive: Find sees active objects only
			if (at == null && parts.Length == 1 && EngineHost.roots.Exists(r => Array.Exists(r.GetComponentsInChildren<Transform>(true), x => x.go.name == name))) return null;
			// A missed lookup that is not ruled out above makes a blank object at that name or
			// path, so Find returns non-null in cases where Unity's GameObject.Find returns null.
			if (at == null) at = up != null ? Find(up).t.BlankChild(name) : new GameObject(parts[0], true, false) { missed = true }.t;
			for (int i = 1; i < parts.Length; i++)
			{
				Transform next = at.Child(parts[i]);
				at = next != null && next.go.activeInHierarchy ? next : at.BlankChild(parts[i]);
			}
			return at.go;
		}
		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			if (all.Length > 0) return all[0];
			// When no active object has the tag, this stub makes and returns a blank object
			// carrying it, where Unity's FindWithTag gives null.
			GameObject g = new GameObject(tag, true, false) { missed = true }; g.tag = tag;
			return g;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject r in EngineHost.roots.ToArray()) foreach (Transform x in r.GetComponentsInChildren<Transform>()) if (x.go.tag == tag) l.Add(x.go);
			return l.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
