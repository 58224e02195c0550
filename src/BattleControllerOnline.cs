using UnityEngine;

// The controller, on the server, of the side the online client plays: the client's
// BattleClientListener sends its taps (SetTouchAtPos) and its retreat (m_bRetreatPress).
public class BattleControllerOnline : BattleControllerTouch
{
	private BattleClientListener m_Listener = null;
	private Vector3 m_vTouchPos;
	private bool m_bTouch = false;

	public BattleControllerOnline(int nDifficulty) : base(null, nDifficulty)
	{
	}

	public void SetListener(BattleClientListener Lst)
	{
		m_Listener = Lst;
		Lst.m_Ctrl = this;
	}

	// bPress marks a new tap; a held press moves nothing, as on the touch pad.
	public void SetTouchAtPos(Vector3 vPos, bool bPress)
	{
		if (bPress)
		{
			m_vTouchPos = vPos;
			m_bTouch = true;
		}
	}

	protected override bool GetTouch(ref Vector3 vPos)
	{
		if (!m_bTouch)
			return false;
		m_bTouch = false;
		vPos = m_vTouchPos;
		return true;
	}

	public override void Destroy()
	{
		if (m_Listener != null)
		{
			m_Listener.m_Ctrl = null;
			m_Listener = null;
		}
		base.Destroy();
	}
}
