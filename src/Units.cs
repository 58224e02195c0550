/*
 * Models one battle unit around a cloned PackedSprite, with LifeInfo holding its hit points and
 * life-square sprites. The constructor clones and scales the sprite, disables its colliders and
 * builds four life squares. Update is then called per step with a travel distance: it may redirect
 * through a bridge waypoint, pushes the unit's rectangle through the BattleField and picks an
 * animation from the outcome. Positions combine the parent's local position with the unit's own,
 * and GetRect and GetPosFromRect convert between these and collision rectangles.
 */
using UnityEngine;

/// 
/// BaseInfos
/// 
public class LifeInfo
{
    /// <summary>
    /// Hit iterates over nLifeMax entries of PSArray, so both must keep the same length as set by
    /// InitLifeInfo.
    /// </summary>
    public int nLifeMax;        // nb pv max
    public int nLife;           // nb pv reel
    public PackedSprite[] PSArray;

    /// <summary>
    /// Destroys each life-square game object and drops the array, so a second call does nothing.
    /// </summary>
    public void Destroy()
    {
        if ( PSArray != null )
        {
            for ( int i=0; i < PSArray.Length; i++ )
            {
                if ( PSArray[i] != null )
                {
					Object.Destroy( PSArray[i].gameObject );
                    PSArray[i] = null;
                }
            }
            PSArray = null;
        }
    }
};

/// <summary>
/// UnitsClass
/// </summary>
public class Units
{
	public const float REBOND_TIME = 0.1f;
	
    /// <summary>
    /// Starts at Anim_Count so the constructor's PlayAnim(Anim_StandLeft) is not skipped by the
    /// same-animation check.
    /// </summary>
    public UNIT_ANIM m_LastAnim = UNIT_ANIM.Anim_Count;

    public PackedSprite m_unit = null;
    public SuperSprite m_unitSS = null;                 // Fonction alternative de PackedSprite.
    /// <summary>
    /// When false, ComputeIntermediateTarget passes m_Bs to ComputeBridgeTarget instead of BS_None.
    /// </summary>
    public bool m_bCanTurnBack = true;

    public PackedSprite m_PsSelection = null;
    public GameObject m_Obj = null;
    /// <summary>
    /// The current step target, which may be a bridge waypoint or an avoidance step;
    /// m_AbsoluteTargetPosition keeps the final destination from SetTargetPosition.
    /// </summary>
    public Vector2 m_TargetPosition;
	public Vector2 m_AbsoluteTargetPosition;
	/// <summary>
	/// When false, CanMove returns false while the last animation is Anim_Fire or Anim_RunFight.
	/// </summary>
	public bool m_bCanMoveWhenFire = true;
    public BATTLE_SIDE m_Bs;                            // Utilisé pour flip
    /// <summary>
    /// GetMoveAnim tests these bits; 15 sets the four low bits.
    /// </summary>
    public int m_AnimAvailableMask = 15;                // bits = StandLeft | StandRight | RunUp | RunDown

    /// <summary>
    /// When true, the first block in Update computes an avoidance direction with ComputeBlockMask.
    /// </summary>
    public bool m_bIsAvoidOption = true;               
    /// <summary>
    /// Makes GetMoveAnim return Anim_RunFight where it would return Anim_RunLeft.
    /// </summary>
    public bool m_bIsCharge = false;
	
	/// <summary>
	/// While set, Update never moves the unit and plays the brake or stand animation.
	/// </summary>
	public bool m_bBrake = false;
	public bool m_bBrakeAvailable = false;				// Pour brake anim sur effet terrain
	/// <summary>
	/// Cleared at the start of each Update and set only in the Update where a fire-range animation
	/// has stopped.
	/// </summary>
	public bool m_bJustStopFire = false;
	
	// fonction no more safe
	
	public float m_fTestAntiRebond = 0.0f;
	/// <summary>
	/// With m_fTestAntiRebond non-zero, PlayAnim ignores a switch from StandLeft to RunUp or
	/// RunDown while the vertical gap to the final target is below this value.
	/// </summary>
	public float m_fAntiRebondMagn = 22.0f;
	// fin de no more safe
	
	public int m_nBlockDirection = 0;
	
	/// <summary>
	/// Multiplies collider offsets and sprite sizes in the rectangle helpers.
	/// </summary>
	public float m_Scale = 1.0f;

    public UNIT_TYPE m_unitType = UNIT_TYPE.UType_Count;

