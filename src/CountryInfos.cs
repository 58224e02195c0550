/*
 * Holds one map country's record (names, id, rail travel time, terrain percentages, side, three
 * map positions and a list of neighbour ids) and moves it to and from XML. ReadFromXml reads the
 * attributes of the current COUNTRY element, then searches forward for the three vector blocks and
 * the neighbour list. WriteToXml emits the same names in the same order, so its output can be read
 * back. The neighbour list is a plain int array grown or shrunk one slot at a time; AddNeighbourg
 * and DeleteNeighbourg both go through IsNeighbourg's index lookup.
 */
using System.Xml;
using UnityEngine;
using System;

public class CountryInfos
{
	public string				m_sName;							// Country Name
	public int					m_nId;								// Country Id
	/// <summary>
	/// Starts empty rather than null, so Length checks and loops work for a country that has no
	/// neighbours.
	/// </summary>
	public int[]				m_nNeighbourgArray	= new int[0];	// Country neighbourg Id Array
	public float				m_fRailWayTime;						// Time to travel through the Railway
	public float				m_fPlainPercent;					// Plain Texture percentage
	public float				m_fCanyonPercent;					// Canyon Texture percentage
	public float				m_fRiverPercent;					// River Texture percentage
	public bool					m_bIsRailStation	= false;		// You must mark stations countries manually because stations share a railway who must be runned in one piece.
																	// disconnecting stations was for reducing the research time (railway are many)
	public string				m_sTexName;							// Name for Texturing
	public ARMY_SIDE			m_ArmySide	= ARMY_SIDE.AS_Neutral;	// Country Army Side (if owner ?)
	public Vector3				m_vPosition;						// Country position on map
	public Vector3				m_vPivot;							// Country pivot (region around which it rotates)
	public Vector3				m_vFlagPos;							// Flag pos 
	
	//---------------------------------------------------------------------------------------------------
	public void ReadFromXml(ref XmlReader xr)
	{
		// GetAttribute returns null for a missing attribute, so the two names may be null, while
		// int.Parse and float.Parse throw on a missing nId or fRailWayTime; the three percentages
		// fall back to 0.
		m_sName = xr.GetAttribute("sName");
		m_sTexName = xr.GetAttribute("sTexName");
		m_nId = int.Parse(xr.GetAttribute("nId"));
		// Parsed in the invariant culture to match the format WriteToXml uses.
		m_fRailWayTime = float.Parse(xr.GetAttribute("fRailWayTime"), System.Globalization.CultureInfo.InvariantCulture);
		m_fPlainPercent = Tools.GetXmlFloatAttribute(xr,"fPlainPercent",0.0f);
		m_fCanyonPercent = Tools.GetXmlFloatAttribute(xr,"fCanyonPercent",0.0f);
		m_fRiverPercent = Tools.GetXmlFloatAttribute(xr,"fRiverPercent",0.0f);

		// Each vector block is read only when FindStartElement reports it; otherwise the field
		// keeps the value it already had.
		if(Tools.FindStartElement("M_VPOSITION", ref xr))
		{
			m_vPosition = Tools.ReadVector3FromXml(ref xr);
		}
		if(Tools.FindStartElement("M_VPIVOT", ref xr))
		{
			m_vPivot = Tools.ReadVector3FromXml(ref xr);
		}
		if(Tools.FindStartElement("M_VFLAG", ref xr))
		{
			m_vFlagPos = Tools.ReadVector3FromXml(ref xr);
		}
			
		// All three vectors pass through the conversion, including any whose block was absent, and
		// they are stored in converted form; WriteToXml writes these stored values.
		m_vPosition = Tools.ConvertToIPhoneResolution(m_vPosition);			
		m_vPivot = Tools.ConvertToIPhoneResolution(m_vPivot);			
		m_vFlagPos = Tools.ConvertToIPhoneResolution(m_vFlagPos);			
		if (Tools.FindStartElement("NEIGHBOURG_ARRAY",ref xr))
		{
			// Cleared so that reading into an existing object replaces its list instead of
			// appending to it.
			m_nNeighbourgArray = new int[0]; //fresh one , NO KIDDING
			// Collects the nId of every NGH element until the closing NEIGHBOURG_ARRAY tag. Names
			// are compared upper-cased, so tag case does not matter, and duplicate ids are kept as
			// read.
			while(xr.Read())
			{
				if(xr.NodeType == XmlNodeType.Element)
				{
		 			if(xr.Name.ToUpper() == "NGH")
					{
						int iSize = m_nNeighbourgArray.Length;
						Array.Resize(ref m_nNeighbourgArray, iSize + 1);
						m_nNeighbourgArray[iSize] = int.Parse(xr.GetAttribute("nId"));
					}
				}
				else if(xr.NodeType == XmlNodeType.EndElement && xr.Name.ToUpper() == "NEIGHBOURG_ARRAY")
					break;
			}
		}
	}
	
