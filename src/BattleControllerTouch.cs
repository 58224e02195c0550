using UnityEngine;

// The controller of a player's side on the touch pad: a tap on one of its regiments selects it, then
// a tap on an enemy regiment sends it to attack, a tap elsewhere sends it there. The pad's retreat
// button retreats the army.
public class BattleControllerTouch : BattleController
{
	public bool m_bRetreatPress = false;
	protected Regiment m_SelectedReg = null;

	public BattleControllerTouch(GameObject TouchPad, int nDifficulty) : base(nDifficulty)
	{
		Transform Btn = TouchPad != null ? TouchPad.transform.Find("Tact_RetreatButton") : null;
		UIActionBtn RetreatButton = Btn != null ? Btn.GetComponent<UIActionBtn>() : null;
		if (RetreatButton != null)
		{
			RetreatButton.SetValueChangedDelegate(OnRetreatPress);
		}
	}

	public void OnRetreatPress(IUIObject obj)
	{
		m_bRetreatPress = true;
	}

	// The field position of a new tap this frame, if any.
	protected virtual bool GetTouch(ref Vector3 vPos)
	{
		if (!Input.GetMouseButtonDown(0))
			return false;
		vPos = (Vector3)Tools.GetTouchPosition(Input.mousePosition, true);
		return true;
	}

	public override void Update(Army pArmy, Army pOpponent, BattleField map)
	{
		// A retreat asked for during the entry waits for its end.
		if (m_bRetreatPress && m_bAllowRetreat)
		{
			m_bRetreatPress = false;
			pArmy.Retreat();
			return;
		}
		if (m_SelectedReg != null && pArmy.GetRegiment(m_SelectedReg.m_UType) != m_SelectedReg)
		{
			m_SelectedReg = null;
		}

		Vector3 vTouch = Vector3.zero;
		if (GetTouch(ref vTouch))
		{
			OnTouch(pArmy, pOpponent, vTouch);
		}
		// Only the player's orders are carried out: an idle regiment stays where it is.
		for (int i = 0; i < m_RegStratInfos.Length; ++i)
		{
			if (m_RegStratInfos[i].m_StratMove != RegStrategieMove.RSMove_None)
			{
				UpdateForTypeWithoutMoveRoot(pArmy, pOpponent, m_RegStratInfos[i].m_ThisTroup, map);
			}
		}
	}

	private void OnTouch(Army pArmy, Army pOpponent, Vector2 vPos)
	{
		for (int i = 0; i < (int)UNIT_TYPE.UType_Count; ++i)
		{
			Regiment Reg = pArmy.GetRegiment((UNIT_TYPE)i);
			if (Reg != null && Reg.IsSelected(vPos))
			{
				if (m_SelectedReg != null)
				{
					m_SelectedReg.SetSelected(false, false);
				}
				m_SelectedReg = Reg;
				Reg.SetSelected(true);
				pArmy.SetHudRegimentType(Reg.m_UType);
				return;
			}
		}
		if (m_SelectedReg == null)
			return;

		RegStrategieInfo info = m_RegStratInfos[(int)m_SelectedReg.m_UType];
		for (int i = 0; i < (int)UNIT_TYPE.UType_Count; ++i)
		{
			Regiment Other = pOpponent.GetRegiment((UNIT_TYPE)i);
			if (Other != null && Other.IsSelected(vPos))
			{
				m_SelectedReg.SetEnnemyTargetPosition(vPos, Other);
				info.m_TargetTroup = Other.m_UType;
				info.m_StratMove = RegStrategieMove.RSMove_Unit;
				return;
			}
		}
		m_SelectedReg.SetTargetPosition(vPos);
		info.m_StratMove = RegStrategieMove.RSMove_Pos;
	}
}
