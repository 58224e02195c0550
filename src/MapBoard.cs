using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// The campaign board: the regions of a map spec file (COUNTRY records), drawn under BackGroundMap,
/// and the railways (RAILWAY records, a list of STEP regions) whose end regions are the stations.
/// Positions are in BackGroundMap's local space, sprites anchored at their centre.
/// </summary>
public class MapBoard : MonoBehaviour
{
	public struct RailStep
	{
		public int		nId;
	}

	public class RailWay
	{
		public RailStep[]	CountryArray;
	}

	public GameObject		BackGroundMap;
	public PackedSprite		FlagPrefab;

	public List<Country>	m_CountryList		= new List<Country>();
	private List<RailWay>	m_RailWayList		= new List<RailWay>();

	//------------------------------------------------------------------
	//	Name	:	Init
	//	Object	:	Reads the spec file and builds one Country per record
	//------------------------------------------------------------------
	public void Init( string sSpecFile )
	{
		List<CountryInfos> infosList = new List<CountryInfos>();
		TextAsset txt		= Resources.Load( sSpecFile ) as TextAsset;
		if( txt == null )
		{
			Debug.LogError( "MapBoard : can't find " + sSpecFile );
			return;
		}
		XmlReader xr		= XmlReader.Create( new StringReader( txt.text ) );
		while( xr.Read() )
		{
			if( xr.NodeType != XmlNodeType.Element )
			{
				continue;
			}
			switch( xr.Name.ToUpper() )
			{
			case "COUNTRY":
				CountryInfos infos = new CountryInfos();
				infos.ReadFromXml( ref xr );
				infosList.Add( infos );
				break;
			case "RAILWAY":
				m_RailWayList.Add( ReadRailWay( xr ) );
				break;
			}
		}
		// The stations are the ends of each railway; a railway is run in one piece between them.
		foreach( CountryInfos infos in infosList )
		{
			foreach( RailWay rw in m_RailWayList )
			{
				infos.m_bIsRailStation |= ( rw.CountryArray[ 0 ].nId == infos.m_nId || rw.CountryArray[ rw.CountryArray.Length-1 ].nId == infos.m_nId );
			}
			m_CountryList.Add( new Country( infos, FlagPrefab, BackGroundMap.transform ) );
		}
	}

	private RailWay ReadRailWay( XmlReader xr )
	{
		List<RailStep> steps = new List<RailStep>();
		while( xr.Read() && !( xr.NodeType == XmlNodeType.EndElement && xr.Name.ToUpper() == "RAILWAY" ) )
		{
			if( xr.NodeType == XmlNodeType.Element && xr.Name.ToUpper() == "STEP" )
			{
				RailStep step	= new RailStep();
				step.nId		= int.Parse( xr.GetAttribute( "nId" ) );
				steps.Add( step );
			}
		}
		RailWay rw			= new RailWay();
		rw.CountryArray		= steps.ToArray();
		return rw;
	}

	//------------------------------------------------------------------
	//	Name	:	SaveFile
	//	Object	:	Writes the regions and railways back in the spec format
	//------------------------------------------------------------------
	public void SaveFile( string sFileName )
	{
		XmlTextWriter xw 	= new XmlTextWriter( sFileName, Encoding.UTF8 );
		xw.WriteStartDocument();
		xw.WriteStartElement( "MAP" );
		foreach( Country ctry in m_CountryList )
		{
			ctry.m_Infos.WriteToXml( ref xw );
		}
		foreach( RailWay rw in m_RailWayList )
		{
			xw.WriteWhitespace( "\n\t" );
			xw.WriteStartElement( "RAILWAY" );
			foreach( RailStep step in rw.CountryArray )
			{
				xw.WriteWhitespace( "\n\t\t" );
				xw.WriteStartElement( "STEP" );
				xw.WriteAttributeString( "nId", step.nId.ToString() );
				xw.WriteEndElement();
			}
			xw.WriteWhitespace( "\n\t" );
			xw.WriteEndElement();
		}
		xw.WriteWhitespace( "\n" );
		xw.WriteEndElement();
		xw.Close();
		Debug.Log( "MapBoard saved : " + sFileName );
	}

	public void ShowHideAllCountry( bool bShow, bool bShowFlags )
	{
		foreach( Country ctry in m_CountryList )
		{
			ctry.ShowHide( bShow );
			ctry.ShowFlag( bShowFlags );
		}
	}

