/*
 * Drives regiment movement and firing from per-type strategy records. UpdateMove builds a small
 * box around a record's target position, and GetMoveMask turns it into a bitmask of up, down,
 * left, right and charge actions, filtered by what the regiment can currently do. On river maps,
 * non-artillery regiments have that goal redirected to a bridge target.
 * UpdateForTypeWithoutMoveRoot handles unit targeting: it asks ComputeNearestPositionToShoot for
 * the closest spot from which the regiment's fire band reaches the opponent's zones of fire, makes
 * that the target, and fires once IsInLineOfFire holds. m_RegStratInfos, indexed by UNIT_TYPE, is
 * the state these steps share.
 */
using System.Xml.Serialization;
using UnityEngine;


// strategie informations
public class RegStrategieInfo
{
    public bool m_bIsActive;
    public UNIT_TYPE           m_ThisTroup;
    public UNIT_TYPE           m_TargetTroup;
    public UNIT_TYPE           m_LastTargetTroup;
    /// <summary>
    /// Goal point for UpdateMove, which centres a box one scaled speed step wide on it.
    /// </summary>
    public Vector2          m_TargetPos;
    public TroupAction      m_LastAction;
    public SubAction        m_LastSubAction;
    public float            m_fLastTimeDecision;
    public float            m_fLastTimeSub;
    /// <summary>
    /// Stamped only when artillery ends a shot; together with m_fTimeBetweenTwoShoot it gates
    /// firing in UpdateForTypeWithoutMoveRoot.
    /// </summary>
    public float            m_fLastArtShootTime;
    public float            m_fTimeBetweenTwoShoot;
    /// <summary>
    /// Passed to Regiment.ComputeFire when artillery aims.
    /// </summary>
    public float            m_fHitPrecision;
    /// <summary>
    /// RSMove_None stops both UpdateMove and targeting, RSMove_Unit chases m_TargetTroup, and
    /// RSMove_Pos moves to a point until arrival.
    /// </summary>
    public RegStrategieMove m_StratMove;
}

// Controller
public partial class BattleController
{
    /// <summary>
    /// Indexed by (int)UNIT_TYPE; UpdateRetreat walks every entry and moves the troop named in
    /// m_ThisTroup.
    /// </summary>
    protected RegStrategieInfo[]	m_RegStratInfos;
    public bool						m_bIsSelectionShow = true;
    #region Mine
    const int						CANNONBALL_SIZE = 8;
    protected bool					m_bAllowRetreat = true;
    #endregion

    
    #region FcBase
    public virtual void Reset()
    {}

    public virtual void Destroy()
    {
        m_RegStratInfos = null;
    }
    #endregion

	#region GameCode
    public virtual void Update(Army pArmy, Army pOpponent, BattleField map)
    {}

    /// <summary>
    /// Each troop moves toward its own stored target; entries marked RSMove_None return early
    /// inside UpdateMove.
    /// </summary>
    public void UpdateRetreat(Army pArmy, BattleField map)
    {
        for (int i = 0; i < m_RegStratInfos.Length; ++i)
            UpdateMove(pArmy, m_RegStratInfos[i].m_ThisTroup, map);
    }

    #region ComputeMove
    // Update Army for a type
    public void UpdateMove(Army pArmy, UNIT_TYPE uType, BattleField map)
    {
        GameConfig cfg = GameSingleton.Instance.gameConfig;
        Regiment Reg = pArmy.GetRegiment(uType);
        RegStrategieInfo info = m_RegStratInfos[(int)uType];
        // A record with no pending move does nothing, even when its regiment exists.
        if (info.m_StratMove == RegStrategieMove.RSMove_None)
            return;
        if (Reg != null)
        {
            BATTLE_SIDE Bs = pArmy.GetBattleSide();
            
            Vector2 vCenter = Vector2.zero;
            Rect rTgt = new Rect();
            vCenter = info.m_TargetPos;

            // The box side is 1.5 times the distance this unit type covers in the current frame,
            // so the box size follows the per-frame step. For example, speed 40 and deltaTime 0.02
            // give a side of 1.2, so the box spans the target ±0.6.
            float fUnit = cfg.UnitInfoArray[(int)uType].fUnitSpeed * Time.deltaTime*1.5f;
            rTgt.width = fUnit;
            rTgt.height =  fUnit;               
                
            rTgt.x = vCenter.x - fUnit/2;
            rTgt.y = vCenter.y - fUnit/2;
           
            // Passing true makes GetMoveMask compare leg Y and unit X against the box edges, which
            // is plain arrival rather than a firing stance.
            int iMouvMask = GetMoveMask(Reg, rTgt, Bs, map, true);
            // A zero mask, meaning the regiment is inside the box or CanMove allowed nothing, ends
            // the move.
            if (iMouvMask != 0)
            {
                Reg.Move(iMouvMask);
            }
            else
            {
                info.m_StratMove = RegStrategieMove.RSMove_None;
            }
        }
    }

