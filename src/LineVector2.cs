using UnityEngine;

// отрезок на плоскости от a до b
public struct LineVector2
{
	internal Vector2 a;
	internal Vector2 b;

	internal LineVector2(Vector2 set_a, Vector2 set_b)
	{
		a = set_a;
		b = set_b;
	}

	internal bool intersection(LineVector2 other)
	{
		Vector2 point = new Vector2();
		return intersection(other, ref point);
	}

	/// <summary>
	/// True when the two segments cross, ends included; point is then set to the crossing.
	/// Parallel segments never cross.
	/// </summary>
	internal bool intersection(LineVector2 other, ref Vector2 point)
	{
		Vector2 r = b - a;
		Vector2 s = other.b - other.a;
		float rs = nVec2.Cross(r, s);
		if (Mathf.Abs(rs) < Mathf.Epsilon)
		{
			return false;
		}
		Vector2 ao = other.a - a;
		float t = nVec2.Cross(ao, s) / rs;
		float u = nVec2.Cross(ao, r) / rs;
		if (t < 0 || t > 1 || u < 0 || u > 1)
		{
			return false;
		}
		point = a + r * t;
		return true;
	}

	internal Vector2 ClosesPoint(Vector2 p)
	{
		return nVec2.ClosestPointOnSegment(p, a, b);
	}
}
