using UnityEngine;

/// <summary>
/// Drives the fort's enemies: their state machines, the attacker's and the defender's shots at them.
/// An enemy is active while it stands at the front of its hiding place (a dying one until it has
/// gone); who shows the active ones is up to the controller that derives from it.
/// </summary>
public class CAP_EnemyActionsArray
{
	protected CAP_EnemyActions[] m_actionArray = null;
	protected int m_nActiveEnemyCount = 0;

	public CAP_EnemyActionsArray(CAP_Enemy[] enemies)
	{
		m_actionArray = new CAP_EnemyActions[enemies.Length];
		for (int i = 0; i < enemies.Length; ++i)
		{
			m_actionArray[i] = new CAP_EnemyActions(enemies[i]);
		}

		ComputeActiveEnemies();
	}

	public virtual void Destroy()
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].Destroy();
		}
		m_actionArray = null;
	}

	public virtual void UpdateActions()
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].UpdateActions();
		}
	}

	private bool IsActive(int nIdx)
	{
		return m_actionArray[nIdx].m_enemy.m_nRankInPlace == 0;
	}

	public virtual void ComputeActiveEnemies()
	{
		m_nActiveEnemyCount = 0;
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (IsActive(i))
			{
				m_nActiveEnemyCount++;
			}
		}
	}

	/// <summary>
	/// A random active enemy; -1 when there is none.
	/// </summary>
	public int ChooseAnActiveEnemy()
	{
		int nChosen = Random.Range(0, m_nActiveEnemyCount);
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (IsActive(i) && nChosen-- == 0)
			{
				return i;
			}
		}
		return -1;
	}

	public bool Action(CAP_EnemyActions.ENEMY_ACTION action, int nIdx)
	{
		if (nIdx >= 0 && nIdx < m_actionArray.Length)
		{
			return m_actionArray[nIdx].Action(action);
		}
		return false;
	}

	public void SetEnemyShootDelegate(CAP_Engine.EnemyShootDelegate cbk)
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].SetEnemyShootDelegate(cbk);
		}
	}

	/// <summary>
	/// The attacker's shot: the first enemy it touches is hit. Returns true when one is.
	/// </summary>
	public bool OnPlayerShoot(Vector2 v2ShootPos)
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (m_actionArray[i].Contains(v2ShootPos, false))
			{
				return Action(CAP_EnemyActions.ENEMY_ACTION.EA_HIT, i);
			}
		}
		return false;
	}

	/// <summary>
	/// The defender's order: the showing enemy under the position fires at once. Returns true when
	/// one does.
	/// </summary>
	public bool OnDefenderShoot(Vector2 v2ShootPos)
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (m_actionArray[i].GetActionToTest() == CAP_EnemyActions.ENEMY_ACTION.EA_SHOW && m_actionArray[i].Contains(v2ShootPos, true))
			{
				return Action(CAP_EnemyActions.ENEMY_ACTION.EA_SHOOT, i);
			}
		}
		return false;
	}

	/// <summary>
	/// Centre of the hit box of an enemy that shows or shoots, for the computer attacker to aim at.
	/// </summary>
	public bool GetTargetPos(ref Vector2 v2Pos)
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			CAP_EnemyActions.ENEMY_ACTION action = m_actionArray[i].m_action;
			if (action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOW || action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOOT)
			{
				CAP_Enemy enemy = m_actionArray[i].m_enemy;
				Vector2 vOffset = Vector2.zero;
				Vector2 vSize = Vector2.zero;
				CAP_Engine.Instance.GetEnSizeAndoffsetForAnimation(action, ref vOffset, ref vSize);
				v2Pos = new Vector2(enemy.GetX() + vOffset.x, enemy.GetY() + vOffset.y + vSize.y * 0.5f * enemy.GetScale());
				return true;
			}
		}
		return false;
	}

	public virtual void OnPause()
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].OnPause();
		}
	}

	public virtual void OnResume()
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].OnResume();
		}
	}
}