	// Collision
	public GameObject m_TgtCube;
	/// <summary>
	/// Disabled in the constructor; this class reads only its size and centre.
	/// </summary>
	public BoxCollider m_ColliderBox = null;
	public BoxCollider m_HitColliderBox = null;
	
	// management of units with not rectangle shape
	public Vector2 m_OffsetVector;
	/// <summary>
	/// Zero unless the last Update moved; then the capped requested move or avoidance step, not the
	/// position change after collision.
	/// </summary>
	public Vector2 m_LastMove = Vector2.zero;
	
	private Battle m_Battle = null;
	
	// Life/Hit points
	private LifeInfo m_Lifeinfo = null;
	/// <summary>
	/// Zero means GetUnitBottomY uses the sprite's BottomRight.y.
	/// </summary>
	public float m_fForceUnitLegBottom = 0.0f;

	
    public Units(PackedSprite AssetPS, GameObject parent, BATTLE_SIDE bs, Battle battle, UNIT_TYPE uType)
    {
        m_unitType = uType;
		m_Battle = battle;
        GameSingleton gSing = GameSingleton.Instance;
		// Clone l'objet.
        m_unit = gSing.InstantiatePackedSprite(AssetPS); 
		m_Obj = m_unit.gameObject;
		// The local scale is read before reparenting and reapplied afterwards, since assigning a
		// Unity parent keeps the world transform and rewrites localScale.
		m_ColliderBox = m_Obj.GetComponent<BoxCollider>();
		
		// disable collider
		if ( m_ColliderBox != null )
		{
			m_ColliderBox.enabled = false;
		}
		
		// The hit box comes from a child named HitCollision; without it the hit helpers fall back
		// to the sprite bounds.
		Transform goTr = m_Obj.transform.Find("HitCollision");
		if ( goTr != null )
		{
			m_HitColliderBox = goTr.gameObject.GetComponentInChildren<BoxCollider>();

			// disable collider
			if ( m_HitColliderBox != null )
			{
				m_HitColliderBox.enabled = false;
			}
		}


		// Must follow the cloning because it searches the clone's children.
		InitPsSelection();
		
		m_Scale = GameSingleton.Instance.gameConfig.BattleScale;
		
        m_Bs = bs;
		
        Vector3 localScale = m_Obj.transform.localScale;
        m_Obj.transform.parent = parent.transform;
		m_Obj.transform.localPosition = Vector3.zero;
		
		// With a localScale of (1,1,1) and BattleScale 2, a right-side unit gets (-2,2,2),
		// mirroring it horizontally.
		Vector3 pScale = localScale * m_Scale;
        if (m_Bs == BATTLE_SIDE.BS_Right)
        {                    
            pScale.x = -pScale.x;
        }
        m_Obj.transform.localScale = pScale;

        m_bCanMoveWhenFire = true;
		m_AnimAvailableMask = 15;
        PlayAnim(UNIT_ANIM.Anim_StandLeft);

        m_bIsAvoidOption = true;
        m_nBlockDirection = 0;

        // Needs m_unit, since the squares are placed at a depth of -m_unit.height.
        InitLifeInfo(4);

        SetSelected(false);
    }
	
	/// <summary>
	/// Picks the first child PackedSprite named Selection; m_PsSelection stays null if none
	/// matches.
	/// </summary>
	public void InitPsSelection()
	{
		m_PsSelection = null;
		PackedSprite[] comps = m_Obj.GetComponentsInChildren<PackedSprite>();
		foreach ( PackedSprite ps in comps )
		{
			if ( ps.name == "Selection" )
			{
				m_PsSelection = ps;
				break;
			}
		}
	}

    public void Destroy()
    {
        // Also destroys the unit's own sprite.
        Destroy(true);
    }

    /// <summary>
    /// Destroy the Pack Sprite used for the death
    /// Will Also destroy the selection and lifeinfo
    /// </summary>
    /// <param name="DestroyUnitPs">DestroyUnitPs = true will destroy the PS passed as argument in constructor</param>
    public void Destroy(bool DestroyUnitPs)
    {
        // Runs first so the selection and life squares go even when the unit sprite is kept.
        SetDeathUnit();
        if (m_unit != null)
        {
            // Clears the frame delegate so a kept sprite no longer calls back into this unit.
            m_unit.SetAnimFrameDelegate(null);
            if (DestroyUnitPs)
            {
                GameSingleton.DestroyNetworkObject(m_unit.gameObject);
            }
            m_unit = null;
        }
		m_ColliderBox = null;
		m_HitColliderBox = null;
    }

