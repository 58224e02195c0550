using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;



[Serializable]
public class TreasureInfo : ISerializable
{
	[XmlAttribute]	public int nValue;
	[XmlAttribute]	public int nMapId;

	public TreasureInfo ()
	{
		nValue = 0;
		// -1 is the map id when none is given.
		nMapId = -1;
	}

	public TreasureInfo (int nVal, int nMap)
	{
		nValue = nVal;
		nMapId = nMap;
	}

	public TreasureInfo (SerializationInfo info, StreamingContext ctxt)
	{
		// A missing key is swallowed: an unread nValue stays 0 and an unread nMapId -1, as when
		// none is given.
		nMapId = -1;
		try
		{
			nValue = (int)info.GetValue ("nValue", typeof(int));
			nMapId = (int)info.GetValue ("nMapId", typeof(int));
		}
		catch (SerializationException)
		{ 
		}
	}

	public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue ("nValue", nValue);
		info.AddValue ("nMapId", nMapId);
	}
}
