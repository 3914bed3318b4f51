/*
 * Overrides the sibling Rigidbody's center of mass at Start with the inspector-set local offset,
 * and logs a warning when there is no Rigidbody.
 */
using UnityEngine;

public class CenterOfMassPosition : MonoBehaviour 
{
		public Vector3 CenterOfMass = new Vector3();

		void Start ()	{
				Rigidbody rigidbody = GetComponent<Rigidbody>();
				if(rigidbody != null) {
					rigidbody.centerOfMass = CenterOfMass;
				} else {
						Debug.LogWarning("Not found RigidBody for CenterOfMassPosition.cs script");
				}
		}

}
