// Stand-in for UnityEngine.Renderer, MeshRenderer, Light and ReflectionProbe (Unity engine): materials and switches are kept, nothing is drawn or lit.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		public bool enabled = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		// copies in and out, as Unity does
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
		// like Unity: the first read gives this renderer its own copy of the shared material
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m != null && m.instanceOf != this) sharedMaterial = m = new Material(m) { name = m.name + " (Instance)", instanceOf = this };
				return m;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public float range = 10f;
	}

	public class ReflectionProbe : Behaviour
	{
		// nothing is rendered: the render id is always 0
		public int RenderProbe() { return 0; }
	}
}
