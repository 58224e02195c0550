using UnityEngine;

/// <summary>
/// One enemy's state: asleep (none), showing, idle at its place, jumped off, or hit.
/// </summary>
public class ATT_EnemyActions : EnemyActions
{
	public enum ENEMY_ACTION : int
	{
		EA_NONE = 0,
		EA_SHOW = 1,
		EA_IDLE = 2,
		EA_JUMP = 3,
		EA_HIT = 4
	}

	public ENEMY_ACTION m_action = ENEMY_ACTION.EA_NONE;
	public ATT_Enemy m_enemy = null;

	private float m_fNextIdleDelay = 0.0f;

	public ATT_EnemyActions(ATT_Enemy enemy) : base(enemy)
	{
		m_enemy = enemy;
	}

	/// <summary>
	/// Moves on once the animation of the current action has ended.
	/// </summary>
	public override void UpdateActions()
	{
		if (m_enemy.IsAnimating())
			return;

		switch (m_action)
		{
			case ENEMY_ACTION.EA_SHOW:
				Action(ENEMY_ACTION.EA_IDLE, true);
				break;
			case ENEMY_ACTION.EA_HIT:
				// One shot off the train already left the count when it jumped.
				m_action = ENEMY_ACTION.EA_NONE;
				m_enemy.Disappear(!m_enemy.HasJumped());
				break;
		}
	}

	/// <summary>
	/// bIsMyOwnDecision false for an action the server sent, which is not sent back.
	/// </summary>
	public void Action(ENEMY_ACTION action, bool bIsMyOwnDecision)
	{
		switch (action)
		{
			case ENEMY_ACTION.EA_NONE:
				m_enemy.Hide();
				break;
			case ENEMY_ACTION.EA_SHOW:
				m_enemy.Show();
				break;
			case ENEMY_ACTION.EA_IDLE:
				m_enemy.Idle();
				m_fNextIdleDelay = Random.Range(ATT_Engine.m_fEnemyIdleDelayMin, ATT_Engine.m_fEnemyIdleDelayMax);
				break;
			case ENEMY_ACTION.EA_JUMP:
				m_enemy.Jump();
				break;
			case ENEMY_ACTION.EA_HIT:
				m_enemy.Hit();
				break;
		}

		m_action = action;
		m_fActionStartTime = Time.time;

		ATT_Engine engine = ATT_Engine.Instance;
		if (bIsMyOwnDecision && engine.m_NetBehavior == NetworkBehavior.Server)
		{
			engine.m_NetInterface.SetNetworkEnemyAction(m_enemy.GetID(), (int)action);
		}
	}

	public bool IsIdleOver()
	{
		return m_action == ENEMY_ACTION.EA_IDLE && Time.time > m_fActionStartTime + m_fNextIdleDelay;
	}

	public void RestartIdle()
	{
		m_fActionStartTime = Time.time;
	}

	public bool IsAsleep()
	{
		return m_action == ENEMY_ACTION.EA_NONE && !m_enemy.IsDead() && !m_enemy.HasJumped();
	}

	public bool IsAwake()
	{
		return m_action == ENEMY_ACTION.EA_SHOW || m_action == ENEMY_ACTION.EA_IDLE;
	}

	/// <summary>
	/// Can be shot: in sight and not already hit.
	/// </summary>
	public bool IsTarget()
	{
		return (IsAwake() || m_action == ENEMY_ACTION.EA_JUMP) && !m_enemy.IsDead() && m_enemy.IsVisible();
	}

	public override void OnResume()
	{
		base.OnResume();

		m_enemy.DelayFall(ATT_Engine.Instance.GetPauseTime());
	}
}
