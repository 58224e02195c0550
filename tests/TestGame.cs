// What the tests need of the host: a data folder of their own and the scenes of the title flow.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestGame
{
	public static MNU_Title Title;

	// A fresh engine whose save and PlayerPrefs live in a new temporary folder.
	public static void Start()
	{
		string sDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sDir);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sDir);
		UnityHost.Reset();
		UnityHost.RegisterScene("Title", BuildTitle);
		UnityHost.RegisterScene("Loading", () => Root<Loading>("Loading"));
		UnityHost.RegisterScene("Settings", BuildSettings);
		UnityHost.RegisterScene("Map", () => Camera());
	}

	static GameObject Camera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		return cam;
	}

	static T Root<T>(string sName) where T : Component
	{
		Camera();
		return new GameObject(sName).AddComponent<T>();
	}

	static T Child<T>(Component parent, string sName) where T : Component
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// A button whose inspector calls a method of the title by name.
	static UIButton Button(Component parent, string sName, string sMethod)
	{
		UIButton btn = Child<UIButton>(parent, sName);
		btn.scriptWithMethodToInvoke = Title;
		btn.methodToInvoke = sMethod;
		return btn;
	}

	static void BuildTitle()
	{
		Title = Root<MNU_Title>("Title");
		Title.m_playBtn = Child<UIActionBtn>(Title, "PlayBtn");
		UIPanel popup = Title.m_popupPanel = Child<UIPanel>(Title, "ProfilePopup");
		Title.m_profile1Btn = Button(popup, "Profile1", "OnProfile1Button");
		Title.m_profile2Btn = Button(popup, "Profile2", "OnProfile2Button");
		Title.m_profile3Btn = Button(popup, "Profile3", "OnProfile3Button");
		Title.m_continueBtn = Button(popup, "Continue", "OnPopupYesButton");
		Title.m_newBtn = Button(popup, "New", "OnPopupNewButton");
		Title.m_cancelBtn = Button(popup, "Cancel", "OnPopupCrossButton");
		Title.m_statusLabel = Child<SpriteText>(popup, "Status");
		Title.m_savedateLabel = Child<SpriteText>(popup, "SaveDate");
		popup.gameObject.SetActiveRecursively(false);
	}

	static void BuildSettings()
	{
		ScenarioMng mng = Root<ScenarioMng>("ScenarioMng");
		ScenarioItem item = new GameObject("ScenarioItem").AddComponent<ScenarioItem>();
		item.HelpBtn = Child<UIButton>(item, "HelpBtn");
		item.ScenarioBtn = Child<UIButton>(item, "ScenarioBtn");
		item.sTitle = Child<SpriteText>(item, "ScenarioTitle");
		item.Padlock = new GameObject("Padlock");
		item.Padlock.transform.parent = item.transform;
		UnityHost.MarkPrefab(item.gameObject);
		mng.ScenarioitemPrefab = item;
		mng.ScenarioPositionArray = new[] { new Vector2(-300f, 0f), new Vector2(0f, 0f), new Vector2(300f, 0f) };
	}

	public static T Find<T>(Func<T, bool> match) where T : UnityEngine.Object
	{
		foreach (T each in UnityEngine.Object.FindObjectsOfType(typeof(T)))
			if (match(each))
				return each;
		return null;
	}
}
