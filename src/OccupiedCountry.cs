using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;



/// <summary>
/// Records which side holds the territory nId. nSide is stored as the enum.
/// </summary>
[Serializable]
public class OccupiedCountry
{
	[XmlAttribute]	public int nId;
	[XmlAttribute]	public ARMY_SIDE nSide;
	
	public OccupiedCountry ()
	{}
	
	public OccupiedCountry (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
    {

		nId = (int) info.GetValue("nId", typeof(int));
		nSide = (ARMY_SIDE) info.GetValue ("nSide", typeof(ARMY_SIDE));
	}

	public void GetObjectData (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
    {
		info.AddValue("nId", nId);
		info.AddValue("nSide", nSide);
	}
}