    /// <summary>
    /// Destroy the death sprite
    /// m_Lifeinfo and m_PsSelection
    /// </summary>
    public void SetDeathUnit()
    {
        if (m_PsSelection != null)
        {
            Object.Destroy(m_PsSelection.gameObject);
            m_PsSelection = null;
        }
        m_Lifeinfo.Destroy();
    }


    /// <summary>
    /// Play an anim. In an online game, the anim is also sent to the network client.
    /// </summary>
    /// <param name="animId"></param>
    public void PlayAnim(UNIT_ANIM animId)
    {
		// CheckAnim returns its argument unchanged, so newAnim equals animId.
		UNIT_ANIM newAnim = CheckAnim(animId);
		
		// Requesting the animation already playing does nothing, so it is not restarted.
		if ( m_LastAnim != newAnim )
		{
			// anti rebond
			if ( m_fTestAntiRebond != 0.0f )
			{
				// Example: at y 100 with the final target at 110 and a threshold of 22, the gap of
				// 10 drops a StandLeft to RunUp switch and m_LastAnim keeps StandLeft.
				float fDistance = (m_Obj.transform.localPosition.y-m_AbsoluteTargetPosition.y);
				if ( m_LastAnim == UNIT_ANIM.Anim_StandLeft && (newAnim == UNIT_ANIM.Anim_RunDown || newAnim == UNIT_ANIM.Anim_RunUp))
				{
					if ( Mathf.Abs(fDistance) < m_fAntiRebondMagn )
						return;
				}
			}
			
	        // m_LastAnim changes only when an animation is actually played.
	        m_LastAnim = newAnim;
	        PlayAnim((int)(newAnim));

            // Send anim to client, if any
            GameSingleton gSing = GameSingleton.Instance;
            if (gSing.m_bIsOnlineGame)
            {
                // In an online game, the same animation index is played on the client's copy of
                // this game object.
                gSing.m_NetLvlLoad.PlayPsAnim(m_unit.gameObject, (int)(newAnim));
            }
		}
    }
	
	
	public UNIT_ANIM CheckAnim( UNIT_ANIM animId )
	{
		return animId;
	}


	/// <summary>
	/// A fire-range animation still running is kept. Otherwise the larger axis decides: horizontal
	/// moves prefer the horizontal run, vertical moves prefer RunUp or RunDown, each falling back
	/// to the other. Equal components, including a zero vector, take the vertical branch, so (0,0)
	/// with a stand bit set gives RunLeft. Example: (5,-2) with mask 15 gives RunLeft, but with
	/// only the RunDown bit it gives RunDown; no usable bit gives StandLeft.
	/// </summary>
	public UNIT_ANIM GetMoveAnim(Vector2 vMove)
	{
        // Relies on the enum ordering of the animations from Anim_Fire through Anim_RunFight.
        if (m_LastAnim >= UNIT_ANIM.Anim_Fire && m_LastAnim <= UNIT_ANIM.Anim_RunFight && IsUnitAnimating())
        {
            return m_LastAnim;
        }
        if (Mathf.Abs(vMove.x) > Mathf.Abs(vMove.y))
        {
            if ((m_AnimAvailableMask & (int)(AnimAvailableBits.StandLeft)) != 0 ||
                (m_AnimAvailableMask & (int)(AnimAvailableBits.StandRight)) != 0)
            {
                if ( m_bIsCharge )
				{
					return UNIT_ANIM.Anim_RunFight;
				}
				else
				{
					return UNIT_ANIM.Anim_RunLeft;
				}
            }
            if (vMove.y < 0.0f && (m_AnimAvailableMask & (int)(AnimAvailableBits.RunDown)) != 0)
            {
                return UNIT_ANIM.Anim_RunDown;
            }
            if (vMove.y > 0.0f && (m_AnimAvailableMask & (int)(AnimAvailableBits.RunUp)) != 0)
            {
                return UNIT_ANIM.Anim_RunUp;
            }
        }
        else
        {
            if (vMove.y < 0.0f && (m_AnimAvailableMask & (int)(AnimAvailableBits.RunDown)) != 0)
            {
                return UNIT_ANIM.Anim_RunDown;
            }
            if (vMove.y > 0.0f && (m_AnimAvailableMask & (int)(AnimAvailableBits.RunUp)) != 0)
            {
                return UNIT_ANIM.Anim_RunUp;
            }
            if ((m_AnimAvailableMask & (int)(AnimAvailableBits.StandLeft)) != 0 ||
                (m_AnimAvailableMask & (int)(AnimAvailableBits.StandRight)) != 0)
            {
                if ( m_bIsCharge )
				{
					return UNIT_ANIM.Anim_RunFight;
				}
				else
				{
					return UNIT_ANIM.Anim_RunLeft;
				}
            }
        }
        return UNIT_ANIM.Anim_StandLeft;
	}
	
