using System;
using System.Globalization;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// One save slot's campaign: the date (months since April 1861), whose turn it is, each side's
/// controller and difficulty, the armies, the regions held, the treasures, the bonuses bought, the
/// per-side counters, and the options of the game. Saved field by field; the fields that old saves
/// lack are optional and repaired by SaveLoad.Load.
/// </summary>
[Serializable]
public class MapInfo
{
	public string sSaveDate = string.Empty;
	public int nDate;
	public ARMY_SIDE nSideTurn = ARMY_SIDE.AS_North;
	// Bit (1 << SceneFrom) set: that scene shows its help.
	public int nShowHelpMask = 63;
	// Bit (1 << MapEventInfo) set: that option is on.
	public int nEnvironmentMask = (1 << (int)MapEventInfo.Me_Renfort) | (1 << (int)MapEventInfo.Me_Weather) | (1 << (int)MapEventInfo.Me_Attack);
	public ControllerMode NorthCtrl = ControllerMode.Ctrl_P1;
	public ControllerMode SouthCtrl = ControllerMode.Ctrl_IA;
	public GameDifficulty NorthDifficulty = GameDifficulty.GD_Normal;
	public GameDifficulty SouthDifficulty = GameDifficulty.GD_Normal;
	public ArmyInfo[] ArmyArray = new ArmyInfo[0];
	public OccupiedCountry[] CountryArray = new OccupiedCountry[0];
	// Bonus items bought and not used yet, at [side * 3 + ShopItemList].
	public int[] BonusArray = new int[6];
	[OptionalField] public PlayerInfo[] playerInfoArray;
	[OptionalField] public float fBattleSpeed = 0.6f;
	[OptionalField] public int[] UnitMoveArray = new int[2];
	[OptionalField] public TreasureInfo[] TreasureInfoArray;
	// The campaign's board and events, its first date, each side's gold, and the singular map
	// events already seen (bit = event index).
	public string sMapFile = string.Empty;
	public string sMapPrefab = string.Empty;
	public string sEventFile = string.Empty;
	public int nStartDate;
	public int[] MoneyArray = new int[2];
	public int nEventDoneMask;
	private MultiMode m_MultiMode = MultiMode.Solo;

	public MapInfo()
	{
		playerInfoArray = new PlayerInfo[2];
		ResetPlayerInfo();
	}

	public MultiMode GetMultiMode()
	{
		return m_MultiMode;
	}

	public void SetMultiMode(MultiMode Mode)
	{
		m_MultiMode = Mode;
	}

	public bool IsEnvironmentInfoEnable(MapEventInfo Info)
	{
		return (nEnvironmentMask & (1 << (int)Info)) != 0;
	}

	public bool IsHelpShow(SceneFrom Sce)
	{
		return (nShowHelpMask & (1 << (int)Sce)) != 0;
	}

	public GameDifficulty GetDifficulty(ARMY_SIDE As)
	{
		return (As == ARMY_SIDE.AS_North) ? NorthDifficulty : SouthDifficulty;
	}

	public float GetBattleSpeed()
	{
		return fBattleSpeed;
	}

	// What the list of online games shows of this game: "date;side to play;mode".
	public string GetEncodedString()
	{
		return nDate.ToString(CultureInfo.InvariantCulture) + ";" + ((int)nSideTurn).ToString(CultureInfo.InvariantCulture) + ";" + ((int)m_MultiMode).ToString(CultureInfo.InvariantCulture);
	}

	public ARMY_SIDE GetCountrySide(int nMapId)
	{
		foreach (OccupiedCountry Ctry in CountryArray)
		{
			if (Ctry.nId == nMapId)
			{
				return Ctry.nSide;
			}
		}
		return ARMY_SIDE.AS_Neutral;
	}

	// The side of the army on that region and its index in nArmyId; AS_Neutral and -1 when none.
	public ARMY_SIDE GetArmyOnMapId(int nMapId, ref int nArmyId)
	{
		nArmyId = -1;
		for (int i = 0; i < ArmyArray.Length; i++)
		{
			if (ArmyArray[i] != null && ArmyArray[i].nMapId == nMapId)
			{
				nArmyId = i;
				return ArmyArray[i].nSide;
			}
		}
		return ARMY_SIDE.AS_Neutral;
	}

	// Another army of the same side on that region, or -1.
	public int GetOtherArmyOnMapId(int nMapId, int nArmyId)
	{
		for (int i = 0; i < ArmyArray.Length; i++)
		{
			if (i != nArmyId && ArmyArray[i] != null && ArmyArray[i].nMapId == nMapId && ArmyArray[i].nSide == ArmyArray[nArmyId].nSide)
			{
				return i;
			}
		}
		return -1;
	}

	// Army nOther joins army nArmyId and leaves the array; nArmyId follows the army to its new index.
	public void MergeArmy(ref int nArmyId, int nOther)
	{
		ArmyArray[nArmyId].MergeArmy(ArmyArray[nOther]);
		RemoveArmy(nOther);
		if (nArmyId > nOther)
		{
			nArmyId--;
		}
	}

	// The survivors of a battle become the army.
	public void UpdateArmy(int nArmyId, ArmyRegimentInfo Survivor)
	{
		ArmyArray[nArmyId].nInf = Survivor.nInf;
		ArmyArray[nArmyId].nCav = Survivor.nCav;
		ArmyArray[nArmyId].nArt = Survivor.nArt;
	}

	public void ResetPlayerInfo()
	{
		for (int i = 0; i < playerInfoArray.Length; i++)
		{
			playerInfoArray[i] = new PlayerInfo();
		}
	}

	public void AddPlayerInfo(int nSide, PlayerInfo.InfoType Type, int nAdd)
	{
		switch (Type)
		{
			case PlayerInfo.InfoType.DeathArmy:
				playerInfoArray[nSide].nDeathArmy += nAdd;
				break;
			case PlayerInfo.InfoType.FortWin:
				playerInfoArray[nSide].nFortWin += nAdd;
				break;
			case PlayerInfo.InfoType.TrainWin:
				playerInfoArray[nSide].nTrainWin += nAdd;
				break;
		}
	}

	public void DeleteTreasure(int nMapId)
	{
		if (TreasureInfoArray != null)
		{
			TreasureInfoArray = Array.FindAll(TreasureInfoArray, Info => Info.nMapId != nMapId);
		}
	}

	public void SetCountrySide(int nMapId, ARMY_SIDE As)
	{
		foreach (OccupiedCountry Ctry in CountryArray)
		{
			if (Ctry.nId == nMapId)
			{
				Ctry.nSide = As;
				return;
			}
		}
		OccupiedCountry New = new OccupiedCountry();
		New.nId = nMapId;
		New.nSide = As;
		Array.Resize(ref CountryArray, CountryArray.Length + 1);
		CountryArray[CountryArray.Length - 1] = New;
	}

	// The army leaves the array; the armies after it move down one index.
	public void RemoveArmy(int nArmyId)
	{
		for (int i = nArmyId; i < ArmyArray.Length - 1; i++)
		{
			ArmyArray[i] = ArmyArray[i + 1];
		}
		Array.Resize(ref ArmyArray, ArmyArray.Length - 1);
	}
}
