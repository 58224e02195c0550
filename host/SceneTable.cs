// The scene table: what the unwritten Unity scenes hold. Each scene name the code loads maps to its
// root scripts and to the objects the code finds by name, with the inspector values the code needs.
// Everything else a script's fields point at is filled by the engine stand-in's scene loading.
using System;
using UnityEngine;

public static class SceneTable
{
	public static readonly string[] EmptyScenes = { "Options", "Success", "Ending" };

	public static void Register()
	{
		UnityHost.RegisterScene("Logo", BuildLogo);
		UnityHost.RegisterScene("Loading", () => Root<Loading>("Loading"));
		foreach (string sName in EmptyScenes)
		{
			UnityHost.RegisterScene(sName, () => Camera());
		}
	}

	// Every scene has its main camera.
	static GameObject Camera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		return cam;
	}

	// A scene's root object carrying its root script.
	static T Root<T>(string sName) where T : Component
	{
		Camera();
		return new GameObject(sName).AddComponent<T>();
	}

	// A plugin button whose inspector calls a method of the scene's script by name.
	static UIButton Button(MonoBehaviour script, string sName, string sMethod)
	{
		UIButton btn = new GameObject(sName).AddComponent<UIButton>();
		btn.transform.parent = script.transform;
		btn.scriptWithMethodToInvoke = script;
		btn.methodToInvoke = sMethod;
		return btn;
	}

	static void BuildLogo()
	{
		Root<LogoScript>("Logo");
		GameObject logButton = new GameObject("LorledorLogButton");
		logButton.AddComponent<UIBtnLoadScene>().scene = "Title";
		logButton.AddComponent<LogoButtonScript>().bIsLoadScene = true;
	}
}
