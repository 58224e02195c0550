using UnityEngine;

/// <summary>
/// A human side: a tap on one of its armies that has not played highlights the regions it can
/// reach (on both screens online), a tap on one of those moves it there. The online client's side
/// takes its taps from the client listener (OnMapClick) instead of the local mouse.
/// </summary>
public class MapControllerPlayer : MapController
{
	public const float	WHEEL_ZOOM			= 0.1f;

	private bool		m_bIsRemote;
	private int			m_nSelectedArmy		= -1;
	private int[]		m_HLArray			= new int[ 0 ];

	public MapControllerPlayer( MapSpec map, ARMY_SIDE As, bool bIsRemote ) : base( map, As )
	{
		m_bIsRemote		= bIsRemote;
	}

	public override void StartTurn()
	{
		Unselect();
	}

	public override void UpdateOrders()
	{
		if( !m_bIsRemote && Input.GetMouseButtonDown( 0 ) )
		{
			OnMapClick( m_Map.GetMapInputPos( Tools.GetTouchPosition( (Vector2)Input.mousePosition, true ) ) );
		}
	}

	public void OnMapClick( Vector2 vMapPos )
	{
		Country ctry		= m_Map.m_MapBoard.GetCountryByPos( vMapPos );
		if( ctry == null )
		{
			return;
		}
		int nMapId			= ctry.m_Infos.m_nId;
		if( m_nSelectedArmy != -1 && System.Array.IndexOf( m_HLArray, nMapId ) != -1 )
		{
			int nArmyId		= m_nSelectedArmy;
			Unselect();
			m_Map.MoveArmy( nArmyId, nMapId );
			return;
		}
		MapInfo info		= GameSingleton.Instance.GetMapInfo();
		int nOnMap			= -1;
		if( info.GetArmyOnMapId( nMapId, ref nOnMap ) == m_Side && !info.ArmyArray[ nOnMap ].bAlreadyPlay && nOnMap != m_nSelectedArmy )
		{
			m_nSelectedArmy	= nOnMap;
			m_HLArray		= m_Map.GetReachableCountries( nOnMap );
			m_Map.SetHLList( m_HLArray );
			m_Map.m_NetInterface.SetHLCountry( m_HLArray );
			m_Map.ShowArmyInfo( true, MapSpec.GetPopupPos( m_Side ), info.ArmyArray[ nOnMap ] );
			m_Map.m_NetInterface.ShowArmyInfo( true, MapSpec.GetPopupPos( m_Side ), info.ArmyArray[ nOnMap ] );
		}
		else
		{
			Unselect();
		}
	}

	private void Unselect()
	{
		m_nSelectedArmy		= -1;
		m_HLArray			= new int[ 0 ];
		m_Map.SetHLList( m_HLArray );
		m_Map.m_NetInterface.SetHLCountry( m_HLArray );
		m_Map.ShowArmyInfo( false, MapSpec.GetPopupPos( m_Side ), null );
		m_Map.m_NetInterface.ShowArmyInfo( false, MapSpec.GetPopupPos( m_Side ), null );
	}

	/// <summary>
	/// Mouse wheel zooms, a drag with the right button pans; true when either happened.
	/// </summary>
	public static bool ComputePinchValueForStandAlone( ref Vector2 vMove, ref float fPinch )
	{
		float fWheel		= Input.GetAxisRaw( "Mouse ScrollWheel" );
		if( fWheel != 0.0f )
		{
			fPinch			= 1.0f + fWheel * WHEEL_ZOOM;
		}
		if( Input.GetMouseButton( 1 ) )
		{
			vMove			= new Vector2( Input.GetAxisRaw( "Mouse X" ), Input.GetAxisRaw( "Mouse Y" ) );
		}
		return fWheel != 0.0f || vMove != Vector2.zero;
	}
}
