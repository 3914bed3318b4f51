// Stand-in for UnityEngine.Application and RuntimePlatform (Unity engine): a player whose platform the host sets.
namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

	public static class Application
	{
		public static RuntimePlatform platform { get; private set; }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		public static void SetPlatform(RuntimePlatform p) { platform = p; }
		internal static void Reset() { platform = RuntimePlatform.LinuxPlayer; }
	}
}
