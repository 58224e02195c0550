/*
 * Builds the side's controller from the controller mode and one regiment for each unit type given
 * a count above zero; both then run each frame through Update, controller first, regiments after.
 * Regiments live in a slot array indexed by UNIT_TYPE, and a slot goes back to null once Resolve
 * finds that regiment wiped out, so every loop skips null slots. Retreat and the HUD setters act
 * locally and, when the battle runs as server, also forward the same call to the network
 * interface.
 */
using UnityEngine;
using System.Collections.Generic;

// One side of a battle: its regiments (one of each unit type it has), its controller (AI, touch pad
// or the online client), its HUD, and the bodies of its dead.
public class Army
{
	// The y band each regiment enters in (see Regiment.GetYPos), by UNIT_TYPE.
	private static readonly int[] Y_BAND_ARRAY = { 1, 0, 2 };

	/// <summary>
	/// Set from the controller mode, so at most one of this and m_bIsClient is true; touch mode
	/// leaves both false.
	/// </summary>
	public bool m_bIsIA;
	public bool m_bIsClient;
	public BattleController m_Controller;
	public Battle m_Battle;

	private TeamInfos m_TeamInfos;
	private HudInfos m_Hud;
	private GameObject m_TouchPad;
	private Transform m_CamTransform;
	/// <summary>
	/// A null slot means the army has no regiment of that type: its count was zero, or Resolve
	/// removed it.
	/// </summary>
	private Regiment[] m_RegimentArray = new Regiment[(int)UNIT_TYPE.UType_Count];
	private List<Units> m_DeathUnitList = new List<Units>();
	/// <summary>
	/// Once set, the controller stops being updated and further Retreat calls do nothing.
	/// </summary>
	private bool m_bIsRetreat = false;
	/// <summary>
	/// The last cannon values sent; they start at zero so the constructor's SetHudCannon(-1, -1)
	/// differs and is pushed to the HUD.
	/// </summary>
	private float m_fHudCannon = 0.0f;
	private int m_nHudAmmunition = 0;

