// Stand-in for the Unity engine: what the host program (and the tests) drive the engine through.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class UnityHost
	{
		public static Action<string> LogHandler = Console.WriteLine;
		public static bool QuitRequested { get; internal set; }
		public static List<string> LoadedScenes { get; } = new List<string>();
		public static List<string> GuiDrawn { get { return GUI.s_Drawn; } }

		public static void RegisterScene(string name, Action build)
		{
			PlayerLoop.s_Scenes[name] = build;
		}
		public static void RegisterResource(string pathPrefix, Func<string, Object> factory)
		{
			Resources.s_Factories.RemoveAll(f => f.prefix == pathPrefix);
			Resources.s_Factories.Add((pathPrefix, factory));
		}

		public static void LoadScene(string name) { PlayerLoop.LoadScene(name, false); }
		public static void Frame() { PlayerLoop.Frame(); }
		public static void Run(float seconds)
		{
			float fEnd = Time.time + seconds - 1e-4f;
			int nMin = (int)Math.Ceiling(seconds * 30f - 1e-3f);
			for (int i = 0; i < nMin || (Time.time < fEnd && Time.timeScale > 0f); i++)
				Frame();
		}

		// The scene's objects (and the persistent ones); prefabs are assets, not in the scene.
		public static IEnumerable<GameObject> AllGameObjects() { return PlayerLoop.s_GameObjects.Where(go => !go.m_bDestroyed && !go.InPrefab).ToList(); }
		public static void MarkPrefab(GameObject go)
		{
			go.m_bPrefab = true;
			go.active = false;
		}

		public static void Click(float x, float y) { Input.Click(x, y); }
		public static void PressKey(KeyCode key) { Input.PressKey(key); }
		public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
		public static void ClickGui(string label) { GUI.s_sPendingClick = label; }
		public static void SlideGui(int number, float value) { GUI.s_PendingSlides[number] = value; }

		public static void Reset()
		{
			Network.Reset();
			PlayerLoop.Reset();
			Time.Reset();
			Input.Reset();
			GUI.s_Drawn.Clear();
			GUI.s_sPendingClick = null;
			GUI.s_PendingSlides.Clear();
			QuitRequested = false;
			LoadedScenes.Clear();
			PlayerPrefs.Reset();
			Resources.Reset();
			Random.SetSeed(0);
			Application.s_sLoadedLevelName = "";
		}
	}
}
