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
		UnityHost.RegisterScene("Title", BuildTitle);
		UnityHost.RegisterScene("Settings", BuildSettings);
		UnityHost.RegisterScene("Map", () => Camera());
		UnityHost.RegisterScene("FortAttack", BuildFortAttack);
		UnityHost.RegisterResource("CAP/", FortSprite);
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

	// A component on a new child object.
	static T Child<T>(Component parent, string sName) where T : Component
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// A plugin button whose inspector calls a method of the scene's script by name.
	static UIButton Button(Component parent, MonoBehaviour script, string sName, string sMethod)
	{
		return Button<UIButton>(parent, script, sName, sMethod);
	}
	static T Button<T>(Component parent, MonoBehaviour script, string sName, string sMethod) where T : UIButton
	{
		T btn = Child<T>(parent, sName);
		btn.scriptWithMethodToInvoke = script;
		btn.methodToInvoke = sMethod;
		return btn;
	}

	// A panel that starts hidden.
	static UIPanel Panel(Component parent, string sName)
	{
		return Child<UIPanel>(parent, sName);
	}

	static void BuildLogo()
	{
		Root<LogoScript>("Logo");
		GameObject logButton = new GameObject("LorledorLogButton");
		logButton.AddComponent<UIBtnLoadScene>().scene = "Title";
		logButton.AddComponent<LogoButtonScript>().bIsLoadScene = true;
	}

	static void BuildTitle()
	{
		MNU_Title title = Root<MNU_Title>("Title");
		title.m_playBtn = Child<UIActionBtn>(title, "m_playBtn");
		title.m_successBtn = Button<UIActionBtn>(title, title, "m_successBtn", "OnSuccessButton");
		title.m_optionsBtn = Button<UIActionBtn>(title, title, "m_optionsBtn", "OnOptionsButton");
		title.m_quitBtn = Button<UIActionBtn>(title, title, "m_quitBtn", "OnQuitButton");
		UIPanel popup = title.m_popupPanel = Panel(title, "m_popupPanel");
		title.m_profile1Btn = Button(popup, title, "m_profile1Btn", "OnProfile1Button");
		title.m_profile2Btn = Button(popup, title, "m_profile2Btn", "OnProfile2Button");
		title.m_profile3Btn = Button(popup, title, "m_profile3Btn", "OnProfile3Button");
		title.m_continueBtn = Button(popup, title, "m_continueBtn", "OnPopupYesButton");
		title.m_newBtn = Button(popup, title, "m_newBtn", "OnPopupNewButton");
		title.m_cancelBtn = Button(popup, title, "m_cancelBtn", "OnPopupCrossButton");
		title.m_statusLabel = Child<SpriteText>(popup, "m_statusLabel");
		title.m_savedateLabel = Child<SpriteText>(popup, "m_savedateLabel");
		UIPanel confirm = title.m_confirmPanel = Panel(title, "m_confirmPanel");
		Button(confirm, title, "ConfirmValidate", "OnConfirmValidateButton");
		Button(confirm, title, "ConfirmCancel", "OnConfirmCancelButton");
		UIPanel multi = title.m_MultiPanel = Panel(title, "m_MultiPanel");
		title.m_MultiHotseatBtn = Child<UIButton>(multi, "m_MultiHotseatBtn");
		title.m_MultiLocalBtn = Child<UIButton>(multi, "m_MultiLocalBtn");
		title.m_MulticancelBtn = Child<UIButton>(multi, "m_MulticancelBtn");
		popup.gameObject.SetActiveRecursively(false);
		confirm.gameObject.SetActiveRecursively(false);
		multi.gameObject.SetActiveRecursively(false);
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

	// The fort: seven hiding places across its wall, higher ones further back.
	static void BuildFortAttack()
	{
		CAP_Engine cap = Root<CAP_Engine>("FortAttack");
		cap.m_MainCamera = UnityEngine.Camera.main;
		cap.m_PlayerPath = new[] { "CAP/PlayerNorth", "CAP/PlayerSouth" };
		cap.m_enemyPath = new[] { "CAP/EnemyNorth0", "CAP/EnemyNorth1", "CAP/EnemySouth0", "CAP/EnemySouth1" };
		cap.m_hidingPlaceArray = new CAP_HidingPlace[7];
		for (int i = 0; i < 7; ++i)
		{
			CAP_HidingPlace place = cap.m_hidingPlaceArray[i] = Child<CAP_HidingPlace>(cap, "HidingPlace" + i);
			place.transform.localPosition = new Vector3(-360f + i * 120f, (i % 2 == 0) ? -120f : 40f, 0f);
		}
		cap.m_hideBtn = Child<UIButton>(cap, "m_hideBtn");
		cap.m_PauseBtn = Button<UIActionBtn>(cap, cap, "m_PauseBtn", "OnPause");
		cap.m_shootSprites = Child<PackedSprite>(cap, "m_shootSprites");
		cap.m_heartLifeTemplate = SpriteTemplate("m_heartLifeTemplate");
		cap.m_bulletTemplate = SpriteTemplate("m_bulletTemplate");
		cap.m_enemyCountTemplate = SpriteTemplate("m_enemyCountTemplate");
		Child<SpriteText>(cap.m_enemyCountTemplate.transform, "EnemyCount");
		// The engine object carries its network interface (offline it sends nothing).
		if (cap.m_NetInterface == null)
		{
			cap.m_NetInterface = cap.gameObject.AddComponent<NetworkCapInterface>();
			cap.m_NetInterface.m_Cap = cap;
		}
	}

	// A HUD sprite the engine instantiates.
	static GameObject SpriteTemplate(string sName)
	{
		GameObject go = new GameObject(sName);
		go.AddComponent<PackedSprite>();
		UnityHost.MarkPrefab(go);
		return go;
	}

	// A soldier of the fort attack (resource "CAP/..."): its animations; an enemy has its warning.
	static UnityEngine.Object FortSprite(string sPath)
	{
		GameObject go = new GameObject(sPath.Substring(4));
		go.AddComponent<SuperSprite>();
		if (sPath.StartsWith("CAP/Enemy"))
		{
			Child<PackedSprite>(go.transform, "CAP_Warning");
		}
		UnityHost.MarkPrefab(go);
		return go;
	}
}
