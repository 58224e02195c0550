/*
 * Runs the train-attack game: it builds the train, enemies, obstacles, wheels and arrows, moves
 * them each frame, and ends the round. The round is won when wagon 0's X drops below the player's
 * screen X, and lost when hearts reach zero. Offline, Start calls InitAtt at once. A client
 * instead announces it is ready and is rebuilt from the serialized wagon and enemy text that
 * InitWagons() and InitEnemies() produce on the server. The server runs the simulation and
 * broadcasts train moves, states, lives and shots through m_NetInterface, while a client mirrors
 * them. Every speed change goes through SetSpeedCoef, which rescales the background layers and
 * recomputes the train's speed relative to the player.
 */
using System;
using UnityEngine;

/// <summary>
/// Relies on fields and lifecycle from Engine (m_nState, m_params, m_heartLifeArray, m_bulletArray,
/// m_NetBehavior and others), overriding its Init, Update, ChangeState and pause hooks.
/// </summary>
public class ATT_Engine : Engine
{
    #region Delegate
    // Fonction appelée lors d'une touche détectée d'une branche ou d'un pierre
    public delegate void TreeDelegate(int nHeartLifeCount);
    public delegate void StumbleDelegate(int nHeartLifeCount);
    public delegate void FallDelegate(int nHeartLifeCount);
    public delegate void RunDelegate();
    /// <summary>
    /// Returns whatever m_playerActions.OnObstacleDetected reports, because OnObstacleDetected
    /// passes that answer straight through.
    /// </summary>
    public delegate bool ObstacleDelegate(ATT_Obstacle.OBSTACLE_TYPE type);
    public delegate void PlayerShootDelegate(Vector2 v2ShootPos);
    /// <summary>
    /// bDecrement tells OnEnemyDisappearDetected whether the vanished enemy lowers m_nEnemyCount.
    /// </summary>
    public delegate void EnemyDisappearDelegate(bool bDecrement);
    public delegate void EnemyJumpDelegate();
    
    #endregion

	#region Public Variables

	/// <summary>
	/// Background layers. Start captures their x scroll speeds, SetSpeedCoef rescales them, and the
	/// layer at index 2 also sets the player's ground speed.
	/// </summary>
	public AnimateBkg[] m_animateBkgArray = null;

    // Les prefabs des wagons
    public GameObject[] m_wagonTemplates;
    /// <summary>
    /// Wagon count including wagon 0. GetWagonCount() reports one less, and InitWagons(string)
    /// overwrites this value with the number of entries in the received text.
    /// </summary>
    public int m_nWagonCountToInstanciate;

    // Les prefabs des roues
    public GameObject[] m_wheelTemplates;
    public SuperSprite m_machinistSprites;
    public SuperSprite m_smokeChimneySprites;
    public GameObject[] m_smokeWheelsSpritesArray;

    // Les prefabs des obstacles
    public GameObject m_obstaclesTemplate;
    public int m_nObstacleCountToInstanciate;

    // Les prefabs des flèches
    public GameObject m_arrowTemplate;
    public int m_nArrowCount;

    // Les barres d'avancement
    public GameObject m_miniTrainObj;
    public PackedSprite m_miniPlayerSprites;
    /// <summary>
    /// Local X where the mini player marker starts on the progress bar. InitSt uff reads it only
    /// while it is still 0, and Update uses it as the Lerp origin.
    /// </summary>
    private float m_fMiniPlayerStartPosX = 0;

    // Les boutons
    public UIButton m_jumpBtn;
    public UIButton m_bendDownBtn;

    // Les variables des avertissements
    public GameObject m_warningObj;
    public PackedSprite m_warningSprite;
    public PackedSprite m_warningBkgSprite;
    /// <summary>
    /// Time.time of the last ActiveWarning call. A value of 0 means no warning is pending, which
    /// UpdateWarning checks before doing anything.
    /// </summary>
    private float m_fWarningStartTime = 0;

    // Les sons
    public AudioSource m_runAudioSrc = null;
    public AudioSource m_locoAudioSrc = null;
    public AudioSource m_windAudioSrc = null;
    public AudioSource m_wheelAudioSrc = null;
    public AudioSource m_hornAudioSrc = null;
    /// <summary>
    /// Together with the delay below, this schedules the horn. It may play once Time.time passes
    /// this value plus m_hornLastPlayDelay.
    /// </summary>
    private float m_hornLastPlayTime = 0;
    /// <summary>
    /// Redrawn after each horn as a random value between 5 and 10 seconds.
    /// </summary>
    private float m_hornLastPlayDelay = 5.0f;

    public GameObject m_machinistPrefab;

    public NetworkAttInterface m_NetInterface;
    /// <summary>
    /// Update runs gameplay only when both flags are true. InitAtt or SetNetInitialized sets this
    /// one.
    /// </summary>
    private bool m_bNetInitialized = false;
    /// <summary>
    /// Set only by InitWhenTrainIsReady. InitAtt calls that method offline; online it has to be
    /// called separately.
    /// </summary>
    private bool m_bNetTrainReady = false;

    /// <summary>
    /// Coefficient last passed to SetSpeedCoef. Pause copies it into m_fSpeedBeforePause before
    /// forcing 0, and OnResume restores it.
    /// </summary>
    private float m_fCurrentSpeed = 1.0f;
    private float m_fSpeedBeforePause = 1.0f;

    /// <summary>
    /// Width of one wagon in screen units. Wagon, enemy, arrow and progress positions are all built
    /// from multiples of it.
    /// </summary>
    public static float WAGON_SIZE_X = 1020.0f;
    /// <summary>
    /// Base train speed. SetSpeedCoef multiplies it by Params.m_fTrainSpeedRatio and subtracts the
    /// player speed to get the train's relative speed.
    /// </summary>
    public static float m_fTrainSpeed = 600f;
    /// <summary>
    /// These statics are shared by every instance, and UpdateCountToInstantiate overwrites them
    /// from the active ATT_Params.
    /// </summary>
    public static float m_fEnemyIdleDelayMin = 1.0f;
    public static float m_fEnemyIdleDelayMax = 3.0f;
    public static int m_nEnemyByWagonMax = 4;

    /// <summary>
    /// True when this machine drives the attacker. It decides which buttons show, which player
    /// controller is built, and where shots are displayed.
    /// </summary>
    private bool m_bIsPlayerAttacker = false;

    /// <summary>
    /// Entries are cast to int for PlaySfx, so inserting or reordering entries changes which sound
    /// each PlaySfx call plays.
    /// </summary>
    public enum GAME_SOUNDS
    {
        GS_START = 0,
        GS_HEARTLIFE_LOST,

        GS_WIN,
        GS_LOSE,
        GS_P_JUMP,
        GS_P_HIT_TREE,
        GS_P_HIT_ROCK,
        GS_P_HIT_FALL,
        GS_P_CROUCH,
        GS_P_RELOAD,
        GS_P_SHOOT,
        GS_E_HIT,
        GS_E_JUMP,
		GS_ARROW
    };

    #endregion

    #region Private Variables

    /// <summary>
    /// SFX volume from the saved options. It is the ceiling for the run, wind, wheel, locomotive
    /// and horn volumes.
    /// </summary>
    private float m_fMaxSfxVolume = 1.0f;

    private ATT_Player m_player = null;
    /// <summary>
    /// Scroll speed of background layer 2, set in SetSpeedCoef. Each frame it is passed to the
    /// enemy controller and the obstacles.
    /// </summary>
    private float m_fPlayerSpeed = 0.0f;
    private ATT_Enemy[] m_enemyArray = null;
    private ATT_PlayerActions m_playerActions = null;
    private ATT_EnemyActionsArray m_enemyActions = null;

    /// <summary>
    /// Unscaled layer speeds. Because SetSpeedCoef multiplies these originals, repeated calls do
    /// not compound.
    /// </summary>
    private float[] m_fInitialBkgSpeedArray = null;

    /// <summary>
    /// The shared train X is m_fTrainInitialPosX + m_fTrainRelativeSpeed * m_fTrainAccumulatedTime.
    /// SetSpeedCoef folds the distance covered so far into the initial X and zeroes the time, so
    /// the position stays continuous when the speed changes.
    /// </summary>
    private float m_fTrainAccumulatedTime = 0.0f;
    private float m_fTrainInitialPosX = 0.0f;
    private float m_fTrainRelativeSpeed = 0.0f;

    /// <summary>
    /// Index 0 starts with the largest X, the farthest right. GetWagon numbers wagons from the
    /// other end.
    /// </summary>
    private ATT_Wagon[] m_wagonArray = null;
    private GameObject m_wheelLoco = null;
    /// <summary>
    /// Fixed pool of m_AttConfig.m_nWheelWagonCount wheel objects, reassigned to the visible wagons
    /// every frame.
    /// </summary>
    private GameObject[] m_wheelWagonArray = null;

    private ATT_Obstacle[] m_obstacleArray = null;

    private GameObject[] m_arrowArray = null;
    /// <summary>
    /// One flag per wagon slot, indexed wagon * m_nEnemyByWagonMax + placement. A true flag keeps
    /// that slot's arrow hidden.
    /// </summary>
    private bool[] m_bUsedArrowArray = null;

    public ATT_Config m_AttConfig = null;

    #endregion

    #region Public Functions

    /// <summary>
    /// Hides the base Instance with a typed cast. It is null when the singleton is not an
    /// ATT_Engine.
    /// </summary>
    public static new ATT_Engine Instance { get { return s_instance as ATT_Engine; } }
    public ATT_Params Params { get { return m_params as ATT_Params; } }
    #endregion

    #region Private Functions
    
    /// <summary>
    /// Fixes the network role before Start. Offline uses local controllers. Online adds a
    /// NetworkAttInterface linked back to this engine, and the engine becomes server or client
    /// according to the UDP server role.
    /// </summary>
    protected void Awake()
    {
		GameSingleton gameSingleton = GameSingleton.Instance;
		gameSingleton.ManageResolution(true);
		
        m_fMaxSfxVolume = gameSingleton.saveData.m_OptionsInfo.fSfxVolume;

        // A scene without an ATT_Config gets a default one, because later code reads m_AttConfig
        // without null checks.
        if(m_AttConfig == null)
        {
            m_AttConfig = gameObject.AddComponent<ATT_Config>();
        }

        m_NetBehavior = NetworkBehavior.None;

        if (gameSingleton.m_bIsOnlineGame)
        {
            InitNetworkControllers(gameSingleton.gameContext.m_TrainInfo.AttackerSide);

            m_NetInterface = gameObject.AddComponent<NetworkAttInterface>();
            m_NetInterface.m_Att = this;

            m_NetBehavior = gameSingleton.m_UDPServer.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
        }
        else
        {
            InitControllers(gameSingleton.gameContext.m_TrainInfo.AttackerSide);
        }
    }

    //	Monobehaviour function -> to see in Unity documentation
    override protected void Start()
    {
        // The original background speeds are captured before base.Start() runs, so SetSpeedCoef
        // always multiplies the unscaled values.
        if(m_animateBkgArray != null)
        {
            int nNumAnimateBkg = m_animateBkgArray.Length;
            if( nNumAnimateBkg > 0 )
            {
                m_fInitialBkgSpeedArray = new float[nNumAnimateBkg];
                for(int i = 0 ; i < nNumAnimateBkg ; ++i)
                {
                    m_fInitialBkgSpeedArray[i] = m_animateBkgArray[i].m_v2OffsetBySecond.x;
                }
            }
        }

        base.Start();

        InitWarning();

        // Smoke starts hidden. UpdateWheelsAndSmoke shows it once wagons exist.
        if (m_smokeChimneySprites != null)
        {
            m_smokeChimneySprites.gameObject.SetActiveRecursively(false);
        }

        if (m_smokeWheelsSpritesArray != null)
        {
            for (int i = 0; i < m_smokeWheelsSpritesArray.Length; i++)
            { 
                if(m_smokeWheelsSpritesArray[i] != null)
                {
                    m_smokeWheelsSpritesArray[i].SetActiveRecursively(false);
                }
            }
        }


        // The looping sounds start at the saved SFX volume.
        if (m_windAudioSrc != null)
        {
            m_windAudioSrc.volume = m_fMaxSfxVolume;
        }

        if (m_wheelAudioSrc != null)
        {
            m_wheelAudioSrc.volume = m_fMaxSfxVolume;
        }

        if (m_runAudioSrc != null)
        {
            m_runAudioSrc.volume = m_fMaxSfxVolume;
        }

        GameSingleton.Instance.gameContext.PlayAmbiance(AmbScene.Train);

        // Offline builds everything now, and a client only announces it is ready. A server does
        // nothing in this switch.
        switch(m_NetBehavior)
        {
            case NetworkBehavior.None:
                InitAtt();
                break;
            case NetworkBehavior.Client:
                m_NetInterface.SendServeurImReady();
                break;
        }
    }

    protected override void Restart()
    {
        Application.LoadLevel("TrainAttack");
    }

