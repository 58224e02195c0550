using UnityEngine;

// The other part of the controller: the strategy of each regiment (indexed by UNIT_TYPE), the search
// of a fire spot, and the AI's decisions: which enemy troop each regiment attacks, dodging the enemy
// guns, and retreating from a lost battle.
public partial class BattleController
{
	// By difficulty (easy, normal, hard): how far a cannon ball may miss, the rest between two
	// volleys, and the periods of the move and shoot decisions.
	private static readonly float[] HIT_PRECISION_ARRAY = { 60.0f, 35.0f, 15.0f };
	private static readonly float[] SHOOT_REST_ARRAY = { 3.0f, 2.0f, 1.0f };
	private static readonly float[] MOVE_PERIOD_ARRAY = { 2.5f, 1.5f, 1.0f };
	private static readonly float[] SHOOT_PERIOD_ARRAY = { 1.5f, 1.0f, 0.5f };
	// The enemy troops each UNIT_TYPE attacks first.
	private static readonly UNIT_TYPE[][] TARGET_ARRAY = {
		new UNIT_TYPE[] { UNIT_TYPE.UType_Infantry, UNIT_TYPE.UType_Artillry, UNIT_TYPE.UType_Cavalry },
		new UNIT_TYPE[] { UNIT_TYPE.UType_Artillry, UNIT_TYPE.UType_Infantry, UNIT_TYPE.UType_Cavalry },
		new UNIT_TYPE[] { UNIT_TYPE.UType_Infantry, UNIT_TYPE.UType_Artillry, UNIT_TYPE.UType_Cavalry } };
	const float DODGE_HEIGHT = 70.0f;
	// The AI retreats when it has less than this share of the enemy's units.
	const float RETREAT_RATIO = 0.25f;
	// A fire spot puts this share of the range into the target zone at least.
	const float RANGE_MARGIN = 0.2f;

	protected IABattleTimer m_IATimer;
	protected int m_nDifficulty;
	// Where each regiment stood at the last move decision, and the enemy troops (bits by UNIT_TYPE)
	// found out of its reach from there.
	protected Vector2[] m_vDecisionPosArray = new Vector2[(int)UNIT_TYPE.UType_Count];
	protected int[] m_nOutOfReachMaskArray = new int[(int)UNIT_TYPE.UType_Count];

	public BattleController(int nDifficulty)
	{
		m_nDifficulty = Mathf.Clamp(nDifficulty, 0, HIT_PRECISION_ARRAY.Length - 1);
		m_IATimer = new IABattleTimer(new float[] { MOVE_PERIOD_ARRAY[m_nDifficulty], SHOOT_PERIOD_ARRAY[m_nDifficulty] });
		m_RegStratInfos = new RegStrategieInfo[(int)UNIT_TYPE.UType_Count];
		for (int i = 0; i < m_RegStratInfos.Length; ++i)
		{
			m_RegStratInfos[i] = new RegStrategieInfo();
			m_RegStratInfos[i].m_ThisTroup = (UNIT_TYPE)i;
			m_RegStratInfos[i].m_TargetTroup = UNIT_TYPE.UType_Count;
			m_RegStratInfos[i].m_LastTargetTroup = UNIT_TYPE.UType_Count;
			m_RegStratInfos[i].m_fHitPrecision = HIT_PRECISION_ARRAY[m_nDifficulty];
			m_RegStratInfos[i].m_fTimeBetweenTwoShoot = SHOOT_REST_ARRAY[m_nDifficulty];
		}
	}

	// The nearest fire point to firePt whose line of fire (fRange long) crosses the zone; false when
	// firePt is such a point already. Bit 0 of iAlignment lets the point stand on the zone's left half,
	// bit 1 on its right half; the unit (fRegYAbs below or above it) stays on the field.
	protected bool ComputeNearestPositionToRect(Rect zone, Vector2 firePt, float fXMax, float fXMin, int iAlignment, float fRegOffsetFire, float fRegYAbs, float fRange, out Vector2 nearest)
	{
		nearest = firePt;
		nearest.y = Mathf.Clamp(firePt.y, zone.yMin + zone.height / 4, zone.yMax - zone.height / 4);
		nearest.y = Mathf.Clamp(nearest.y, Regiment.GetUnitMinY() + fRegYAbs, Regiment.GetUnitMaxY() - fRegYAbs);

		float fReach = fRange * (1.0f - RANGE_MARGIN);
		float fMin = fRange > 0 ? zone.xMin - fReach : zone.xMin;
		float fMax = fRange > 0 ? zone.xMax : zone.xMax - fReach;
		if ((iAlignment & 1) == 0)
			fMin = Mathf.Max(fMin, zone.center.x);
		if ((iAlignment & 2) == 0)
			fMax = Mathf.Min(fMax, zone.center.x);
		nearest.x = Mathf.Clamp(firePt.x, fMin, fMax);
		return nearest != firePt;
	}

