/*
 * The computer attacker runs the base state machine first on each update. While it is idle and a
 * target is available, it times how long that target stays, then shoots at it once the wait passes
 * the player shoot delay.
 */
using UnityEngine;

/// <summary>
/// The computer attacker: it fires at an enemy that has been showing for the player's shoot delay.
/// </summary>
public class CAP_PlayerAIController : CAP_PlayerActions
{
	private CAP_EnemyActionsArray m_enemyActions;
	/// <summary>
	/// 0 means no wait is being timed; leaving Idle or losing the target resets it.
	/// </summary>
	private float m_fTargetSeenTime = 0.0f;

	public CAP_PlayerAIController(CAP_Player player, CAP_EnemyActionsArray enemyActions) : base(player)
	{
		m_enemyActions = enemyActions;
	}

	public override void Destroy()
	{
		base.Destroy();
		m_enemyActions = null;
	}

	public override void UpdateActions()
	{
		base.UpdateActions();

		Vector2 v2Target = Vector2.zero;
		if (m_action != CapPlayerAction.Idle || !m_enemyActions.GetTargetPos(ref v2Target))
		{
			m_fTargetSeenTime = 0.0f;
		}
		else if (m_fTargetSeenTime == 0.0f)
		{
			m_fTargetSeenTime = Time.time;
		}
		else if (Time.time > m_fTargetSeenTime + CAP_Engine.Instance.Params.m_fPlayerShootDelay)
		{
			ShootAt(v2Target);
			m_fTargetSeenTime = 0.0f;
		}
	}

	public override void OnResume()
	{
		base.OnResume();
		if (m_fTargetSeenTime > 0.0f)
		{
			// A running wait is pushed back by the length of the pause, so paused time never
			// counts toward the shot.
			m_fTargetSeenTime += CAP_Engine.Instance.GetPauseTime();
		}
	}
}
