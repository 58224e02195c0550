// The results and difficulty the game context carries between scenes; sent as int over the network.

public enum GameDifficulty
{
	GD_Easy,
	GD_Normal,
	GD_Hard,
}

public enum BattleResult
{
	BR_Att_Retreat,
	BR_Att_Defeat,
	BR_Def_Retreat,
	BR_Def_Defeat,
}

public enum FortResult
{
	FR_Att_Complete,
	FR_Att_Defeat,
}

public enum TrainResult
{
	TR_Att_Complete,
	TR_Att_Defeat,
}
