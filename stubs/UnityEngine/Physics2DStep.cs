// Stands in for Unity's 2D physics, the plainest step: after FixedUpdate, bodies move by their velocity and
// gravity; colliders overlap as axis-aligned boxes (offset and size, or a circle's square); the trigger and
// collision messages go by name to both objects; a falling body meeting a static collider from above stands
// on it. Layer pairs set by IgnoreLayerCollision never meet. No solver: no friction, bounce or pushing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		internal static readonly bool[,] ignored = new bool[32, 32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return Physics2DStep.Linecast(start, end, layerMask); }
	}

	internal static class Physics2DStep
	{
		// The pairs touching after the last step: the two colliders' ids → whether a trigger took part.
		static Dictionary<long, bool> touching = new Dictionary<long, bool>();
		static readonly Dictionary<long, Collider2D[]> pairs = new Dictionary<long, Collider2D[]>();

		internal static void Step(float dt)
		{
			var colliders = new List<Collider2D>();
			var bodies = new List<Rigidbody2D>();
			foreach (GameObject r in EngineHost.roots.ToArray()) { r.Collect(colliders, true, false); r.Collect(bodies, true, false); }
			colliders.RemoveAll(c => !c.enabled);
			foreach (Rigidbody2D b in bodies)
			{
				if (b.asleep) continue;
				b.velocity += Physics2D.gravity * b.gravityScale * dt;
				b.transform.position += (Vector3)(b.velocity * dt);
			}
			// Sweep along x: each collider meets those whose boxes start before its own ends.
			var boxes = colliders.ConvertAll(Bounds);
			var order = new List<int>();
			for (int i = 0; i < colliders.Count; i++) order.Add(i);
			order.Sort((a, b) => boxes[a].xMin.CompareTo(boxes[b].xMin));
			var now = new Dictionary<long, bool>();
			for (int i = 0; i < order.Count; i++)
				for (int j = i + 1; j < order.Count && boxes[order[j]].xMin <= boxes[order[i]].xMax; j++)
				{
					Collider2D a = colliders[order[i]], b = colliders[order[j]];
					Rigidbody2D ba = a.attachedRigidbody, bb = b.attachedRigidbody;
					if (ba == bb || Physics2D.ignored[a.gameObject.layer, b.gameObject.layer]) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (bb == null ? Land(ba, a, boxes[order[j]], dt) : ba == null && Land(bb, b, boxes[order[i]], dt))) { }
					else if (!boxes[order[i]].Overlaps(boxes[order[j]])) continue;
					long key = Key(a, b);
					now[key] = trigger;
					pairs[key] = new[] { a, b };
				}
			foreach (var p in now) Send(pairs[p.Key], p.Value, touching.ContainsKey(p.Key) ? "Stay2D" : "Enter2D");
			foreach (var p in touching) if (!now.ContainsKey(p.Key)) Send(pairs[p.Key], p.Value, "Exit2D");
			foreach (long k in touching.Keys) if (!now.ContainsKey(k)) pairs.Remove(k);
			touching = now;
		}

		// A falling body whose collider was above the static box before this step, and reaches into it now, stands on it.
		static bool Land(Rigidbody2D body, Collider2D c, Box ground, float dt)
		{
			if (body.velocity.y > 0) return false;
			Box box = Bounds(c);
			float fell = -body.velocity.y * dt;
			if (box.xMax < ground.xMin || box.xMin > ground.xMax || box.yMin > ground.yMax || box.yMin + fell < ground.yMax - 0.001f) return false;
			body.transform.position += new Vector3(0, ground.yMax - box.yMin, 0);
			body.velocity = new Vector2(body.velocity.x, 0);
			return true;
		}

		static long Key(Collider2D a, Collider2D b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		// OnTrigger…(Collider2D other) or OnCollision…(Collision2D) to each collider's object and its body's object.
		static void Send(Collider2D[] pair, bool trigger, string phase)
		{
			for (int i = 0; i < 2; i++)
			{
				Collider2D self = pair[i], other = pair[1 - i];
				object arg = trigger ? (object)other : new Collision2D { collider = other };
				Rigidbody2D body = self.attachedRigidbody;
				foreach (GameObject g in new[] { self.gameObject, body != null && body.gameObject != self.gameObject ? body.gameObject : null })
					if (g != null && !g.destroyed && g.activeInHierarchy) g.SendMessage((trigger ? "OnTrigger" : "OnCollision") + phase, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal struct Box
		{
			public float xMin, yMin, xMax, yMax;
			public bool Overlaps(Box o) { return xMin < o.xMax && o.xMin < xMax && yMin < o.yMax && o.yMin < yMax; }
		}
		internal static Box Bounds(Collider2D c)
		{
			Vector3 s = c.transform.lossyScale, p = c.transform.position;
			float sx = Math.Abs(s.x), sy = Math.Abs(s.y), x = p.x + c.offset.x * sx, y = p.y + c.offset.y * sy, w, h;
			BoxCollider2D box = c as BoxCollider2D;
			if (box != null) { w = box.size.x * sx / 2; h = box.size.y * sy / 2; }
			else w = h = ((CircleCollider2D)c).radius * Math.Max(sx, sy);
			return new Box { xMin = x - w, xMax = x + w, yMin = y - h, yMax = y + h };
		}

		// The first collider on the layers of the mask that the segment meets, nearest the start.
		internal static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			var colliders = new List<Collider2D>();
			foreach (GameObject r in EngineHost.roots.ToArray()) r.Collect(colliders, true, false);
			RaycastHit2D hit = new RaycastHit2D();
			float nearest = float.MaxValue;
			Vector2 d = end - start;
			foreach (Collider2D c in colliders)
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Box box = Bounds(c);
				float t0 = 0, t1 = 1;
				if (!Clip(start.x, d.x, box.xMin, box.xMax, ref t0, ref t1) || !Clip(start.y, d.y, box.yMin, box.yMax, ref t0, ref t1) || t0 >= nearest) continue;
				nearest = t0;
				hit = new RaycastHit2D { collider = c };
			}
			return hit;
		}
		static bool Clip(float p, float d, float min, float max, ref float t0, ref float t1)
		{
			if (d == 0) return p >= min && p <= max;
			float a = (min - p) / d, b = (max - p) / d;
			t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
			return t0 <= t1;
		}
	}
}
