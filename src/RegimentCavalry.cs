using UnityEngine;

// The cavalry: it charges through the enemy, sabres out; off the charge it rides at 70% speed.
public class RegimentCavalry : RegimentInfantry
{
	// 0: battle order, 1: a file to cross a bridge.
	private static readonly RegFormation[] FORMATION_ARRAY = { new RegFormation(3, 3, 40, 40), new RegFormation(9, 1, 36, 0) };

	public RegimentCavalry() : base(UNIT_TYPE.UType_Cavalry, FORMATION_ARRAY, 3)
	{
	}

	protected override PackedSprite GetUnitPrefab(BattleAssetHolder Holder)
	{
		return m_Army.GetArmySide() == ARMY_SIDE.AS_North ? Holder.NorthCavPrefab : Holder.SouthCavPrefab;
	}

	public override float GetUnitSpeed()
	{
		return m_MoveMode == RegMoveMode.Move_Charge ? m_UnitInfo.fUnitSpeed : m_UnitInfo.fUnitSpeed * 0.7f;
	}
}