    /// <summary>
    /// Builds wagons before enemies, because enemy placement divides by the wagon count. A server
    /// then sends both serial texts, and hearts, bonus and the remaining objects are set up through
    /// InitStuff. The train is marked ready here only offline.
    /// </summary>
    public void InitAtt()
    {
        m_bNetInitialized = true;

        string sWagons = InitWagons();
        string sEnemies = InitEnemies();

        if (m_NetBehavior == NetworkBehavior.Server)
        {
            m_NetInterface.SendWagonsAndEnnemies(sWagons, sEnemies);
        }

        UpdateHeartLifes();
        InitHeartsLife();
        InitPlayerBonus(-1);
        InitStuff();

        switch(m_NetBehavior)
        {
            case NetworkBehavior.None:
                InitWhenTrainIsReady();
                break;
        }

    }

    /// <summary>
    /// Restarts the train clock, so movement starts from m_fTrainInitialPosX.
    /// </summary>
    public void InitWhenTrainIsReady()
    {
        m_bNetTrainReady = true;
        
        m_fTrainAccumulatedTime = 0.0f;
    }

    /// <summary>
    /// Instantiates m_nWagonCountToInstanciate wagons and returns one 'template!wagonText' entry
    /// per wagon, joined by ';', which is the format InitWagons(string) parses. Wagon 0 uses
    /// template 0 in both branches. With a locomotive, wagon 1 uses the last template and later
    /// wagons pick between them: with 4 templates, Random.Range(1, 3) gives 1 or 2. Without one,
    /// later wagons pick from 1 to nTemplates - 1.
    /// </summary>
    public string InitWagons()
    {
        string sSerial = string.Empty;

        if(m_wagonTemplates != null)
        {
            int nTemplates = m_wagonTemplates.Length;
            if( nTemplates > 0 && m_nWagonCountToInstanciate > 0 )
            {
                int nNumWagonTemplate = 0;

                m_wagonArray = new ATT_Wagon[m_nWagonCountToInstanciate];

                for(int i = 0 ; i < m_nWagonCountToInstanciate ; ++i )
                {
                    if (m_AttConfig.bHasLocomotive)
                    {
                        if (i == 0)
                        {
                            nNumWagonTemplate = 0;
                        }
                        else if (i == 1)
                        {
                            nNumWagonTemplate = nTemplates - 1;
                        }
                        else
                        {
                            nNumWagonTemplate = UnityEngine.Random.Range(1, nTemplates - 1);
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            nNumWagonTemplate = 0;
                        }
                        else
                        {
                            nNumWagonTemplate = UnityEngine.Random.Range(1, nTemplates);
                        }
                    }

                    // Wagons are laid out from the right toward the screen centre. With 5 wagons,
                    // wagon 0 sits 4.5 * 1020 = 4590 past half the screen width and wagon 4 sits
                    // 0.5 * 1020 = 510 past it.
                    float fWagonPosX = (m_nWagonCountToInstanciate - i - 0.5f) * WAGON_SIZE_X + Tools.GetSuperCameraScreenWidth() * 0.5f;

                    GameObject pWagonReplace = InstantiateGameObject(m_wagonTemplates[nNumWagonTemplate]);

                    m_wagonArray[i] = pWagonReplace.AddComponent("ATT_Wagon") as ATT_Wagon;
                    string sSerialWagon = m_wagonArray[i].Init(fWagonPosX, i, nNumWagonTemplate);

                    // No ';' follows the last wagon, so splitting on ';' yields exactly one entry
                    // per wagon.
                    sSerial += nNumWagonTemplate.ToString() + "!" + sSerialWagon + ((i == m_nWagonCountToInstanciate - 1) ? string.Empty : ";");
                }
            }
        }

        return sSerial;
    }

