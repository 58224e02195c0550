// Replacement for the sprite/GUI plugin: root of every sprite, holding its size, colour, UVs and offset.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;
	public Vector3 offset;
	Rect m_UVs = new Rect(0f, 0f, 1f, 1f);

	// Edges around the centre anchor, shifted by the offset.
	public Vector2 TopLeft { get { return new Vector2(offset.x - width * 0.5f, offset.y + height * 0.5f); } }
	public Vector2 BottomRight { get { return new Vector2(offset.x + width * 0.5f, offset.y - height * 0.5f); } }

	public void SetSize(float w, float h) { width = w; height = h; }
	public void SetColor(Color c) { color = c; }
	public void SetUVs(Rect uvs) { m_UVs = uvs; }
	public Rect GetUVs() { return m_UVs; }
	// Sizes are not derived from screen pixels here, so a camera change alters nothing.
	public void SetCamera() { }
	public void SetCamera(Camera c) { }
}
