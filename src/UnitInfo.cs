using UnityEngine;

// The battle figures of one unit type (GameConfig.UnitInfoArray, indexed by UNIT_TYPE).
[System.Serializable]
public class UnitInfo
{
	public float fUnitSpeed;
	public float fFireRange;
	public float fFireRate;
	public float fFireSpeed;
	public Vector2 vFireOffset;

	// A regiment's own copy, which ApplyBattleSpeed may change.
	public UnitInfo Clone()
	{
		return (UnitInfo)MemberwiseClone();
	}
}
