using UnityEngine;

/// <summary>
/// The fort attacker's state machine, run offline and on the server: Action() gates each change on
/// the current action, UpdateActions() moves on when an animation ends and runs the hiding gauge
/// (1 full; it empties while hidden and fills again outside).
/// </summary>
public class CAP_PlayerActions : PlayerActions
{
	protected CapPlayerAction m_action = CapPlayerAction.Idle;
	protected CAP_Player m_player;
	protected float m_fHideGauge = 1.0f;

	protected CAP_Engine.PlayerShootDelegate m_onPlayerShootCbk;

	public CAP_PlayerActions(CAP_Player player) : base(player)
	{
		m_player = player;
	}

	public override void Destroy()
	{
		base.Destroy();
		m_player = null;
		m_onPlayerShootCbk = null;
	}

	public override void UpdateActions()
	{
		CAP_Engine cap = CAP_Engine.Instance;
		if (cap.m_NetBehavior == NetworkBehavior.Client)
			return;

		if (m_action == CapPlayerAction.Hide)
		{
			m_fHideGauge -= cap.Params.m_fPlayerHideEmptySpeed * Time.deltaTime;
			if (m_fHideGauge <= 0.0f)
			{
				m_fHideGauge = 0.0f;
				Action(CapPlayerAction.Idle);
			}
		}
		else
		{
			m_fHideGauge = Mathf.Min(1.0f, m_fHideGauge + cap.Params.m_fPlayerHideFullSpeed * Time.deltaTime);
		}

		if (!m_player.IsAnimating())
		{
			switch (m_action)
			{
				case CapPlayerAction.Shoot:
					Action(cap.GetBulletCount() == 0 ? CapPlayerAction.Reload : CapPlayerAction.Idle);
					break;
				case CapPlayerAction.Hit:
					if (m_player.GetHeartLifeCount() > 0)
					{
						Action(CapPlayerAction.Idle);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Returns false when the current action refuses the change; nothing is played then.
	/// </summary>
	public bool Action(CapPlayerAction action)
	{
		if (m_player == null || m_action == CapPlayerAction.Win || m_action == CapPlayerAction.Lose)
			return false;

		CAP_Engine cap = CAP_Engine.Instance;
		bool bIsBusy = (m_action == CapPlayerAction.Reload || m_action == CapPlayerAction.Hit);
		switch (action)
		{
			case CapPlayerAction.Idle:
				// A reload ends only once every bullet is back.
				if (m_action == CapPlayerAction.Reload && cap.GetBulletCount() < cap.m_nBulletCountToInstanciate)
					return false;
				break;
			case CapPlayerAction.Shoot:
				if (bIsBusy || m_action == CapPlayerAction.Hide || !m_player.CanShoot())
					return false;
				break;
			case CapPlayerAction.Reload:
				if (bIsBusy || m_action == CapPlayerAction.Hide || cap.GetBulletCount() == cap.m_nBulletCountToInstanciate)
					return false;
				cap.Reload(cap.Params.m_fBulletReloadTime);
				break;
			case CapPlayerAction.Hide:
				if (bIsBusy || m_action == CapPlayerAction.Hide || m_fHideGauge <= 0.0f)
					return false;
				break;
		}

		m_player.Play(action);
		m_action = action;
		m_fActionStartTime = Time.time;
		return true;
	}

	/// <summary>
	/// A shot at a screen position; an empty gun reloads instead.
	/// </summary>
	public void ShootAt(Vector2 v2ShootPos)
	{
		if (CAP_Engine.Instance.GetBulletCount() == 0)
		{
			Action(CapPlayerAction.Reload);
		}
		else if (Action(CapPlayerAction.Shoot) && m_onPlayerShootCbk != null)
		{
			m_onPlayerShootCbk(v2ShootPos);
		}
	}

	public bool IsHiding()
	{
		return m_action == CapPlayerAction.Hide;
	}

	public void SetPlayerShootDelegate(CAP_Engine.PlayerShootDelegate cbk)
	{
		m_onPlayerShootCbk = cbk;
	}
}
