// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and PhysicMaterial (Unity engine): shapes for rays and overlaps.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		public Rigidbody attachedRigidbody { get { return go == null ? null : GetComponentInParent<Rigidbody>(); } }

		// the collider in world space; false for a shape the stand-in does not know
		internal virtual bool GetShape(out Physics.Shape s) { s = new Physics.Shape(); return false; }
		internal bool Live { get { return enabled && !destroyed && go.activeInHierarchy; } }

		// the world point of local point p, the world rotation and scale, in one walk up the hierarchy
		internal Vector3 World(Vector3 p, out Quaternion q, out Vector3 sc)
		{
			q = Quaternion.identity; sc = Vector3.one;
			for (Transform t = transform; t != null; t = t.parent)
			{
				Quaternion r = t.localRotation; Vector3 ls = t.localScale;
				p = t.localPosition + r * Vector3.Scale(ls, p);
				q = r * q; sc = Vector3.Scale(ls, sc);
			}
			return p;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool GetShape(out Physics.Shape s)
		{
			Quaternion q; Vector3 sc;
			s = new Physics.Shape();
			s.c = World(center, out q, out sc);
			s.ax = q * Vector3.right; s.ay = q * Vector3.up; s.az = q * Vector3.forward;
			s.h = new Vector3(Mathf.Abs(sc.x * size.x), Mathf.Abs(sc.y * size.y), Mathf.Abs(sc.z * size.z)) * 0.5f;
			s.r = s.h.magnitude;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override bool GetShape(out Physics.Shape s)
		{
			Quaternion q; Vector3 sc;
			s = new Physics.Shape();
			s.sphere = true;
			s.c = World(Vector3.zero, out q, out sc);
			s.ax = Vector3.right; s.ay = Vector3.up; s.az = Vector3.forward;
			s.r = radius * Mathf.Max(Mathf.Abs(sc.x), Mathf.Max(Mathf.Abs(sc.y), Mathf.Abs(sc.z)));
			s.h = Vector3.one * s.r;
			return true;
		}
	}
}
