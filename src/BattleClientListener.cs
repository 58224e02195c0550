/*
 * Relays player input between networked peers during an online battle. Each frame, while the game
 * is online and both m_bClient and m_bActivate are true, the pointer position is converted to
 * world space. Unless it falls on the retreat button's area, it is sent to the other peers through
 * ClickRPC, whose receiver passes it to the controller's SetTouchAtPos. A retreat press goes out
 * as a buffered RPC that sets the controller's retreat flag on the receiving side.
 * InitRetreatButton sets up the button and also builds the per-unit-type markers that
 * ShowRegTarget later shows, places, animates and pairs with a rate-limited sound.
 */
using UnityEngine;

public class BattleClientListener : MonoBehaviour
{
    /// <summary>
    /// Minimum gap, in seconds of Time.time, between two attack sounds played by ShowRegTarget.
    /// </summary>
    const float TIME_BETWEEN_TWO_ATTACKSOUND = 0.5f;


    #region Members
    public BattleControllerOnline	m_Ctrl;
    public bool						m_bClient;
    /// <summary>
    /// Set in Start; Update sends clicks only while this and m_bClient are both true.
    /// </summary>
    public bool						m_bActivate;
    public UIActionBtn				m_RetreatButton;

    /// <summary>
    /// One marker sprite per UNIT_TYPE value, indexed by the cast unit type; the slots stay null
    /// when the asset holder has no BattlePosition prefab.
    /// </summary>
    public PackedSprite[]			m_RegTargetArray;
    /// <summary>
    /// Time.time of the last attack sound; starting at -1 lets the first attack sound play as soon
    /// as Time.time is past -0.5.
    /// </summary>
    public float					m_fLastSoundTime = -1.0f;
    #endregion


    #region FcCtBase

    private void Start()
    {
        m_bActivate = true;
    }

    /// <summary>
    /// Drops the references and destroys each marker's GameObject, nulling every slot so a second
    /// call finds nothing left to free.
    /// </summary>
    private void Destroy()
    {
        m_Ctrl = null;
        m_RetreatButton = null;
        if (m_RegTargetArray != null)
        {
            for (int i=0; i<m_RegTargetArray.Length; i++ )
            {
                if (m_RegTargetArray[i] != null)
                {
                    Destroy(m_RegTargetArray[i].gameObject);
                    m_RegTargetArray[i] = null;
                }
            }
            m_RegTargetArray = null;
        }
    }
    #endregion


    #region InitGUI

    public void InitRetreatButton(BATTLE_SIDE Bs, Transform ParentTransform)
    {
        // The button is found by its scene object name, and the press delegate is hooked here so
        // OnRetreatPress runs on click.
        m_RetreatButton = GameObject.Find("Tact_RetreatButton").GetComponent<UIActionBtn>();
        if (m_RetreatButton != null)
        {
            m_RetreatButton.SetValueChangedDelegate(OnRetreatPress);
            // On the right-hand side the button is mirrored across its parent's local x origin,
            // e.g. x = 120 becomes -120.
            if (Bs == BATTLE_SIDE.BS_Right)
            {
                Vector3 vPosition = m_RetreatButton.transform.localPosition;
                vPosition.x = - vPosition.x;
                m_RetreatButton.transform.localPosition = vPosition;
            }
        }
        // Markers are built whether or not a button was found.
        InitTargetSprites(ParentTransform);
    }

    public void InitTargetSprites(Transform ParentTransform)
    {
        BattleAssetHolder AssetHolder = BattleSingleton.Instance.AssetHolder;
        // The length equals the unit type count, so ShowRegTarget can index the array directly by
        // type.
        m_RegTargetArray = new PackedSprite[(int)UNIT_TYPE.UType_Count];
        if (AssetHolder.BattlePosition != null)
        {
			for(int i=0; i<(int)UNIT_TYPE.UType_Count; ++i)
            {
                m_RegTargetArray[i] = Instantiate(AssetHolder.BattlePosition) as PackedSprite;
				// The prefab's local scale is read before reparenting and written back after it,
				// so the marker keeps that scale under the new parent.
				Vector3 vScale = m_RegTargetArray[i].transform.localScale;
                m_RegTargetArray[i].transform.parent = ParentTransform;
                m_RegTargetArray[i].name = i + "_Client";
				m_RegTargetArray[i].transform.localScale = vScale;
                // Markers start hidden until ShowRegTarget enables them.
                m_RegTargetArray[i].gameObject.SetActiveRecursively(false);
            }
        }
    }
    #endregion

