using UnityEngine;

/// <summary>
/// Drives the train's enemies: their animations, the leap at the rider of an idle enemy that is
/// ahead of him and in sight, the fall of the jumped ones, and the rider's shots.
/// Who shows the enemies is up to the controller that derives from it.
/// </summary>
public class ATT_EnemyActionsArray
{
	// A jumping enemy must be at least this far ahead of the rider.
	protected const float JUMP_MIN_DISTANCE = 200.0f;
	private const float OUT_OF_SCREEN = 100.0f;

	protected ATT_Enemy[] m_enemyArray = null;
	protected ATT_EnemyActions[] m_actionArray = null;

	protected float m_fPlayerPosX = 0.0f;
	protected float m_fPlayerPosY = 0.0f;
	protected float m_fPlayerSpeed = 0.0f;

	// Wagon and placement of the first arrow in sight; the next arrows follow the places in order.
	protected int m_nFirstArrowWagon = 0;
	protected int m_nFirstArrowPlacement = 0;

	private ATT_Engine.ObstacleDelegate m_onObstacleCbk = null;

	public ATT_EnemyActionsArray(ATT_Enemy[] enemies, float fPlayerPosX)
	{
		m_enemyArray = enemies;
		m_fPlayerPosX = fPlayerPosX;

		m_actionArray = new ATT_EnemyActions[enemies.Length];
		for (int i = 0; i < enemies.Length; ++i)
		{
			m_actionArray[i] = new ATT_EnemyActions(enemies[i]);
		}
	}

	public void SetObstacleDelegate(ATT_Engine.ObstacleDelegate cbk)
	{
		m_onObstacleCbk = cbk;
	}

	public void UpdatePlayerSpeed(float fPlayerSpeed)
	{
		m_fPlayerSpeed = fPlayerSpeed;
	}

	public void UpdatePlayerPosY(float fPlayerPosY)
	{
		m_fPlayerPosY = fPlayerPosY;
	}

	public virtual void UpdateActions(bool bIsOnline)
	{
		UpdateEnemies(bIsOnline, true);

		float fScreenWidth = Tools.GetSuperCameraScreenWidth();
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (m_actionArray[i].IsIdleOver())
			{
				float fX = m_enemyArray[i].GetX();
				if (fX < m_fPlayerPosX + JUMP_MIN_DISTANCE)
				{
					// Passed by the rider: back inside.
					Action(ATT_EnemyActions.ENEMY_ACTION.EA_NONE, i, true);
				}
				else if (fX < fScreenWidth - OUT_OF_SCREEN)
				{
					Action(ATT_EnemyActions.ENEMY_ACTION.EA_JUMP, i, true);
					m_enemyArray[i].StartFall(m_fPlayerPosX, m_fPlayerPosY, -m_fPlayerSpeed);
				}
				else
				{
					m_actionArray[i].RestartIdle();
				}
			}
		}

