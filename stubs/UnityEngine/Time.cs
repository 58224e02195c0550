// Stand-in for the Unity engine: Time, a fixed step of 1/30 s per frame, not tied to the wall clock.
namespace UnityEngine
{
	public static class Time
	{
		internal const float STEP = 1f / 30f;
		static double s_dTime;
		public static float timeScale = 1f;
		public static float time { get { return (float)s_dTime; } }
		public static float deltaTime { get { return STEP * timeScale; } }
		internal static int frameCount { get; private set; }

		internal static void Advance()
		{
			s_dTime += deltaTime;
			frameCount++;
		}
		internal static void Reset() { s_dTime = 0; frameCount = 0; timeScale = 1f; }
	}
}
