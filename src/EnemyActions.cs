using UnityEngine;

/// <summary>
/// Base of an enemy's state machine, as PlayerActions is for the player.
/// </summary>
public class EnemyActions
{
	protected float m_fActionStartTime;
	protected bool m_bWasAnimating;

	protected Enemy m_enemyBase;

	public EnemyActions(Enemy enemy)
	{
		m_enemyBase = enemy;
	}

	public virtual void Destroy()
	{
		m_fActionStartTime = 0.0f;
		m_bWasAnimating = false;

		m_enemyBase = null;
	}

	public virtual void UpdateActions()
	{
	}

	public virtual void OnPause()
	{
		// Only an animation this call paused is unpaused on resume.
		if (m_enemyBase != null && m_enemyBase.IsAnimating())
		{
			m_bWasAnimating = true;
			m_enemyBase.OnPause();
		}
	}

	public virtual void OnResume()
	{
		if (m_enemyBase != null && m_bWasAnimating)
		{
			m_bWasAnimating = false;
			m_enemyBase.OnResume();
		}

		// Action timers ignore the time spent paused.
		m_fActionStartTime += Engine.Instance.GetPauseTime();
	}
}