    /// <summary>
    /// Returns a RegimentAction bitmask steering Reg toward rTgt. With bForceTgt false it works in
    /// firing stance: vertical checks use the fire-offset Y, and infantry and cavalry keep a
    /// fire-range relation to the box. With bForceTgt true, or when a bridge detour applies, leg Y
    /// and unit X are compared against the box edges. Horizontal and charge bits come only from the
    /// infantry and cavalry branches. The result is masked by Reg.CanMove(), except that Charge
    /// always passes.
    /// </summary>
    public int GetMoveMask(Regiment Reg, Rect rTgt, BATTLE_SIDE Bs, BattleField map, bool bForceTgt)
    {
        Vector2 vCenter         = new Vector2(rTgt.x + rTgt.width/2, rTgt.y + rTgt.height/2);
        Vector2	vCenterTgt      = vCenter;
        bool    bMoveToLPos     = !bForceTgt;
        int     iMouvMask       = 0;

        float   fRegY           = Reg.GetUnitY() + Reg.GetfireOffsetY();
        float   fRegLegY        = Reg.GetUnitLegY();
        float   fRegX           = Reg.GetUnitX();
        // Fire point X: the fire offset is added for the left side and subtracted for the right
        // side.
        float   fRegWithOffsetX = fRegX + (Bs == BATTLE_SIDE.BS_Right ? -1 : 1) * Reg.GetfireOffsetX();
        // Half-extents of the bridge detour box; the Y value is replaced by the bridge's delta
        // when one is returned.
        float   fRegWithOffsetY = 8.0f;
        float   fRegWithOffsetXLeft  = 8.0f;
        // Artillery ignores the river.
        if (map.IsaRiver() && Reg.m_UType != UNIT_TYPE.UType_Artillry)
        {
            Vector2 vRegCenterLeg = new Vector2(fRegX, fRegLegY);
            SideInfo RegSide = map.GetRiverSide(vRegCenterLeg);
            if (RegSide.RSide == RiverSide.RS_GateLeft || RegSide.RSide == RiverSide.RS_GateRight)
            {
                Reg.Reorganize(1);
            }
            SideInfo TgtSide = map.GetRiverSide(vCenter);
            float fSlowDown = -1f;
            // ComputeBridgeTarget may replace vCenterTgt with a crossing point, and a changed
            // value switches the regiment to the detour box.
            map.ComputeBridgeTarget(ref RegSide, TgtSide, vRegCenterLeg, ref vCenterTgt, ref fSlowDown, -1, BATTLE_SIDE.BS_Count);
            if (vCenterTgt != vCenter)
            {
                bMoveToLPos = false;
                float fOffset = map.GetBridgeDelta(RegSide.nBridgeId);
                // The detour box has zero width at the crossing X, so any unit X other than that X
                // gets a horizontal bit. Its height is twice the bridge delta, or 16 when
                // GetBridgeDelta returns -1. For example, a crossing at (300, 120) with delta 10
                // gives x 300 and y 110..130.
                fRegWithOffsetXLeft = 0;

                if (fOffset != -1)
                    fRegWithOffsetY = fOffset;

				rTgt.width = 2*fRegWithOffsetXLeft;
				rTgt.height = 2*fRegWithOffsetY;

				rTgt.x = vCenterTgt.x - fRegWithOffsetXLeft;
				rTgt.y = vCenterTgt.y - fRegWithOffsetY;
                
                }
        }
        // Y at or below rTgt.y sets Up, Y at or above rTgt.y + height sets Down, and a Y inside
        // the box sets neither. Firing stance uses the fire-point Y, and arrival uses the leg Y.
        if (bMoveToLPos)
        {
            if (fRegY <= rTgt.y)
            {
                iMouvMask |= (int)RegimentAction.MActR_Up;
            }
            if (fRegY >= rTgt.y + rTgt.height)
            {
                iMouvMask |= (int)RegimentAction.MActR_Down;
            }
        }
        else
        {
            if (fRegLegY <= rTgt.y)
            {
                iMouvMask |= (int)RegimentAction.MActR_Up;
            }
            if (fRegLegY >= rTgt.y + rTgt.height)
            {
                iMouvMask |= (int)RegimentAction.MActR_Down;
            }
        }

        if (Reg.m_UType == UNIT_TYPE.UType_Infantry)
        {
            if (bMoveToLPos)
            {
                // Infantry tries to hold its fire range from the box, stopping near two thirds of
                // its width on the far side.
                if ((fRegWithOffsetX > rTgt.x && (Bs == BATTLE_SIDE.BS_Left)) ||
                    (fRegWithOffsetX - Reg.m_UnitInfo.fFireRange > rTgt.x - rTgt.width *2/3 && Bs == BATTLE_SIDE.BS_Right))
                {
                    iMouvMask |= (int)RegimentAction.MActR_Left;
                }

                // For example, on the left side with fire range 50 and a box at x 200 with width
                // 60, Left is set when fire X is above 200 and Right when fire X is below 190, so
                // the regiment holds between 190 and 200.
                if ((fRegWithOffsetX + Reg.m_UnitInfo.fFireRange < rTgt.x + rTgt.width *2/3 && (Bs == BATTLE_SIDE.BS_Left)) ||
                    (fRegWithOffsetX < rTgt.x && Bs == BATTLE_SIDE.BS_Right))
                {
                    iMouvMask |= (int)RegimentAction.MActR_Right;
                }
            }
            else
            {
                // Plain arrival: a unit X outside the box's horizontal span moves back toward it.
                if (fRegX > rTgt.x + rTgt.width)
                {
                    iMouvMask |= (int)RegimentAction.MActR_Left;
                }
                if (fRegX < rTgt.x)
                {
                    iMouvMask |= (int)RegimentAction.MActR_Right;
                }    
            }
        }
        if (Reg.m_UType == UNIT_TYPE.UType_Cavalry)
        {
            if (bMoveToLPos)
            {
                if ((fRegWithOffsetX > rTgt.x && Bs == BATTLE_SIDE.BS_Right) ||
                    (fRegWithOffsetX < rTgt.x && fRegWithOffsetX + Reg.m_UnitInfo.fFireRange > rTgt.x && (Bs == BATTLE_SIDE.BS_Left)))
                {
                    iMouvMask |= (int)RegimentAction.MActR_Left;
                }

                if ((fRegWithOffsetX < rTgt.x && (Bs == BATTLE_SIDE.BS_Left)) ||
                    (fRegWithOffsetX > rTgt.x && fRegWithOffsetX - Reg.m_UnitInfo.fFireRange < rTgt.x  && Bs == BATTLE_SIDE.BS_Right))
                {
                    iMouvMask |= (int)RegimentAction.MActR_Right;
                }
                // With no vertical bit set, Charge is added when fire X lies within four fire
                // ranges of rTgt.x on either side. For example, range 30 and rTgt.x 500 give a
                // window of 380..620.
                if ((iMouvMask & (int)(RegimentAction.MActR_Up | RegimentAction.MActR_Down)) == 0)
                {
                    if ((Bs == BATTLE_SIDE.BS_Left) && fRegWithOffsetX >= (rTgt.x - (4*Reg.m_UnitInfo.fFireRange)) && fRegWithOffsetX <= (rTgt.x + (4*Reg.m_UnitInfo.fFireRange)))
                    {
                        iMouvMask |= (int)RegimentAction.MActR_Charge;
                    }
                    if (Bs == BATTLE_SIDE.BS_Right && fRegWithOffsetX >= (rTgt.x - (4*Reg.m_UnitInfo.fFireRange)) && fRegWithOffsetX <= (rTgt.x +(4*Reg.m_UnitInfo.fFireRange)))
                    {
                        iMouvMask |= (int)RegimentAction.MActR_Charge;
                    }
                }
            }
            else
            {
                if (fRegX > rTgt.x + rTgt.width)
                {
                    iMouvMask |= (int)RegimentAction.MActR_Left;
                }
                if (fRegX < rTgt.x)
                {
                    iMouvMask |= (int)RegimentAction.MActR_Right;
                }    
            }

            // While moving vertically, if the vertical gap is larger than the horizontal one, the
            // horizontal bits are replaced by Left for the left side or Right for the right side.
            // For example, dy 80 and dx 30 on the left side yield Up or Down plus Left.
            if ((iMouvMask & (int)(RegimentAction.MActR_Up | RegimentAction.MActR_Down)) != 0)
            {
                if (Mathf.Abs(fRegY - rTgt.y) > Mathf.Abs(fRegWithOffsetX - rTgt.x))
                {
                    iMouvMask &= ~(int)(RegimentAction.MActR_Left | RegimentAction.MActR_Right);
                    iMouvMask |= (Bs == BATTLE_SIDE.BS_Left? (int)RegimentAction.MActR_Left : (int)RegimentAction.MActR_Right); 
                }
            }
        }

        // Charge is ORed into the allowed set so it survives the filter; every other bit passes
        // only if CanMove allows it.
        int iCanMoveMask = Reg.CanMove() | (int)RegimentAction.MActR_Charge;
        return iMouvMask & iCanMoveMask;
    }
    #endregion


