using System.Xml;
using System.IO;
using UnityEngine;

/// <summary>
/// The build's settings, read from Resources/Settings/GameSetting: the application name (the save
/// folder), the splash screen, the debug menu and the game options named in sOptions (e.g. "TUTO").
/// </summary>
public class GameSetting
{
	public string sAppName = string.Empty;
	public bool bIsSplash;
	public bool bIsDebugMenu;
	private string[] m_sOptionArray = new string[0];

	public static GameSetting Load(string sFileName)
	{
		GameSetting setting = new GameSetting();
		bool bLang = false;
		XmlReader xr = XmlReader.Create(new StringReader(Tools.LoadTextFile(sFileName, ".xml", ref bLang)));
		if (Tools.FindStartElement("GAMESETTING", ref xr))
		{
			setting.sAppName = Tools.GetXmlAttribute(xr, "sAppName", string.Empty);
			setting.bIsSplash = Tools.ReadBool(xr.GetAttribute("bIsSplash"), false);
			setting.bIsDebugMenu = Tools.ReadBool(xr.GetAttribute("bIsDebugMenu"), false);
			setting.m_sOptionArray = Tools.GetXmlAttribute(xr, "sOptions", string.Empty).Split(';');
		}
		return setting;
	}

	public bool IsOptions(string sOption)
	{
		return System.Array.IndexOf(m_sOptionArray, sOption) >= 0;
	}
}
