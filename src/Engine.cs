/*
 * Runs the shared battle flow as a state machine over GAME_STATE, where ChangeState is the only
 * writer of the current state and its start time. Start creates the pause popup, loads settings
 * and difficulties, chooses the current Params, then calls Init, which builds the HUD (enemy
 * counter, bullet row, shoot effect) and enters GS_STARTING. Update handles timed transitions such
 * as the end popup and leaving to the map. OnGUI draws the developer menus and the custom cursor.
 * Pause, resume and quit pass through OnPause, OnResume and OnQuitPress, where the network role
 * decides who drives the state and who wins on a quit. Subclasses supply the virtual hooks such as
 * CreateSetting, IsHelp, ShowHelp and the game tuning methods.
 */
using UnityEngine;
using System.Collections;
using System;

public class Engine : MonoBehaviour
{
	public const float IPHONE_CURSOR_SHOWTIME = 0.5f;

	/// <summary>
	/// Values are cast to int to serve as SelectionGrid indices 0 to 2 in the difficulties screen
	/// and to be stored in PlayerPrefs, so the order of the labels there must match these values.
	/// </summary>
	public enum GAME_DIFFICULTY : int
	{
		GD_EASY		= 0,
		GD_NORMAL	= 1,
		GD_HARD		= 2
	}
	
	/// <summary>
	/// Only the test "is GC_AI or not" drives behaviour here; it sets m_bIsAttackerHumanPlayer and
	/// the isHuman argument given to Settings.
	/// </summary>
	public enum GAME_CONTROLLER : int
	{
        GC_AI = 0,
		GC_P1_MOUSE	= 1,
		GC_P2_KEYBOARD = 2
	}
	
	/// <summary>
	/// Update and OnGUI both switch on these values; GS_DIFFICULTIES and GS_SETTINGS are developer
	/// screens drawn in OnGUI, and GS_QUIT makes Update load the Map scene.
	/// </summary>
	public enum GAME_STATE : int
	{
		GS_NONE			= 0,
		GS_STARTING		= 1,
		GS_PLAYING		= 2,
		GS_DIFFICULTIES	= 3,
		GS_WIN			= 4,
		GS_LOSE			= 5,
		GS_SETTINGS		= 6,
        GS_PAUSE        = 7,
        GS_QUIT         = 8,
	}

	/// <summary>
	/// Indices into m_audioArray, passed to PlaySfx as ints.
	/// </summary>
	public enum GAME_SOUNDS : int
	{
		GS_START		= 0
	}
	
	/// <summary>
	/// Chosen by UpdateCurrentParams from m_settings for the two difficulties and for whether the
	/// attacking army is human; the settings RESET button copies values into this same object
	/// instead of replacing it.
	/// </summary>
	public Params m_params = null;

	public bool m_bIsInDebug = false;

	/// <summary>
	/// Side and control of the two armies, set by InitControllers, InitNetworkControllers,
	/// LoadPlayerParams in debug, or the debug selection grids. Wherever the controllers are
	/// assigned, m_bIsAttackerHumanPlayer is recomputed as m_attackerCtrl != GC_AI, except on the
	/// network path, which sets it to true.
	/// </summary>
	public bool m_bIsAttackerInNorthArmy = false;
	public bool m_bIsAttackerHumanPlayer = false;
	public GAME_CONTROLLER m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
	public GAME_CONTROLLER m_defenderCtrl = GAME_CONTROLLER.GC_AI;
	
	public UIActionBtn m_PauseBtn = null;
	/// <summary>
	/// Written only by ChangeState; read by Update, OnGUI, OnPause and the Escape handling.
	/// </summary>
	protected GAME_STATE m_nState = GAME_STATE.GS_NONE;
	/// <summary>
	/// Time.time when the current state began; ChangeState sets it, and OnResume then adds the
	/// pause length to it. The WIN and LOSE states wait 3 seconds after it before the end popup.
	/// </summary>
	protected float m_fStateStartTime = 0;

	protected GAME_DIFFICULTY m_nPlayerDifficulty = GAME_DIFFICULTY.GD_EASY;
	protected GAME_DIFFICULTY m_nEnemyDifficulty = GAME_DIFFICULTY.GD_EASY;
	
	/// <summary>
	/// Set in Start, so Instance stays null until an engine has started, and afterwards refers to
	/// the engine that started last.
	/// </summary>
	protected static Engine s_instance = null;
	public static Engine Instance { get { return s_instance; }}

	protected Settings m_settings = null;
	protected GameTuning m_gameTuning = null;

    public string [] m_PlayerPath = null;
	public string [] m_enemyPath = null;
	public int m_nEnemyCountToInstanciate = 0;
	public GameObject m_heartLifeTemplate = null;
	public int m_nHeartLifeCountToInstanciate = 0;
	protected PackedSprite [] m_heartLifeArray = null;
	public GameObject m_enemyCountTemplate = null;
	protected SpriteText m_enemyCountLabel = null;
	protected PackedSprite m_enemyCountSprites = null;
	/// <summary>
	/// Number shown on the counter label. It starts at m_nEnemyCountToInstanciate, and OnGUI
	/// rewrites the label as "count / total" on every GUI event.
	/// </summary>
	protected int m_nEnemyCount = 0;

	public GameObject m_bulletTemplate = null;
	public int m_nBulletCountToInstanciate = 0;
	/// <summary>
	/// One sprite per bullet slot. The first m_nBulletCount entries show "Full" and the remaining
	/// ones show "Empty".
	/// </summary>
	protected PackedSprite [] m_bulletArray = null;
	protected PackedSprite m_bulletLeft = null;
	protected int m_nBulletCount = 0;

	public PackedSprite m_shootSprites = null;
	/// <summary>
	/// Zero means no shot effect is pending. A nonzero value is the time the effect was shown, and
	/// Update hides it and resets this to zero one second later.
	/// </summary>
	protected float m_shootTime = 0;

	public Texture2D m_cursorHitTexture;
	public Texture2D m_cursorNopTexture;
	protected bool m_bUseHitCursorOnGui = false;
	protected bool m_bUseNopCursorOnGui = false;
	/// <summary>
	/// IphoneResumeCursorTimer is stamped with Time.time each time ChangeState enters GS_PLAYING.
	/// </summary>
	public float IphoneCursorTimer = -1;
	public float IphoneResumeCursorTimer = -1;

	public AudioClip [] m_audioArray = null;
	public AudioSource m_audioSrc = null;

	/// <summary>
	/// State that OnResume returns to. It defaults to GS_PLAYING, so resuming from the start help
	/// drops straight into play.
	/// </summary>
	protected GAME_STATE m_nStateBeforePause = GAME_STATE.GS_PLAYING;

	public bool ShowHitCursor {
		get { return m_bUseHitCursorOnGui; }
		// Sticky OR: once set to true the hit cursor stays requested; assigning false never clears
		// it. Each engine resets the field at the start of a playing frame, so the cursor shows when
		// any enemy under the mouse asks for it.
		set { m_bUseHitCursorOnGui = m_bUseHitCursorOnGui || value; }
	}
	
	/// <summary>
	/// Plain setter, unlike ShowHitCursor. OnGUI also clears this flag during play when the game is
	/// marked dirty.
	/// </summary>
	public bool ShowNopCursor {
		get { return m_bUseNopCursorOnGui; }
		set { m_bUseNopCursorOnGui = value; }
	}

