// Stand-in for UnityEngine.Physics and RaycastHit (Unity engine): rays against boxes and spheres, the fixed step, trigger/collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
		// the rigidbody's transform when the collider has one, else the collider's
		public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : m_Collider == null ? null : m_Collider.transform; } }
	}

	public static class Physics
	{
		internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static Physics() { Host.physicsStep = Step; }

		// a collider in world space: an oriented box (centre c, unit axes, half extents h) or a sphere (c, r); r bounds a box too
		internal struct Shape
		{
			internal bool sphere;
			internal Vector3 c, ax, ay, az, h;
			internal float r;

			internal Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
			internal Vector3 Local(Vector3 p) { p -= c; return new Vector3(Vector3.Dot(p, ax), Vector3.Dot(p, ay), Vector3.Dot(p, az)); }
			internal Vector3 Closest(Vector3 p)
			{
				if (sphere) { Vector3 d = p - c; return d.magnitude <= r ? p : c + d.normalized * r; }
				Vector3 l = Local(p);
				return c + ax * Mathf.Clamp(l.x, -h.x, h.x) + ay * Mathf.Clamp(l.y, -h.y, h.y) + az * Mathf.Clamp(l.z, -h.z, h.z);
			}
			internal bool Inside(Vector3 p) { Vector3 l = Local(p); return Mathf.Abs(l.x) <= h.x && Mathf.Abs(l.y) <= h.y && Mathf.Abs(l.z) <= h.z; }
			// half extents along the axes of the frame whose inverse rotation is inv
			internal Vector3 Extents(Quaternion inv)
			{
				if (sphere) return Vector3.one * r;
				return Abs(inv * ax) * h.x + Abs(inv * ay) * h.y + Abs(inv * az) * h.z;
			}
			internal float Radius(Vector3 axis)
			{
				return sphere ? r : Mathf.Abs(Vector3.Dot(axis, ax)) * h.x + Mathf.Abs(Vector3.Dot(axis, ay)) * h.y + Mathf.Abs(Vector3.Dot(axis, az)) * h.z;
			}

			// distance along the unit direction d to where the ray enters; a ray starting inside does not hit
			internal bool Hit(Vector3 o, Vector3 d, out float t, out Vector3 n)
			{
				t = 0f; n = Vector3.zero;
				if (sphere)
				{
					Vector3 m = o - c;
					float b = Vector3.Dot(m, d), q = m.sqrMagnitude - r * r;
					if (q < 0f || b > 0f || b * b < q) return false;
					t = -b - Mathf.Sqrt(b * b - q);
					n = (o + d * t - c).normalized;
					return true;
				}
				Vector3 lo = Local(o), ld = new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az));
				float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
				int axis = -1;
				for (int i = 0; i < 3; i++)
				{
					if (Mathf.Abs(ld[i]) < 1e-9f) { if (Mathf.Abs(lo[i]) > h[i]) return false; continue; }
					float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
					if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
					if (t1 > tin) { tin = t1; axis = i; }
					if (t2 < tout) tout = t2;
				}
				if (axis < 0 || tin < 0f || tin > tout) return false;
				t = tin;
				n = Axis(axis) * (ld[axis] > 0f ? -1f : 1f);
				return true;
			}
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		// --- the scene's colliders and bodies, re-listed whenever Object's registry changed ---
		static List<Collider> colliders = new List<Collider>();
		static List<Rigidbody> bodies = new List<Rigidbody>();
		static int seenCount = -1, seenLast = -1;
		static void Refresh()
		{
			List<Object> all = Object.all;
			int last = all.Count > 0 ? all[all.Count - 1].id : 0;
			if (all.Count == seenCount && last == seenLast) return;
			seenCount = all.Count; seenLast = last;
			colliders.Clear(); bodies.Clear();
			foreach (Object o in all)
			{
				if (o is Collider) colliders.Add((Collider)o);
				else if (o is Rigidbody) bodies.Add((Rigidbody)o);
			}
		}

		// --- rays ---
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (RaycastHit h in Cast(origin, direction.normalized, maxDistance))
				if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
			return any;
		}
		// every hit along the ray, up to the buffer's length, in no set order
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance)
		{
			int n = 0;
			foreach (RaycastHit h in Cast(ray.origin, ray.direction, maxDistance))
			{
				if (n >= results.Length) break;
				results[n++] = h;
			}
			return n;
		}

		static IEnumerable<RaycastHit> Cast(Vector3 o, Vector3 d, float maxDistance)
		{
			Refresh();
			foreach (Collider c in colliders)
			{
				Shape s; float t; Vector3 n;
				if (!c.Live || !c.GetShape(out s)) continue;
				if (!s.Hit(o, d, out t, out n) || t > maxDistance) continue;
				RaycastHit h = new RaycastHit();
				h.m_Collider = c; h.point = o + d * t; h.normal = n; h.distance = t;
				yield return h;
			}
		}

		// --- the fixed step (Host.Frame calls it after FixedUpdate) ---
		internal static void Step(float dt)
		{
			Refresh();
			foreach (Rigidbody b in bodies.ToArray())
			{
				if (b.destroyed) continue;
				if (b.Moving) b.Integrate(dt); else b.ClearForces();
			}
			Contacts();
		}

		class Pair { internal Collider a, b; internal bool trigger; internal Vector3 point, normal; }   // normal points from b to a
		static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();

		// overlapping pairs: Enter when new, Stay (solid pairs) while kept, Exit (trigger pairs) when both are live but apart
		static void Contacts()
		{
			var cs = new List<Collider>(); var ss = new List<Shape>();
			foreach (Collider c in colliders)
			{
				Shape s;
				if (c.Live && c.GetShape(out s)) { cs.Add(c); ss.Add(s); }
			}
			// sweep along x over the bounding spheres
			int[] order = new int[cs.Count];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			System.Array.Sort(order, (x, y) => (ss[x].c.x - ss[x].r).CompareTo(ss[y].c.x - ss[y].r));
			Rigidbody[] rs = new Rigidbody[cs.Count];
			for (int i = 0; i < rs.Length; i++) rs[i] = cs[i].attachedRigidbody;
			var now = new Dictionary<long, Pair>();
			for (int oi = 0; oi < order.Length; oi++)
			{
				int i = order[oi];
				float end = ss[i].c.x + ss[i].r;
				for (int oj = oi + 1; oj < order.Length && ss[order[oj]].c.x - ss[order[oj]].r < end; oj++)
				{
					int j = order[oj];
					Rigidbody ra = rs[i], rb = rs[j];
					if ((object)ra == rb) continue;   // one body, or two static colliders
					bool trig = cs[i].isTrigger || cs[j].isTrigger;
					if (!trig && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					Vector3 p, n;
					if (!Overlap(ss[i], ss[j], out p, out n)) continue;
					now[Key(cs[i], cs[j])] = new Pair { a = cs[i], b = cs[j], trigger = trig, point = p, normal = n };
				}
			}
			var events = new List<KeyValuePair<string, Pair>>();
			foreach (var kv in now)
			{
				bool was = touching.ContainsKey(kv.Key);
				if (kv.Value.trigger) { if (!was) events.Add(new KeyValuePair<string, Pair>("OnTriggerEnter", kv.Value)); }
				else events.Add(new KeyValuePair<string, Pair>(was ? "OnCollisionStay" : "OnCollisionEnter", kv.Value));
			}
			foreach (var kv in touching)
				if (kv.Value.trigger && !now.ContainsKey(kv.Key) && kv.Value.a.Live && kv.Value.b.Live)
					events.Add(new KeyValuePair<string, Pair>("OnTriggerExit", kv.Value));
			touching = now;
			foreach (var e in events)
			{
				Pair p = e.Value;
				if (p.trigger) { Send(p.a, e.Key, p.b); Send(p.b, e.Key, p.a); continue; }
				Rigidbody ra = p.a.attachedRigidbody, rb = p.b.attachedRigidbody;
				Vector3 rel = (ra != null ? ra.GetPointVelocity(p.point) : Vector3.zero) - (rb != null ? rb.GetPointVelocity(p.point) : Vector3.zero);
				Send(p.a, e.Key, new Collision(new ContactPoint(p.point, p.normal, p.a, p.b), rel));
				Send(p.b, e.Key, new Collision(new ContactPoint(p.point, -p.normal, p.b, p.a), -rel));
			}
		}

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		// to the collider's object and to its rigidbody's object
		static void Send(Collider self, string method, object arg)
		{
			if (!self) return;
			GameObject g = self.gameObject;
			Host.SendMessage(g, method, arg);   // physics messages reach disabled scripts too
			Rigidbody r = self.attachedRigidbody;
			if (r != null && r.gameObject != g) Host.SendMessage(r.gameObject, method, arg);
		}

		// whether a and b overlap; one contact point and the normal pointing from b towards a
		static bool Overlap(Shape a, Shape b, out Vector3 p, out Vector3 n)
		{
			p = n = Vector3.zero;
			Vector3 ab = a.c - b.c;
			if (ab.magnitude >= a.r + b.r) return false;
			if (a.sphere && b.sphere)
			{
				n = ab.magnitude > 1e-6f ? ab.normalized : Vector3.up;
				p = b.c + n * b.r;
				return true;
			}
			if (!a.sphere && b.sphere) { bool o = Overlap(b, a, out p, out n); n = -n; return o; }
			if (a.sphere)
			{
				p = b.Closest(a.c);
				Vector3 d = a.c - p;
				if (d.magnitude >= a.r) return false;
				if (d.magnitude > 1e-6f) { n = d.normalized; return true; }
				Vector3 l = b.Local(a.c);   // centre inside the box: out through the nearest face
				int k = 0;
				for (int i = 1; i < 3; i++) if (b.h[i] - Mathf.Abs(l[i]) < b.h[k] - Mathf.Abs(l[k])) k = i;
				n = b.Axis(k) * (l[k] < 0f ? -1f : 1f);
				p = a.c + n * (b.h[k] - Mathf.Abs(l[k]));
				return true;
			}
			// two boxes: separating axes (faces of both, edge pairs), the least overlap gives the normal
			float best = float.PositiveInfinity;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
				if (axis.sqrMagnitude < 1e-6f) continue;
				axis = axis.normalized;
				float d = Vector3.Dot(ab, axis), over = a.Radius(axis) + b.Radius(axis) - Mathf.Abs(d);
				if (over <= 0f) return false;
				if (over < best) { best = over; n = d < 0f ? -axis : axis; }
			}
			int count = 0;
			for (int k = 0; k < 16; k++)
			{
				Shape from = k < 8 ? a : b, to = k < 8 ? b : a;
				Vector3 corner = from.c + from.ax * ((k & 1) == 0 ? -from.h.x : from.h.x) + from.ay * ((k & 2) == 0 ? -from.h.y : from.h.y) + from.az * ((k & 4) == 0 ? -from.h.z : from.h.z);
				if (to.Inside(corner)) { p += corner; count++; }
			}
			if (count > 0) p /= count;
			else { Vector3 q = b.Closest(a.c); p = (q + a.Closest(q)) * 0.5f; }
			return true;
		}
	}
}
