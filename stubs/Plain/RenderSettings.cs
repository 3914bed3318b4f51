// Stand-in for UnityEngine.RenderSettings and QualitySettings (Unity engine): scene lighting and quality values, kept only.
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>
	/// Lighting and quality values just sit in static fields that Reset sets to fixed start values;
	/// unlike Unity, nothing reads them to draw.
	/// </summary>
	public enum FogMode { Linear = 1, ExponentialSquared = 3 }
	public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
	public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode;
		public static Color fogColor;
		public static float fogDensity, fogStartDistance, fogEndDistance;
		public static AmbientMode ambientMode;
		public static Color ambientLight, ambientSkyColor, ambientEquatorColor, ambientGroundColor;
		public static float ambientIntensity;
		public static SphericalHarmonicsL2 ambientProbe;
		public static Material skybox;
		public static Cubemap customReflection;
		public static DefaultReflectionMode defaultReflectionMode;
		public static int defaultReflectionResolution, reflectionBounces;
		public static float reflectionIntensity, flareFadeSpeed, flareStrength, haloStrength;

		static RenderSettings() { Reset(); }
		// a new scene's lighting
		internal static void Reset()
		{
			fog = false; fogMode = FogMode.ExponentialSquared; fogColor = Color.gray; fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f;
			ambientMode = AmbientMode.Skybox; ambientLight = ambientSkyColor = ambientEquatorColor = ambientGroundColor = Color.black; ambientIntensity = 1f;
			ambientProbe = new SphericalHarmonicsL2(); skybox = null; customReflection = null; defaultReflectionMode = DefaultReflectionMode.Skybox;
			defaultReflectionResolution = 128; reflectionBounces = 1; reflectionIntensity = 1f; flareFadeSpeed = 3f; flareStrength = 1f; haloStrength = 0.5f;
		}
	}

	public static class QualitySettings
	{
		static int level;
		public static float lodBias;
		public static int masterTextureLimit;
		public static AnisotropicFiltering anisotropicFiltering;
		public static BlendWeights blendWeights;

		static QualitySettings() { Reset(); }
		internal static void Reset() { level = 0; lodBias = 1f; masterTextureLimit = 0; anisotropicFiltering = AnisotropicFiltering.Enable; blendWeights = BlendWeights.FourBones; }

		public static int GetQualityLevel() { return level; }
		/// <summary>
		/// Unlike Unity, switching level applies none of that level's settings, so lodBias and the
		/// other fields keep their values.
		/// </summary>
		public static void SetQualityLevel(int index) { level = index; }
	}
}
