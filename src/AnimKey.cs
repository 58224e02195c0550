using System.Xml;
using UnityEngine;

/// <summary>
/// One key of an AnimatedSprite: for fDuration seconds it moves from vStart to vEnd, rotating and
/// scaling between its start and end values; when it begins it shows or hides the sprite, plays
/// animation nAnimId (-1 keeps the current one) and sound mapAudio (Aud_Count: none), and bPlayCbk
/// asks the player for its callback. In XML it is a KEY element with these names as attributes
/// (vStart and vEnd as vStartX, vStartY, vEndX, vEndY; mapAudio by name).
/// </summary>
public class AnimKey
{
	public Vector3 vStart;
	public Vector3 vEnd;
	public float fDuration;
	public float fStartRotate;
	public float fEndRotate;
	public float fStartScale;
	public float fEndScale;
	public bool bIsFlipped;
	public bool bVisible;
	public int nAnimId;
	public MapAudio mapAudio;
	public bool bPlayCbk;

	public void SetDefaultValues()
	{
		vStart = Vector3.zero;
		vEnd = Vector3.zero;
		fDuration = 1.0f;
		fStartRotate = 0.0f;
		fEndRotate = 0.0f;
		fStartScale = 1.0f;
		fEndScale = 1.0f;
		bIsFlipped = false;
		bVisible = true;
		nAnimId = -1;
		mapAudio = MapAudio.Aud_Count;
		bPlayCbk = false;
	}

	public void ReadFromXml(ref XmlReader xr)
	{
		SetDefaultValues();
		vStart = new Vector3(Tools.GetXmlFloatAttribute(xr, "vStartX", 0.0f), Tools.GetXmlFloatAttribute(xr, "vStartY", 0.0f), 0.0f);
		vEnd = new Vector3(Tools.GetXmlFloatAttribute(xr, "vEndX", vStart.x), Tools.GetXmlFloatAttribute(xr, "vEndY", vStart.y), 0.0f);
		fDuration = Tools.GetXmlFloatAttribute(xr, "fDuration", fDuration);
		fStartRotate = Tools.GetXmlFloatAttribute(xr, "fStartRotate", fStartRotate);
		fEndRotate = Tools.GetXmlFloatAttribute(xr, "fEndRotate", fStartRotate);
		fStartScale = Tools.GetXmlFloatAttribute(xr, "fStartScale", fStartScale);
		fEndScale = Tools.GetXmlFloatAttribute(xr, "fEndScale", fStartScale);
		bIsFlipped = Tools.ReadBool(xr.GetAttribute("bIsFlipped"), bIsFlipped);
		bVisible = Tools.ReadBool(xr.GetAttribute("bVisible"), bVisible);
		nAnimId = Tools.GetXmlIntAttribute(xr, "nAnimId", nAnimId);
		mapAudio = (MapAudio)System.Enum.Parse(typeof(MapAudio), Tools.GetXmlAttribute(xr, "mapAudio", MapAudio.Aud_Count.ToString()));
		bPlayCbk = Tools.ReadBool(xr.GetAttribute("bPlayCbk"), bPlayCbk);
	}

	public void DebugPrint()
	{
		Debug.Log("### Key : " + vStart + " -> " + vEnd + " in " + fDuration + "s ## rotate " + fStartRotate + " -> " + fEndRotate + " ## scale " + fStartScale + " -> " + fEndScale);
		Debug.Log("### flipped " + bIsFlipped + " ## visible " + bVisible + " ## anim " + nAnimId + " ## audio " + mapAudio + " ## callback " + bPlayCbk);
	}
}
