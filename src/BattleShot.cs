using UnityEngine;

// A shot in flight. A bullet hits along its way; a cannon ball flies over everything and hits only
// where it lands: its resistance stays zero (a spent shot, skipped by the resolvers) until then.
public class BattleShot
{
	public const float BULLET_SIZE = 4.0f;
	public const float CANNONBALL_IMPACT = 24.0f;
	public const float CANNONBALL_HEIGHT = 80.0f;
	public const float SHOT_Z = 100.0f;

	public ShotInfo m_Infos;
	public Rect m_Rect;
	public bool m_bIsEnded = false;

	private PackedSprite m_Ps;
	private float m_fStartTime;
	private float m_fImpactResistance;
	private Vector2 m_vPos;

	public BattleShot(ShotInfo Infos, PackedSprite Ps)
	{
		m_Infos = Infos;
		m_Ps = Ps;
		m_fStartTime = Time.time;
		m_vPos = Infos.vStart;
		m_Rect = new Rect(m_vPos.x - BULLET_SIZE / 2, m_vPos.y - BULLET_SIZE / 2, BULLET_SIZE, BULLET_SIZE);
		if (Infos.bIsCannonBall)
		{
			m_fImpactResistance = Infos.fResistance;
			Infos.fResistance = 0.0f;
		}
	}

	public void Update()
	{
		if (m_bIsEnded)
			return;

		float fRatio = Mathf.Clamp01((Time.time - m_fStartTime) / m_Infos.fDuration);
		Vector2 vPos = m_Infos.vStart + (m_Infos.vEnd - m_Infos.vStart) * fRatio;
		float fHeight = 0.0f;
		if (m_Infos.bIsCannonBall)
		{
			fHeight = CANNONBALL_HEIGHT * 4.0f * fRatio * (1.0f - fRatio);
			if (fRatio >= 1.0f)
			{
				m_Rect = new Rect(vPos.x - CANNONBALL_IMPACT / 2, vPos.y - CANNONBALL_IMPACT / 2, CANNONBALL_IMPACT, CANNONBALL_IMPACT);
				m_Infos.fResistance = m_fImpactResistance;
			}
		}
		else
		{
			// The rect spans the whole way of this frame, so a fast bullet cannot jump over a unit.
			m_Rect = new Rect(Mathf.Min(m_vPos.x, vPos.x), vPos.y - BULLET_SIZE / 2, Mathf.Abs(vPos.x - m_vPos.x) + BULLET_SIZE, BULLET_SIZE);
		}
		m_vPos = vPos;
		m_bIsEnded = fRatio >= 1.0f;

		if (m_Ps != null)
		{
			m_Ps.transform.localPosition = new Vector3(vPos.x, vPos.y + fHeight, SHOT_Z);
		}
	}

	// Moves the start time past a pause that began at fPauseTime.
	public void UpdateStartTime(float fPauseTime)
	{
		m_fStartTime += Time.time - fPauseTime;
	}

	public void SetParent(GameObject Parent)
	{
		if (m_Ps != null)
		{
			Vector3 vScale = m_Ps.transform.localScale;
			m_Ps.transform.parent = Parent.transform;
			m_Ps.transform.localScale = vScale;
			m_Ps.transform.localPosition = new Vector3(m_vPos.x, m_vPos.y, SHOT_Z);
		}
	}

	public void Destroy()
	{
		if (m_Ps != null)
		{
			Object.Destroy(m_Ps.gameObject);
			m_Ps = null;
		}
	}
}