		ATT_Engine engine = ATT_Engine.Instance;
		engine.ShowHitCursor = !engine.IsDefender() && GetEnemyAt(Tools.GetMousePosition()) >= 0;
	}

	/// <summary>
	/// Animations and falls only, with no enemy hitting the rider.
	/// </summary>
	public void UpdateBasicActions(bool bIsOnline)
	{
		UpdateEnemies(bIsOnline, false);
	}

	// Online, a client gets the places of the jumped enemies from the server.
	private void UpdateEnemies(bool bIsOnline, bool bCheckHits)
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].UpdateActions();

			ATT_Enemy enemy = m_enemyArray[i];
			if (!bIsOnline && enemy.HasJumped() && enemy.IsVisible())
			{
				enemy.SetDeltaSpeedX(-m_fPlayerSpeed);

				// An enemy landing on the rider is an obstacle to jump over.
				if (enemy.UpdateFall() && bCheckHits && !enemy.IsDead() && m_onObstacleCbk != null)
				{
					m_onObstacleCbk(ATT_Obstacle.OBSTACLE_TYPE.OT_COUNT);
				}

				if (enemy.GetX() < -OUT_OF_SCREEN && m_actionArray[i].m_action != ATT_EnemyActions.ENEMY_ACTION.EA_HIT)
				{
					enemy.Disappear(false);
				}
			}
		}
	}

	/// <summary>
	/// Screen place of the enemy that can be shot and is nearest ahead of the rider; zero when
	/// there is none.
	/// </summary>
	public Vector2 GetNearEnemyPos()
	{
		Vector2 v2Pos = Vector2.zero;
		float fBestDist = float.MaxValue;

		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (m_actionArray[i].IsTarget())
			{
				float fDist = m_enemyArray[i].GetX() - m_fPlayerPosX;
				if (fDist >= 0 && fDist < fBestDist)
				{
					fBestDist = fDist;
					v2Pos = new Vector2(m_enemyArray[i].GetX(), m_enemyArray[i].GetY());
				}
			}
		}

		return v2Pos;
	}

	public bool HasJumped(int nId)
	{
		return m_enemyArray[nId].HasJumped();
	}

	public void SetFirstArrowWagon(int nNumWagon)
	{
		m_nFirstArrowWagon = nNumWagon;
	}

	public void SetFirstArrowPlacement(int nNumPlacement)
	{
		m_nFirstArrowPlacement = nNumPlacement;
	}

	/// <summary>
	/// Called when an enemy has gone; the computer defender shows another one.
	/// </summary>
	public virtual void WakeUpAnEnemy()
	{
	}

	/// <summary>
	/// Shows, at the given wagon and placement, the sleeping enemy nearest to fX (the arrow's x).
	/// </summary>
	public void LaunchEnemy(float fX, int nNumWagon, int nNumPlacement)
	{
		int nBest = -1;
		float fBestDist = float.MaxValue;
		float fHalfWidth = Tools.GetSuperCameraScreenWidth() * 0.5f;

		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (m_actionArray[i].IsAsleep())
			{
				float fDist = Mathf.Abs(m_enemyArray[i].GetX() - fHalfWidth - fX);
				if (fDist < fBestDist)
				{
					fBestDist = fDist;
					nBest = i;
				}
			}
		}

		if (nBest >= 0)
		{
			m_enemyArray[nBest].ChangeWagon(nNumWagon, nNumPlacement, true);
			Action(ATT_EnemyActions.ENEMY_ACTION.EA_SHOW, nBest, true);
		}
	}

	/// <summary>
	/// Returns true when the shot hits an enemy, which is then hit.
	/// </summary>
	public bool OnPlayerShoot(Vector2 v2ShootPos)
	{
		int nId = GetEnemyAt(v2ShootPos);
		if (nId < 0)
			return false;

		Action(ATT_EnemyActions.ENEMY_ACTION.EA_HIT, nId, true);
		return true;
	}

	private int GetEnemyAt(Vector2 v2Pos)
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (m_actionArray[i].IsTarget() && m_enemyArray[i].Contains(v2Pos))
				return i;
		}
		return -1;
	}

	public void OnPause()
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].OnPause();
		}
	}

	public void OnResume()
	{
		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			m_actionArray[i].OnResume();
		}
	}

	// Ids coming from the network are checked before use.
	private bool IsValidId(int nId)
	{
		return nId >= 0 && nId < m_actionArray.Length;
	}

	public void Action(ATT_EnemyActions.ENEMY_ACTION action, int nId, bool bIsMyOwnDecision)
	{
		if (IsValidId(nId))
		{
			m_actionArray[nId].Action(action, bIsMyOwnDecision);
		}
	}

	public void SetFixPosX(int nId, float fPosX, float fDeltaSpeedX)
	{
		if (IsValidId(nId))
		{
			m_enemyArray[nId].SetFixPosX(fPosX, fDeltaSpeedX);
		}
	}

	public void SetTransform(int nId, float fPosX, float fPosY, float fScale)
	{
		if (IsValidId(nId))
		{
			m_enemyArray[nId].SetTransform(fPosX, fPosY, fScale);
		}
	}

	public void EnemyDisappear(int nId)
	{
		if (IsValidId(nId))
		{
			m_enemyArray[nId].Disappear(false);
		}
	}
}
