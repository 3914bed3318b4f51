/*
 * Each Space press adds 3 to the rigidbody's local z angular velocity, rolling it.
 */
using UnityEngine;

public class Test_RollingForCar : MonoBehaviour
{
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				Rigidbody body = GetComponent<Rigidbody>();
				Vector3 ve = nHelp.GetLocalAnglarVeloctiy(body);
				ve.z += 3f;
				nHelp.SetLocalAngularVelocity(body, ve);
			}
		}
}