	// we can move while firing if m_bCanMoveWhenFire
	//						or last anim is not UNIT_ANIM.Anim_Fire or RunFight
	public bool CanMove()
	{
		// Movement is blocked only when firing forbids moving and the last animation is Fire or
		// RunFight.
		return m_bCanMoveWhenFire || (m_LastAnim != UNIT_ANIM.Anim_Fire && m_LastAnim != UNIT_ANIM.Anim_RunFight);
	}

	
	public bool JustStopFire()
	{
		// Reports the flag set by the latest Update.
		return m_bJustStopFire;
	}

    //
    // unity Rect : bottom.left
    // unity position : x.middle y.bottom
    //
    public Rect GetRect(bool bMoveRect)
    {
        // Collider mode example: size (20,10), centre (0,5), scale 2 and summed positions (100,50)
        // give x 80, y 50, width 20, height 10; GetPosFromRect maps that rectangle back to
        // (100,50).
        Rect ret = new Rect(0, 0, 0, 0);
		
		// Adding the parent's local position puts the rectangle in the space of the parent's
		// parent, the space BattleField works in.
		Vector3 parentPos = m_Obj.transform.parent.localPosition;
		
		if ( m_ColliderBox != null && bMoveRect )
		{
	        ret.width = m_ColliderBox.size.x;
	        ret.height = m_ColliderBox.size.y;
			
			ret.x = parentPos.x + m_Obj.transform.localPosition.x + m_ColliderBox.center.x * m_Scale - ret.width/2.0f * m_Scale;
           	ret.y = parentPos.y + m_Obj.transform.localPosition.y + m_ColliderBox.center.y * m_Scale - ret.height/2.0f * m_Scale;
		}
		else
		{
        	// Sprite mode scales the sprite's size and anchors x at TopLeft and y at the unit's
        	// bottom.
        	ret.width = m_unit.width * m_Scale;
        	ret.height = m_unit.height * m_Scale;

        	ret.x = parentPos.x + m_unit.transform.localPosition.x + m_unit.TopLeft.x * m_Scale;
        	ret.y = parentPos.y + m_unit.transform.localPosition.y + GetUnitBottomY() * m_Scale;
		}
        return ret;
    }

	
	public Rect GetHitRect()
	{
		// Width and height come from the unscaled hit corners, while x and y add the corners
		// scaled by m_Scale to the combined position.
		if ( m_HitColliderBox != null )
		{
			Vector2 vTopLeft = GetHitTopLeft();
			Vector2 vBotRight = GetHitBottomRight();
			Rect ret = new Rect(0, 0, 0, 0);
			Vector3 vparentPos = m_Obj.transform.parent.localPosition + m_Obj.transform.localPosition;
			
	        ret.width = vBotRight.x-vTopLeft.x;
	        ret.height = vTopLeft.y-vBotRight.y;
			
			ret.x = vparentPos.x + vTopLeft.x*m_Scale;
			ret.y = vparentPos.y + vBotRight.y*m_Scale;

        	return ret;
		}
		// Without a hit box, the sprite rectangle is used.
		return GetRect(false);
	}
	
	public Vector2 GetPosFromRect(Rect uRect, bool bMoveRect)
	{
		Vector2 DstPos;
		DstPos = new Vector2();
		// Inverts GetRect for the same mode; the result still includes the parent's local
		// position, which Update subtracts.
		if ( m_ColliderBox != null && bMoveRect )
		{
			DstPos.x = uRect.x - m_ColliderBox.center.x * m_Scale + uRect.width/2.0f * m_Scale;
			DstPos.y = uRect.y - m_ColliderBox.center.y * m_Scale + uRect.height/2.0f * m_Scale;
			
			return DstPos;
		}
        DstPos.x = uRect.x - m_unit.TopLeft.x * m_Scale;
        DstPos.y = uRect.y - GetUnitBottomY() * m_Scale;

        return DstPos;
	}
	
	public Vector2 GetPosFromRect(Rect uRect)
	{
		// Defaults to the collider mode used for movement.
		return GetPosFromRect(uRect, true);
	}

