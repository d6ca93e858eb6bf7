// Stands in for the Unity engine: art, rendering, 2D physics, animation and audio components.
// Nothing is drawn, simulated or played; the components keep the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width = 2, height = 2;
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void Apply() { }
		public void SetPixel(int x, int y, Color color) { }
		public Color GetPixel(int x, int y) { return Color.clear; }
	}
	public class RuntimeAnimatorController : Object { }
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { object v; return props.TryGetValue("_Color", out v) ? (Color)v : Color.white; } set { props["_Color"] = value; } }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { object v; return props.TryGetValue(name, out v) ? v as Texture : null; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public Vector4 GetVector(string name) { object v; return props.TryGetValue(name, out v) ? (Vector4)v : Vector4.zero; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetColor(string name, Color value) { props[name] = value; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect, textureRect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100;
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			return new Sprite { texture = texture, rect = rect, textureRect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName = "Default";
		Material mat;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		public Material sharedMaterial { get { return material; } set { mat = value; } }
		public Material[] materials { get { return new[] { material }; } set { mat = value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}
	public class MeshRenderer : Renderer { }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public class Camera : Behaviour
	{
		public float orthographicSize = 5, fieldOfView = 60, depth, nearClipPlane = 0.3f, farClipPlane = 1000;
		public bool orthographic = true;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		Rect pixels = new Rect(0, 0, Screen.width, Screen.height);
		public Rect pixelRect { get { return pixels; } set { pixels = value; } }
		public Rect rect { get { return new Rect(pixels.x / Screen.width, pixels.y / Screen.height, pixels.width / Screen.width, pixels.height / Screen.height); } set { pixels = new Rect(value.x * Screen.width, value.y * Screen.height, value.width * Screen.width, value.height * Screen.height); } }
		public float aspect { get { return pixels.height == 0 ? 1 : pixels.width / pixels.height; } }
		public static Camera main { get { GameObject g = GameObject.FindWithTag("MainCamera"); return g.GetComponent<Camera>(); } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
		// Orthographic mapping: screen pixels ↔ world units around the camera's position.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = 2 * orthographicSize / Math.Max(1, pixels.height);
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixels.center.x) * unit, c.y + (p.y - pixels.center.y) * unit, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float unit = 2 * orthographicSize / Math.Max(1, pixels.height);
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / unit + pixels.center.x, (p.y - c.y) / unit + pixels.center.y, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(pixels.x + p.x * pixels.width, pixels.y + p.y * pixels.height, p.z)); }
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3((s.x - pixels.x) / pixels.width, (s.y - pixels.y) / pixels.height, s.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
	}

	// Colliders and bodies keep their settings; no physics step runs, so no collision or trigger messages are sent.
	public class Collider : Component { public bool enabled = true, isTrigger; public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } } }
	public class BoxCollider : Collider { public Vector3 size = Vector3.one, center; }
	public class SphereCollider : Collider { public float radius = 0.5f; public Vector3 center; }
	public class PhysicsMaterial2D : Object { public float friction = 0.4f, bounciness; }
	public class Collider2D : Behaviour
	{
		public bool isTrigger, usedByEffector;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
	}
	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
	public class PolygonCollider2D : Collider2D { }
	public class EdgeCollider2D : Collider2D { }

	public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity, gravityScale = 1, mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic, simulated = true, freezeRotation;
		public CollisionDetectionMode2D collisionDetectionMode;
		public RigidbodyType2D bodyType;
		bool sleeping;
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
		public bool IsAwake() { return !sleeping; }
		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode) { velocity += mode == ForceMode2D.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass); }
		public void MovePosition(Vector2 p) { transform.position = new Vector3(p.x, p.y, transform.position.z); }
		public Vector2 position { get { return transform.position; } set { MovePosition(value); } }
	}

	public class Collision2D
	{
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Collider2D collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo); }
	}
	public static class Physics2D
	{
		static readonly HashSet<int> ignored = new HashSet<int>();
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore) ignored.Add(key); else ignored.Remove(key);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignored.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2)); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return new RaycastHit2D(); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return new RaycastHit2D(); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) { return new RaycastHit2D(); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) { return null; }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		// Built-in layers keep Unity's numbers; the project's named layers get the free slots in order of first use.
		static readonly List<string> user = new List<string>();
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(names, layerName);
			if (i >= 0 && layerName != "") return i;
			if (!user.Contains(layerName)) user.Add(layerName);
			return 8 + user.IndexOf(layerName);
		}
		public static string LayerToName(int layer) { return layer < names.Length ? names[layer] : layer - 8 < user.Count && layer >= 8 ? user[layer - 8] : ""; }
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) m |= 1 << NameToLayer(n); return m; }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal float elapsed;
		public bool IsName(string name) { return state == name || state != null && state.EndsWith("." + name); }
		public int fullPathHash { get { return (state ?? "").GetHashCode(); } }
		public int shortNameHash { get { return fullPathHash; } }
		public float normalizedTime { get { return elapsed; } }
		public float length { get { return 1; } }
		public bool loop { get { return false; } }
	}

	/// <summary>Keeps the state last played per layer and its parameters; a state "lasts" one second (normalizedTime).</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, KeyValuePair<string, float>> states = new Dictionary<int, KeyValuePair<string, float>>();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion;
		public void Play(string stateName) { Play(stateName, -1, 0); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0); }
		public void Play(string stateName, int layer, float normalizedTime) { states[Math.Max(layer, 0)] = new KeyValuePair<string, float>(stateName, Time.time - normalizedTime); }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			KeyValuePair<string, float> s;
			states.TryGetValue(layerIndex, out s);
			return new AnimatorStateInfo { state = s.Key, elapsed = (Time.time - s.Value) * speed };
		}
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0; }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex) { float w; return weights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1 : 0; }
		public void Rebind() { states.Clear(); parameters.Clear(); }
		public void Update(float deltaTime) { }
	}

	public class AudioClip : Object
	{
		public float length { get { return 1; } }
		public int samples { get { return 44100; } }
		public int frequency { get { return 44100; } }
	}

	/// <summary>Plays nothing: a clip "plays" for its length in unscaled time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, spatialBlend, reverbZoneMix = 1, time;
		public bool mute, loop, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones, spatialize, ignoreListenerPause;
		public int priority = 128;
		float startedAt = -1;
		bool paused;
		public bool isPlaying { get { return startedAt >= 0 && !paused && (loop || clip != null && Time.realtimeSinceStartup < startedAt + clip.length); } }
		public void Play() { startedAt = Time.realtimeSinceStartup; paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { startedAt = Time.realtimeSinceStartup + delay; paused = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { startedAt = -1; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
	}
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { }
	}
	public class GUIStyleState { public Color textColor; }
	public class GUIContent { public string text; public GUIContent(string text) { this.text = text; } }
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static string TextArea(Rect position, string text) { return text; }
		public static bool Button(Rect position, string text) { return false; }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
	public class AndroidJavaProxy { public AndroidJavaProxy(string javaInterface) { } }
}
