// What the tests need of the host: a data folder of their own and the host's scene table.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestGame
{
	// A fresh engine whose save and PlayerPrefs live in a new temporary folder, at the screen's own scale
	// (a scene before may have left the web camera screen's).
	public static void Start()
	{
		string sDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sDir);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sDir);
		UnityHost.Reset();
		UnityHost.LogHandler = Console.WriteLine;
		SceneTable.Register();
		SceneTable.s_bEngineDebug = false;
		Tools.RescaleCamera(Screen.width, Screen.height);
	}

	// A mini-game's scene with its engine's debug flag ticked, as the host's "debug" argument does:
	// the flag stays for the scene's reloads until the next Start.
	public static void LoadDebug(string sScene)
	{
		SceneTable.s_bEngineDebug = true;
		UnityHost.LoadScene(sScene);
	}

	// The game's log lines from now on, until the next Start.
	public static List<string> Logs()
	{
		List<string> logs = new List<string>();
		UnityHost.LogHandler = logs.Add;
		return logs;
	}

	public static MNU_Title Title { get { return Find<MNU_Title>(t => true); } }

	public static T Find<T>(Func<T, bool> match) where T : UnityEngine.Object
	{
		foreach (T each in UnityEngine.Object.FindObjectsOfType(typeof(T)))
			if (match(each))
				return each;
		return null;
	}
}
