using UnityEngine;

// A prop of the battlefield (house, tree, fence): its sprite and the rect that blocks the units,
// its collider box when it has one, else the whole sprite.
public class Props
{
	public PackedSprite m_Ps;
	public Rect m_RectInfos;

	public Props(PackedSprite Ps)
	{
		m_Ps = Ps;
		Vector3 vPos = Ps.transform.localPosition;
		BoxCollider Box = Ps.GetComponent<BoxCollider>();
		if (Box != null)
		{
			m_RectInfos = new Rect(vPos.x + Box.center.x - Box.size.x / 2, vPos.y + Box.center.y - Box.size.y / 2, Box.size.x, Box.size.y);
		}
		else
		{
			m_RectInfos = new Rect(vPos.x + Ps.TopLeft.x, vPos.y + Ps.BottomRight.y, Ps.width, Ps.height);
		}
	}

	// A target inside the prop is moved onto the prop's nearest edge.
	public MapReactor MoveTo(Vector3 vPos, ref Vector3 vTgt)
	{
		if (!m_RectInfos.Contains(vTgt))
			return MapReactor.MapR_Normal;

		Rect rTgt = new Rect(vTgt.x, vTgt.y, 0, 0);
		PushOut(ref rTgt);
		vTgt.x = rTgt.x;
		vTgt.y = rTgt.y;
		return MapReactor.MapR_Block;
	}

	// A rect overlapping the prop is pushed out by the shortest way, so that it touches the prop's edge.
	public MapReactor RectMoveTo(ref Rect rFinal)
	{
		if (rFinal.xMax <= m_RectInfos.xMin || rFinal.xMin >= m_RectInfos.xMax ||
			rFinal.yMax <= m_RectInfos.yMin || rFinal.yMin >= m_RectInfos.yMax)
			return MapReactor.MapR_Normal;

		PushOut(ref rFinal);
		return MapReactor.MapR_Block;
	}

	private void PushOut(ref Rect r)
	{
		float fLeft = r.xMax - m_RectInfos.xMin;
		float fRight = m_RectInfos.xMax - r.xMin;
		float fDown = r.yMax - m_RectInfos.yMin;
		float fUp = m_RectInfos.yMax - r.yMin;
		float fMin = Mathf.Min(Mathf.Min(fLeft, fRight), Mathf.Min(fDown, fUp));
		if (fMin == fLeft)
			r.x = m_RectInfos.xMin - r.width;
		else if (fMin == fRight)
			r.x = m_RectInfos.xMax;
		else if (fMin == fDown)
			r.y = m_RectInfos.yMin - r.height;
		else
			r.y = m_RectInfos.yMax;
	}
}
