// Stand-in for UnityEngine.Random (Unity engine): random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rd = new System.Random();

		// max exclusive; min when max <= min
		public static int Range(int min, int max) { return max > min ? rd.Next(min, max) : min; }

		// min..max
		public static float Range(float min, float max) { return min + (max - min) * (float)rd.NextDouble(); }
	}
}
