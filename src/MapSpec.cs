using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The campaign map (scene "Map"): lays the board out from the scenario or the saved game, then runs
/// the turns of North and South. A turn: the side's train brings gold from its rail stations (unless
/// the enemy attacks the train), a map event may strike, then the side's controller (human, AI or
/// online client) moves each army once: to a neighbour or by rail between held stations, joining
/// its own armies, taking empty regions, attacking a fort (an enemy station) or an enemy army. Fights
/// are played in the Battle, FortAttack and TrainAttack scenes, or settled by the attack gauge when
/// the game is automatic; their result is applied when the scene comes back here. Online, the host
/// runs this and mirrors it to the client through m_NetInterface.
/// </summary>
public class MapSpec : MonoBehaviour
{
	public enum PopupArmyInfoPos
	{
		PAIP_Left,		// North
		PAIP_Right,		// South
	}

	enum MapState
	{
		MS_Wait,		// a phase of the turn is running
		MS_Play,		// the side's controller gives its orders
		MS_Move,		// an army is moving
		MS_End,			// the campaign is over
	}

	public const int SFX_CHANNEL_COUNT = 8;

	// The clip of each MapAudio; none until the map sets them.
	public static AudioClip[] s_SfxClipArray = new AudioClip[(int)MapAudio.Aud_Count];
	static AudioSource[] s_SfxChannelArray;

	public const float			MOVE_TIME				= 1.0f;
	public const float			ATTACK_ANIM_TIME		= 2.0f;
	public const float			RESULT_ANIM_TIME		= 1.5f;
	public const float			GOLD_STEP_TIME			= 0.3f;
	public const float			BLINK_TIME				= 0.3f;
	public const float			TRAIN_ATTACK_CHANCE		= 0.5f;
	public const float			STORM_CHANCE			= 0.1f;
	public const float			ARMY_Z					= -1100.0f;
	public const int			PINCH_MARGIN			= 50;
	public static Color			COLORHL					= new Color( 1.0f, 1.0f, 0.0f, 0.8f );

	public PackedSprite			ArmyPrefab;
	public MapClientListener	ClientListenerPrefab;
	public MapTreasureMng		TreasureMng;
	public ScenePlayer			m_ScenePlayer;
	public NetworkMapInterface	m_NetInterface;
	public MenuPopup			m_MenuPopup;
	public ShopPopup			m_ShopPopup;
	public ArmyGoldPopup		m_GoldPopup;
	public AttackPopup			m_AttackPopup;
	public ArmyInfoPopup		m_LeftArmyInfo;
	public ArmyInfoPopup		m_RightArmyInfo;
	public ChSidePopup			m_ChSidePopup;
	public DatePopup			m_DatePopup;
	public TransitionPopup		m_TransitionPopup;
	public UIButton				m_SkipButton;
	public UIButton				m_MenuButton;
	public UIButton				m_ShopButton;

	[System.NonSerialized] public NetworkBehavior	m_NetBehavior;
	[System.NonSerialized] public MapBoard			m_MapBoard;
	[System.NonSerialized] public MapPinchManager	m_PinchManager;

	// Army counts before the fight, and the fort being attacked, kept over the mini-game's scene.
	static ArmyRegimentInfo[]	s_FightStartArray		= new ArmyRegimentInfo[ 2 ];
	static int					s_nFortArmyId			= -1;
	static int					s_nFortMapId			= -1;

	private MapState			m_State					= MapState.MS_Wait;
	private bool				m_bIsPaused;
	private bool				m_bNetInitialized;
	private bool				m_bIsNewGame;
	private MapController[]		m_ControllerArray		= new MapController[ 2 ];
	private List<PackedSprite>	m_ArmySpriteList		= new List<PackedSprite>();
	private int[]				m_HLArray				= new int[ 0 ];
	private MapEvent[]			m_MapEventArray			= new MapEvent[ 0 ];
	private int					m_nActualEvent			= -1;
	private int					m_nEventMapId			= -1;
	// Outlaws plundered the event's region: it falls out of its owner's hands after the notice.
	private bool				m_bEventPlunder			= false;
	private bool				m_bMapAttackAvoid;
	private bool				m_bEventWin;
	private MoveInfo			m_MoveInfo;
	private List<UIButton>		m_BlinkList				= new List<UIButton>();

	//------------------------------------------------------------------
	//	Sounds
	//------------------------------------------------------------------
	public static int PlaySfx(MapAudio Aud, bool bLoop)
	{
		return PlaySfx(Aud, bLoop, -1);
	}

	/// <summary>
	/// Plays the sound on that channel, or on the first free one when nChannel is -1 (the first
	/// channel when none is free), at the sound volume. Returns the channel for StopSfx.
	/// </summary>
	public static int PlaySfx(MapAudio Aud, bool bLoop, int nChannel)
	{
		if (s_SfxChannelArray == null || s_SfxChannelArray[0] == null)
		{
			GameObject Obj = new GameObject("MapSfx");
			DontDestroyOnLoad(Obj);
			s_SfxChannelArray = new AudioSource[SFX_CHANNEL_COUNT];
			for (int i = 0; i < SFX_CHANNEL_COUNT; i++)
			{
				s_SfxChannelArray[i] = Obj.AddComponent<AudioSource>();
			}
		}
		if (nChannel < 0 || nChannel >= SFX_CHANNEL_COUNT)
		{
			nChannel = 0;
			for (int i = SFX_CHANNEL_COUNT - 1; i >= 0; i--)
			{
				if (!s_SfxChannelArray[i].enabled || !s_SfxChannelArray[i].isPlaying)
				{
					nChannel = i;
				}
			}
		}
		AudioSource Src = s_SfxChannelArray[nChannel];
		Src.clip = s_SfxClipArray[(int)Aud];
		Src.loop = bLoop;
		Src.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
		Src.enabled = true;
		Src.Play();
		return nChannel;
	}

	public static void StopSfx(int nChannel)
	{
		if (s_SfxChannelArray != null && s_SfxChannelArray[0] != null && nChannel >= 0 && nChannel < SFX_CHANNEL_COUNT)
		{
			// A disabled source stops playing.
			s_SfxChannelArray[nChannel].enabled = false;
		}
	}

	//------------------------------------------------------------------
	//	Set-up
	//------------------------------------------------------------------
	void Start()
	{
		GameSingleton gs		= GameSingleton.Instance;
		m_NetBehavior			= !gs.m_bIsOnlineGame ? NetworkBehavior.None : ( gs.m_UDPServer.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client );
		m_NetInterface.m_mapSpec = this;
		m_ShopPopup.m_MapSpec	= this;
		m_MenuPopup.SetMapSpec( this );
		m_MenuPopup.InitForMapScene();
		Tools.SetBtnDelegate( m_SkipButton, new EZValueChangedDelegate( OnSkipButtonPress ), null );
		Tools.SetBtnDelegate( m_MenuButton, new EZValueChangedDelegate( OnMenuButtonPress ), null );
		Tools.SetBtnDelegate( m_ShopButton, new EZValueChangedDelegate( OnShopButtonPress ), null );
		gs.OnBackPressed		= OnBackPressed;
		gs.gameContext.PlayAmbiance( AmbScene.Title );
		for( int i=0; i<(int)MapAudio.Aud_Count; ++i )
		{
			s_SfxClipArray[ i ]	= Resources.Load( "Sounds/" + (MapAudio)i ) as AudioClip;
		}
		m_AttackPopup.ShowHide( false );
		m_LeftArmyInfo.ShowHide( false );
		m_RightArmyInfo.ShowHide( false );

		MapInfo info			= gs.GetMapInfo();
		m_bIsNewGame			= ( info.ArmyArray.Length == 0 );
		if( m_bIsNewGame && m_NetBehavior != NetworkBehavior.Client )
		{
			LoadScenario( gs.gameContext.m_StartScenarioInfo );
		}
		LoadBoard();

		if( m_NetBehavior == NetworkBehavior.Client )
		{
			m_NetInterface.SendServeurImReady();
		}
		else if( m_NetBehavior == NetworkBehavior.None )
		{
			InitMapScene();
		}
	}

