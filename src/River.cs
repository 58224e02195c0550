/*
 * Tests whether a 2D position lies on the river by reading a mask texture placed over a rectangle:
 * only exactly black texels count as river, and after Destroy every check returns false.
 */
using UnityEngine;

public class River : MonoBehaviour
{
	public Texture2D	m_TextureMask;
	public Rect			m_TextureRect;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Destroy()
	{
		m_TextureMask = null;
	}

	public bool IsInRiver( Vector2 vPos )
	{
		// Pulls y just inside the band from -height/2 to height/2; with a height of 100, a y of 70
		// becomes 49.
		if ( vPos.y >= m_TextureRect.height/2 )
		{
			vPos.y = m_TextureRect.height/2 - 1;
		}
		if ( vPos.y <= -m_TextureRect.height/2 )
		{
			vPos.y = -m_TextureRect.height/2 + 1;
		}
		if ( m_TextureRect.Contains( vPos ) )
		{
			int x = (int)(vPos.x - m_TextureRect.x);
			int y = (int)(vPos.y - m_TextureRect.y);
			if ( m_TextureMask != null )
			{
				return m_TextureMask.GetPixel(x,y) == Color.black;
			}
		}
		return false;
	}
}
