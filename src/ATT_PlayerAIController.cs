using UnityEngine;

/// <summary>
/// The computer rider: jumps rocks, cracks and landing enemies and bends under trees once they come
/// within its jump range, and shoots the nearest enemy within its shoot range, at its shoot delay
/// plus a random part.
/// </summary>
public class ATT_PlayerAIController : ATT_PlayerActions
{
	private const float LANDING_HEIGHT = 100.0f;

	private float m_fObstaclePosX = -1.0f;
	private ATT_Obstacle.OBSTACLE_TYPE m_obstacleType = ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0;
	private Vector2 m_v2EnemyPos = Vector2.zero;
	private float m_fNextShootTime = 0.0f;

	public ATT_PlayerAIController(ATT_Player player) : base(player)
	{
	}

	public override void SetObstaclePosX(float fPosX)
	{
		m_fObstaclePosX = fPosX;
	}

	public override void SetObstacleType(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		m_obstacleType = type;
	}

	public override void SetEnemyPos(Vector2 v2Pos)
	{
		m_v2EnemyPos = v2Pos;
	}

	public override void UpdateActions()
	{
		base.UpdateActions();

		ATT_Engine engine = ATT_Engine.Instance;
		ATT_Params p = engine.Params;

		// The last obstacle seen stays known after it has gone by, so only one still ahead counts.
		float fCollisionX = m_player.GetCollisionX();
		float fDist = m_fObstaclePosX - fCollisionX;
		bool bObstacleNear = fDist > 0 && fDist < p.m_fAiJumpRange;
		bool bIsTree = m_obstacleType >= ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0 && m_obstacleType <= ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2;

		// An enemy come down almost to the rider's height is about to land on his path.
		float fEnemyDist = m_v2EnemyPos.x - fCollisionX;
		bool bEnemyLanding = m_v2EnemyPos != Vector2.zero && m_v2EnemyPos.y < m_player.GetY() + LANDING_HEIGHT && fEnemyDist >= 0 && fEnemyDist < p.m_fAiJumpRange;

		if (!IsJumping() && ((bObstacleNear && !bIsTree) || bEnemyLanding))
		{
			Action(PLAYER_ACTION.PA_JUMP);
		}
		else if (bObstacleNear && bIsTree)
		{
			Action(PLAYER_ACTION.PA_BEND_DOWN);
		}
		else if (IsBendingDown())
		{
			Action(PLAYER_ACTION.PA_GET_UP);
		}

		// A shot would end a bend or a jump, so none is fired during them.
		if (m_v2EnemyPos != Vector2.zero && !IsJumping() && !IsBendingDown() && !IsGettingUp() && Time.time > m_fNextShootTime
			&& Mathf.Abs(m_v2EnemyPos.x - m_player.GetX()) < p.m_fAiShootRange && engine.GetBulletCount() > 0)
		{
			if (Action(PLAYER_ACTION.PA_SHOOT))
			{
				m_v2ShootPos = m_v2EnemyPos;
				m_fNextShootTime = Time.time + p.m_fAiShootDelay + Random.Range(0.0f, p.m_fAiShootRandom);
			}
		}
	}
}
