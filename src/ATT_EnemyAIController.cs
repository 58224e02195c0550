using UnityEngine;

/// <summary>
/// The computer defender: keeps an enemy in sight, showing the sleeping one nearest ahead of the
/// rider whenever none is showing or one has gone.
/// </summary>
public class ATT_EnemyAIController : ATT_EnemyActionsArray
{
	public ATT_EnemyAIController(ATT_Enemy[] enemies, float fPlayerPosX) : base(enemies, fPlayerPosX)
	{
	}

	public override void UpdateActions(bool bIsOnline)
	{
		base.UpdateActions(bIsOnline);

		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			if (m_actionArray[i].IsAwake())
				return;
		}

		WakeUpAnEnemy();
	}

	public override void WakeUpAnEnemy()
	{
		int nBest = -1;
		float fBestX = float.MaxValue;

		for (int i = 0; i < m_actionArray.Length; ++i)
		{
			float fX = m_enemyArray[i].GetX();
			if (m_actionArray[i].IsAsleep() && fX > m_fPlayerPosX + JUMP_MIN_DISTANCE && fX < fBestX)
			{
				fBestX = fX;
				nBest = i;
			}
		}

		if (nBest >= 0)
		{
			Action(ATT_EnemyActions.ENEMY_ACTION.EA_SHOW, nBest, true);
		}
	}
}
