using UnityEngine;
using System.IO;
using System.Xml.Serialization;

// A battlefield's layout, read from Resources/BattleField/Battle_NN.xml: background and caustic
// textures, props, river (-1 for none) and the bridges over it.
public class BattlefieldInfo
{
	public class PropInfo
	{
		[XmlAttribute] public int nPropId;
		public Vector3 vPos;
	}

	[XmlAttribute] public string sBkgName = "";
	[XmlAttribute] public string sCausticName = "";
	[XmlAttribute] public int nRiverId = -1;
	public PropInfo[] PropsArray = new PropInfo[0];
	public int[] nBridgeArrayId = new int[0];

	public void loadFromFile(string sPath)
	{
		TextAsset Txt = Resources.Load(sPath) as TextAsset;
		if (Txt == null)
		{
			Debug.Log("#### BattlefieldInfo : no file " + sPath);
			return;
		}
		BattlefieldInfo Info = (BattlefieldInfo)new XmlSerializer(typeof(BattlefieldInfo)).Deserialize(new StringReader(Txt.text));
		sBkgName = Info.sBkgName;
		sCausticName = Info.sCausticName;
		nRiverId = Info.nRiverId;
		PropsArray = Info.PropsArray;
		nBridgeArrayId = Info.nBridgeArrayId;
	}

	// The background (0) is always drawn, the caustic layer (1) only on a field that has one.
	public void SetCausticValue(GameObject Go, int nId)
	{
		Renderer Rd = Go.GetComponent<Renderer>();
		if (Rd != null)
		{
			Rd.enabled = nId == 0 || sCausticName != "";
		}
	}

	public void Destroy()
	{
		PropsArray = null;
		nBridgeArrayId = null;
	}
}
