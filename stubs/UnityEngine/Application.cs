// Stand-in for the Unity engine: Application; level loads go to the scene table the host registered.
namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, LinuxPlayer = 13 }

	public static class Application
	{
		internal static string s_sLoadedLevelName = "";
		public static string loadedLevelName { get { return s_sLoadedLevelName; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isWebPlayer { get { return false; } }

		// Takes effect at the end of the current frame; a newer request replaces an older one.
		public static void LoadLevel(string name) { PlayerLoop.s_sPendingLoad = name; PlayerLoop.s_bPendingAdditive = false; }
		public static void LoadLevelAdditive(string name) { PlayerLoop.s_sPendingLoad = name; PlayerLoop.s_bPendingAdditive = true; }

		public static void Quit()
		{
			UnityHost.QuitRequested = true;
			PlayerPrefs.Save();
		}
	}
}
