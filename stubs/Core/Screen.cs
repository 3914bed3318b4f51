// Stand-in for UnityEngine.Screen, Resolution and Display (Unity engine): screen state the host sets.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }
		public static float dpi { get; set; }

		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Reset() { SetResolution(1280, 720, false); dpi = 96f; Display.displays = new[] { new Display() }; }
	}

	// the monitors; the host may replace Display.displays
	public class Display
	{
		public static Display[] displays = { new Display() };
		public int systemWidth = 1280, systemHeight = 720;
	}
}
