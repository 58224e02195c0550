using UnityEngine;

// The controller of a side the AI plays.
public class BattleControllerIA : BattleController
{
	public BattleControllerIA(int nDifficulty) : base(nDifficulty)
	{
	}

	public override void Update(Army pArmy, Army pOpponent, BattleField map)
	{
		UpdateIA(pArmy, pOpponent, map);
	}
}
