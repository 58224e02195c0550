// The notices the campaign map shows between phases (TransitionPopup.SetTransitionText).

public enum TransitionType
{
	Trans_Battle,
	Trans_BattleLose,
	Trans_BattleWin,
	Trans_FortAttack,
	Trans_FortLose,
	Trans_FortWin,
	Trans_Move,
	Trans_Train,
	Trans_TrainAttack,
	Trans_TrainGain,
	Trans_TrainRobed,
	Trans_TreasureFound,
	Trans_Weather,
	Trans_IndianAttk,
	Trans_IndianResult,
	Trans_Renfort,
	Trans_RetreatFail,
	Trans_RenfortSuccess,
}