	public Country GetCountry( int nId )
	{
		foreach( Country ctry in m_CountryList )
		{
			if( ctry.m_Infos.m_nId == nId )
			{
				return ctry;
			}
		}
		return null;
	}

	/// <summary>
	/// The region whose texture is opaque under vPos (board space), or null.
	/// </summary>
	public Country GetCountryByPos( Vector2 vPos )
	{
		foreach( Country ctry in m_CountryList )
		{
			Vector2 vLocal	= vPos - (Vector2)ctry.m_Infos.m_vPosition + new Vector2( ctry.m_Sprite.width, ctry.m_Sprite.height ) * 0.5f;
			if( vLocal.x >= 0.0f && vLocal.y >= 0.0f && vLocal.x < ctry.m_Sprite.width && vLocal.y < ctry.m_Sprite.height && ctry.IsInTexture( vLocal ) )
			{
				return ctry;
			}
		}
		return null;
	}

	public List<RailWay> GetRailWays()
	{
		return m_RailWayList;
	}

	/// <summary>
	/// Tints the regions a railway runs through with the side's colour, or gives them back their own.
	/// </summary>
	public void ShowHideRailway( int nRailWayId, bool bShow, int nSide )
	{
		foreach( RailStep step in m_RailWayList[ nRailWayId ].CountryArray )
		{
			Country ctry	= GetCountry( step.nId );
			if( bShow )
			{
				Color color	= Country.COUNTRYCOLORARRAY[ nSide ];
				ctry.m_Sprite.gameObject.SetActiveRecursively( true );
				ctry.SetColor( new Color( color.r, color.g, color.b, 1.0f ) );
			}
			else
			{
				ctry.ShowHide( ctry.m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral );
			}
		}
	}

	/// <summary>
	/// Position at fSpline (0..1) along a railway, straight between the regions' pivots.
	/// </summary>
	public Vector2 GetRailPos( int nRailWayId, float fSpline )
	{
		RailStep[] steps	= m_RailWayList[ nRailWayId ].CountryArray;
		float fPos			= Mathf.Clamp01( fSpline ) * ( steps.Length - 1 );
		int nStep			= Mathf.Min( (int)fPos, steps.Length - 2 );
		Vector2 vA			= GetCountry( steps[ nStep ].nId ).m_Infos.m_vPivot;
		Vector2 vB			= GetCountry( steps[ nStep+1 ].nId ).m_Infos.m_vPivot;
		return vA + ( vB - vA ) * ( fPos - nStep );
	}

	/// <summary>
	/// Railway id and end stop to go by train from a station to another station on the same line;
	/// every region on the way must be held by the side. Returns -1 when there is none.
	/// </summary>
	public int GetRailWayTo( int nFromId, int nToId, ARMY_SIDE As, ref float fStart, ref float fEnd, ref float fTime )
	{
		for( int nRw=0; nRw<m_RailWayList.Count; ++nRw )
		{
			RailStep[] steps	= m_RailWayList[ nRw ].CountryArray;
			RailStep first		= steps[ 0 ];
			RailStep last		= steps[ steps.Length-1 ];
			bool bForward		= ( first.nId == nFromId && last.nId == nToId );
			if( !bForward && !( last.nId == nFromId && first.nId == nToId ) )
			{
				continue;
			}
			float fTotal		= 0.0f;
			bool bHeld			= true;
			foreach( RailStep step in steps )
			{
				CountryInfos infos = GetCountry( step.nId ).m_Infos;
				bHeld			&= ( infos.m_ArmySide == As );
				fTotal			+= infos.m_fRailWayTime;
			}
			if( bHeld )
			{
				fStart			= bForward ? 0.0f : 1.0f;
				fEnd			= bForward ? 1.0f : 0.0f;
				fTime			= fTotal;
				return nRw;
			}
		}
		return -1;
	}

	public int GetRailStationCount( ARMY_SIDE As )
	{
		int nCount			= 0;
		foreach( Country ctry in m_CountryList )
		{
			if( ctry.m_Infos.m_bIsRailStation && ctry.m_Infos.m_ArmySide == As )
			{
				++nCount;
			}
		}
		return nCount;
	}
}
