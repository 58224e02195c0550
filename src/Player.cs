/*
 * Wraps the player's sprite animation queries, heart-life count and shooting cooldown, and shifts
 * the last shot time forward on resume so a pause does not count toward the cooldown.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    protected SuperSprite m_sprites;

	protected int m_nHeartLifeCount;

	protected float m_fLastShootTime;
	protected float m_fShootDelay;
	protected int m_nShootBonus;
	
	public bool IsAnimating()
	{
		if (m_sprites != null)
			return m_sprites.IsAnimating();
		
		return false;
	}
	
	/// <summary>
	/// Returns the current frame position divided by frame count, so position 3 of 12 gives 0.25.
	/// It returns 1 once the animation has stopped, and 0 when there is no sprite, no animation, or
	/// the current sprite is not a PackedSprite.
	/// </summary>
	public float GetAnimationRatio()
	{
		if (m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			PackedSprite spr = m_sprites.CurrentSprite as PackedSprite;
			if (spr != null)
			{
				if (spr.IsAnimating())
					return (float)spr.GetCurAnim().GetCurPosition() / spr.GetCurAnim().GetFrameCount();
				else
					return 1.0f;
			}
		}
		
		return 0.0f;	
	}
	
	/// <summary>
	/// Returns -1 when there is no sprite or no current animation.
	/// </summary>
	public int GetAnimationIndex()
	{
		if (m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			SuperSpriteAnim curAnim = m_sprites.GetCurAnim();
			if (curAnim != null)
				return curAnim.GetCurAnim();
		}
		
		return -1;
	}
	
	public string GetAnimationName()
	{
		if (m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			SuperSpriteAnim curAnim = m_sprites.GetCurAnim();
			if (curAnim != null)
				return curAnim.spriteAnims[curAnim.GetCurAnim()].animName;
		}
		
		return string.Empty;
	}

	public int GetHeartLifeCount()
	{
		return m_nHeartLifeCount;
	}
	
	public void SetHeartLifeCount(int nCount)
	{
		m_nHeartLifeCount = nCount;
	}

	#region Pause / Resume
	
	public void OnPause()
	{
		if (m_sprites != null)
			m_sprites.PauseAnim();
	}
	public void OnResume()
	{
		if (m_sprites != null)
			m_sprites.UnpauseAnim();

		float fPauseTime = Engine.Instance.GetPauseTime();
		// Moving the last shot time forward by the pause time keeps the cooldown from elapsing
		// while the game is paused.
		m_fLastShootTime += fPauseTime;
	}

	#endregion
	#region Shoot cooldown
	
	/// <summary>
	/// Each bonus takes 0.1 off the delay; for example, an initial 0.6 with 2 bonuses gives 0.4.
	/// </summary>
	public void UpdateShootDelayWithBonus(float fInitialShootDelay)
	{
		m_fShootDelay = fInitialShootDelay;
		m_fShootDelay -= 0.1f * m_nShootBonus;
	}
	
	public void SetShootBonusCount(int nCount)
	{		
		// Applies only the change in bonus count: going from 2 to 3 removes another 0.1, and going
		// from 3 to 1 adds 0.2 back.
		m_fShootDelay -= (nCount - m_nShootBonus) * 0.1f;
		m_nShootBonus = nCount;
	}
	
	#endregion
}
