using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A side played by the computer: one army every THINK_TIME seconds, each to the reachable region
/// it values most (attack an enemy army it outweighs, take an enemy or neutral region, join the
/// front), or staying put; the turn ends when every army has played.
/// </summary>
public class MapControllerIA : MapController
{
	public const float		THINK_TIME				= 0.5f;
	// Strength over the enemy's (or a fort's) needed to attack, by difficulty (easy, normal, hard).
	public static float[]	ATTACK_RATIO			= { 1.5f, 1.2f, 0.9f };

	private float			m_fNextTime;

	public MapControllerIA( MapSpec map, ARMY_SIDE As ) : base( map, As )
	{
	}

	public override void StartTurn()
	{
		m_fNextTime			= Time.time + THINK_TIME;
	}

	public override void UpdateOrders()
	{
		if( Time.time < m_fNextTime )
		{
			return;
		}
		m_fNextTime			= Time.time + THINK_TIME;
		ArmyInfo[] armies	= GameSingleton.Instance.GetMapInfo().ArmyArray;
		for( int i=0; i<armies.Length; ++i )
		{
			if( armies[ i ].nSide == m_Side && !armies[ i ].bAlreadyPlay )
			{
				int nTarget	= ChooseTarget( i );
				if( nTarget == -1 )
				{
					m_Map.SetArmyPlayed( i );
				}
				else
				{
					m_Map.MoveArmy( i, nTarget );
				}
				return;
			}
		}
		m_Map.EndTurn();
	}

	private int ChooseTarget( int nArmyId )
	{
		float fBest			= 0.0f;
		int nBest			= -1;
		foreach( int nMapId in m_Map.GetReachableCountries( nArmyId ) )
		{
			float fValue	= Evaluate( nArmyId, nMapId );
			if( fValue > fBest )
			{
				fBest		= fValue;
				nBest		= nMapId;
			}
		}
		return nBest;
	}

	private float Evaluate( int nArmyId, int nMapId )
	{
		MapInfo info		= GameSingleton.Instance.GetMapInfo();
		ArmyInfo army		= info.ArmyArray[ nArmyId ];
		int nOther			= -1;
		ARMY_SIDE As		= info.GetArmyOnMapId( nMapId, ref nOther );
		if( As == m_Side )
		{
			return 0.0f;
		}
		if( As != ARMY_SIDE.AS_Neutral )
		{
			float fRatio	= (float)army.GetArmyStrength() / Mathf.Max( 1, info.ArmyArray[ nOther ].GetArmyStrength() );
			return ( fRatio >= ATTACK_RATIO[ (int)info.GetDifficulty( m_Side ) ] ) ? 3.0f + fRatio : 0.0f;
		}
		ARMY_SIDE AsCtry	= info.GetCountrySide( nMapId );
		if( AsCtry != m_Side && AsCtry != ARMY_SIDE.AS_Neutral && m_Map.m_MapBoard.GetCountry( nMapId ).m_Infos.m_bIsRailStation )
		{
			float fRatio	= (float)army.GetArmyStrength() / MapSpec.GetFortStrength();
			return ( fRatio >= ATTACK_RATIO[ (int)info.GetDifficulty( m_Side ) ] ) ? 2.5f : 0.0f;
		}
		if( AsCtry != m_Side )
		{
			return 2.0f;
		}
		// Own empty region: worth it only on the way to the front.
		return ( DistanceToFront( nMapId ) < DistanceToFront( army.nMapId ) ) ? 0.5f : 0.0f;
	}

	private int DistanceToFront( int nMapId )
	{
		MapInfo info		= GameSingleton.Instance.GetMapInfo();
		Dictionary<int, int> dist = new Dictionary<int, int>();
		Queue<int> queue	= new Queue<int>();
		dist[ nMapId ]		= 0;
		queue.Enqueue( nMapId );
		while( queue.Count > 0 )
		{
			int nId			= queue.Dequeue();
			if( info.GetCountrySide( nId ) != m_Side )
			{
				return dist[ nId ];
			}
			foreach( int nNgh in m_Map.m_MapBoard.GetCountry( nId ).m_Infos.m_nNeighbourgArray )
			{
				if( !dist.ContainsKey( nNgh ) )
				{
					dist[ nNgh ] = dist[ nId ] + 1;
					queue.Enqueue( nNgh );
				}
			}
		}
		return int.MaxValue;
	}
}