	// A new campaign: the scenario file gives the owners, armies, treasures, gold, date and side to play.
	private void LoadScenario( ScenarioInfo sce )
	{
		GameSingleton gs		= GameSingleton.Instance;
		MapInfo info			= gs.GetMapInfo();
		info.sMapFile			= sce.sMapFile;
		info.sMapPrefab			= sce.sMapPrefab;
		TextAsset txt			= Resources.Load( sce.sScenarioFile ) as TextAsset;
		XmlReader xr			= XmlReader.Create( new StringReader( txt.text ) );
		List<ArmyInfo> armies	= new List<ArmyInfo>();
		List<TreasureInfo> treasures = new List<TreasureInfo>();
		while( xr.Read() )
		{
			if( xr.NodeType != XmlNodeType.Element )
			{
				continue;
			}
			switch( xr.Name.ToUpper() )
			{
			case "SCENARIO":
				info.nDate		= Tools.GetXmlIntAttribute( xr, "nDate", 0 );
				info.nStartDate	= info.nDate;
				info.nSideTurn	= (ARMY_SIDE)System.Enum.Parse( typeof( ARMY_SIDE ), Tools.GetXmlAttribute( xr, "Side", "AS_North" ) );
				info.sEventFile	= Tools.GetXmlAttribute( xr, "sEventFile", string.Empty );
				info.MoneyArray[ (int)ARMY_SIDE.AS_North ] = Tools.GetXmlIntAttribute( xr, "nNorthMoney", 0 );
				info.MoneyArray[ (int)ARMY_SIDE.AS_South ] = Tools.GetXmlIntAttribute( xr, "nSouthMoney", 0 );
				break;
			case "COUNTRY":
				info.SetCountrySide( int.Parse( xr.GetAttribute( "nId" ) ), (ARMY_SIDE)System.Enum.Parse( typeof( ARMY_SIDE ), xr.GetAttribute( "nSide" ) ) );
				break;
			case "ARMY":
				ArmyInfo army	= new ArmyInfo();
				army.ReadDataFromXml( ref xr );
				armies.Add( army );
				break;
			case "TREASURE":
				treasures.Add( new TreasureInfo( int.Parse( xr.GetAttribute( "nValue" ) ), int.Parse( xr.GetAttribute( "nMapId" ) ) ) );
				break;
			}
		}
		info.ArmyArray			= armies.ToArray();
		info.TreasureInfoArray	= treasures.ToArray();
		gs.m_FreeManager.ResetTimer();
	}

	// The board prefab of the campaign, its regions, and the map events.
	private void LoadBoard()
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		GameObject go			= Instantiate( Resources.Load( info.sMapPrefab ) ) as GameObject;
		SetParentCamera( go );
		m_MapBoard				= go.GetComponent<MapBoard>();
		m_MapBoard.Init( info.sMapFile );
		m_PinchManager			= new MapPinchManager( m_MapBoard.BackGroundMap, 1 );
		TreasureMng.m_MapBoard	= m_MapBoard;

