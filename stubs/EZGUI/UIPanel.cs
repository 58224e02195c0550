// Replacement for the sprite/GUI plugin: a panel that is brought in (shown) or dismissed (hidden)
// with its children; what the game has shown or hidden inside it stays as the game set it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	EZTransition[] m_Transitions;

	public void BringIn()
	{
		gameObject.active = true;
		gameObject.SetHidden(false);
	}
	public void Dismiss() { gameObject.SetHidden(true); }

	// Transitions are kept for their settings only; a panel shows or hides at once.
	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		if (m_Transitions == null)
			m_Transitions = new[] { new EZTransition(), new EZTransition(), new EZTransition(), new EZTransition() };
		return m_Transitions[(int)mode];
	}
}

public class EZTransition
{
	public AnimParams[] animParams = { new AnimParams() };
}

public class AnimParams
{
	public Vector3 vec;
}
