/*
 * Moves a horse sprite along x each frame until the battlefield's river check reports it dead,
 * when the field takes it as a fall, or until it runs 100 units past the map's edge, when it is
 * destroyed.
 */
using UnityEngine;

// The horse of a fallen cavalryman: it runs on the way its rider charged, out of the field or into
// the river.
public class Horse : MonoBehaviour
{
	private BattleField m_Map;
	private float m_fSpeed;
	private float m_fDir;

	public void SetInfos(Vector3 vScale, BattleField map, Vector3 vPos, bool bIsLeftSide, float fSpeed)
	{
		m_Map = map;
		m_fSpeed = fSpeed;
		// A left-side horse runs toward +x, a right-side horse toward -x.
		m_fDir = bIsLeftSide ? 1.0f : -1.0f;
		transform.localScale = Vector3.Scale(transform.localScale, vScale) * GameSingleton.Instance.gameConfig.BattleScale;
		transform.localPosition = vPos;
		PackedSprite Ps = GetComponent<PackedSprite>();
		if (Ps != null)
		{
			Ps.PlayAnim((int)UNIT_ANIM.Anim_RunLeft);
		}
	}

	void Update()
	{
		if (m_Map == null || BattleSingleton.Instance.m_bPause)
			return;

		Vector3 vPos = transform.localPosition;
		vPos.x += m_fDir * m_fSpeed * Time.deltaTime;
		transform.localPosition = vPos;

		PackedSprite Ps = GetComponent<PackedSprite>();
		// The river is tested at the sprite's feet, its position shifted by the BottomRight.y
		// offset.
		Vector2 vLeg = new Vector2(vPos.x, vPos.y + (Ps != null ? Ps.BottomRight.y : 0));
		if (Ps != null && m_Map.ResolveTheRiver(ref vLeg, false) == MapReactor.MapR_Dead)
		{
			BattleField Map = m_Map;
			// Clearing m_Map first stops every later Update; if SetFall returns false the horse
			// stays, frozen.
			m_Map = null;
			if (Map.SetFall(Ps))
				Destroy(gameObject);
		}
		else if (Mathf.Abs(vPos.x) > Regiment.GetMapMaxX() + 100)
		{
			Destroy(gameObject);
		}
	}
}
