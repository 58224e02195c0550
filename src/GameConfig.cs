/*
 * Reads the tuning XML once into a new GameConfig. Each element is matched by its name in any
 * case: the root's attributes set the battle scale and army counts, and every ACH and UNIT element
 * appends one entry to its array in file order. Any missing attribute takes the default given at
 * its read, and unknown elements are skipped.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The game's tuning, read from Resources/Settings/GameConfig: achievement labels and thresholds
/// (index order fixed by AchievementInfo), unit figures per UNIT_TYPE, the battle scale and the
/// unit counts of a standard battle army.
/// </summary>
public class GameConfig
{
	public class AchInfo
	{
		public string Label;
		public int Value;
	}

	/// <summary>
	/// Both arrays start empty, so a file with no ACH or UNIT elements still gives zero-length
	/// arrays, never null.
	/// </summary>
	public AchInfo[] AchInfoArray = new AchInfo[0];
	public UnitInfo[] UnitInfoArray = new UnitInfo[0];
	public float BattleScale = 1.0f;
	public int BattleInfUnitsCount;
	public int BattleCavUnitsCount;
	public int BattleArtUnitsCount;

	public static GameConfig Load(string sFileName)
	{
		GameConfig config = new GameConfig();
		bool bLang = false;
		XmlReader xr = XmlReader.Create(new StringReader(Tools.LoadTextFile(sFileName, ".xml", ref bLang)));
		while (xr.Read())
		{
			// Only start tags carry attributes, so end tags, text and whitespace are passed over.
			if (xr.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			switch (xr.Name.ToUpper())
			{
				case "GAMECONFIG":
					config.BattleScale = Tools.GetXmlFloatAttribute(xr, "BattleScale", 1.0f);
					config.BattleInfUnitsCount = Tools.GetXmlIntAttribute(xr, "BattleInfUnitsCount", 0);
					config.BattleCavUnitsCount = Tools.GetXmlIntAttribute(xr, "BattleCavUnitsCount", 0);
					config.BattleArtUnitsCount = Tools.GetXmlIntAttribute(xr, "BattleArtUnitsCount", 0);
					break;
				case "ACH":
					AchInfo ach = new AchInfo();
					ach.Label = Tools.GetXmlAttribute(xr, "Label", string.Empty);
					ach.Value = Tools.GetXmlIntAttribute(xr, "Value", 0);
					// The array grows by one for each element, so an entry's index is its position
					// among its kind in the file: three ACH elements end as indices 0, 1 and 2.
					Array.Resize(ref config.AchInfoArray, config.AchInfoArray.Length + 1);
					config.AchInfoArray[config.AchInfoArray.Length - 1] = ach;
					break;
				case "UNIT":
					UnitInfo unit = new UnitInfo();
					unit.fUnitSpeed = Tools.GetXmlFloatAttribute(xr, "fUnitSpeed", 0.0f);
					unit.fFireRange = Tools.GetXmlFloatAttribute(xr, "fFireRange", 0.0f);
					unit.fFireRate = Tools.GetXmlFloatAttribute(xr, "fFireRate", 0.0f);
					unit.fFireSpeed = Tools.GetXmlFloatAttribute(xr, "fFireSpeed", 0.0f);
					unit.vFireOffset = new Vector2(Tools.GetXmlFloatAttribute(xr, "vFireOffsetX", 0.0f), Tools.GetXmlFloatAttribute(xr, "vFireOffsetY", 0.0f));
					Array.Resize(ref config.UnitInfoArray, config.UnitInfoArray.Length + 1);
					config.UnitInfoArray[config.UnitInfoArray.Length - 1] = unit;
					break;
			}
		}
		return config;
	}
}