	/// <summary>
	/// Becomes true after a settings-screen PLAY button and false after CANCEL or APPLY CUSTOM.
	/// While true, OnPause goes to GS_SETTINGS instead of GS_PAUSE.
	/// </summary>
	protected bool m_bIsTestingParams = false;
	public MenuPopup MenuPopupPrefab = null;
	public MenuPopup	m_MenuPopup = null;
	/// <summary>
	/// Passed to ShowMenu to enable the popup buttons. Resume paths reset it to false.
	/// </summary>
	public bool		 m_bIsMyOrder = false;
	/// <summary>
	/// Set when a popup is closed. Update clears it on the first frame the left mouse button is not
	/// held.
	/// </summary>
	public bool m_bIsPressToClosePopup = false;
	public Camera m_MainCamera = null;
    /// <summary>
    /// Time the pause or help display began. GetPauseTime measures from it, and it is never reset
    /// here, so a later call still measures from the last pause.
    /// </summary>
    protected float m_fPauseStartTime = 0.0f;
    /// <summary>
    /// Lets GS_LOSE show the end popup without waiting out the 3 seconds.
    /// </summary>
    protected bool m_bQuitPressed = false;
	/// <summary>
	/// Once ShowEndPopup has run, this stops Update from calling it again. m_bIsEndPopupShown makes
	/// sure it runs once per game.
	/// </summary>
	protected bool m_bIsWaitingPopup = false;
	protected bool m_bIsEndPopupShown = false;

	/// <summary>
	/// None for local play. A Client skips Update's state handling except while playing, never
	/// shows help from ChangeState, and sends menu actions to the OnNet hooks.
	/// </summary>
	public NetworkBehavior m_NetBehavior = NetworkBehavior.None;

	/// <summary>
	/// Copied into Screen.showCursor in OnGUI when a custom cursor texture is drawn during play.
	/// </summary>
	protected bool m_bDefender = false;

	/// <summary>
	/// The order matters. In debug, PlayerPrefs are read before the params are chosen. Outside
	/// debug, difficulties come from the map or the network info. UpdateCurrentParams dereferences
	/// m_settings, so a subclass's CreateSetting must return a Settings. Params are chosen before
	/// Init so the counts they set are ready when the HUD is built.
	/// </summary>
	protected virtual void Start()
	{
		if (MenuPopupPrefab != null)
		{
			// The three buttons call the IUIObject overloads of OnMenuResume, OnMenuTuto and
			// OnMenuQuit. The popup is parented to the main camera.
			m_MenuPopup = Instantiate(MenuPopupPrefab) as MenuPopup;
			m_MenuPopup.AddButton("str_battle_popmenu_btn_continue", OnMenuResume);
			m_MenuPopup.AddButton("HLP_Menu", OnMenuTuto);
			m_MenuPopup.AddButton("str_battle_popmenu_btn_quit", OnMenuQuit);

			Tools.SetParentCamera(m_MenuPopup.gameObject, Camera.mainCamera.gameObject);
		}

		s_instance = this;

		if (m_bIsInDebug)
		{
			LoadDifficulties();
			LoadPlayerParams();
		}

		//The following fills the m_params variable (with a good or default value)
		m_settings = CreateSetting();
		if (m_settings != null)
		{
			m_settings.Init();
			m_settings.LoadCustomParams();
		}
		else
		{
			Debug.Log("Settings not loaded !!!");
		}

		if (!m_bIsInDebug)
		{			
			if (GameSingleton.Instance.m_bIsOnlineGame)
			{
				UpdateNetworkDifficulties();
			}
			else
			{
				UpdateDifficulties();
			}
		}
		
		// UpdateCurrentParams ends by calling UpdateCountToInstantiate, so Init reads the instance
		// counts for the chosen difficulties.
		UpdateCurrentParams();

		Init();

		InitGameTuning();

	}

	protected virtual void Restart() {}

	/// <summary>
	/// Destroy releases the HUD first, then the settings and tuning objects are disposed and their
	/// references dropped.
	/// </summary>
	protected virtual void OnDestroy()
	{
		Destroy();

		if (m_settings != null)
		{
			m_settings.Destroy();
			m_settings = null;
		}

		if (m_gameTuning != null)
		{
			m_gameTuning.Destroy();
			m_gameTuning = null;
		}

		m_cursorHitTexture = null;
		m_cursorNopTexture = null;
		
		m_MenuPopup = null;
		MenuPopupPrefab = null;
	}

	protected virtual Settings CreateSetting()
	{
		return null;
	}

	/// <summary>
	/// Both armies get GC_P1_MOUSE and the attacking army is marked human, so neither side is
	/// treated as AI in a network game.
	/// </summary>
	protected void InitNetworkControllers(ARMY_SIDE attacker)
	{
		m_bIsInDebug = false;

		m_bIsAttackerInNorthArmy = (attacker == ARMY_SIDE.AS_North);
		m_bIsAttackerHumanPlayer = true;

		m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
		m_defenderCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
	}
	