    #region ArmyTactic
      
    // Is regiment is in line of fire
    public bool IsInLineOfFire(Regiment RMe, Regiment ROther, BATTLE_SIDE Bs, ref Vector2 vTgt)
    {
        if (RMe == null || ROther == null)
            return false;

        // Signed range: positive for the left side and negative for the right, so each unit's fire
        // band runs from its fire point across that range. For example, fire X 100 with range 50
        // on the right side gives a band of 50..100.
        float fRange = (Bs == BATTLE_SIDE.BS_Left ? 1 : -1) * RMe.m_UnitInfo.fFireRange;

        int i, j;
        int iCount1 = RMe.GetUnitsCount();
        int iCount2 = ROther.GetUnitsCount(); 
        for (i = 0; i < iCount1 ; i++)
        {
            Units Un1 = RMe.GetUnit(i);
            if (Un1 != null)
            {
                Units Un2;
                // Each unit uses its own Y fire offset, GetfireOffsetY(i).
                float fFireX = Un1.GetPosX() + (Bs == BATTLE_SIDE.BS_Left ? 1 : -1) * RMe.GetfireOffsetX();
                float fFireY = Un1.GetPosY() + RMe.GetfireOffsetY(i);
                float fXMin = (fRange > 0) ? fFireX : fFireX + fRange;
                float fXMax = (fRange > 0) ? fFireX+ fRange : fFireX;

                for (j = 0; j < iCount2 ; j++)
                {
                    Un2 = ROther.GetUnit(j);
                    if (Un2 != null)
                    {
						Rect rHit = Un2.GetHitRect();
						#region mine 
						// A hit needs the fire Y inside the target's hit rect vertically and the
						// band overlapping it horizontally. The first hit found returns true and
						// writes only vTgt.x, set to the hit rect's centre X; vTgt.y stays as
						// passed in.
						bool bHit = fFireY >= rHit.yMin && fFireY <= rHit.yMax;
						bHit &= fXMin <= rHit.xMax && fXMax >= rHit.xMin;
						if (bHit)
						{
							vTgt.x = rHit.x + rHit.width/2;
							return true; 
						}
						#endregion
					}
                }
            }
        }

        return false;
    }


