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
		UnityHost.RegisterScene("TrainAttack", BuildTrainAttack);
		UnityHost.RegisterResource("ATT/", AttResource);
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

	// A prefab: an inactive object whose copies come alive.
	static GameObject Prefab(string sName, float fX, float fY)
	{
		GameObject go = new GameObject(sName);
		go.transform.localPosition = new Vector3(fX, fY, 0f);
		UnityHost.MarkPrefab(go);
		return go;
	}

	static PackedSprite PrefabSprite(string sName, float fX, float fY, params string[] anims)
	{
		PackedSprite ps = Prefab(sName, fX, fY).AddComponent<PackedSprite>();
		ps.animations = Array.ConvertAll(anims, a => new UVAnimation { name = a });
		return ps;
	}

	// A sprite whose animations are named clips of a child packed sprite: "Name:frames" plays once
	// at 15 frames a second, "Name:frames:-1" loops, "Name:frames+frames" chains two clips.
	static SuperSprite Clips(GameObject go, params string[] anims)
	{
		PackedSprite ps = Child<PackedSprite>(go.transform, go.name + "_clips");
		SuperSprite ss = go.AddComponent<SuperSprite>();
		foreach (string sAnim in anims)
		{
			string[] w = sAnim.Split(':');
			int nLoops = w.Length > 2 ? int.Parse(w[2]) : 0;
			string[] counts = w[1].Split('+');
			SuperSpriteAnimElement[] elems = new SuperSpriteAnimElement[counts.Length];
			for (int i = 0; i < counts.Length; i++)
			{
				string sClip = w[0] + (counts.Length > 1 ? i.ToString() : "");
				Array.Resize(ref ps.animations, ps.animations.Length + 1);
				ps.animations[ps.animations.Length - 1] = new UVAnimation { name = sClip, frameCount = int.Parse(counts[i]), framerate = 15f, loopCycles = nLoops };
				elems[i] = new SuperSpriteAnimElement { sprite = ps, animName = sClip };
			}
			Array.Resize(ref ss.animations, ss.animations.Length + 1);
			ss.animations[ss.animations.Length - 1] = new SuperSpriteAnim { name = w[0], loopCycles = nLoops, spriteAnims = elems };
		}
		return ss;
	}

	// The riders and the train's enemies that ATT_Engine loads by path.
	static UnityEngine.Object AttResource(string sPath)
	{
		if (sPath.StartsWith("ATT/Rider"))
		{
			GameObject rider = Prefab(sPath.Substring(4), 0f, -230f);
			Clips(rider, "Run:8:-1", "Shoot:6", "BendDown:4", "GetUp:4", "Jump:4+4", "HitRock:8", "HitTree:8", "HitFall:10", "Win:8", "Lose:8", "Reload:6");
			return rider;
		}
		GameObject enemy = Prefab(sPath.Substring(4), 0f, 0f);
		Clips(enemy, "Show:6", "Idle:8:-1", "Jump:8", "Hit:6");
		return enemy;
	}

	static void BuildTrainAttack()
	{
		ATT_Engine att = Root<ATT_Engine>("TrainAttack");
		att.m_MainCamera = UnityEngine.Camera.main;
		att.m_PlayerPath = new[] { "ATT/Rider_North", "ATT/Rider_South" };
		att.m_enemyPath = new[] { "ATT/Enemy_North", "ATT/Enemy_South" };
		att.m_wagonTemplates = Array.ConvertAll(Enum.GetNames(typeof(ATT_Wagon.WAGON_TYPE)), n => PrefabSprite(n, 0f, -20f).gameObject);
		att.m_wheelTemplates = new[] { PrefabSprite("LocoWheels", 0f, 0f).gameObject, PrefabSprite("Wheel", 0f, 0f).gameObject };
		GameObject machinist = Prefab("Machinist", 0f, 0f);
		Clips(machinist, "Idle:8:-1", "HandsUp:8:-1", "Laugh:8:-1");
		att.m_machinistPrefab = machinist;
		att.m_obstaclesTemplate = PrefabSprite("Obstacle", 0f, -260f).gameObject;
		att.m_nObstacleCountToInstanciate = 2;
		PackedSprite arrow = PrefabSprite("Arrow", 0f, 0f);
		arrow.width = arrow.height = 60f;
		att.m_arrowTemplate = arrow.gameObject;
		att.m_nArrowCount = 8;
		att.m_heartLifeTemplate = PrefabSprite("Heart", 0f, 0f, "Full", "Empty").gameObject;
		att.m_bulletTemplate = PrefabSprite("Bullet", 470f, -370f, "Full", "Empty", "Left").gameObject;
		GameObject counter = PrefabSprite("EnemyCount", 440f, 340f, "North", "South").gameObject;
		Child<SpriteText>(counter.transform, "EnemyCountLabel");
		att.m_enemyCountTemplate = counter;
		// Background layers; the third is the ground, whose speed is the rider's.
		float[] speeds = { 100f, 300f, 700f };
		att.m_animateBkgArray = Array.ConvertAll(speeds, f => Child<AnimateBkg>(att, "Bkg" + f));
		for (int i = 0; i < speeds.Length; i++)
		{
			att.m_animateBkgArray[i].m_v2OffsetBySecond = new Vector2(speeds[i], 0f);
		}
		// Online, Awake puts the interface on the root, whose view carries its calls; offline the
		// field only needs to point at the engine.
		att.gameObject.AddComponent<NetworkView>();
		att.m_NetInterface = Child<NetworkAttInterface>(att, "m_NetInterface");
		att.m_NetInterface.m_Att = att;
		MenuPopup menu = new GameObject("MenuPopupPrefab").AddComponent<MenuPopup>();
		menu.MenuButtonPrefab = Child<UIActionBtn>(menu, "MenuButton");
		Child<SpriteText>(menu.MenuButtonPrefab, "MenuButtonText").gameObject.AddComponent<TranslationScript>();
		UnityHost.MarkPrefab(menu.gameObject);
		att.MenuPopupPrefab = menu;
		att.m_jumpBtn = Child<UIButton>(att, "JumpBtn");
		att.m_bendDownBtn = Child<UIButton>(att, "BendDownBtn");
	}
}