	/// <summary>
	/// Outside the map scene, the controllers already set are kept and only the human flag is
	/// recomputed. From the map, each army's ControllerMode maps to GC_AI only for Ctrl_IA;
	/// Ctrl_P1, Ctrl_P2 and any other mode all become GC_P1_MOUSE. For example, with the attacking
	/// army South and North set to Ctrl_IA, the defending controller becomes GC_AI.
	/// </summary>
	protected void InitControllers(ARMY_SIDE attacker)
	{

        GameContext context = GameSingleton.Instance.gameContext;
		if (context.m_FromScene != SceneFrom.From_Map)
        {
            m_bIsAttackerHumanPlayer = (m_attackerCtrl != GAME_CONTROLLER.GC_AI);
            return;
        }

		m_bIsInDebug = false;	// just in case ...

		m_bIsAttackerInNorthArmy = (attacker == ARMY_SIDE.AS_North);
		
		switch (GameSingleton.Instance.GetArmyController(attacker))
		{
		case ControllerMode.Ctrl_IA:
            m_attackerCtrl = GAME_CONTROLLER.GC_AI;
			break;
		case ControllerMode.Ctrl_P1:
            m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
			break;
		case ControllerMode.Ctrl_P2:
            m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
			break;
		default:
			m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
			break;
		}

		// The defending army is always the side opposite the attacking one.
		ARMY_SIDE side = (attacker == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		switch (GameSingleton.Instance.GetArmyController(side))
		{
		case ControllerMode.Ctrl_IA:
            m_defenderCtrl = GAME_CONTROLLER.GC_AI;
			break;
		case ControllerMode.Ctrl_P1:
            m_defenderCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
			break;
		case ControllerMode.Ctrl_P2:
            m_defenderCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
			break;
		default:
			m_defenderCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
			break;
		}

		m_bIsAttackerHumanPlayer = (m_attackerCtrl != GAME_CONTROLLER.GC_AI);
	}


	/// <summary>
	/// Builds the HUD objects from their templates through InstantiateGameObject, so they are
	/// parented to m_MainCamera when one is set.
	/// </summary>
	protected virtual void Init()
	{
		GameObject go = null;
		
		//Count initialisation
		if (m_enemyCountTemplate != null)
		{
			go = InstantiateGameObject(m_enemyCountTemplate);
			
			m_enemyCountSprites = go.GetComponent<PackedSprite>();
			if (m_enemyCountSprites != null)
			{
				// The counter shows the army opposing the hero: "South" when the hero is North,
				// otherwise "North".
				m_enemyCountSprites.PlayAnim( IsHeroInNorthArmy() ? "South" : "North" );
			}
			
			m_nEnemyCount = m_nEnemyCountToInstanciate;
			m_enemyCountLabel = go.GetComponentInChildren<SpriteText>();
			if (m_enemyCountLabel != null)
			{
				LangManager.GetInstance().SetText(m_enemyCountLabel, m_nEnemyCount.ToString()+" / "+m_nEnemyCountToInstanciate.ToString());
			}
		}

		//Bullet Initialisation
		if (m_bulletTemplate != null)
		{
			if (m_nBulletCountToInstanciate > 0)
			{
				m_bulletArray = new PackedSprite[m_nBulletCountToInstanciate];
				for (int nIndex = 0; nIndex < m_nBulletCountToInstanciate; ++nIndex)
				{
					go = InstantiateGameObject(m_bulletTemplate);
					
					PackedSprite ps = go.GetComponent<PackedSprite>();
					if (ps != null)
					{
						Vector3 ls = ps.transform.localPosition;
						// Each slot moves 36 units left and one unit further in -z per index. Slot
						// 0 is offset by (0, z-1) and slot 2 by (x-72, z-3).
						ls.x = ls.x - nIndex * 36.0f;
						ls.z = ls.z - ( nIndex + 1 );
						ps.transform.localPosition = ls;
						
						ps.PlayAnim("Full");
						
						m_bulletArray[nIndex] = ps;
					}
				}

				m_nBulletCount = m_nBulletCountToInstanciate;
			}

			// An extra sprite is kept only when the template has more than two animations. It
			// takes the x of the last slot and a z one step past it; for 5 slots that is x-144 and
			// z-6, while slot 4 is at z-5.
			go = InstantiateGameObject(m_bulletTemplate);
			
			m_bulletLeft = go.GetComponent<PackedSprite>();
			if (m_bulletLeft.animations.Length > 2)
			{
				Vector3 ls = m_bulletLeft.transform.localPosition;
				ls.x = ls.x - (m_nBulletCountToInstanciate - 1) * 36.0f;
				ls.z = ls.z - ( m_nBulletCountToInstanciate + 1 );
				m_bulletLeft.transform.localPosition = ls;
				
				m_bulletLeft.PlayAnim("Left");
			}
			else
			{
				Destroy(m_bulletLeft.gameObject);
			}
		}

		//Shoot FX
		if (m_shootSprites != null)
		{
			// The shot effect starts hidden. Update hides it again one second after m_shootTime.
			m_shootSprites.gameObject.SetActiveRecursively(false);
		}

		// Every build or rebuild ends in GS_STARTING and runs its help logic. Callers that want to
		// play call ChangeState(GS_PLAYING) afterwards.
		ChangeState(GAME_STATE.GS_STARTING);
	}

	/// <summary>
	/// Hearts are placed from the screen centre, 65 units apart. On a 1024x768 screen heart 0 sits
	/// at x -442 and heart 1 at x -377, both at y 342 and z 50. Init does not call this; it runs
	/// through InitHeartLifes.
	/// </summary>
	protected void InitHeartsLife()
	{
		//Hearts Life Initialisation
		if (m_heartLifeTemplate != null && m_nHeartLifeCountToInstanciate > 0)
		{
			m_heartLifeArray = new PackedSprite[m_nHeartLifeCountToInstanciate];
			
			GameObject go = null;
			for (int nIndex = 0; nIndex < m_nHeartLifeCountToInstanciate; ++nIndex)
			{
				go = InstantiateGameObject(m_heartLifeTemplate);
				
				PackedSprite ps = go.GetComponent<PackedSprite>();
				if (ps != null)
				{
					Vector3 ls = ps.transform.localPosition;
					ls.x = 70.0f + nIndex * 65.0f - SuperCamera.ScreenSize.width * 0.5f;
					ls.y = SuperCamera.ScreenSize.height * 0.5f - 42;
					ls.z = 50;
					ps.transform.localPosition = ls;
					
					ps.PlayAnim("Full");
					
					m_heartLifeArray[nIndex] = ps;
				}
			}
		}
	}

	/// <summary>
	/// Replaces the heart count with nCount and then builds the hearts.
	/// </summary>
	public virtual void InitHeartLifes(int nCount)
	{
		m_nHeartLifeCountToInstanciate = nCount;
		InitHeartsLife();
	}

	/// <summary>
	/// Destroys the HUD objects that Init created, then drops the template, shot effect and audio
	/// references.
	/// </summary>
	protected virtual void Destroy()
	{
		if (m_heartLifeArray != null)
		{
			for (int nIndex = 0; nIndex < m_heartLifeArray.Length; ++nIndex)
			{
				if (m_heartLifeArray[nIndex] != null)
				{
					UnityEngine.Object.DestroyObject(m_heartLifeArray[nIndex].gameObject);
				}
			}
			m_heartLifeArray = null;
		}
		
		if (m_enemyCountSprites != null)
		{
			UnityEngine.Object.DestroyObject(m_enemyCountSprites.gameObject);
			m_enemyCountSprites = null;
		}

		if (m_bulletArray != null)
		{
			for (int nIndex = 0; nIndex < m_bulletArray.Length; ++nIndex)
			{
				if (m_bulletArray[nIndex] != null)
				{
					UnityEngine.Object.DestroyObject(m_bulletArray[nIndex].gameObject);
				}
			}
			m_bulletArray = null;
		}
		
		if (m_bulletLeft != null)
		{
			UnityEngine.Object.DestroyObject(m_bulletLeft.gameObject);
		}

		m_heartLifeTemplate = null;
		m_enemyCountTemplate = null;
		m_bulletTemplate = null;

		m_shootSprites = null;
		
		if (m_audioArray != null)
		{
			for (int nIndex = 0; nIndex < m_audioArray.Length; ++nIndex)
			{
				m_audioArray[nIndex] = null;
			}
			m_audioArray = null;
		}
		m_audioSrc = null;
	}

	/// <summary>
	/// Keyboard input is read before any early return, so Escape is handled in every state and
	/// role.
	/// </summary>
	protected virtual void Update()
	{
	    UpdateKeyboardInput();

		// A client runs the rest of Update only while playing.
		if (m_NetBehavior== NetworkBehavior.Client && m_nState != GAME_STATE.GS_PLAYING)
			return;

		if(m_bIsPressToClosePopup && !Input.GetMouseButton(0))
			m_bIsPressToClosePopup = false;
		
		switch(m_nState)
		{
			case GAME_STATE.GS_NONE:
			{
				break;
			}
			case GAME_STATE.GS_STARTING:
			{
				break;
			}
			case GAME_STATE.GS_SETTINGS:
			{
				break;
			}
			case GAME_STATE.GS_PLAYING:
			{
				if (m_shootSprites != null)
				{
					// A shot at Time.time 10.0 is hidden on the first frame after 11.0.
					if (m_shootTime != 0 && Time.time > (m_shootTime + 1.0f))	//Time.time
					{
						m_shootSprites.gameObject.SetActiveRecursively(false);
						m_shootTime = 0;
					}
				}

				break;
			}
			case GAME_STATE.GS_WIN:
			{
				if (!m_bIsInDebug)
				{
					// WIN shows the end popup once, 3 seconds after m_fStateStartTime, and only
					// outside debug.
					if(!m_bIsWaitingPopup && Time.time > (m_fStateStartTime + 3.0f) && !m_bIsEndPopupShown)
					{
						ShowEndPopup();
						m_bIsEndPopupShown = true;
					}
				}
				break;
			}
			case GAME_STATE.GS_LOSE:
			{
				if (!m_bIsInDebug)
				{
					// LOSE shows it after the same delay, or at once when quit was pressed.
					if(!m_bIsWaitingPopup && (Time.time > (m_fStateStartTime + 3.0f) || m_bQuitPressed))
					{
						if(!m_bIsEndPopupShown)
						{
							ShowEndPopup();
							m_bIsEndPopupShown = true;
						}
					}
				}
				break;
			}
            case GAME_STATE.GS_PAUSE:
            {
                break;
            }
            case GAME_STATE.GS_QUIT:
            {
                // Offline games load Map with LoadScene; networked ones use LoadNetworkScene.
                if (m_NetBehavior == NetworkBehavior.None)
                {
                    GameSingleton.Instance.LoadScene("Map");
                }
                else
                {
                    GameSingleton.Instance.LoadNetworkScene("Map");
                }
                break;
            }
			default:
				break;
		}
	}

	/// <summary>
	/// Hides the info text, resets the info popup's z and alignment, then moves to GS_QUIT so the
	/// next Update loads the map.
	/// </summary>
	public void OnEndPopupPress()
	{
		GameSingleton gs = GameSingleton.Instance;
		gs.ShowInfoText(false, null, string.Empty, 0);
		gs.SetInfoPopupZ(70);
		gs.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Left);

		ChangeState(GAME_STATE.GS_QUIT);

	}