    public bool IsArrive()
    {
        // Exact vector equality with the step target, or being unable to move, counts as arrived.
        return ((Vector2)m_Obj.transform.localPosition == m_TargetPosition || !CanMove());
    }

    // return true if can move
    // else return false (bIsDead is set if unit is dead)
    public bool Update(float fDistance, BattleField map, ref bool bIsDead, ref int nBridgeId)
    {
        // Returns true when the unit moved this step; false when it stopped, braked or died, with
        // bIsDead set only on death.
        bIsDead = false;
        // Update avant avancement du mobile.
		m_bJustStopFire = false;
		
        // Move Mode
		bool bNoCollide = BattleSingleton.Instance.IsMoveWithoutRoot();
		// Bridge waypoints are computed only in the move-without-root mode.
		if ( bNoCollide )
		{
	        ComputeIntermediateTarget(map, ref nBridgeId);
		}
		bool bCanMove = !m_bBrake && ((Vector2)m_Obj.transform.localPosition != m_TargetPosition && CanMove());
		// Having reached an intermediate waypoint, the unit resumes toward its final target in the
		// same step.
		if ( bNoCollide && !m_bBrake && !bCanMove && m_TargetPosition != m_AbsoluteTargetPosition )
		{
			m_TargetPosition = m_AbsoluteTargetPosition;
			bCanMove = CanMove();
		}
		
		
		
		Vector2 vMoveTo = (m_TargetPosition - (Vector2)(m_Obj.transform.localPosition));
		m_LastMove = Vector2.zero;
        if (bCanMove)
        {
			Vector2 vParentPos = (Vector2)(m_Obj.transform.parent.localPosition);
			Vector2 vNewPos;
			// The current rectangle is shifted by the move and passed to the map, which may adjust
			// it and report a bridge index.
			Rect uRect = GetRect(true);
			
            // Caps the step: a target 30 units to the right with fDistance 5 gives a move of
            // (5,0).
            if (vMoveTo.magnitude > fDistance)
            {
                vMoveTo.Normalize();
                vMoveTo *= fDistance;
            }

            // MoveTo(move vector)
            vNewPos = (Vector2)(m_Obj.transform.localPosition) + vMoveTo;
			uRect.x += vMoveTo.x;
			uRect.y += vMoveTo.y;
            int nBridgeIndex = -1;
            MapReactor mapr = map.RectMoveTo(ref uRect, ref nBridgeIndex);
            Vector2 realMovement = Vector2.zero;
            switch (mapr)
            {
			// On a block the unit goes to where the map left the rectangle, and that spot becomes
			// its target so it stops.
			case MapReactor.MapR_Block:
            {
                // recompute true position...
                vNewPos = GetPosFromRect(uRect) - vParentPos;
                // The animation follows the real displacement, not the requested one.
                realMovement = vNewPos - (Vector2)m_Obj.transform.localPosition;
                SetLocalPosition(vNewPos);
                m_TargetPosition = vNewPos;
                // The first block sets the avoidance mask; later blocks step fDistance along that
                // direction without asking the map.
                if (m_nBlockDirection == 0)
                {
                    PlayAnim(GetMoveAnim(realMovement));
                    if (m_bIsAvoidOption)
                    {
                        m_nBlockDirection = map.ComputeBlockMask(GetRect(true), vMoveTo, nBridgeIndex);
                    }
                }
                else
                {
                    // block : choix evité
                    vMoveTo = Vector2.zero;
                    // A mask matching no listed case leaves vMoveTo at zero, so the unit stays
                    // put.
                    switch ((AvoidRectangle)(m_nBlockDirection))
                    {
                    case AvoidRectangle.AR_Left:	// -x
                        vMoveTo.x = -fDistance;
                        break;
                    case AvoidRectangle.AR_Right:	// +x
                        vMoveTo.x = fDistance;
                        break;
                    case AvoidRectangle.AR_Up:		// +y
                        vMoveTo.y = fDistance;
                        break;
                    case AvoidRectangle.AR_Down:	// -y
                        vMoveTo.y = -fDistance;
                        break;
                    }
                    m_TargetPosition = (Vector2)(m_Obj.transform.localPosition) + vMoveTo;
                    SetLocalPosition(m_TargetPosition);
                    PlayAnim(GetMoveAnim(vMoveTo));
                }
                break;
	            }
			case MapReactor.MapR_Normal:
                // avance
                m_nBlockDirection = 0;
                // Normal moves use the unadjusted new position and clear any avoidance state.
                realMovement = vNewPos - (Vector2)m_Obj.transform.localPosition;
                SetLocalPosition(vNewPos);
                PlayAnim(GetMoveAnim(realMovement));
                break;
            case MapReactor.MapR_OnBridge:
                // avance
                goto case MapReactor.MapR_Normal;
			case MapReactor.MapR_OnUnsafeBridge:
                // recompute true position...
                // avance
                vNewPos = GetPosFromRect(uRect) - vParentPos;
                // Unlike an ordinary bridge, an unsafe bridge takes the position from the
                // map-adjusted rectangle before continuing as a normal move.
                goto case MapReactor.MapR_Normal;
            case MapReactor.MapR_Dead:
                // Death returns before m_LastMove is set, so it stays zero.
                bIsDead = true;
                return false;
            }
			m_LastMove = vMoveTo;
            return true;
        }
		
		// stop
        if (m_bBrake)
        {
			// any running anims not finished yet ? 
			if ( m_LastAnim < UNIT_ANIM.Anim_Fire || m_LastAnim > UNIT_ANIM.Anim_RunFight || !IsUnitAnimating() )
			{
            	// A running fire-range animation is left to finish before the brake or stand
            	// animation starts.
            	PlayAnim( m_bBrakeAvailable ? UNIT_ANIM.Anim_Brake : UNIT_ANIM.Anim_StandLeft );
			}
		}
		else
		{
			// Directional fire variants, by their enum range, return straight to StandLeft.
			if ( m_LastAnim >= UNIT_ANIM.Anim_FireLeft && m_LastAnim <= UNIT_ANIM.Anim_RunFightRight )
			{
				PlayAnim(UNIT_ANIM.Anim_StandLeft);
			}
			// ANIM TERMINE ?
			if ( m_LastAnim >= UNIT_ANIM.Anim_Fire && !IsUnitAnimating() )
			{
				// Any animation ordered from Anim_Fire onward that has finished raises the flag
				// for this Update only.
				m_bJustStopFire = true;
				PlayAnim(UNIT_ANIM.Anim_StandLeft);
			}
		}
        return false;
    }