    // Compute nearest position to fire
    // retur false if in line of fire
    public bool ComputeNearestPositionToShoot(Regiment RMe, BATTLE_SIDE Bs, Rect[] rArray, ref Vector2 vNearest, BattleField map, Regiment ROth)
    {
        // Returns false both when the regiment is already in line of fire and when there is no
        // target; in that case UpdateForTypeWithoutMoveRoot stops non-cavalry regiments.
        Vector2 vTgt = Vector2.zero; // target in line of fire if not null
        if (IsInLineOfFire(RMe, ROth, Bs, ref vTgt) || ROth == null)
            return false;
        float fRange = (Bs == BATTLE_SIDE.BS_Left ? 1 : -1) * RMe.m_UnitInfo.fFireRange;
        int i;
        // Large starting value for the smallest squared distance, so the first valid candidate
        // always replaces it.
        float fMinDist = 1048575.0f;
        int iCount1 = RMe.GetUnitsCount();
        Units Un1;

        bool bNearestFind = false;
        float fRegOffsetFireY = -1;
        Vector2 vOffseInit = Vector2.zero;
        
        if (map.IsaRiver() && RMe.m_UType != UNIT_TYPE.UType_Artillry)
        {
                                        
            Vector2 vPosMe = new Vector2(RMe.GetUnitX(), RMe.GetUnitLegY());
            SideInfo MeSide = map.GetRiverSide(vPosMe);
            
            Vector2 vPosOth = new Vector2(ROth.GetUnitX(), ROth.GetUnitLegY());
            SideInfo OthSide =  map.GetRiverSide(vPosOth);
          
            // When the two regiments are on different river sides with no shared bridge, the goal
            // becomes the first zone's centre instead of a firing spot. Cavalry gets false when
            // that centre lies to its left on the left side, or to its right on the right side.
            if (MeSide.RSide != OthSide.RSide)
            {
                if (MeSide.nBridgeId != OthSide.nBridgeId || MeSide.nBridgeId == -1)
                {
                    vNearest = rArray[0].center;
                    if (RMe.m_UType == UNIT_TYPE.UType_Cavalry)
                    {
                        if ( vNearest.x < vPosMe.x && Bs == BATTLE_SIDE.BS_Left ||
                             vNearest.x > vPosMe.x && Bs == BATTLE_SIDE.BS_Right)
                        return false;
                    }
                    return true;
                }
            }
        }
			
        // Bit 0 is set unless the regiment is cavalry on the right, and bit 1 unless it is cavalry
        // on the left. This gives 3 for other types, 1 for left-side cavalry and 2 for right-side
        // cavalry.
        int iAlignment = 0;
        iAlignment |= (RMe.m_UType == UNIT_TYPE.UType_Cavalry && Bs == BATTLE_SIDE.BS_Right) ? 0 : 1; 
        iAlignment |= !(RMe.m_UType == UNIT_TYPE.UType_Cavalry && Bs == BATTLE_SIDE.BS_Left) ? 1 << 1 : 0; 
        Vector2 v2Nearest = Vector2.zero;
        float fRegOffsetFire = (Bs == BATTLE_SIDE.BS_Left ? 1 : -1) * RMe.GetfireOffsetX();
        for (i = 0; i < iCount1 ; i++)
        {
            Un1 = RMe.GetUnit(i);
            if (Un1 != null)
            {
                float fUnitPosX = Un1.GetPosX();
                float fRegFire  = fUnitPosX + fRegOffsetFire;
				fRegOffsetFireY  = RMe.GetfireOffsetY(i);
                float fRegHit   = Un1.GetPosY() + fRegOffsetFireY;
                float fXMin = (fRange > 0) ? fRegFire : fRegFire + fRange;
                float fXMax = (fRange > 0) ? fRegFire + fRange : fRegFire;

                float fRegYAbs = Mathf.Abs(fRegOffsetFireY);
                Vector2 v2Reg = new Vector2(fRegFire, fRegHit);
				for(int j=0;j<rArray.Length;j++)
				{
					// Every zone is tried for every unit. A candidate is shifted back from the
					// fire point to the unit's position, and the smallest squared distance to the
					// unit wins. If any zone yields no position, the whole search returns false at
					// once.
					if (ComputeNearestPositionToRect(rArray[j], v2Reg , fXMax, fXMin, iAlignment, fRegOffsetFire, fRegYAbs, fRange, out v2Nearest))
					{	
						v2Nearest.x -= fRegOffsetFire;
						v2Nearest.y -= fRegOffsetFireY;
							
						float fSqrDist = (v2Nearest - new Vector2(fUnitPosX, Un1.GetPosY())).sqrMagnitude;
						if (fSqrDist < fMinDist )
						{
							bNearestFind = true;
							fMinDist = fSqrDist;
							vNearest = v2Nearest;
							vOffseInit = Un1.m_OffsetVector;
						}
					}
                    else
                        return false;
                }
            }
        }

        // The winning unit's m_OffsetVector is subtracted from the chosen point; when nothing was
        // found, vOffseInit is still zero.
        vNearest = vNearest - vOffseInit;
        return bNearestFind;
    }

