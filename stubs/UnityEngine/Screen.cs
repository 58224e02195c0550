// Stand-in for the Unity engine: Screen, a fixed 1024x768 display.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool showCursor = true;
		public static bool fullScreen;
	}
}
