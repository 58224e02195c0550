using UnityEngine;

/// <summary>
/// A rock, crack or tree on the rider's path. It waits a random time between the obstacle times of
/// the params, is launched ahead of the rider with a warning, scrolls with the ground and is checked
/// once when it reaches the rider. OT_COUNT stands for an enemy that jumped on the path.
/// </summary>
public class ATT_Obstacle : MonoBehaviour
{
	public enum OBSTACLE_TYPE : int
	{
		OT_ROCK_0 = 0,
		OT_ROCK_1,
		OT_ROCK_2,
		OT_CRACK_0,
		OT_TREE_0,
		OT_TREE_1,
		OT_TREE_2,
		OT_COUNT
	}

	// Time from the launch to the rider: the warning shows from 1 s to 2.25 s after the launch.
	private const float ARRIVAL_TIME = 2.25f;
	private const float OUT_OF_SCREEN = 150.0f;

	// Obstacles launched and not yet come to the rider.
	private static int s_nAheadCount = 0;

	private PackedSprite m_sprite = null;
	private OBSTACLE_TYPE m_type = OBSTACLE_TYPE.OT_ROCK_0;
	private bool m_bIsActivated = false;
	private bool m_bIsAhead = false;

	private float m_fPlayerPosX = 0.0f;
	private ATT_Engine.ObstacleDelegate m_onObstacleCbk = null;

	private ATT_Engine m_engine = null;
	private int m_nId = -1;

	private Vector3 m_v3DefaultPos = Vector3.zero;
	private float m_fInitialPosX = 0.0f;
	private float m_fInitialTime = 0.0f;

	private float m_fWaitTime = 0.0f;
	private float m_fNextDelay = 0.0f;

	/// <summary>
	/// cbk is null where the hits are decided by the other machine.
	/// </summary>
	public void Init(float fPlayerPosX, ATT_Engine.ObstacleDelegate cbk)
	{
		m_sprite = GetComponent<PackedSprite>();
		m_fPlayerPosX = fPlayerPosX;
		m_onObstacleCbk = cbk;
		m_v3DefaultPos = transform.localPosition;

		s_nAheadCount = 0;
		ChooseNextDelay();

		gameObject.SetActiveRecursively(false);
	}

	public void SetNetworkInfos(ATT_Engine engine, int nId)
	{
		m_engine = engine;
		m_nId = nId;
	}

	/// <summary>
	/// bCanSpawn: obstacles may be launched and checked. bCheckPos: a new one waits until no
	/// other is still ahead of the rider.
	/// </summary>
	public void UpdateObstacle(bool bCanSpawn, float fPlayerSpeed, bool bCheckPos)
	{
		if (m_bIsActivated)
		{
			SetX(m_fInitialPosX - fPlayerSpeed * (Time.time - m_fInitialTime));

			if (m_bIsAhead && GetX() < m_fPlayerPosX)
			{
				SetAhead(false);

				if (bCanSpawn && m_onObstacleCbk != null)
				{
					m_onObstacleCbk(m_type);
				}
			}

			if (m_engine.m_NetBehavior == NetworkBehavior.Server)
			{
				m_engine.m_NetInterface.UpdateObstaclePos(m_nId, transform.localPosition);
			}

			if (GetX() < -OUT_OF_SCREEN)
			{
				m_bIsActivated = false;
				gameObject.SetActiveRecursively(false);
			}
		}
		else if (bCanSpawn)
		{
			m_fWaitTime += Time.deltaTime;

			if (m_fWaitTime > m_fNextDelay && (!bCheckPos || s_nAheadCount == 0))
			{
				float fPosX = Mathf.Max(Tools.GetSuperCameraScreenWidth() + OUT_OF_SCREEN, m_fPlayerPosX + fPlayerSpeed * ARRIVAL_TIME);
				Launch((OBSTACLE_TYPE)Random.Range(0, (int)OBSTACLE_TYPE.OT_COUNT), fPosX, false);
			}
		}
	}

	/// <summary>
	/// fPosX in screen units; bFromNet for a launch the server sent, which is not sent back.
	/// </summary>
	public void Launch(OBSTACLE_TYPE type, float fPosX, bool bFromNet)
	{
		m_type = type;
		m_bIsActivated = true;
		SetAhead(true);

		m_fWaitTime = 0.0f;
		ChooseNextDelay();

		gameObject.SetActiveRecursively(true);
		if (m_sprite != null)
		{
			m_sprite.PlayAnim(type.ToString());
		}

		Vector3 v3Offset = m_engine.GetObstacleOffset(type);
		transform.localPosition = new Vector3(0.0f, m_v3DefaultPos.y + v3Offset.y, m_v3DefaultPos.z + v3Offset.z);
		SetX(fPosX + v3Offset.x);
		FixInitialPosX();

		m_engine.ActiveWarning(type);

		if (!bFromNet && m_engine.m_NetBehavior == NetworkBehavior.Server)
		{
			m_engine.m_NetInterface.LaunchObstacle(m_nId, (int)type, fPosX);
		}
	}

	/// <summary>
	/// Restarts the scrolling from where the obstacle stands, for a change of speed.
	/// </summary>
	public void FixInitialPosX()
	{
		m_fInitialPosX = GetX();
		m_fInitialTime = Time.time;
	}

	public bool IsActivated()
	{
		return m_bIsActivated;
	}

	public float GetX()
	{
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
	}

	public OBSTACLE_TYPE GetObstacleType()
	{
		return m_type;
	}

	private void SetX(float fPosX)
	{
		Vector3 pos = transform.localPosition;
		pos.x = fPosX - Tools.GetSuperCameraScreenWidth() * 0.5f;
		transform.localPosition = pos;
	}

	private void SetAhead(bool bAhead)
	{
		if (bAhead != m_bIsAhead)
		{
			s_nAheadCount += bAhead ? 1 : -1;
			m_bIsAhead = bAhead;
		}
	}

	private void ChooseNextDelay()
	{
		ATT_Params p = ATT_Engine.Instance.Params;
		m_fNextDelay = Random.Range(p.m_fObstacleMinTime, p.m_fObstacleMaxTime);
	}
}