	public Army(TeamInfos Team, ControllerMode Ctrl, HudInfos Hud, GameObject TouchPad, ArmyInfo Info, BATTLE_SIDE Bs, Transform CamTransform, Battle battle)
	{
		m_TeamInfos = Team;
		m_Hud = Hud;
		m_CamTransform = CamTransform;
		m_Battle = battle;
		m_bIsIA = Ctrl == ControllerMode.Ctrl_IA;
		m_bIsClient = Ctrl == ControllerMode.Ctrl_Online;

		// The AI plays at its side's difficulty, a player's side at the inverse one (as Engine does).
		GameDifficulty Difficulty = GameSingleton.Instance.GetMapInfo().GetDifficulty(Team.m_ArmySide);
		switch (Ctrl)
		{
			case ControllerMode.Ctrl_IA:
				m_Controller = new BattleControllerIA((int)Difficulty);
				break;
			case ControllerMode.Ctrl_Online:
				m_Controller = new BattleControllerOnline((int)Tools.GetInverseDifficulty(Difficulty));
				break;
			default:
				m_TouchPad = TouchPad;
				if (m_TouchPad != null)
				{
					m_TouchPad.SetActiveRecursively(true);
				}
				m_Controller = new BattleControllerTouch(m_TouchPad, (int)Tools.GetInverseDifficulty(Difficulty));
				break;
		}
		// Retreat stays blocked while regiments make their entry; Update allows it once none is in
		// Move_Intro.
		m_Controller.AllowRetreat(false);
		SetHudCannon(-1.0f, -1);

		// Ordered like UNIT_TYPE (infantry, cavalry, artillery) so index i gives the count of type
		// i.
		int[] nCountArray = { Info.nInf, Info.nCav, Info.nArt };
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (nCountArray[i] > 0)
			{
				m_RegimentArray[i] = CreateRegiment((UNIT_TYPE)i, nCountArray[i]);
			}
		}
	}

	private Regiment CreateRegiment(UNIT_TYPE uType, int nCount)
	{
		Regiment Reg;
		switch (uType)
		{
			case UNIT_TYPE.UType_Infantry: Reg = new RegimentInfantry(); break;
			case UNIT_TYPE.UType_Cavalry: Reg = new RegimentCavalry(); break;
			default: Reg = new RegimentArtillery(); break;
		}
		Reg.SetArmyInfos(this);
		// The root is named from type and side, as in "UType_Cavalry_" followed by the army side.
		Reg.InitRoot(uType.ToString() + "_" + m_TeamInfos.m_ArmySide, Vector3.zero, m_Battle);
		// Y_BAND_ARRAY gives band 1 for infantry, 0 for cavalry, 2 for artillery.
		Reg.Initialize(nCount, Y_BAND_ARRAY[(int)uType], m_Battle);
		Reg.InitTargetPs();
		Reg.ApplyBattleSpeed();
		Reg.SetIntroMode();
		if (m_Battle.m_NetBehavior == NetworkBehavior.Server)
		{
			Reg.SetRootParentInServer(m_Battle);
		}
		return Reg;
	}

	// false once the army's retreat is over.
	public bool Update(BattleField map, Army Opponent)
	{
		bool bStillMove = false;
		bool bIsIntro = false;
		if (!m_bIsRetreat)
		{
			// During a retreat the regiments still move, but the controller no longer gives
			// orders.
			m_Controller.Update(this, Opponent, map);
		}
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (m_RegimentArray[i] != null)
			{
				bIsIntro |= m_RegimentArray[i].GetMoveMode() == RegMoveMode.Move_Intro;
				bStillMove |= m_RegimentArray[i].Update(map);
			}
		}
		// A single regiment still in its entry keeps retreat forbidden for the whole army.
		m_Controller.AllowRetreat(!bIsIntro);
		// Before a retreat this is always true; after it, true only while some regiment's Update
		// still reports movement.
		return !m_bIsRetreat || bStillMove;
	}

	public void Retreat()
	{
		if (m_bIsRetreat)
			return;
		m_bIsRetreat = true;
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (m_RegimentArray[i] != null)
			{
				m_RegimentArray[i].SetSelected(false, false);
				m_RegimentArray[i].Retreat();
			}
		}
		if (m_Battle.m_NetBehavior == NetworkBehavior.Server)
		{
			// Sent before the local notice so the client learns of the retreat from the server.
			m_Battle.m_NetInterface.CallRetreat(GetArmySide());
		}
		BattleSingleton.Instance.SetRetreatTransition(GetArmySide());
	}

	public void ResolveBridge(BattleField map)
	{
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (m_RegimentArray[i] != null)
			{
				m_RegimentArray[i].ResolveBridge(map);
			}
		}
	}

	// true once no unit of the army is left. A regiment wiped out leaves the army.
	public bool Resolve(ref ShotContainer Sc, BattleField map)
	{
		bool bAllDead = true;
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (m_RegimentArray[i] != null)
			{
				if (m_RegimentArray[i].Resolve(ref Sc, map))
				{
					// Losing the artillery hides the cannon gauge and ammunition.
					if (i == (int)UNIT_TYPE.UType_Artillry)
					{
						SetHudCannon(-1.0f, -1);
					}
					m_RegimentArray[i].Destroy();
					m_RegimentArray[i] = null;
				}
				else
				{
					bAllDead = false;
				}
			}
		}
		// An army whose slots are all null also counts as all dead.
		return bAllDead;
	}

	public ArmyRegimentInfo GetSurvivor()
	{
		ArmyRegimentInfo Info = new ArmyRegimentInfo();
		Info.nInf = GetSurvivorCount(UNIT_TYPE.UType_Infantry);
		Info.nCav = GetSurvivorCount(UNIT_TYPE.UType_Cavalry);
		Info.nArt = GetSurvivorCount(UNIT_TYPE.UType_Artillry);
		return Info;
	}

	private int GetSurvivorCount(UNIT_TYPE uType)
	{
		Regiment Reg = GetRegiment(uType);
		return Reg != null ? Reg.GetSurvivorCount() : 0;
	}

	public void Halte()
	{
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (m_RegimentArray[i] != null)
			{
				m_RegimentArray[i].Halte();
			}
		}
	}

	public void Resume()
	{
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (m_RegimentArray[i] != null)
			{
				m_RegimentArray[i].Resume();
			}
		}
	}

	public void Destroy()
	{
		for (int i = 0; i < m_RegimentArray.Length; i++)
		{
			if (m_RegimentArray[i] != null)
			{
				m_RegimentArray[i].Destroy();
				m_RegimentArray[i] = null;
			}
		}
		foreach (Units Un in m_DeathUnitList)
		{
			Un.Destroy();
		}
		m_DeathUnitList.Clear();
		m_Controller.Destroy();
	}

	public void AddDeathUnit(Units Un)
	{
		m_DeathUnitList.Add(Un);
	}

	public BATTLE_SIDE GetBattleSide()
	{
		return m_TeamInfos.m_BattleSide;
	}

	public ARMY_SIDE GetArmySide()
	{
		return m_TeamInfos.m_ArmySide;
	}

	public Transform GetCamTransform()
	{
		return m_CamTransform;
	}

	public Regiment GetRegiment(UNIT_TYPE uType)
	{
		// UType_Count or any value past it gives null rather than reading outside the array.
		return uType < UNIT_TYPE.UType_Count ? m_RegimentArray[(int)uType] : null;
	}

	public bool IsDeadTroup(UNIT_TYPE uType)
	{
		// A type the army never had or has lost counts as zero survivors, so it is a dead troop.
		return GetSurvivorCount(uType) == 0;
	}

	public Rect[] GetZoneOfFire(UNIT_TYPE uType)
	{
		return m_RegimentArray[(int)uType].GetZoneOfFire();
	}

	public float GetRegimentSpeed(UNIT_TYPE uType)
	{
		Regiment Reg = GetRegiment(uType);
		return Reg != null ? Reg.GetUnitSpeed() : 0.0f;
	}

	// The HUD icon of the regiment a player picked.
	public void SetHudRegimentType(UNIT_TYPE uType)
	{
		if (m_Hud != null && m_Hud.RegIcon != null)
		{
			m_Hud.RegIcon.PlayAnim((int)uType);
		}
		if (m_Battle.m_NetBehavior == NetworkBehavior.Server)
		{
			m_Battle.m_NetInterface.SetHudRegimentType(GetBattleSide(), uType);
		}
	}

	// The cannon gauge (in tenths) and cannon balls on the HUD; -1 hides them.
	public void SetHudCannon(float fPercent, int nAmmunition)
	{
		if (fPercent != -1.0f)
		{
			// Floored to tenths, so 0.57 shows as 0.5; small changes then compare equal and send
			// nothing.
			fPercent = Mathf.Floor(fPercent * 10.0f) / 10.0f;
		}
		// An unchanged pair leaves the HUD and the network untouched.
		if (fPercent == m_fHudCannon && nAmmunition == m_nHudAmmunition)
			return;
		m_fHudCannon = fPercent;
		m_nHudAmmunition = nAmmunition;
		if (m_Hud != null)
		{
			m_Hud.SetHudCannonValue(fPercent);
			m_Hud.SetHudCannonAmmunition(nAmmunition);
		}
		if (m_Battle.m_NetBehavior == NetworkBehavior.Server)
		{
			m_Battle.m_NetInterface.SetHudCannonValue(GetBattleSide(), fPercent);
			m_Battle.m_NetInterface.SetHudCannonAmmunition(GetBattleSide(), nAmmunition);
		}
	}
}
