/*
 * Holds three per-player counters that implement ISerializable; they start at zero and are written
 * and read under the keys DeathArmy, FortWin and TrainWin.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

[Serializable]
public class PlayerInfo : ISerializable
{
	[XmlAttribute]	public int nDeathArmy;
	[XmlAttribute]	public int nFortWin;
	[XmlAttribute]	public int nTrainWin;

	public enum InfoType : int
	{
		DeathArmy	= 0,
		FortWin		= 1,
		TrainWin	= 2
	}

	public PlayerInfo() { Reset(); }

	public PlayerInfo(SerializationInfo info, StreamingContext ctxt)
	{
		// A missing key ends reading quietly: counters read before it keep their values and the
		// rest stay 0.
		try
		{
			nDeathArmy = (int)info.GetValue("DeathArmy", typeof(int));
			nFortWin = (int)info.GetValue("FortWin", typeof(int));
			nTrainWin = (int)info.GetValue("TrainWin", typeof(int));
		}
		catch (SerializationException)
		{ }
	}

	public void Reset()
	{
		nDeathArmy = 0;
		nFortWin = 0;
		nTrainWin = 0;
	}
	
	public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
    {
		info.AddValue("DeathArmy", nDeathArmy);
		info.AddValue("FortWin", nFortWin);
		info.AddValue("TrainWin", nTrainWin);
	}
}
