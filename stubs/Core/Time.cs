// Stand-in for UnityEngine.Time (Unity engine): frame clock advanced by Host.Frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static double t, fixedT, real;
		internal static float dt, unscaledDt;
		internal static bool inFixed;
		public static float time { get { return (float)(inFixed ? fixedT : t); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return unscaledDt; } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		/// <summary>
		/// frameCount is a writable field in this stub, while Unity's Time.frameCount is read-only.
		/// </summary>
		public static int frameCount;

		internal static void Reset() { t = fixedT = real = 0; dt = unscaledDt = 0f; inFixed = false; fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0; }
	}
}
