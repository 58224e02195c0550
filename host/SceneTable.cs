// The scene table: what the unwritten Unity scenes hold. Each scene name the code loads maps to its
// root scripts and to the objects the code finds by name, with the inspector values the code needs.
// Everything else a script's fields point at is filled by the engine stand-in's scene loading.
using System;
using UnityEngine;

public static class SceneTable
{
	public static readonly string[] EmptyScenes = { "Options", "Success", "Ending" };
	// The inspector's debug flag (m_bIsInDebug) of the train and fort attacks' engines.
	public static bool s_bEngineDebug;

	public static void Register()
	{
		UnityHost.RegisterScene("Logo", BuildLogo);
		UnityHost.RegisterScene("Loading", () => Root<Loading>("Loading"));
		UnityHost.RegisterScene("Title", BuildTitle);
		UnityHost.RegisterScene("Settings", BuildSettings);
		UnityHost.RegisterScene("Map", BuildMap);
		UnityHost.RegisterScene("MapEditor", BuildMapEditor);
		UnityHost.RegisterScene("Credits", BuildCredits);
		UnityHost.RegisterScene("FacebookCamera", BuildFacebookCamera);
		UnityHost.RegisterResource("MapBoard", BuildMapBoard);
		UnityHost.RegisterResource("Splash", sPath => new Texture2D(1024, 768));
		UnityHost.RegisterResource("Country/", sPath => new Texture2D(180, 180));
		UnityHost.RegisterResource("EventSprites/", sPath => Prefab<PackedSprite>(sPath).gameObject);
		UnityHost.RegisterScene("Battle", BuildBattle);
		UnityHost.RegisterResource("Textures/", sPath => new Texture2D(64, 64) { name = sPath });
		UnityHost.RegisterScene("TrainAttack", BuildTrainAttack);
		UnityHost.RegisterResource("ATT/", AttResource);
		UnityHost.RegisterScene("FortAttack", BuildFortAttack);
		UnityHost.RegisterResource("CAP/", CapResource);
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

	// A component on a new child object, at its parent's place.
	static T Child<T>(Component parent, string sName) where T : Component
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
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
		UIPanel popup = title.m_popupPanel = Child<UIPanel>(title, "m_popupPanel");
		title.m_profile1Btn = Button(popup, title, "m_profile1Btn", "OnProfile1Button");
		title.m_profile2Btn = Button(popup, title, "m_profile2Btn", "OnProfile2Button");
		title.m_profile3Btn = Button(popup, title, "m_profile3Btn", "OnProfile3Button");
		title.m_continueBtn = Button(popup, title, "m_continueBtn", "OnPopupYesButton");
		title.m_newBtn = Button(popup, title, "m_newBtn", "OnPopupNewButton");
		title.m_cancelBtn = Button(popup, title, "m_cancelBtn", "OnPopupCrossButton");
		title.m_OnlineJoinBtn = Child<UIActionBtn>(popup, "m_OnlineJoinBtn");
		title.m_statusLabel = Child<SpriteText>(popup, "m_statusLabel");
		title.m_savedateLabel = Child<SpriteText>(popup, "m_savedateLabel");
		UIPanel confirm = title.m_confirmPanel = Child<UIPanel>(title, "m_confirmPanel");
		Button(confirm, title, "ConfirmValidate", "OnConfirmValidateButton");
		Button(confirm, title, "ConfirmCancel", "OnConfirmCancelButton");
		UIPanel multi = title.m_MultiPanel = Child<UIPanel>(title, "m_MultiPanel");
		title.m_MultiHotseatBtn = Child<UIButton>(multi, "m_MultiHotseatBtn");
		title.m_MultiLocalBtn = Child<UIButton>(multi, "m_MultiLocalBtn");
		title.m_MulticancelBtn = Child<UIButton>(multi, "m_MulticancelBtn");
		popup.Dismiss();
		confirm.Dismiss();
		multi.Dismiss();
		// The support group: its rate button opens the popup that holds the rating's buttons.
		TallariaGroup support = title.m_TallariaGroup = Child<TallariaGroup>(title, "m_TallariaGroup");
		support.SneakPopup = new GameObject("SneakPopup");
		support.SneakPopup.transform.parent = support.transform;
		support.SneakCloseBtn = Child<UIActionBtn>(support.SneakPopup.transform, "SneakCloseBtn");
		support.SneakRateBtn = Child<UIActionBtn>(support.SneakPopup.transform, "SneakRateBtn");
		// The splash over the title, shown when the settings ask for it (bIsSplash), then the video.
		new GameObject("Splash").AddComponent<Sprite>().gameObject.AddComponent<SplashScript>();
	}