    public bool IsSelected(Vector2 vPos)
    {
        Rect uRect = GetRect(false);
        // Edges count as inside, tested against the sprite rectangle.
        return (vPos.x >= uRect.x && vPos.x <= uRect.x + uRect.width &&
                vPos.y >= uRect.y && vPos.y <= uRect.y + uRect.height);
    }

    public void SetLocalPosition(Vector2 vPos)
    {
        // Depth is 500 plus half the leg height in parent space; at y 40 with parent y 0 and
        // bottom -20, z is 510.
        m_Obj.transform.localPosition = new Vector3(vPos.x, vPos.y, 500.0f + ( vPos.y + m_Obj.transform.parent.position.y + GetUnitBottomY() )/2.0f );
    }

    /// <summary>
    /// Main tank has more hit points than the ennemies
    /// </summary>
    /// <param name="nLifeMax">0..4</param>
    public void InitLifeInfo(int nLifeMax)
    {
        // Squares sit 8 units apart, centred on the unit at height 24: with four points their x
        // values are -12, -4, 4 and 12.
        BattleAssetHolder hold = BattleSingleton.Instance.AssetHolder;

        m_Lifeinfo = new LifeInfo();
        m_Lifeinfo.nLife = nLifeMax;
        m_Lifeinfo.nLifeMax = nLifeMax;
		
		float fPosX = 0.0f;
		float fPosY = 24.0f;
        // Initialisation des points d'hp
		m_Lifeinfo.PSArray = new PackedSprite[m_Lifeinfo.nLifeMax];
        for (int i = 0; i < m_Lifeinfo.nLifeMax; i++)
        {
			m_Lifeinfo.PSArray[i] = Object.Instantiate(hold.LifeSquare) as PackedSprite;
			// Scale is restored after parenting for the same reason as in the constructor.
			Vector3 origScale = m_Lifeinfo.PSArray[i].transform.localScale;
            m_Lifeinfo.PSArray[i].transform.parent = m_Obj.transform;
			m_Lifeinfo.PSArray[i].transform.localScale = origScale;
			fPosX = (i - (m_Lifeinfo.nLifeMax-1)/2.0f ) * 8.0f;
            m_Lifeinfo.PSArray[i].transform.localPosition = new Vector3(fPosX, fPosY, -m_unit.height);
        }
    }

    
    /// <summary>
    /// Hit this unit
    /// </summary>
    /// <param name="nHit">How many points of life will the unit lose</param>
    /// <returns>true if the unit is dead, else false</returns>
    public bool Hit(int nHit)
    {
		// Life can drop below zero; the server forwards the new value with the unit's network view
		// ID.
		m_Lifeinfo.nLife -= nHit;
		// Networking
		if ( m_Battle.m_NetBehavior == NetworkBehavior.Server )
		{
			NetworkViewID viewId = m_Obj.GetComponent<NetworkView>().viewID;
			m_Battle.m_NetInterface.HitUnit( viewId, m_Lifeinfo.nLife );
		}
        // At zero or less, every square is hidden and the unit is reported dead.
        if (m_Lifeinfo.nLife <= 0)
        {
            for (int i = 0; i < m_Lifeinfo.nLifeMax; i++)
            {
                m_Lifeinfo.PSArray[i].gameObject.SetActiveRecursively(false);
            }
            return true;
        }

        for (int i = 0; i < m_Lifeinfo.nLifeMax; i++)
        {
			// Example: four squares and life 3 play animation 0 on squares 0 to 2 and animation 1
			// on square 3.
			m_Lifeinfo.PSArray[i].PlayAnim( (i < m_Lifeinfo.nLife) ? 0 : 1 );
        }
        return false;
    }
	
