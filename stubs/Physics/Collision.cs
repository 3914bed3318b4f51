// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): what OnCollisionEnter/Stay receive.
namespace UnityEngine
{
	public struct ContactPoint
	{
		Vector3 m_Point, m_Normal;
		Collider m_This, m_Other;
		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			m_Point = point; m_Normal = normal; m_This = thisCollider; m_Other = otherCollider;
		}
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }   // points from the other collider towards this one
		public Collider thisCollider { get { return m_This; } }
		public Collider otherCollider { get { return m_Other; } }
	}

	public class Collision
	{
		ContactPoint[] m_Contacts;
		Vector3 m_RelativeVelocity;
		internal Collision(ContactPoint contact, Vector3 relativeVelocity)
		{
			m_Contacts = new[] { contact }; m_RelativeVelocity = relativeVelocity;
		}
		public ContactPoint[] contacts { get { return m_Contacts; } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }   // this body's velocity minus the other's, at the contact
	}
}
