/*
 * Runs one two-army battle scene. Awake builds the field and the pause menu, and InitBattle picks
 * the armies and their controllers. Each Update then steps each army against the other, resolves
 * shots and ends the battle when a bit mask of dropped armies is non-zero. Pause, help, tutorial
 * and quit all go through m_BattleState; in online games they are mirrored through m_NetInterface,
 * where the client only flips its own state while the server also halts armies and pauses
 * BattleSingleton. Update does nothing until m_bNetInitialized is set, and after EndBattle it
 * waits ENDBATTLE_TEMPO, shows a result popup whose button leaves the battle, and HudInfos holds
 * one side's cannon gauge and ammunition text.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Cannon HUD of one battle side, picked as left or right in InitController from the army's battle
/// side; passing -1 to either setter hides that element.
/// </summary>
[System.Serializable]
public class HudInfos
{
	public GameObject CanonJaugeObject;
	public PackedSprite CanonJaugeSprite;
	public PackedSprite RegIcon;
	public SpriteText CannonAmmunition;
	public int JaugeSize;
	
	/// <summary>
	/// Any value other than -1 shows the gauge, and CanonJaugeObject is used with no null check, so
	/// it must be assigned. The fill is applied twice: the sprite's x scale becomes fPercent and
	/// its UV width is cut by the same factor, so the texture is cropped along with the quad. For
	/// fPercent 0.5 the scale is 0.5 and the UV width is 0.5 * 233 / 1024, about 0.114.
	/// </summary>
	public void SetHudCannonValue(float fPercent)
	{
		//! Desactive Canon HUD if -1
		CanonJaugeObject.SetActiveRecursively(fPercent != -1);
		
		//! Update Canon Jauge UV
		if (fPercent != -1 && CanonJaugeSprite != null)
		{
			CanonJaugeSprite.gameObject.transform.localScale = new Vector3(fPercent, 1, 1);
			Rect recUVs = CanonJaugeSprite.GetUVs();
			// Only the width changes; x, y and height keep the sprite's values, so the crop
			// removes texture from the right edge.
			recUVs.width = fPercent * 233.0f / 1024.0f;
			CanonJaugeSprite.SetUVs(recUVs);
		}
	}
	
	/// <summary>
	/// Builds the text from the localized "str_battle_canonball" string, replacing its %CANNONBALL%
	/// token with nAmmu; for example, 4 puts "4" where the token was. A value of -1 hides the text
	/// object, and nothing happens when CannonAmmunition is unassigned.
	/// </summary>
	public void SetHudCannonAmmunition(int nAmmu)
	{
		//! Update Ammunition Sprite
		if (CannonAmmunition != null)
		{
			//! Desactive Canon HUD if -1
			CannonAmmunition.gameObject.SetActiveRecursively(nAmmu != -1);
			//! Replace Ammunition
			string strFinal = LangManager.GetInstance().GetString("str_battle_canonball");
			strFinal = strFinal.Replace("%CANNONBALL%", nAmmu.ToString());

			//! Set Text
			if (CannonAmmunition != null)
			{
				LangManager.GetInstance().SetText(CannonAmmunition, strFinal);
			}
		}
		
	}
}

/// <summary>
/// Scene component that owns the battle field, both armies, both HUD sides, the pause popup and the
/// network glue. Its state is small: m_BattleState (run or pause), m_bIsBattleEnded, and two timers
/// whose value -1 means inactive.
/// </summary>
public class Battle : MonoBehaviour
{    
	/// <summary>
	/// Seconds between the EndBattle call and the moment Update shows the result popup.
	/// </summary>
	public const float ENDBATTLE_TEMPO   = 1.0f;
	/// <summary>
	/// Seconds after m_fInputTimer during which Update skips army updates, applied at start, on
	/// resume and after a quit.
	/// </summary>
	public const float INPUT_TEMPO       = 0.3f;
	
	public MeshRenderer m_BkgMesh = null;
	public MeshRenderer m_CausticMesh = null;
	public HudInfos m_HudLeftSide = null;
	public HudInfos m_HudRightSide = null;
	public UIActionBtn m_PauseButton = null;
    public GameObject m_TouchPad = null;
	public GameObject m_TouchPadP1 = null;
	public GameObject m_TouchPadP2 = null;
	public GameObject m_TactPad = null;
	
	/// <summary>
	/// Set only by OnEndPopPress when the battle was not launched from the map. Once true, Update
	/// and the Escape handling stop driving the battle and IsPlaying returns false.
	/// </summary>
	public bool m_bIsBattleEnded = false;

    public MenuPopup MenuPopupPrefab = null;
    public MenuPopup m_MenuPopup = null;
	
	public Camera m_MainCamera = null;

    //! Private members
    private BattleField m_BattleField = null;
    /// <summary>
    /// Two slots filled by InitController: slot 0 is the North army on the left, slot 1 the South
    /// army on the right. Several methods index this array by (int)ARMY_SIDE and rely on that
    /// order.
    /// </summary>
    private Army[] m_ArmyArray = null;
    private BattleState m_BattleState;
    /// <summary>
    /// Starting forces for the two slots, filled by LoadArmy or by default values before any
    /// controller is created.
    /// </summary>
    private ArmyInfo[] m_ArmyInfoArray = null;
    /// <summary>
    /// Time.time of the EndBattle call, or -1 while the battle runs; any other value switches
    /// Update into the end-of-battle branch.
    /// </summary>
    private float m_fBattleEndTimer;
    /// <summary>
    /// Time.time when the input delay started, or -1 once INPUT_TEMPO has elapsed.
    /// </summary>
    private float m_fInputTimer;
    /// <summary>
    /// Keeps the result popup to a single showing, since Update enters the end branch again every
    /// frame.
    /// </summary>
    private bool m_bEndPopupShow = false;

    //! Net Members
    //--------------------------------------------------------------------
    public NetworkBattleInterface m_NetInterface = null;
    public NetworkBehavior m_NetBehavior;
    /// <summary>
    /// Gate for Update: false until InitBattle or SetNetInitialized runs, and clients keep
    /// resending their ready message while it stays false.
    /// </summary>
    public bool m_bNetInitialized = false;
    public BattleClientListener BattleListenerPrefab = null;
    /// <summary>
    /// Listener waiting to be bound. On the server it is one that arrived before the armies
    /// existed; on other peers it is the one network-instantiated in SetNetInitialized.
    /// </summary>
    public BattleClientListener m_BattleClientListener = null;

    /// <summary>
    /// Slot of the army driven by Ctrl_Online, set in InitController; it stays -1 when there is
    /// none.
    /// </summary>
    public int m_nClientArmyId = -1;	
	
    /// <summary>
    /// Setup done before Start. All touch pads start hidden, and InitClientListenerSide shows the
    /// tact pad later on clients. The battle field is created, the network role comes from whether
    /// this peer is the UDP server, and the pause popup gets Continue, Help and Quit buttons in
    /// that order.
    /// </summary>
    void Awake()
    {
        GameSingleton Gs = GameSingleton.Instance;
        
        Gs.ManageResolution(true);
        m_fBattleEndTimer = -1;
        
        //! Retreive Touch Pad
        m_TouchPad = GameObject.Find("TouchPad");
        if (m_TouchPad != null)
        {
            m_TouchPad.SetActiveRecursively(false);
        }
        
        //! Bind Pause Button
        Tools.SetBtnDelegate(m_PauseButton, OnPausePress, null);

        //! Retreive Touch Pad P1
        if (m_TouchPadP1 != null)
        {
        	m_TouchPadP1.SetActiveRecursively(false);
        }
        //! Retreive Touch Pad P2
        if (m_TouchPadP2 != null)
        {
        	m_TouchPadP2.SetActiveRecursively(false);
        }
        
        //! Retreive Tact Pad

        if (m_TactPad != null)
        {
        	m_TactPad.SetActiveRecursively(false);
        }
        
        //! Init Datas
        m_BattleField = new BattleField(m_BkgMesh, m_MainCamera.transform, this, m_CausticMesh);
        
        //! Set Net Behavior (retreive from Net Singleton)
        m_NetBehavior = NetworkBehavior.None;
        if (Gs.m_bIsOnlineGame)
        {
        	m_NetInterface = gameObject.AddComponent<NetworkBattleInterface>();
			m_NetInterface.m_Battle = this;
			
			
			m_NetBehavior = Gs.m_UDPServer.IsServer()?
							NetworkBehavior.Server:
							NetworkBehavior.Client;
        }

       
        //! Create Menu Popup
        if (MenuPopupPrefab != null)
        {
        	// Parented to the main camera so the popup follows the view.
        	m_MenuPopup = GameObject.Instantiate(MenuPopupPrefab) as MenuPopup;
        	m_MenuPopup.AddButton("str_battle_popmenu_btn_continue", OnMenuResume);
        	m_MenuPopup.AddButton("HLP_Menu", OnMenuTuto); 
        	m_MenuPopup.AddButton("str_battle_popmenu_btn_quit", OnMenuQuit);
        	
			Tools.SetParentCamera(m_MenuPopup.gameObject, Camera.mainCamera.gameObject);
        }
        
    }
	
	// Use this for initialization
	void Start () 
	{
		// Offline battles initialize at once. A client announces it is ready and marks itself
		// running, but its armies are built later; the server does nothing here. In both network
		// roles Update returns early until m_bNetInitialized is set.
		switch(m_NetBehavior)
		{
			case NetworkBehavior.None:
				InitBattle();
			break;
			case NetworkBehavior.Client:
				m_NetInterface.SendServeurImReady();
				m_BattleState = BattleState.BS_Run;
			break;		
		}
	}
	
	/// <summary>
	/// One-shot setup, with m_bNetInitialized guarding re-entry and opening the Update gate. The
	/// order matters: the run or pause state and any help come first, then the army infos, then the
	/// controllers, which read m_ArmyInfoArray, and last the binding of a listener that arrived
	/// before the armies existed.
	/// </summary>
	public void InitBattle()
	{
		//! Prevent useless entering
		if (m_bNetInitialized)
			return;
		
		//! Get references
		m_bNetInitialized = true;
		GameSingleton Gs = GameSingleton.Instance;
		GameContext pContext = GameSingleton.Instance.gameContext;
        MapInfo pMap = GameSingleton.Instance.GetMapInfo();
        m_ArmyArray = new Army[2];
		
		//! Check if tuto needed for the battle
		m_BattleState = pContext.m_bIsBattleReload || pMap.IsHelpShow(SceneFrom.From_Battle) == false? 
						BattleState.BS_Run : 
						BattleState.BS_Pause;
		
		// The INPUT_TEMPO delay starts on both paths. The choice above pauses only when this is
		// not a reload and the map still asks for the battle help to be shown.
		m_fInputTimer = Time.time;

		// A null sender counts as a request from outside the popup, so closing the help calls
		// OnHelpPress, which resumes the armies and clears the pause.
		if (m_BattleState == BattleState.BS_Pause)
		{
			OnMenuTuto((IUIObject)null);
		}
		
		//! Init variables
        m_bIsBattleEnded = false;
        // The reload flag is used up here, so only the first InitBattle after it was set skips the
        // help.
        pContext.m_bIsBattleReload = false;
		
        // Battles launched from the map (and not as a debug launch) load their armies from the
        // map. Every other launch gets fixed armies of 3 cavalry, 6 infantry and 2 artillery per
        // side, with map id -1.
        if (pContext.m_FromScene == SceneFrom.From_Map && !pContext.m_bIsDebugLaunch)
        {
            //! Retrieve army from bg map
            LoadArmy();
        }
        else
        {
            //! Copy old test values
            m_ArmyInfoArray = new ArmyInfo[2];
            for (int i = 0; i < 2; ++i)
            {
                m_ArmyInfoArray[i]          = new ArmyInfo();
                m_ArmyInfoArray[i].nCav     = 3;
                m_ArmyInfoArray[i].nInf     = 6;
                m_ArmyInfoArray[i].nArt     = 2;
                m_ArmyInfoArray[i].nMapId   = -1;
                m_ArmyInfoArray[i].bAlreadyPlay = false;
                m_ArmyInfoArray[i].nSide = (ARMY_SIDE)i; 
            }
        }

		
		//! Prevent initialization if only one side have to be run (KILL_*)
		if (Gs.m_bIsOnlineGame == false && 
			pMap.NorthCtrl != ControllerMode.Ctrl_IA &&
			pMap.SouthCtrl != ControllerMode.Ctrl_IA)
		{
			//! Match Ennemy
			if (pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North)
			{
				//! Init Attacker IA
           		InitController(0, ARMY_SIDE.AS_North, BATTLE_SIDE.BS_Left, pMap, false);
				//! Init Ai side
           		InitController(1, ARMY_SIDE.AS_South, BATTLE_SIDE.BS_Right, pMap, true); 
			}
			//! Match Player
			else
			{
				//! Init Attacker IA
           		InitController(0, ARMY_SIDE.AS_North, BATTLE_SIDE.BS_Left, pMap, true);
				//! Init Ai side
           		InitController(1, ARMY_SIDE.AS_South, BATTLE_SIDE.BS_Right, pMap, false);	
			}
		}
		else
		{
			//! Init Army North and South
			//! Really usefull for network with different controllers
			InitController(0, ARMY_SIDE.AS_North, BATTLE_SIDE.BS_Left, pMap, false);
            // Here both controllers come from the map. Only the branch above forces one side to
            // AI, and it is taken offline when neither map side is AI: South is forced when North
            // attacks, otherwise North.
            InitController(1, ARMY_SIDE.AS_South, BATTLE_SIDE.BS_Right, pMap, false);
		}
			
		//! Bind the listener to the BattleControllerOnline
		if (m_NetBehavior == NetworkBehavior.Server &&
			m_BattleClientListener != null)
		{
			// On the server, a listener stored by SetBattleListener before the armies existed is
			// bound now. It is cleared only if an online controller accepted it.
			if (SetBattleListener(m_BattleClientListener) == true)
				m_BattleClientListener = null;
		}

	}
	
	/// <summary>
	/// Popup button entry point; forwards to the parameterless version.
	/// </summary>
	public void OnMenuResume(IUIObject obj)
	{
		OnMenuResume();
	}
	
	/// <summary>
	/// In network games the peer is told first, then the menu closes locally through the same path
	/// a resume from the peer takes.
	/// </summary>
	public void OnMenuResume()
	{
		if (m_NetBehavior != NetworkBehavior.None)
		{
			m_NetInterface.OnMenuResume();
		}
		
		OnNetMenuResume();
	}
	
	/// <summary>
	/// Also the entry point for a resume received from the peer. Non-clients resume through
	/// OnHelpPress, which restarts the armies and the input delay. A client only clears its pause
	/// state, because OpenMenu never halts armies on a client.
	/// </summary>
	public void OnNetMenuResume()
	{
		m_MenuPopup.ShowHide(false);
		
		if (m_NetBehavior != NetworkBehavior.Client)
		{
			OnHelpPress();
		}
		else
		{
			//! UnPause
			m_BattleState = BattleState.BS_Run;
			m_PauseButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
	
	/// <summary>
	/// Shared resume path for the server or an offline game, and the close callback for help shown
	/// at battle start. It restores the pause button, resumes the armies, restarts the INPUT_TEMPO
	/// delay and unpauses BattleSingleton.
	/// </summary>
	public void OnHelpPress()
	{
		Debug.Log("##### OnHelpPress ");
		m_PauseButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		m_BattleState = BattleState.BS_Run;
		ResumeArmy();

		m_fInputTimer = Time.time;
		BattleSingleton.Instance.SetPause(false);
	}
	
	/// <summary>
	/// When a tutorial popup exists, its active state is returned even if a help popup also exists.
	/// Returns false when neither exists.
	/// </summary>
	public bool IsHelpShow()
	{
		if (GameSingleton.Instance.tutoPopup != null)
		{
			return GameSingleton.Instance.tutoPopup.gameObject.active;
		}
		else if (GameSingleton.Instance.helpPopup != null) 
		{
			return GameSingleton.Instance.helpPopup.gameObject.active;
		}
		return false;
	} 
	
	/// <summary>
	/// A non-null sender means the press came from the pause popup, which changes the close
	/// callback chosen below.
	/// </summary>
	public void OnMenuTuto(IUIObject obj)
	{
		OnMenuTuto(obj != null);
	}
		
	/// <summary>
	/// Clients pass the request to the network interface. Otherwise the page shown is for the North
	/// side with its difficulty, unless North is AI or online; then it is the South side with its
	/// difficulty plus 3, so South difficulty 1 gives 4. The TUTO option picks tutorial or plain
	/// help, and the close callback is OnMenuResume from the popup or OnHelpPress otherwise.
	/// </summary>
	public void OnMenuTuto(bool bByMenuPopup)
	{
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			m_NetInterface.OnMenuTuto(bByMenuPopup);
		}
		else
		{
			GameSingleton Gs = GameSingleton.Instance;
			MapInfo pMap = Gs.GetMapInfo();
			ARMY_SIDE As = ARMY_SIDE.AS_North;
			int nDifficulty = (int)pMap.NorthDifficulty;
			
			//! See which difficulty we need to show !
			
			//! Check North Player
			if (pMap.NorthCtrl == ControllerMode.Ctrl_IA ||
				pMap.NorthCtrl == ControllerMode.Ctrl_Online)
			{
				As = ARMY_SIDE.AS_South;
				nDifficulty = (int)pMap.SouthDifficulty + 3;
			}
			//! Else check South Player
			
			if (Gs.m_GameSetting.IsOptions("TUTO"))
			{
				if (bByMenuPopup)
				{
					Gs.ShowTuto(true, SceneFrom.From_Battle, OnMenuResume, nDifficulty, As);
				}
				else
				{
					Gs.ShowTuto(true, SceneFrom.From_Battle, OnHelpPress, nDifficulty, As);
				}
			}
			else
			{
				if (bByMenuPopup)
				{
					Gs.ShowHelp(true, SceneFrom.From_Battle, OnMenuResume, false);
				}
				else
				{
					Gs.ShowHelp(true, SceneFrom.From_Battle, OnHelpPress, false);
				}
			}
		}
	}
	
	/// <summary>
	/// The client hides its popup and lets the network interface handle the quit. The server hides
	/// the popups through the network interface and an offline game hides the local one; both then
	/// end the battle as a quit ordered by this side.
	/// </summary>
	public void OnMenuQuit(IUIObject obj)
	{
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			m_MenuPopup.ShowHide(false);
			m_NetInterface.OnMenuQuit();
		}
		else
		{
			if (m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.HideMenuPopup();
			}
			else
			{
				m_MenuPopup.ShowHide(false);
			}
			
			OnMenuQuit(true);
		}
	}
	
	/// <summary>
	/// Ends the battle as a retreat. Online, a local order defeats slot 1 when slot 0 is the
	/// client's army and slot 0 otherwise, while a remote order defeats slot 1 when slot 1 is the
	/// client's army and slot 0 otherwise. Offline, slot 1 loses when slot 0 is AI, else slot 0.
	/// </summary>
	public void OnMenuQuit(bool bIsMyOrder)
	{
		m_MenuPopup.ShowHide(false);
		m_BattleState = BattleState.BS_Run;
		m_fInputTimer = Time.time;

		GameSingleton Gs = GameSingleton.Instance;
		if (Gs.m_bIsOnlineGame)
		{
			//! Simulate the defeat of the sender (as the same way as the other player)
			if (bIsMyOrder)
			{
				EndBattle(m_ArmyArray[0].m_bIsClient?1:0, true);
			}
			else
			{
				EndBattle(m_ArmyArray[1].m_bIsClient?1:0, true);	
			}	
		}
		else
		{
			//! Lost if IA, Win if player
			EndBattle(m_ArmyArray[0].m_bIsIA?1:0, true);
		}
	}
	
	/// <summary>
	/// Pauses with this peer owning the popup, disables the pause button while paused, and tells
	/// the peer in network games.
	/// </summary>
	public void OnPausePress(IUIObject obj)
	{
		OpenMenu(true);
		m_PauseButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		if (m_NetBehavior != NetworkBehavior.None)
		{
			m_NetInterface.OnPausePress();
		}
	}

	/// <summary>
	/// The owner gets usable popup buttons, while the other peer sees them unavailable. Only
	/// non-clients halt the armies and pause BattleSingleton.
	/// </summary>
	public void OpenMenu(bool bIsMeTheOwner)
	{
		m_BattleState = BattleState.BS_Pause;
		if (m_NetBehavior != NetworkBehavior.Client)
		{
			HalteArmy();
			BattleSingleton.Instance.SetPause(true);
		}
		if (m_MenuPopup != null)
		{
			m_MenuPopup.ShowHide(true);
			m_MenuPopup.SetButtonAvailable(bIsMeTheOwner);
		}
	}
	
	/// <summary>
	/// bForceIA overrides the map's controller choice. AI armies get the "TouchPad" object and
	/// non-AI armies the tact pad. Online armies keep Ctrl_Online and store nId in m_nClientArmyId,
	/// and every other non-AI mode becomes Ctrl_Touch. m_ArmyInfoArray[nId] must already be filled.
	/// </summary>
	public void InitController(int nId, ARMY_SIDE As, BATTLE_SIDE Bs, MapInfo pMap, bool bForceIA)
	{
		//! Choose controller
		ControllerMode Ctrl = bForceIA?
							  ControllerMode.Ctrl_IA:
							 (As == ARMY_SIDE.AS_North ? pMap.NorthCtrl: pMap.SouthCtrl);
		
		//! retrive the right touch pad and force client listener
		GameObject TouchPad = m_TouchPad;
		if (Ctrl != ControllerMode.Ctrl_IA)
		{
			if (Ctrl == ControllerMode.Ctrl_Online)
			{
				m_nClientArmyId = nId;
				Ctrl = ControllerMode.Ctrl_Online;
				TouchPad = m_TactPad;
			}
			else
			{
				Ctrl = ControllerMode.Ctrl_Touch;
				TouchPad = m_TactPad;
			}
		}

		//! Generate controller & HUD
		m_ArmyArray[nId] = new Army(new TeamInfos(As, Bs),
									Ctrl,
									(Bs == BATTLE_SIDE.BS_Left ? m_HudLeftSide : m_HudRightSide),
									TouchPad,
									m_ArmyInfoArray[nId],
									Bs,
									m_MainCamera.transform,
									this);
	}

    /// <summary>
    /// Releases the battle field; the armies and ShotContainer are released in OnEndPopPress
    /// instead.
    /// </summary>
    public void OnDestroy()
    {
        m_BattleField.Destroy();
        m_BattleField = null;
        m_MenuPopup = null;
    }

    /// <summary>
    /// Destroys each built army and drops the array. A null array or null slots are skipped, so
    /// repeated calls do nothing more.
    /// </summary>
    public void DestroyArmy()
    {
        if (m_ArmyArray != null)
        {
            //! Destroy all armies
            for (int i = 0; i < m_ArmyArray.Length; ++i)
            {
                if (m_ArmyArray[i] != null)
                {
                    m_ArmyArray[i].Destroy();
                    m_ArmyArray[i] = null;
                }
            }
        }
        m_ArmyArray = null;
    }

    //! Private Methods

    private void LoadArmy()
    {
        GameContext pContext = GameSingleton.Instance.gameContext;
        MapInfo     pMap = GameSingleton.Instance.GetMapInfo();
        // Slot 0 always gets the North army: the attacker when North attacks, otherwise the
        // defender. Both infos are taken from pMap.ArmyArray by the ids in the battle info.
        m_ArmyInfoArray = new ArmyInfo[2];
		
        if (pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North)
        {
            m_ArmyInfoArray[0] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdAtt];
            m_ArmyInfoArray[1] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdDef];
        }
        else
        {
            m_ArmyInfoArray[0] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdDef];
            m_ArmyInfoArray[1] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdAtt];
        }
    }

    /// <summary>
    /// Runs in a fixed order each frame: network gate, field update, end-of-battle branch (which
    /// returns every frame once EndBattle has run), Escape key, pause check, input delay, army
    /// updates, then shot resolution.
    /// </summary>
    void Update()
    {
        GameSingleton Gs = GameSingleton.Instance;
        
        if (m_bNetInitialized == false)
        {
        	//! Here begin game_public battle wait BATTLESERVER_GO
			if (m_NetBehavior == NetworkBehavior.Client &&
				m_bNetInitialized == false)
			{
				m_NetInterface.SendServeurImReady();
			}
			
            return;
        }

        m_BattleField.Update();
        
        //! If Victory State
        if (m_fBattleEndTimer != -1)
        {
            // The popup waits until ENDBATTLE_TEMPO has passed and no transition is visible.
            float fCurrTime = Time.time;
            if ((fCurrTime - m_fBattleEndTimer) > ENDBATTLE_TEMPO &&
            	m_bEndPopupShow == false &&
            	BattleSingleton.Instance.IsTransitionVisible() == false)
            {
            	m_bEndPopupShow = true;
            	GameContext pContext = GameSingleton.Instance.gameContext;
            	// Armies are indexed by the attacker's ARMY_SIDE value. bIsAttacker is true when
            	// the attacking army is AI or client controlled, so in each case bBattleWin is
            	// true when the army that lost is that one; for example, BR_Att_Defeat with an AI
            	// attacker counts as a win.
            	bool bIsAttacker = m_ArmyArray[(int)pContext.m_BattleInfo.AttackerSide].m_bIsIA || 
            					   m_ArmyArray[(int)pContext.m_BattleInfo.AttackerSide].m_bIsClient;
            	bool bBattleWin = false;
                String strAtkResult = string.Empty;
                String strDefResult = string.Empty;
                switch (pContext.m_BattleInfo.Br)
                {
                    case BattleResult.BR_Att_Defeat:
                        strAtkResult  = (bIsAttacker ? "str_battle_win_ko" : "str_battle_lose_ko");
                        strDefResult = (!bIsAttacker ? "str_battle_win_ko" : "str_battle_lose_ko");
                        bBattleWin = bIsAttacker;
                    break;
                    case BattleResult.BR_Att_Retreat:
                        strAtkResult  = (bIsAttacker ? "str_battle_win_retreat" : "str_battle_lose_retreat");
                        strDefResult = (!bIsAttacker ? "str_battle_win_retreat" : "str_battle_lose_retreat");
                        bBattleWin = bIsAttacker;
                    break;
                    case BattleResult.BR_Def_Defeat:
                        strAtkResult  = (bIsAttacker ? "str_battle_lose_ko" : "str_battle_win_ko");
                        strDefResult = (!bIsAttacker ? "str_battle_lose_ko" : "str_battle_win_ko");
                        bBattleWin = !bIsAttacker;
                    break;
                    case BattleResult.BR_Def_Retreat:
                        strAtkResult  = (bIsAttacker ? "str_battle_lose_retreat" : "str_battle_win_retreat");
                        strDefResult = (!bIsAttacker ? "str_battle_lose_retreat" : "str_battle_win_retreat");
                        bBattleWin = !bIsAttacker;
                    break;                
                }
                
                String strCPKText = "End Battle : ";
                strCPKText += (bBattleWin == true)? "Win, ": "Loose, ";
                TestFlightBinding.PassCheckpoint(strCPKText);
                
                // On a loss, the server reports the win achievement through m_NetLvlLoad instead
                // of adding it locally.
                if (bBattleWin == true)
                {
                	Gs.AddAchievement(GameCenterAchievement.GC_BattleWon, 1);
                }
                else
                {
                	if (m_NetBehavior == NetworkBehavior.Server)
                	{
                		Gs.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_BattleWon, 1);
                	}
                }
                // The popup gets both result text keys and OnEndPopPress as its button callback.
                GameSingleton.Instance.ShowInfoTextWithOwnerAndDifferentTextForClient(true, OnEndPopPress, strAtkResult, strDefResult, 5);
                GameSingleton.Instance.SetInfoPopupTextAlignement(SpriteText.Alignment_Type.Center);
            }
            return;
        }//! End Victory state if

        //! Update key for escape (need android)
        UpdateKeyboardInput();

        //! Skip Update if paused
        if (m_BattleState == BattleState.BS_Pause || 
        	m_bIsBattleEnded)
            return;
            
        //! Delay input at the beginning of the battle
		if (m_fInputTimer != -1)
		{
			// Armies stay still until INPUT_TEMPO seconds after m_fInputTimer. The timer is then
			// set to -1 and this check is skipped until a resume or a quit sets it again.
			if (Time.time - m_fInputTimer > INPUT_TEMPO)
			{
				m_fInputTimer = -1;
			}
			else
			{
				return;
			}
		}
			
        //! Update controls & Test if enemy is dead
        int nBDrop = 0;
        if (m_ArmyArray != null)
        {
            for (int i = 0; i < m_ArmyArray.Length; ++i)
            {
                // Each army updates against the opposite slot (0 against 1). A false result sets
                // bit i, so army 1 returning false gives mask 2.
                nBDrop |= (m_ArmyArray[i].Update(m_BattleField, m_ArmyArray[m_ArmyArray.Length- 1 - i])
                            ? 0: 
                            1 << i);
            }
        }

        //! Manage Endgame by surrender
        if (nBDrop != 0)
        {
            //! If two army meet their defeat in the same time, it's a victory for the attacker army
            if (nBDrop == ((1 << m_ArmyArray.Length) - 1))
            {
                // Both bits set (mask 3 for two armies) is passed whole, and EndBattle turns it
                // into the attacker's result.
                EndBattle(nBDrop, true);
            }
            else
            {
                // Otherwise each set bit ends the battle for its own slot.
                for (int i = 0; i < m_ArmyArray.Length; ++i)
                {
                    if ((nBDrop & (1 << i)) != 0)
                        EndBattle(i, true);
                }
            }
        }
        else
        {
	        //! Update BallSet
	        ShotContainer pShotContainer = ShotContainer.Instance;
	        
	        // Shots move first; the field and then each army resolve hits against the same
	        // container, and Clean runs only after every army has seen it.
	        pShotContainer.Update();

            //! Resolve recursive effects
            int nBFrameDrop = 0;
            // When the field reports a bridge change, each army updates its bridge state before
            // resolving its own hits.
            bool bCleanBridge = m_BattleField.Resolve(ref pShotContainer, this);

            if (m_ArmyArray != null)
            {
                for (int i = 0; i < m_ArmyArray.Length; ++i)
                {
                    if (bCleanBridge) //! Trouble Show Dropper, only on the frame after
                    {
                        m_ArmyArray[i].ResolveBridge(m_BattleField);
                    }
                    // Here a true result means that army was defeated, the inverse of the Update
                    // convention above.
                    nBFrameDrop |= (m_ArmyArray[i].Resolve(ref pShotContainer, m_BattleField)
                                    ? 1 << i:
                                    0);
                }
            }
            
            pShotContainer.Clean();	

            //! Manage Endgame by defeat of the unit
            if (nBFrameDrop != 0)
            {
                //! If two ARMY_SIDE meet their defeat in the same time, it's a victory for the attacker ARMY_SIDE
                if (nBFrameDrop == ((1 << m_ArmyArray.Length) - 1))
                {
                    // Same split as for retreats, but passed with bIsRetreat false.
                    EndBattle(nBFrameDrop, false);
                }
                else
                {
                    for (int i = 0; i < m_ArmyArray.Length; ++i)
                    {
                        if ((nBFrameDrop & (1 << i)) != 0)
                            EndBattle(i, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A battle waiting out its end tempo still counts as playing until OnEndPopPress marks it
    /// ended.
    /// </summary>
    public bool IsPlaying()
    {
        return m_BattleState != BattleState.BS_Pause && !m_bIsBattleEnded;
    }
    
    /// <summary>
    /// For a battle launched from the map, the scene is marked as coming from the battle, the
    /// armies and the ShotContainer singleton are destroyed, and the Map scene is loaded, through
    /// the network loader when networked. Otherwise the battle stays in its scene, ended and
    /// paused.
    /// </summary>
    private void OnEndPopPress()
    {
    	GameSingleton.Instance.ShowInfoText(false, null, string.Empty, 0);
    	GameContext pContext = GameSingleton.Instance.gameContext;
    	if (pContext.m_FromScene == SceneFrom.From_Map)
    	{
    		pContext.m_FromScene = SceneFrom.From_Battle;

            //! Destroy Static references
            GameSingleton Gs = GameSingleton.Instance;
            DestroyArmy();
            ShotContainer.Instance.Destroy();
            
        	if (m_NetBehavior == NetworkBehavior.None)
        	{
            	Gs.LoadScene("Map");
			}
			else
			{
				Gs.LoadNetworkScene("Map");
			}
        
    	}
    	else
    	{
    		m_bIsBattleEnded = true;
			m_BattleState = BattleState.BS_Pause;
		}
    }
    
    //! return whether the battle is to be considered as victory for this client
    private bool EndBattle(int nDefeatArmyId, bool bIsRetreat)
    {
        // Takes a slot index, or mask 3 when both armies fell at once. It halts the armies,
        // disables any pending listener, starts the end timer and writes the BattleResult into the
        // context. For a battle launched from the map it writes both armies' survivors back to the
        // map and returns false; other launches return true.
        GameContext pContext = GameSingleton.Instance.gameContext;

        HalteArmy();
        
        
        		
		//! if retreat, test if all units are dead at same time
		if (m_BattleClientListener != null)
			m_BattleClientListener.m_bActivate = false;
				
		//! Get survivant status (if all dead, it's for sure an defeat for the attacker)
		bool bAllDead = (nDefeatArmyId == ((1 << m_ArmyArray.Length) - 1));
		// A simultaneous retreat is charged to the attacker's slot, so it becomes the attacker's
		// retreat.
		if (bAllDead == true &&
			bIsRetreat == true)
		{
			nDefeatArmyId = pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? 0 : 1;
		}
		
        m_fBattleEndTimer = Time.time;

        //! Check if all army are dead for a retreat (to be re-assing in defeat)
        if (bIsRetreat == true &&
        	nDefeatArmyId != 3)
        {
        	// A retreat by an army with no infantry, cavalry or artillery left is scored as a
        	// defeat.
        	ArmyRegimentInfo pSurvivant = m_ArmyArray[nDefeatArmyId].GetSurvivor();
        	if (pSurvivant.nArt == 0 && 
        		pSurvivant.nCav == 0 &&
        		pSurvivant.nInf == 0)
        	{
        		bIsRetreat = false;
        	}
        }
      
        if (bAllDead == true  &&
        	bIsRetreat == false)
        {
        	// Both armies destroyed at once is always an attacker defeat.
        	pContext.m_BattleInfo.Br = BattleResult.BR_Att_Defeat;
        }
        else
        {
	        //! Get Results
	        switch ((bIsRetreat ? 0 : 2) + nDefeatArmyId)
	        {
	            // The key is the slot index, plus 2 for a defeat, matched against ARMY_SIDE
	            // values, so slot numbers are treated as side values. For example, slot 1 defeated
	            // gives key 3, the South defeat case, which is the attacker's defeat when South
	            // attacks.
	            case (int)ARMY_SIDE.AS_North:
	                pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat;
	            break;
	
	            case (int)ARMY_SIDE.AS_South:
	                pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat;
	                break;
	
	            case ((int)ARMY_SIDE.AS_North + 2):
	                pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? BattleResult.BR_Att_Defeat : BattleResult.BR_Def_Defeat;
	                break;
	
	            case ((int)ARMY_SIDE.AS_South + 2):
	                pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North ? BattleResult.BR_Att_Defeat : BattleResult.BR_Def_Defeat;
	                break;
	        }
        }
        
        //! Send local result if in normal battle
        if (pContext.m_FromScene == SceneFrom.From_Map &&
            !pContext.m_bIsDebugLaunch)
        {
            // Survivors are written back under the battle info's attacker and defender army ids,
            // with slots taken by ARMY_SIDE value.
            MapInfo pMap = GameSingleton.Instance.GetMapInfo();
            if (pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North)
            {
                ArmyRegimentInfo pSurvivant = m_ArmyArray[(int)ARMY_SIDE.AS_North].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdAtt, pSurvivant);
                pSurvivant = m_ArmyArray[(int)ARMY_SIDE.AS_South].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdDef, pSurvivant);
            }
            else
            {
                ArmyRegimentInfo pSurvivant = m_ArmyArray[(int)ARMY_SIDE.AS_South].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdAtt, pSurvivant);
                pSurvivant = m_ArmyArray[(int)ARMY_SIDE.AS_North].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdDef, pSurvivant);
            }
        }
        else
        {
            return true;
        }
        return false;
    }//! End of EndBattle

    /// <summary>
    /// Halts every built army; called on pause and at battle end.
    /// </summary>
    public void HalteArmy()
    {
        if (m_ArmyArray != null)
        {
            for (int i = 0; i < m_ArmyArray.Length; ++i)
            {
                if (m_ArmyArray[i] != null)
                {
                    m_ArmyArray[i].Halte();
                }
            }
        }
    }

    /// <summary>
    /// Counterpart of HalteArmy, called from OnHelpPress.
    /// </summary>
    public void ResumeArmy()
    {
    	if (m_ArmyArray != null)
        {
            for (int i = 0; i < m_ArmyArray.Length; ++i)
            {
                if (m_ArmyArray[i] != null)
                {
                    m_ArmyArray[i].Resume();
                }
            }
        }
    }
    
    /// <summary>
    /// Setting a Unity parent keeps the world transform, which changes the local values, so the
    /// saved local position and scale are restored afterwards.
    /// </summary>
    public void SetParentCamera(GameObject obj)
    {
    	Vector3 vLocal = obj.transform.localPosition;
        Vector3 vScale = obj.transform.localScale;
        obj.transform.parent = m_MainCamera.transform;
        obj.transform.localScale = vScale;
        obj.transform.localPosition = vLocal;
    }
    
    public BattleField GetBattleField()
    {
    	return m_BattleField;
    }
    
    /// <summary>
    /// Opens the Update gate on a network peer. Non-server peers also network-instantiate a
    /// listener, flag it as client side and hand it to the network interface.
    /// </summary>
    public void SetNetInitialized()
    {
    	m_bNetInitialized = true;
    	
    	//! Make IA Use this listener
    	if (m_NetBehavior != NetworkBehavior.Server &&
    		BattleListenerPrefab != null)
    	{
			m_BattleClientListener = Network.Instantiate(BattleListenerPrefab, 
														 Vector3.zero, 
														 Quaternion.Euler(Vector3.zero),
														 0) as BattleClientListener;
			m_BattleClientListener.m_bClient = true;
			m_NetInterface.SetBattleClientListener(m_BattleClientListener);
		}
    }
    
    //! Try to integrate listener, return whether success or not
	public bool SetBattleListener(BattleClientListener Lst)
	{
		//! armies have been initialized
		if (m_ArmyArray != null)
		{
			// Binds Lst to the first army whose controller type is exactly BattleControllerOnline
			// and switches it to server execution; the server also tells the network interface
			// that army's battle side. Before the armies exist, the listener is stored for
			// InitBattle. If armies exist but none has an online controller, false is returned and
			// nothing is stored.
			for (int i = 0; i < m_ArmyArray.Length; ++i)
			{
				if (m_ArmyArray[i].m_Controller.GetType() == typeof(BattleControllerOnline))
				{
					Lst.m_bClient = false; //! Make server execution (transform big listener to little listener)
					(m_ArmyArray[i].m_Controller as BattleControllerOnline).SetListener(Lst);
					if (m_NetBehavior == NetworkBehavior.Server)
					{
						m_NetInterface.SetClientSide(m_ArmyArray[i].GetBattleSide());
					}
					return true;
				}
			}	
		}
		//! store the listener for later
		else
		{
			m_BattleClientListener = Lst;
		}
		return false;
	}
	
	/// <summary>
	/// Client only: shows the tact pad and lets the listener place its retreat button for side Bs.
	/// </summary>
	public void InitClientListenerSide(BATTLE_SIDE Bs)
	{
		Debug.Log("#### InitClientListenerSide : " + Bs);
		if (m_NetBehavior == NetworkBehavior.Client &&
			m_TactPad != null)
		{
			m_TactPad.SetActiveRecursively(true);
			if (m_BattleClientListener != null)
			{
				m_BattleClientListener.InitRetreatButton(Bs, m_MainCamera.transform);
			}
		}
	}
	
	/// <summary>
	/// Escape toggles the pause menu until the battle ends. While paused it resumes only if no help
	/// is visible and this peer owns the popup; otherwise it pauses unless help is visible.
	/// </summary>
	public void UpdateKeyboardInput()
    {
    	if (m_bIsBattleEnded == false && 
    		Input.GetKeyDown(KeyCode.Escape))
    	{
    		if (m_BattleState == BattleState.BS_Pause)
    		{
    			if (GameSingleton.Instance.IsHelpShow() == false &&
    				m_MenuPopup.IsMeTheOwner())
    			{
    				OnMenuResume();
    			}
    		}
    		else
    		{
    			if (GameSingleton.Instance.IsHelpShow() == false)
    			{
    				OnPausePress(null);
    			}
    		}
    	}
    }
}
