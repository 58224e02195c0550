using UnityEngine;

/// <summary>
/// The human attacker: a click shoots (or reloads an empty gun), the hide button or the down key
/// held keeps him hidden. On a client the orders go to the server.
/// </summary>
public class CAP_PlayerHumanController : CAP_PlayerActions
{
	private UIButton m_hideBtn;
	private bool m_bIsHideAsked = false;

	/// <summary>
	/// hideBtn may be null; it is then not polled.
	/// </summary>
	public CAP_PlayerHumanController(CAP_Player player, UIButton hideBtn) : base(player)
	{
		m_hideBtn = hideBtn;
	}

	public override void Destroy()
	{
		base.Destroy();
		m_hideBtn = null;
	}

	public override void UpdateActions()
	{
		base.UpdateActions();

		CAP_Engine cap = CAP_Engine.Instance;
		bool bHide = (m_hideBtn != null && m_hideBtn.controlState == UIButton.CONTROL_STATE.ACTIVE) || Input.GetAxisRaw("Vertical") < 0;
		// A hide refused (hit, reload) is asked again while it is held.
		if (bHide != m_bIsHideAsked && (Order(bHide ? CapPlayerAction.Hide : CapPlayerAction.Idle) || !bHide))
		{
			m_bIsHideAsked = bHide;
		}

		// The top of the screen holds the hearts and the pause button.
		Vector3 vPos = Tools.GetMousePosition();
		if (!bHide && !cap.m_bIsPressToClosePopup && Input.GetMouseButtonDown(0) && vPos.y <= Tools.GetSuperCameraScreenHeight() - 100)
		{
			if (cap.m_NetBehavior == NetworkBehavior.Client)
			{
				cap.m_NetInterface.ShootAtPosition(vPos, false);
			}
			else
			{
				ShootAt(vPos);
			}
		}
	}

	// False when the action refuses the order here; a client's order is sent.
	private bool Order(CapPlayerAction action)
	{
		CAP_Engine cap = CAP_Engine.Instance;
		if (cap.m_NetBehavior == NetworkBehavior.Client)
		{
			cap.m_NetInterface.SetNetworkPlayerAction((int)action);
			return true;
		}
		return Action(action);
	}
}