	//---------------------------------------------------------------------------------------------------
	public void WriteToXml(ref XmlTextWriter xw)
	{
		// The whitespace calls only indent the output; the reader ignores it.
		xw.WriteWhitespace("\n\t");
		xw.WriteStartElement("COUNTRY");
		xw.WriteAttributeString("sName",m_sName);
		xw.WriteAttributeString("sTexName",m_sTexName);
		xw.WriteAttributeString("nId",m_nId.ToString());
		// Floats are written and read back in the invariant culture, so the file reads the same
		// under any locale.
		xw.WriteAttributeString("fRailWayTime",m_fRailWayTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		xw.WriteAttributeString("fPlainPercent",m_fPlainPercent.ToString(System.Globalization.CultureInfo.InvariantCulture));
		xw.WriteAttributeString("fCanyonPercent",m_fCanyonPercent.ToString(System.Globalization.CultureInfo.InvariantCulture));
		xw.WriteAttributeString("fRiverPercent",m_fRiverPercent.ToString(System.Globalization.CultureInfo.InvariantCulture));
		
		xw.WriteWhitespace("\n\t\t");
		xw.WriteStartElement("M_VPOSITION");
		xw.WriteWhitespace("\n\t\t\t");
		Tools.WriteVector3ToXml(ref xw,m_vPosition,"\n\t\t\t");
		xw.WriteWhitespace("\n\t\t");
		xw.WriteEndElement();
		
		xw.WriteWhitespace("\n\t\t");
		xw.WriteStartElement("M_VPIVOT");
		xw.WriteWhitespace("\n\t\t\t");
		Tools.WriteVector3ToXml(ref xw,m_vPivot,"\n\t\t\t");
		xw.WriteWhitespace("\n\t\t");
		xw.WriteEndElement();
	
		xw.WriteWhitespace("\n\t\t");
		xw.WriteStartElement("M_VFLAG");
		xw.WriteWhitespace("\n\t\t\t");
		Tools.WriteVector3ToXml(ref xw,m_vFlagPos,"\n\t\t\t");
		xw.WriteWhitespace("\n\t\t");
		xw.WriteEndElement();
		
		xw.WriteWhitespace("\n\t\t");
		// A country with no neighbours still gets an empty NEIGHBOURG_ARRAY element.
		xw.WriteStartElement("NEIGHBOURG_ARRAY");
		for(int i = 0; i < m_nNeighbourgArray.Length ; i++)
		{
			xw.WriteWhitespace("\n\t\t\t");
			xw.WriteStartElement("NGH");
			xw.WriteAttributeString("nId",m_nNeighbourgArray[i].ToString());
			xw.WriteEndElement();
		}
		xw.WriteWhitespace("\n\t\t");
		xw.WriteEndElement();
		
		xw.WriteWhitespace("\n\t");
		xw.WriteEndElement();
	}
	
	//---------------------------------------------------------------------------------------------------
	public void PrintDebug()
	{
		Debug.Log("##################### Country : "+ m_sName + " ####################");
		Debug.Log("### nId : "+ m_nId + " fRailwayTime : " + m_fRailWayTime);
		Debug.Log("### nNeighbourgArray : "+ m_nNeighbourgArray.Length);
		for(int i = 0; i < m_nNeighbourgArray.Length; i++)
			Debug.Log("### nNeighbourgArray "+ i +" : "+ m_nNeighbourgArray[i]);
	}
	
	//---------------------------------------------------------------------------------------------------
	public int IsNeighbourg(int nId)
	{
		// Linear search that returns the index of the first matching id, or -1 when there is none,
		// so callers use it both as a test and as a position.
		for(int i = 0; i < m_nNeighbourgArray.Length; i++)
		{
			if(nId == m_nNeighbourgArray[i])
			return i;
		}
		
		return -1;
	}
	
	//---------------------------------------------------------------------------------------------------
	public bool AddNeighbourg(int nId)
	{
		// A duplicate id is refused and the method returns false, which keeps ids unique for lists
		// built through this method.
		if(IsNeighbourg(nId) == -1)
		{
			int iSize = m_nNeighbourgArray.Length;
			Array.Resize(ref m_nNeighbourgArray, iSize + 1);
			m_nNeighbourgArray[iSize] = nId;
			return true;
		}
		
		return false;
	}
	
	//---------------------------------------------------------------------------------------------------
	public bool DeleteNeighbourg(int nId)
	{
		// Removal moves the last id into the freed slot and then shrinks the array, so order is
		// not kept: deleting 4 from [4,7,9] gives [9,7].
		int iIndex = IsNeighbourg(nId);
		if(iIndex != -1)
		{
			int iSize = m_nNeighbourgArray.Length;
			m_nNeighbourgArray[iIndex] = m_nNeighbourgArray[iSize-1];
			Array.Resize(ref m_nNeighbourgArray, iSize - 1);
			return true;
		}
		
		return false;
	}
}