	/// <summary>
	/// The base version marks the popup as handled and goes straight to OnEndPopupPress.
	/// </summary>
	public virtual void ShowEndPopup()
	{
		m_bIsWaitingPopup = true;

		OnEndPopupPress();
	}

	/// <summary>
	/// Entering GS_STARTING or GS_PAUSE, outside debug and not as a client, shows help: at start
	/// only if IsHelp allows it, and at pause always, with bIsQuit true. The help's quit callback
	/// is OnQuitPress and the pause timer starts. Without help, OnResume runs at once, so with
	/// IsHelp false, Init's GS_STARTING becomes m_nStateBeforePause, which is GS_PLAYING by
	/// default.
	/// </summary>
	public virtual void ChangeState(GAME_STATE state)
	{
		m_nState = state;
		m_fStateStartTime = Time.time;

        if (state == GAME_STATE.GS_PLAYING)
        {
            IphoneResumeCursorTimer = Time.time;
        }

		if (!m_bIsInDebug && this.m_NetBehavior != NetworkBehavior.Client)
		{
			if (state == GAME_STATE.GS_PAUSE || state == GAME_STATE.GS_STARTING)
			{
				bool bShowHelp = true;
				if (state == GAME_STATE.GS_STARTING)
				{
					bShowHelp = this.IsHelp();

					Debug.Log("##### bShowHelp : " + bShowHelp);
				}

				if (bShowHelp && m_NetBehavior != NetworkBehavior.Client)
				{
					ShowHelp(state != GAME_STATE.GS_STARTING);
					GameSingleton.Instance.helpPopup.m_OnQuitDlg = OnQuitPress;
					m_fPauseStartTime = Time.time;
				}
				else
				{
					OnResume();
				}
			}
		}
	}

	/// <summary>
	/// Offline, a quit always loses. Online, a mask of 3 loses; otherwise the mask means the host
	/// quit only when it equals 1, and the game is lost when that matches IsServerAttacker. For
	/// example, mask 1 with the server attacking loses, while mask 2 with the server attacking
	/// wins.
	/// </summary>
	private void OnQuitPress()
	{
        m_bQuitPressed = true;
		if(this.m_NetBehavior!= NetworkBehavior.None)
		{
			int nQuitMask = GameSingleton.Instance.m_nHelpPopupReturnMask;
			bool bIsServerAttacker = this.IsServerAttacker();
			if(nQuitMask == 3)	//Quitter les deux
				ChangeState(GAME_STATE.GS_LOSE);
			else
			{
				bool bHostQuit = (nQuitMask == 1);
				Debug.Log ("### OnQuitPress : "+ bHostQuit +" ## " + bIsServerAttacker);
				if(bIsServerAttacker == bHostQuit)
					ChangeState(GAME_STATE.GS_LOSE);
				else
					ChangeState(GAME_STATE.GS_WIN);
			}		
		}
		else
		{
			ChangeState(GAME_STATE.GS_LOSE);
		}
	}

	/// <summary>
	/// Online, the quitter loses when bIsMyOrder equals IsServerAttacker. For example, bIsMyOrder
	/// true with the server not attacking gives GS_WIN. Offline always loses.
	/// </summary>
	private void OnQuitPress(bool bIsMyOrder)
	{
		m_bQuitPressed = true;
		bool bIsServerAttacker = this.IsServerAttacker();
		if(this.m_NetBehavior!= NetworkBehavior.None)
		{
			if(bIsMyOrder == bIsServerAttacker)
				ChangeState(GAME_STATE.GS_LOSE);
			else
				ChangeState(GAME_STATE.GS_WIN);		
		}
		else
		{
			ChangeState(GAME_STATE.GS_LOSE);
		}
	}

	/// <summary>
	/// The base answer is true, so help is shown at start unless a subclass overrides this.
	/// </summary>
	protected virtual bool IsHelp() { return true; }
	protected virtual void ShowHelp(bool bIsQuit) {}

	protected virtual string GetExplicationText()
	{
		return string.Empty;
	}

	/// <summary>
	/// True when both flags are equal: a human attacking from North, or an AI attacking from South,
	/// which leaves the human defending North.
	/// </summary>
	protected virtual bool IsHumanPlayerInNorthArmy()
	{
		return m_bIsAttackerInNorthArmy == m_bIsAttackerHumanPlayer;
	}

	protected virtual bool IsHeroInNorthArmy()
	{
        return m_bIsAttackerInNorthArmy;
	}

	/// <summary>
	/// Records the state to return to only when not already paused, so a second pause keeps the
	/// original state. In settings-test mode it goes to GS_SETTINGS.
	/// </summary>
	protected virtual void OnPause()
	{
		if(m_PauseBtn != null)
			m_PauseBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		m_fPauseStartTime = Time.time;
        if (m_nState != GAME_STATE.GS_PAUSE)
        {
            m_nStateBeforePause = m_nState;
        }
		ChangeState(m_bIsTestingParams ? GAME_STATE.GS_SETTINGS : GAME_STATE.GS_PAUSE);
	}
	
	/// <summary>
	/// Returns to the recorded state, then adds the pause length to the new state's start time.
	/// Pausing at 6 and resuming at 10 sets m_fStateStartTime to 10 + 4 = 14.
	/// </summary>
	protected virtual void OnResume()
	{
		if(m_PauseBtn != null)
			m_PauseBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);

