using UnityEngine;
using BattlefieldEnums;

// A bridge over the river. Its deck (m_DeckRect, around the bridge's position) runs along x and is
// safe but for a band at each edge; its gates are the strips of bank at both ends of the deck.
// A breakable bridge breaks after m_nLife cannon hits; its sprite plays the anim of its state.
public class Bridge : MonoBehaviour
{
	public Rect m_DeckRect = new Rect(-60, -24, 120, 48);
	public float m_fSafeBorder = 8;
	public float m_fGateWidth = 30;
	public bool m_bIsBreakable = true;
	public int m_nLife = 2;

	private BRIDGE_State m_State = BRIDGE_State.BRI_NORMAL;

	private Rect GetDeck()
	{
		Vector3 vPos = transform.localPosition;
		return new Rect(vPos.x + m_DeckRect.x, vPos.y + m_DeckRect.y, m_DeckRect.width, m_DeckRect.height);
	}

	private Rect GetSafeDeck()
	{
		Rect r = GetDeck();
		return new Rect(r.x, r.y + m_fSafeBorder, r.width, r.height - 2 * m_fSafeBorder);
	}

	public OnBridgeState IsOnBridge(Vector2 vPos)
	{
		if (m_State == BRIDGE_State.BRI_BROKEN || !GetDeck().Contains(vPos))
			return OnBridgeState.Bri_Off;
		return GetSafeDeck().Contains(vPos) ? OnBridgeState.Bri_OnSafe : OnBridgeState.Bri_OnNoSafe;
	}

	public bool GetSafeNearestPoint(ref Vector2 vPos)
	{
		if (m_State == BRIDGE_State.BRI_BROKEN)
			return false;
		Rect r = GetSafeDeck();
		vPos.y = Mathf.Clamp(vPos.y, r.yMin, r.yMax - 1);
		return true;
	}

	public bool IsInBridgeGate(Vector2 vPos, ref RiverSide Rs)
	{
		Rect r = GetDeck();
		if (m_State == BRIDGE_State.BRI_BROKEN || vPos.y < r.yMin || vPos.y >= r.yMax)
			return false;
		if (vPos.x >= r.xMin - m_fGateWidth && vPos.x < r.xMin)
			Rs = RiverSide.RS_GateLeft;
		else if (vPos.x >= r.xMin && vPos.x < r.xMax)
			Rs = RiverSide.RS_OnBridge;
		else if (vPos.x >= r.xMax && vPos.x < r.xMax + m_fGateWidth)
			Rs = RiverSide.RS_GateRight;
		else
			return false;
		return true;
	}

	public Vector2 GetGatePos(GATE_TYPE Gate)
	{
		Rect r = GetDeck();
		return new Vector2(Gate == GATE_TYPE.GateLeft ? r.xMin - m_fGateWidth / 2 : r.xMax + m_fGateWidth / 2, r.center.y);
	}

	// The height of the safe deck.
	public float GetGateDistance()
	{
		return m_DeckRect.height - 2 * m_fSafeBorder;
	}

	public BRIDGE_State GetState()
	{
		return m_State;
	}

	public bool IsUp(Vector2 vPos)
	{
		return vPos.y > GetDeck().center.y;
	}

	public void Hit()
	{
		if (!m_bIsBreakable || m_State == BRIDGE_State.BRI_BROKEN)
			return;
		m_nLife--;
		m_State = m_nLife <= 0 ? BRIDGE_State.BRI_BROKEN : BRIDGE_State.BRI_DAMAGED;
		PackedSprite Ps = GetComponent<PackedSprite>();
		if (Ps != null)
		{
			Ps.PlayAnim((int)m_State);
		}
	}

	public void Destroy()
	{
		Object.Destroy(gameObject);
	}
}
