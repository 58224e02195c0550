using UnityEngine;

/// <summary>
/// The human defender: a click on an arrow over a place of a wagon shows an enemy there. The
/// arrows in sight stand for the places in order, from the first arrow's wagon and placement.
/// </summary>
public class ATT_EnemyHumanController : ATT_EnemyActionsArray
{
	private GameObject[] m_arrowArray = null;
	private bool m_bUseMouse = false;

	/// <summary>
	/// arrows is null on the machine of the attacker.
	/// </summary>
	public ATT_EnemyHumanController(ATT_Enemy[] enemies, float fPlayerPosX, GameObject[] arrows, bool bUseMouse) : base(enemies, fPlayerPosX)
	{
		m_arrowArray = arrows;
		m_bUseMouse = bUseMouse;
	}

	public override void UpdateActions(bool bIsOnline)
	{
		base.UpdateActions(bIsOnline);

		UpdateArrows();
	}

	/// <summary>
	/// A client sends the launch to the server, which shows the enemy.
	/// </summary>
	public void UpdateArrows()
	{
		ATT_Engine engine = ATT_Engine.Instance;
		if (m_arrowArray == null || !m_bUseMouse || engine.m_bIsPressToClosePopup || !Input.GetMouseButtonDown(0))
			return;

		Vector3 vMousePos = Tools.GetMousePosition();
		int nNumWagon = m_nFirstArrowWagon;
		int nNumPlacement = m_nFirstArrowPlacement;

		for (int i = 0; i < m_arrowArray.Length && engine.GetWagon(nNumWagon) != null; ++i)
		{
			GameObject arrow = m_arrowArray[i];
			if (arrow.active && IsArrowTouched(arrow, vMousePos))
			{
				float fX = arrow.transform.localPosition.x;
				engine.UseArrow(nNumWagon, nNumPlacement);

				if (engine.m_NetBehavior == NetworkBehavior.Client)
				{
					engine.m_NetInterface.LaunchEnemy(fX, nNumWagon, nNumPlacement);
				}
				else
				{
					LaunchEnemy(fX, nNumWagon, nNumPlacement);
				}

				engine.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_ARROW);
				return;
			}

			// Next place, skipping wagons without any.
			++nNumPlacement;
			while (engine.GetWagon(nNumWagon) != null && nNumPlacement >= Mathf.Min(engine.GetWagon(nNumWagon).GetWindowCount(), ATT_Engine.m_nEnemyByWagonMax))
			{
				++nNumWagon;
				nNumPlacement = 0;
			}
		}
	}

	// The arrow is centred on its place; its size is the sprite's, scaled.
	private bool IsArrowTouched(GameObject arrow, Vector3 vMousePos)
	{
		PackedSprite sprite = arrow.GetComponent<PackedSprite>();
		if (sprite == null)
			return false;

		float fX = arrow.transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
		float fY = arrow.transform.localPosition.y + Tools.GetSuperCameraScreenHeight() * 0.5f;
		float fHalfWidth = sprite.width * arrow.transform.localScale.x * 0.5f;
		float fHalfHeight = sprite.height * arrow.transform.localScale.y * 0.5f;

		return Mathf.Abs(vMousePos.x - fX) <= fHalfWidth && Mathf.Abs(vMousePos.y - fY) <= fHalfHeight;
	}
}