    #region Update
    void Update()
    {
        // Offline games skip input relay entirely.
        if (!GameSingleton.Instance.m_bIsOnlineGame)
			return;
        if (m_bClient && m_bActivate)
        {
            Vector3 vWorld = (Vector3)Tools.GetTouchPosition(Input.mousePosition, true); 
            if (!TouchButton(vWorld))
            {
                // The first frame of a press sends bPress true and each following held frame sends
                // false, so the receiver can tell a new press from a drag; nothing is sent on
                // release or while no button is held.
                if (Input.GetMouseButtonDown(0))
                    networkView.RPC("ClickRPC", RPCMode.Others, vWorld, true);				
                else if (Input.GetMouseButton(0))
                    networkView.RPC("ClickRPC", RPCMode.Others, vWorld, false);
            }
        }
    }
    #endregion

    #region Retreat

    /// <summary>
    /// World-space hit test: the box spans the button's width centred on its x, and runs from its y
    /// down by one height. For example, a button at (100, 50) with width 40 and height 20 covers x
    /// 80..120 and y 30..50. Touches inside that box are not sent to peers as battlefield clicks.
    /// </summary>
    private bool TouchButton(Vector3 vPos)
    {
        if (m_RetreatButton)
        {
            float fWidth = m_RetreatButton.width;
            float fHeight = m_RetreatButton.height;
            float fX = m_RetreatButton.transform.position.x - (fWidth/2); 
            float fY = m_RetreatButton.transform.position.y - (fHeight);
			if (vPos.x>=fX && vPos.x<=fX+fWidth && vPos.y>=fY && vPos.y<=fY+fHeight)
            {
                return true;
            }
        }             
        return false;
    }

    /// <summary>
    /// Runs on the receiving peers; the click is ignored until m_Ctrl is assigned.
    /// </summary>
    [RPC]
    public void ClickRPC(Vector3 vPos, bool bPress)
    {
        if (m_Ctrl != null)
            m_Ctrl.SetTouchAtPos(vPos, bPress);
    }
	
	public void OnRetreatPress( IUIObject obj )
	{
        // OthersBuffered keeps the call in Unity's RPC buffer, so peers that connect later still
        // receive the retreat.
        networkView.RPC("OnRetreatRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	public void OnRetreatRPC()
	{
        if (m_Ctrl != null)
            m_Ctrl.m_bRetreatPress = true;
	}
    #endregion

    #region Target
    
    /// <summary>
    /// A uType at or past the array length, or an empty slot, does nothing. A zero vPos keeps the
    /// marker where it is; any other position is applied locally with z forced to 200. Animation 0
    /// marks a target position and 1 an attack target; only the attack case plays a sound.
    /// </summary>
    public void ShowRegTarget(int uType, bool bShow, bool bIsTgtPos, Vector3 vPos)
    {
        if (m_RegTargetArray != null && uType < m_RegTargetArray.Length && m_RegTargetArray[uType] != null)
        {
            m_RegTargetArray[uType].gameObject.SetActiveRecursively(bShow);
            if (bShow)
            {
                if (vPos != Vector3.zero)
                {
                    vPos.z = 200.0f;
                    m_RegTargetArray[uType].gameObject.transform.localPosition = vPos;
                }

                m_RegTargetArray[uType].PlayAnim(bIsTgtPos ? 0 : 1);
                if (!bIsTgtPos)
                {
					float fTime = Time.time;
					// For example, with the last sound at 10.0, a call at 10.3 stays silent, while
					// a call at 10.6 plays the sound and records 10.6.
					if (fTime - m_fLastSoundTime > TIME_BETWEEN_TWO_ATTACKSOUND)
                    {
                        BattleAssetHolder AssetHolder = BattleSingleton.Instance.AssetHolder;
                        GameSingleton.Instance.PlaySfx(AssetHolder.BattleSfxArray[8], false);
						m_fLastSoundTime = fTime;
                    }				
                }
            }
        }
    }
    #endregion
}