    #region Update
    /// <summary>
    /// Per-frame targeting for one troop type: it chases and shoots a target unit, or finishes a
    /// position move, and updates info.m_StratMove as states change.
    /// </summary>
    public void UpdateForTypeWithoutMoveRoot(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
    {
        Regiment Reg = pArmy.GetRegiment(uType);
        RegStrategieInfo info = m_RegStratInfos[(int)uType];
        float fTime = Time.time;
        bool bStopTarget = false;

        // Are we moving
        if (info.m_StratMove == RegStrategieMove.RSMove_None)
        {
            // Idle cavalry still in charge mode is sent to the map edge it faces plus its largest
            // unit offset, with Uncharge: min X minus the offset for the right side, max X plus it
            // for the left. The move is then switched to a position move.
            if (Reg != null && Reg.m_UType == UNIT_TYPE.UType_Cavalry && Reg.GetMoveMode() == RegMoveMode.Move_Charge)
            {
                Vector2 vPos = Reg.ComputeRegCenter();
                vPos.x = pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right ? Regiment.GetMapMinX() : Regiment.GetMapMaxX();
                vPos.x += (pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right ? -Reg.GetMaxOffsetX() : Reg.GetMaxOffsetX());
                Reg.SetUnitTargetPosition(vPos, true, ChargeModif.Uncharge);
                info.m_StratMove = RegStrategieMove.RSMove_Pos;
            }
            else
                return;
        }
       
       // If there is a troup select shoot or select position
        if (Reg != null)
        {
            BATTLE_SIDE Bs = pArmy.GetBattleSide();
            Vector2 vPosition = Vector2.zero;
            float fOtherSpeed = 0.0f;
            if (info.m_StratMove == RegStrategieMove.RSMove_Unit)
            {
                // A dead target clears the move, so later frames return early.
                if (pOpponent.IsDeadTroup(info.m_TargetTroup))
                {
                    Debug.Log("###  opponent dead ");
                    info.m_StratMove = RegStrategieMove.RSMove_None;
                    return;
                }
                Rect[] rTgts = pOpponent.GetZoneOfFire(info.m_TargetTroup);
                Vector2 vNearest = Vector2.zero;
                // When a firing spot is found, it becomes the target position with Charge.
                if (ComputeNearestPositionToShoot(Reg, Bs, rTgts, ref vNearest, map, pOpponent.GetRegiment(info.m_TargetTroup)))
                {
                    Reg.SetUnitTargetPosition(vNearest, false, ChargeModif.Charge);
                                    
                }
                else
                {
                    if (Reg.m_UType != UNIT_TYPE.UType_Cavalry)
                        Reg.StopMove();
                    else
                    { 
                        bStopTarget = true; //Cavalry never loose position 
                    }
                }
                // The target's speed is passed to ComputeFire below.
                fOtherSpeed = pOpponent.GetRegimentSpeed(info.m_TargetTroup);
            }

            bool bIsInLineOfFire = false;
            if (info.m_StratMove == RegStrategieMove.RSMove_Unit)
                bIsInLineOfFire = IsInLineOfFire(Reg, pOpponent.GetRegiment(info.m_TargetTroup), Bs, ref vPosition);
            
            // In line of fire, the target position is cleared so the regiment holds. Shots are
            // gated by m_fTimeBetweenTwoShoot since m_fLastArtShootTime; for example, a last shot
            // at 12.0 with a gap of 3 allows firing after 15.0.
            if (bIsInLineOfFire)
            {
                Reg.DisableTargetPosition();
                if (fTime - info.m_fLastArtShootTime > info.m_fTimeBetweenTwoShoot)
                {
                    if (uType == UNIT_TYPE.UType_Artillry)
                    {
                        // For artillery, ComputeFire decides the step: ActR_Fire keeps firing,
                        // ActR_Endfire stamps the time and ends the shot, and any other result
                        // does nothing this frame.
                        RegimentAction rAct = Reg.ComputeFire(vPosition, info.m_fHitPrecision, fOtherSpeed);
                        switch (rAct)
                        {
                            case RegimentAction.ActR_Fire:
                                Reg.Fire();
                                break;
                            case RegimentAction.ActR_Endfire:
                                info.m_fLastArtShootTime = fTime;
                                Reg.EndFire();
                                break;
                        }
                     }
                     else
                          Reg.Fire();
                }
            }
            // If there is no reg target position than he's not going anymore
            else if ((bStopTarget) || (Reg.IsUnitsArriveToDestination() && info.m_StratMove == RegStrategieMove.RSMove_Pos))
            {
                // Clearing both the target and the move state makes later frames return early
                // until a new order arrives.
                Reg.DisableTargetPosition();
                info.m_StratMove = RegStrategieMove.RSMove_None;
            }
        }
    }
	#endregion 
	#endregion
	#endregion
    public void AllowRetreat(bool bAllow)  {m_bAllowRetreat = bAllow;}
}
