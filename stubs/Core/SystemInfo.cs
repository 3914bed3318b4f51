// Stand-in for UnityEngine.SystemInfo (Unity engine): plain desktop values the host may change.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize, processorCount;   // MB, cores
		internal static void Reset() { systemMemorySize = 8192; processorCount = 4; }
		static SystemInfo() { Reset(); }
	}
}