    /// <summary>
    /// Rebuilds the wagons from text made by InitWagons(). The wagon count becomes the number of
    /// ';' entries, and every template index is checked before any object is created.
    /// </summary>
    public void InitWagons(string sSerial)
    {
        string[] strWagonInfos = sSerial.Split(new string[]{";"}, StringSplitOptions.None);

        // When validation fails, nothing is built and m_wagonArray keeps its previous value.
        if (m_wagonTemplates != null && !AreWagonInfosValid(strWagonInfos))
        {
            return;
        }

        m_nWagonCountToInstanciate = strWagonInfos.Length;

        if (m_wagonTemplates != null)
        {
            int nTemplates = m_wagonTemplates.Length;
            if (nTemplates > 0 && m_nWagonCountToInstanciate > 0)
            {
                int nNumWagonTemplate = 0;

                m_wagonArray = new ATT_Wagon[m_nWagonCountToInstanciate];

                for (int i = 0; i < m_nWagonCountToInstanciate; ++i)
                {
                    string[] strInfosForCurrentWagon = strWagonInfos[i].Split(new string[]{"!"}, StringSplitOptions.None);
                    // Parsing here cannot throw for the template field, because AreWagonInfosValid
                    // already accepted it whenever templates exist.
                    nNumWagonTemplate = int.Parse(strInfosForCurrentWagon[0]);
                    float fWagonPosX = (m_nWagonCountToInstanciate - i - 0.5f) * WAGON_SIZE_X + Tools.GetSuperCameraScreenWidth() * 0.5f;

                    GameObject pWagonReplace = InstantiateGameObject(m_wagonTemplates[nNumWagonTemplate]);

                    m_wagonArray[i] = pWagonReplace.AddComponent("ATT_Wagon") as ATT_Wagon;
                    m_wagonArray[i].Init(fWagonPosX, i, nNumWagonTemplate);

                    // The wagon text after '!' is optional. When it is absent or empty, the
                    // windows stay as Init left them.
                    if (strInfosForCurrentWagon.Length > 1 && strInfosForCurrentWagon[1] != null && strInfosForCurrentWagon[1] != string.Empty)
                    {
                        m_wagonArray[i].InitWindows(strInfosForCurrentWagon[1]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only when the text parses as an int in [nMin, nMax). For example, '3' passes with range
    /// 0..4 and '4' fails.
    /// </summary>
    private static bool IsSerialIndexValid(string sValue, int nMin, int nMax)
    {
        int nValue;
        return int.TryParse(sValue, out nValue) && nValue >= nMin && nValue < nMax;
    }

    /// <summary>
    /// Checks only the template index before '!' in each entry. The wagon text after it is not
    /// inspected.
    /// </summary>
    private bool AreWagonInfosValid(string[] strWagonInfos)
    {
        for (int i = 0; i < strWagonInfos.Length; ++i)
        {
            string[] strInfos = strWagonInfos[i].Split(new string[]{"!"}, StringSplitOptions.None);
            if (!IsSerialIndexValid(strInfos[0], 0, m_wagonTemplates.Length))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Accepts entries of the form 'wagon#placement[#template]'. The first two fields must be
    /// integers, and an optional third must be a template index in this side's half of m_enemyPath.
    /// With 6 paths, a north attacker allows 3..5 and otherwise 0..2.
    /// </summary>
    private bool AreEnemyInfosValid(string[] strEnemyInfos)
    {
        int nTemplates = m_enemyPath.Length;
        int nStart = m_bIsAttackerInNorthArmy ? nTemplates / 2 : 0;
        int nEnd = m_bIsAttackerInNorthArmy ? nTemplates : nTemplates / 2;
        // The range is empty for the south side with fewer than two paths, or for the north side
        // with none. Only an entry-free list passes then. Because String.Split returns one element
        // for an empty string, even empty input is rejected.
        if (nStart >= nEnd)
        {
            return strEnemyInfos.Length == 0;
        }

        int nValue;
        for (int i = 0; i < strEnemyInfos.Length; ++i)
        {
            string[] strInfos = strEnemyInfos[i].Split(new string[] { "#" }, StringSplitOptions.None);
            if (strInfos.Length < 2 || !int.TryParse(strInfos[0], out nValue) || !int.TryParse(strInfos[1], out nValue))
            {
                return false;
            }
            if (strInfos.Length > 2 && !IsSerialIndexValid(strInfos[2], nStart, nEnd))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Marks the engine initialized without building anything. Update then proceeds once the train
    /// is also marked ready.
    /// </summary>
    public void SetNetInitialized()
    {
        m_bNetInitialized = true;
    }

    /// <summary>
    /// Only drops references after the base teardown. The objects themselves are destroyed in
    /// Destroy.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_fInitialBkgSpeedArray = null;
        m_playerActions = null;
        m_enemyActions = null;
        m_animateBkgArray = null;

        m_jumpBtn = null;
        m_bendDownBtn = null;

        m_warningObj = null;
        m_warningSprite = null;
        m_warningBkgSprite = null;

        m_machinistPrefab = null;
    }

    // Instancie les settings du jeu
    override protected Settings CreateSetting()
    {
        return gameObject.AddComponent<ATT_Settings>();
    }

    // Initialize
    override protected void Init()
    {
        if (m_PlayerPath != null)
        {
            int nPlayerIndex = (m_bIsAttackerInNorthArmy) ? 0 : 1;

            // Lance le personnage
            GameObject player = Resources.Load(m_PlayerPath[nPlayerIndex]) as GameObject;
            GameObject playerReplace = InstantiateGameObject(player);
            player = null;
            m_player = playerReplace.AddComponent("ATT_Player") as ATT_Player;
            m_player.Init(m_nHeartLifeCountToInstanciate);
            m_player.SetOnStumbleDelegate(new StumbleDelegate(OnStumbleDetected));
            m_player.SetOnTreeDelegate(new TreeDelegate(OnTreeDetected));
            m_player.SetOnFallDelegate(new FallDelegate(OnFallDetected));
            m_player.SetOnRunDelegate(new RunDelegate(OnRunDetected));

            if (m_player != null)
            {
                // Controller : Human ou IA
                m_bIsPlayerAttacker = (m_attackerCtrl != GAME_CONTROLLER.GC_AI);

                if (m_NetBehavior != NetworkBehavior.None)
                {
                    GameSingleton gameSingleton = GameSingleton.Instance;

                    // Online, the server drives the attacker exactly when the attacker side equals
                    // the server's side, and the client takes the other role. For example, with
                    // attacker North and server North, this is true on the server and false on the
                    // client.
                    bool bIsServerNorth = (gameSingleton.gameContext.m_TrainInfo.AttackerSide == gameSingleton.gameContext.m_NetInfo.GetServerSide());
                    m_bIsPlayerAttacker = (bIsServerNorth == (m_NetBehavior == NetworkBehavior.Server));
                }

                if(m_jumpBtn != null)
                {
                    m_jumpBtn.gameObject.SetActiveRecursively(m_bIsPlayerAttacker);

                }

                if(m_bendDownBtn != null)
                {
                    m_bendDownBtn.gameObject.SetActiveRecursively(m_bIsPlayerAttacker);

                }

                // A side that does not attack still gets a player controller. Offline it is the
                // AI; online it is a human controller with no buttons and no mouse.
                if (!m_bIsPlayerAttacker)
                {
                    if (m_NetBehavior == NetworkBehavior.None)
                    {
                        m_playerActions = new ATT_PlayerAIController(m_player);
                    }
                    else
                    {
                        m_playerActions = new ATT_PlayerHumanController(m_player, false, null, null);
                    }
                }
                else
                {
                    bool bUseMouse = (m_attackerCtrl == GAME_CONTROLLER.GC_P1_MOUSE);
                    m_playerActions = new ATT_PlayerHumanController(m_player, bUseMouse, m_jumpBtn, m_bendDownBtn);
                }

                // Clients get no shoot callback, so OnPlayerShoot runs only offline or on the
                // server.
                if (m_playerActions != null && m_NetBehavior != NetworkBehavior.Client)
                {
                    m_playerActions.SetPlayerShootDelegate(new PlayerShootDelegate(OnPlayerShoot));
                }
            }
        }

        m_fTrainInitialPosX = 0;
        m_fTrainAccumulatedTime = 0.0f;
        m_fTrainRelativeSpeed = 0.0f;

        // Runs after the reset above, so SetSpeedCoef folds a zero distance into
        // m_fTrainInitialPosX.
        SetSpeedCoef(1.0f);
    }

    /// <summary>
    /// Spawns m_nEnemyCountToInstanciate enemies with random templates from the half of m_enemyPath
    /// chosen by m_bIsAttackerInNorthArmy, using the second half when it is true. Wagons are filled
    /// in order, nEnemyPerWagon each. It returns one entry per enemy, joined by ';', with the
    /// template index appended.
    /// </summary>
    public string InitEnemies()
    {
        // The locomotive is left out of the divisor.
        // For example, 7 enemies and 5 wagons give ceil(7/4) = 2 per wagon.
        int nEnemyPerWagon = Mathf.CeilToInt((float)m_nEnemyCountToInstanciate / (float)(m_nWagonCountToInstanciate - 1));

        string sSerial = string.Empty;

        if (m_enemyPath != null)
        {
            int nTemplates = m_enemyPath.Length;
            if (nTemplates > 0 && m_nEnemyCountToInstanciate > 0)
            {
                m_enemyArray = new ATT_Enemy[m_nEnemyCountToInstanciate];

                if (m_enemyArray != null)
                {
                    int nNumEnemyTemplateStart = 0;
                    int nNumEnemyTemplateEnd = nTemplates / 2;

                    if (m_bIsAttackerInNorthArmy)
                    {
                        nNumEnemyTemplateStart = nNumEnemyTemplateEnd;
                        nNumEnemyTemplateEnd = nTemplates;
                    }

                    // Each prefab in the range is loaded once and reused for every enemy that
                    // picks it.
                    GameObject[] pEnemyRessourcesArray = new GameObject[nNumEnemyTemplateEnd - nNumEnemyTemplateStart];

                    for( int j = nNumEnemyTemplateStart; j < nNumEnemyTemplateEnd; ++j )
                    {
                        pEnemyRessourcesArray[j - nNumEnemyTemplateStart] = Resources.Load(m_enemyPath[j]) as GameObject;
                    }

                    for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
                    {
                        // The integer Random.Range excludes its upper bound, so the index always
                        // falls inside the loaded range.
                        int nNumEnemyTemplate = UnityEngine.Random.Range(nNumEnemyTemplateStart, nNumEnemyTemplateEnd);

                        // Wagon and slot come from the enemy index. With 2 per wagon, enemy 5 goes
                        // to wagon floor(5 / 2) = 2, slot 5 % 2 = 1, at X = 2 * 1020 plus half the
                        // screen width.
                        float fNumWagon = i / (float)nEnemyPerWagon;
                        float fEnemyPlace = 0f;
                        int nNumWagon = Mathf.FloorToInt(fNumWagon);
                        float fEnemyPosX = (nNumWagon + fEnemyPlace) * WAGON_SIZE_X + Tools.GetSuperCameraScreenWidth() * 0.5f;

                        GameObject enemyReplace = InstantiateGameObject(pEnemyRessourcesArray[nNumEnemyTemplate - nNumEnemyTemplateStart]);
                        m_enemyArray[i] = enemyReplace.AddComponent("ATT_Enemy") as ATT_Enemy;

                        sSerial += m_enemyArray[i].Init(fEnemyPosX, nNumWagon, i % nEnemyPerWagon);

                        // Appends the template as a further '#' field. InitEnemies(string) reads
                        // entries as wagon#placement#template and range-checks that third field
                        // through AreEnemyInfosValid.
                        sSerial += "#" + nNumEnemyTemplate;

                        if( i != m_nEnemyCountToInstanciate - 1 )
                        {
                            sSerial += ";";
                        }

                        // Only the simulating side, offline or server, reacts to enemies
                        // disappearing or jumping.
                        if (m_NetBehavior != NetworkBehavior.Client)
                        {
                            m_enemyArray[i].SetEnemyDisappearDelegate(new EnemyDisappearDelegate(OnEnemyDisappearDetected));
                            m_enemyArray[i].SetEnemyJumpDelegate(new EnemyJumpDelegate(OnEnemyJumpDetected));
                        }

                        // The id equals the array index, which ChangeEnemyPosition and the other
                        // id-based calls rely on.
                        m_enemyArray[i].SetId(i);
                    }

                    for( int i = 0; i < pEnemyRessourcesArray.Length; ++i )
                    {
                        pEnemyRessourcesArray[i] = null;
                    }
                    pEnemyRessourcesArray = null;
                }

            }
        }

        return sSerial;
    }

    /// <summary>
    /// Rebuilds enemies from text made by InitEnemies(). Each entry gives wagon, placement and
    /// optionally a template; when the template field is absent, the first template of the range is
    /// used.
    /// </summary>
    public void InitEnemies(string sSerial)
    {
        string[] strEnemyInfos = sSerial.Split(new string[] { ";" }, StringSplitOptions.None);

        if (m_enemyPath != null && !AreEnemyInfosValid(strEnemyInfos))
        {
            return;
        }

        // The count comes from the received text and replaces the local tuning value.
        m_nEnemyCountToInstanciate = strEnemyInfos.Length;

        if (m_enemyPath != null)
        {
            int nTemplates = m_enemyPath.Length;
            m_enemyArray = new ATT_Enemy[m_nEnemyCountToInstanciate];

            if (m_enemyArray != null)
            {
                int nNumEnemyTemplateStart = 0;
                int nNumEnemyTemplateEnd = nTemplates / 2;

                if (m_bIsAttackerInNorthArmy)
                {
                    nNumEnemyTemplateStart = nNumEnemyTemplateEnd;
                    nNumEnemyTemplateEnd = nTemplates;
                }

                GameObject[] pEnemyRessourcesArray = new GameObject[nNumEnemyTemplateEnd - nNumEnemyTemplateStart];

                for (int j = nNumEnemyTemplateStart; j < nNumEnemyTemplateEnd; ++j)
                {
                    pEnemyRessourcesArray[j - nNumEnemyTemplateStart] = Resources.Load(m_enemyPath[j]) as GameObject;
                }

                for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
                {
                    string[] strInfosForCurrentEnemy = strEnemyInfos[i].Split(new string[] { "#" }, StringSplitOptions.None);

                    int nNumEnemyTemplate = nNumEnemyTemplateStart;

                    int nNumWagon = int.Parse(strInfosForCurrentEnemy[0]);
                    int nEnemyPos = int.Parse(strInfosForCurrentEnemy[1]);

                    if (strInfosForCurrentEnemy.Length > 2)
                    {
                        nNumEnemyTemplate = int.Parse(strInfosForCurrentEnemy[2]);
                    }

                    // X is only the wagon origin. The placement within the wagon is handed to
                    // InitWithPlace.
                    float fEnemyPosX = nNumWagon * WAGON_SIZE_X + Tools.GetSuperCameraScreenWidth() * 0.5f;

                    GameObject enemyReplace = InstantiateGameObject(pEnemyRessourcesArray[nNumEnemyTemplate - nNumEnemyTemplateStart]);
                    m_enemyArray[i] = enemyReplace.AddComponent("ATT_Enemy") as ATT_Enemy;
                    m_enemyArray[i].InitWithPlace(fEnemyPosX, nNumWagon, nEnemyPos);

                    m_enemyArray[i].SetId(i);
                }

                for(int i = 0 ; i < pEnemyRessourcesArray.Length ; ++i)
                {
                    pEnemyRessourcesArray[i] = null;
                }
                pEnemyRessourcesArray = null;
            }
        }
    }

    /// <summary>
    /// Ignores negative ids, ids past the array and empty slots.
    /// </summary>
    public void ChangeEnemyPosition(int nId, int nNumWagon, int nNumPlacement, bool bServer)
    {
        if (m_enemyArray != null && nId >= 0 && m_enemyArray.Length > nId && m_enemyArray[nId] != null)
        {
            m_enemyArray[nId].ChangeWagon(nNumWagon, nNumPlacement, bServer);
        }
    }

    /// <summary>
    /// Does nothing until InitStuff has created the enemy controller.
    /// </summary>
    public void LaunchEnemy(float fX, int nNumWagon, int nNumPlacement)
    {
        if (m_enemyActions != null)
        {
            m_enemyActions.LaunchEnemy(fX, nNumWagon, nNumPlacement);
        }
    }

    /// <summary>
    /// Builds the enemy controller, arrows, wheels, obstacles, mini-map marker and machinist, then
    /// runs base.Init() and lifts the bullet icons. m_player must already exist, because several
    /// steps read its collision X.
    /// </summary>
    public void InitStuff()
    {
        // Instancie le controller des ennemis
        if (m_enemyArray != null)
        {
            bool bIsMyEnnemy = false;
            bool bIsOnline = false;

            if (m_NetBehavior != NetworkBehavior.None)
            {
                bIsOnline = true;
                GameSingleton gameSingleton = GameSingleton.Instance;

                bool bIsServerNorth = (gameSingleton.gameContext.m_TrainInfo.AttackerSide == gameSingleton.gameContext.m_NetInfo.GetServerSide());
                // Same rule as m_bIsPlayerAttacker in Init: true on the side that drives the
                // attacker.
                bIsMyEnnemy = (bIsServerNorth == (m_NetBehavior == NetworkBehavior.Server));
            }
            
            // Only an offline game with an AI defender uses the AI enemy controller. Every other
            // case builds the human controller.
            if( m_defenderCtrl == GAME_CONTROLLER.GC_AI && !bIsOnline)
            {
                float fPlayerPos = m_player.GetCollisionX();
                m_enemyActions = new ATT_EnemyAIController(m_enemyArray, fPlayerPos);
            }
            else
            {
                // Arrows are created offline, or online only on the side that does not drive the
                // attacker.
                if(!bIsMyEnnemy || !bIsOnline)
                {
                    // Instancie les flèches
                    if (m_arrowTemplate != null)
                    {
                        m_arrowArray = new GameObject[m_nArrowCount];

                        for (int i = 0; i < m_nArrowCount; ++i)
                        {
                            m_arrowArray[i] = InstantiateGameObject(m_arrowTemplate);
                        }

                        // The slot flags cover each wagon after wagon 0 times the per-wagon cap.
                        // For example, 4 wagons with a cap of 4 give 16 flags.
                        int nArrowArrayMax = GetWagonCount() * m_nEnemyByWagonMax;
                        m_bUsedArrowArray = new bool[nArrowArrayMax];

                        for (int i = 0; i < nArrowArrayMax; ++i)
                        {
                            m_bUsedArrowArray[i] = false;
                        }
                    }
                }

                // Human
                bool bUseMouse = (m_defenderCtrl == GAME_CONTROLLER.GC_P1_MOUSE);
                m_enemyActions = new ATT_EnemyHumanController(m_enemyArray, m_player.GetCollisionX(), m_arrowArray, bUseMouse);
            }


            // Check Obstacles
            if (m_enemyActions != null)
            {
                m_enemyActions.SetObstacleDelegate(new ObstacleDelegate(OnObstacleDetected));
            }
        }


        // Instancie les roues
        if (m_wheelTemplates != null && m_wheelTemplates.Length == 2)
        {
            m_wheelLoco = InstantiateGameObject(m_wheelTemplates[0]);

            m_wheelWagonArray = new GameObject[m_AttConfig.m_nWheelWagonCount];
            for( int i = 0; i < m_AttConfig.m_nWheelWagonCount; ++i )
            {
                m_wheelWagonArray[i] = InstantiateGameObject(m_wheelTemplates[1]);
            }
        }

        // Instancie les obstacles
        if (m_obstaclesTemplate != null)
        {
            m_obstacleArray = new ATT_Obstacle[m_nObstacleCountToInstanciate];

            for (int i = 0; i < m_nObstacleCountToInstanciate; ++i)
            {
				GameObject itemReplace = InstantiateGameObject(m_obstaclesTemplate);
                m_obstacleArray[i] = itemReplace.AddComponent("ATT_Obstacle") as ATT_Obstacle;
                
                // Clients pass no detection callback, so obstacle hits are resolved only where the
                // game is simulated.
                if(m_NetBehavior == NetworkBehavior.Client)
                {
                    m_obstacleArray[i].Init(m_player.GetCollisionX(), null);
                }
                else
                {
                    m_obstacleArray[i].Init(m_player.GetCollisionX(), new ObstacleDelegate(OnObstacleDetected));
                }

                // Each obstacle's index here is the id that LaunchObstacle and UpdateObstaclePos
                // accept.
                m_obstacleArray[i].SetNetworkInfos(this, i);
            }
        }

        // Init du soldat dans le mini train
        if(m_miniPlayerSprites != null)
        {
            m_miniPlayerSprites.PlayAnim(m_bIsAttackerInNorthArmy ? "MiniHero_N" : "MiniHero_S");

            // Read only while still 0, so a later InitStuff keeps the first recorded start.
            if( m_fMiniPlayerStartPosX == 0)
            {
                m_fMiniPlayerStartPosX = m_miniPlayerSprites.transform.localPosition.x;
            }
        }

        // Init du sifflet de la loco
        m_hornLastPlayTime = Time.time;

        // A spawned machinist replaces any SuperSprite assigned in the inspector.
        if (m_machinistPrefab != null)
        {
            GameObject pMachinist = InstantiateGameObject(m_machinistPrefab);
            m_machinistSprites = pMachinist.GetComponent<SuperSprite>();
            pMachinist = null;
        }

		// base.Init() is called here in InitStuff, not from the Init override.
		base.Init();

		// Lifts every bullet icon by 70 units. The loop expects m_bulletArray to hold at least
		// m_nBulletCountToInstanciate entries by now.
		for(int i = 0 ; i < m_nBulletCountToInstanciate ; ++i)
		{
			Vector3 v3BulletPos = m_bulletArray[i].transform.localPosition;
			v3BulletPos.y += 70.0f;
			m_bulletArray[i].transform.localPosition = v3BulletPos;
		}

		if(m_bulletLeft != null)
		{
			Vector3 v3BulletPos = m_bulletLeft.transform.localPosition;
			v3BulletPos.y += 70.0f;
			m_bulletLeft.transform.localPosition = v3BulletPos;
		}
    }

    /// <summary>
    /// Tears down the player and its controller first and resets speed. It then destroys wagons,
    /// wheels, enemies, arrows, obstacles and the machinist, and clears template and audio
    /// references before base.Destroy().
    /// </summary>
    protected override void Destroy()
    {

        if (m_player != null)
        {
            m_player.Destroy();
            DestroyObject(m_player.gameObject);
            m_player = null;
            if (m_playerActions != null)
            {
                m_playerActions.Destroy();
                m_playerActions = null;
            }
        }

        // Restores the unscaled background speeds while the enemy and obstacle arrays that
        // SetSpeedCoef walks still exist.
        SetSpeedCoef(1.0f);

        if (m_wagonArray != null)
        {
            for (int i = 0; i < m_wagonArray.Length; ++i)
            {
                if (m_wagonArray[i] != null)
                {
                    m_wagonArray[i].Destroy();
                    DestroyObject(m_wagonArray[i].gameObject);
                    m_wagonArray[i] = null;
                }
            }

            m_wagonArray = null;
        }

        if (m_wheelLoco != null)
        {
            DestroyObject(m_wheelLoco);
            m_wheelLoco = null;
        }

        if (m_wheelWagonArray != null)
        {
            // Loops over the configured wheel count, so the pool must hold that many objects.
            for (int i = 0; i < m_AttConfig.m_nWheelWagonCount; ++i)
            {
                DestroyObject(m_wheelWagonArray[i].gameObject);
                m_wheelWagonArray[i] = null;
            }

            m_wheelWagonArray = null;
        }

        if (m_enemyArray != null)
        {
            for (int i = 0; i < m_enemyArray.Length; ++i)
            {
                if (m_enemyArray[i] != null)
                {
                    m_enemyArray[i].Destroy();
                    DestroyObject(m_enemyArray[i].gameObject);
                    m_enemyArray[i] = null;
                }
            }

            m_enemyArray = null;
        }

        if (m_arrowArray != null)
        {
            for (int i = 0; i < m_arrowArray.Length; ++i)
            {
                if (m_arrowArray[i] != null)
                {
                    DestroyObject(m_arrowArray[i].gameObject);
                    m_arrowArray[i] = null;
                }
            }
            m_arrowArray = null;
        }

        if (m_obstacleArray != null)
        {
            for (int i = 0; i < m_obstacleArray.Length; ++i)
            {
                if (m_obstacleArray[i] != null)
                {
                    GameObject.Destroy(m_obstacleArray[i].gameObject);
                    m_obstacleArray[i] = null;
                }
            }
            m_obstacleArray = null;
        }

        if (m_machinistSprites != null)
        {
            Debug.Log("OnMachinist Destroy");
            GameObject.Destroy(m_machinistSprites.gameObject);
            m_machinistSprites = null;
        }
        m_machinistPrefab = null;

        if (m_animateBkgArray != null)
        {
            for (int i = 0; i < m_animateBkgArray.Length; ++i)
            {
                m_animateBkgArray[i] = null;
            }
            m_animateBkgArray = null;
        }

        if (m_wagonTemplates != null)
        {
            for (int i = 0; i < m_wagonTemplates.Length; ++i)
            {
                m_wagonTemplates[i] = null;
            }
            m_wagonTemplates = null;
        }

        if (m_wheelTemplates != null)
        {
            for (int i = 0; i < m_wheelTemplates.Length; ++i)
            {
                m_wheelTemplates[i] = null;
            }
            m_wheelTemplates = null;
        }

        if (m_smokeWheelsSpritesArray != null)
        {
            for (int i = 0; i < m_smokeWheelsSpritesArray.Length; ++i)
            {
                m_smokeWheelsSpritesArray[i] = null;
            }
        }
        m_smokeWheelsSpritesArray = null;
        m_smokeChimneySprites = null;
        m_obstaclesTemplate = null;
        m_arrowTemplate = null;
        m_miniTrainObj = null;
        m_miniPlayerSprites = null;
        m_runAudioSrc = null;
        m_locoAudioSrc = null;
        m_windAudioSrc = null;
        m_wheelAudioSrc = null;
        m_hornAudioSrc = null;

        base.Destroy();
    }

    //	Monobehaviour function -> to see in Unity documentation
    override protected void Update()
    {
        // Decorations follow the train even before the network gate below, while the game is still
        // waiting to start.
        UpdateWheelsAndSmoke();

        bool bIsOnline = false;

        // A client sends its ready message every frame until it is initialized. Once initialized,
        // it runs with bIsOnline true, meaning it neither moves the train nor runs enemy logic
        // itself. Nothing below, base.Update() included, runs until both network flags are set.
        if (m_bNetInitialized == false || m_NetBehavior == NetworkBehavior.Client || m_bNetTrainReady == false)
        {
            if (m_NetBehavior == NetworkBehavior.Client)
            {
                if (m_bNetInitialized == false)
                {
                    m_NetInterface.SendServeurImReady();
                }
                else
                {
                    bIsOnline = true;
                }
            }

            if (m_bNetInitialized == false || m_bNetTrainReady == false)
            {
                return;
            }
        }
       
        // On n'attaque que s'il y  a un wagon
        if (m_wagonArray != null && m_wagonArray.Length > 1)
        {
            // X of wagon 0 and the player's fixed screen X. The round is won when the first drops
            // below the second.
            float fWagonStartX = m_wagonArray[0].GetX();
            float playerPosX = Tools.GetSuperCameraScreenWidth() * 0.5f;

            float fPlayerPosY = m_player.GetY();

            switch (m_nState)
            {
                case GAME_STATE.GS_NONE:
                    break;
                case GAME_STATE.GS_STARTING:
                    // Arrows stay hidden during the start phase.
                    if (m_arrowArray != null)
                    {
                        for (int i = 0; i < m_nArrowCount; ++i)
                        {
                            m_arrowArray[i].SetActiveRecursively(false);
                        }
                    }
                    break;
                case GAME_STATE.GS_SETTINGS:
                    break;
                case GAME_STATE.GS_PLAYING:
                    {
						m_bUseHitCursorOnGui = false;
						
                        // Only the simulating side advances the train. A client receives positions
                        // through MoveTrain(float, float).
                        if (bIsOnline == false)
                        {
                            MoveTrain();
                        }

                        Vector2 v2NearEnemyPos = Vector2.zero;

                        if (bIsOnline == false)
                        {
                            if (m_enemyActions != null)
                            {
                                m_enemyActions.UpdatePlayerSpeed(m_fPlayerSpeed);
                                m_enemyActions.UpdatePlayerPosY(fPlayerPosY);
                                m_enemyActions.UpdateActions(bIsOnline);

                                // The nearest enemy position feeds the player controller below. It
                                // stays zero on a client.
                                v2NearEnemyPos = m_enemyActions.GetNearEnemyPos();
                            }
                        }

                        // A client defender still updates its arrows locally.
                        if(bIsOnline == true && m_bIsPlayerAttacker == false)
                        {
                            ATT_EnemyHumanController enemyHumanCtrl = m_enemyActions as ATT_EnemyHumanController;

                            if(enemyHumanCtrl != null)
                            {
                                enemyHumanCtrl.UpdateArrows();
                            }
                        }

                        if (m_playerActions != null)
                        {
                            m_playerActions.SetEnemyPos(v2NearEnemyPos);
                            m_playerActions.UpdateActions();
                        }


                        // Win test: with wagon 0 at X 470 and the player at 480, GS_WIN is set and
                        // the win sound plays. ChangeState returns early on a client, so only the
                        // server or an offline game records the win.
                        if (m_wagonArray != null && fWagonStartX < playerPosX)
                        {
                            ChangeState(GAME_STATE.GS_WIN);

                            PlaySfx((int)GAME_SOUNDS.GS_WIN);
                        }
                    }
                    break;
                case GAME_STATE.GS_WIN:
                    break;
                case GAME_STATE.GS_LOSE:
                    {
                        // Once quit is pressed, the losing scene stops updating.
                        if (m_bQuitPressed)
                            break;

                        // After a loss the train keeps moving, while enemies and the falling
                        // player finish their animations.
                        if (bIsOnline == false)
                        {
                            MoveTrain();
                        }

                        if (m_enemyActions != null)
                        {
                            m_enemyActions.UpdatePlayerSpeed(m_fPlayerSpeed);
                            m_enemyActions.UpdatePlayerPosY(fPlayerPosY);
                            m_enemyActions.UpdateBasicActions(bIsOnline);
                        }

                        if (m_playerActions != null)
                        {
                            m_playerActions.UpdateForFall();
                            m_playerActions.EndOfAnimationActions();
                        }
                    }
                    break;

                case GAME_STATE.GS_PAUSE:
                    break;
                    
                case GAME_STATE.GS_QUIT:
                    break;
            }


            // Obstacles are checked only while playing and while wagon 0 is more than half a wagon
            // past the player.
            bool bCheckObstaclesPositions = (m_nState == GAME_STATE.GS_PLAYING && fWagonStartX > playerPosX + WAGON_SIZE_X * 0.5f);
            // Set for an AI attacker, or for a human on hard difficulty.
            bool bCheckObstaclesPos = (!m_bIsAttackerHumanPlayer || m_nPlayerDifficulty == GAME_DIFFICULTY.GD_HARD);

            // Obstacles are simulated only offline or on the server.
            if(bIsOnline == false)
            {
                for (int i = 0; i < m_nObstacleCountToInstanciate; ++i)
                {
                    m_obstacleArray[i].UpdateObstacle(bCheckObstaclesPositions && !bIsOnline, m_fPlayerSpeed, bCheckObstaclesPos);
                    
                    // An AI attacker is told about active obstacles. When several are active, the
                    // last one in the array is what it keeps this frame.
                    if(m_attackerCtrl == GAME_CONTROLLER.GC_AI && m_playerActions != null &&  m_obstacleArray[i].IsActivated())
                    {
                        m_playerActions.SetObstaclePosX(m_obstacleArray[i].GetX());

                        m_playerActions.SetObstacleType(m_obstacleArray[i].GetObstacleType());
                    }
                }
            }



            // Progress goes from 0 to 1 as wagon 0 nears the player. With 5 wagons and a half
            // width of 480, width = 5100 - 480 = 4620. Wagon 0 at 5070 gives (4620 - 5070 + 480) /
            // 4620 ≈ 0.006, and wagon 0 at 480 gives exactly 1, the win point.
            float fTrainRelWidth = m_wagonArray.Length * WAGON_SIZE_X - playerPosX;
            float fPlayerProgress = (fTrainRelWidth - fWagonStartX + playerPosX) / fTrainRelWidth;

            if (m_miniPlayerSprites != null && m_miniTrainObj != null && m_wagonArray != null)
            {
                Vector3 v3MiniPlayerPos = m_miniPlayerSprites.transform.localPosition;
                // The marker slides from its start to 50 units left of the mini train.
                v3MiniPlayerPos.x = Mathf.Lerp(m_fMiniPlayerStartPosX, m_miniTrainObj.transform.localPosition.x - 50 , fPlayerProgress);
                m_miniPlayerSprites.transform.localPosition = v3MiniPlayerPos;
            }

            // Update du volume de la loco
            if (m_locoAudioSrc != null)
            {
                // The locomotive gets louder as the player closes in.
                m_locoAudioSrc.volume = fPlayerProgress * m_fMaxSfxVolume;
            }

            // Test joue le sifflet de la loco
            if(m_hornAudioSrc != null && fPlayerProgress < 0.8f * m_fMaxSfxVolume && Time.time > m_hornLastPlayTime + m_hornLastPlayDelay)
            {
                m_hornAudioSrc.volume = fPlayerProgress * m_fMaxSfxVolume;
                m_hornAudioSrc.Play();

                m_hornLastPlayTime = Time.time;
                // The next horn waits a random 5 to 10 seconds.
                m_hornLastPlayDelay = UnityEngine.Random.Range(5f, 10f);
            }
            
            // Runs every frame past the gate, on a client as well.
            UpdateWarning();
        }

        base.Update();
    }

    /// <summary>
    /// Places the machinist, chimney smoke, wheel smoke and front wheel at offsets from wagon 0,
    /// then spreads the wagon wheel pool over the visible wagons. Each part is skipped while
    /// m_wagonArray is null.
    /// </summary>
    public void UpdateWheelsAndSmoke()
    {
        if (m_machinistSprites != null && m_wagonArray != null)
        {
            Vector3 v3MachinistPos = m_machinistSprites.transform.localPosition;
            v3MachinistPos.x = m_wagonArray[0].GetX() + m_AttConfig.vMachinistOffset.x;
            v3MachinistPos.y = m_wagonArray[0].GetY() + m_AttConfig.vMachinistOffset.y;
            m_machinistSprites.transform.localPosition = v3MachinistPos;
        }


        bool bIsTrain = m_wagonArray != null;


        if (m_smokeChimneySprites != null)
        {
            m_smokeChimneySprites.gameObject.SetActiveRecursively(bIsTrain);

            if (bIsTrain)
            {
                Vector3 v3SmokeChimneyPos = m_smokeChimneySprites.transform.localPosition;
                // Fixed chimney offset from wagon 0: 420 left and 50 down.
                v3SmokeChimneyPos.x = m_wagonArray[0].GetX() - 420;
                v3SmokeChimneyPos.y = m_wagonArray[0].GetY() - 50;
                m_smokeChimneySprites.transform.localPosition = v3SmokeChimneyPos;
            }

        }

        if (m_smokeWheelsSpritesArray != null)
        {
            for (int i = 0; i < m_smokeWheelsSpritesArray.Length; i++)
            {
                if (m_smokeWheelsSpritesArray[i] != null)
                {
                    m_smokeWheelsSpritesArray[i].gameObject.SetActiveRecursively(bIsTrain);

                    if (bIsTrain)
                    {
						SuperSprite wheelsSprites = m_smokeWheelsSpritesArray[i].GetComponent<SuperSprite>();
						// A wheel-smoke object without a SuperSprite, or without a matching
						// m_LocoSmokeWheelsArray entry, is hidden.
						if (wheelsSprites != null && m_AttConfig.m_LocoSmokeWheelsArray.Length > i)
						{
							Vector3 v3SmokeWheelPos = m_smokeWheelsSpritesArray[i].transform.localPosition;

							v3SmokeWheelPos.x = m_wagonArray[0].GetX() + (m_AttConfig.m_LocoSmokeWheelsArray[i].x);
							v3SmokeWheelPos.y = m_wagonArray[0].GetY() + (m_AttConfig.m_LocoSmokeWheelsArray[i].y);

							m_smokeWheelsSpritesArray[i].transform.localPosition = v3SmokeWheelPos;
						}
						else
						{
							m_smokeWheelsSpritesArray[i].gameObject.SetActiveRecursively(false);
						}
					}
                }
            }
        }


        if( m_wheelLoco != null && m_wagonArray != null)
        {
            Vector3 v3LocoWheelPos = m_wheelLoco.transform.localPosition;

            float fWagonDeltaY = m_wagonArray[0].GetDeltaY();

            // Wheels shift against the wagon bob. A delta Y of 10 moves them 20 left and 30 down.
            v3LocoWheelPos.x = m_wagonArray[0].GetX() + (m_AttConfig.m_LocoWheels.x) - 2.0f * fWagonDeltaY;
            v3LocoWheelPos.y = m_wagonArray[0].GetY() + (m_AttConfig.m_LocoWheels.y) - 3.0f * fWagonDeltaY;

            m_wheelLoco.transform.localPosition = v3LocoWheelPos;
        }
        

        // Fills the pool starting at GetWagon(0) and skips wagons whose X is more than 50 units
        // past the left edge. Each kept wagon takes one wheel per configured position until the
        // pool runs out. For example, with 6 wheels, 2 positions and 2 wagons on screen, 4 wheels
        // go on those wagons.
        if( m_wheelWagonArray != null && m_wagonArray != null)
        {
            float fHalfScreenWidth = Tools.GetSuperCameraScreenWidth() * 0.5f;
            int nCurrWheelPos = 0;
            int nWagonCount = this.GetWagonCount();

            for( int i = 0; i < nWagonCount; ++i)
            {
                ATT_Wagon wagon = GetWagon(i);
                
                if( wagon != null )
                {
                    float fWagonPosX = wagon.GetX();
                    float fWagonPosY = wagon.GetY();
                    float fWagonDeltaY = wagon.GetDeltaY();

                    if (fWagonPosX > -fHalfScreenWidth - 50)
                    {
                        Vector3 wheelPos = m_wheelWagonArray[nCurrWheelPos].transform.localPosition;

                        for (int j = 0; j < m_AttConfig.m_WheelPosInWagonArray.Length; ++j)
                        {
                            wheelPos.x = fWagonPosX + (m_AttConfig.m_WheelPosInWagonArray[j].x) - 2.0f * fWagonDeltaY;
                            wheelPos.y = fWagonPosY + (m_AttConfig.m_WheelPosInWagonArray[j].y) - 3.0f * fWagonDeltaY;

                            m_wheelWagonArray[nCurrWheelPos].SetActiveRecursively(true);
                            m_wheelWagonArray[nCurrWheelPos++].transform.localPosition = wheelPos;

                            if (nCurrWheelPos == m_AttConfig.m_nWheelWagonCount)
                                break;
                        }

                        if(nCurrWheelPos == m_AttConfig.m_nWheelWagonCount)
                            break;
                    }
                }
            }

            // When the pool is not used up, the next wheel goes to wagon 0's first wheel position
            // and the rest are hidden. Continuing the example, wheel 5 sits on wagon 0 and wheel 6
            // is hidden.
            if (nCurrWheelPos != m_AttConfig.m_nWheelWagonCount)
            {
                Vector3 wheelPos = m_wheelWagonArray[nCurrWheelPos].transform.localPosition;

                float fWagonDeltaY = m_wagonArray[0].GetDeltaY();

                wheelPos.x = m_wagonArray[0].GetX() + (m_AttConfig.m_WheelPosInWagonArray[0].x) - 2.0f * fWagonDeltaY;
                wheelPos.y = m_wagonArray[0].GetY() + (m_AttConfig.m_WheelPosInWagonArray[0].y) - 3.0f * fWagonDeltaY;
                m_wheelWagonArray[nCurrWheelPos++].transform.localPosition = wheelPos;

                for (int i = nCurrWheelPos; i < m_AttConfig.m_nWheelWagonCount; ++i)
                {
                    m_wheelWagonArray[i].SetActiveRecursively(false);
                }
            }
        }
    }

    /// <summary>
    /// Goes through the network-aware form without forcing.
    /// </summary>
    public override void ChangeState(GAME_STATE state)
    {
        ChangeState(state, false);
    }

    /// <summary>
    /// A client ignores state changes unless forced, so its state follows the server, and the
    /// server sends each new state before applying it. Win records a completed attack and raises
    /// the machinist's hands, lose records a defeat, and quit records the train scene as origin.
    /// </summary>
    public void ChangeState(GAME_STATE state, bool bForceChange)
    {
        if (m_NetBehavior == NetworkBehavior.Client && !bForceChange)
        {
            return;
        }

        if (m_NetBehavior == NetworkBehavior.Server)
        {
            m_NetInterface.ChangeState((int)state);
        }


        base.ChangeState(state);
        switch (state)
        {
            case GAME_STATE.GS_WIN:
                GameSingleton.Instance.gameContext.m_TrainInfo.Tr = TrainResult.TR_Att_Complete;

                if (m_machinistSprites != null)
                {
                    m_machinistSprites.PlayAnim("HandsUp");
                }

                if (m_playerActions != null)
                {
                    m_playerActions.Action(ATT_PlayerActions.PLAYER_ACTION.PA_WIN);
                }
                break;

            case GAME_STATE.GS_LOSE:
                GameSingleton.Instance.gameContext.m_TrainInfo.Tr = TrainResult.TR_Att_Defeat;
                break;

            case GAME_STATE.GS_QUIT:
                GameSingleton.Instance.gameContext.m_FromScene = SceneFrom.From_Train;
                break;
        }
    }

    /// <summary>
    /// Plays the animation, then reparents the machinist under the main camera.
    /// </summary>
    public void PlayMachinistAnim(string sAnim)
    {
        m_machinistSprites.PlayAnim(sAnim);
		
		Tools.SetParentCamera(m_machinistSprites.gameObject, m_MainCamera.gameObject);
    }

    /// <summary>
    /// Registers 17 tuning entries. Their order defines indices 0..16 in UpdateGameTuning and
    /// SaveGameTuning, so adding one means changing all three methods and the GameTuning size.
    /// </summary>
    protected override void InitGameTuning()
    {
        ATT_Params originalParams = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, (m_attackerCtrl != GAME_CONTROLLER.GC_AI)) as ATT_Params;
        ATT_Params actualParams = m_params as ATT_Params;
        ATT_Params minParams = m_settings.m_minParams as ATT_Params;
        ATT_Params maxParams = m_settings.m_maxParams as ATT_Params;

        m_gameTuning = new GameTuning(17);

        m_gameTuning.AddVariable("Heart Lifes", originalParams.m_nHeartLifeCount, actualParams.m_nHeartLifeCount, minParams.m_nHeartLifeCount, maxParams.m_nHeartLifeCount, TuningVariable.VAR_TYPE.VT_INT);
        m_gameTuning.AddVariable("Player Shoot Delay", originalParams.m_fPlayerShootDelay, actualParams.m_fPlayerShootDelay, minParams.m_fPlayerShootDelay, maxParams.m_fPlayerShootDelay);
        m_gameTuning.AddVariable("AI Shoot Range", originalParams.m_fAiShootRange, actualParams.m_fAiShootRange, minParams.m_fAiShootRange, maxParams.m_fAiShootRange);
        m_gameTuning.AddVariable("AI Shoot Delay", originalParams.m_fAiShootDelay, actualParams.m_fAiShootDelay, minParams.m_fAiShootDelay, maxParams.m_fAiShootDelay);
        m_gameTuning.AddVariable("AI Shoot Random", originalParams.m_fAiShootRandom, actualParams.m_fAiShootRandom, minParams.m_fAiShootRandom, maxParams.m_fAiShootRandom);
        m_gameTuning.AddVariable("AI Jump Range", originalParams.m_fAiJumpRange, actualParams.m_fAiJumpRange, minParams.m_fAiJumpRange, maxParams.m_fAiJumpRange);
        m_gameTuning.AddVariable("Enemy Count", originalParams.m_nEnemyCount, actualParams.m_nEnemyCount, minParams.m_nEnemyCount, maxParams.m_nEnemyCount, TuningVariable.VAR_TYPE.VT_INT);
        m_gameTuning.AddVariable("Enemy By Wagon Max", originalParams.m_nEnemyByWagonMax, actualParams.m_nEnemyByWagonMax, minParams.m_nEnemyByWagonMax, maxParams.m_nEnemyByWagonMax, TuningVariable.VAR_TYPE.VT_INT);
        m_gameTuning.AddVariable("Enemy Idle Delay Min", originalParams.m_fEnemyIdleDelayMin, actualParams.m_fEnemyIdleDelayMin, minParams.m_fEnemyIdleDelayMin, maxParams.m_fEnemyIdleDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
        m_gameTuning.AddVariable("Max", originalParams.m_fEnemyIdleDelayMax, actualParams.m_fEnemyIdleDelayMax, minParams.m_fEnemyIdleDelayMax, maxParams.m_fEnemyIdleDelayMax);
        m_gameTuning.AddVariable("Player Bullet Count", originalParams.m_nBulletCount, actualParams.m_nBulletCount, minParams.m_nBulletCount, maxParams.m_nBulletCount, TuningVariable.VAR_TYPE.VT_INT);
        m_gameTuning.AddVariable("Bullet Reload Time", originalParams.m_fBulletReloadTime, actualParams.m_fBulletReloadTime, minParams.m_fBulletReloadTime, maxParams.m_fBulletReloadTime);
        m_gameTuning.AddVariable("Wagon Count", originalParams.m_nWagonCount, actualParams.m_nWagonCount, minParams.m_nWagonCount, maxParams.m_nWagonCount, TuningVariable.VAR_TYPE.VT_INT);
        m_gameTuning.AddVariable("Obstacle Time Min", originalParams.m_fObstacleMinTime, actualParams.m_fObstacleMinTime, minParams.m_fObstacleMinTime, maxParams.m_fObstacleMinTime, TuningVariable.VAR_TYPE.VT_FLOAT, true);
        m_gameTuning.AddVariable("Max", originalParams.m_fObstacleMaxTime, actualParams.m_fObstacleMaxTime, minParams.m_fObstacleMaxTime, maxParams.m_fObstacleMaxTime);
        m_gameTuning.AddVariable("Train Speed Ratio", originalParams.m_fTrainSpeedRatio, actualParams.m_fTrainSpeedRatio, minParams.m_fTrainSpeedRatio, maxParams.m_fTrainSpeedRatio);
        m_gameTuning.AddVariable("Horse Speed Ratio", originalParams.m_fHorseSpeedRatio, actualParams.m_fHorseSpeedRatio, minParams.m_fHorseSpeedRatio, maxParams.m_fHorseSpeedRatio);
    }

    protected override void UpdateGameTuning()
    {
        ATT_Params originalParams = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, (m_attackerCtrl != GAME_CONTROLLER.GC_AI)) as ATT_Params;
        ATT_Params actualParams = m_params as ATT_Params;

        // Index n must be the nth AddVariable in InitGameTuning.
        m_gameTuning.SetValue(0, originalParams.m_nHeartLifeCount, actualParams.m_nHeartLifeCount);
        m_gameTuning.SetValue(1, originalParams.m_fPlayerShootDelay, actualParams.m_fPlayerShootDelay);
        m_gameTuning.SetValue(2, originalParams.m_fAiShootRange, actualParams.m_fAiShootRange);
        m_gameTuning.SetValue(3, originalParams.m_fAiShootDelay, actualParams.m_fAiShootDelay);
        m_gameTuning.SetValue(4, originalParams.m_fAiShootRandom, actualParams.m_fAiShootRandom);
        m_gameTuning.SetValue(5, originalParams.m_fAiJumpRange, actualParams.m_fAiJumpRange);
        m_gameTuning.SetValue(6, originalParams.m_nEnemyCount, actualParams.m_nEnemyCount);
        m_gameTuning.SetValue(7, originalParams.m_nEnemyByWagonMax, actualParams.m_nEnemyByWagonMax);
        m_gameTuning.SetValue(8, originalParams.m_fEnemyIdleDelayMin, actualParams.m_fEnemyIdleDelayMin);
        m_gameTuning.SetValue(9, originalParams.m_fEnemyIdleDelayMax, actualParams.m_fEnemyIdleDelayMax);
        m_gameTuning.SetValue(10, originalParams.m_nBulletCount, actualParams.m_nBulletCount);
        m_gameTuning.SetValue(11, originalParams.m_fBulletReloadTime, actualParams.m_fBulletReloadTime);
        m_gameTuning.SetValue(12, originalParams.m_nWagonCount, actualParams.m_nWagonCount);
        m_gameTuning.SetValue(13, originalParams.m_fObstacleMinTime, actualParams.m_fObstacleMinTime);
        m_gameTuning.SetValue(14, originalParams.m_fObstacleMaxTime, actualParams.m_fObstacleMaxTime);
        m_gameTuning.SetValue(15, originalParams.m_fTrainSpeedRatio, actualParams.m_fTrainSpeedRatio);
        m_gameTuning.SetValue(16, originalParams.m_fHorseSpeedRatio, actualParams.m_fHorseSpeedRatio);
    }

    /// <summary>
    /// Writes the tuned values into the live params, then pushes them into the counts and statics.
    /// </summary>
    protected override void SaveGameTuning()
    {
        ATT_Params actualParams = m_params as ATT_Params;

        actualParams.m_nHeartLifeCount = m_gameTuning.GetValueInt(0);
        actualParams.m_fPlayerShootDelay = m_gameTuning.GetValue(1);
        actualParams.m_fAiShootRange = m_gameTuning.GetValue(2);
        actualParams.m_fAiShootDelay = m_gameTuning.GetValue(3);
        actualParams.m_fAiShootRandom = m_gameTuning.GetValue(4);
        actualParams.m_fAiJumpRange = m_gameTuning.GetValue(5);
        actualParams.m_nEnemyCount = m_gameTuning.GetValueInt(6);
        actualParams.m_nEnemyByWagonMax = m_gameTuning.GetValueInt(7);
        actualParams.m_fEnemyIdleDelayMin = m_gameTuning.GetValue(8);
        actualParams.m_fEnemyIdleDelayMax = m_gameTuning.GetValue(9);
        actualParams.m_nBulletCount = m_gameTuning.GetValueInt(10);
        actualParams.m_fBulletReloadTime = m_gameTuning.GetValue(11);
        actualParams.m_nWagonCount = m_gameTuning.GetValueInt(12);
        actualParams.m_fObstacleMinTime = m_gameTuning.GetValue(13);
        actualParams.m_fObstacleMaxTime = m_gameTuning.GetValue(14);
        actualParams.m_fTrainSpeedRatio = m_gameTuning.GetValue(15);
        actualParams.m_fHorseSpeedRatio = m_gameTuning.GetValue(16);

        UpdateCountToInstantiate();
    }

    /// <summary>
    /// The new counts are read the next time wagons, enemies and hearts are built. Objects that
    /// already exist are not resized.
    /// </summary>
    protected override void UpdateCountToInstantiate()
    {
        ATT_Params actualParams = m_params as ATT_Params;

        m_nHeartLifeCountToInstanciate = actualParams.m_nHeartLifeCount;
        m_nEnemyByWagonMax = actualParams.m_nEnemyByWagonMax;
        m_fEnemyIdleDelayMin = actualParams.m_fEnemyIdleDelayMin;
        m_fEnemyIdleDelayMax = actualParams.m_fEnemyIdleDelayMax;
        m_nEnemyCount = actualParams.m_nEnemyCount;
        m_nEnemyCountToInstanciate = actualParams.m_nEnemyCount;
        m_nBulletCount = actualParams.m_nBulletCount;
        m_nBulletCountToInstanciate = actualParams.m_nBulletCount;
        m_nWagonCountToInstanciate = actualParams.m_nWagonCount;
    }

    protected override string GetExplicationText()
    {
        string sText = "=== ATTAQUE DU TRAIN ===\n\n";
        sText	 += "Objectif : Rattraper la locomotive pour arreter le train !\n\n";
        sText	 += "Commandes 'Attaquant' :\n";
        sText	 += " - Cliquer sur le cheval pour se baisser face a une branche d'arbre\n";
        sText	 += " - Emmener le cheval vers le haut pour sauter les obstacles\n";
        sText	 += " - Cliquer sur un ennemi pour le tuer\n\n";
        sText    += "Commandes 'Defenseur' :\n";
        sText    += " - Cliquer sur une fleche bleue pour faire apparaitre un defenseur\n";

        return sText;
    }

    /// <summary>
    /// Offline, the base heart update runs only for a human attacker. The server runs it and sends
    /// the count to the client, while a client does nothing here. In both other cases the player's
    /// own count is synced too.
    /// </summary>
    protected override void UpdateHeartLifes()
    {
        switch(m_NetBehavior)
        {
            case NetworkBehavior.None:
                if (m_bIsAttackerHumanPlayer)
                {
                    base.UpdateHeartLifes();
                }

                if (m_player != null)
                {
                    m_player.SetHeartLifeCount(m_nHeartLifeCountToInstanciate);
                }
                break;
            case NetworkBehavior.Server:
                base.UpdateHeartLifes();

                m_NetInterface.SetLifeCount(m_nHeartLifeCountToInstanciate);

                if (m_player != null)
                {
                    m_player.SetHeartLifeCount(m_nHeartLifeCountToInstanciate);
                }
                break;
        }
        
    }

    /// <summary>
    /// Counts from the far end of the array. With 5 wagons, GetWagon(0) returns m_wagonArray[4] and
    /// GetWagon(3) returns m_wagonArray[1]. Out-of-range numbers return null.
    /// </summary>
    public ATT_Wagon GetWagon(int nNumWagon)
    {
        if (nNumWagon >= 0 && nNumWagon < m_nWagonCountToInstanciate && m_wagonArray != null)
        {
            int nWagonToCheck = m_nWagonCountToInstanciate - nNumWagon - 1;

            if (nWagonToCheck >= 0 && nWagonToCheck < m_wagonArray.Length)
            {
                return m_wagonArray[nWagonToCheck];
            }
        }
        return null;
    }

    /// <summary>
    /// Excludes wagon 0, so loops that run i below this value through GetWagon never reach
    /// m_wagonArray[0].
    /// </summary>
    public int GetWagonCount()
    {
        return m_nWagonCountToInstanciate - 1;
    }

	/// <summary>
	/// Shared X = m_fTrainInitialPosX + relative speed * elapsed time. For example, starting at 0
	/// with relative speed 200, X is 500 after 2.5 s. The optional bob |cos(Time.time)| * 10 stays
	/// between 0 and 10, and the server sends both values so the client applies the same move.
	/// </summary>
	private void MoveTrain()
	{
        m_fTrainAccumulatedTime += Time.deltaTime;
		float fWagonDeltaPos = m_fTrainInitialPosX + (m_fTrainRelativeSpeed * m_fTrainAccumulatedTime);
        float fWagonDeltaY = 0;

        if (m_AttConfig.m_bMoveTrainInY)
        {
            fWagonDeltaY = Mathf.Abs(Mathf.Cos(Time.time)) * 10;
        }

        if (m_NetBehavior == NetworkBehavior.Server)
        {
            m_NetInterface.SendTrainMove(fWagonDeltaPos, fWagonDeltaY);
        }

        MoveTrain(fWagonDeltaPos, fWagonDeltaY);
	}

    /// <summary>
    /// Gives all wagons one shared X and bob, and the living enemies still aboard follow. Defender
    /// arrows are then laid out. The wagon and enemy arrays must be filled up to their instantiate
    /// counts.
    /// </summary>
    public void MoveTrain(float fPosX, float fDeltaY)
    {
        for (int i = 0; i < m_nWagonCountToInstanciate; ++i)
        {
            m_wagonArray[i].SetPosX(fPosX);
			m_wagonArray[i].SetDeltaY(fDeltaY);
		}

        for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
        {
            // Dead enemies and enemies that jumped off keep their own positions.
            if (m_enemyArray[i].IsDead() == false && m_enemyActions.HasJumped(i) == false)
            {
                m_enemyArray[i].SetPosX(fPosX);
                m_enemyArray[i].SetPosY(fDeltaY);
            }
        }

        // Arrows exist only for a human defender. Each on-screen window slot of each wagon from
        // GetWagon(0) takes the next arrow in order.
        if (m_defenderCtrl != GAME_CONTROLLER.GC_AI && m_arrowArray != null)
        {
            Vector3 v3ArrowPos = Vector3.zero;
            float fHalfScreenWidth = Tools.GetSuperCameraScreenWidth() * 0.5f;

            int nMaxEnemyPerWagon = m_nEnemyByWagonMax + 1;

            int nNumArrow = 0;

            int nWagonCount = this.GetWagonCount();

            if (m_nEnemyCount > 0)
            {
                for (int i = 0; i < nWagonCount; ++i)
                {
                    ATT_Wagon wagon = GetWagon(i);
                    int nWindowCount = wagon.GetWindowCount();

                    for (int j = 0; j < Mathf.Min(nWindowCount, m_nEnemyByWagonMax); ++j)
                    {
                        float fX = fPosX + (i + (float)(j + 1) / nMaxEnemyPerWagon) * WAGON_SIZE_X;

                        ATT_Window window = wagon.GetWindow(j);

                        if (window != null)
                        {
                            // The window X is relative to the wagon origin, i * 1020 past the
                            // shared X. A null window places the slot one wagon width left of the
                            // shared X.
                            fX = fPosX + i * WAGON_SIZE_X + window.m_v2Position.x;
                        }
                        else
                        {
                            fX = fPosX - WAGON_SIZE_X;
                        }

                        // Only slots within 50 units of the screen edges take an arrow.
                        if (fX > -fHalfScreenWidth - 50 && fX < fHalfScreenWidth + 50)
                        {
                            if (nNumArrow < m_nArrowCount)
                            {
                                if (m_arrowArray[nNumArrow] != null)
                                {
                                    // The first slot that takes an arrow is reported to the enemy
                                    // controller.
                                    if (nNumArrow == 0)
                                    {
                                        m_enemyActions.SetFirstArrowWagon(i);
                                        m_enemyActions.SetFirstArrowPlacement(j);
                                    }

                                    v3ArrowPos = m_arrowArray[nNumArrow].transform.localPosition;
                                    v3ArrowPos.x = fX;
                                    // Arrows hover at a quarter of the screen height and bob by up
                                    // to 10 units.
                                    v3ArrowPos.y = Tools.GetSuperCameraScreenHeight() * 0.25f + Mathf.Sin(Time.time * 5) * 10;
                                    m_arrowArray[nNumArrow].transform.localPosition = v3ArrowPos;

                                    // Slot index example: wagon 2, placement 1, cap 4 gives 9. A
                                    // used slot keeps its arrow hidden but still consumes it.
                                    int nUsedIndex = i * m_nEnemyByWagonMax + j;
                                    m_arrowArray[nNumArrow].SetActiveRecursively(m_bUsedArrowArray[nUsedIndex] == false);
                                    nNumArrow++;
                                }
                            }
                        }
                    }
                }
            }

            // Arrows left over after the layout are hidden.
            for (int i = nNumArrow; i < m_nArrowCount; ++i)
            {
                m_arrowArray[i].SetActiveRecursively(false);
            }
        }

    }

    /// <summary>
    /// Local hit path, which also notifies the other side.
    /// </summary>
    private void UpdateHeartLifes(int nHeartLifeCount, float fNewSpeed)
    {
        UpdateHeartLifes(nHeartLifeCount, fNewSpeed, true);
    }

    /// <summary>
    /// Redraws the hearts, loses the round at zero and applies the new speed. It notifies the other
    /// side unless bUpdateNetwork is false, and plays the life-lost sound in every case.
    /// </summary>
    public void UpdateHeartLifes(int nHeartLifeCount, float fNewSpeed, bool bUpdateNetwork)
    {
        if (m_heartLifeArray != null)
        {
            for (int i = 0; i < m_nHeartLifeCountToInstanciate; ++i)
            {
                // With 3 icons and 1 life, the animations are Full, Empty, Empty.
                m_heartLifeArray[i].PlayAnim((i < nHeartLifeCount) ? "Full" : "Empty");
            }
        }

        if (nHeartLifeCount == 0)
        {
            ChangeState(GAME_STATE.GS_LOSE);
        }

        SetSpeedCoef( fNewSpeed );

        if(bUpdateNetwork && m_NetBehavior != NetworkBehavior.None)
        {
            m_NetInterface.SetPlayerLife(nHeartLifeCount, fNewSpeed);
        }

        PlaySfx((int)GAME_SOUNDS.GS_HEARTLIFE_LOST);
    }

    /// <summary>
    /// Needs m_playerActions to exist once obstacles are active.
    /// </summary>
    private bool OnObstacleDetected(ATT_Obstacle.OBSTACLE_TYPE type)
    {
        return m_playerActions.OnObstacleDetected(type);
    }

    /// <summary>
    /// Scales each layer speed by coef * Params.m_fHorseSpeedRatio. Layer 2 also sets the player
    /// speed and, after folding the distance already covered into m_fTrainInitialPosX, the train's
    /// relative speed. For example, relative speed 100 for 3 s adds 300; then 600 * 1 minus player
    /// speed 400 gives 200.
    /// </summary>
    private void SetSpeedCoef(float fSpeedCoef)
    {
        m_fCurrentSpeed = fSpeedCoef;

        if (m_animateBkgArray != null)
        {
            int nNumAnimateBkg = m_animateBkgArray.Length;
            if (nNumAnimateBkg > 0)
            {
                for (int i = 0; i < nNumAnimateBkg; ++i)
                {
                    m_animateBkgArray[i].m_v2OffsetBySecond.x = m_fInitialBkgSpeedArray[i] * (fSpeedCoef * Params.m_fHorseSpeedRatio);
                    m_animateBkgArray[i].ResetAccumulatedTime();

                    if (i == 2)
                    {
                        m_fTrainInitialPosX += (m_fTrainRelativeSpeed * m_fTrainAccumulatedTime);
                        m_fPlayerSpeed = m_animateBkgArray[i].m_v2OffsetBySecond.x;
                        m_fTrainRelativeSpeed = (m_fTrainSpeed * Params.m_fTrainSpeedRatio) - m_fPlayerSpeed;
                        m_fTrainAccumulatedTime = 0.0f;
                    }
                }
            }
        }

        if (m_enemyArray != null)
        {
            int nNumEnemy = m_enemyArray.Length;
            for (int i = 0; i < nNumEnemy; ++i)
            {
                // Enemies that have jumped and every obstacle get FixInitialPosX on each speed
                // change.
                if (m_enemyArray[i] != null && m_enemyActions.HasJumped(i) == true)
                {
                    m_enemyArray[i].FixInitialPosX();
                }
            }
        }

        if (m_obstacleArray != null)
        {
            for (int i = 0; i < m_nObstacleCountToInstanciate; ++i)
            {
                if (m_obstacleArray[i] != null)
                {
                    m_obstacleArray[i].FixInitialPosX();
                }
            }
        }
    }

    /// <summary>
    /// Marks the window taken and its arrow slot used. Wagon numbers at or past GetWagonCount() and
    /// placements at or past the cap are ignored.
    /// </summary>
    public void UseArrow(int nNumWagon, int nNumPlacement)
    {
        if (nNumWagon >= 0 && nNumWagon < this.GetWagonCount())
        {
            ATT_Wagon wagon = GetWagon(nNumWagon);

            if (nNumPlacement >= 0 && nNumPlacement < m_nEnemyByWagonMax)
            {
                ATT_Window window = wagon.GetWindow(nNumPlacement);

                window.m_bIsFree = false;

                int nIndex = nNumWagon * m_nEnemyByWagonMax + nNumPlacement;
                m_bUsedArrowArray[nIndex] = true;
            }
        }
    }

    /// <summary>
    /// Hides the warning and sets its background to 75% opacity.
    /// </summary>
    public void InitWarning()
    {
        if (m_warningObj != null && m_warningBkgSprite != null)
        {
            m_fWarningStartTime = 0;

            m_warningObj.SetActiveRecursively(false);

            m_warningBkgSprite.SetColor(new Color(1, 1, 1, 0.75f));
        }

    }

    /// <summary>
    /// Starts the warning clock and places the warning at 35% of the width. Height and tint depend
    /// on the obstacle type: cracks sit low at -0.3 height in red, rocks use the down coefficient
    /// and trees the up coefficient, both in orange. Other types keep the previous height.
    /// </summary>
    public void ActiveWarning(ATT_Obstacle.OBSTACLE_TYPE type)
    {
        if (m_warningObj != null && m_warningSprite != null)
        {
            // Init du temps pour attendre avant d'afficher le warning
            m_fWarningStartTime = Time.time;

            Vector3 pos = m_warningObj.transform.localPosition;
            Color col = new Color(1.0f, 0.5f, 0.0f, 1.0f);


            pos.x = Tools.GetSuperCameraScreenWidth() * 0.35f;

            switch (type)
            {
                case ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0:
                    pos.y = Tools.GetSuperCameraScreenHeight() * -0.3f;
                    col.r = 0.8f; col.g = 0.1f;
                    break;
                case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0:
                case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1:
                case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2:
                    pos.y = Tools.GetSuperCameraScreenHeight() * m_AttConfig.m_fWarningDownCoeff;
                    break;
                case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0:
                case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1:
                case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2:
                    pos.y = Tools.GetSuperCameraScreenHeight() * m_AttConfig.m_fWarningUpCoeff;
                    break;
            }

            m_warningObj.transform.localPosition = pos;

            m_warningSprite.SetColor(col);
        }
    }

    /// <summary>
    /// Shows the warning from 1 to 2.25 s after ActiveWarning and blinks the icon every 0.5 s. At
    /// 1.1 s the remainder 0.1 shows it, and at 1.3 s the remainder 0.3 hides it; outside that
    /// window the whole warning is hidden.
    /// </summary>
    private void UpdateWarning()
    {
        if (m_warningObj != null && m_warningSprite != null && m_fWarningStartTime != 0)
        {
            float fCurrentTime = Time.time - m_fWarningStartTime;

            if (fCurrentTime > 1 && fCurrentTime < 2.25f)
            {
                m_warningObj.SetActiveRecursively(true);
                m_warningSprite.gameObject.active = ((fCurrentTime % 0.5f) < 0.25f);

            }
            else
            {
                m_warningObj.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// A rock hit silences the run sound and halves speed until OnRunDetected restores it.
    /// </summary>
    private void OnStumbleDetected(int nHeartLifeCount)
    {
        PlaySfx((int)GAME_SOUNDS.GS_P_HIT_ROCK);
        SetRunSoundVolume(0);
        UpdateHeartLifes(nHeartLifeCount, 0.5f);

    }

    /// <summary>
    /// Same as a stumble, with the tree sound.
    /// </summary>
    private void OnTreeDetected(int nHeartLifeCount)
    {
        PlaySfx((int)GAME_SOUNDS.GS_P_HIT_TREE);

        SetRunSoundVolume(0);

        UpdateHeartLifes(nHeartLifeCount, 0.5f);

    }

    /// <summary>
    /// A fall ends the round whatever count the player reports: zero hearts trigger GS_LOSE and
    /// zero speed stops the scenery.
    /// </summary>
    private void OnFallDetected(int nHeartLifeCount)
    {
        PlaySfx((int)GAME_SOUNDS.GS_P_HIT_FALL);

        SetRunSoundVolume(0);
        UpdateHeartLifes(0, 0);
    }

    /// <summary>
    /// Returns to full speed and the full run sound.
    /// </summary>
    private void OnRunDetected()
    {
        SetSpeedCoef(1.0f);
        SetRunSoundVolume(m_fMaxSfxVolume);
    }

    /// <summary>
    /// The remaining count drops only for a human attacker or online. The enemy controller is asked
    /// to wake another enemy in every case.
    /// </summary>
    private void OnEnemyDisappearDetected(bool bDecrement)
    {
        if (m_attackerCtrl != GAME_CONTROLLER.GC_AI || m_NetBehavior != NetworkBehavior.None)
        {
            if (bDecrement)
            {
                m_nEnemyCount--;
              
                if(m_NetBehavior != NetworkBehavior.None)
                {
                    m_NetInterface.SetEnemyCount(m_nEnemyCount);
                }
            }
        }

        if (m_enemyActions != null)
        {
            m_enemyActions.WakeUpAnEnemy();
        }
    }

    /// <summary>
    /// A jump lowers the count unconditionally, AI attacker included.
    /// </summary>
    private void OnEnemyJumpDetected()
    {
        m_nEnemyCount--;

        if (m_NetBehavior != NetworkBehavior.None)
        {
            m_NetInterface.SetEnemyCount(m_nEnemyCount);
        }
    }

    override protected void OnBulletReloaded()
    {
        PlaySfx((int)GAME_SOUNDS.GS_P_RELOAD);
    }

    /// <summary>
    /// Once all bullets are back, the player runs again.
    /// </summary>
    override protected void OnAllBulletsReloaded()
    {
        m_playerActions.Action(ATT_PlayerActions.PLAYER_ACTION.PA_RUN);
    }

    /// <summary>
    /// Spends a bullet, redraws the icons and asks the enemy controller whether the shot hit. It
    /// then shows or sends the result, plus the sounds. With no bullets left, nothing happens.
    /// </summary>
    private void OnPlayerShoot(Vector2 v2ShootPos)
    {
        if (m_nBulletCount > 0 && m_bulletArray != null)
        {
            m_nBulletCount--;

            if (m_NetBehavior != NetworkBehavior.None)
            {
                m_NetInterface.SendbulletsCounts(m_nBulletCount);
            }

            for (int i = 0; i < m_nBulletCountToInstanciate; ++i)
            {
                m_bulletArray[i].PlayAnim((i < m_nBulletCount) ? "Full" : "Empty");
            }

            bool bHasTouched = m_enemyActions.OnPlayerShoot(v2ShootPos);

            // Offline, or on the attacking side, the shot sprite shows here. A defending server
            // sends the result for the client to display.
            switch(m_NetBehavior)
            {
                case NetworkBehavior.None:
                    ShootAtPosition(v2ShootPos, bHasTouched);
                    break;
                default:
                    if (m_bIsPlayerAttacker)
                    {
                        ShootAtPosition(v2ShootPos, bHasTouched);
                    }
                    else
                    {
                        m_NetInterface.SendShootResultAtPosition(v2ShootPos, bHasTouched);
                    }
                    
                    break;
            }


            PlaySfx((int)GAME_SOUNDS.GS_P_SHOOT);

            if (bHasTouched)
            {
                PlaySfx((int)GAME_SOUNDS.GS_E_HIT);
            }

            // The other side plays the same sounds.
            if (m_NetBehavior != NetworkBehavior.None)
            {
                m_NetInterface.PlayShootSound(bHasTouched);
            }
        }
    }

    /// <summary>
    /// Moves the shot sprite by subtracting half the screen size from the given position, so (480,
    /// 320) on a 960x640 screen lands at (0, 0). Records the time in m_shootTime.
    /// </summary>
    public void ShootAtPosition(Vector3 v3ShootPos, bool bHasTouched)
    {
        if (m_shootSprites != null)
        {
            Vector3 shootPos = m_shootSprites.transform.position;
            shootPos.x = v3ShootPos.x - Tools.GetSuperCameraScreenWidth() * 0.5f;
            shootPos.y = v3ShootPos.y - Tools.GetSuperCameraScreenHeight() * 0.5f;
            m_shootSprites.transform.localPosition = shootPos;

            m_shootSprites.gameObject.SetActiveRecursively(true);
            m_shootSprites.PlayAnim(bHasTouched ? "Touched" : "Missed");
            m_shootTime = Time.time;
        }
    }

    public void PlayShootSound(bool bHasTouched)
    {
        PlaySfx((int)GAME_SOUNDS.GS_P_SHOOT);

        if (bHasTouched)
        {
            PlaySfx((int)GAME_SOUNDS.GS_E_HIT);
        }
    }

    public void SetRunSoundVolume(float fVolume)
    {
        if (m_runAudioSrc != null)
        {
            m_runAudioSrc.volume = fVolume;
        }
    }

    /// <summary>
    /// With quit allowed, the menu opens. Otherwise the tutorial shows when the TUTO option is set,
    /// else the help page, and both resume through OnResume.
    /// </summary>
    protected override void ShowHelp(bool bQuitEnable)
    {
        GameSingleton gameSingleton = GameSingleton.Instance;

        if (bQuitEnable)
        {
            ShowMenu(true);
        }
        else if (gameSingleton.m_GameSetting.IsOptions("TUTO"))
        {
            gameSingleton.ShowTuto(true, SceneFrom.From_Train, OnResume);
        }
        else
        {
            gameSingleton.ShowHelp(true, SceneFrom.From_Train, OnResume, bQuitEnable);
        }
    }

    override protected bool IsHelp()
    {
        return GameSingleton.Instance.GetMapInfo().IsHelpShow(SceneFrom.From_Train);
    }

    /// <summary>
    /// Local pause: marks the order as this side's, tells the other side when online, then freezes
    /// the game.
    /// </summary>
    protected override void OnPause()
    {
        m_bIsMyOrder = true;
        if (m_NetBehavior != NetworkBehavior.None)
        {
            m_NetInterface.SetPause(true);
        }

        Pause();
    }

    /// <summary>
    /// Freezes without sending anything, so SetPause can reuse it for remote requests. It saves the
    /// speed, sets it to 0, and pauses the controllers and every animated decoration.
    /// </summary>
    public void Pause()
    {
        base.OnPause();

        m_fSpeedBeforePause = m_fCurrentSpeed;

        SetSpeedCoef(0.0f);

        if (m_playerActions != null)
        {
            m_playerActions.OnPause();
        }

        if (m_enemyActions != null)
        {
            m_enemyActions.OnPause();
        }


        if (m_machinistSprites != null)
        {
            m_machinistSprites.PauseAnim();
        }

        if (m_smokeChimneySprites != null)
        {
            m_smokeChimneySprites.PauseAnim();
        }

        if (m_smokeWheelsSpritesArray != null)
        {
            for (int i = 0; i < m_smokeWheelsSpritesArray.Length; i++)
            {
                if (m_smokeWheelsSpritesArray[i] != null)
                {
                    SuperSprite sprite = m_smokeWheelsSpritesArray[i].GetComponent<SuperSprite>();

                    if (sprite != null)
                    {
                        sprite.PauseAnim();
                    }
                }
            }
        }

        if (m_wheelLoco != null)
        {
            PackedSprite sprite = m_wheelLoco.GetComponent<PackedSprite>();

            if (sprite != null)
            {
                sprite.PauseAnim();
            }
        }

        if (m_wheelWagonArray != null)
        {
            for (int i = 0; i < m_AttConfig.m_nWheelWagonCount; ++i)
            {
                PackedSprite sprite = m_wheelWagonArray[i].GetComponent<PackedSprite>();

                if (sprite != null)
                {
                    sprite.PauseAnim();
                }
            }
        }
    }

    /// <summary>
    /// Only the server notifies the other side. It restores the saved speed and unpauses everything
    /// Pause paused.
    /// </summary>
    override protected void OnResume()
    {
      
        if (m_NetBehavior == NetworkBehavior.Server)
        {
            m_NetInterface.SetPause(false);
        }

        base.OnResume();

        SetSpeedCoef(m_fSpeedBeforePause);

        if (m_playerActions != null)
        {
            m_playerActions.OnResume();
        }

        if (m_enemyActions != null)
        {
            m_enemyActions.OnResume();
        }

        if (m_machinistSprites != null)
        {
            m_machinistSprites.UnpauseAnim();
        }

        if (m_smokeChimneySprites != null)
        {
            m_smokeChimneySprites.UnpauseAnim();
        }

        if (m_smokeWheelsSpritesArray != null)
        {
            for (int i = 0; i < m_smokeWheelsSpritesArray.Length; i++)
            {
                if (m_smokeWheelsSpritesArray[i] != null)
                {
                    SuperSprite sprite = m_smokeWheelsSpritesArray[i].GetComponent<SuperSprite>();

                    if (sprite != null)
                    {
                        sprite.UnpauseAnim();
                    }
                }
            }
        }

        if (m_wheelLoco != null)
        {
            PackedSprite sprite = m_wheelLoco.GetComponent<PackedSprite>();

            if (sprite != null)
            {
                sprite.UnpauseAnim();
            }
        }

        if (m_wheelWagonArray != null)
        {
            for (int i = 0; i < m_AttConfig.m_nWheelWagonCount; ++i)
            {
                PackedSprite sprite = m_wheelWagonArray[i].GetComponent<PackedSprite>();

                if (sprite != null)
                {
                    sprite.UnpauseAnim();
                }
            }
        }
    }

    /// <summary>
    /// Unless this is a client, records a train win for the winning army: the attacker when the
    /// attack completed, otherwise the opposite side. Online it then switches to the network popup.
    /// Offline the human wins as attacker on completion or as defender otherwise, giving keys such
    /// as 'str_train_def_win'.
    /// </summary>
    override public void ShowEndPopup()
    {
        GameSingleton gameSingleton = GameSingleton.Instance;
        GameContext gameContext = gameSingleton.gameContext;

        if(m_NetBehavior != NetworkBehavior.Client)
        {
            MapInfo info = gameSingleton.GetMapInfo();
            int nArmy;

            if (gameContext.m_TrainInfo.Tr == TrainResult.TR_Att_Complete)
            {
                nArmy = (int)gameContext.m_TrainInfo.AttackerSide;
            }
            else if (gameContext.m_TrainInfo.AttackerSide == ARMY_SIDE.AS_South)
            {
                nArmy = (int)ARMY_SIDE.AS_North;
            }
            else
            {
                nArmy = (int)ARMY_SIDE.AS_South;
            }

            info.AddPlayerInfo(nArmy, PlayerInfo.InfoType.TrainWin, 1);
        }

        if(m_NetBehavior != NetworkBehavior.None)
        {
            ShowNetworkEndPopup();
            return;
        }
        
        bool bIsWin = false;
        string sText = "str_train_" + (m_bIsAttackerHumanPlayer ? "att_" : "def_");

        // VICTORY
        if ((gameContext.m_TrainInfo.Tr == TrainResult.TR_Att_Complete && m_bIsAttackerHumanPlayer) ||
            (gameContext.m_TrainInfo.Tr != TrainResult.TR_Att_Complete && !m_bIsAttackerHumanPlayer))
        {
            bIsWin = true;

            gameSingleton.AddAchievement(GameCenterAchievement.GC_TrainAttackCount, 1);
        }

        // Testflight
        string sTestFlightText = "End Train Attack : ";
        sTestFlightText += (bIsWin) ? "Win, " : "Loose, ";
        TestFlightBinding.PassCheckpoint(sTestFlightText);

        // Afficher le nom du combat
        sText += (bIsWin) ? "win" : "lose";
        gameSingleton.SetInfoPopupZ(70);
        gameSingleton.ShowInfoText(true, OnEndPopupPress, sText, 1);
        gameSingleton.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
    }

    /// <summary>
    /// Texts are built from the server's role, and the client gets the opposite role and result. An
    /// attacking server with a completed attack shows 'str_train_att_win' and the client
    /// 'str_train_def_lose'. The achievement is granted locally when the server won, otherwise it
    /// is sent across the network.
    /// </summary>
    public void ShowNetworkEndPopup()
    {
        bool bIsWin = false;
        GameSingleton gameSingleton = GameSingleton.Instance;
        GameContext gameContext = gameSingleton.gameContext;

        bool bIsServerNorth = (gameContext.m_TrainInfo.AttackerSide == gameContext.m_NetInfo.GetServerSide());
        string sText = "str_train_" + (bIsServerNorth ? "att_" : "def_");
        string sClientText = "str_train_" + (!bIsServerNorth ? "att_" : "def_");

        // VICTORY
        if ((gameContext.m_TrainInfo.Tr == TrainResult.TR_Att_Complete && bIsServerNorth) ||
            (gameContext.m_TrainInfo.Tr != TrainResult.TR_Att_Complete && !bIsServerNorth))
        {
            bIsWin = true;

            gameSingleton.AddAchievement(GameCenterAchievement.GC_TrainAttackCount, 1);
        }
        else
        {
            gameSingleton.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_TrainAttackCount, 1);
        }

        // Afficher le nom du combat
        sText += (bIsWin) ? "win" : "lose";
        sClientText += (!bIsWin) ? "win" : "lose";
        gameSingleton.ShowInfoTextWithOwnerAndDifferentTextForClient(true, OnEndPopupPress, sText, sClientText, 5);
        gameSingleton.SetInfoPopupTextAlignement(SpriteText.Alignment_Type.Center);
    }

    public void SetEnemyCount(int nEnemyCount)
    {
        m_nEnemyCount = nEnemyCount;
    }

    /// <summary>
    /// The type arrives as an int and is cast back to OBSTACLE_TYPE. Bad ids are ignored.
    /// </summary>
    public void LaunchObstacle(int nId, int nType, float fPosX)
    {
        if (m_obstacleArray != null && nId >= 0 && nId < m_obstacleArray.Length && m_obstacleArray[nId] != null)
        {
            m_obstacleArray[nId].Launch((ATT_Obstacle.OBSTACLE_TYPE)nType, fPosX, true);
        }
    }

    public void UpdateObstaclePos(int nId, Vector3 vPos)
    {
        if (m_obstacleArray != null && nId >= 0 && nId < m_obstacleArray.Length && m_obstacleArray[nId] != null)
        {
            m_obstacleArray[nId].transform.localPosition = vPos;
        }
    }

    public void SetPlayerAction(int action)
    {
        m_playerActions.Action((ATT_PlayerActions.PLAYER_ACTION)action, false);
    }

    public void SetEnemyAction(int nId, int action)
    {
        if (m_enemyActions != null)
        {
            m_enemyActions.Action((ATT_EnemyActions.ENEMY_ACTION)action, nId, false);
        }
    }

    public void SetEnemyFixPosX(int nId, float fX, float fDeltaSpeedX)
    {
        if (m_enemyActions != null)
        {
            m_enemyActions.SetFixPosX(nId, fX, fDeltaSpeedX);
        }
    }

    public void SendTransformChange(int nId, float fPosX, float fPosY, float fScale)
    {
        if (m_enemyActions != null)
        {
            m_enemyActions.SetTransform(nId, fPosX, fPosY, fScale);
        }
    }

    public void EnemyDisappear(int nId)
    {
        if (m_enemyActions != null)
        {
            m_enemyActions.EnemyDisappear(nId);
        }
    }

    public void ShootAtPosition(Vector3 v3Pos)
    {
        m_playerActions.PlayShootDelegate(v3Pos);
    }

    /// <summary>
    /// Remote pause toggle. Pausing uses Pause, which sends nothing; resuming goes through
    /// OnResume, which on a server notifies the client.
    /// </summary>
    public void SetPause(bool bPause)
    {
        if (bPause)
        {
            Pause();
        }
        else
        {
            OnResume();
        }
    }

    public override bool IsTrain()
    {
        return true;
    }

    public override bool IsServerAttacker()
    {
        // Est ce que le serveur est dans le camp attaquant
        GameContext gameContext = GameSingleton.Instance.gameContext;
        return (gameContext.m_TrainInfo.AttackerSide == gameContext.m_NetInfo.GetServerSide());
    }

    /// <summary>
    /// -1 means look up the shop shoot-speed bonus for the player's army. The server forwards the
    /// final count.
    /// </summary>
    public void InitPlayerBonus(int nBonus)
    {
        if (nBonus == -1)
        {
            nBonus = GameSingleton.Instance.GetBonusCount( (m_bIsAttackerInNorthArmy) ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South, ShopItemList.SI_ShootSpeed);
        }

        m_player.SetShootBonusCount(nBonus);

        if(m_NetBehavior == NetworkBehavior.Server)
        {
            m_NetInterface.SetShootBonusCount(nBonus);
        }
    }

    public override void InitHeartLifes(int nCount)
    {
        base.InitHeartLifes(nCount);

        if (m_player != null)
        {
            m_player.SetHeartLifeCount(nCount);
        }
    }

    public bool IsDefender()
    {
        return !m_bIsPlayerAttacker;
    }

    /// <summary>
    /// Offsets are read at index type - 1, so type 0 and types past the array return Vector3.zero.
    /// Adds an ATT_Config the same way Awake does when none is present yet.
    /// </summary>
    public Vector3 GetObstacleOffset(ATT_Obstacle.OBSTACLE_TYPE type)
    {
        if(m_AttConfig == null)
        {
            m_AttConfig = gameObject.AddComponent<ATT_Config>();
        }

        int nIndex = (int)type - 1;

        if (nIndex >= 0 && m_AttConfig != null && m_AttConfig.vObsOffsetArray != null && m_AttConfig.vObsOffsetArray.Length > nIndex)
        {
            return m_AttConfig.vObsOffsetArray[nIndex];     
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Notifies the other side when online, then runs the shared OnNetMenuResume.
    /// </summary>
    public override void OnMenuResume()
    {
        base.OnMenuResume();

        if(m_NetBehavior != NetworkBehavior.None)
        {
            m_NetInterface.OnMenuResume();
        }

        OnNetMenuResume();
    }
    
    public override void OnNetMenuTuto(bool bByMenuPopup)
    {
        m_NetInterface.OnMenuTuto(bByMenuPopup);
    }

    /// <summary>
    /// Shows the tutorial when the TUTO option is set, else help. The menu popup path resumes
    /// through OnMenuResume and the in-game path through OnResume.
    /// </summary>
    public override void ShowTuto(bool bByMenuPopup, int nPlayerChar, ARMY_SIDE PlayerSide)
	{
		GameSingleton gameSingleton = GameSingleton.Instance;

		if (gameSingleton.m_GameSetting.IsOptions("TUTO"))
		{
			if (bByMenuPopup)
			{
				gameSingleton.ShowTuto(true, SceneFrom.From_Train, OnMenuResume, nPlayerChar, PlayerSide);
			}
			else
			{
				gameSingleton.ShowTuto(true, SceneFrom.From_Train, OnResume, nPlayerChar, PlayerSide);
			}
		}
		else if (bByMenuPopup)
		{
			gameSingleton.ShowHelp(true, SceneFrom.From_Train, OnMenuResume, true);
		}
		else
		{
			gameSingleton.ShowHelp(true, SceneFrom.From_Train, OnResume, false);
		}
	}

    public override void OnNetMenuQuit()
    {
        m_NetInterface.OnMenuQuit();
    }

    public override void OnNetHideMenu()
    {
        m_NetInterface.HideMenuPopup();
    }

    public override void ShowClientMenu(bool bShow, bool bIsMyOrder)
    {
        m_NetInterface.ShowClientPopup(bShow, bIsMyOrder);
    }
    #endregion
}
