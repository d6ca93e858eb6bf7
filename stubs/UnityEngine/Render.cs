// Stands in for the Unity engine: art, rendering, 2D physics, animation and audio components.
// Nothing is drawn, simulated or played; the components keep the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat }

	public class Texture : Object
	{
		public int width = 2, height = 2;
		public TextureWrapMode wrapMode;
	}
	public class Texture2D : Texture { }
	public class RuntimeAnimatorController : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { object v; return props.TryGetValue(name, out v) ? v as Texture : null; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
	}

	public class Sprite : Object
	{
		public Texture2D texture = new Texture2D();	// a blank sprite has a blank texture
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, name = texture == null ? "" : texture.name };
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		Material mat;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		Rect pixels = new Rect(0, 0, Screen.width, Screen.height);
		public Rect pixelRect { get { return pixels; } set { pixels = value; } }
		public static Camera main { get { return GameObject.FindWithTag("MainCamera").GetComponent<Camera>(); } }
		// Orthographic: screen pixels map to world units around the camera's position.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = 2 * orthographicSize / Math.Max(1, pixels.height);
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixels.center.x) * unit, c.y + (p.y - pixels.center.y) * unit, c.z + p.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
	}

	// Colliders and bodies keep their settings; Physics2DStep moves the 2D bodies and sends the 2D messages.
	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { public Vector3 size = Vector3.one, center; }
	public class PhysicsMaterial2D : Object { public float friction = 0.4f; }
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;
		public Vector2 offset;
		// the body on this object or the nearest one above it
		public Rigidbody2D attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parentT) foreach (Component c in t.go.components) if (c is Rigidbody2D && !c.destroyed) return (Rigidbody2D)c; return null; } }
	}
	public class BoxCollider2D : Collider2D { public Vector2 size = new Vector2(1, 1); }
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

	public enum CollisionDetectionMode2D { Continuous = 1 }
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1;
		public CollisionDetectionMode2D collisionDetectionMode;
		internal bool asleep;
		public void Sleep() { asleep = true; }
		public void WakeUp() { asleep = false; }
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
	}
	public struct RaycastHit
	{
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
	}

	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly List<string> user = new List<string>();
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		// Built-in layers keep Unity's numbers; the project's layers take the free slots from 8 in order of first use.
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(builtIn, layerName);
			if (i >= 0 && layerName != "") return i;
			if (!user.Contains(layerName)) user.Add(layerName);
			return 8 + user.IndexOf(layerName);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state == name || state != null && state.EndsWith("." + name); }
	}

	/// <summary>Keeps the state last played and the parameters set. Sends the events of the absent clip that the Player gives it.</summary>
	public class Animator : Behaviour
	{
		/// <summary>Not Unity's: the absent clip's events in time order (seconds, message), from the Player's inspector table. While the
		/// Animator plays (enabled, speed above 0) the clip's time runs, each event it passes goes to the object's scripts, and after
		/// the last one the clip starts over.</summary>
		public (float time, string message)[] clipEvents { get { return events; } set { events = value; EngineHost.animators.Add(this); } }
		(float time, string message)[] events;
		float clipTime;
		internal void Advance()
		{
			if (!enabled || !go.activeInHierarchy || speed <= 0) return;
			float from = clipTime;
			clipTime += Time.deltaTime * speed;
			foreach (var e in events) if (e.time > from && e.time <= clipTime) go.SendMessage(e.message);
			if (clipTime >= events[events.Length - 1].time) clipTime = 0;
		}
		string state;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		public void Play(string stateName) { state = stateName; }
		public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex) { float w; return weights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1 : 0; }
		public void Rebind() { state = null; bools.Clear(); }
	}

	/// <summary>A placeholder clip lasts one second.</summary>
	public class AudioClip : Object { public float length { get { return 1; } } }

	/// <summary>Plays nothing: a clip "plays" for its length in unscaled time, or until stopped when looping.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, spatialBlend, reverbZoneMix = 1;
		public bool mute, loop, playOnAwake = true, bypassEffects, bypassListenerEffects, spatialize;
		float startedAt = -1;
		public bool isPlaying { get { return startedAt >= 0 && Time.realtimeSinceStartup >= startedAt && (loop || clip != null && Time.realtimeSinceStartup < startedAt + clip.length); } }
		public void Play() { startedAt = Time.realtimeSinceStartup; }
		public void PlayDelayed(float delay) { startedAt = Time.realtimeSinceStartup + delay; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { startedAt = -1; }
	}

	public class GUIStyle { }
	public static class GUI
	{
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static string TextArea(Rect position, string text) { return text; }
	}

	public class AndroidJavaObject { }
	public class AndroidJavaClass : AndroidJavaObject { }
}