	public void SetClientTargetted( bool bIsSelect )
	{
		if ( m_Battle != null )
		{
    		NetworkViewID viewId = m_Obj.GetComponent<NetworkView>().viewID;
       		// Only forwards the state; the local selection sprite is untouched.
       		m_Battle.m_NetInterface.SetUnitTargeted(viewId, bIsSelect);
		}
	}

	public void SetClientSelected( bool bIsSelect )
	{
		if ( m_Battle != null )
		{
    		NetworkViewID viewId = m_Obj.GetComponent<NetworkView>().viewID;
       		m_Battle.m_NetInterface.SetUnitSelected(viewId, bIsSelect);
		}
	}

	public void SetSelected( bool bIsSelect )
	{
		if ( m_PsSelection != null )
		{
            // Shows or hides the selection sprite if the unit has one.
            m_PsSelection.gameObject.SetActiveRecursively(bIsSelect);
		}
	}
	
	public void SetTargetted( bool bIsTarget )
	{
		if ( m_PsSelection != null )
		{
			// Tints the selection sprite red before toggling it.
			m_PsSelection.SetColor(Color.red);
			m_PsSelection.gameObject.SetActiveRecursively(bIsTarget);
		}
	}
	
	
	public float GetPosX()
	{
		// Uses the same parent-plus-local space as GetRect.
		return m_Obj.transform.localPosition.x + m_Obj.transform.parent.transform.localPosition.x;
	}
	
	public float GetPosY()
	{
		return m_Obj.transform.localPosition.y + m_Obj.transform.parent.transform.localPosition.y;
	}
	
	public Vector2 GetHitTopLeft()
	{
		// The product is negative for a mirrored unit, flipping only the box centre: centre x 4,
		// width 10 and scale -1 give left -9 and right 1.
		float scale = m_unit.transform.localScale.x * m_unit.transform.parent.localScale.x;
		if ( m_HitColliderBox != null )
		{
			Vector2 v = new Vector2();
			v.x = scale*m_HitColliderBox.center.x - m_HitColliderBox.size.x/2.0f;
			v.y = m_HitColliderBox.center.y + m_HitColliderBox.size.y/2.0f;
			return v;
		}
		return m_unit.TopLeft;
	}

	public Vector2 GetHitBottomRight()
	{
		float scale = m_unit.transform.localScale.x * m_unit.transform.parent.localScale.x;
		if ( m_HitColliderBox != null )
		{
			Vector2 v = new Vector2();
			v.x = scale*m_HitColliderBox.center.x + m_HitColliderBox.size.x/2.0f;
			v.y = m_HitColliderBox.center.y - m_HitColliderBox.size.y/2.0f;
			return v;
		}
		return m_unit.BottomRight;
	}
	
	public void SetTargetPosition( Vector2 vPos, bool bLegPosition )
	{
		// Defaults to clamping within the regiment bounds.
		SetTargetPosition ( vPos, bLegPosition, true );
	}
	
