using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of the game by id, read from the key=value table Resources/Texts/Lang_XX of the
/// current language ("\n" in a value is a line break). An id missing from the table is its own text.
/// </summary>
public class LangManager
{
	static LangManager s_Instance;

	private string m_sLanguage = "EN";
	private Dictionary<string, string> m_TextTable = new Dictionary<string, string>();

	public static LangManager GetInstance()
	{
		if (s_Instance == null)
		{
			s_Instance = new LangManager();
			s_Instance.Load();
		}
		return s_Instance;
	}

	void Load()
	{
		bool bLang = false;
		foreach (string sLine in Tools.LoadTextFile("Texts/Lang_" + m_sLanguage, ".txt", ref bLang).Split('\n'))
		{
			int nSep = sLine.IndexOf('=');
			if (nSep > 0)
			{
				m_TextTable[sLine.Substring(0, nSep).Trim()] = sLine.Substring(nSep + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
	}

	public string GetString(string sId)
	{
		string sText;
		return (sId != null && m_TextTable.TryGetValue(sId, out sText)) ? sText : sId;
	}

	public void SetText(SpriteText Txt, string sText)
	{
		if (Txt != null)
		{
			Txt.Text = sText;
		}
	}

	public string GetCurrentLanguageName()
	{
		return m_sLanguage;
	}
}