	// The credits roll, started by StartScrolling; the host says when it has ended.
	static void BuildCredits()
	{
		CreditsScript credits = Root<CreditsScript>("Credits");
		credits.creditsText = Child<SpriteText>(credits, "creditsText");
		credits.creditsText.characterSize = 24f;
		credits.SetEndDelegate(() => Debug.Log("Credits: the roll has ended"));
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

	// The pause menu of the battle and the mini-games, whose buttons are copies of a labelled prefab.
	static MenuPopup MenuPopupPrefab()
	{
		MenuPopup menu = Prefab<MenuPopup>("MenuPopupPrefab");
		UIActionBtn menuButton = menu.MenuButtonPrefab = Prefab<UIActionBtn>("MenuButtonPrefab");
		menuButton.spriteText = menuButton.gameObject.AddComponent<SpriteText>();
		menuButton.gameObject.AddComponent<TranslationScript>();
		return menu;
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
		map.ArmyPrefab = Prefab<PackedSprite>("ArmyPrefab");
		map.ArmyPrefab.gameObject.AddComponent<NetworkView>();
		map.ClientListenerPrefab = Prefab<MapClientListener>("MapClientListenerPrefab");
		map.ClientListenerPrefab.gameObject.AddComponent<NetworkView>();
		map.m_TransitionPopup = Child<TransitionPopup>(map, "m_TransitionPopup");
		map.m_TransitionPopup.gameObject.AddComponent<NetworkView>();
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

	// A sprite of the battle's assets: a prefab of size w x h whose animations last 1 s each.
	static PackedSprite Sprite(string sName, float w, float h, int nAnimCount, bool bPrefab)
	{
		PackedSprite ps = new GameObject(sName).AddComponent<PackedSprite>();
		ps.SetSize(w, h);
		ps.animations = new UVAnimation[nAnimCount];
		for (int i = 0; i < nAnimCount; i++)
			ps.animations[i] = new UVAnimation { name = "Anim" + i };
		if (bPrefab)
			UnityHost.MarkPrefab(ps.gameObject);
		return ps;
	}

	// A unit: its sprite, its feet box (moves), its "HitCollision" box (shots) and its "Selection" mark.
	static PackedSprite Unit(string sName, float w, float h)
	{
		PackedSprite ps = Sprite(sName, w, h, (int)UNIT_ANIM.Anim_Count, true);
		ps.gameObject.AddComponent<NetworkView>();
		BoxCollider feet = ps.gameObject.AddComponent<BoxCollider>();
		feet.center = new Vector3(0f, 4f - h / 2f, 0f);
		feet.size = new Vector3(w - 4f, 8f, 1f);
		BoxCollider hit = Child<BoxCollider>(ps, "HitCollision");
		hit.size = new Vector3(w - 4f, h - 2f, 1f);
		Child<PackedSprite>(ps, "Selection").SetSize(w, 8f);
		return ps;
	}

	static PackedSprite Horse(string sName)
	{
		PackedSprite ps = Sprite(sName, 32f, 28f, 2, true);
		ps.gameObject.AddComponent<NetworkView>();
		ps.gameObject.AddComponent<Horse>();
		return ps;
	}

	// A river running down x = 0, 48 wide: its mask is black where the water is.
	static PackedSprite River(string sName)
	{
		PackedSprite ps = Sprite(sName, 64f, 768f, 1, true);
		Texture2D mask = new Texture2D(64, 768);
		for (int y = 0; y < 768; y++)
			for (int x = 8; x < 56; x++)
				mask.SetPixel(x, y, Color.black);
		ps.transform.localPosition = new Vector3(0f, 0f, 1300f);
		ps.gameObject.AddComponent<River>().m_TextureMask = mask;
		return ps;
	}

	static Bridge Bridge(string sName, float fY, bool bBreakable)
	{
		PackedSprite ps = Sprite(sName, 120f, 48f, 3, true);
		ps.transform.localPosition = new Vector3(0f, fY, 1200f);
		Bridge bridge = ps.gameObject.AddComponent<Bridge>();
		bridge.m_bIsBreakable = bBreakable;
		return bridge;
	}

	static PackedSprite Prop(string sName, float w, float h, float fBase)
	{
		PackedSprite ps = Sprite(sName, w, h, 2, true);
		BoxCollider box = ps.gameObject.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, fBase / 2f - h / 2f, 0f);
		box.size = new Vector3(w, fBase, 1f);
		return ps;
	}

	// An inspector reference left empty (None): a destroyed object, which scene loading does not fill
	// and the code sees as null. The network interfaces are so: the code adds them itself online.
	static T None<T>() where T : Component
	{
		T c = new GameObject("None").AddComponent<T>();
		UnityEngine.Object.DestroyImmediate(c.gameObject);
		return c;
	}

	static void BuildBattle()
	{
		GameObject cam = Camera();
		BattleAssetHolder ah = new GameObject("BattleAssetHolder").AddComponent<BattleAssetHolder>();
		ah.NorthInfPrefab = Unit("NorthInfPrefab", 20f, 32f);
		ah.SouthInfPrefab = Unit("SouthInfPrefab", 20f, 32f);
		ah.NorthCavPrefab = Unit("NorthCavPrefab", 32f, 36f);
		ah.SouthCavPrefab = Unit("SouthCavPrefab", 32f, 36f);
		ah.NorthArtPrefab = Unit("NorthArtPrefab", 40f, 28f);
		ah.SouthArtPrefab = Unit("SouthArtPrefab", 40f, 28f);
		ah.NorthHorsePrefab = Horse("NorthHorsePrefab");
		ah.SouthHorsePrefab = Horse("SouthHorsePrefab");
		ah.BattleBullet = Sprite("BattleBullet", 4f, 4f, 1, true);
		ah.BattleCannonBall = Sprite("BattleCannonBall", 8f, 8f, 1, true);
		ah.BattleCannonBallImpact = Sprite("BattleCannonBallImpact", 24f, 24f, 1, true);
		ah.BattleCrater = Sprite("BattleCrater", 24f, 16f, 3, true);
		ah.BattlePosition = Sprite("BattlePosition", 24f, 24f, 2, true);
		ah.BattleExplosion = Sprite("BattleExplosion", 48f, 48f, 2, true);
		ah.LifeSquare = Sprite("LifeSquare", 6f, 6f, 2, true);
		ah.RiverPrefabArray = new[] { River("RiverPrefab0") };
		ah.BridgePrefabArray = new[] { Bridge("WoodBridgePrefab", 120f, true), Bridge("StoneBridgePrefab", -160f, false) };
		ah.BattlePropsArray = new[] { Prop("HousePrefab", 80f, 70f, 30f), Prop("TreePrefab", 40f, 60f, 12f), Prop("FencePrefab", 90f, 20f, 10f) };
		ah.BattleSfxArray = new AudioClip[13];
		ah.BattleAmbArray = new AudioClip[4];
		for (int i = 0; i < ah.BattleSfxArray.Length; i++)
			ah.BattleSfxArray[i] = new AudioClip { name = "BattleSfx" + i };
		for (int i = 0; i < ah.BattleAmbArray.Length; i++)
			ah.BattleAmbArray[i] = new AudioClip { name = "BattleAmb" + i };
		ah.NetworkRootReg = new GameObject("NetworkRootReg");
		ah.NetworkRootReg.AddComponent<NetworkView>();
		UnityHost.MarkPrefab(ah.NetworkRootReg);

		Battle battle = new GameObject("Battle").AddComponent<Battle>();
		battle.m_MainCamera = cam.GetComponent<Camera>();
		battle.m_BkgMesh = Child<MeshRenderer>(cam.GetComponent<Camera>(), "Background");
		battle.m_CausticMesh = Child<MeshRenderer>(cam.GetComponent<Camera>(), "Caustic");
		battle.m_PauseButton = Child<UIActionBtn>(battle, "PauseButton");
		new GameObject("TouchPad");
		battle.m_TactPad = new GameObject("TactPad");
		Child<UIActionBtn>(battle.m_TactPad.transform, "Tact_RetreatButton");
		battle.MenuPopupPrefab = MenuPopupPrefab();
		battle.m_NetInterface = None<NetworkBattleInterface>();
		battle.m_BattleClientListener = None<BattleClientListener>();
		battle.BattleListenerPrefab = new GameObject("BattleListenerPrefab").AddComponent<BattleClientListener>();
		battle.BattleListenerPrefab.gameObject.AddComponent<NetworkView>();
		UnityHost.MarkPrefab(battle.BattleListenerPrefab.gameObject);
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
			string[] parts = sAnim.Split(':');
			int nLoops = parts.Length > 2 ? int.Parse(parts[2]) : 0;
			string[] counts = parts[1].Split('+');
			SuperSpriteAnimElement[] elems = new SuperSpriteAnimElement[counts.Length];
			for (int i = 0; i < counts.Length; i++)
			{
				string sClip = parts[0] + (counts.Length > 1 ? i.ToString() : "");
				Array.Resize(ref ps.animations, ps.animations.Length + 1);
				ps.animations[ps.animations.Length - 1] = new UVAnimation { name = sClip, frameCount = int.Parse(counts[i]), framerate = 15f, loopCycles = nLoops };
				elems[i] = new SuperSpriteAnimElement { sprite = ps, animName = sClip };
			}
			Array.Resize(ref ss.animations, ss.animations.Length + 1);
			ss.animations[ss.animations.Length - 1] = new SuperSpriteAnim { name = parts[0], loopCycles = nLoops, spriteAnims = elems };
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
		att.m_bIsInDebug = s_bEngineDebug;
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
		// Online, Awake puts the interface on the root, whose view carries its calls.
		att.gameObject.AddComponent<NetworkView>();
		att.m_NetInterface = None<NetworkAttInterface>();
		att.MenuPopupPrefab = MenuPopupPrefab();
		att.m_jumpBtn = Child<UIButton>(att, "JumpBtn");
		att.m_bendDownBtn = Child<UIButton>(att, "BendDownBtn");
	}

	// The web version's screen: a camera rendering the game into the texture of "RenderPlane".
	static void BuildFacebookCamera()
	{
		new GameObject("FacebookCamera").AddComponent<Camera>().gameObject.AddComponent<FacebookScreen>();
		new GameObject("RenderPlane").AddComponent<Sprite>();
		new GameObject("Wall");
	}

	// The attackers and the fort's defenders that CAP_Engine loads by path; a defender carries the
	// warning shown before it comes out online.
	static UnityEngine.Object CapResource(string sPath)
	{
		GameObject soldier = Prefab(sPath.Substring(4), 0f, 0f);
		if (sPath.StartsWith("CAP/Attacker"))
		{
			soldier.transform.localPosition = new Vector3(0f, -280f, 0f);
			Clips(soldier, "Idle:8:-1", "Shoot:6", "Reload:6", "Hide:4", "Hit:8", "Win:8", "Lose:8");
			return soldier;
		}
		Clips(soldier, "Idle:8", "Watch:8", "Show:6", "Attack:6", "Hide:6", "Hit:6");
		Child<PackedSprite>(soldier.transform, "CAP_Warning");
		return soldier;
	}

	// The fort: seven hiding places along its wall, every other one further back.
	static void BuildFortAttack()
	{
		CAP_Engine cap = Root<CAP_Engine>("FortAttack");
		cap.m_bIsInDebug = s_bEngineDebug;
		cap.m_MainCamera = UnityEngine.Camera.main;
		cap.m_PlayerPath = new[] { "CAP/Attacker_North", "CAP/Attacker_South" };
		cap.m_enemyPath = new[] { "CAP/Defender_North0", "CAP/Defender_North1", "CAP/Defender_South0", "CAP/Defender_South1" };
		cap.m_hidingPlaceArray = new CAP_HidingPlace[7];
		for (int i = 0; i < cap.m_hidingPlaceArray.Length; ++i)
		{
			cap.m_hidingPlaceArray[i] = Child<CAP_HidingPlace>(cap, "HidingPlace" + i);
			cap.m_hidingPlaceArray[i].transform.localPosition = new Vector3(-360f + i * 120f, (i % 2 == 0) ? -120f : 40f, 0f);
		}
		cap.m_heartLifeTemplate = PrefabSprite("Heart", 0f, 0f, "Full", "Empty").gameObject;
		cap.m_bulletTemplate = PrefabSprite("Bullet", 470f, -370f, "Full", "Empty", "Left").gameObject;
		GameObject counter = PrefabSprite("EnemyCount", 440f, 340f, "North", "South").gameObject;
		Child<SpriteText>(counter.transform, "EnemyCountLabel");
		cap.m_enemyCountTemplate = counter;
		cap.m_shootSprites = Child<PackedSprite>(cap, "ShootFx");
		cap.m_PauseBtn = Button<UIActionBtn>(cap, cap, "PauseBtn", "OnPause");
		cap.m_hideBtn = Child<UIButton>(cap, "HideBtn");
		// Online, Awake puts the interface on the root, whose view carries its calls.
		cap.gameObject.AddComponent<NetworkView>();
		cap.m_NetInterface = None<NetworkCapInterface>();
		cap.MenuPopupPrefab = MenuPopupPrefab();
	}
}