	public void SetTargetPosition( Vector2 vPos, bool bLegPosition, bool bClamped )
	{
		if ( bLegPosition )
		{
			// A leg position is converted to the object origin by removing the bottom offset.
			vPos.y -= GetUnitBottomY();
		}
		
        if ( bClamped )
        {
		float fMinY = Regiment.GetUnitMinY();
        float fMaxY = Regiment.GetUnitMaxY();
		float fMinX = Regiment.GetUnitMinX( m_unitType );
        float fMaxX = Regiment.GetUnitMaxX( m_unitType );

        if (vPos.y > fMaxY)
        {
            vPos.y = fMaxY;
        }
        if (vPos.y < fMinY)
        {
            vPos.y = fMinY;
        }
        if (vPos.x > fMaxX)
        {
            vPos.x = fMaxX;
        }
        if (vPos.x < fMinX)
        {
            vPos.x = fMinX;
        }
        }

        // Both targets are overwritten, dropping any bridge waypoint or avoidance step.
        m_TargetPosition = vPos;
		m_AbsoluteTargetPosition = vPos;
	}
    
    // Utilisé pour les rayons laser ajoute la moitié du mobile au centre de l'objet
    public float GetUnitLegY()
    {
        // Gives the leg height in the unit's local space.
        return m_unit.gameObject.transform.localPosition.y + GetUnitBottomY();
    }
    
    // Identique à pack sprite si m_fForceUnitLegBottom est à 0.
    public float GetUnitBottomY()
    {
        if (m_fForceUnitLegBottom == 0.0f)
        {
            return m_unit.BottomRight.y;
        }
        return m_fForceUnitLegBottom;
    }
    
    //---------------------------------------------------------------------
    // Manage unit behavior when going on bridge.
    //---------------------------------------------------------------------
	public bool ComputeIntermediateTarget(BattleField map, ref int nBridgeId)
	{
        // pour chaque tank check si on est sur une riviere ?
		if ( map.IsaRiver() && !IsArrive() )
		{
	        // Runs only on river maps while the unit has not arrived; it compares the river side
	        // of the unit's legs with that of the final target.
	        float fLegY = GetUnitLegY();
	        float x = m_Obj.transform.localPosition.x;

			// true ratio of the unit
			Vector2 OriginPos = new Vector2(x, fLegY);
			SideInfo mySide = map.GetRiverSide( OriginPos );
			
			Vector2 TargetPos = m_AbsoluteTargetPosition;	
			SideInfo otherSide = map.GetRiverSide( TargetPos, GetUnitBottomY() );
			
			float fBridgeHeight = -1.0f;
			Vector2 vOrTarget = TargetPos;
			// ComputeBridgeTarget may replace TargetPos with a bridge point and report the bridge
			// height, which stays -1 without one.
			map.ComputeBridgeTarget(ref mySide, otherSide, OriginPos, ref TargetPos, ref fBridgeHeight, nBridgeId, m_bCanTurnBack ? BATTLE_SIDE.BS_None : m_Bs);
	        // TargetPos (from pathfinder) = leg position.
			if ( vOrTarget != TargetPos )
			{
				// A replaced target is a leg position, so it is turned back into an object origin.
				TargetPos.y -= GetUnitBottomY();
			}
			if ( TargetPos != m_TargetPosition )
			{
                // save current bridge, if any
                nBridgeId = mySide.nBridgeId;
				// randomize unit position
				float fRandOffsetY = m_OffsetVector.y;
				if ( fBridgeHeight != -1.0f )
				{
					// The offset is held within half the bridge height minus one, keeping its
					// sign: bridge height 11 and offset -8 give -5.
					fRandOffsetY = Mathf.Min( Mathf.Abs((fBridgeHeight-1.0f)/2.0f), Mathf.Abs(m_OffsetVector.y));
					if ( m_OffsetVector.y < 0.0f )
					{
						fRandOffsetY = -fRandOffsetY;
					}
				}
				TargetPos.y += fRandOffsetY;
				m_TargetPosition = TargetPos;
            // True only when the step target changed.
            return true;
		}
        }
        return false;
    }

	// begin PackedSprite.cs interface //
	public bool IsUnitAnimating()
	{
		// Delegates straight to the cloned sprite, as do the two methods below.
		return m_unit.IsAnimating();
	}
	
	public void PlayAnim(int nId)
	{
		m_unit.PlayAnim(nId);
	}
	
	public void SetAnimFrameDelegate(SpriteBase.AnimFrameDelegate del)
	{
		m_unit.SetAnimFrameDelegate(del);
	}
}
