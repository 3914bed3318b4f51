/*
 * Static helpers for 2D vectors (signed angles, dot and cross products, rotation, closest point on
 * a segment, perpendicular), for picking the XZ plane out of 3D vectors, and for quaternions,
 * including the shortest rotation from one direction to another.
 */
using UnityEngine;


public static class nVec2
{
	internal static float GetAngeInRadians(Vector2 vec, Vector2 by_vec)
	{
		// Only vec is normalized, and both XZ overloads pass a unit by_vec. For example, vec (1,0)
		// and by_vec (0,1) give Acos(0)=π/2, and the cross value of 1 keeps the result positive.
		float r2 = Mathf.Acos (Dot (vec.normalized, by_vec));
		if (Cross(vec,by_vec) < 0)
			r2 = -r2;
		return float.IsNaN (r2) ? 0 : r2;
	}
	internal static float GetAngeInRadiansXZ(Vector3 vec)
	{
		// Measures the angle of the XZ projection from the +Z axis.
		return GetAngeInRadians (new Vector2 (vec.x, vec.z), new Vector2 (0, 1));
	}

	internal static float GetAngeInRadiansXZ(Vector3 vec, Vector3 by_vec)
	{
		return GetAngeInRadians (new Vector2 (vec.x, vec.z), new Vector2 (by_vec.x, by_vec.z).normalized);
	}

	internal static float Dot (Vector2 a, Vector2 b)
	{
		return a.x * b.x + a.y * b.y;
	}
	public static Vector2 Rot(this  Vector2 v , float angle)
	{
		// Rotates counter-clockwise by angle in radians, so (1,0) rotated by π/2 gives (0,1).
		float cs = Mathf.Cos(angle);
		float sn = Mathf.Sin(angle);
		return new Vector2 ()
		{
			x = v.x*cs - v.y*sn,
			y = v.y*cs + v.x*sn,
		};
	}

	public static float Angle(this Vector2 v , Vector2 v2)
	{
		// return arc cos(Dot(v1,v2))
		// return sign
		float r = Mathf.Acos (nHelp.Dot (v, v2)) * Mathf.Rad2Deg;
		// The result is in degrees, and unlike GetAngeInRadians a positive cross value makes it
		// negative.
		if (nHelp.Cross (v, v2)>0f)
			r = -r;
		return float.IsNaN(r) ? 0f : r;
	}



	internal static  float Cross (Vector2 a, Vector2 b)
	{
		// This is the z part of the 3D cross product. It is positive when b lies counter-clockwise
		// of a: (1,0) and (0,1) give 1.
		return a.x * b.y - a.y * b.x;
	}

	/// <summary>
	/// return the closest point on the segment AB to point P. 
	/// FROM UNITY
	/// </summary>
	internal static Vector2 ClosestPointOnSegment (Vector2 P, Vector2 A, Vector2 B)
	{
		Vector2 AB = B - A;
		// Projects P onto AB and clamps to the ends. For A(0,0), B(2,0) and P(1,1), dotP is 2 and
		// sqrAB is 4, which gives (1,0).
		float dotP = Vector2.Dot (P - A, AB);
		if (dotP <= 0)
			return A;
		float sqrAB = Vector2.Dot (AB, AB);
		if (dotP >= sqrAB)
			return B;
		return A + (dotP / sqrAB) * AB;
	}
	internal static Vector2 perpendicular(Vector2 v )
	{
		return new Vector2( -v.y, v.x );
	}

}


public class nVec3
{
	internal static  Vector2 xz(Vector3 from)
	{
		// The Vector3 holds (x, z, 0), and the cast drops its last component.
		return (Vector2)new Vector3 (from.x, from.z);
	}

	public static Vector3 midPoint(Vector3 a, Vector3 b)
	{
		return (a+b)*.5f;
	}
}

public class nQuat
{
	public static Quaternion FromAxes(Vector3 xaxis, Vector3 yaxis, Vector3 zaxis)
	{
		nMat3 rot = new nMat3 ();
		rot.FromAxes (xaxis, yaxis, zaxis);
		return rot.ToQuaternion ();
	}
	public static Quaternion UnitInverse(Quaternion q)
	{
		// The conjugate equals the inverse only for a unit quaternion.
		return new Quaternion (-q.x, -q.y, -q.z, q.w);
	}


	public static Quaternion getRotationTo(  
		Vector3 v0, Vector3 v1 )  
	{
		// Based on an article in Game Programming Gems  
		Quaternion q = Quaternion.identity;
		// Copy, since cannot modify local  
		v0 = v0.normalized;
		v1 = v1.normalized;
		float d = Vector3.Dot (v0, v1);  
		// If dot == 1, vectors are the same  
		if (d >= 1.0f)  
		{  
			return Quaternion.identity;  
		}  
		// For nearly opposite vectors the cross product vanishes, so the code turns 180° about any
		// axis perpendicular to v0.
		if (d < (1e-6f - 1.0f)) 
		{  
			// Generate an axis  
			Vector3 axis = Vector3.Cross (Vector3.right, v0); // pick an arbitrary axis (right)  
			if (axis.magnitude < 1e-12) // pick another if colinear  
				axis = Vector3.Cross (Vector3.up, v0);  
			q = FromAngleAxis (Mathf.PI, axis.normalized);  
		}  
		else  
		{  
			// s is 2cos(θ/2), so c/s becomes sin(θ/2)·axis. For v0 = X and v1 = Y, the result is
			// (0, 0, 0.707, 0.707), a 90° turn about Z.
			float s = Mathf.Sqrt( (1f+d)*2f );  
			float invs = 1f / s;  
			Vector3 c = Vector3.Cross(v0, v1);  


			q.x = c.x * invs;  
			q.y = c.y * invs;  
			q.z = c.z * invs;  
			q.w = s * 0.5f;  
			q = Norm (q); 
		}  
	
		return q;  
	}



	public static Quaternion Norm(Quaternion q)
	{
		float k2 = q.w * q.w + q.x * q.x + q.y * q.y + q.z * q.z;
		float kL = 1f / Mathf.Sqrt (k2);
		return new Quaternion (q.x * kL, q.y * kL, q.z* kL, q.w * kL);
	}

	public static Quaternion FromAngleAxis(float rfAngle,
		Vector3 rkAxis)  
	{  
		// assert:  axis[] is unit length  
		//  
		// The quaternion representing the rotation is  
		//   q = cos(A/2)+sin(A/2)*(x*i+y*j+z*k)  

		float fHalfAngle = 0.5f * rfAngle;
		float fSin = Mathf.Sin (fHalfAngle);
		return new Quaternion(fSin * rkAxis.x, fSin * rkAxis.y, fSin * rkAxis.z,Mathf.Cos(fHalfAngle) );
	}

}
