using UnityEngine;

/// <summary>
/// A place of the fort where enemies queue, one behind the other. Its position is in screen units
/// (origin at the bottom left), as the enemies read it.
/// </summary>
public class CAP_HidingPlace : MonoBehaviour
{
	// The enemies standing here, the dead one at the front included until it has gone.
	public int m_nEnemyCount = 0;

	public Vector3 m_v3Offset = Vector3.zero;

	// 0 lets the enemies be scaled by their height on the screen.
	public float m_fScale = 0.0f;

	public float GetX()
	{
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
	}

	public float GetY()
	{
		return transform.localPosition.y + Tools.GetSuperCameraScreenHeight() * 0.5f;
	}

	public float GetZ()
	{
		return transform.localPosition.z;
	}
}