	protected void UpdateIA(Army pArmy, Army pOpponent, BattleField map)
	{
		float fTime = Time.time;
		bool bMoveTime = IsTimeToUpdate(IABattleTimer.IABattleTimerType.move, fTime);
		bool bShootTime = IsTimeToUpdate(IABattleTimer.IABattleTimerType.shoot, fTime);
		if (bMoveTime && m_bAllowRetreat && IsBattleLost(pArmy, pOpponent))
		{
			pArmy.Retreat();
			return;
		}

		// The army retreats too when none of its regiments has an enemy troop within reach.
		bool bDecided = false;
		bool bCanFight = false;
		for (int i = 0; i < m_RegStratInfos.Length; ++i)
		{
			RegStrategieInfo info = m_RegStratInfos[i];
			Regiment Reg = pArmy.GetRegiment(info.m_ThisTroup);
			info.m_bIsActive = Reg != null && Reg.GetMoveMode() != RegMoveMode.Move_Intro;
			if (info.m_bIsActive)
			{
				if (bMoveTime)
				{
					bDecided = true;
					bCanFight |= DecideAction(info, pArmy, pOpponent, fTime);
				}
				if (bShootTime)
					DecideSubAction(info, Reg, pOpponent, fTime);
				UpdateForTypeWithoutMoveRoot(pArmy, pOpponent, info.m_ThisTroup, map);
			}
		}
		if (bDecided && !bCanFight && m_bAllowRetreat)
			pArmy.Retreat();
	}

	private bool IsTimeToUpdate(IABattleTimer.IABattleTimerType Type, float fTime)
	{
		int i = (int)Type;
		if (m_IATimer.fUpdateTimerArray[i] != -1 && fTime - m_IATimer.fUpdateTimerArray[i] < m_IATimer.fTimerArray[i])
			return false;
		m_IATimer.fUpdateTimerArray[i] = fTime;
		return true;
	}

	private bool IsBattleLost(Army pArmy, Army pOpponent)
	{
		ArmyRegimentInfo Me = pArmy.GetSurvivor();
		ArmyRegimentInfo Other = pOpponent.GetSurvivor();
		return Me.nInf + Me.nCav + Me.nArt < (Other.nInf + Other.nCav + Other.nArt) * RETREAT_RATIO;
	}

	// Attack the first troop of the regiment's list the enemy still has; a dodge runs to its end first.
	// A troop that the regiment attacked from where it still stands, and that is still out of its line
	// of fire, is out of its reach until the regiment moves: the next troop is attacked instead. False
	// when every troop left is out of reach.
	private bool DecideAction(RegStrategieInfo info, Army pArmy, Army pOpponent, float fTime)
	{
		int nType = (int)info.m_ThisTroup;
		Regiment Reg = pArmy.GetRegiment(info.m_ThisTroup);
		Vector2 vPos = Reg.ComputeRegCenter();
		bool bStill = (vPos - m_vDecisionPosArray[nType]).sqrMagnitude < 1.0f;
		m_vDecisionPosArray[nType] = vPos;
		if (!bStill)
			m_nOutOfReachMaskArray[nType] = 0;
		if (info.m_LastSubAction == SubAction.SAct_Dodge && info.m_StratMove != RegStrategieMove.RSMove_None)
			return true;

		Vector2 vTgt = Vector2.zero;
		if (bStill && info.m_LastAction == TroupAction.TAct_Attack && info.m_LastSubAction == SubAction.SAct_None &&
			!IsInLineOfFire(Reg, pOpponent.GetRegiment(info.m_TargetTroup), pArmy.GetBattleSide(), ref vTgt))
			m_nOutOfReachMaskArray[nType] |= 1 << (int)info.m_TargetTroup;
		info.m_LastSubAction = SubAction.SAct_None;
		UNIT_TYPE Target = UNIT_TYPE.UType_Count;
		bool bOutOfReach = false;
		foreach (UNIT_TYPE uType in TARGET_ARRAY[nType])
		{
			if (pOpponent.IsDeadTroup(uType))
				continue;
			if ((m_nOutOfReachMaskArray[nType] & (1 << (int)uType)) == 0)
			{
				Target = uType;
				break;
			}
			bOutOfReach = true;
		}
		if (Target == UNIT_TYPE.UType_Count)
		{
			info.m_LastAction = TroupAction.TAct_Wait;
			return !bOutOfReach;
		}
		else if (Target != info.m_TargetTroup || info.m_StratMove == RegStrategieMove.RSMove_None)
		{
			info.m_LastTargetTroup = info.m_TargetTroup;
			info.m_TargetTroup = Target;
			info.m_StratMove = RegStrategieMove.RSMove_Unit;
			info.m_LastAction = TroupAction.TAct_Attack;
			info.m_fLastTimeDecision = fTime;
		}
		return true;
	}

	// Infantry in the line of the enemy guns steps aside, the more often the harder the AI.
	private void DecideSubAction(RegStrategieInfo info, Regiment Reg, Army pOpponent, float fTime)
	{
		Vector2 vTgt = Vector2.zero;
		if (info.m_ThisTroup != UNIT_TYPE.UType_Infantry || info.m_LastSubAction == SubAction.SAct_Dodge ||
			!IsInLineOfFire(pOpponent.GetRegiment(UNIT_TYPE.UType_Artillry), Reg, pOpponent.GetBattleSide(), ref vTgt) ||
			Random.Range(0, HIT_PRECISION_ARRAY.Length) > m_nDifficulty)
			return;

		Vector2 vPos = Reg.ComputeRegCenter();
		vPos.y += vPos.y > 0 ? -DODGE_HEIGHT : DODGE_HEIGHT;
		Reg.SetUnitTargetPosition(vPos, true);
		info.m_StratMove = RegStrategieMove.RSMove_Pos;
		info.m_LastSubAction = SubAction.SAct_Dodge;
		info.m_fLastTimeSub = fTime;
	}
}
