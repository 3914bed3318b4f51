// Stand-in for UnityEngine.Vector4 (Unity engine): 4D vector (mesh tangents).
namespace UnityEngine
{
	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}
}
