using UnityEngine;

/// <summary>
/// Base of the mini-games' enemies: its sprite, id and dead flag, its screen position (origin at
/// the bottom left, as the mouse reports it) and the animation helpers, as Player has them.
/// </summary>
public class Enemy : MonoBehaviour
{
	protected SuperSprite m_sprites;

	protected int m_nId = -1;
	protected bool m_bIsDead = false;

	public int GetID()
	{
		return m_nId;
	}

	public void SetId(int nId)
	{
		m_nId = nId;
	}

	public bool IsDead()
	{
		return m_bIsDead;
	}

	/// <summary>
	/// A hidden enemy is an inactive object; SetActiveRecursively(true) shows it again.
	/// </summary>
	public bool IsVisible()
	{
		return gameObject.active;
	}

	/// <summary>
	/// Hides the enemy. bDecrement tells whether it leaves the enemy count; the base ignores it.
	/// </summary>
	public virtual void Disappear(bool bDecrement)
	{
		gameObject.SetActiveRecursively(false);
	}

	public float GetX()
	{
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
	}

	public float GetY()
	{
		return transform.localPosition.y + Tools.GetSuperCameraScreenHeight() * 0.5f;
	}

	public float GetScale()
	{
		return transform.localScale.x;
	}

	public bool IsAnimating()
	{
		if (m_sprites != null)
			return m_sprites.IsAnimating();

		return false;
	}

	/// <summary>
	/// Fraction of the current animation played, 0 to 1; 1 once it has stopped, 0 without sprite.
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

	public string GetAnimationName()
	{
		if (m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			SuperSpriteAnim curAnim = m_sprites.GetCurAnim();
			return curAnim.spriteAnims[curAnim.GetCurAnim()].animName;
		}

		return string.Empty;
	}

	public void OnPause()
	{
		if (m_sprites != null)
			m_sprites.PauseAnim();
	}

	public void OnResume()
	{
		if (m_sprites != null)
			m_sprites.UnpauseAnim();
	}
}