		m_bIsMyOrder = false;
		m_bIsPressToClosePopup = true;

		ChangeState(m_nStateBeforePause);

		m_fStateStartTime += GetPauseTime();
	}

	/// <summary>
	/// Returns 0 when no pause or help has been stamped yet.
	/// </summary>
	public float GetPauseTime()
	{
		if (m_fPauseStartTime > 0)
			return Time.time - m_fPauseStartTime;
		return 0;
	}

	void OnGUI()
	{
		GUIStyle gs = new GUIStyle(GUI.skin.box);
		
		if (m_enemyCountLabel != null)
		{
			LangManager.GetInstance().SetText(m_enemyCountLabel, m_nEnemyCount.ToString()+" / "+m_nEnemyCountToInstanciate.ToString());
		}
		// Shows the system cursor on every GUI event by default; the playing case may hide it
		// again.
		Screen.showCursor = true;
		
		switch(m_nState)
		{
		case GAME_STATE.GS_NONE:
		{
			break;
		}
		case GAME_STATE.GS_STARTING:
		{
			// The start menu is drawn only in debug.
			if( !m_bIsInDebug )
				break;
			
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			
			string explication = GetExplicationText();
			
			GUI.Box(new Rect(Screen.width * 0.5f - 200, Screen.height * 0.5f - 320, 400, 180), string.Empty);
			GUI.Box(new Rect(Screen.width * 0.5f - 200, Screen.height * 0.5f - 320, 400, 180), explication);
			
			if (GUI.Button(new Rect(Screen.width * 0.5f - 150, Screen.height * 0.5f - 50, 300, 40), "COMMENCER"))
			{
				ChangeState(GAME_STATE.GS_PLAYING);
			}

			string difficulty = "DIFFICULTES ( Player ";
			switch (m_nPlayerDifficulty)
			{
			case GAME_DIFFICULTY.GD_EASY:
				difficulty += "Easy";
				break;
			case GAME_DIFFICULTY.GD_NORMAL:
				difficulty += "Normal";
				break;
			case GAME_DIFFICULTY.GD_HARD:
				difficulty += "Hard";
				break;
			default:
				break;
			}
			difficulty += " / Enemy ";
			switch (m_nEnemyDifficulty)
			{
			case GAME_DIFFICULTY.GD_EASY:
				difficulty += "Easy";
				break;
			case GAME_DIFFICULTY.GD_NORMAL:
				difficulty += "Normal";
				break;
			case GAME_DIFFICULTY.GD_HARD:
				difficulty += "Hard";
				break;
			default:
				break;
			}
			difficulty += " )";
			if (GUI.Button(new Rect(Screen.width * 0.5f - 150, Screen.height * 0.5f + 10, 300, 40), difficulty))
			{
				ChangeState(GAME_STATE.GS_DIFFICULTIES);
			}

			if (m_bIsInDebug)
			{
				string [] actorLabels = { "Player is Defender", "Player is Attacker" };
				bool bPlayerIsAttacker = m_attackerCtrl == GAME_CONTROLLER.GC_P1_MOUSE;
				// Grid index 1 means the human attacks (first grid) and the attacking army is
				// North (second grid). Any change saves to PlayerPrefs and rebuilds through
				// Destroy, Init and Restart.
				bool bChoosenPlayerIsAttacker = (GUI.SelectionGrid(new Rect(Screen.width * 0.5f - 150, Screen.height * 0.5f + 60, 300, 40), bPlayerIsAttacker ? 1 : 0, actorLabels, 2) == 1);
				
				string [] armyLabels = { "Attacker South", "Attacker North" };
				bool bAttackerIsInNorthArmy = (GUI.SelectionGrid(new Rect(Screen.width * 0.5f - 150, Screen.height * 0.5f + 100, 300, 40), m_bIsAttackerInNorthArmy ? 1 : 0, armyLabels, 2) == 1);
				
				if (bAttackerIsInNorthArmy != m_bIsAttackerInNorthArmy || bChoosenPlayerIsAttacker != bPlayerIsAttacker)
				{
					m_bIsAttackerInNorthArmy = bAttackerIsInNorthArmy;

					m_attackerCtrl = bChoosenPlayerIsAttacker ? GAME_CONTROLLER.GC_P1_MOUSE : GAME_CONTROLLER.GC_AI;
					m_defenderCtrl = bChoosenPlayerIsAttacker ? GAME_CONTROLLER.GC_AI : GAME_CONTROLLER.GC_P1_MOUSE;
					m_bIsAttackerHumanPlayer = (m_attackerCtrl != GAME_CONTROLLER.GC_AI);
					
					SavePlayerParams();
					
					UpdateCurrentParams();
					UpdateGameTuning();
					
					Destroy();
					Init();
					
					Restart();
				}
			}

			break;
		}
		case GAME_STATE.GS_DIFFICULTIES:
		{
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

			GUI.Box(new Rect(Screen.width * 0.5f - 200, Screen.height * 0.5f - 250, 400, 400), string.Empty);
			
			string [] playerDifficulties = { "Player Easy", "Player Normal", "Player Hard" };
			// The grid index converts directly to GAME_DIFFICULTY because the three labels follow
			// the enum order.
			m_nPlayerDifficulty = (GAME_DIFFICULTY)GUI.SelectionGrid(new Rect(Screen.width * 0.5f - 170, Screen.height * 0.5f - 220, 150, 120), (int)m_nPlayerDifficulty, playerDifficulties, 1);
			
			string [] enemyDifficulties = { "Enemy Easy", "Enemy Normal", "Enemy Hard" };
			m_nEnemyDifficulty = (GAME_DIFFICULTY)GUI.SelectionGrid(new Rect(Screen.width * 0.5f +  20, Screen.height * 0.5f - 220, 150, 120), (int)m_nEnemyDifficulty, enemyDifficulties, 1);
			
			if (GUI.Button(new Rect(Screen.width * 0.5f - 150, Screen.height * 0.5f + 60, 100, 40), "CANCEL"))
			{
				ChangeState(GAME_STATE.GS_STARTING);
			}
	
			if (GUI.Button(new Rect(Screen.width * 0.5f + 50, Screen.height * 0.5f + 60, 100, 40), "APPLY"))
			{
				// APPLY saves and reselects the params, rebuilds the scene, and returns to the
				// start menu.
				SaveDifficulties();
				UpdateCurrentParams();
				UpdateGameTuning();
				
				Destroy();
				Init();

				Restart();

                ChangeState(GAME_STATE.GS_STARTING);	//Reboot intro too
			}
	
			if (GUI.Button(new Rect(Screen.width * 0.5f - 150, Screen.height * 0.5f + 0, 300, 40), "PARAMETRES"))
			{
				// PARAMETRES saves the difficulties and refreshes the tuning before opening the
				// settings screen.
				SaveDifficulties();
				UpdateCurrentParams();
				UpdateGameTuning();
				
				ChangeState(GAME_STATE.GS_SETTINGS);
			}
			
			break;
		}
		case GAME_STATE.GS_PLAYING:
		{
			Texture2D cursorTexture = null;
			bool bShowDefaultCursor = true;
			bool bDefender = m_bDefender;
			// The forbidden cursor is dropped while GameSingleton marks the game dirty.
			m_bUseNopCursorOnGui = m_bUseNopCursorOnGui && !GameSingleton.Instance.m_bDirtyGame;
			if (m_bUseHitCursorOnGui)
			{
				cursorTexture = m_cursorHitTexture;
				// While the shot effect plays animation index 2, the system cursor is hidden
				// unless the game is dirty, and in that case it is drawn as for an attacking
				// player.
				if (m_shootSprites.IsAnimating())
				{
					if (m_shootSprites.CurAnimIndex == 2)
					{
						bShowDefaultCursor = GameSingleton.Instance.m_bDirtyGame;
						bDefender = false;
					}
				}
			}
			else if (m_bUseNopCursorOnGui)
			{
				cursorTexture = m_cursorNopTexture;
			}
			
			if (!bShowDefaultCursor)
			{
				Screen.showCursor = false;
			}
			else if (cursorTexture != null)
			{
				Vector3 screenMousePos = Input.mousePosition;
				float fCoeff = Tools.GetRatioCoeff();
				float fCursorWidth = cursorTexture.width * fCoeff;;
				float fCursorHeight = cursorTexture.height * fCoeff;;
				// The texture is scaled by Tools.GetRatioCoeff and centred on the mouse, with y
				// flipped for GUI space. A 32x32 texture at coeff 1.5 at mouse (100,200) on a
				// 768-high screen gives rect (76, 544, 48, 48).
				GUI.Label(new Rect(screenMousePos.x - fCursorWidth * 0.5f, Screen.height - screenMousePos.y - fCursorHeight * 0.5f, fCursorWidth, fCursorHeight), cursorTexture);
				Screen.showCursor = bDefender;
				
				cursorTexture = null;
			}

			break;
		}
		case GAME_STATE.GS_SETTINGS:
		{
			float fPopupWidth = 630;
			float fPopupHeight = 630;
			// Popup is centred: 630x630 on a 1024x768 screen starts at (197, 69).
			m_gameTuning.DrawGUI((Screen.width - fPopupWidth) * 0.5f, (Screen.height - fPopupHeight) * 0.5f, fPopupWidth, fPopupHeight);
			GUI.Box(new Rect((Screen.width - fPopupWidth) * 0.5f, (Screen.height + fPopupHeight) * 0.5f - 105, fPopupWidth, 100), string.Empty);
			
			if (GUI.Button(new Rect(Screen.width * 0.5f - 275, Screen.height * 0.5f + 220, 150, 40), "CANCEL"))
			{
				// CANCEL reloads the saved custom params and rebuilds, then returns to the
				// difficulties screen.
				m_settings.LoadCustomParams();
				UpdateCurrentParams();
				Destroy();
				Init();
				Restart();

				ChangeState(GAME_STATE.GS_DIFFICULTIES);
				
				m_bIsTestingParams = false;
			}

			if (GUI.Button(new Rect(Screen.width * 0.5f - 50, Screen.height * 0.5f + 225, 100, 30), "RESET"))
			{
				//Copier les valeurs originales dans les params..
				m_params.Copy(m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI));
				UpdateGameTuning();
			}

			if (GUI.Button(new Rect(Screen.width * 0.5f + 125, Screen.height * 0.5f + 220, 150, 40), "APPLY CUSTOM"))
			{
				// Stores the tuning values into the params, then persists them as custom params.
				SaveGameTuning();
				m_settings.SaveCustomParams();
				Destroy();
				Init();
				Restart();
				
				ChangeState(GAME_STATE.GS_DIFFICULTIES);
				
				m_bIsTestingParams = false;
			}
			
			if (GUI.Button(new Rect((Screen.width - fPopupWidth) * 0.5f + 10, (Screen.height + fPopupHeight) * 0.5f - 40, 250, 30), "PLAY WITH CUSTOM VALUES"))
			{
				// Plays with the edited values. m_bIsTestingParams makes a later pause return to
				// this screen.
				SaveGameTuning();
				Destroy();
				Init();
				Restart();
				
				ChangeState(GAME_STATE.GS_PLAYING);
				
				m_bIsTestingParams = true;
			}
			
			if (GUI.Button(new Rect((Screen.width + fPopupWidth) * 0.5f - 260, (Screen.height + fPopupHeight) * 0.5f - 40, 250, 30), "PLAY WITH DEFAULT VALUES"))
			{
				// Replaces m_params with the originals and recomputes the instance counts before
				// rebuilding.
				m_params = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI);
				UpdateCountToInstantiate();
				Destroy();
				Init();
				Restart();
				
				ChangeState(GAME_STATE.GS_PLAYING);
				
				m_bIsTestingParams = true;
			}
			
			break;
		}
		case GAME_STATE.GS_WIN:
		{
			//Debug
			if (!m_bIsInDebug)
				return;
			
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			
			gs.fontSize = 32;
			gs.alignment = TextAnchor.MiddleCenter;
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height * 0.65f), "CONGRATULATIONS - YOU WIN !!!", gs);
			
			if (GUI.Button(new Rect(Screen.width * 0.5f - 50, Screen.height * 0.5f - 60, 100, 40), "RESTART"))
			{
				Destroy();
				Init();
				Restart();
				
				ChangeState(GAME_STATE.GS_PLAYING);

				PlaySfx((int)GAME_SOUNDS.GS_START);
			}
			
			break;
		}
		case GAME_STATE.GS_LOSE:
		{
			//Debug
			if (!m_bIsInDebug)
				return;
			
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			
			gs.fontSize = 32;
			gs.alignment = TextAnchor.MiddleCenter;
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height * 0.65f), "GAME OVER - YOU LOSE !!!", gs);
			
			if (GUI.Button(new Rect(Screen.width * 0.5f - 50, Screen.height * 0.5f - 60, 100, 40), "RESTART"))
			{
				Destroy();
				Init();
				Restart();
				
				ChangeState(GAME_STATE.GS_PLAYING);
				
				PlaySfx((int)GAME_SOUNDS.GS_START);
			}
			break;
		}
        case GAME_STATE.GS_PAUSE:
        {
			//Debug
			if (!m_bIsInDebug)
            	return;
            
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

			if (GUI.Button(new Rect(Screen.width * 0.5f - 50, Screen.height * 0.5f - 120, 100, 40), "CONTINUE"))
			{
				OnResume();
			}
            
			if (GUI.Button(new Rect(Screen.width * 0.5f - 50, Screen.height * 0.5f - 60, 100, 40), "RESTART"))
			{
				Destroy();
				Init();
				Restart();
				
				ChangeState(GAME_STATE.GS_PLAYING);
			}

            if (GUI.Button(new Rect(Screen.width * 0.5f - 50, Screen.height * 0.5f + 20, 100, 40), "QUIT"))
			{
				ChangeState(GAME_STATE.GS_QUIT);
			}

            break;
        }
		default:
			break;
		}
	}

	public int GetBulletCount()
	{
		return m_nBulletCount;
	}

	/// <summary>
	/// Each call starts its own reload chain.
	/// </summary>
	public void Reload(float fWaitBulletTime)
	{
		StartCoroutine(ReloadOneBullet(fWaitBulletTime));
	}

	/// <summary>
	/// Fills the next empty slot, calls OnBulletReloaded, waits, then starts a new coroutine for
	/// the next slot. When all slots are full it calls OnAllBulletsReloaded. With 3 slots, 1 full
	/// and a 0.5 s wait: slot 1 fills at once, slot 2 after 0.5 s, and OnAllBulletsReloaded runs
	/// 0.5 s after that.
	/// </summary>
	private IEnumerator ReloadOneBullet(float fWaitTime)
	{
		if (m_nBulletCount < m_nBulletCountToInstanciate)
		{
			m_bulletArray[m_nBulletCount].PlayAnim("Full");
			++m_nBulletCount;

			OnBulletReloaded();

			yield return new WaitForSeconds(fWaitTime);
			StartCoroutine(ReloadOneBullet(fWaitTime));
		}
		else
		{
			OnAllBulletsReloaded();
			yield break;
		}
	}

	/// <summary>
	/// With 5 slots and nBullet 2, slots 0 and 1 show "Full" and slots 2 to 4 show "Empty".
	/// </summary>
	public void SetBulletsCounts(int nBullet)
	{
		m_nBulletCount = nBullet;

		for (int nBulletIndex = 0; nBulletIndex < m_bulletArray.Length; ++nBulletIndex)
		{
			if (nBulletIndex < m_nBulletCount)
			{
				m_bulletArray[nBulletIndex].PlayAnim("Full");
			}
			else
			{
				m_bulletArray[nBulletIndex].PlayAnim("Empty");
			}
		}
	}

	protected virtual void OnBulletReloaded()
	{
	}

	protected virtual void OnAllBulletsReloaded()
	{
	}

	protected virtual void InitGameTuning()
	{
	}

	protected virtual void UpdateGameTuning()
	{
	}

	protected virtual void SaveGameTuning()
	{
	}
	
	protected virtual void UpdateCountToInstantiate()
	{
	}

	/// <summary>
	/// Adds the LiveUp bonus count of the human army to the heart count rather than replacing it.
	/// Offline the army is North unless North is AI-controlled; online it is the attacking army.
	/// </summary>
	protected virtual void UpdateHeartLifes()
	{
		int nCount = 0;
		if(m_NetBehavior == NetworkBehavior.None)
		{
			ARMY_SIDE side = ARMY_SIDE.AS_North;
			if(GameSingleton.Instance.GetArmyController(ARMY_SIDE.AS_North) == ControllerMode.Ctrl_IA)
			{
				side = ARMY_SIDE.AS_South;
			}
			nCount = GameSingleton.Instance.GetBonusCount(side, ShopItemList.SI_LiveUp);
		}
		else
		{
			ARMY_SIDE side = (m_bIsAttackerInNorthArmy)? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South;
			nCount = GameSingleton.Instance.GetBonusCount(side, ShopItemList.SI_LiveUp);
		}
		
		m_nHeartLifeCountToInstanciate += nCount;

	}

	/// <summary>
	/// Debug uses the editable custom params and normal play uses the originals. Both are keyed by
	/// the two difficulties and by whether the attacking army is human.
	/// </summary>
	private void UpdateCurrentParams()
	{
		if (m_bIsInDebug)
		{
			m_params = m_settings.GetCustomParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI);
		}
		else
		{
			m_params = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI);
		}
		
		UpdateCountToInstantiate();
	}

	/// <summary>
	/// Missing keys keep the current values.
	/// </summary>
	protected void LoadDifficulties()
	{
		m_nPlayerDifficulty = (GAME_DIFFICULTY)PlayerPrefs.GetInt("PlayerDifficulty", (int)m_nPlayerDifficulty);
		m_nEnemyDifficulty = (GAME_DIFFICULTY)PlayerPrefs.GetInt("EnemyDifficulty", (int)m_nEnemyDifficulty);
	}
	
	protected void SaveDifficulties()
	{
		PlayerPrefs.SetInt("PlayerDifficulty", (int)m_nPlayerDifficulty);
		PlayerPrefs.SetInt("EnemyDifficulty", (int)m_nEnemyDifficulty);
	}
	
	/// <summary>
	/// The player's difficulty is the inverse of the difficulty stored for the human's own army,
	/// and the enemy's is the other army's value. The human's army is North exactly when the two
	/// attacking-army flags agree, as in IsHumanPlayerInNorthArmy.
	/// </summary>
	protected void UpdateDifficulties()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		if (m_bIsAttackerInNorthArmy)
		{
			if (m_bIsAttackerHumanPlayer)
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(mapInfo.GetDifficulty(ARMY_SIDE.AS_North));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
			}
			else
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(mapInfo.GetDifficulty(ARMY_SIDE.AS_South));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
			}
		}
		else
		{
			if (m_bIsAttackerHumanPlayer)
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(mapInfo.GetDifficulty(ARMY_SIDE.AS_South));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
			}
			else
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(mapInfo.GetDifficulty(ARMY_SIDE.AS_North));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
			}
		}
	}
	
	/// <summary>
	/// Net difficulty index 0 goes to the player when the attacking army is on the server's side,
	/// and index 1 otherwise; the enemy always gets the other index.
	/// </summary>
	protected void UpdateNetworkDifficulties()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		if (m_bIsAttackerInNorthArmy)
		{
			if (gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North)
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(gameContext.m_NetInfo.GetDifficulty(0));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)gameContext.m_NetInfo.GetDifficulty(1);
			}
			else
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(gameContext.m_NetInfo.GetDifficulty(1));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)gameContext.m_NetInfo.GetDifficulty(0);
			}
		}
		else
		{
			if(gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North)
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(gameContext.m_NetInfo.GetDifficulty(1));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)gameContext.m_NetInfo.GetDifficulty(0);
			}
			else
			{
				m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty(gameContext.m_NetInfo.GetDifficulty(0));
				m_nEnemyDifficulty = (GAME_DIFFICULTY)gameContext.m_NetInfo.GetDifficulty(1);	
			}
		}
	}
	
	protected void LoadPlayerParams()
	{
		// The stored value is the attacking army's side; the current value is used as the default
		// when the key is missing.
		m_bIsAttackerInNorthArmy = PlayerPrefs.GetInt("IsPlayerInNorthArmy", m_bIsAttackerInNorthArmy ? 1 : 0) == 1;
		m_attackerCtrl = (GAME_CONTROLLER)PlayerPrefs.GetInt("AttackerController", (int)m_attackerCtrl);
		m_defenderCtrl = (GAME_CONTROLLER)PlayerPrefs.GetInt("DefenderController", (int)m_defenderCtrl);

		Debug.Log("#### m_bIsAttackerInNorthArmy : " + m_bIsAttackerInNorthArmy);

	}
	
	protected void SavePlayerParams()
	{
		PlayerPrefs.SetInt("IsPlayerInNorthArmy", m_bIsAttackerInNorthArmy ? 1 : 0);
		PlayerPrefs.SetInt("AttackerController", (int)m_attackerCtrl);
		PlayerPrefs.SetInt("DefenderController", (int)m_defenderCtrl);
	}
	
	public void PlaySfx(int nSfxIdx)
	{
		// Out-of-range indices are ignored. The volume is reapplied from the saved options before
		// every sound.
		if (m_audioSrc != null && nSfxIdx >= 0 && nSfxIdx < m_audioArray.Length)
		{
            m_audioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
			m_audioSrc.PlayOneShot(m_audioArray[nSfxIdx]);
		}
	}

	/// <summary>
	/// Parenting to the camera may change the local transform, so local position and scale are
	/// saved and restored. Without m_MainCamera the instance stays unparented.
	/// </summary>
	public GameObject InstantiateGameObject(GameObject template)
	{
		GameObject go = Instantiate(template) as GameObject;
		if (m_MainCamera != null)
		{
			Vector3 ls = go.transform.localPosition;
			Vector3 scale = go.transform.localScale;
			Tools.SetParentCamera(go, m_MainCamera.gameObject);
			go.transform.localScale = scale;
			go.transform.localPosition = ls;
		}
		return go;
	}

	public SuperSprite InstantiateSuperSprite(SuperSprite template)
	{
		SuperSprite ss = Instantiate(template) as SuperSprite;
		if (m_MainCamera != null)
		{
			Vector3 ls = ss.transform.localPosition;
			Vector3 scale = ss.transform.localScale;
			Tools.SetParentCamera(ss.gameObject, m_MainCamera.gameObject);
			ss.transform.localScale = scale;
			ss.transform.localPosition = ls;
		}
		return ss;
	}
	public virtual bool IsTrain()
	{
		return false;
	}
	/// <summary>
	/// Same as InstantiateGameObject, but it also restores a PackedSprite's width and height after
	/// reparenting.
	/// </summary>
	public GameObject InstantiateOffsetSprite(GameObject template)
	{
		GameObject go = Instantiate(template) as GameObject;
		if (m_MainCamera != null)
		{
			Vector3 ls = go.transform.localPosition;
			Vector3 scale = go.transform.localScale;
			
			PackedSprite ss = go.GetComponent<PackedSprite>();
			float width = -1;
			float height = -1;
			if(ss!=null)
			{
				width = ss.width;
				height = ss.height;
			}
			
			Tools.SetParentCamera(go, m_MainCamera.gameObject);
			
			if(ss!=null)
			{
				ss.width = width;
				ss.height = height;
			}

			go.transform.localScale = scale;
			go.transform.localPosition = ls;
		}
		return go;
	}

	public virtual bool IsServerAttacker()
	{
		return false;
	}

	/// <summary>
	/// Popup button handler: it clears m_bIsMyOrder and then calls the virtual OnMenuResume, whose
	/// base version only sets m_bIsPressToClosePopup.
	/// </summary>
	public void OnMenuResume(IUIObject obj)
	{
		m_bIsMyOrder = false;
		OnMenuResume();
	}

	public virtual void OnMenuResume()
	{
		m_bIsPressToClosePopup = true;
	}

	/// <summary>
	/// A client only hides the popup; other roles also resume the game.
	/// </summary>
	public void OnNetMenuResume()
	{
		m_MenuPopup.ShowHide(false);
		if(m_NetBehavior != NetworkBehavior.Client)
		{
			OnResume();
		}
	}

	public void OnMenuTuto( IUIObject obj )
	{
		// A non-null sender means the call came from the popup button.
		OnMenuTuto(obj != null);
	}

	public void OnMenuTuto(bool bByMenuPopup)
	{
		if(m_NetBehavior == NetworkBehavior.Client)
		{
			OnNetMenuTuto(bByMenuPopup);
		}
		else
		{
			GameSingleton gs = GameSingleton.Instance;
			MapInfo info = gs.GetMapInfo();
			ARMY_SIDE side = ARMY_SIDE.AS_North;
			// North's difficulty gives indices counted from 0, and South's are offset by 3. A
			// human North on difficulty 1 gives 1 with side North; with North AI or online and
			// South difficulty 2, it gives 5 with side South.
			int idx = (int)( info.NorthDifficulty);
			if( info.NorthCtrl == ControllerMode.Ctrl_IA || info.NorthCtrl == ControllerMode.Ctrl_Online)
			{
				side = ARMY_SIDE.AS_South;
				idx = 3 + (int)info.SouthDifficulty;
			}
			
			ShowTuto(bByMenuPopup, idx, side);
		}
	}

	public virtual void OnNetMenuTuto(bool bByMenuPopup)
	{
	}


	public virtual void ShowTuto(bool bByMenuPopup,int nPlayerChar ,ARMY_SIDE PlayerSide )
	{

	}

	/// <summary>
	/// A client hides the popup and defers to OnNetMenuQuit. A server first calls OnNetHideMenu.
	/// Every non-client then quits as the one who gave the order.
	/// </summary>
	public void OnMenuQuit( IUIObject obj )
	{
        if(m_NetBehavior == NetworkBehavior.Client)
        {
            Debug.Log("#### OnMenuQuit");
            m_MenuPopup.ShowHide(false);

            OnNetMenuQuit();
        }
        else
        {

            if (m_NetBehavior == NetworkBehavior.Server)
            {
                Debug.Log("#### OnMenuQuit, OnNetHideMenu");
                OnNetHideMenu();
            }
            OnMenuQuit(true);
        }
    }

	public virtual void OnNetMenuQuit()
	{
	}
	
	public virtual void OnNetHideMenu()
	{
        Debug.Log("#### non ne viens pas là");
	}

    /// <summary>
    /// Uses the stored m_bIsMyOrder as the button-availability flag.
    /// </summary>
    public void ShowMenu(bool bShow )
    {
        ShowMenu(bShow, m_bIsMyOrder);
    }

	public void ShowMenu(bool bShow, bool bIsMyOrder)
	{
		//For both clients
		if(m_MenuPopup != null)
		{
            // bIsMyOrder only controls whether the buttons are usable.
            m_MenuPopup.ShowHide(bShow);
			m_MenuPopup.SetButtonAvailable(bIsMyOrder);
		}

        // The server mirrors the menu to the other client with the order flag inverted, so the two
        // sides get opposite button availability.
        if (m_NetBehavior == NetworkBehavior.Server)
        {
            //For the other client
            ShowClientMenu(bShow, !(bIsMyOrder));
        }
	}

	public void OnMenuQuit(bool bIsMyOrder)
	{

		m_MenuPopup.ShowHide(false);

		// Hides the popup before resolving the quit, because ChangeState to WIN or LOSE may
		// follow.
		OnQuitPress(bIsMyOrder);
	}

	public virtual void ShowClientMenu(bool bShow, bool bIsMyOrder)
	{

	}

    /// <summary>
    /// Escape pauses from GS_PLAYING. In GS_PAUSE it calls the popup's resume handler, but only
    /// when no help is showing and this side owns the popup.
    /// </summary>
    public void UpdateKeyboardInput()
    {
        //pause
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("#### m_nState " + m_nState);

            switch (m_nState)
            {
                case GAME_STATE.GS_PLAYING:
                    {
                        OnPause();
                        break;
                    }
                case GAME_STATE.GS_PAUSE:
                    {
                        bool bIsHelpShown = GameSingleton.Instance.IsHelpShow();
                        if(!bIsHelpShown)
                        {
                            if(m_MenuPopup.IsMeTheOwner())
                            {
                            
                                OnMenuResume(null);
                            }

                        }
                       
                        break;
                    }
                default: break;
            }

        }
    }
}
