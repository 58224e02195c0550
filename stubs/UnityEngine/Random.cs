// Stand-in for the Unity engine: Random, one seeded generator (seed 0 unless the host sets one).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random(0);
		internal static void SetSeed(int seed) { s_Rng = new System.Random(seed); }

		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
	}
}
