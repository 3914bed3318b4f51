// Stand-in for UnityEngine.Rigidbody and ForceMode (Unity engine): a body that Physics.Step integrates (no collision response).
namespace UnityEngine
{
	/// <summary>
	/// This stub has only Force and Impulse. Unity's ForceMode also has Acceleration and
	/// VelocityChange, which ignore mass.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1 }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public bool isKinematic;
		Vector3 vel, angVel, force, torque, impulse, angImpulse;
		Vector3 com, inertia1;    // centre of mass and box inertia per unit mass, in the body's frame (position + rotation)
		/// <summary>
		/// Only Sleep sets sleeping here. Unity also lets a slow body fall asleep by itself, but
		/// this stub never does.
		/// </summary>
		bool sleeping, prepared;

		public Vector3 velocity { get { return vel; } set { vel = value; if (value != Vector3.zero) sleeping = false; } }
		public Vector3 angularVelocity { get { return angVel; } set { angVel = value; if (value != Vector3.zero) sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 centerOfMass { get { Prepare(); return com; } set { Prepare(); com = value; } }
		Vector3 worldCenterOfMass { get { Prepare(); return position + rotation * com; } }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (mode == ForceMode.Impulse) impulse += f; else force += f;
			sleeping = false;
		}
		public void AddForceAtPosition(Vector3 f, Vector3 pos) { AddForceAtPosition(f, pos, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode)
		{
			Vector3 t = Vector3.Cross(pos - worldCenterOfMass, f);
			if (mode == ForceMode.Impulse) angImpulse += t; else torque += t;
			AddForce(f, mode);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return vel + Vector3.Cross(angVel, worldPoint - worldCenterOfMass); }

		public void Sleep() { sleeping = true; vel = angVel = Vector3.zero; ClearForces(); }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		internal void ClearForces() { force = torque = impulse = angImpulse = Vector3.zero; }

		// centre of mass and box inertia from the bounding box of this body's solid colliders, once
		void Prepare()
		{
			if (prepared) return;
			prepared = true;
			Quaternion inv = Quaternion.Inverse(rotation);
			Vector3 p = position, mn = Vector3.zero, mx = Vector3.zero, sum = Vector3.zero;
			float vol = 0f;
			bool any = false;
			foreach (Collider c in GetComponentsInChildren<Collider>(true))
			{
				Physics.Shape s;
				if (c.isTrigger || c.attachedRigidbody != this || !c.GetShape(out s)) continue;
				Vector3 e = s.Extents(inv);
				Vector3 lc = inv * (s.c - p);
				if (!any) { mn = lc - e; mx = lc + e; any = true; }
				else { mn = Vector3.Min(mn, lc - e); mx = Vector3.Max(mx, lc + e); }
				float v = s.sphere ? s.r * s.r * s.r * 4.19f : s.h.x * s.h.y * s.h.z * 8f;
				sum += lc * v; vol += v;
			}
			Vector3 size = any ? mx - mn : Vector3.one;
			com = vol > 0f ? sum / vol : Vector3.zero;
			inertia1 = new Vector3(size.y * size.y + size.z * size.z, size.x * size.x + size.z * size.z, size.x * size.x + size.y * size.y) / 12f;
			inertia1 = Vector3.Max(inertia1, Vector3.one * 1e-4f);
		}

		// one semi-implicit Euler step: velocities from gravity, forces and torques, then the pose about the centre of mass
		internal void Integrate(float dt)
		{
			Prepare();
			Quaternion rot = rotation, inv = Quaternion.Inverse(rot);
			Vector3 wc = position + rot * com;
			// Gravity acts on every moving body here, because this stub has no useGravity switch
			// and no drag as Unity has.
			vel += (Physics.gravity + force / mass) * dt + impulse / mass;
			Vector3 wl = inv * angVel, tl = inv * (torque * dt + angImpulse), im = inertia1 * mass;
			wl += new Vector3(tl.x / im.x, tl.y / im.y, tl.z / im.z);
			angVel = rot * wl;
			ClearForces();
			wc += vel * dt;
			float w = angVel.magnitude;
			if (w > 0f) rot = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angVel / w) * rot);
			transform.rotation = rot;
			transform.position = wc - rot * com;
		}

		internal bool Moving { get { return !isKinematic && !sleeping && gameObject.activeInHierarchy; } }
	}
}
