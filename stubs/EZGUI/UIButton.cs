// Replacement for the sprite/GUI plugin: the button, whose state shows how it is touched.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }
	CONTROL_STATE m_State;
	bool m_bTapped;

	public CONTROL_STATE controlState { get { return m_State; } }
	public void SetControlState(CONTROL_STATE s) { m_State = s; }
	public override bool controlIsEnabled
	{
		get { return base.controlIsEnabled; }
		set { base.controlIsEnabled = value; SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
	}
	protected override bool IsPressable() { return base.IsPressable() && m_State != CONTROL_STATE.DISABLED; }

	// A tap holds the button ACTIVE through the next frame's updates.
	protected override void Tap()
	{
		SetControlState(CONTROL_STATE.ACTIVE);
		m_bTapped = true;
		base.Tap();
	}

	void LateUpdate()
	{
		if (m_bTapped)
		{
			m_bTapped = false;
			if (m_State == CONTROL_STATE.ACTIVE)
				SetControlState(CONTROL_STATE.NORMAL);
		}
	}
}

public class UIActionBtn : UIButton { }

public class UIBtnLoadScene : UIButton
{
	public string scene = "";

	protected override void Tap()
	{
		base.Tap();
		Application.LoadLevel(scene);
	}
}

public class UIBtnChangePanel : UIButton
{
	public string panel = "";

	protected override void Tap()
	{
		base.Tap();
		UIPanelManager.instance.BringIn(panel, UIPanelManager.MENU_DIRECTION.Forwards);
	}
}
