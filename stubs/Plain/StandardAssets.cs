// Stand-in for Unity Standard Assets (ImageEffects and Water): the components with the fields the game sets; no effect is rendered.
namespace UnityStandardAssets.ImageEffects
{
	using UnityEngine;

	public class ScreenSpaceAmbientOcclusion : MonoBehaviour
	{
		public enum SSAOSamples { Low = 0, Medium = 1, High = 2 }
		public SSAOSamples m_SampleCount = SSAOSamples.Medium;
	}

	// the lookup table as colours of a dimArr^3 cube; converted3DLut is the texture made from it
	public class ColorCorrectionLookup : MonoBehaviour
	{
		public Color[] arr;
		public int dimArr;
		public Texture converted3DLut;
	}

	public class VignetteAndChromaticAberration : MonoBehaviour { }
	public class Tonemapping : MonoBehaviour { }
	public class BloomOptimized : MonoBehaviour { }
	public class BloomAndFlares : MonoBehaviour { }
	public class GlobalFog : MonoBehaviour { }
}

namespace UnityStandardAssets.Water
{
	using UnityEngine;

	public class Water : MonoBehaviour
	{
		public enum WaterMode { Simple = 0, Refractive = 2 }
		public WaterMode waterMode = WaterMode.Refractive;
	}
}
