using UnityEngine;

// The camp of an army and the side of the field it enters from.
public class TeamInfos
{
	public ARMY_SIDE m_ArmySide;
	public BATTLE_SIDE m_BattleSide;

	public TeamInfos(ARMY_SIDE As, BATTLE_SIDE Bs)
	{
		m_ArmySide = As;
		m_BattleSide = Bs;
	}
}
