/*
 * Moves a regiment's array of Units as one body on the battle field and keeps its markers,
 * highlights and sounds in step with that movement. Each frame Update advances every live unit at
 * a speed taken from UnitInfo, removes units that died, ends the intro once units stop, and
 * returns false when a retreat has come to rest. Orders arrive as arrow masks (Move, checked by
 * CanMove and GetDirVector), as a point (MoveTo, SetTargetPosition) or as a formation
 * (ReorganizeByFormation). Two positioning schemes exist, picked by
 * BattleSingleton.IsMoveWithoutRoot: one shifts a shared root transform and counter-shifts the
 * units, the other gives each unit an absolute target plus a formation offset. Resolve and
 * ResolveBridge remove units killed by enemy shots or the river, and several calls are mirrored
 * through the battle's network interface on server or client armies.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public enum RegLetter {
    A = 0,
    B,
    C
}

/// <summary>
/// The MActR_ members reuse the InputMask direction values, so a direction bit and one of these
/// members share the same integer; MActR_Charge is given 16 on its own.
/// </summary>
public enum RegimentAction {
    ActR_Normal,
    ActR_Move,
    ActR_Fire,
    ActR_FireFordware,
    ActR_FireBackward,
    ActR_Halt,
    ActR_Retire,
    ActR_Count,
    ActR_Endfire,
    MActR_Left = (int)InputMask.Input_Left,
    MActR_Right = (int)InputMask.Input_Right,
    MActR_Up = (int)InputMask.Input_Up,
    MActR_Down = (int)InputMask.Input_Down,
    MActR_Charge = 16
}

/// <summary>
/// Declaration order matters: Move compares with &gt;= Move_Intro, so Intro, Retire and Count all
/// make the regiment ignore arrow input.
/// </summary>
public enum RegMoveMode {
    Move_Normal,
    Move_Charge,
    Move_Intro,
    Move_Retire,
    Move_Count
}

public class Regiment
{
    public int UNIT_Z;
    /// <summary>
    /// Number of AudioSources added to the root, so no more than two regiment sounds play at once.
    /// </summary>
    public const int SOUNDSOURCEBYREGIMENT = 2;

    /// <summary>
    /// Map edges in design width units; getters pass them through
    /// Tools.ConvertWidthToIPhoneResolution, and cavalry is bounded by these instead of
    /// UNIT_MIN_X/UNIT_MAX_X.
    /// </summary>
    public const int MAP_MIN_X = -580;
    public const int MAP_MAX_X = 580;

    /// <summary>
    /// Vertical bounds are used without width conversion; CanMove tests the lowest and highest unit
    /// against them.
    /// </summary>
    public const int UNIT_MIN_Y = -384;
    public const int UNIT_MAX_Y = 300;
    /// <summary>
    /// Seconds the enemy target marker stays up before Update hides it.
    /// </summary>
    public const float TARGETENNEMY_SHOWTIME = 0.4f;

    /// <summary>
    /// Static but not const, so one value is shared by every regiment and can be changed at run
    /// time.
    /// </summary>
    public static int UNIT_MIN_X = -500;
    public static int UNIT_MAX_X = 500;

    /// <summary>
    /// SetIntroMode uses the right value to work out how far off screen units start.
    /// </summary>
    protected int UNIT_XLeft = -400;
    protected int UNIT_XRight = 400;

    /// <summary>
    /// Edges of the vertical bands for GetYPos: band n lies between entries n and n+1, so valid
    /// bands are 0, 1 and 2.
    /// </summary>
    protected int[] UNIT_Y_ARRAY = { -300, -100, 100, 200 };

    /// <summary>
    /// A null slot is a dead or removed unit; loops skip nulls, and RecomputeUnitArray packs the
    /// array so that index matches formation slot.
    /// </summary>
    protected Units[] m_UnitArray;

    /// <summary>
    /// Fallback centre when no unit is alive, and the base position formation slots are added to on
    /// a rootless first layout.
    /// </summary>
    protected Vector3 m_vPosition;
    protected Vector3 m_TgtPosition;
    protected int m_nFormationId;
    /// <summary>
    /// Parent transform of the units when moving with a root; in networked battles it is a
    /// network-instantiated object.
    /// </summary>
    protected GameObject m_Root;
    /// <summary>
    /// Marker sprite that shows a chosen destination or enemy target; null until InitTargetPs finds
    /// the prefab.
    /// </summary>
    protected PackedSprite m_PsTarget;
    protected Army m_Army;
    protected RegMoveMode m_MoveMode;
    protected int m_nAmmunition = -1;
    protected float m_fLastFireTime = -1.0f;

    public UNIT_TYPE m_UType;

    /// <summary>
    /// Enemy regiment currently aimed at; SelectTargetReg turns its highlight on or off.
    /// </summary>
    public Regiment m_pTargetReg;

    public UnitInfo m_UnitInfo;

	protected AudioSource[] m_AudioSource;

	/// <summary>
	/// Set when SetTargetPosition places the friendly marker and cleared by DisableTargetPosition;
	/// SetSelected shows the marker only while this is true.
	/// </summary>
	protected bool m_bIsTargetPosition;

    /// <summary>
    /// Direction bits last asked for; Update zeroes it for infantry once no unit is moving.
    /// </summary>
    public int m_nLastMoveMask;
    /// <summary>
    /// Directions this regiment may take; 15 sets the four lowest bits, and CanMove and
    /// GetClampedMoveWithMask test InputMask bits against it.
    /// </summary>
    public int m_nMoveMask = 15;

    /// <summary>
    /// Set by Halte and cleared by Resume.
    /// </summary>
    protected bool m_bforceHalte;

    public int m_nForceUnitCount = -1;

    public RegFormation m_RegFormation;
    /// <summary>
    /// Time.time when the enemy marker was shown, or -1 when none is timing; DisableTargetPosition
    /// without force only acts at -1.
    /// </summary>
    public float m_fEnnemyTargetTime = -1.0f;
    /// <summary>
    /// Band index handed to GetYPos; Initialize() passes it back in unchanged.
    /// </summary>
    public int m_nYPosition = 1;

    public Regiment()
    {

    }

    /// <summary>
    /// Returns true except when a retreating regiment has fully stopped, which is the only false
    /// result; with no UnitInfo nothing moves and it returns true.
    /// </summary>
    public virtual bool Update(BattleField map)
    {
        // The timer is reset to -1 before DisableTargetPosition runs, because that call only hides
        // the marker when the timer is -1. Example: shown at 10.0, at 10.5 the gap 0.5 exceeds 0.4
        // and the marker goes.
        if (m_fEnnemyTargetTime != -1.0f && Time.time - m_fEnnemyTargetTime > TARGETENNEMY_SHOWTIME)
        {
            m_fEnnemyTargetTime = -1.0f;
            DisableTargetPosition();
        }

        if (m_UnitInfo != null)
        {
            bool bStillMove = false;
            bool bNeedToBrake = false;
            bool bIsDead = false;
            int nChangeLastMoveMask = -1;

            for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
            {
                if (m_UnitArray[iUnit] != null)
                {
                    // Distance for this frame: with fUnitSpeed 100 and deltaTime 0.02 a unit gets
                    // 2, while cavalry not charging gets 70% of that, 1.4.
                    float fSpeed = Time.deltaTime * m_UnitInfo.fUnitSpeed;
                    if (m_UType == UNIT_TYPE.UType_Cavalry && !m_UnitArray[iUnit].m_bIsCharge)
                        fSpeed *= 0.7f;

                    // Units.Update returns whether the unit still moves and reports death through
                    // bIsDead by reference.
                    if (m_UnitArray[iUnit].Update(fSpeed, map, ref bIsDead, ref nChangeLastMoveMask))
                        bStillMove = true;
                    else if (m_UType == UNIT_TYPE.UType_Infantry)
                        bNeedToBrake = bNeedToBrake || !m_UnitArray[iUnit].CanMove() || m_UnitArray[iUnit].JustStopFire();
                    if (bIsDead)
                    {
                        // SetFall drops the body on the map and says whether it fell in water,
                        // which decides how Destroy removes it; the server repeats the fall for
                        // clients.
                        bool bIsInWater = map.SetFall(m_UnitArray[iUnit].m_unit);
                        if (m_Army.m_Battle.m_NetBehavior == NetworkBehavior.Server)
                        {
                            m_Army.m_Battle.m_NetInterface.SetFall(m_UnitArray[iUnit].m_unit);
                        }

                        m_UnitArray[iUnit].Destroy(bIsInWater);
                        // The slot is nulled, not removed, so the array length stays the same
                        // until RecomputeUnitArray packs it.
                        m_UnitArray[iUnit] = null;
                    }
                }
            }
            if (!bStillMove)
            {
                if (m_UType == UNIT_TYPE.UType_Infantry)
                {
                    m_nLastMoveMask = 0;
                }
            }
            // The intro ends on the first frame in which no unit moves; a retreat needs no moving
            // unit and no braking infantry before it returns false.
            if (m_MoveMode == RegMoveMode.Move_Intro && !bStillMove)
            {
                m_MoveMode = RegMoveMode.Move_Normal;
            }
            else if (m_MoveMode == RegMoveMode.Move_Retire)
            {
                if (!bStillMove
                  && !bNeedToBrake
                   )
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Releases units, root, marker and sounds; after this m_UnitArray is null, and most members
    /// index it without a check, so the regiment must not be used again.
    /// </summary>
    public void Destroy()
    {
        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                m_UnitArray[iUnit].Destroy();
                m_UnitArray[iUnit] = null;
            }
        }
        m_UnitArray = null;

        if (m_Root != null)
        {
            // The root goes through GameSingleton.DestroyNetworkObject, since in network play it
            // came from Network.Instantiate in InitRoot.
            GameSingleton.DestroyNetworkObject(m_Root.gameObject);
            m_Root = null;
        }
        if (m_PsTarget != null)
        {
            Object.Destroy(m_PsTarget.gameObject);
            m_PsTarget = null;
        }

        m_AudioSource = null;

        // The enemy highlight is cleared before the reference is dropped; nulling first would
        // leave that regiment highlighted.
        SelectTargetReg(false);
        m_pTargetReg = null;

        m_UnitInfo = null;
    }




    public void Initialize()
    {
        // Passes -1 units, the current band and no battle; the base virtual only stores the band.
        Initialize(-1, m_nYPosition, null);
    }

    public virtual void Initialize(int nUnitCount, int nYPos, Battle battle)
    {
        m_nYPosition = nYPos;
    }

    /// <summary>
    /// Picks a random y inside the band. Example: band 1 calls Random.Range(-100, 100), whose
    /// integer form excludes the top, giving -100 to 99. Band 3 or more returns 0.
    /// </summary>
    public int GetYPos(int nYPos)
    {
        if (nYPos < UNIT_Y_ARRAY.Length - 1)
            return Random.Range(UNIT_Y_ARRAY[nYPos], UNIT_Y_ARRAY[nYPos + 1]);

        return 0;
    }

    /// <summary>
    /// Builds the marker once the army is set; the name is the unit type plus _N or _S for the army
    /// side, and the marker starts hidden.
    /// </summary>
    public void InitTargetPs()
    {
        BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;
        // Instantiate Position Animations
        if (assetHolder.BattlePosition != null)
        {
            m_PsTarget = Object.Instantiate(assetHolder.BattlePosition) as PackedSprite;
            // Local scale is saved and restored around the reparent so the marker keeps its prefab
            // size under the camera transform.
            Vector3 localScale = m_PsTarget.transform.localScale;
            m_PsTarget.transform.parent = m_Army.GetCamTransform();
            m_PsTarget.name = m_UType.ToString() + ((m_Army.GetArmySide() == ARMY_SIDE.AS_North) ? "_N" : "_S");
            m_PsTarget.transform.localScale = localScale;
            m_PsTarget.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Adds two AudioSources to the root GameObject; without a root nothing is added and
    /// m_AudioSource stays null.
    /// </summary>
    public void InitializeSoundSource()
    {
        if (m_Root != null)
        {
            m_AudioSource = new AudioSource[SOUNDSOURCEBYREGIMENT];
            for (int i = 0; i < SOUNDSOURCEBYREGIMENT; i++)
            {
                m_AudioSource[i] = m_Root.gameObject.AddComponent<AudioSource>();
            }
        }
    }

    /// <summary>
    /// Looks the clip up in BattleSfxArray by index; the server forwards the index only when the
    /// clip actually started, so clients hear the same sounds.
    /// </summary>
    public void PlaySound(int nSndId)
    {
        BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;
        bool bIsPlayed = false;
        if (assetHolder.BattleSfxArray[nSndId] != null)
            bIsPlayed = PlaySound(assetHolder.BattleSfxArray[nSndId]);

        if (bIsPlayed && m_Army.m_Battle.m_NetBehavior == NetworkBehavior.Server)
        {
            m_Army.m_Battle.m_NetInterface.PlayRegimentSound(nSndId);
        }
    }

    /// <summary>
    /// Creates the sources on first use, refuses a clip that is already playing on any source so it
    /// cannot stack, then plays on the first idle source at the saved SFX volume. Returns false if
    /// both sources are busy.
    /// </summary>
    bool PlaySound(AudioClip clip)
    {
        if (m_AudioSource == null)
        {
            InitializeSoundSource();
        }
        bool bPlayed = false;

        int iSource = 0;
        for (iSource = 0; iSource < SOUNDSOURCEBYREGIMENT; iSource++)
        {
            if (m_AudioSource[iSource] != null &&
                m_AudioSource[iSource].isPlaying &&
                m_AudioSource[iSource].clip == clip)
            {
                return false;
            }
        }


        for (iSource = 0; !bPlayed && iSource < SOUNDSOURCEBYREGIMENT; iSource++)
        {
            if (m_AudioSource[iSource] != null &&
               !m_AudioSource[iSource].isPlaying)
            {
                m_AudioSource[iSource].volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
                m_AudioSource[iSource].clip = clip;
                m_AudioSource[iSource].Play();
                bPlayed = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Units keep their current spot as target and are pushed sideways off it, so they walk back in
    /// from the side. Example: left side, with a conversion factor of 1, the shift is -(580 - 400)
    /// = -180.
    /// </summary>
    public void SetIntroMode()
    {
        int nSide = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? -1 : 1;
        Vector3 vPos = new Vector3((GetMapMaxX() - GetUnitXRight()) * nSide, 0, 0);

        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                m_UnitArray[iUnit].m_TargetPosition = m_UnitArray[iUnit].m_Obj.transform.localPosition;
                Tools.TranslateInLocal(m_UnitArray[iUnit].m_Obj.transform, vPos);
            }
        }

        // Update switches back to Move_Normal once the units have walked back and stopped.
        m_MoveMode = RegMoveMode.Move_Intro;
    }

    /// <summary>
    /// Sends every unit toward its own side's map edge and sets Move_Retire, which blocks arrow
    /// input and lets Update report when the retreat is done.
    /// </summary>
    public virtual void Retreat()
    {

        float fside = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? -1.0f : 1.0f;
        Vector3 vPos = new Vector3(GetMapMaxX() * fside, 0.0f, 0f);

        bool bNoRoot = BattleSingleton.Instance.IsMoveWithoutRoot();

        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                if (bNoRoot)
				{
					// Rootless units keep their leg height and get the edge x as an absolute
					// target.
					vPos.y = m_UnitArray[iUnit].GetUnitLegY();
					m_UnitArray[iUnit].SetTargetPosition(vPos, true, false);
				}
				else
                {
                    // In root mode the edge x is turned into the unit's local space by removing
                    // the x of m_unit's parent. Example: edge 580, parent x 100, target x 480;
                    // vPos is shared by all units, so the saved x is restored after each one.
                    float fRetreatX = vPos.x;
                    float fXpos = m_UnitArray[iUnit].m_Obj.transform.localPosition.x
                        + (m_UnitArray[iUnit].m_unit).transform.parent.localPosition.x;
                    vPos.x -= fXpos - m_UnitArray[iUnit].m_Obj.transform.localPosition.x;

                    vPos.y = m_UnitArray[iUnit].m_unit.transform.localPosition.y;

                    
                        m_UnitArray[iUnit].m_TargetPosition = vPos;

                    vPos.x = fRetreatX;
                }
            }
        }
        m_MoveMode = RegMoveMode.Move_Retire;
    }

    public virtual void Reorganize(bool bInit)
    {
    }

    public virtual void Reorganize(int nFormationId)
    {

    }

    // utilisateur bouge dans une direction
    public void Move(int nArrowMask)
    {
        // The mask is stored even when the move is then refused.
        m_nLastMoveMask = nArrowMask;
        if (m_MoveMode >= RegMoveMode.Move_Intro)
        {
            return;
        }

        int nCanMove = CanMove();

        // CanMove returns 0 when any unit cannot move; a regiment already in Move_Charge still
        // goes on.
        if (nCanMove == 0 && m_MoveMode != RegMoveMode.Move_Charge)
        {
            return;
        }

        if (m_UnitInfo != null)
        {
            Vector3 vDir = GetDirVector(nArrowMask);

            // The base GetDirVector normalizes any non-zero result to length 1, so for cavalry
            // every pressed direction counts as a charge.
            bool bIsCharge = (m_UType == UNIT_TYPE.UType_Cavalry && vDir.magnitude >= 0.9f);

            if (vDir != Vector3.zero)
            {
                m_MoveMode = RegMoveMode.Move_Charge;

                // Step length is frame time times unit speed, as in Update.
                float fSpeed = Time.deltaTime * m_UnitInfo.fUnitSpeed;
                vDir *= fSpeed;

                // Rootless mode shifts each unit's absolute target by the step.
                if (BattleSingleton.Instance.IsMoveWithoutRoot())
                {
                    for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
                    {
                        if (m_UnitArray[iUnit] != null)
                        {
                            Vector2 vTarget = (m_UnitArray[iUnit].m_AbsoluteTargetPosition)
                                + new Vector2(vDir.x, vDir.y)
                                ;
                            m_UnitArray[iUnit].SetTargetPosition(vTarget, false);
                        }
                    }
                }
                else
                {
                    // The root moves by the step, and each unit's local target is kept while the
                    // unit moves back by the step. The unit stays where it is on screen and its
                    // target moves ahead, so Update walks it forward.
                    Tools.TranslateInLocal(m_Root.transform, vDir);
                    for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
                    {
                        if (m_UnitArray[iUnit] != null)
                        {
                            Vector2 vVectToTarg = m_UnitArray[iUnit].m_TargetPosition - new Vector2(m_UnitArray[iUnit].m_Obj.transform.localPosition.x,
                                                                                                    m_UnitArray[iUnit].m_Obj.transform.localPosition.y);
                            m_UnitArray[iUnit].m_TargetPosition = m_UnitArray[iUnit].m_Obj.transform.localPosition + (Vector3)vVectToTarg;
                            Tools.TranslateInLocal(m_UnitArray[iUnit].m_Obj.transform, -vDir);
                            m_UnitArray[iUnit].m_bIsCharge = bIsCharge;
                        }
                    }
                }
            }
        }
    }

    // Utilisateur selectionne la position du curseur ou l'intersection de 2 fleches
    public void MoveTo(Vector2 vTgt)
    {
		// Prints a debug line on every call.
		Debug.Log(" I pass in MoveTo Fonction ");
        if (m_UnitInfo != null)
        {
            // Offset from the root's local position to the requested point, keeping the root's z.
            Vector3 vPos = m_Root.transform.localPosition;

            Vector3 vDir = new Vector3(vTgt.x, vTgt.y, vPos.z);

            vDir -= vPos;

            int nAbility = CanMove();
            int nDir = 0;
            // Each axis adds its bit to the mask and is zeroed if CanMove forbids it. Example:
            // root (0,0), point (50,-20), Down blocked: mask is Right|Down and the step is (50,0).
            if (vDir.y > 0)
            {
                nDir |= (int)InputMask.Input_Up;
                if ((nAbility & (int)InputMask.Input_Up) == 0)
                    vDir.y = 0.0f;
            }
            if (vDir.y < 0)
            {
                nDir |= (int)InputMask.Input_Down;
                if ((nAbility & (int)InputMask.Input_Down) == 0)
                    vDir.y = 0.0f;
            }
            if (vDir.x > 0)
            {
                nDir |= (int)InputMask.Input_Right;
                if ((nAbility & (int)InputMask.Input_Right) == 0)
                    vDir.x = 0.0f;
            }
            if (vDir.x < 0)
            {
                nDir |= (int)InputMask.Input_Left;
                if ((nAbility & (int)InputMask.Input_Left) == 0)
                    vDir.x = 0.0f;
            }

            // The mask holds the asked directions, including any blocked axis.
            m_nLastMoveMask = nDir;

            // Si il bouge
            if (vDir != Vector3.zero)
            {
                // The root jumps the whole distance at once; the counter-shift below leaves the
                // units in place to walk it.
                m_MoveMode = RegMoveMode.Move_Charge;
                Tools.TranslateInLocal(m_Root.transform, vDir);
                for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
                {
                    if (m_UnitArray[iUnit] != null)
                    {
                        Vector2 vVectToTarg = (m_UnitArray[iUnit].m_TargetPosition - new Vector2(m_UnitArray[iUnit].m_Obj.transform.localPosition.x,
                                                                                                 m_UnitArray[iUnit].m_Obj.transform.localPosition.y));
                        if (BattleSingleton.Instance.IsMoveWithoutRoot())
                        {
                            // Rootless mode uses the unit's formation slot instead, which is (0,0)
                            // when GetFormation gives null.
                            m_UnitArray[iUnit].m_TargetPosition = GetPositionInFormation(iUnit);
                        }
                        else
                        {
                            m_UnitArray[iUnit].m_TargetPosition = m_UnitArray[iUnit].m_Obj.transform.localPosition + (Vector3)vVectToTarg;
                        }
                        Tools.TranslateInLocal(m_UnitArray[iUnit].m_Obj.transform, -vDir);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only in Normal or Charge: each unit's target becomes where it stands, and the root is
    /// re-centred.
    /// </summary>
    public void StopMove()
    {
        if (m_MoveMode == RegMoveMode.Move_Normal || m_MoveMode == RegMoveMode.Move_Charge)
        {
            for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
            {
                if (m_UnitArray[iUnit] != null)
                {
                    m_UnitArray[iUnit].SetTargetPosition(m_UnitArray[iUnit].m_Obj.transform.localPosition, false);
                }
            }

            RecomputeRoot();
        }
    }

    public RegMoveMode GetMoveMode()
    {
        return m_MoveMode;
    }

    /// <summary>
    /// Later checks win when both are pressed: Left overrides Right and Down overrides Up. Example:
    /// Right+Up allowed gives (0.707, 0.707) after Normalize.
    /// </summary>
    public virtual Vector3 GetDirVector(int nArrowMask)
    {
        int nCanMove = CanMove();
        Vector3 vReturn = Vector3.zero;

        if ((nArrowMask & (int)InputMask.Input_Right) != 0 && (nCanMove & (int)InputMask.Input_Right) != 0)
            vReturn.x = 1.0f;
        if ((nArrowMask & (int)InputMask.Input_Left) != 0 && (nCanMove & (int)InputMask.Input_Left) != 0)
            vReturn.x = -1.0f;
        if ((nArrowMask & (int)InputMask.Input_Up) != 0 && (nCanMove & (int)InputMask.Input_Up) != 0)
            vReturn.y = 1.0f;
        if ((nArrowMask & (int)InputMask.Input_Down) != 0 && (nCanMove & (int)InputMask.Input_Down) != 0)
            vReturn.y = -1.0f;

        if (vReturn != Vector3.zero)
            vReturn.Normalize();
        return vReturn;
    }

    public virtual void Fire()
    {

    }

    public virtual void EndFire()
    {

    }

    public virtual void StopFire()
    {
    }

    /// <summary>
    /// Has no effect in rootless mode. The root moves to the truncated centre of the units' world
    /// box and each unit is shifted by the old-minus-new difference; targets are reset to the
    /// current spot, which cancels pending moves.
    /// </summary>
    public void RecomputeRoot()
    {
        if (BattleSingleton.Instance.IsMoveWithoutRoot())
        {
            return;
        }
        int nNumUnit = 0;
        int iUnit = 0;

        float xmin = 0;
        float xmax = 0;

        float ymin = 0;
        float ymax = 0;

        bool bIsInit = false;
        float x;
        float y;
        for (iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                x = m_UnitArray[iUnit].m_Obj.transform.position.x;
                y = m_UnitArray[iUnit].m_Obj.transform.position.y;

                if (!bIsInit)
                {
                    bIsInit = true;
                    xmin = xmax = x;
                    ymin = ymax = y;
                }
                else
                {
                    if (x < xmin) xmin = x;
                    if (x > xmax) xmax = x;

                    if (y < ymin) ymin = y;
                    if (y > ymax) ymax = y;
                }
                nNumUnit++;
            }
        }

        if (nNumUnit != 0)
        {
            // The centre is cut to a whole number: units at x 10 and 31 give 20.5, stored as 20.
            x = (int)(((xmax + xmin) / 2));
            y = (int)(((ymax + ymin) / 2));

            Vector3 vPos = new Vector3(x, y, m_Root.transform.position.z);

            Vector3 vDiff = m_Root.transform.position - vPos;
            m_Root.transform.position = vPos;

            for (iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
            {
                if (m_UnitArray[iUnit] != null)
                {
                    Tools.TranslateInLocal(m_UnitArray[iUnit].m_Obj.transform, vDiff);
                    m_UnitArray[iUnit].m_TargetPosition = m_UnitArray[iUnit].m_Obj.transform.localPosition;
                }
            }
        }
    }

    /// <summary>
    /// Centre of the local x and leg-y box of live units; the ±65535 start values make sure the
    /// first unit sets the box, and with no unit the stored m_vPosition is returned without its z.
    /// </summary>
    public Vector2 ComputeRegCenter()
    {
        int nNumUnit = 0;
        int iUnit = 0;

        float xmin = 65535;
        float xmax = -65535;

        float ymin = 65535;
        float ymax = -65535;

        for (iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                float xpos = m_UnitArray[iUnit].m_Obj.transform.localPosition.x;
                float ypos = m_UnitArray[iUnit].GetUnitLegY();
                if (xpos < xmin) xmin = xpos;
                if (xpos > xmax) xmax = xpos;
                if (ypos < ymin) ymin = ypos;
                if (ypos > ymax) ymax = ypos;

                nNumUnit++;
            }
        }

        if (nNumUnit != 0)
        {
            float x = (xmax + xmin) / 2;
            float y = (ymax + ymin) / 2;
            return new Vector2(x, y);
        }

        return m_vPosition;
    }

    /// <summary>
    /// Returns the direction bits still allowed: 0 if any unit cannot move, otherwise a bit per
    /// direction that is both in m_nMoveMask and inside the bounds.
    /// </summary>
    public int CanMove()
    {
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                if (!m_UnitArray[i].CanMove())
                    return 0;
            }
        }

        float fleft = 0;		// Le bord gauche du Reg
        float fright = 0;		// Le bord droit
        float ftop = 0;
        float fbottom = 0;

        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                // Position in the parent's space, unit local plus parent local, so it can be
                // compared with the map limits.
                float x = m_UnitArray[i].m_Obj.transform.localPosition.x
                    + m_UnitArray[i].m_Obj.transform.parent.localPosition.x;

                float y = m_UnitArray[i].m_Obj.transform.localPosition.y
                    + m_UnitArray[i].m_Obj.transform.parent.localPosition.y;

                if (x < fleft)
                    fleft = x;
                if (x > fright)
                    fright = x;

                // ftop collects the smallest y, so Down is allowed while the lowest unit is above
                // UNIT_MIN_Y and Up while the highest is below UNIT_MAX_Y.
                if (y < ftop)
                    ftop = y;
                if (y > fbottom)
                    fbottom = y;
            }
        }

        int nCanMove = 0;

        if ((m_nMoveMask & (int)InputMask.Input_Right) != 0)
        {
            // Cavalry skips the horizontal limits; other types stop at the converted unit bounds.
            if (fright < GetUnitMaxX(m_UType) || m_UType == UNIT_TYPE.UType_Cavalry)
            {
                nCanMove |= (int)InputMask.Input_Right;
            }
        }
        if ((m_nMoveMask & (int)InputMask.Input_Left) != 0)
        {
            if (fleft > GetUnitMinX(m_UType) || m_UType == UNIT_TYPE.UType_Cavalry)
            {
                nCanMove |= (int)InputMask.Input_Left;
            }
        }
        if ((m_nMoveMask & (int)InputMask.Input_Up) != 0)
        {
            if (fbottom < GetUnitMaxY())
            {
                nCanMove |= (int)InputMask.Input_Up;
            }
        }
        if ((m_nMoveMask & (int)InputMask.Input_Down) != 0)
        {
            if (ftop > GetUnitMinY())
            {
                nCanMove |= (int)InputMask.Input_Down;
            }
        }


        return nCanMove;
    }

    public void SetArmyInfos(Army Ar)
    {
        m_Army = Ar;
    }

    /// <summary>
    /// Packs the array first so index equals slot, then lays the units out in a grid centred on 0.
    /// Needs at least one unit and nCols &gt; 0, or the division throws.
    /// </summary>
    public void ReorganizeByFormation(RegFormation formation, bool bInit)
    {
        m_RegFormation = formation;

        RecomputeUnitArray();

        int nCols = Math.Min(m_UnitArray.Length, formation.nCols);
        // Example: 7 units, 3 columns, 4 rows allowed: rows = min(7/3 + 1, 4) = 3; with column
        // spacing 20, xpos = -20 and unit 4 sits at column 1, row 1, x = 0.
        int nRows = Math.Min(m_UnitArray.Length / nCols + ((m_UnitArray.Length % nCols) == 0 ? 0 : 1), formation.nRows);

        int xpos = -(formation.nColSpace * (nCols - 1)) / 2;
        int ypos = -(formation.nRowSpace * (nRows - 1)) / 2;

        bool bNoRoot = BattleSingleton.Instance.IsMoveWithoutRoot();
        Vector2 rootPos = ComputeRegCenter();
        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                float x = xpos + (iUnit % nCols) * formation.nColSpace;
                float y = ypos + (iUnit / nCols) * formation.nRowSpace;

                Vector3 vNewPos = new Vector3(x, y, 0);

                if (bNoRoot)
				{
					// Rootless units keep the grid spot as their offset, then add m_vPosition on
					// the first layout or the current centre later.
					m_UnitArray[iUnit].m_OffsetVector = vNewPos;
					if (bInit)
						vNewPos += m_vPosition;
					else
						vNewPos += (Vector3)rootPos;
				}

				// On the first layout the unit is placed directly, moved down by its bottom offset
				// so the slot names its feet, and the target is then given as a leg position.
				if (bInit)
				{
					vNewPos.y -= m_UnitArray[iUnit].GetUnitBottomY();
					m_UnitArray[iUnit].m_Obj.transform.localPosition = vNewPos;
					vNewPos.y += m_UnitArray[iUnit].GetUnitBottomY();
				}
				m_UnitArray[iUnit].SetTargetPosition(vNewPos, true);
            }
        }
    }

    /// <summary>
    /// Same grid maths as ReorganizeByFormation, without packing, relative to the centre; (0,0)
    /// when there is no formation.
    /// </summary>
    public Vector2 GetPositionInFormation(int nId)
    {
        RegFormation formation = GetFormation();

        if (formation != null)
        {
            int nCols = Math.Min(m_UnitArray.Length, formation.nCols);
            int nRows = Math.Min(m_UnitArray.Length / nCols + ((m_UnitArray.Length % nCols) == 0 ? 0 : 1), formation.nRows);

            int nXpos = -(formation.nColSpace * (nCols - 1)) / 2;
            int nYpos = -(formation.nRowSpace * (nRows - 1)) / 2;

            float x = nXpos + (nId % nCols) * formation.nColSpace;
            float y = nYpos + (nId / nCols) * formation.nRowSpace;

            return new Vector2(x, y);
        }

        return Vector2.zero;
    }

    public virtual RegFormation GetFormation()
    {
        return null;
    }

    /// <summary>
    /// Fills each hole with the last unit and shrinks, so order is not kept. Example: [A, null, B,
    /// C] becomes [A, C, B].
    /// </summary>
    public void RecomputeUnitArray()
    {
        int nMove = m_UnitArray.Length;
        int i = 0;

        while (i < nMove)
        {
            if (m_UnitArray[i] == null)
            {
                if (i < nMove - 1)
                {
                    m_UnitArray[i] = m_UnitArray[nMove - 1];
                    m_UnitArray[nMove - 1] = null;
                }
                nMove--;
            }
            else
                i++;
        }

        System.Array.Resize(ref m_UnitArray, nMove);
    }

    // ------------------------------------------------
    // spot our shots that reach our regiment
    // ------------------------------------------------
    public bool Resolve(ref ShotContainer Sc, BattleField map)
    {

        // Only shots from the other side that still have resistance are tested.
        for (int i = 0; i < Sc.m_BattleShotArray.Length; i++)
        {
            if (Sc.m_BattleShotArray[i].m_Infos.armySide != m_Army.GetArmySide() &&
                 Sc.m_BattleShotArray[i].m_Infos.fResistance != 0.0f)
            {
                for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
                {
                    if (m_UnitArray[iUnit] != null)
                    {
                        Rect rcHitRect = m_UnitArray[iUnit].GetHitRect();

                        if (Tools.IsRectIntersection(ref Sc.m_BattleShotArray[i].m_Rect, rcHitRect, false))
                        {
                            // Any contact ends the shot, whether or not the unit dies.
                            Sc.m_BattleShotArray[i].m_bIsEnded = true;

                            // Hit returns true when the unit dies; the body leaves the regiment,
                            // moves under the camera so it no longer follows the root, gets pushed
                            // in z by its height, plays its death animation and goes to the army's
                            // dead list.
                            if (m_UnitArray[iUnit].Hit((int)Sc.m_BattleShotArray[i].m_Infos.fDamage))
                            {
                                if (m_UType == UNIT_TYPE.UType_Cavalry)
                                {
                                    FreeHorse(m_UnitArray[iUnit].m_Obj.transform.localPosition + (m_UnitArray[iUnit].m_unit).transform.parent.localPosition, map);
                                }


                                m_UnitArray[iUnit].SetDeathUnit();

                                m_UnitArray[iUnit].m_Obj.transform.parent = m_Army.m_Battle.m_MainCamera.transform;
                                // The server repeats the reparent for clients through the unit's
                                // NetworkView.
                                if (m_Army.m_Battle.m_NetBehavior == NetworkBehavior.Server)
                                {
                                    NetworkView view = m_UnitArray[iUnit].m_Obj.GetComponent<NetworkView>();
                                    if (view != null)
                                    {
                                        m_Army.m_Battle.m_NetInterface.SetParentCamera(view.viewID);
                                    }
                                }

                                Tools.TranslateInLocal(m_UnitArray[iUnit].m_Obj.transform, new Vector3(0, 0, m_UnitArray[iUnit].m_unit.height));




                                m_UnitArray[iUnit].PlayAnim(UNIT_ANIM.Anim_Death);

                                m_UnitArray[iUnit].SetSelected(false);

                                m_Army.AddDeathUnit(m_UnitArray[iUnit]);

                                m_UnitArray[iUnit] = null;

                            }
                            // The hit sound depends on the unit type and plays for every hit,
                            // fatal or not.
                            switch (m_UType)
                            {
                                case UNIT_TYPE.UType_Infantry:
                                    PlaySound(6);
                                    break;
                                case UNIT_TYPE.UType_Cavalry:
                                    PlaySound(4);
                                    break;
                                case UNIT_TYPE.UType_Artillry:
                                    PlaySound(2);
                                    break;
                            }
                            // A shot from an army stops at the first unit it hits; a neutral shot
                            // keeps its resistance and can hit every unit it overlaps.
                            if (Sc.m_BattleShotArray[i].m_Infos.armySide != ARMY_SIDE.AS_Neutral)
                            {
                                Sc.m_BattleShotArray[i].m_Infos.fResistance = 0.0f;
                                break;
                            }
                        }
                    }
                }
            }
        }
        // True when no unit survives, which includes an empty array.
        bool bNoUnitLeft = true;
        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                bNoUnitLeft = false;
            }
        }

        return bNoUnitLeft;
    }

    /// <summary>
    /// Places a riderless horse for the army's side at the given point; a side without a matching
    /// prefab gets none.
    /// </summary>
    public void FreeHorse(Vector3 vPos, BattleField map)
    {
        GameSingleton gs = GameSingleton.Instance;
        BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;
        GameConfig gConfig = GameSingleton.Instance.gameConfig;
        ARMY_SIDE armySide = m_Army.GetArmySide();

        PackedSprite pc = null;

        if (armySide == ARMY_SIDE.AS_North && assetHolder.NorthHorsePrefab != null)
        {
            pc = gs.InstantiatePackedSprite(assetHolder.NorthHorsePrefab);
        }
        if (armySide == ARMY_SIDE.AS_South && assetHolder.SouthHorsePrefab != null)
        {
            pc = gs.InstantiatePackedSprite(assetHolder.SouthHorsePrefab);
        }

        if (pc != null)
        {
            pc.transform.parent = m_Army.GetCamTransform();
            pc.transform.localPosition = vPos;

            // In an online game not run as client, the horse is reparented to the main camera for
            // the other side through its NetworkView.
            if (gs.m_bIsOnlineGame && !gs.m_bClientGame)
            {
                NetworkView pcView = pc.GetComponent<NetworkView>();
                if (pcView != null)
                    gs.m_NetLvlLoad.SetChildrenToMainCamera(pcView.viewID);
            }

            Horse h = pc.gameObject.GetComponent<Horse>();

            if (h != null)
            {
                // Horses on the right battle side are flipped with x scale -1, and all run at the
                // configured cavalry speed.
                bool bIsLeftSide = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? true : false;
                Vector3 scale = Vector3.one;
                if (!bIsLeftSide)
                    scale.x = -1;
                h.SetInfos(scale, map, vPos, bIsLeftSide, gConfig.UnitInfoArray[((int)UNIT_TYPE.UType_Cavalry)].fUnitSpeed);
            }
        }
    }


    //------------------------------------------------
    // Spot les individus qui traversent le rivier
    //------------------------------------------------
    public bool ResolveBridge(BattleField map)
    {
        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                // Tests one point per unit, halfway across its rect at rect y, against the river.
                Rect rcBox = m_UnitArray[iUnit].GetRect(false);
                Vector2 pos = new Vector2(rcBox.x + rcBox.width / 2.0f, rcBox.y);

                if (map.ResolveTheRiver(ref pos, false) == MapReactor.MapR_Dead)
                {
                    // Units killed by the river are destroyed outright, with no death animation or
                    // army record, unlike Resolve.
                    m_UnitArray[iUnit].Destroy();
                    m_UnitArray[iUnit] = null;
                }
            }
        }

        bool bNoUnitLeft = true;
        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null)
            {
                bNoUnitLeft = false;
            }
        }

        return bNoUnitLeft;
    }

    public virtual void ClearMoveMask()
    {
        m_nLastMoveMask = 0;
    }

    /// <summary>
    /// True when any live unit reports the point as on itself.
    /// </summary>
    public bool IsSelected(Vector2 vPos)
    {
        for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
        {
            if (m_UnitArray[iUnit] != null && m_UnitArray[iUnit].IsSelected(vPos))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the first live unit's position, or 0 on each axis when none is alive.
    /// </summary>
    public Vector2 GetPointOfFire()
    {
        return new Vector2(GetUnitX(), GetUnitY());
    }

    /// <summary>
    /// Box around the live units' positions, widened by the hit-box corners of the last live unit.
    /// Example: x from 0 to 40 with corners x -5 and 5 gives x = -5, width 50.
    /// </summary>
    public virtual Rect[] GetZoneOfFire()
    {
        float xmin = 10000;
        float xmax = -10000;

        float ymin = 10000;
        float ymax = -10000;

        Vector2 vHitTopLeft = Vector2.zero;
        Vector2 vHitBottomRight = Vector2.zero;
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                float x = m_UnitArray[i].GetPosX();
                float y = m_UnitArray[i].GetPosY();

                vHitTopLeft = m_UnitArray[i].GetHitTopLeft();
                vHitBottomRight = m_UnitArray[i].GetHitBottomRight();


                if (x < xmin)
                    xmin = x;
                if (x > xmax)
                    xmax = x;

                if (y < ymin)
                    ymin = y;
                if (y > ymax)
                    ymax = y;
            }
        }

        Rect r;
        r = new Rect();
        r.x = xmin + vHitTopLeft.x;
        r.y = ymin + vHitBottomRight.y;

        r.width = Mathf.Max(0, xmax - xmin) + vHitBottomRight.x - vHitTopLeft.x;
        r.height = Mathf.Max(0, ymax - ymin) + vHitTopLeft.y - vHitBottomRight.y;

        return new Rect[1] { r };
    }

    /// <summary>
    /// Like the other single-unit getters below, reads the first live unit and returns 0 when none
    /// is alive.
    /// </summary>
    public virtual float GetUnitY()
    {
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                return m_UnitArray[i].GetPosY();
            }
        }
        return 0;
    }

    /// <summary>
    /// Leg height in the root's parent space: unit local y plus root y plus the unit's bottom
    /// offset.
    /// </summary>
    public float GetUnitLegY()
    {
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                return m_UnitArray[i].m_Obj.transform.localPosition.y
                    + m_Root.transform.localPosition.y
                    + m_UnitArray[i].GetUnitBottomY();
            }
        }
        return 0;
    }

    /// <summary>
    /// Removes the bottom offset only; root y is not taken out. Logs on every call.
    /// </summary>
    public float GetUnitYFromLegY(float fLegY)
    {
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {

                Debug.Log("#### fLegY: " + fLegY + " m_UnitArray[i].m_unit.BottomRight.y : " + m_UnitArray[i].GetUnitBottomY());
                return fLegY - m_UnitArray[i].GetUnitBottomY();
            }
        }
        return 0;
    }

    public float GetUnitHeight()
    {
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                return m_UnitArray[i].m_unit.height;
            }
        }
        return 0;
    }

    public virtual float GetUnitX()
    {
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                return m_UnitArray[i].m_Obj.transform.localPosition.x
                    + m_Root.transform.localPosition.x;
            }
        }
        return 0;
    }

    /// <summary>
    /// Counts slots, nulls included, until RecomputeUnitArray packs the array.
    /// </summary>
    public int GetUnitsCount()
    {
        return m_UnitArray.Length;
    }

    /// <summary>
    /// An index past the end returns null instead of throwing.
    /// </summary>
    public Units GetUnit(int nId)
    {
        if (nId < m_UnitArray.Length)
            return m_UnitArray[nId];

        return null;
    }

    public virtual float GetUnitSpeed()
    {
        return 0;
    }

    public void SetSelected(bool bIsSelect)
    {
        SetSelected(bIsSelect, true);
    }

    /// <summary>
    /// Client armies use the client selection calls; the marker shows only when selected and a
    /// destination is active, and the selection sound is skipped for AI armies.
    /// </summary>
    public void SetSelected(bool bIsSelect, bool bPlaySound)
    {
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                if (!m_Army.m_bIsClient)
                    m_UnitArray[i].SetSelected(bIsSelect);
                else
                    m_UnitArray[i].SetClientSelected(bIsSelect);
            }
        }

        if (m_PsTarget != null)
        {
            if (m_Army.m_bIsClient)
            {
                m_Army.m_Battle.m_NetInterface.SetRegTarget(m_UType, (bIsSelect && m_bIsTargetPosition), true, Vector3.zero);
            }
            else
            {
                m_PsTarget.gameObject.SetActiveRecursively(bIsSelect && m_bIsTargetPosition);
            }
        }
        SelectTargetReg(bIsSelect);

        if (bPlaySound && bIsSelect && !m_Army.m_bIsIA)
        {
            switch (m_UType)
            {
                case UNIT_TYPE.UType_Infantry:
                    PlaySound(10);
                    break;
                case UNIT_TYPE.UType_Cavalry:
                    PlaySound(11);
                    break;
                case UNIT_TYPE.UType_Artillry:
                    PlaySound(12);
                    break;
            }

        }
    }

    /// <summary>
    /// Re-forms the regiment, shows the friendly marker at z 200 (the enemy marker uses 100), drops
    /// any enemy target and its timer, then sends units with the charge flag.
    /// </summary>
    public void SetTargetPosition(Vector2 vPos)
    {

        //Comme l'utililisatuer donne une destination on reorgasniser ses troupe pour lui donner l'air mieux rangé
        ReorganizeByFormation(m_RegFormation, false);
        if (m_PsTarget != null)
        {
            SelectTargetReg(false);
            m_pTargetReg = null;
            Vector3 position = vPos;
            position.z = 200;
            m_bIsTargetPosition = true;
            m_fEnnemyTargetTime = -1.0f;

            if (m_Army.m_bIsClient)
            {
                m_Army.m_Battle.m_NetInterface.SetRegTarget(m_UType, true, true, vPos);
            }
            else
            {
                m_PsTarget.transform.localPosition = position;
                m_PsTarget.gameObject.SetActiveRecursively(true);
                m_PsTarget.PlayAnim((int)PositionRegAnim.Anim_Friend);
            }
        }

        SetUnitTargetPosition(vPos, true, ChargeModif.Charge);
    }

    public void SetUnitTargetPosition(Vector2 vPos, bool bLegPosition)
    {
        SetUnitTargetPosition(vPos, bLegPosition, ChargeModif.None);
    }


    /// <summary>
    /// Acts only in rootless mode with at least one slot; artillery ignores orders during the
    /// intro, and cavalry switches to Move_Charge.
    /// </summary>
    public void SetUnitTargetPosition(Vector2 vPos, bool bLegPosition, ChargeModif nChargeModificator)
    {
        if (m_UnitArray.Length > 0 && BattleSingleton.Instance.IsMoveWithoutRoot())
        {
            if (m_UType == UNIT_TYPE.UType_Artillry && m_MoveMode == RegMoveMode.Move_Intro)
            {
                return;
            }
            if (m_UType == UNIT_TYPE.UType_Cavalry)
            {
                m_MoveMode = RegMoveMode.Move_Charge;
            }

            for (int iUnit = 0; iUnit < m_UnitArray.Length; iUnit++)
            {
                if (m_UnitArray[iUnit] != null)
                {
                    Vector2 vClampedPos = vPos;

                    // Each unit is clamped against its own x; cavalry that got clamped is set to
                    // brake.
                    if (GetClampedMoveWithMask(ref vClampedPos, m_UnitArray[iUnit].GetPosX()) && m_UType == UNIT_TYPE.UType_Cavalry)
                    {
                        m_UnitArray[iUnit].m_bBrake = true;
                    }
                    m_UnitArray[iUnit].SetTargetPosition(vClampedPos + m_UnitArray[iUnit].m_OffsetVector, bLegPosition);

                    // ChargeModif.None leaves the charge flag as it was; Charge sets it for
                    // cavalry only.
                    if (nChargeModificator != ChargeModif.None)
                    {
                        m_UnitArray[iUnit].m_bIsCharge = (nChargeModificator == ChargeModif.Charge) && m_UType == UNIT_TYPE.UType_Cavalry;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the target x at fX in any direction the mask forbids and reports the change. Example:
    /// Right forbidden, fX 50, target 80 becomes 50 and returns true.
    /// </summary>
    public bool GetClampedMoveWithMask(ref Vector2 vPos, float fX)
    {
        bool bChanged = false;
        if ((m_nMoveMask & (int)InputMask.Input_Right) == 0)
        {
            if (vPos.x > fX)
            {
                bChanged = true;
                vPos.x = fX;
            }
        }
        if ((m_nMoveMask & (int)InputMask.Input_Left) == 0)
        {
            if (vPos.x < fX)
            {
                bChanged = true;
                vPos.x = fX;
            }
        }
        return bChanged;
    }

    public void SetEnnemyTargetPosition(Vector2 vPos, Regiment reg)
    {
        // Needs the marker and at least one slot; the old target loses its highlight before the
        // new one gets it.
        if (m_PsTarget != null && m_UnitArray.Length > 0)
        {
            SelectTargetReg(false);
            m_pTargetReg = reg;
            SelectTargetReg(true);
            // Starts the timer that Update uses to hide the marker after TARGETENNEMY_SHOWTIME.
            m_fEnnemyTargetTime = Time.time;

            Vector3 position = vPos;
            position.z = 100;

            if (m_Army.m_bIsClient)
            {
                m_Army.m_Battle.m_NetInterface.SetRegTarget(m_UType, true, false, vPos);
            }
            else
            {
                m_PsTarget.transform.localPosition = position;
                m_PsTarget.gameObject.SetActiveRecursively(true);
                m_PsTarget.PlayAnim((int)PositionRegAnim.Anim_Ennemi);
                PlaySound(8);
            }
        }
    }

    public void SelectTargetReg(bool bSelect)
    {
        if (m_pTargetReg != null)
        {
            m_pTargetReg.SetTargeted(bSelect);
        }
    }

    public UNIT_TYPE GetTargetRegType()
    {
        if (m_pTargetReg != null)
        {
            return m_pTargetReg.m_UType;
        }
        return UNIT_TYPE.UType_Count;
    }

    public void SetTargeted(bool bTarget)
    {
        // Online armies that are not clients use the client targeting calls on their units.
        bool bIsSelectionClient = GameSingleton.Instance.m_bIsOnlineGame && !m_Army.m_bIsClient;

        // Checked because Destroy sets the array to null and another regiment may still point
        // here.
        if (m_UnitArray != null)
        {
            for (int i = 0; i < m_UnitArray.Length; i++)
            {
                if (m_UnitArray[i] != null)
                {
                    if (bIsSelectionClient)
                        m_UnitArray[i].SetClientTargetted(bTarget);
                    else
                        m_UnitArray[i].SetTargetted(bTarget);
                }
            }
        }
    }

    public void DisableTargetPosition(bool bForce)
    {
        // Without force, does nothing while an enemy marker timer is running.
        if (m_PsTarget != null && (bForce || m_fEnnemyTargetTime == -1.0f))
        {
            if (m_Army.m_bIsClient)
            {
                m_Army.m_Battle.m_NetInterface.SetRegTarget(m_UType, false, false, Vector3.zero);
            }
            else
            {
                m_PsTarget.gameObject.SetActiveRecursively(false);
            }
            m_bIsTargetPosition = false;
        }
    }

    public void DisableTargetPosition()
    {
        DisableTargetPosition(false);
    }

    /// <summary>
    /// Base regiments return ActR_Count.
    /// </summary>
    public virtual RegimentAction ComputeFire(Vector2 vTgt, float fHitPrecision, float fSpeed)
    {
        return RegimentAction.ActR_Count;
    }

    public int GetSurvivorCount()
    {
        int nSurvivor = 0;
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                nSurvivor++;
            }
        }
        return nSurvivor;
    }

    /// <summary>
    /// Freezes live units on their stand animation and sets brake until Resume clears it.
    /// </summary>
    public void Halte()
    {
        m_bforceHalte = true;
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null
                && m_UnitArray[i].m_unit != null)
            {
                m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_StandLeft);
                m_UnitArray[i].m_bBrake = true;
            }
        }
    }

    public void Resume()
    {
        m_bforceHalte = false;
        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null
               && m_UnitArray[i].m_unit != null)
            {
                m_UnitArray[i].m_bBrake = false;
            }
        }
    }

    /// <summary>
    /// Offline, a plain GameObject under the camera; otherwise a network-instantiated root whose
    /// parenting is sent to clients. In rootless mode the root stays at zero and units hold the
    /// positions.
    /// </summary>
    public void InitRoot(string sName, Vector3 vPos, Battle battle)
    {
        if (battle.m_NetBehavior == NetworkBehavior.None)
        {
            m_Root = new GameObject();
            Tools.SetParentCamera(m_Root, m_Army.GetCamTransform().gameObject);
        }
        else
        {
            BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;

            m_Root = Network.Instantiate(assetHolder.NetworkRootReg,
                                                              Vector3.zero,
                                                              Quaternion.Euler(Vector3.zero), 0) as GameObject;
            battle.m_NetInterface.SetParentCamera(m_Root.GetComponent<NetworkView>().viewID);
        }
        m_Root.name = sName;

        if (BattleSingleton.Instance.IsMoveWithoutRoot())
        {
            m_Root.transform.localPosition = Vector3.zero;
        }
        else
        {
            m_Root.transform.localPosition = vPos;
        }

    }

    /// <summary>
    /// Asks clients to parent each unit's NetworkView under the root's view; every slot is read
    /// without a null test.
    /// </summary>
    public void SetRootParentInServer(Battle battle)
    {
        NetworkView view = m_Root.GetComponent<NetworkView>();

        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            NetworkView unitview = m_UnitArray[i].m_Obj.GetComponent<NetworkView>();
            if (unitview != null)
            {
                battle.m_NetInterface.SetRootParentInClient(view.viewID, unitview.viewID);
            }
        }
    }

    public virtual float GetfireOffsetY()
    {
        return m_UnitInfo.vFireOffset.y;
    }
    /// <summary>
    /// The per-unit overloads fall back to the shared UnitInfo offset; subclasses can override
    /// them.
    /// </summary>
    public virtual float GetfireOffsetY(int nUnit)
    {
        return GetfireOffsetY();
    }
    public virtual float GetfireOffsetX()
    {
        return m_UnitInfo.vFireOffset.x;
    }
    public virtual float GetfireOffsetX(int nUnit)
    {
        return GetfireOffsetX();
    }

    /// <summary>
    /// Cavalry gets the full map edge, other types the narrower unit bound, both width-converted.
    /// </summary>
    public static float GetUnitMinX(UNIT_TYPE uType)
    {
        if (uType == UNIT_TYPE.UType_Cavalry)
        {
            return Tools.ConvertWidthToIPhoneResolution(MAP_MIN_X);
        }
        else
        {
            return Tools.ConvertWidthToIPhoneResolution(UNIT_MIN_X);
        }
    }

    public static float GetUnitMaxX(UNIT_TYPE uType)
    {
        if (uType == UNIT_TYPE.UType_Cavalry)
        {
            return Tools.ConvertWidthToIPhoneResolution(MAP_MAX_X);
        }
        else
        {
            return Tools.ConvertWidthToIPhoneResolution(UNIT_MAX_X);
        }
    }

    public static float GetMapMinX()
    {
        return Tools.ConvertWidthToIPhoneResolution(MAP_MIN_X);
    }

    public static float GetMapMaxX()
    {
        return Tools.ConvertWidthToIPhoneResolution(MAP_MAX_X);
    }

    public static float GetUnitMinY()
    {
        return UNIT_MIN_Y;
    }

    public static float GetUnitMaxY()
    {
        return UNIT_MAX_Y;
    }

    public float GetUnitXLeft()
    {
        return Tools.ConvertWidthToIPhoneResolution(UNIT_XLeft);
    }

    public float GetUnitXRight()
    {
        return Tools.ConvertWidthToIPhoneResolution(UNIT_XRight);
    }

    /// <summary>
    /// True when the array is null, every slot is null, or every live unit reports arrival.
    /// </summary>
    public virtual bool IsUnitsArriveToDestination()
    {
        if (m_UnitArray != null)
        {
            for (int i = 0; i < m_UnitArray.Length; ++i)
            {
                if (m_UnitArray[i] != null)
                {
                    if (!m_UnitArray[i].IsArrive())
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public bool IsRetire()
    {
        return m_MoveMode == RegMoveMode.Move_Retire;
    }

    /// <summary>
    /// Scales the shared UnitInfo in place. Example: speed 2 turns a fire rate of 1.0 into 0.5 and
    /// doubles fire and move speed; each extra call compounds.
    /// </summary>
    public virtual void ApplyBattleSpeed()
    {
        float fBattleSpeed = GameSingleton.Instance.GetMapInfo().GetBattleSpeed();
        m_UnitInfo.fFireRate /= fBattleSpeed;
        m_UnitInfo.fFireSpeed *= fBattleSpeed;
        m_UnitInfo.fUnitSpeed *= fBattleSpeed;
    }

    /// <summary>
    /// Largest absolute formation x offset among live units, 0 when none.
    /// </summary>
    public float GetMaxOffsetX()
    {
        float fMaxOff = 0;
        if (m_UnitArray != null)
        {
            for (int i = 0; i < m_UnitArray.Length; ++i)
            {
                if (m_UnitArray[i] != null && Mathf.Abs(m_UnitArray[i].m_OffsetVector.x) > fMaxOff)
                {
                    fMaxOff = Mathf.Abs(m_UnitArray[i].m_OffsetVector.x);
                }
            }
        }
        return fMaxOff;
    }
}