		TextAsset txt			= ( info.sEventFile != string.Empty ) ? Resources.Load( info.sEventFile ) as TextAsset : null;
		if( txt != null )
		{
			List<MapEvent> events = new List<MapEvent>();
			XmlReader xr		= XmlReader.Create( new StringReader( txt.text ) );
			while( Tools.FindStartElement( "MAPEVENT", ref xr ) )
			{
				MapEvent ev		= new MapEvent();
				ev.m_ParentGameObject = m_MapBoard.BackGroundMap;
				ev.ReadMapEventFromXml( ref xr );
				events.Add( ev );
			}
			m_MapEventArray		= events.ToArray();
		}
		DisableMapEvent( -1 );
	}

	/// <summary>
	/// Puts the saved campaign on the board (the host runs it once the client is ready), then goes on
	/// where the game stands: a new turn, the move phase, or the result of the fight just played.
	/// </summary>
	public void InitMapScene()
	{
		if( m_bNetInitialized )
		{
			return;
		}
		m_bNetInitialized		= true;
		GameSingleton gs		= GameSingleton.Instance;
		GameContext gc			= gs.gameContext;
		MapInfo info			= gs.GetMapInfo();
		m_NetInterface.DisableMapEvent( -1 );

		for( int i=0; i<2; ++i )
		{
			ControllerMode Ctrl	= gs.GetArmyController( (ARMY_SIDE)i );
			if( Ctrl == ControllerMode.Ctrl_IA )
			{
				m_ControllerArray[ i ] = new MapControllerIA( this, (ARMY_SIDE)i );
			}
			else
			{
				m_ControllerArray[ i ] = new MapControllerPlayer( this, (ARMY_SIDE)i, Ctrl == ControllerMode.Ctrl_Online );
			}
		}
		foreach( Country ctry in m_MapBoard.m_CountryList )
		{
			int nId				= ctry.m_Infos.m_nId;
			ctry.UpdateCountrySide( info.GetCountrySide( nId ) );
			m_NetInterface.SetCountrySide( nId, info.GetCountrySide( nId ), false );
		}
		UpdateCountryHiding();
		m_NetInterface.HideAllCountry();
		RefreshArmies();
		m_NetInterface.InitTreasure( TreasureMng.Init() );
		UpdateGold();
		UpdateItemInfo( GetItemMask() );
		m_NetInterface.SetItemInfos( GetItemMask() );
		UpdateDate( info.nDate, true );
		m_NetInterface.UpdateDate( info.nDate, true );
		ARMY_SIDE As			= info.nSideTurn;
		SetTurn( As, (int)info.GetDifficulty( As ) );
		m_NetInterface.SetTurnAnimation( As, (int)info.GetDifficulty( As ) );
		Debug.Log( "Map : " + m_MapBoard.m_CountryList.Count + " regions, " + info.ArmyArray.Length + " armies, " + As + " to play" );

		SceneFrom From			= gc.m_FromScene;
		if( gc.m_bIsDebugLaunch )
		{
			From				= SceneFrom.From_Map;
		}
		gc.m_FromScene			= SceneFrom.From_Map;
		gc.m_bIsDebugLaunch		= false;
		switch( From )
		{
		case SceneFrom.From_Battle:
			StartCoroutine( FightResult( TransitionType.Trans_Battle ) );
			break;
		case SceneFrom.From_Fort:
			StartCoroutine( FightResult( TransitionType.Trans_FortAttack ) );
			break;
		case SceneFrom.From_Train:
			StartCoroutine( TrainReturn() );
			break;
		default:
			if( m_bIsNewGame && info.IsHelpShow( SceneFrom.From_Map ) )
			{
				OnTuto();
			}
			StartCoroutine( m_bIsNewGame ? TurnRoutine() : MoveRoutine( true ) );
			break;
		}
	}

	// The client is ready: its taps go to the host through its listener.
	public void SetNetInitialized()
	{
		m_bNetInitialized		= true;
		MapClientListener Lst	= Network.Instantiate( ClientListenerPrefab, Vector3.zero, Quaternion.identity, 0 ) as MapClientListener;
		Lst.m_MapSpec			= this;
		Lst.m_bClient			= true;
		m_NetInterface.SetMapClientListener( Lst );
	}

	public void SetClientListener( MapClientListener Lst )
	{
		Lst.m_MapSpec			= this;
	}

	// On the host, the online client's tap: its side plays it in its turn.
	public void OnClientMapClick( Vector2 vMapPos )
	{
		ARMY_SIDE As			= GetTurnSide();
		if( m_State == MapState.MS_Play && !m_bIsPaused && IsControllerClient( (int)As ) )
		{
			( (MapControllerPlayer)m_ControllerArray[ (int)As ] ).OnMapClick( vMapPos );
		}
	}

	//------------------------------------------------------------------
	//	Frame
	//------------------------------------------------------------------
	void Update()
	{
		UpdateBlink();
		Vector2 vMove			= Vector2.zero;
		float fPinch			= 1.0f;
		if( m_PinchManager != null && MapControllerPlayer.ComputePinchValueForStandAlone( ref vMove, ref fPinch ) )
		{
			m_PinchManager.UpdatePinchWithAddValue( vMove, fPinch, PINCH_MARGIN );
			m_NetInterface.SendPinchValues( m_MapBoard.BackGroundMap.transform.localScale, m_MapBoard.BackGroundMap.transform.localPosition );
		}
		if( m_NetBehavior == NetworkBehavior.Client )
		{
			if( m_TransitionPopup.IsEnable() )
			{
				m_TransitionPopup.UpdateInTime();
			}
			if( m_nActualEvent != -1 )
			{
				m_MapEventArray[ m_nActualEvent ].UpdateMapEvent( this, true );
			}
			return;
		}
		// Taps on the open shop are the shop's, not the board's.
		if( m_State == MapState.MS_Play && !m_bIsPaused && !m_ShopPopup.gameObject.active )
		{
			ARMY_SIDE As		= GetTurnSide();
			if( !IsControllerIA( (int)As ) && IsAllArmyPlayed( As ) && !m_BlinkList.Contains( m_SkipButton ) )
			{
				AddBlinkButton( m_SkipButton );
				m_NetInterface.AddBlinkButton( m_SkipButton.name );
			}
			m_ControllerArray[ (int)As ].UpdateOrders();
		}
	}

	private void UpdateBlink()
	{
		bool bOn				= ( (int)( Time.time / BLINK_TIME ) % 2 ) == 0;
		foreach( UIButton btn in m_BlinkList )
		{
			btn.SetControlState( bOn ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.OVER );
		}
	}

	public void AddBlinkButton( UIButton btn )
	{
		if( !m_BlinkList.Contains( btn ) )
		{
			m_BlinkList.Add( btn );
		}
	}

	public void RemoveBlinkButton( UIButton btn )
	{
		m_BlinkList.Remove( btn );
		btn.SetControlState( UIButton.CONTROL_STATE.NORMAL );
	}

	// Waits fTime seconds of unpaused game.
	private IEnumerator Wait( float fTime )
	{
		float fEnd				= Time.time + fTime;
		while( Time.time < fEnd || m_bIsPaused )
		{
			if( m_bIsPaused )
			{
				fEnd			+= Time.deltaTime;
			}
			yield return null;
		}
	}

	// Shows a notice until it has slid out; sends the other player its own text.
	private IEnumerator Transition( TransitionType Type, object data )
	{
		string sTxt				= string.Empty;
		string sTxtClient		= string.Empty;
		m_TransitionPopup.SetTransitionText( Type, data, ref sTxt, this, ref sTxtClient );
		m_TransitionPopup.SetText( sTxt );
		m_TransitionPopup.StartAnim();
		if( m_NetBehavior == NetworkBehavior.Server )
		{
			m_NetInterface.SetTransitionText( m_TransitionPopup.networkView.viewID, sTxtClient );
		}
		Debug.Log( "Map : " + sTxt );
		while( m_TransitionPopup.IsEnable() || m_bIsPaused )
		{
			m_TransitionPopup.UpdateInTime();
			yield return null;
		}
	}

	public void SetTransitionText( NetworkViewID id, string sTxt )
	{
		NetworkView nv			= NetworkView.Find( id );
		TransitionPopup popup	= ( nv != null ) ? nv.GetComponent<TransitionPopup>() : m_TransitionPopup;
		popup.SetEncodedText( sTxt );
		popup.StartAnim();
	}

	//------------------------------------------------------------------
	//	Turns
	//------------------------------------------------------------------
	public ARMY_SIDE GetTurnSide()
	{
		return GameSingleton.Instance.GetMapInfo().nSideTurn;
	}

	public bool IsControllerIA( int nSide )
	{
		return GameSingleton.Instance.GetArmyController( (ARMY_SIDE)nSide ) == ControllerMode.Ctrl_IA;
	}

	public bool IsControllerClient( int nSide )
	{
		return GameSingleton.Instance.GetArmyController( (ARMY_SIDE)nSide ) == ControllerMode.Ctrl_Online;
	}

	// The commander portrait of the side: its difficulty, +3 for the South.
	public static int GetCharacter( ARMY_SIDE As )
	{
		return (int)GameSingleton.Instance.GetMapInfo().GetDifficulty( As ) + ( ( As == ARMY_SIDE.AS_South ) ? 3 : 0 );
	}

	public void SetTurn( ARMY_SIDE As, int nDiff )
	{
		m_ChSidePopup.SetTurn( nDiff + ( ( As == ARMY_SIDE.AS_South ) ? 3 : 0 ) );
		m_DatePopup.SetTurn( As );
	}

	public void UpdateDate( int nDate, bool bIsInit )
	{
		m_DatePopup.SetDate( nDate );
		if( !bIsInit )
		{
			m_DatePopup.SetDateAnim();
		}
	}

	// Start of a side's turn: its gold train, a map event, then its moves.
	private IEnumerator TurnRoutine()
	{
		m_State					= MapState.MS_Wait;
		ARMY_SIDE As			= GetTurnSide();
		Debug.Log( "Map : turn of " + As + ", date " + GameSingleton.Instance.GetDate() );
		if( m_MapBoard.GetRailStationCount( As ) > 0 )
		{
			GameContext.TrainInfo ti = GameSingleton.Instance.gameContext.m_TrainInfo;
			ti.Tr				= TrainResult.TR_Att_Defeat;
			yield return StartCoroutine( Transition( TransitionType.Trans_Train, null ) );
			if( IsTrainInReach( As ) && Random.Range( 0.0f, 1.0f ) < TRAIN_ATTACK_CHANCE )
			{
				yield return StartCoroutine( Transition( TransitionType.Trans_TrainAttack, null ) );
				if( !GameSingleton.Instance.GetMapInfo().IsEnvironmentInfoEnable( MapEventInfo.Me_Automatic ) )
				{
					LaunchTrainAttack( false );
					yield break;
				}
				yield return StartCoroutine( AttackGauge( GetOtherSide( As ), 0.5f, Random.Range( 0.0f, 1.0f ) ) );
				ti.Tr			= m_AttackPopup.IsSuccess() ? TrainResult.TR_Att_Complete : TrainResult.TR_Att_Defeat;
			}
			yield return StartCoroutine( TrainGain() );
		}
		yield return StartCoroutine( EventsAndMoves( As ) );
	}

	// The rest of a turn's start: one map event, maybe a storm, then the moves.
	private IEnumerator EventsAndMoves( ARMY_SIDE As )
	{
		yield return StartCoroutine( EventRoutine() );
		if( IsStormStop( As ) )
		{
			yield return StartCoroutine( Transition( TransitionType.Trans_Weather, null ) );
			m_State				= MapState.MS_Play;
			EndTurn();
			yield break;
		}
		yield return StartCoroutine( MoveRoutine( true ) );
	}

	// With the Storm option a storm may strike the side: it loses its moves, unless an umbrella
	// (used up) shelters it.
	private bool IsStormStop( ARMY_SIDE As )
	{
		if( !GameSingleton.Instance.GetMapInfo().IsEnvironmentInfoEnable( MapEventInfo.Me_Weather ) || Random.Range( 0.0f, 1.0f ) >= STORM_CHANCE )
		{
			return false;
		}
		if( GameSingleton.Instance.GetBonusCount( As, ShopItemList.SI_Umbrella ) > 0 )
		{
			UseBonus( As, ShopItemList.SI_Umbrella );
			return false;
		}
		return true;
	}

	// An enemy army stands next to one of the side's stations.
	private bool IsTrainInReach( ARMY_SIDE As )
	{
		foreach( Country ctry in m_MapBoard.m_CountryList )
		{
			if( ctry.m_Infos.m_bIsRailStation && ctry.m_Infos.m_ArmySide == As )
			{
				foreach( int nId in ctry.m_Infos.m_nNeighbourgArray )
				{
					if( IsEnemyArmyOn( nId, As ) )
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	// The train's gold (one bag a station) goes to the side, or to the enemy who robbed it.
	private IEnumerator TrainGain()
	{
		ARMY_SIDE As			= GetTurnSide();
		bool bRobbed			= GameSingleton.Instance.gameContext.m_TrainInfo.Tr == TrainResult.TR_Att_Complete;
		ARMY_SIDE AsGain		= bRobbed ? GetOtherSide( As ) : As;
		int nMoney				= m_MapBoard.GetRailStationCount( As );
		PlayScene( Sce_Type.Sce_Train, AsGain, nMoney, bRobbed ? 1 : 0 );
		PlaySceneSound( MapAudio.MapAud_Train, true );
		yield return StartCoroutine( CountGold( AsGain, nMoney ) );
		m_ScenePlayer.StopSound( (int)MapAudio.MapAud_Train );
		m_NetInterface.StopSceSound( (int)MapAudio.MapAud_Train );
		yield return StartCoroutine( Transition( bRobbed ? TransitionType.Trans_TrainRobed : TransitionType.Trans_TrainGain, null ) );
		ForceStopScene();
		m_NetInterface.StopScene();
	}

	// The side's controller gives its orders until the turn ends.
	private IEnumerator MoveRoutine( bool bNotice )
	{
		m_State					= MapState.MS_Wait;
		ARMY_SIDE As			= GetTurnSide();
		if( CheckEndOfGame() )
		{
			yield break;
		}
		if( bNotice )
		{
			yield return StartCoroutine( Transition( TransitionType.Trans_Move, null ) );
		}
		EnableButtons( !IsControllerIA( (int)As ), true, true );
		m_ControllerArray[ (int)As ].StartTurn();
		m_State					= MapState.MS_Play;
	}

	public void SetArmyPlayed( int nArmyId )
	{
		GameSingleton.Instance.GetMapInfo().ArmyArray[ nArmyId ].bAlreadyPlay = true;
		RefreshArmies();
	}

	private bool IsAllArmyPlayed( ARMY_SIDE As )
	{
		foreach( ArmyInfo army in GameSingleton.Instance.GetMapInfo().ArmyArray )
		{
			if( army.nSide == As && !army.bAlreadyPlay )
			{
				return false;
			}
		}
		return true;
	}

	// The other side plays; the date moves on each time the North's turn comes back.
	public void EndTurn()
	{
		if( m_State != MapState.MS_Play )
		{
			return;
		}
		m_State					= MapState.MS_Wait;
		GameSingleton gs		= GameSingleton.Instance;
		MapInfo info			= gs.GetMapInfo();
		ARMY_SIDE As			= GetOtherSide( info.nSideTurn );
		RemoveBlinkButton( m_SkipButton );
		m_NetInterface.RemoveBlinkButton( m_SkipButton.name );
		SetHLList( new int[ 0 ] );
		m_NetInterface.SetHLCountry( new int[ 0 ] );
		EnableButtons( false, true, true );
		gs.saveData.SetTurnSide( As );
		if( As == ARMY_SIDE.AS_North )
		{
			info.nDate++;
			UpdateDate( info.nDate, false );
			m_NetInterface.UpdateDate( info.nDate, false );
		}
		SetTurn( As, (int)info.GetDifficulty( As ) );
		m_NetInterface.SetTurnAnimation( As, (int)info.GetDifficulty( As ) );
		RefreshArmies();
		StartCoroutine( TurnRoutine() );
	}

	public static ARMY_SIDE GetOtherSide( ARMY_SIDE As )
	{
		return ( As == ARMY_SIDE.AS_North ) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
	}

	// A side with no army or no region left has lost the campaign.
	private bool CheckEndOfGame()
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		for( int i=0; i<2; ++i )
		{
			bool bHasArmy		= false;
			foreach( ArmyInfo army in info.ArmyArray )
			{
				bHasArmy		|= ( army.nSide == (ARMY_SIDE)i );
			}
			bool bHasCountry	= false;
			foreach( Country ctry in m_MapBoard.m_CountryList )
			{
				bHasCountry		|= ( ctry.m_Infos.m_ArmySide == (ARMY_SIDE)i );
			}
			if( !bHasArmy || !bHasCountry )
			{
				EndGame( GetOtherSide( (ARMY_SIDE)i ) );
				return true;
			}
		}
		return false;
	}

	// The player's result goes to the end scene; the slot is free for a new campaign.
	private void EndGame( ARMY_SIDE Winner )
	{
		m_State					= MapState.MS_End;
		GameSingleton gs		= GameSingleton.Instance;
		MapInfo info			= gs.GetMapInfo();
		GameContext.EndInfo end	= gs.gameContext.m_EndInfo;
		bool bBothHuman			= !IsControllerIA( 0 ) && !IsControllerIA( 1 );
		end.ArmySide			= ( bBothHuman || !IsControllerIA( (int)Winner ) ) ? Winner : GetOtherSide( Winner );
		end.bIsWin				= ( end.ArmySide == Winner );
		end.Diff				= info.GetDifficulty( end.ArmySide );
		end.nMonths				= info.nDate - info.nStartDate;
		m_NetInterface.SetEndParamters( end.bIsWin, end.ArmySide, end.Diff, end.nMonths );
		Debug.Log( "Map : campaign over, " + Winner + " wins after " + end.nMonths + " months" );
		gs.SetNewGame();
		SaveLoad.Save( gs.saveData );
		gs.LoadNetworkScene( "Ending" );
	}

	//------------------------------------------------------------------
	//	Board display
	//------------------------------------------------------------------
	public Country GetCountry( int nId )
	{
		return m_MapBoard.GetCountry( nId );
	}

	public Vector2 GetMapInputPos( Vector2 vInput )
	{
		return m_PinchManager.GetMapInputPos( vInput );
	}

	public int GetRailStationCount( ARMY_SIDE As )
	{
		return m_MapBoard.GetRailStationCount( As );
	}

	// Held regions are tinted with their side, neutral ones left to the map underneath.
	public void UpdateCountryHiding()
	{
		foreach( Country ctry in m_MapBoard.m_CountryList )
		{
			ctry.ShowHide( ctry.m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral );
		}
	}

	private void SetCountrySide( int nMapId, ARMY_SIDE As )
	{
		GameSingleton.Instance.GetMapInfo().SetCountrySide( nMapId, As );
		Country ctry			= GetCountry( nMapId );
		ctry.UpdateCountrySide( As );
		ctry.ShowHide( As != ARMY_SIDE.AS_Neutral );
		m_NetInterface.SetCountrySide( nMapId, As, true );
		Debug.Log( "Map : " + ctry.m_Infos.m_sName + " held by " + As );
	}

	public void SetHLList( int[] ctrArray )
	{
		foreach( int nId in m_HLArray )
		{
			Country ctry		= GetCountry( nId );
			ctry.ShowHide( ctry.m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral );
		}
		m_HLArray				= ctrArray;
		foreach( int nId in m_HLArray )
		{
			Country ctry		= GetCountry( nId );
			ctry.m_Sprite.gameObject.SetActiveRecursively( true );
			ctry.SetColor( COLORHL );
		}
	}

	// One sprite per army, at its region's pivot, showing its side and size and whether it has played.
	private void RefreshArmies()
	{
		GameSingleton gs		= GameSingleton.Instance;
		ArmyInfo[] armies		= gs.GetMapInfo().ArmyArray;
		while( m_ArmySpriteList.Count < armies.Length )
		{
			PackedSprite ps		= gs.InstantiatePackedSprite( ArmyPrefab );
			Tools.SetParentCamera( ps.gameObject, m_MapBoard.BackGroundMap );
			if( m_NetBehavior == NetworkBehavior.Server )
			{
				m_NetInterface.SetParentMap( ps.networkView.viewID );
			}
			m_ArmySpriteList.Add( ps );
		}
		while( m_ArmySpriteList.Count > armies.Length )
		{
			GameSingleton.DestroyNetworkObject( m_ArmySpriteList[ armies.Length ].gameObject );
			m_ArmySpriteList.RemoveAt( armies.Length );
		}
		for( int i=0; i<armies.Length; ++i )
		{
			PackedSprite ps		= m_ArmySpriteList[ i ];
			Vector3 vPos		= GetCountry( armies[ i ].nMapId ).m_Infos.m_vPivot;
			vPos.z				= ARMY_Z;
			ps.transform.localPosition = vPos;
			int nAnim			= (int)armies[ i ].nSide * 3 + armies[ i ].GetArmySize();
			ps.PlayAnim( nAnim );
			m_NetInterface.PlayPsAnim( ps.gameObject, nAnim );
			foreach( PackedSprite child in ps.GetComponentsInChildren<PackedSprite>() )
			{
				if( child.name == "PlayedArmy" )
				{
					child.renderer.enabled = armies[ i ].bAlreadyPlay;
				}
			}
			m_NetInterface.SetArmyPlayed( ps.gameObject, armies[ i ].bAlreadyPlay );
		}
	}

	public void SetParentCamera( GameObject go )
	{
		GameObject cam			= GameObject.Find( "Main Camera" );
		if( cam != null )
		{
			Tools.SetParentCamera( go, cam );
		}
	}

	public void SetParentMap( GameObject go )
	{
		Tools.SetParentCamera( go, m_MapBoard.BackGroundMap );
	}

	public void EnableButtons( bool bEnable, bool bMenuEnable, bool bSend )
	{
		Tools.EnableBtn( m_SkipButton, bEnable );
		Tools.EnableBtn( m_ShopButton, bEnable );
		Tools.EnableBtn( m_MenuButton, bMenuEnable );
		if( bSend )
		{
			m_NetInterface.EnableButtons( bEnable, bMenuEnable );
		}
	}

	//------------------------------------------------------------------
	//	Moves
	//------------------------------------------------------------------
	/// <summary>
	/// Where an army that has not played may go: the neighbours of its region, and the stations the
	/// side's railways take it to.
	/// </summary>
	public int[] GetReachableCountries( int nArmyId )
	{
		ArmyInfo army			= GameSingleton.Instance.GetMapInfo().ArmyArray[ nArmyId ];
		List<int> list			= new List<int>( GetCountry( army.nMapId ).m_Infos.m_nNeighbourgArray );
		float fStart			= 0.0f;
		float fEnd				= 0.0f;
		float fTime				= 0.0f;
		foreach( Country ctry in m_MapBoard.m_CountryList )
		{
			int nId				= ctry.m_Infos.m_nId;
			if( !list.Contains( nId ) && m_MapBoard.GetRailWayTo( army.nMapId, nId, army.nSide, ref fStart, ref fEnd, ref fTime ) != -1 && !IsEnemyArmyOn( nId, army.nSide ) )
			{
				list.Add( nId );
			}
		}
		return list.ToArray();
	}

	private bool IsEnemyArmyOn( int nMapId, ARMY_SIDE As )
	{
		int nArmy				= -1;
		ARMY_SIDE AsArmy		= GameSingleton.Instance.GetMapInfo().GetArmyOnMapId( nMapId, ref nArmy );
		return AsArmy != As && AsArmy != ARMY_SIDE.AS_Neutral;
	}

	public void MoveArmy( int nArmyId, int nMapId )
	{
		m_State					= MapState.MS_Move;
		StartCoroutine( MoveArmyRoutine( nArmyId, nMapId ) );
	}

	private IEnumerator MoveArmyRoutine( int nArmyId, int nMapId )
	{
		GameSingleton gs		= GameSingleton.Instance;
		MapInfo info			= gs.GetMapInfo();
		ArmyInfo army			= info.ArmyArray[ nArmyId ];
		ARMY_SIDE As			= army.nSide;
		bool bEnemy				= IsEnemyArmyOn( nMapId, As );
		SetHLList( new int[ 0 ] );
		m_NetInterface.SetHLCountry( new int[ 0 ] );
		ShowArmyInfo( false, GetPopupPos( As ), null );
		m_NetInterface.ShowArmyInfo( false, GetPopupPos( As ), null );
		EnableButtons( false, true, true );
		Debug.Log( "Map : " + As + " army " + nArmyId + " goes from " + army.nMapId + " to " + nMapId );

		Vector2 vStart			= GetCountry( army.nMapId ).m_Infos.m_vPivot;
		Vector2 vEnd			= GetCountry( nMapId ).m_Infos.m_vPivot;
		float fSplineStart		= 0.0f;
		float fSplineEnd		= 0.0f;
		float fTime				= 0.0f;
		int nRw					= -1;
		m_MoveInfo				= new MoveInfo();
		if( GetCountry( army.nMapId ).m_Infos.IsNeighbourg( nMapId ) == -1 )
		{
			nRw					= m_MapBoard.GetRailWayTo( army.nMapId, nMapId, As, ref fSplineStart, ref fSplineEnd, ref fTime );
			m_MoveInfo.InitSplineMove( vStart, vEnd, fSplineStart, fSplineEnd, nRw, Time.time, fTime );
			m_MapBoard.ShowHideRailway( nRw, true, (int)As );
			m_NetInterface.ShowRailway( nRw, true, As );
		}
		else
		{
			// An attack stops halfway, at the border.
			m_MoveInfo.InitMove( vStart, bEnemy ? ( vStart + vEnd ) * 0.5f : vEnd, Time.time, MOVE_TIME, nMapId );
		}
		// The free version makes a human side wait longer at each move. The online client's side
		// waits on the client's version; its countdown is shown there, the host waits its time.
		bool bClient			= IsControllerClient( (int)As );
		m_MoveInfo.bIsFreemium	= ( bClient ? gs.gameContext.m_NetInfo.m_bClientFreemium : GameSingleton.IsFreemiumVersion() ) && !IsControllerIA( (int)As );
		if( m_MoveInfo.bIsFreemium )
		{
			m_MoveInfo.Pause();
			float fWait			= gs.m_FreeManager.GetAddTime( (int)As );
			gs.m_FreeManager.ShowTempoPopup( "str_free_wait_move", fWait, new FreePopupTempo.DelegateOnEndTimer( OnFreeWaitEnd ), As, FreePopupTempo.PopupAlign.Center );
			if( bClient )
			{
				Invoke( "OnFreeWaitEnd", fWait );
			}
		}

		PackedSprite ps			= m_ArmySpriteList[ nArmyId ];
		bool bMenuPause			= false;
		bool bEnd				= false;
		while( !bEnd )
		{
			yield return null;
			if( m_bIsPaused != bMenuPause && !( m_MoveInfo.IsInPause() && !bMenuPause ) )
			{
				bMenuPause		= m_bIsPaused;
				if( bMenuPause )
				{
					m_MoveInfo.Pause();
				}
				else
				{
					m_MoveInfo.Resume();
				}
			}
			if( m_MoveInfo.IsInPause() )
			{
				continue;
			}
			Vector3 vPos		= Vector3.zero;
			if( nRw != -1 )
			{
				float fRatio	= Mathf.Min( 1.0f, ( Time.time - m_MoveInfo.fStartTime ) / m_MoveInfo.fTotalTime );
				vPos			= m_MapBoard.GetRailPos( nRw, Mathf.Lerp( m_MoveInfo.fSplineStart, m_MoveInfo.fSplineEnd, fRatio ) );
				bEnd			= fRatio >= 1.0f;
			}
			else
			{
				bEnd			= m_MoveInfo.GetPositionInTime( Time.time, ref vPos );
			}
			vPos.z				= ARMY_Z;
			ps.transform.localPosition = vPos;
		}
		if( nRw != -1 )
		{
			m_MapBoard.ShowHideRailway( nRw, false, (int)As );
			m_NetInterface.ShowRailway( nRw, false, As );
		}

		if( bEnemy )
		{
			int nDef			= -1;
			info.GetArmyOnMapId( nMapId, ref nDef );
			yield return StartCoroutine( AttackRoutine( nArmyId, nDef ) );
		}
		else if( info.GetCountrySide( nMapId ) == GetOtherSide( As ) && GetCountry( nMapId ).m_Infos.m_bIsRailStation )
		{
			yield return StartCoroutine( FortRoutine( nArmyId, nMapId ) );
		}
		else
		{
			yield return StartCoroutine( EnterCountry( army, nMapId ) );
			yield return StartCoroutine( MoveRoutine( false ) );
		}
	}

	private void OnFreeWaitEnd()
	{
		m_MoveInfo.Resume();
	}

	/// <summary>
	/// The army takes the region: it joins an army of its side there, takes the region from its
	/// owner, and picks up the chest lying there.
	/// </summary>
	private IEnumerator EnterCountry( ArmyInfo army, int nMapId )
	{
		GameSingleton gs		= GameSingleton.Instance;
		MapInfo info			= gs.GetMapInfo();
		ARMY_SIDE As			= army.nSide;
		int nArmyId				= System.Array.IndexOf( info.ArmyArray, army );
		gs.saveData.UpdateMapArmy( ref nArmyId, nMapId, true );
		if( info.GetCountrySide( nMapId ) != As )
		{
			SetCountrySide( nMapId, As );
		}
		RefreshArmies();
		int nGold				= TreasureMng.GetTreasure( nMapId );
		if( nGold > 0 )
		{
			m_NetInterface.DeleteTreasure( nMapId );
			PlayScene( Sce_Type.Sce_Treasure, As, nGold, 0 );
			yield return StartCoroutine( CountGold( As, nGold ) );
			yield return StartCoroutine( Transition( TransitionType.Trans_TreasureFound, nGold ) );
			ForceStopScene();
			m_NetInterface.StopScene();
		}
	}

	// The army leaves the map; the side's count of lost armies goes up.
	private void RemoveArmy( ArmyInfo army )
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		info.AddPlayerInfo( (int)army.nSide, PlayerInfo.InfoType.DeathArmy, 1 );
		info.RemoveArmy( System.Array.IndexOf( info.ArmyArray, army ) );
		Debug.Log( "Map : " + army.nSide + " army lost" );
	}

	//------------------------------------------------------------------
	//	Fights
	//------------------------------------------------------------------
	public static PopupArmyInfoPos GetPopupPos( ARMY_SIDE As )
	{
		return ( As == ARMY_SIDE.AS_South ) ? PopupArmyInfoPos.PAIP_Right : PopupArmyInfoPos.PAIP_Left;
	}

	private ArmyInfoPopup GetArmyInfoPopup( int nId )
	{
		return ( nId == (int)PopupArmyInfoPos.PAIP_Right ) ? m_RightArmyInfo : m_LeftArmyInfo;
	}

	public void ShowArmyInfo( bool bShow, PopupArmyInfoPos PosType, ArmyInfo info )
	{
		ArmyInfoPopup popup		= GetArmyInfoPopup( (int)PosType );
		popup.ShowHide( bShow );
		if( bShow )
		{
			popup.SetInfo( info, GetCountry( info.nMapId ), GetCharacter( info.nSide ) );
		}
	}

	// The defender's counts are not known to the attacker: its popup only shows who defends.
	public void ShowDefenderPopup( bool bFortAttack, ARMY_SIDE As )
	{
		string sCtry			= ( bFortAttack && s_nFortMapId != -1 ) ? GetCountry( s_nFortMapId ).m_Infos.m_sName : string.Empty;
		GetArmyInfoPopup( (int)GetPopupPos( As ) ).ShowDefender( bFortAttack, sCtry, GetCharacter( As ) );
	}

	public AttackPopup GetAttackPopup()
	{
		return m_AttackPopup;
	}

	public void LaunchAttackPopup( ARMY_SIDE As, float fChance, float fValue )
	{
		m_AttackPopup.Init( As, fChance, fValue );
	}

	public void SetEndArmyInfo( int nId, ArmyInfo info )
	{
		GetArmyInfoPopup( nId ).SetEndInfo( info );
	}

	public void UpdateArmyInfoAnim( int nId, float fCoeff )
	{
		GetArmyInfoPopup( nId ).UpdateInfos( fCoeff );
	}

	public void SetArmyInfoResultAnim( int nId, ArmyInfoPopup.BattleResult Result )
	{
		GetArmyInfoPopup( nId ).SetBattleResultAnim( Result );
	}

	// The gauge swings to the roll: the attacker wins when the roll is under its chance.
	private IEnumerator AttackGauge( ARMY_SIDE As, float fChance, float fValue )
	{
		LaunchAttackPopup( As, fChance, fValue );
		m_NetInterface.ShowAttackPopup( true, As, fChance, fValue );
		float fStart			= Time.time;
		while( Time.time - fStart < ATTACK_ANIM_TIME )
		{
			float fCoeff		= ( Time.time - fStart ) / ATTACK_ANIM_TIME;
			m_AttackPopup.SetAnimTime( fCoeff );
			m_NetInterface.UpdateAttackInfo( fCoeff );
			yield return null;
		}
		m_AttackPopup.SetAnimTime( 1.0f );
		m_NetInterface.UpdateAttackInfo( 1.0f );
		yield return StartCoroutine( Wait( RESULT_ANIM_TIME ) );
		m_AttackPopup.ShowHide( false );
		m_NetInterface.ShowAttackPopup( false, As, fChance, fValue );
		Debug.Log( "Map : attack of " + As + ( m_AttackPopup.IsSuccess() ? " succeeds" : " fails" ) );
	}

	private void KeepFightStart( ArmyInfo att, ArmyInfo def )
	{
		ArmyInfo[] armies		= { att, def };
		for( int i=0; i<2; ++i )
		{
			s_FightStartArray[ i ].nInf = ( armies[ i ] != null ) ? armies[ i ].nInf : 0;
			s_FightStartArray[ i ].nCav = ( armies[ i ] != null ) ? armies[ i ].nCav : 0;
			s_FightStartArray[ i ].nArt = ( armies[ i ] != null ) ? armies[ i ].nArt : 0;
		}
	}

	// An army meets an enemy army: the battle is played, or settled by the gauge in the automatic game.
	private IEnumerator AttackRoutine( int nAtt, int nDef )
	{
		GameSingleton gs		= GameSingleton.Instance;
		MapInfo info			= gs.GetMapInfo();
		ArmyInfo att			= info.ArmyArray[ nAtt ];
		ArmyInfo def			= info.ArmyArray[ nDef ];
		KeepFightStart( att, def );
		ShowArmyInfo( true, GetPopupPos( att.nSide ), att );
		m_NetInterface.ShowArmyInfo( true, GetPopupPos( att.nSide ), att );
		ShowDefenderPopup( false, def.nSide );
		m_NetInterface.ShowDefenderPopup( false, def.nSide );
		GameContext.BattleInfo bi = gs.gameContext.m_BattleInfo;
		bi.AttackerSide			= att.nSide;
		bi.nArmyIdAtt			= nAtt;
		bi.nArmyIdDef			= nDef;
		if( !info.IsEnvironmentInfoEnable( MapEventInfo.Me_Automatic ) )
		{
			yield return StartCoroutine( Transition( TransitionType.Trans_Battle, null ) );
			LaunchBattle( nAtt, GetBattleMapId( def.nMapId ), false, nDef );
			yield break;
		}
		float fAtt				= att.GetArmyStrength();
		yield return StartCoroutine( AttackGauge( att.nSide, fAtt / ( fAtt + def.GetArmyStrength() ), Random.Range( 0.0f, 1.0f ) ) );
		bool bWin				= m_AttackPopup.IsSuccess();
		ArmyInfo winner			= bWin ? att : def;
		ArmyInfo loser			= bWin ? def : att;
		info.UpdateArmy( System.Array.IndexOf( info.ArmyArray, winner ), winner.SetArmyStrength( winner.GetArmyStrength() * 3 / 4 ) );
		info.UpdateArmy( System.Array.IndexOf( info.ArmyArray, loser ), loser.SetArmyStrength( loser.GetArmyStrength() / 2 ) );
		bi.Br					= bWin ? BattleResult.BR_Def_Retreat : BattleResult.BR_Att_Retreat;
		yield return StartCoroutine( FightResult( TransitionType.Trans_Battle ) );
	}

	// An army enters an enemy station: its fort is stormed, or the gauge decides in the automatic game.
	private IEnumerator FortRoutine( int nArmyId, int nMapId )
	{
		GameSingleton gs		= GameSingleton.Instance;
		MapInfo info			= gs.GetMapInfo();
		ArmyInfo army			= info.ArmyArray[ nArmyId ];
		s_nFortArmyId			= nArmyId;
		s_nFortMapId			= nMapId;
		KeepFightStart( army, null );
		ShowArmyInfo( true, GetPopupPos( army.nSide ), army );
		m_NetInterface.ShowArmyInfo( true, GetPopupPos( army.nSide ), army );
		ShowDefenderPopup( true, GetOtherSide( army.nSide ) );
		m_NetInterface.ShowDefenderPopup( true, GetOtherSide( army.nSide ) );
		if( !info.IsEnvironmentInfoEnable( MapEventInfo.Me_Automatic ) )
		{
			yield return StartCoroutine( Transition( TransitionType.Trans_FortAttack, null ) );
			LaunchFortAttack( nArmyId, nMapId, (int)army.nSide );
			yield break;
		}
		float fAtt				= army.GetArmyStrength();
		yield return StartCoroutine( AttackGauge( army.nSide, fAtt / ( fAtt + GetFortStrength() ), Random.Range( 0.0f, 1.0f ) ) );
		gs.gameContext.m_FortInfo.Fr = m_AttackPopup.IsSuccess() ? FortResult.FR_Att_Complete : FortResult.FR_Att_Defeat;
		yield return StartCoroutine( FightResult( TransitionType.Trans_FortAttack ) );
	}

	// An enemy station is a fort: it holds as half a battle's army.
	public static int GetFortStrength()
	{
		return ArmyInfo.GetStandardArmyStrength() / 2;
	}

	// The battlefield is picked from the region's ground: open (plain, canyon) gives field 0, the
	// river share field 1.
	private int GetBattleMapId( int nMapId )
	{
		CountryInfos infos		= GetCountry( nMapId ).m_Infos;
		float fOpen				= infos.m_fPlainPercent + infos.m_fCanyonPercent;
		return ( Random.Range( 0.0f, fOpen + infos.m_fRiverPercent ) < fOpen ) ? 0 : 1;
	}

	/// <summary>
	/// Loads the battle between two armies (nArmyIdAtt -1: a debug battle, no army involved).
	/// </summary>
	public void LaunchBattle( int nArmyIdAtt, int nBattleMapId, bool bIsReload, int nArmyIdDef )
	{
		GameSingleton gs		= GameSingleton.Instance;
		GameContext gc			= gs.gameContext;
		gc.m_bIsDebugLaunch		= ( nArmyIdAtt == -1 );
		if( gc.m_bIsDebugLaunch )
		{
			gc.m_BattleInfo.AttackerSide = GetTurnSide();
		}
		gc.m_BattleInfo.nArmyIdAtt = nArmyIdAtt;
		gc.m_BattleInfo.nArmyIdDef = nArmyIdDef;
		gc.BattleMapId			= nBattleMapId;
		m_NetInterface.SetBattleMapId( nBattleMapId );
		gc.m_bIsBattleReload	= bIsReload;
		gc.m_FromScene			= SceneFrom.From_Map;
		Debug.Log( "Map : battle " + nBattleMapId + ", army " + nArmyIdAtt + " attacks army " + nArmyIdDef );
		gs.LoadNetworkScene( "Battle" );
	}

	/// <summary>
	/// Loads the storming of the fort of region nMapId by army nArmyId of side nSide (-1: a debug
	/// fort, the side to play attacks).
	/// </summary>
	public void LaunchFortAttack( int nArmyId, int nMapId, int nSide )
	{
		GameSingleton gs		= GameSingleton.Instance;
		GameContext gc			= gs.gameContext;
		gc.m_bIsDebugLaunch		= ( nArmyId == -1 );
		gc.m_FortInfo.AttackerSide = ( nSide == -1 ) ? GetTurnSide() : (ARMY_SIDE)nSide;
		m_NetInterface.SetFortInfo( gc.m_FortInfo.AttackerSide, gc.m_bIsDebugLaunch );
		gc.m_FromScene			= SceneFrom.From_Map;
		Debug.Log( "Map : fort attack of " + gc.m_FortInfo.AttackerSide + " on " + nMapId );
		gs.LoadNetworkScene( "FortAttack" );
	}

	/// <summary>
	/// Loads the attack of the side to play's train by the other side (bIsDebug: a debug launch).
	/// </summary>
	public void LaunchTrainAttack( bool bIsDebug )
	{
		GameSingleton gs		= GameSingleton.Instance;
		GameContext gc			= gs.gameContext;
		gc.m_bIsDebugLaunch		= bIsDebug;
		gc.m_TrainInfo.AttackerSide = GetOtherSide( GetTurnSide() );
		m_NetInterface.SetAttInfo( gc.m_TrainInfo.AttackerSide, bIsDebug );
		gc.m_FromScene			= SceneFrom.From_Map;
		Debug.Log( "Map : train attack of " + gc.m_TrainInfo.AttackerSide );
		gs.LoadNetworkScene( "TrainAttack" );
	}

	/// <summary>
	/// Shows a battle's or a fort attack's result (counts going down, win, retreat or defeat) and
	/// applies it: the loser retreats to a region of its side next door or is lost, and a winning
	/// attacker takes the region.
	/// </summary>
	private IEnumerator FightResult( TransitionType Type )
	{
		m_State					= MapState.MS_Wait;
		GameSingleton gs		= GameSingleton.Instance;
		GameContext gc			= gs.gameContext;
		MapInfo info			= gs.GetMapInfo();
		bool bFort				= ( Type == TransitionType.Trans_FortAttack );
		ArmyInfo att			= info.ArmyArray[ bFort ? s_nFortArmyId : gc.m_BattleInfo.nArmyIdAtt ];
		ArmyInfo def			= bFort ? null : info.ArmyArray[ gc.m_BattleInfo.nArmyIdDef ];
		int nMapId				= bFort ? s_nFortMapId : def.nMapId;
		BattleResult Br			= gc.m_BattleInfo.Br;
		if( bFort )
		{
			Br					= ( gc.m_FortInfo.Fr == FortResult.FR_Att_Complete ) ? BattleResult.BR_Def_Defeat : BattleResult.BR_Att_Retreat;
			UseFightBonus( att.nSide, false );
			UseFightBonus( GetOtherSide( att.nSide ), false );
		}
		bool bAttWin			= ( Br == BattleResult.BR_Def_Retreat || Br == BattleResult.BR_Def_Defeat );
		if( bFort && !bAttWin )
		{
			info.UpdateArmy( System.Array.IndexOf( info.ArmyArray, att ), att.SetArmyStrength( att.GetArmyStrength() * 2 / 3 ) );
		}

		// The counts go down from what they were before the fight.
		ArmyInfo[] armies		= { att, def };
		ArmyInfoPopup.BattleResult[] results = new ArmyInfoPopup.BattleResult[ 2 ];
		// An army left with no soldier is lost, whatever the result says.
		results[ 0 ]			= ( Br == BattleResult.BR_Att_Defeat || att.GetSoldiersCount() == 0 ) ? ArmyInfoPopup.BattleResult.Defeat : bAttWin ? ArmyInfoPopup.BattleResult.Win : ArmyInfoPopup.BattleResult.Retreat;
		results[ 1 ]			= ( Br == BattleResult.BR_Def_Defeat || def == null || def.GetSoldiersCount() == 0 ) ? ArmyInfoPopup.BattleResult.Defeat : !bAttWin ? ArmyInfoPopup.BattleResult.Win : ArmyInfoPopup.BattleResult.Retreat;
		for( int i=0; i<2; ++i )
		{
			if( armies[ i ] == null )
			{
				continue;
			}
			int nPos			= (int)GetPopupPos( armies[ i ].nSide );
			ArmyInfo start		= armies[ i ].GetClone();
			start.nInf			= s_FightStartArray[ i ].nInf;
			start.nCav			= s_FightStartArray[ i ].nCav;
			start.nArt			= s_FightStartArray[ i ].nArt;
			ShowArmyInfo( true, (PopupArmyInfoPos)nPos, start );
			m_NetInterface.ShowArmyInfo( true, (PopupArmyInfoPos)nPos, start );
			SetEndArmyInfo( nPos, armies[ i ] );
			m_NetInterface.SetEndArmyInfo( nPos, armies[ i ] );
		}
		float fStart			= Time.time;
		while( Time.time - fStart < RESULT_ANIM_TIME )
		{
			for( int i=0; i<2; ++i )
			{
				if( armies[ i ] != null )
				{
					int nPos	= (int)GetPopupPos( armies[ i ].nSide );
					UpdateArmyInfoAnim( nPos, ( Time.time - fStart ) / RESULT_ANIM_TIME );
					m_NetInterface.UpdateArmyInfoAnim( nPos, ( Time.time - fStart ) / RESULT_ANIM_TIME );
				}
			}
			yield return null;
		}
		for( int i=0; i<2; ++i )
		{
			if( armies[ i ] != null )
			{
				int nPos		= (int)GetPopupPos( armies[ i ].nSide );
				UpdateArmyInfoAnim( nPos, 1.0f );
				SetArmyInfoResultAnim( nPos, results[ i ] );
				m_NetInterface.SetArmyInfoResultAnim( nPos, (int)results[ i ] );
			}
		}
		Debug.Log( "Map : result " + Br + ( bFort ? " (fort)" : string.Empty ) );
		TransitionType TypeResult = bFort ? ( bAttWin ? TransitionType.Trans_FortWin : TransitionType.Trans_FortLose )
										  : ( bAttWin ? TransitionType.Trans_BattleWin : TransitionType.Trans_BattleLose );
		yield return StartCoroutine( Transition( TypeResult, null ) );
		for( int i=0; i<2; ++i )
		{
			ShowArmyInfo( false, (PopupArmyInfoPos)i, null );
			m_NetInterface.ShowArmyInfo( false, (PopupArmyInfoPos)i, null );
		}

		att.bAlreadyPlay		= true;
		if( def != null && results[ 1 ] == ArmyInfoPopup.BattleResult.Retreat )
		{
			int nRetreat		= GetRetreatCountry( def );
			if( nRetreat == -1 )
			{
				yield return StartCoroutine( Transition( TransitionType.Trans_RetreatFail, null ) );
				results[ 1 ]	= ArmyInfoPopup.BattleResult.Defeat;
			}
			else
			{
				int nDef		= System.Array.IndexOf( info.ArmyArray, def );
				bool bPlayed	= def.bAlreadyPlay;
				gs.saveData.UpdateMapArmy( ref nDef, nRetreat, true );
				info.ArmyArray[ nDef ].bAlreadyPlay = bPlayed;
			}
		}
		if( def != null && results[ 1 ] == ArmyInfoPopup.BattleResult.Defeat )
		{
			RemoveArmy( def );
		}
		if( results[ 0 ] == ArmyInfoPopup.BattleResult.Defeat )
		{
			RemoveArmy( att );
		}
		RefreshArmies();
		if( bAttWin && results[ 0 ] != ArmyInfoPopup.BattleResult.Defeat )
		{
			yield return StartCoroutine( EnterCountry( att, nMapId ) );
		}
		s_nFortArmyId			= -1;
		s_nFortMapId			= -1;
		yield return StartCoroutine( MoveRoutine( false ) );
	}

	// A region of the army's side next to it with no enemy army, or -1.
	private int GetRetreatCountry( ArmyInfo army )
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		foreach( int nId in GetCountry( army.nMapId ).m_Infos.m_nNeighbourgArray )
		{
			if( info.GetCountrySide( nId ) == army.nSide && !IsEnemyArmyOn( nId, army.nSide ) )
			{
				return nId;
			}
		}
		return -1;
	}

	// Back from the train attack: the gold goes to the robber or to its owner, then the turn goes on.
	private IEnumerator TrainReturn()
	{
		m_State					= MapState.MS_Wait;
		UseFightBonus( GetTurnSide(), false );
		UseFightBonus( GetOtherSide( GetTurnSide() ), true );
		yield return StartCoroutine( TrainGain() );
		yield return StartCoroutine( EventsAndMoves( GetTurnSide() ) );
	}

	// A mini-game uses up the extra life of a human side taking part, and the train attacker's faster
	// shooting.
	private void UseFightBonus( ARMY_SIDE As, bool bShootSpeed )
	{
		if( !IsControllerIA( (int)As ) )
		{
			UseBonus( As, ShopItemList.SI_LiveUp );
			if( bShootSpeed )
			{
				UseBonus( As, ShopItemList.SI_ShootSpeed );
			}
		}
	}

	//------------------------------------------------------------------
	//	Map events
	//------------------------------------------------------------------
	public int GetActualEvent()
	{
		return ( m_nActualEvent != -1 ) ? (int)m_MapEventArray[ m_nActualEvent ].mapEventType : -1;
	}

	public int GetEventMapId()
	{
		return m_nEventMapId;
	}

	public bool IsMapAttackAvoid()
	{
		return m_bMapAttackAvoid;
	}

	/// <summary>
	/// At most one event a turn, the first of the file that strikes (outlaws with the Attack option,
	/// reinforcements with the Renfort option); a singular event strikes once a campaign.
	/// </summary>
	private IEnumerator EventRoutine()
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		for( int i=0; i<m_MapEventArray.Length; ++i )
		{
			MapEvent ev			= m_MapEventArray[ i ];
			bool bAttack		= ( ev.mapEventType != MapEventType.Evt_Renfort );
			if( ( ev.m_bIsSingular && ( info.nEventDoneMask & ( 1 << i ) ) != 0 )
				|| !info.IsEnvironmentInfoEnable( bAttack ? MapEventInfo.Me_Attack : MapEventInfo.Me_Renfort ) )
			{
				continue;
			}
			int nMapId			= ev.ComputeMapEvent( this );
			if( nMapId == -1 )
			{
				continue;
			}
			if( ev.m_bIsSingular )
			{
				info.nEventDoneMask |= 1 << i;
			}
			ARMY_SIDE As		= info.GetCountrySide( nMapId );
			int nArmy			= -1;
			bool bArmy			= info.GetArmyOnMapId( nMapId, ref nArmy ) != ARMY_SIDE.AS_Neutral;
			m_bMapAttackAvoid	= bAttack && !bArmy;
			InitMapEvent( As, i, nMapId, GetCountry( nMapId ).m_Infos.m_vPivot );
			m_NetInterface.InitMapEvent( As, i, nMapId, GetCountry( nMapId ).m_Infos.m_vPivot );
			yield return StartCoroutine( Transition( bAttack ? TransitionType.Trans_IndianAttk : TransitionType.Trans_Renfort, bArmy ) );
			PlayMapEvent( false );
			m_NetInterface.PlayMapEvent( false );
			while( !ev.UpdateMapEvent( this, false ) )
			{
				yield return null;
			}
			StopMapEvent();
			m_NetInterface.StopMapEvent();
			yield return StartCoroutine( Transition( bAttack ? TransitionType.Trans_IndianResult : TransitionType.Trans_RenfortSuccess, m_bEventWin ) );
			if( m_bEventPlunder )
			{
				m_bEventPlunder	= false;
				SetCountrySide( nMapId, ARMY_SIDE.AS_Neutral );
				RefreshArmies();
			}
			m_nActualEvent		= -1;
			m_bMapAttackAvoid	= false;
			yield break;
		}
	}

	public void InitMapEvent( ARMY_SIDE As, int nEventId, int nMapEventId, Vector2 vPos )
	{
		m_nActualEvent			= nEventId;
		m_nEventMapId			= nMapEventId;
		m_MapEventArray[ nEventId ].SetMapEventMapId( As, nMapEventId, vPos );
	}

	public void PlayMapEvent( bool bLoop )
	{
		m_MapEventArray[ m_nActualEvent ].Play( bLoop );
	}

	public void StopMapEvent()
	{
		if( m_nActualEvent != -1 )
		{
			m_MapEventArray[ m_nActualEvent ].DisableMapEvent();
		}
		if( m_NetBehavior == NetworkBehavior.Client )
		{
			m_nActualEvent		= -1;
		}
	}

	// Hides the sprites of the events whose bit is set in nMask.
	public void DisableMapEvent( int nMask )
	{
		for( int i=0; i<m_MapEventArray.Length; ++i )
		{
			if( ( nMask & ( 1 << i ) ) != 0 )
			{
				m_MapEventArray[ i ].DisableMapEvent();
			}
		}
	}

	/// <summary>
	/// Outlaws strike the event's region: an army there loses a third of its strength (they win if
	/// it is lost); with no army to fight them they plunder the region, which falls out of its
	/// owner's hands, unless it is a station whose fort keeps them away.
	/// </summary>
	public void ResolveEventAttack()
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		int nArmy				= -1;
		ARMY_SIDE As			= info.GetArmyOnMapId( m_nEventMapId, ref nArmy );
		m_bEventWin				= false;
		if( As != ARMY_SIDE.AS_Neutral )
		{
			ArmyInfo army		= info.ArmyArray[ nArmy ];
			info.UpdateArmy( nArmy, army.SetArmyStrength( army.GetArmyStrength() * 2 / 3 ) );
			if( army.GetSoldiersCount() == 0 )
			{
				RemoveArmy( army );
				m_bEventWin		= true;
			}
		}
		else if( !GetCountry( m_nEventMapId ).m_Infos.m_bIsRailStation )
		{
			m_bEventPlunder		= true;
			m_bEventWin			= true;
		}
		RefreshArmies();
	}

	// Reinforcements join the army of the event's region: half a battle's infantry.
	public void ResolveRenfort()
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		int nArmy				= -1;
		if( info.GetArmyOnMapId( m_nEventMapId, ref nArmy ) != ARMY_SIDE.AS_Neutral )
		{
			info.ArmyArray[ nArmy ].nInf += Mathf.Max( 1, GameSingleton.Instance.gameConfig.BattleInfUnitsCount / 2 );
			RefreshArmies();
		}
		m_bEventWin				= true;
	}

	//------------------------------------------------------------------
	//	Gold, bonus and shop
	//------------------------------------------------------------------
	public ArmyGoldPopup GetGoldPopup()
	{
		return m_GoldPopup;
	}

	public ShopPopup GetShopPopup()
	{
		return m_ShopPopup;
	}

	private void AddMoney( ARMY_SIDE As, int nMoney )
	{
		GameSingleton.Instance.GetMapInfo().MoneyArray[ (int)As ] += nMoney;
		UpdateGold();
	}

	public void UpdateGold()
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		for( int i=0; i<2; ++i )
		{
			m_GoldPopup.SetInfos( i, info.MoneyArray[ i ] );
			m_NetInterface.SetArmyGoldInfos( i, info.MoneyArray[ i ] );
		}
	}

	public void AddBonusInfo( int nSide, ShopItemList Si )
	{
		m_GoldPopup.AddBonus( nSide, Si );
	}

	public void UseBonusInfo( int nSide, ShopItemList Si )
	{
		m_GoldPopup.UseBonus( nSide, Si );
	}

	private void UseBonus( ARMY_SIDE As, ShopItemList Si )
	{
		MapInfo info			= GameSingleton.Instance.GetMapInfo();
		int nSlot				= (int)As * 3 + (int)Si;
		if( info.BonusArray[ nSlot ] > 0 )
		{
			info.BonusArray[ nSlot ]--;
			UseBonusInfo( (int)As, Si );
			m_NetInterface.UseBonusInfo( (int)As, Si );
		}
	}

	// Bit (side * 3 + item) set: the side holds that item.
	private int GetItemMask()
	{
		int[] bonus				= GameSingleton.Instance.GetMapInfo().BonusArray;
		int nMask				= 0;
		for( int i=0; i<bonus.Length; ++i )
		{
			nMask				|= ( bonus[ i ] > 0 ) ? ( 1 << i ) : 0;
		}
		return nMask;
	}

	public void UpdateItemInfo( int nMask )
	{
		for( int i=0; i<2; ++i )
		{
			m_GoldPopup.MaskBonus( i );
			for( int j=0; j<3; ++j )
			{
				if( ( nMask & ( 1 << ( i * 3 + j ) ) ) != 0 )
				{
					m_GoldPopup.AddBonus( i, (ShopItemList)j );
				}
			}
		}
	}

	public void ShowItemHelp( ShopItemList ItemType )
	{
		GameSingleton.Instance.ShowInfoText( true, GameSingleton.OnClosePopup, "str_shop_" + ItemType, 1 );
	}

	// The host tells the online client, in its turn, its gold and what it may buy.
	public void AskServerAboutMyMoney()
	{
		for( int i=0; i<2; ++i )
		{
			if( IsControllerClient( i ) && i == (int)GetTurnSide() && m_State == MapState.MS_Play )
			{
				int nMask		= ShopPopup.GetStockMask( (ARMY_SIDE)i );
				m_ShopPopup.ShowHide( true, false, false, nMask, (ARMY_SIDE)i );
				m_NetInterface.TellClientMoney( GameSingleton.Instance.GetMapInfo().MoneyArray[ i ], (ARMY_SIDE)i, nMask );
			}
		}
	}

	public void ShowHideClientShop( int nMoney, ARMY_SIDE As, int nStockMask )
	{
		GameSingleton.Instance.GetMapInfo().MoneyArray[ (int)As ] = nMoney;
		m_ShopPopup.ShowHide( true, true, false, nStockMask, As );
	}

	private void PlayScene( Sce_Type Sce, ARMY_SIDE As, int nMoney, int nVariante )
	{
		m_ScenePlayer.PlayScene( Sce, As, nMoney, nVariante );
		m_NetInterface.PlayScene( Sce, As, nMoney, nVariante );
	}

	// The scene's gold arrives one bag at a time, each with its sound.
	private IEnumerator CountGold( ARMY_SIDE As, int nMoney )
	{
		for( int i=0; i<nMoney; ++i )
		{
			yield return StartCoroutine( Wait( GOLD_STEP_TIME ) );
			m_ScenePlayer.AddMoney( i );
			m_NetInterface.AddScenePlayerMoney( i );
			PlaySceneSound( MapAudio.MapAud_Gold, false );
			AddMoney( As, 1 );
		}
	}

	private void PlaySceneSound( MapAudio Aud, bool bLoop )
	{
		m_ScenePlayer.PlaySound( (int)Aud, bLoop, -1 );
		m_NetInterface.PlaySceSound( (int)Aud, bLoop, -1 );
	}

	public void ForceStopScene()
	{
		m_ScenePlayer.StopScene();
	}

	//------------------------------------------------------------------
	//	Buttons, menu, help, save
	//------------------------------------------------------------------
	private void OnSkipButtonPress( IUIObject obj )
	{
		MapSpec.PlaySfx( MapAudio.Aud_Btn, false );
		if( m_NetBehavior == NetworkBehavior.Client )
		{
			m_NetInterface.OnSkipButtonPress();
		}
		else if( !IsControllerIA( (int)GetTurnSide() ) && !IsControllerClient( (int)GetTurnSide() ) )
		{
			EndTurn();
		}
	}

	public void OnClientSkipButtonPress()
	{
		if( IsControllerClient( (int)GetTurnSide() ) )
		{
			EndTurn();
		}
	}

	private void OnShopButtonPress( IUIObject obj )
	{
		MapSpec.PlaySfx( MapAudio.Aud_Btn, false );
		if( m_NetBehavior == NetworkBehavior.Client )
		{
			m_NetInterface.AskServerAboutMyMoney();
		}
		else if( m_State == MapState.MS_Play && !IsControllerIA( (int)GetTurnSide() ) && !IsControllerClient( (int)GetTurnSide() ) )
		{
			m_ShopPopup.ShowHide( true, true, true, -1, GetTurnSide() );
		}
	}

	private void OnMenuButtonPress( IUIObject obj )
	{
		MapSpec.PlaySfx( MapAudio.Aud_Btn, false );
		OpenMenu( true );
	}

	private void OnBackPressed()
	{
		if( !m_MenuPopup.gameObject.active )
		{
			OpenMenu( true );
		}
	}

	// bMine: this player opened it and may use it; the other player sees it too.
	public void OpenMenu( bool bMine )
	{
		m_bIsPaused				= true;
		m_MenuPopup.ShowHide( true );
		m_MenuPopup.SetButtonAvailable( bMine );
		if( bMine )
		{
			m_NetInterface.OpenMenu();
		}
	}

	public void Resume()
	{
		m_MenuPopup.ShowHide( false );
		m_bIsPaused				= false;
	}

	// The map's help, or its tutorial with the player's adviser; the game waits until it is closed.
	public void OnTuto()
	{
		if( m_NetBehavior == NetworkBehavior.Client )
		{
			m_NetInterface.OnTuto();
			return;
		}
		GameSingleton gs		= GameSingleton.Instance;
		ARMY_SIDE As			= IsControllerIA( (int)ARMY_SIDE.AS_North ) || IsControllerClient( (int)ARMY_SIDE.AS_North ) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		m_bIsPaused				= true;
		if( gs.m_GameSetting.IsOptions( "TUTO" ) )
		{
			gs.ShowTuto( true, SceneFrom.From_Map, OnHelpClose, GetCharacter( As ), As );
		}
		else
		{
			gs.ShowHelp( true, SceneFrom.From_Map, OnHelpClose, false );
		}
	}

	private void OnHelpClose()
	{
		m_bIsPaused				= false;
	}

	// The host saves the campaign as it stands before leaving the map.
	public void CheckSaveBeforeExit()
	{
		if( m_NetBehavior != NetworkBehavior.Client && m_State != MapState.MS_End )
		{
			GameSingleton.Instance.SaveGame();
		}
	}
}
