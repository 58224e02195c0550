using UnityEngine;

/// <summary>
/// The fort attacker. Each action plays the animation of its name; the server sends it on to the
/// client, which only plays what it gets.
/// </summary>
public class CAP_Player : Player
{
	public void Init(int nHeartLifeCount)
	{
		m_sprites = GetComponent<SuperSprite>();
		m_nHeartLifeCount = nHeartLifeCount;

		UpdateShootDelayWithBonus(CAP_Engine.Instance.Params.m_fPlayerShootDelay);
		m_fLastShootTime = Time.time - m_fShootDelay;

		Play(CapPlayerAction.Idle);
	}

	public void Destroy()
	{
		m_sprites = null;
	}

	public bool CanShoot()
	{
		return Time.time >= m_fLastShootTime + m_fShootDelay;
	}

	public void LoseHeartLife()
	{
		if (m_nHeartLifeCount > 0)
		{
			m_nHeartLifeCount--;
		}
	}

	public void Play(CapPlayerAction action)
	{
		if (action == CapPlayerAction.Shoot)
		{
			m_fLastShootTime = Time.time;
		}

		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			m_sprites.PlayAnim(action.ToString());
		}

		CAP_Engine cap = CAP_Engine.Instance;
		if (cap.m_NetBehavior == NetworkBehavior.Server)
		{
			cap.m_NetInterface.SetClientPlayerAction(action, true);
		}
	}
}
