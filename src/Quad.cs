/*
 * Stores four corners and their edge vectors, which Set fills together, and tests whether a 2D
 * point lies inside the shape.
 */
using UnityEngine;

// 4 convex points for any Quadrelateral
internal class Quad
{
	internal Vector2[] points = new Vector2[4];
	internal Vector2[] dirs = new Vector2[4];
//	2---3
//	/    \
//	1     4

	public Quad()
	{
	}
	public Quad(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		Set (p0, p1, p2, p3);
	}

	public void Set(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{

		points[0] = p0;
		points[1] = p1;
		points[2] = p2;
		points[3] = p3;

		dirs [0] = points [0] - points [1];
		dirs [1] = points [1] - points [2];
		dirs [2] = points [2] - points [3];
		dirs [3] = points [3] - points [0];
	}

	internal bool Intersection(Vector2 point)
	{
		for (int i = 0; i < 4; i++) {

			// A positive cross value puts the point outside edge i. A point on an edge gives zero
			// and counts as inside, so the answer depends on the corner winding.
			float v = nVec2.Cross (dirs[i], points [i] - point     );
			if (v > 0f)
				return false;

		}
		return true;
	}

}
