/*
 * Scrolls a sprite's texture window over time: each frame adds elapsed time and moves either one
 * UV clip's start or the sprite's lower-left pixel by m_v2OffsetBySecond times that time, counted
 * from base offsets captured by ResetAccumulatedTime, which Start calls.
 */
using UnityEngine;

public class AnimateBkg : MonoBehaviour
{
	public Sprite m_sprite;
	private float m_fInitialOffsetX;
	private float m_fInitialOffsetY;
	public Vector2 m_v2OffsetBySecond = Vector2.zero;
	public int m_nNumClipToAnim = -1;
	private float m_fAccumulatedTime;

	// Use this for initialization
	void Start ()
	{
		ResetAccumulatedTime();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_sprite != null && m_v2OffsetBySecond != Vector2.zero)
		{
			m_fAccumulatedTime += Time.deltaTime;
			// A non-negative clip index selects the clip branch; an index past the clip count
			// moves nothing, though time keeps accumulating.
			if (m_nNumClipToAnim >= 0 && m_sprite.animations.Length > 0)
			{
				if (m_nNumClipToAnim < m_sprite.animations[0].clips.Length)
				{
					UVAnimation_Auto clip = m_sprite.animations[0].clips[m_nNumClipToAnim];
					if (clip != null)
					{
						float fNewX = m_sprite.lowerLeftPixel.x;
						float fNewY = m_sprite.lowerLeftPixel.y;
						
						if (m_v2OffsetBySecond.x != 0.0f)
						{
							fNewX = m_fInitialOffsetX + (m_v2OffsetBySecond.x*m_fAccumulatedTime);
						}
						
						if (m_v2OffsetBySecond.y != 0.0f)
						{
							fNewY = m_fInitialOffsetY + (m_v2OffsetBySecond.y*m_fAccumulatedTime);
						}
						clip.start.x = fNewX;
						clip.start.y = fNewY;
						m_sprite.animations[0].BuildUVAnim(m_sprite);
					}
				}
			}
			else
			{
				float fNewX = m_sprite.lowerLeftPixel.x;
				float fNewY = m_sprite.lowerLeftPixel.y;
				
				if (m_v2OffsetBySecond.x != 0.0f)
				{
					fNewX = m_fInitialOffsetX + (m_v2OffsetBySecond.x*m_fAccumulatedTime);
				}
				
				if (m_v2OffsetBySecond.y != 0.0f)
				{
					fNewY = m_fInitialOffsetY + (m_v2OffsetBySecond.y*m_fAccumulatedTime);
				}
				
				// Coordinates are floored: base 10 at 4 per second after 0.6 s gives 12.4, set as
				// 12.
				m_sprite.SetLowerLeftPixel(Mathf.FloorToInt(fNewX),Mathf.FloorToInt(fNewY));
			}
		}
	}

	public void ResetAccumulatedTime()
	{
		if (m_sprite != null)
		{
			m_fInitialOffsetX = m_sprite.lowerLeftPixel.x;
			m_fInitialOffsetY = m_sprite.lowerLeftPixel.y;
		}
		m_fAccumulatedTime = 0.0f;
	}
}
