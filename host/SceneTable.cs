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
		UnityHost.RegisterScene("Map", BuildMap);
		UnityHost.RegisterScene("MapEditor", BuildMapEditor);
		UnityHost.RegisterResource("MapBoard", BuildMapBoard);
		UnityHost.RegisterResource("Country/", sPath => new Texture2D(180, 180));
		UnityHost.RegisterResource("EventSprites/", sPath => Prefab<PackedSprite>(sPath).gameObject);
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

	// An inactive object the code instantiates.
	static T Prefab<T>(string sName) where T : Component
	{
		T c = new GameObject(sName).AddComponent<T>();
		UnityHost.MarkPrefab(c.gameObject);
		return c;
	}

	// The campaign board prefab: regions and army sprites go under BackGroundMap.
	static UnityEngine.Object BuildMapBoard(string sPath)
	{
		MapBoard board = Prefab<MapBoard>(sPath);
		board.BackGroundMap = new GameObject("BackGroundMap");
		board.BackGroundMap.transform.parent = board.transform;
		board.FlagPrefab = Prefab<PackedSprite>("FlagPrefab");
		return board.gameObject;
	}

	static void BuildMap()
	{
		MapSpec map = Root<MapSpec>("Map");
		map.m_NetInterface = Child<NetworkMapInterface>(map, "m_NetInterface");
		map.m_NetInterface.m_mapSpec = map;
		map.m_MenuPopup = Child<MenuPopup>(map, "m_MenuPopup");
		UIActionBtn menuBtn = map.m_MenuPopup.MenuButtonPrefab = Prefab<UIActionBtn>("MenuButtonPrefab");
		Child<SpriteText>(menuBtn, "Label").gameObject.AddComponent<TranslationScript>();
		ArmyGoldPopup gold = map.m_GoldPopup = Child<ArmyGoldPopup>(map, "m_GoldPopup");
		gold.m_ArmyInfoArray = new GoldArmyInfo[2];
		for (int i = 0; i < 2; i++)
		{
			GoldArmyInfo info = gold.m_ArmyInfoArray[i] = new GoldArmyInfo();
			info.GoldLabel = Child<SpriteText>(gold, "Gold" + (ARMY_SIDE)i);
			info.PsBonusArray = new PackedSprite[3];
			for (int j = 0; j < 3; j++)
			{
				info.PsBonusArray[j] = Child<PackedSprite>(info.GoldLabel, "Bonus" + j);
			}
		}
	}

	static void BuildMapEditor()
	{
		MapEditor editor = Root<MapEditor>("MapEditor");
		editor.sMapName = "MapBoard";
		editor.sSpecFile = "Maps/Map01";
		editor.sMapSaveName = "Map01_saved.xml";
	}
}
