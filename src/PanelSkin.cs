using UnityEngine;

/// <summary>
/// The frame of a popup: a background stretched to the panel size and four corner pieces (top-left,
/// top-right, bottom-left, bottom-right) put at its corners by Skin.
/// </summary>
public class PanelSkin : MonoBehaviour
{
	public Vector3 m_v3Size = new Vector3(512.0f, 256.0f, 1.0f);
	public Vector2 m_v2CornerSize = new Vector2(32.0f, 32.0f);
	public SpriteRoot m_Background;
	public SpriteRoot[] m_CornerArray = new SpriteRoot[0];
	public Camera RenderCamera;

	public Vector3 GetSize()
	{
		return m_v3Size;
	}

	public void SetSize(Vector3 v3Size)
	{
		m_v3Size = v3Size;
	}

	public Vector2 GetCornerSize()
	{
		return m_v2CornerSize;
	}

	public void Skin()
	{
		if (m_Background != null)
		{
			m_Background.SetSize(m_v3Size.x, m_v3Size.y);
			m_Background.SetCamera(RenderCamera);
		}
		float fX = (m_v3Size.x - m_v2CornerSize.x) * 0.5f;
		float fY = (m_v3Size.y - m_v2CornerSize.y) * 0.5f;
		for (int i = 0; i < m_CornerArray.Length && i < 4; i++)
		{
			m_CornerArray[i].transform.localPosition = new Vector3((i % 2 == 0) ? -fX : fX, (i < 2) ? fY : -fY, -1.0f);
			m_CornerArray[i].SetCamera(RenderCamera);
		}
	}
}
