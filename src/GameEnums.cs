// The game's shared value sets. Each is sent or saved as an int, so the order must not change.

public enum ARMY_SIDE
{
	AS_North,
	AS_South,
	AS_Neutral,
	AS_French,
}

/// <summary>
/// From_Count follows the real scenes; a help or tutorial popup is given it when it is hidden.
/// </summary>
public enum SceneFrom
{
	From_Menu,
	From_Map,
	From_Battle,
	From_Fort,
	From_Train,
	From_Options,
	From_Count,
}

public enum MultiMode
{
	Solo,
	Local,
	Online,
}

public enum ControllerMode
{
	Ctrl_IA,
	Ctrl_P1,
	Ctrl_P2,
	Ctrl_Online,
	Ctrl_Touch,
}

/// <summary>
/// None is offline; the Server runs the game and sends actions on, while the Client only plays what
/// it receives.
/// </summary>
public enum NetworkBehavior
{
	None,
	Server,
	Client,
}

public enum AmbScene
{
	Title,
	Battle,
	Train,
}

public enum MapEventInfo
{
	Me_Automatic,
	Me_Renfort,
	Me_Weather,
	Me_Attack,
}

/// <summary>
/// A side's bonus count sits at index side * 3 + item, so each side has three items; the South's
/// umbrella is 1 * 3 + 0 = 3.
/// </summary>
public enum ShopItemList
{
	SI_Umbrella,
	SI_LiveUp,
	SI_ShootSpeed,
}

public enum GameCenterAchievement
{
	GC_GameWon,
	GC_HardGameWon,
	GC_SoutGameWon,
	GC_NorthGameWon,
	GC_DifficultyWon,
	GC_HardGameWonRow,
	GC_BattleWon,
	GC_CapturedStateCount,
	GC_CapturedFortCount,
	GC_TrainAttackCount,
	GC_HotseatPlayed,
	GC_LocalPlayed,
	GC_LocalWon,
	GC_SpeedWin,
	GC_RailMaster,
	GC_BigArmy,
}

public enum PopupType
{
	Pop_Ok,
	Pop_YesNo,
}

public enum POPUP_ANIM_STATE
{
	POPST_CLOSE,
	POPST_OPENING,
	POPST_OPEN,
	POPST_CLOSING,
	POPST_COUNT,
}

public enum AnimReturn
{
	Anim_Play,
	Anim_Cbk,
	Anim_End,
}
