using UnityEngine;

// The help popup with an adviser (GameSetting option TUTO): nChar picks him, 0-2 North, 3-5 South.
public class TutoPopup : HelpPopup
{
	public PackedSprite m_Character;

	public void ShowTuto(bool bShow, SceneFrom Sce, int nChar)
	{
		ShowHide(bShow, Sce);
		if (bShow && m_Character != null)
		{
			m_Character.PlayAnim(nChar);
		}
	}
}
