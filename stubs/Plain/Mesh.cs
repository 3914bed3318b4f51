// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): plain vertex arrays and bounds, nothing is uploaded.
namespace UnityEngine
{
	public class Mesh : Object
	{
		// arrays are copied in and out, as Unity does, so callers never share them
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color32[] _colors32 = new Color32[0];
		Vector4[] _tangents = new Vector4[0];
		int[] _triangles = new int[0];
		internal MeshFilter instanceOf;   // the filter whose `mesh` made this copy

		public Bounds bounds;
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])_colors32.Clone(); } set { _colors32 = (Color32[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = (Vector4[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		// each vertex gets the normalised sum of the (area-weighted) normals of its triangles
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		internal Mesh Copy()
		{
			return new Mesh { name = name + " Instance", bounds = bounds, _vertices = _vertices, _normals = _normals, _uv = _uv, _colors32 = _colors32, _tangents = _tangents, _triangles = _triangles };
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// like Unity: the first read gives this filter its own copy of the shared mesh
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh.instanceOf != this) { sharedMesh = sharedMesh.Copy(); sharedMesh.instanceOf = this; }
				return sharedMesh;
			}
			set { sharedMesh = value; if (value != null && value.instanceOf == null) value.instanceOf = this; }
		}
	}
}
